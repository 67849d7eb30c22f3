using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;



namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// This class contains all the properties defined for ShiftPremiumPolicyDate
    /// </summary>

    public class ShiftPremiumPolicyDate : BaseEntity
    {
        private int id;
        private int shiftPremiumPolicyID;
        private DateTime date = DateTime.Today;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// The default construction for ShiftPremiumPolicyDate - only to be used by the persistence layer
        /// </summary>
        public ShiftPremiumPolicyDate()
        {
            id = 0;
            shiftPremiumPolicyID = 0;
            date = DateTime.Today;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;


            // SetDefaults runs after the fields are assigned and may overwrite them. IsDirty is
            // reset afterwards so a fresh object starts clean.
            this.SetDefaults();
            IsDirty = false;
        }


        /// <summary>
        /// The minimal constructor for ShiftPremiumPolicyDate added manually
        /// </summary>
        /// <param name="id"></param>
        public ShiftPremiumPolicyDate(int id)
            : this()
        {
            // The field is written directly rather than through ID, so no change is flagged.
            // IsDirty is still reset to undo anything the chained constructor set.
            this.id = id;

            IsDirty = false;
        }

        /// <summary>
        /// The maximal constructor for ShiftPremiumPolicyDate - only to be used by the persistence layer
        /// </summary>
        /// <param name="id"></param>
        /// <param name="shiftPremiumPolicyID"></param>
        /// <param name="date"></param>
        /// <param name="dateCreated"></param>
        /// <param name="lastUpdated"></param>
        public ShiftPremiumPolicyDate(int id, int shiftPremiumPolicyID, DateTime date, DateTime dateCreated, DateTime lastUpdated) : this()
        {
            this.id = id;
            this.shiftPremiumPolicyID = shiftPremiumPolicyID;
            this.date = date;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            IsDirty = false;
        }

        /// <summary>
        /// This method clones the current ShiftPremiumPolicyDate object.
        /// </summary>
        /// <returns>A cloned ShiftPremiumPolicyDate object.</returns>
        public ShiftPremiumPolicyDate Clone()
        {
          // This class has no child objects, so a member-wise copy is complete. IsDirty = false is
          // the last initializer, so it clears the flag raised by the setters before it.
          return new ShiftPremiumPolicyDate() { ID = id, ShiftPremiumPolicyID = shiftPremiumPolicyID, Date = date, DateCreated = dateCreated, LastUpdated = lastUpdated, IsDirty = false };
        }

        /// <summary>
        /// This method clones the current ShiftPremiumPolicyDate object for the purpose of creating a new ShiftPremiumPolicyDate object.
        /// </summary>
        /// <returns>A copy of the new ShiftPremiumPolicyDate object.</returns>
        public ShiftPremiumPolicyDate CopyNew()
        {
            // The ID is reset to 0 so the copy saves as a new date. It still points at the same
            // ShiftPremiumPolicyID.
            return new ShiftPremiumPolicyDate() { ID = 0, ShiftPremiumPolicyID = shiftPremiumPolicyID, Date = date, DateCreated = dateCreated, LastUpdated = lastUpdated, IsDirty = false };
        }


        /// <summary>
        /// The ID of this ShiftPremiumPolicyDate
        /// </summary>
        public int ID
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The ID of the shift premium policy this date belongs to
        /// </summary>
        public int ShiftPremiumPolicyID
        {
            get { return shiftPremiumPolicyID; }
            set
            {
                if (shiftPremiumPolicyID != value)
                {
                    shiftPremiumPolicyID = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The date of this ShiftPremiumPolicyDate
        /// </summary>
        public DateTime Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The creation date of this ShiftPremiumPolicyDate
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The last date this ShiftPremiumPolicyDate was updated
        /// </summary>
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Is the ShiftPremiumPolicyDate object dirty (information has changed since last DB update)
        /// </summary>

        public override bool IsDirty
        {
            get
            {
                bool isDirty = base.IsDirty;
                // This type has no children, so dirtiness is only the base flag.
                return isDirty;
            }
        }

        /// <summary>
        /// This method overrides the standard ToString method to return a string version of this object
        /// </summary>
        /// <returns>string value representing this object</returns>
        public override string ToString()
        {
            string value = string.Empty;
            // The output is culture-dependent and meant for display only.
            value += string.Format("{0}", date.ToShortDateString());
            return value;
        }

    }
}
