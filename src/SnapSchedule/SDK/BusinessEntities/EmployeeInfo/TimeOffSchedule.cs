using System;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    public class TimeOffSchedule : TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.BaseEntity
    {
        #region Common Members

        // common private data
        private int id;
        private Employee employee;
        private DateTime date = System.DateTime.Today;
        private TimeSpan startTime = TimeSpan.Zero;
        private TimeOffReason timeOffReason;
        /// <summary>
        /// Minutes. EndTime is derived as StartTime plus this value.
        /// </summary>
        private int duration;
        private string notes = string.Empty;
        private DateTime dateCreated = System.DateTime.Today;
        private DateTime lastUpdated = System.DateTime.Today;

        /// <summary>
        /// Construct a new <see cref="TimeOffSchedule"/> object.
        /// </summary>
        public TimeOffSchedule()
        {
            // initialize members to default values
            this.id = 0;
            // Non-null defaults so that Clone and ToString have objects to work with.
            this.employee = new Employee();
            this.date = System.DateTime.Today;
            this.startTime = TimeSpan.Zero;
            this.timeOffReason = new TimeOffReason();
            this.duration = 0;
            this.notes = string.Empty;
            this.dateCreated = System.DateTime.Today;
            this.lastUpdated = System.DateTime.Today;

            // call the method that overrides the values that can change by region
            this.SetDefaults();

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Construct a new <see cref="TimeOffSchedule"/> object with the specified employee.
        /// </summary>
        public TimeOffSchedule(Employee employee, TimeOffReason timeOffReason)
        {
            // initialize members to default values
            this.id = 0;
            this.employee = employee;
            this.date = System.DateTime.Today;
            this.startTime = TimeSpan.Zero;
            this.timeOffReason = timeOffReason;
            this.duration = 0;
            this.notes = string.Empty;
            this.dateCreated = System.DateTime.Today;
            this.lastUpdated = System.DateTime.Today;

            // call the method that overrides the values that can change by region
            this.SetDefaults();

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Construct the <see cref="TimeOffSchedule"/> object to represent the timeOffSchedule with the specified id.
        /// </summary>
        /// <param name="id">The timeOffSchedule id.</param>
        public TimeOffSchedule(int id)
            : this()
        {
            this.id = id;

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Construct the <see cref="TimeOffSchedule"/> object to represent the timeOffSchedule with specific member values.
        /// </summary>
        public TimeOffSchedule(int id, Employee employee, DateTime date, TimeSpan startTime, TimeOffReason timeOffReason,
            int duration, string notes, DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.employee = employee;
            this.date = date;
            this.startTime = startTime;
            this.timeOffReason = timeOffReason;
            this.duration = duration;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Return a clone of this <see cref="TimeOffSchedule"/> object with the same member values.
        /// </summary>
        new public TimeOffSchedule Clone()
        {
            // Both children are cloned, not copied new, so they keep their ids. CopyNew differs
            // only in resetting this entry's own ID.
            return new TimeOffSchedule(this.employee, this.timeOffReason)
            {
                ID = this.id,
                Employee = this.employee.Clone(),
                Date = this.date,
                StartTime = this.startTime,
                TimeOffReason = this.timeOffReason.Clone(),
                Duration = this.duration,
                Notes = this.notes,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false
            };
        }

        /// <summary>
        /// Return a copy of this <see cref="TimeOffSchedule"/> object with new identities when persisted.
        /// </summary>
        new public TimeOffSchedule CopyNew()
        {
            return new TimeOffSchedule(this.employee, this.timeOffReason)
            {
                ID = 0,
                Employee = this.employee.Clone(),
                Date = this.date,
                StartTime = this.startTime,
                TimeOffReason = this.timeOffReason.Clone(),
                Duration = this.duration,
                Notes = this.notes,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false
            };
        }

        /// <summary>
        /// Gets or sets the timeOffSchedule id.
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
        /// Gets or sets the timeOffSchedule.
        /// </summary>
        public Employee Employee
        {
            get { return employee; }
            set
            {
                if (employee != value)
                {
                    employee = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the date.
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
        /// Gets or sets the start time.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return startTime; }
            set
            {
                if (startTime != value)
                {
                    startTime = value;
                    IsDirty = true;
                }
            }
        }

        private static readonly TimeSpan AllDayStartTime = new TimeSpan(0, 0, 0);
        private static readonly TimeSpan AllDayEndTime = new TimeSpan(24, 0, 0);
        /// <summary>
        /// Public defaults of 08:00 to 17:00 (540 minutes). IsAllDay uses the same times when
        /// switched off.
        /// </summary>
        public static readonly TimeSpan DefaultStartTime = new TimeSpan(8, 0, 0);
        public static readonly TimeSpan DefaultEndTime = new TimeSpan(17, 0, 0);

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        /// <remarks>This property is a shortcut to StartTime + Duration,
        /// which is stored in the database.</remarks>
        public TimeSpan EndTime
        {
            get
            {
                // Not wrapped at midnight. For example, 22:00 plus 180 minutes gives 1.01:00
                // rather than 01:00.
                return startTime.Add(new TimeSpan(0, duration, 0));
            }
            set
            {
                // An end earlier than the start is taken to cross midnight. For example, 22:00 to
                // 02:00 gives -1200 + 1440 = 240 minutes. Fractional minutes are truncated by the
                // int cast.
                if (value >= startTime)
                {
                    Duration = (int)value.Subtract(startTime).TotalMinutes;
                }
                else
                {
                    Duration = (int)value.Subtract(startTime).TotalMinutes + 1440;
                }
            }
        }

        /// <summary>
        /// Flags whether or not this time off period is an all day event.
        /// </summary>
        public bool IsAllDay
        {
            // All day means a start of 00:00 and a duration of exactly 1440 minutes, so the end is
            // 24:00.
            get { return startTime == AllDayStartTime && EndTime == AllDayEndTime; }
            set
            {
                if (IsAllDay != value)
                {
                    if (value)
                    {
                        // StartTime must be set before EndTime, because EndTime derives Duration
                        // from the current start.
                        StartTime = AllDayStartTime;
                        EndTime = AllDayEndTime;
                    }
                    else
                    {
                        // pick some time for beginning and end since they aren't used
                        StartTime = new TimeSpan(8, 0, 0);
                        // 08:00 to 17:00 gives a Duration of 540 minutes.
                        EndTime = new TimeSpan(17, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the timeOffReason.
        /// </summary>
        public TimeOffReason TimeOffReason
        {
            get { return timeOffReason; }
            set
            {
                if (timeOffReason != value)
                {
                    timeOffReason = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <remarks>This property stores the duration in the database.</remarks>
        public int Duration
        {
            get { return duration; }
            set
            {
                if (duration != value)
                {
                    duration = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets the effective duration of this time off event, typically used for 
        /// calculating pay. If the duration is an all day event, then the 
        /// <see cref="TimeOffReason.AllDayDuration"/> will be returned
        /// otherwise the <see cref="Duration"/> will be returned.
        /// </summary>
        public int EffectiveDuration
        {
            get
            {
                if (IsAllDay)
                {
                    // An all-day entry counts the reason's configured minutes rather than the
                    // stored 1440.
                    return this.timeOffReason.AllDayDuration;
                }
                else
                {
                    return this.duration;
                }
            }
        }

        /// <summary>
        /// Gets or sets the timeOffSchedule notes.
        /// </summary>
        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the date this object was created.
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
        /// Gets or sets the date this object was last updated.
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
        /// Indicates whether or not this object contains unsaved changes.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool result = base.IsDirty;
                result |= employee != null && employee.IsDirty;
                result |= timeOffReason != null && timeOffReason.IsDirty;
                return result;
            }
        }

        /// <summary>
        /// Return a string that represents the current timeOffSchedule.
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            // Uses the employee's own ToString, followed by the short date.
            text += string.Format("{0}", employee);
            text += string.Format(", {0}", date.ToShortDateString());
            return text;
        }

        /// <summary>
        /// Set the values that can change by region to default values.
        /// </summary>
        protected override void SetDefaults()
        {
            // Goes through the properties, so the dirty flag is raised, and the constructors reset
            // it afterwards. A new entry therefore defaults to all day, with 1440 minutes
            // replacing the 0 set earlier.
            StartTime = AllDayStartTime;
            EndTime = AllDayEndTime;
        }
        #endregion
    }
}
