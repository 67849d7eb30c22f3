/*
 * Holds one non-working day of a business, with a description, a date and creation and update
 * timestamps, and tracks whether it has changed. Each property setter raises the base IsDirty flag
 * only when the new value differs, while the constructors, Clone and CopyNew clear the flag last
 * so a new or copied object starts clean.
 */
using System;
using System.Xml.Serialization;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    #region NonWorkingDay Class

    /// <summary>
    /// Non-working days are those days that the business is normally closed for business, such as Thanksgiving or Christmas.
    /// </summary>
    public class NonWorkingDay : BaseEntity
    {
		#region Private internal fields
        private int id;
        private int businessInformationID;
        private string description = String.Empty;
        private DateTime date = DateTime.Today;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;
        #endregion

		#region NonWorkingDay constructors
		/// <summary>
		/// The field defaults are assigned again before SetDefaults runs, and IsDirty is cleared
		/// afterwards so any change SetDefaults makes does not count as an edit.
		/// </summary>
		public NonWorkingDay()
		{
            this.id = 0;
            this.businessInformationID = 0;
            this.description =  string.Empty;
            this.date =  DateTime.Today;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;
            this.SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Chains to the default constructor first, so SetDefaults runs before the given ID is
        /// stored; the field is assigned directly, bypassing the setter.
        /// </summary>
        public NonWorkingDay(int id) : this()     
		{
            this.id = id;

            base.IsDirty = false;
        }
        
        /// <summary>
        /// All six values go straight into the fields after the default constructor has run, so
        /// they overwrite anything SetDefaults set, and the object still ends clean.
        /// </summary>
        public NonWorkingDay(int id, int businessInformationID, string description, DateTime date, DateTime dateCreated, DateTime lastUpdated) : this()     
		{
            this.id = id;
            this.businessInformationID = businessInformationID;
            this.description = description;
            this.date = date;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            base.IsDirty = false;
        }           
		#endregion

		#region Public methods
		/// <summary>
		/// Return a new copy of this object with all the same values.
		/// </summary>
		public NonWorkingDay Clone()
		{
            // Each initializer assignment goes through a setter and can raise IsDirty, so IsDirty
            // = false has to stay the last entry for the copy to start clean.
            return new NonWorkingDay
                {
                    ID = this.id,
                    BusinessInformationID = this.businessInformationID,
                    Description = this.description,
                    Date = this.date,
                    DateCreated = this.dateCreated,
                    LastUpdated = this.lastUpdated,
                    IsDirty = false
                };
        }

		/// <summary>
		/// Same as clone, except the ID is 0.  IsDirty = false.  
		/// </summary>
		public NonWorkingDay CopyNew()
		{
            // Differs from Clone only in the ID, so the copy keeps the original's DateCreated and
            // LastUpdated rather than getting new ones.
            return new NonWorkingDay
                {
                    ID = 0,
                    BusinessInformationID = this.businessInformationID,
                    Description = this.description,
                    Date = this.date,
                    DateCreated = this.dateCreated,
                    LastUpdated = this.lastUpdated,
                    IsDirty = false
                };
        }	        
		#endregion

		#region Public properties as defined by the database schema
        /// <summary>
        /// Unique ID of the object.
        /// </summary>
        public int ID
        {
            get
            {
                return this.id;
            }

            set
            {
                // Assigning the current value again leaves IsDirty untouched; only a real change
                // marks the object dirty, and the other setters follow the same rule.
                if (this.id != value)
                {
                    this.id = value;
                    base.IsDirty=true;
                }
            }
        }

        public int BusinessInformationID
        {
            get
            {
                return this.businessInformationID;
            }

            set
            {
                if (this.businessInformationID != value)
                {
                    this.businessInformationID = value;
                    base.IsDirty=true;
                }
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                // String inequality compares contents, so assigning an equal string from another
                // source does not mark the object dirty.
                if (this.description != value)
                {
                    this.description = value;
                    base.IsDirty=true;
                }
            }
        }

        public DateTime Date
        {
            get
            {
                return this.date;
            }

            set
            {
                if (this.date != value)
                {
                    this.date = value;
                    base.IsDirty=true;
                }
            }
        }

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
                    base.IsDirty = true;
                }
            }
        }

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
                    base.IsDirty = true;
                }
            }
        }        
		#endregion

		#region Public methods outside of the business logic scope
		/// <summary>
		/// Returns true if the object is different from the version saved in the database.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool baseIsDirty = base.IsDirty;		
			
				return baseIsDirty ;
			}
		}
		#endregion	

        #region Overrides of Object

        /// <summary>
        /// Produces the description, a comma and a space, then the date in the current culture's
        /// short date format with the time dropped; an empty description makes the result start
        /// with the comma.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            result += string.Format("{0}", this.description);
            result += string.Format(", {0}", this.date.ToShortDateString() );

            return result;
        }

        #endregion
    }
		#endregion
}
