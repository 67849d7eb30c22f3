using System;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    ///<summary>
    ///Defines an employee location entity object
    ///</summary>
    public class EmployeeLocation : TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.BaseEntity
    {
        #region Private member variables
        private int id;
        private int employeeID;
        private Location location;
        private bool isHome = false;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        #endregion

        #region Constructors

        /// <summary>
        /// SetDefaults may override these starting values; dirty is cleared afterwards since this
        /// is construction, not an edit.
        /// </summary>
        public EmployeeLocation()
        {
            id = 0;
            employeeID = 0;
            location = new Location();
            isHome = false;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            SetDefaults();

            // Mark as not dirty.
            this.IsDirty = false;
        }

        public EmployeeLocation(Location location)
        {
            id = 0;
            employeeID = 0;
            // The location is kept by reference; Clone and CopyNew dereference it, so it must not
            // be null.
            this.location = location;
            isHome = false;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            SetDefaults();

            // Mark as not dirty.
            this.IsDirty = false;
        }

        /// <summary>
        /// Starts from the parameterless constructor so a fresh location exists, then writes the id
        /// without marking the link dirty.
        /// </summary>
        public EmployeeLocation(int id)
            : this()
        {
            this.id = id;

            // Mark as not dirty.
            this.IsDirty = false;
        }

        /// <summary>
        /// Loaded values overwrite whatever the parameterless constructor and SetDefaults set.
        /// </summary>
        public EmployeeLocation(
            int id,
            int employeeID,
            Location location,
            bool isHome,
            DateTime dateCreated,
            DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.employeeID = employeeID;
            this.location = location;
            this.isHome = isHome;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            // Mark as not dirty.
            this.IsDirty = false;
        }

        #endregion

        #region Methods

        ///<summary>
        ///Returns a clone of this entity.
        ///</summary>
        ///<returns>
        ///An employee location entity.
        ///</returns>
        ///<remarks>
        ///Clone an entity to create a logically equivalent entity.
        ///</remarks>
        public EmployeeLocation Clone()
        {
            // The constructor argument is replaced just below with a clone, so the copy never
            // shares the location object.
            EmployeeLocation clonedEntity = new EmployeeLocation(this.location);

            clonedEntity.ID = this.id;
            clonedEntity.EmployeeID = this.employeeID;
            clonedEntity.Location = this.location.Clone();
            clonedEntity.IsHome = this.isHome;
            clonedEntity.DateCreated = this.dateCreated;
            clonedEntity.LastUpdated = this.lastUpdated;

            // Mark as not dirty.
            clonedEntity.IsDirty = false;

            return clonedEntity;
        }

        ///<summary>
        ///Returns a copy of this entity with a new ID.
        ///</summary>
        ///<returns>
        ///An employee location entity.
        ///</returns>
        ///<remarks>
        ///Copy an entity to create a logically new entity.
        ///</remarks>
        public EmployeeLocation CopyNew()
        {
            EmployeeLocation newEntity = new EmployeeLocation(this.location);

            // An ID of 0 makes this a new link record while keeping the same employee and
            // location.
            newEntity.ID = 0;
            newEntity.EmployeeID = this.employeeID;
            newEntity.Location = this.location.Clone();
            newEntity.IsHome = this.isHome;
            newEntity.DateCreated = this.dateCreated;
            newEntity.LastUpdated = this.lastUpdated;

            // Mark as not dirty.
            newEntity.IsDirty = false;

            return newEntity;
        }

        #endregion

        #region Accessors

        ///<summary>
        ///A property used to manipulate the ID property.
        ///</summary>
        public int ID
        {
            get
            {
                return id;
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

        ///<summary>
        ///A property used to manipulate the EmployeeID property.
        ///</summary>
        public int EmployeeID
        {
            get
            {
                return employeeID;
            }
            set
            {
                if (this.employeeID != value)
                {
                    this.employeeID = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the Location property.
        ///</summary>
        public Location Location
        {
            get
            {
                return location;
            }
            set
            {
                // Compared by reference unless Location overloads the operator, so an equal but
                // separate location still counts as a change.
                if (this.location != value)
                {
                    this.location = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the IsHome property.
        ///</summary>
        public bool IsHome
        {
            get
            {
                return isHome;
            }
            set
            {
                if (this.isHome != value)
                {
                    this.isHome = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the DateCreated property.
        ///</summary>
        public DateTime DateCreated
        {
            get
            {
                return dateCreated;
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

        ///<summary>
        ///A property used to manipulate the LastUpdated property.
        ///</summary>
        public DateTime LastUpdated
        {
            get
            {
                return lastUpdated;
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

        #endregion

        #region Dirty

        ///<summary>
        ///A property to return whether this entity is dirty (modified).
        ///</summary>
        public override bool IsDirty
        {
            get
            {
                // Editing the attached location directly also marks this link dirty; a null
                // location counts as clean.
                return base.IsDirty
                    || (this.location != null && this.location.IsDirty);
            }
        }

        #endregion

        #region Overrides

        ///<summary>
        ///Overrides ToString to return strings that are of more use in the application
        ///</summary>
        public override string ToString()
        {
            string returnVal = string.Empty;

            // Shows only the employee ID, not the location.
            returnVal += string.Format("{0}", this.employeeID);

            return returnVal;
        }
        #endregion
    }
}
