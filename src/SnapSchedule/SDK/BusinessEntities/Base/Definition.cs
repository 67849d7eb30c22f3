/*
 * Holds a lookup value whose setters track change. Each setter writes its field and sets IsDirty
 * only when the new value differs. No setter clears the flag, so it stays true from the first real
 * change until someone sets it false. The constructor and Clone both end by clearing IsDirty, so a
 * new object or a copy starts clean whatever the earlier steps did to the flag.
 */
using System;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
    /// <summary>
    /// A coded lookup value (a position, team, gender, skill, reason, category...) that belongs
    /// to one DefinitionCategory.
    /// </summary>
    public class Definition : BaseEntity
    {
        private int id;
        private int definitionCategoryID;
        private int displayOrder;
        /// <summary>
        /// Text fields start empty rather than null, so a new definition's text is never null.
        /// </summary>
        private string description = string.Empty;
        private string shortDescription = string.Empty;
        private string value1 = string.Empty;
        private string value2 = string.Empty;
        private string value3 = string.Empty;
        private string value4 = string.Empty;
        private int colorValue;
        /// <summary>
        /// Both dates take the day of construction, with no time of day.
        /// </summary>
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        public Definition()
        {
            this.SetDefaults();
            // Runs after SetDefaults so a fresh definition reads as unchanged.
            this.IsDirty = false;
        }

        /// <summary>
        /// Returns a copy with the same ID, so the persistence cache can hand it out instead of
        /// its own object. IsDirty = false stays last because the setters mark the copy dirty.
        /// </summary>
        public Definition Clone()
        {
            // Strings are immutable, so sharing them with the original still leaves each object's
            // text independent.
            return new Definition()
            {
                ID = this.id,
                DefinitionCategoryID = this.definitionCategoryID,
                DisplayOrder = this.displayOrder,
                Description = this.description,
                ShortDescription = this.shortDescription,
                Value1 = this.value1,
                Value2 = this.value2,
                Value3 = this.value3,
                Value4 = this.value4,
                ColorValue = this.colorValue,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false
            };
        }

        #region Properties

        public int ID
        {
            get { return this.id; }
            set
            {
                // Assigning the current value is not a change: setting ID 5 on a definition whose
                // ID is 5 leaves IsDirty as it was.
                if (this.id != value)
                {
                    this.id = value;
                    IsDirty = true;
                }
            }
        }

        public int DefinitionCategoryID
        {
            get { return this.definitionCategoryID; }
            set
            {
                if (this.definitionCategoryID != value)
                {
                    this.definitionCategoryID = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Position of the definition within its category (DefinitionCategory.Sort, reports).
        /// </summary>
        public int DisplayOrder
        {
            get { return this.displayOrder; }
            set
            {
                if (this.displayOrder != value)
                {
                    this.displayOrder = value;
                    IsDirty = true;
                }
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                // String != compares content with case. Assigning an equal "Cashier" from another
                // instance keeps IsDirty, while "cashier" sets it.
                if (this.description != value)
                {
                    this.description = value;
                    IsDirty = true;
                }
            }
        }

        public string ShortDescription
        {
            get { return this.shortDescription; }
            set
            {
                if (this.shortDescription != value)
                {
                    this.shortDescription = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Free values whose meaning depends on the category, e.g. Value2 of a skill holds the
        /// number of days before expiry that a warning is given.
        /// </summary>
        public string Value1
        {
            get { return this.value1; }
            set
            {
                if (this.value1 != value)
                {
                    this.value1 = value;
                    IsDirty = true;
                }
            }
        }

        public string Value2
        {
            get { return this.value2; }
            set
            {
                if (this.value2 != value)
                {
                    this.value2 = value;
                    IsDirty = true;
                }
            }
        }

        public string Value3
        {
            get { return this.value3; }
            set
            {
                if (this.value3 != value)
                {
                    this.value3 = value;
                    IsDirty = true;
                }
            }
        }

        public string Value4
        {
            get { return this.value4; }
            set
            {
                if (this.value4 != value)
                {
                    this.value4 = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// A packed ARGB value.
        /// </summary>
        public int ColorValue
        {
            get { return this.colorValue; }
            set
            {
                if (this.colorValue != value)
                {
                    this.colorValue = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime DateCreated
        {
            get { return this.dateCreated; }
            set
            {
                // DateTime equality compares ticks only, so the same moment with a different Kind
                // does not mark the definition dirty.
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime LastUpdated
        {
            get { return this.lastUpdated; }
            set
            {
                if (this.lastUpdated != value)
                {
                    this.lastUpdated = value;
                    IsDirty = true;
                }
            }
        }

        #endregion

        public override string ToString()
        {
            // Formatting through {0} turns a null description into an empty string, so ToString
            // never returns null.
            return string.Format("{0}", this.description);
        }
    }
}
