using System;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    ///<summary>
    ///Defines a time off request entity object
    ///</summary>
    public class TimeOffRequest : TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.BaseEntity
    {
        #region Private member variables

        private int id;
        private Employee employee;
        private int statusValue = 1;
        private DateTime date = DateTime.Today;
        private TimeSpan startTime = TimeSpan.Zero;
        private TimeOffReason timeOffReason;
        private int duration;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        #endregion

        #region Constructors

        /// <summary>
        /// SetDefaults runs last so it can override these starting values; dirty is cleared because
        /// nothing here is a user edit.
        /// </summary>
        public TimeOffRequest()
        {
            id = 0;
            employee = new Employee();
            // A new request starts with status value 1; its meaning is defined by code that reads
            // StatusValue.
            statusValue = 1;
            date = DateTime.Today;
            startTime = TimeSpan.Zero;
            timeOffReason = new TimeOffReason();
            duration = 0;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            SetDefaults();

            // Mark as not dirty.
            this.IsDirty = false;
        }

        public TimeOffRequest(Employee employee, TimeOffReason timeOffReason)
        {
            id = 0;
            // Employee and reason are stored by reference; Clone and CopyNew later dereference
            // them, so they must not be null.
            this.employee = employee;
            statusValue = 1;
            date = DateTime.Today;
            startTime = TimeSpan.Zero;
            this.timeOffReason = timeOffReason;
            duration = 0;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            SetDefaults();

            // Mark as not dirty.
            this.IsDirty = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor for a fresh employee and reason, then writes the
        /// id directly to avoid marking the request dirty.
        /// </summary>
        public TimeOffRequest(int id)
            : this()
        {
            this.id = id;

            // Mark as not dirty.
            this.IsDirty = false;
        }

        /// <summary>
        /// The parameterless constructor runs first, then the loaded values overwrite its defaults,
        /// including any set by SetDefaults.
        /// </summary>
        public TimeOffRequest(
            int id,
            Employee employee,
            int statusValue,
            DateTime date,
            TimeSpan startTime,
            TimeOffReason timeOffReason,
            int duration,
            string notes,
            DateTime dateCreated,
            DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.employee = employee;
            this.statusValue = statusValue;
            this.date = date;
            this.startTime = startTime;
            this.timeOffReason = timeOffReason;
            this.duration = duration;
            this.notes = notes;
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
        ///An time off request entity.
        ///</returns>
        ///<remarks>
        ///Clone an entity to create a logically equivalent entity.
        ///</remarks>
        public TimeOffRequest Clone()
        {
            // The references given to the constructor are replaced right after by clones of the
            // employee and reason.
            TimeOffRequest clonedEntity = new TimeOffRequest(this.employee, this.timeOffReason);

            clonedEntity.ID = this.id;

            // The employee is deep-cloned so edits to the copy do not reach the original request's
            // employee.
            clonedEntity.Employee = this.employee.Clone();
            clonedEntity.StatusValue = this.statusValue;
            clonedEntity.Date = this.date;
            clonedEntity.StartTime = this.startTime;
            clonedEntity.TimeOffReason = this.timeOffReason.Clone();
            clonedEntity.Duration = this.duration;
            clonedEntity.Notes = this.notes;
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
        ///An time off request entity.
        ///</returns>
        ///<remarks>
        ///Copy an entity to create a logically new entity.
        ///</remarks>
        public TimeOffRequest CopyNew()
        {
            TimeOffRequest clonedEntity = new TimeOffRequest(this.employee, this.timeOffReason);

            // An ID of 0 makes the copy a new request to be stored separately; the employee and
            // reason keep their identities.
            clonedEntity.ID = 0;

            clonedEntity.Employee = this.employee.Clone();
            clonedEntity.StatusValue = this.statusValue;
            clonedEntity.Date = this.date;
            clonedEntity.StartTime = this.startTime;
            clonedEntity.TimeOffReason = this.timeOffReason.Clone();
            clonedEntity.Duration = this.duration;
            clonedEntity.Notes = this.notes;
            clonedEntity.DateCreated = this.dateCreated;
            clonedEntity.LastUpdated = this.lastUpdated;

            // Mark as not dirty.
            clonedEntity.IsDirty = false;

            return clonedEntity;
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
        ///A property used to manipulate the Employee property.
        ///</summary>
        public Employee Employee
        {
            get
            {
                return employee;
            }
            set
            {
                // Compared by reference unless Employee overloads the operator, so an equal but
                // separate employee marks the request dirty.
                if (this.employee != value)
                {
                    this.employee = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the StatusValue property.
        ///</summary>
        public int StatusValue
        {
            get
            {
                return statusValue;
            }
            set
            {
                if (this.statusValue != value)
                {
                    this.statusValue = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the Date property.
        ///</summary>
        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                if (this.date != value)
                {
                    this.date = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the StartTime property.
        ///</summary>
        public TimeSpan StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                if (this.startTime != value)
                {
                    this.startTime = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the TimeOffReason property.
        ///</summary>
        public TimeOffReason TimeOffReason
        {
            get
            {
                return timeOffReason;
            }
            set
            {
                if (this.timeOffReason != value)
                {
                    this.timeOffReason = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the Duration property.
        ///</summary>
        public int Duration
        {
            get
            {
                return duration;
            }
            set
            {
                if (this.duration != value)
                {
                    this.duration = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the Notes property.
        ///</summary>
        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                if (this.notes != value)
                {
                    this.notes = value;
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
                // Edits made directly to the attached employee or reason also make the request
                // dirty; a null child counts as clean.
                return base.IsDirty 
                    || (this.employee != null && this.employee.IsDirty)
                    || (this.timeOffReason != null && this.timeOffReason.IsDirty);
            }
        }

        #endregion

        #region Overrides

        ///<summary>
        ///Overrides ToString to return strings that are of more use in the application
        ///</summary>
        ///<returns>Employee and date in string</returns>
        public override string ToString()
        {
            string returnVal = string.Empty;

            // A null employee formats as an empty string.
            returnVal += string.Format("{0}", this.employee);
            returnVal += string.Format(", {0}", this.date.ToShortDateString());

            return returnVal;
        }
        #endregion
    }
}
