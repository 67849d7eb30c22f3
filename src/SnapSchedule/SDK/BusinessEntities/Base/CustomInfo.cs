/*
 * Holds a fixed set of user-defined values (ten strings, five dates, five doubles and five
 * booleans), plus an ID and created and updated dates, with change tracking through the IsDirty
 * flag inherited from BaseEntity. Every property setter writes its field and sets IsDirty only
 * when the new value differs, so assigning the same value leaves a loaded object clean.
 * Constructors write fields directly and end by clearing IsDirty, so a newly built or loaded
 * object starts clean. Clone and CopyNew instead go through the property setters, and they rely on
 * their final IsDirty = false to undo the dirtying those setters cause.
 */
namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
    using System;

    /// <summary>
    /// Holds user-defined custom text, date, number and check box fields.
    /// </summary>
    public class CustomInfo : BaseEntity
    {
        /// <summary>
        /// Zero until an ID is assigned; the ID setter marks the object dirty when this changes,
        /// while the id constructors write it directly and leave the object clean.
        /// </summary>
        private int id = 0;

        /// <summary>
        /// Text fields start as the empty string rather than null, but the full constructor and the
        /// setters store null if they are given it.
        /// </summary>
        private string customText1 = string.Empty;

        private string customText2 = string.Empty;

        private string customText3 = string.Empty;

        private string customText4 = string.Empty;

        private string customText5 = string.Empty;

        private string customText6 = string.Empty;

        private string customText7 = string.Empty;

        private string customText8 = string.Empty;

        private string customText9 = string.Empty;

        private string customText10 = string.Empty;

        /// <summary>
        /// Date fields default to DateTime.Today, which is midnight local time on the day the
        /// object is built.
        /// </summary>
        private DateTime customDate1 = DateTime.Today;

        private DateTime customDate2 = DateTime.Today;

        private DateTime customDate3 = DateTime.Today;

        private DateTime customDate4 = DateTime.Today;

        private DateTime customDate5 = DateTime.Today;

        /// <summary>
        /// Numbers default to 0; as double they hold whole numbers exactly only up to 2^53 in
        /// magnitude.
        /// </summary>
        private double customNumber1 = 0;

        private double customNumber2 = 0;

        private double customNumber3 = 0;

        private double customNumber4 = 0;

        private double customNumber5 = 0;

        /// <summary>
        /// Check boxes start unchecked.
        /// </summary>
        private bool customCheckBox1 = false;

        private bool customCheckBox2 = false;

        private bool customCheckBox3 = false;

        private bool customCheckBox4 = false;

        private bool customCheckBox5 = false;

        /// <summary>
        /// Creation and update dates also default to today; only the full constructor and the
        /// property setters change them, and nothing in this class stamps lastUpdated on its own.
        /// </summary>
        private DateTime dateCreated = DateTime.Today;

        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// Default constructor, used for new objects not already existing in the database.
        /// </summary>
        public CustomInfo()
        {
            // Resets every field to the same defaults the initializers gave, before the base
            // SetDefaults runs; these are field assignments, not property calls, so none of them
            // touches IsDirty.
            this.id = 0;
            this.customText1 = string.Empty;
            this.customText2 = string.Empty;
            this.customText3 = string.Empty;
            this.customText4 = string.Empty;
            this.customText5 = string.Empty;
            this.customText6 = string.Empty;
            this.customText7 = string.Empty;
            this.customText8 = string.Empty;
            this.customText9 = string.Empty;
            this.customText10 = string.Empty;
            this.customDate1 = DateTime.Today;
            this.customDate2 = DateTime.Today;
            this.customDate3 = DateTime.Today;
            this.customDate4 = DateTime.Today;
            this.customDate5 = DateTime.Today;
            this.customNumber1 = 0;
            this.customNumber2 = 0;
            this.customNumber3 = 0;
            this.customNumber4 = 0;
            this.customNumber5 = 0;
            this.customCheckBox1 = false;
            this.customCheckBox2 = false;
            this.customCheckBox3 = false;
            this.customCheckBox4 = false;
            this.customCheckBox5 = false;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;
            // Runs after the resets, so anything SetDefaults assigns takes precedence over the
            // defaults above.
            this.SetDefaults();
            // Cleared last so that any dirtying done by SetDefaults does not leave a new object
            // reported as altered.
            this.IsDirty = false;
        }
        
        /// <summary>
        /// Constructor, used for database driven objects.
        /// </summary>
        public CustomInfo(int id) : this()
        {
            // Written to the field rather than through ID, so the change from 0 does not set
            // IsDirty; for example, new CustomInfo(42) has ID 42 and IsDirty false.
            this.id = id;
            // Cleared again after the parameterless constructor chain, so the object reports clean
            // whatever that chain left.
            this.IsDirty = false;
        }

        /// <summary>
        /// Constructor, used for database driven objects, loads all object attributes from passed in attributes.
        /// </summary>
        public CustomInfo(int id, string customText1, string customText2, string customText3, string customText4, string customText5, string customText6, string customText7, string customText8, string customText9, string customText10, DateTime customDate1, DateTime customDate2, DateTime customDate3, DateTime customDate4, DateTime customDate5, double customNumber1, double customNumber2, double customNumber3, double customNumber4, double customNumber5, bool customCheckBox1, bool customCheckBox2, bool customCheckBox3, bool customCheckBox4, bool customCheckBox5, DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            // Runs after the parameterless constructor, so every value here overwrites a default,
            // including anything SetDefaults assigned; fields are set directly with no null or
            // range checks.
            this.id = id;
            this.customText1 = customText1;
            this.customText2 = customText2;
            this.customText3 = customText3;
            this.customText4 = customText4;
            this.customText5 = customText5;
            this.customText6 = customText6;
            this.customText7 = customText7;
            this.customText8 = customText8;
            this.customText9 = customText9;
            this.customText10 = customText10;
            this.customDate1 = customDate1;
            this.customDate2 = customDate2;
            this.customDate3 = customDate3;
            this.customDate4 = customDate4;
            this.customDate5 = customDate5;
            this.customNumber1 = customNumber1;
            this.customNumber2 = customNumber2;
            this.customNumber3 = customNumber3;
            this.customNumber4 = customNumber4;
            this.customNumber5 = customNumber5;
            this.customCheckBox1 = customCheckBox1;
            this.customCheckBox2 = customCheckBox2;
            this.customCheckBox3 = customCheckBox3;
            this.customCheckBox4 = customCheckBox4;
            this.customCheckBox5 = customCheckBox5;
            // The stored creation and update dates are kept as passed, not replaced with today.
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            // Cleared so that a record built from stored values starts unchanged.
            this.IsDirty = false;
        }

        /// <summary>
        /// Used to create a copy of this entity, useful when copying between contexts in client
        /// applications where you wish to immediately save without affecting other instances
        /// of the same entity elsewhere in the application.
        /// e.g. forms open, one for copying and one for editing.
        /// </summary>
        public CustomInfo Clone()
        {
            // Copies through the property setters after a default construction, so each differing
            // value marks the clone dirty as it is copied. The trailing IsDirty = false must stay
            // the last assignment, or the clone would report changes it does not have. For
            // example, with CustomText1 set to "A", the new object starts with the empty string,
            // the setter sees a difference and sets IsDirty, and the final assignment clears it.
            // Every copied field is a value type or an immutable string, so the clone and the
            // original share no mutable state.
            return new CustomInfo () { 
                ID = this.id,
                CustomText1 = this.customText1,
                CustomText2 = this.customText2,
                CustomText3 = this.customText3,
                CustomText4 = this.customText4,
                CustomText5 = this.customText5,
                CustomText6 = this.customText6,
                CustomText7 = this.customText7,
                CustomText8 = this.customText8,
                CustomText9 = this.customText9,
                CustomText10 = this.customText10,
                CustomDate1 = this.customDate1,
                CustomDate2 = this.customDate2,
                CustomDate3 = this.customDate3,
                CustomDate4 = this.customDate4,
                CustomDate5 = this.customDate5,
                CustomNumber1 = this.customNumber1,
                CustomNumber2 = this.customNumber2,
                CustomNumber3 = this.customNumber3,
                CustomNumber4 = this.customNumber4,
                CustomNumber5 = this.customNumber5,
                CustomCheckBox1 = this.customCheckBox1,
                CustomCheckBox2 = this.customCheckBox2,
                CustomCheckBox3 = this.customCheckBox3,
                CustomCheckBox4 = this.customCheckBox4,
                CustomCheckBox5 = this.customCheckBox5,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false,
            };
        }

        /// <summary>
        /// Creates a copy of this object as a new, unsaved entity (ID = 0).
        /// </summary>
        /// <returns>A copy of this object without an ID.</returns>
        public CustomInfo CopyNew()
        {
            // Same copy as Clone except that ID is forced to 0; because the default constructor
            // already leaves id at 0, that setter makes no change. DateCreated and LastUpdated
            // keep the source's values rather than today's, and the copy starts clean even though
            // it has never been saved.
            return new CustomInfo() { 
                ID = 0,
                CustomText1 = this.customText1,
                CustomText2 = this.customText2,
                CustomText3 = this.customText3,
                CustomText4 = this.customText4,
                CustomText5 = this.customText5,
                CustomText6 = this.customText6,
                CustomText7 = this.customText7,
                CustomText8 = this.customText8,
                CustomText9 = this.customText9,
                CustomText10 = this.customText10,
                CustomDate1 = this.customDate1,
                CustomDate2 = this.customDate2,
                CustomDate3 = this.customDate3,
                CustomDate4 = this.customDate4,
                CustomDate5 = this.customDate5,
                CustomNumber1 = this.customNumber1,
                CustomNumber2 = this.customNumber2,
                CustomNumber3 = this.customNumber3,
                CustomNumber4 = this.customNumber4,
                CustomNumber5 = this.customNumber5,
                CustomCheckBox1 = this.customCheckBox1,
                CustomCheckBox2 = this.customCheckBox2,
                CustomCheckBox3 = this.customCheckBox3,
                CustomCheckBox4 = this.customCheckBox4,
                CustomCheckBox5 = this.customCheckBox5,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false,
            };
        }

        /// <summary>
        /// Assigning the current ID changes nothing; any other value, including 0, marks the object
        /// dirty.
        /// </summary>
        public int ID
        {
            get
            {
                return this.id;
            }

            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Every property below follows the same pattern: the getter returns the field, and the
        /// setter stores the value and sets IsDirty only when the value differs. String != compares
        /// contents, so assigning equal text held in another string instance is not a change, while
        /// null and the empty string count as different.
        /// </summary>
        public string CustomText1
        {
            get
            {
                return this.customText1;
            }

            set
            {
                if (this.customText1 != value)
                {
                    this.customText1 = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CustomText2
        {
            get
            {
                return this.customText2;
            }

            set
            {
                if (this.customText2 != value)
                {
                    this.customText2 = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CustomText3
        {
            get
            {
                return this.customText3;
            }

            set
            {
                if (this.customText3 != value)
                {
                    this.customText3 = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CustomText4
        {
            get
            {
                return this.customText4;
            }

            set
            {
                if (this.customText4 != value)
                {
                    this.customText4 = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CustomText5
        {
            get
            {
                return this.customText5;
            }

            set
            {
                if (this.customText5 != value)
                {
                    this.customText5 = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CustomText6
        {
            get
            {
                return this.customText6;
            }

            set
            {
                if (this.customText6 != value)
                {
                    this.customText6 = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CustomText7
        {
            get
            {
                return this.customText7;
            }

            set
            {
                if (this.customText7 != value)
                {
                    this.customText7 = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CustomText8
        {
            get
            {
                return this.customText8;
            }

            set
            {
                if (this.customText8 != value)
                {
                    this.customText8 = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CustomText9
        {
            get
            {
                return this.customText9;
            }

            set
            {
                if (this.customText9 != value)
                {
                    this.customText9 = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Last of the ten text fields; there is no indexed access, so code that handles all of
        /// them has to name each property.
        /// </summary>
        public string CustomText10
        {
            get
            {
                return this.customText10;
            }

            set
            {
                if (this.customText10 != value)
                {
                    this.customText10 = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// DateTime != compares ticks only, so a value that differs only in Kind (local versus UTC)
        /// counts as unchanged and does not mark the object dirty.
        /// </summary>
        public DateTime CustomDate1
        {
            get
            {
                return this.customDate1;
            }

            set
            {
                if (this.customDate1 != value)
                {
                    this.customDate1 = value;
                    this.IsDirty = true;
                }
            }
        }

        public DateTime CustomDate2
        {
            get
            {
                return this.customDate2;
            }

            set
            {
                if (this.customDate2 != value)
                {
                    this.customDate2 = value;
                    this.IsDirty = true;
                }
            }
        }

        public DateTime CustomDate3
        {
            get
            {
                return this.customDate3;
            }

            set
            {
                if (this.customDate3 != value)
                {
                    this.customDate3 = value;
                    this.IsDirty = true;
                }
            }
        }

        public DateTime CustomDate4
        {
            get
            {
                return this.customDate4;
            }

            set
            {
                if (this.customDate4 != value)
                {
                    this.customDate4 = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Last date field; like the others it starts as today, so a date that was never set cannot
        /// be told apart from one set to today.
        /// </summary>
        public DateTime CustomDate5
        {
            get
            {
                return this.customDate5;
            }

            set
            {
                if (this.customDate5 != value)
                {
                    this.customDate5 = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Under double comparison NaN never equals itself, so assigning NaN marks the object dirty
        /// even when the field already holds NaN; 0.0 and -0.0 compare equal, so switching between
        /// them does not.
        /// </summary>
        public double CustomNumber1
        {
            get
            {
                return this.customNumber1;
            }

            set
            {
                if (this.customNumber1 != value)
                {
                    this.customNumber1 = value;
                    this.IsDirty = true;
                }
            }
        }

        public double CustomNumber2
        {
            get
            {
                return this.customNumber2;
            }

            set
            {
                if (this.customNumber2 != value)
                {
                    this.customNumber2 = value;
                    this.IsDirty = true;
                }
            }
        }

        public double CustomNumber3
        {
            get
            {
                return this.customNumber3;
            }

            set
            {
                if (this.customNumber3 != value)
                {
                    this.customNumber3 = value;
                    this.IsDirty = true;
                }
            }
        }

        public double CustomNumber4
        {
            get
            {
                return this.customNumber4;
            }

            set
            {
                if (this.customNumber4 != value)
                {
                    this.customNumber4 = value;
                    this.IsDirty = true;
                }
            }
        }

        public double CustomNumber5
        {
            get
            {
                return this.customNumber5;
            }

            set
            {
                if (this.customNumber5 != value)
                {
                    this.customNumber5 = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Only a real flip between true and false marks the object dirty.
        /// </summary>
        public bool CustomCheckBox1
        {
            get
            {
                return this.customCheckBox1;
            }

            set
            {
                if (this.customCheckBox1 != value)
                {
                    this.customCheckBox1 = value;
                    this.IsDirty = true;
                }
            }
        }

        public bool CustomCheckBox2
        {
            get
            {
                return this.customCheckBox2;
            }

            set
            {
                if (this.customCheckBox2 != value)
                {
                    this.customCheckBox2 = value;
                    this.IsDirty = true;
                }
            }
        }

        public bool CustomCheckBox3
        {
            get
            {
                return this.customCheckBox3;
            }

            set
            {
                if (this.customCheckBox3 != value)
                {
                    this.customCheckBox3 = value;
                    this.IsDirty = true;
                }
            }
        }

        public bool CustomCheckBox4
        {
            get
            {
                return this.customCheckBox4;
            }

            set
            {
                if (this.customCheckBox4 != value)
                {
                    this.customCheckBox4 = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Last check box; false is both the default and a valid value, so a box that was never set
        /// reads as unchecked.
        /// </summary>
        public bool CustomCheckBox5
        {
            get
            {
                return this.customCheckBox5;
            }

            set
            {
                if (this.customCheckBox5 != value)
                {
                    this.customCheckBox5 = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Unlike the constructors, setting this property counts as a change and marks the object
        /// dirty.
        /// </summary>
        public DateTime DateCreated
        {
            get
            {
                return this.dateCreated;
            }

            set
            {
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Setting LastUpdated through this property marks the object dirty, so code that stamps it
        /// after a save must clear IsDirty afterwards to leave the object clean.
        /// </summary>
        public DateTime LastUpdated
        {
            get
            {
                return this.lastUpdated;
            }

            set
            {
                if (this.lastUpdated != value)
                {
                    this.lastUpdated = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// This function returns a bool that indicates if the object has been altered since last save.
        /// </summary>
        public override bool IsDirty
        {
            // Returns base.IsDirty unchanged; assignments to IsDirty elsewhere in this class go to
            // the setter inherited from BaseEntity, since this override declares only a getter.
            get
            {
                bool isDirty = base.IsDirty;
                return isDirty;
            }
        }

        /// <summary>
        /// This function returns a string to represent the business object.
        /// </summary>
        /// <returns>Business object as a string.</returns>
        public override string ToString()
        {
            // Always returns the empty string, whatever the field values are.
            string s = string.Empty;
            return s;
        }
    }
}
