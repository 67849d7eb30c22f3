using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
	/// <summary>
	/// Business logic for an employee availability schedule
	/// </summary>
	public class AvailabilitySchedule : BaseEntity
	{
		#region Fields
		private int id;
		private int employeeID;
        private DateTime exceptionDate = DateTime.Today;
		private int dayValue;
		private TimeSpan startTime = new TimeSpan(0);
		private TimeSpan endTime = new TimeSpan(0);
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
		public int ID
		{
			get
			{
				return id;
			}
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
		/// Gets or sets the employee ID.
		/// </summary>
		public int EmployeeID
		{
			get
			{
				return employeeID;
			}
			set
			{
				if (employeeID != value)
				{
					employeeID = value;
					IsDirty = true;
				}
			}
		}

        /// <summary>
        /// Gets or sets the exception date (optional).
        /// </summary>
        public DateTime ExceptionDate
        {
            get
            {
                return exceptionDate;
            }
            set
            {
                if (exceptionDate != value)
                {
                    exceptionDate = value;
                    IsDirty = true;
                }
            }
        }
       
        /// <summary>
        /// Gets or sets the day value.
        /// </summary>
		public int DayValue
		{
			get
			{
				return dayValue;
			}
			set
			{
				if (dayValue != value)
				{
					dayValue = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
        /// Gets or sets the start time.
        /// </summary>
        public TimeSpan StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                if (startTime != value)
                {
					startTime = value;
                    IsDirty = true;
                }
            }
        }
       
        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public TimeSpan EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                if (endTime != value)
                {
					endTime = value;
                    IsDirty = true;
                }
            }
        }
       
        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        public DateTime DateCreated
        {
            get
            {
                return dateCreated;
            }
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
        /// Gets or sets the date last updated.
        /// </summary>
        public DateTime LastUpdated
        {
            get
            {
                return lastUpdated;
            }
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
		/// Gets or sets a boolean to indicate the dirty state of the object.
        /// </summary>
		public override bool IsDirty
		{
            get
            {
						  // Only the entity's own flag counts; there is no child object whose
						  // changes are included here.
						  bool dirty = base.IsDirty;

                return dirty;
            }
        }
        #endregion
        
        #region Constructors
		/// <summary>
		/// Class constructor.
		/// </summary>
        public AvailabilitySchedule()
            : base()
        {
			id = 0;
			employeeID = 0;
            exceptionDate = DateTime.Today;
			dayValue = 0;
			startTime = new TimeSpan(0);
			endTime = new TimeSpan(0);
			dateCreated = DateTime.Today;
			lastUpdated = DateTime.Today;

			// SetDefaults goes through the properties and overrides the field values above:
			// Monday, no exception date and the all-day times.
			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
        /// Value constructor.
        /// </summary>
        public AvailabilitySchedule(int id)
            : this()
        {
            this.id = id;
			IsDirty = false;
        }
        
		/// <summary>
        /// Value constructor.
        /// </summary>
        public AvailabilitySchedule( int id, int employeeID, DateTime exceptionDate, int dayValue, TimeSpan startTime, TimeSpan endTime, DateTime dateCreated, DateTime lastUpdated )
        : this()
        {
            this.id = id;
			this.employeeID = employeeID;
            this.exceptionDate = exceptionDate;
			this.dayValue = dayValue;
			this.startTime = startTime;
			this.endTime = endTime;
			this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

			// Fields are assigned directly after this() ran SetDefaults, so these values replace
			// the defaults without going through the setters.
			IsDirty = false;
        }
		#endregion
		#region Utility Methods

		/// <summary>
		/// Creates a copy of a AvailabilitySchedule.
		/// </summary>
		public AvailabilitySchedule Clone()
		{
			// The parameterless constructor runs SetDefaults first; every field is then
			// overwritten, and IsDirty is cleared last because the setters mark it dirty.
			AvailabilitySchedule availabilitySchedule = new AvailabilitySchedule()
				{
					ID = this.id,
					EmployeeID = this.employeeID,
					ExceptionDate = this.exceptionDate,
					DayValue = this.dayValue,
					StartTime = this.startTime,
					EndTime = this.endTime,
					DateCreated = this.dateCreated,
					LastUpdated = this.lastUpdated,
					IsDirty = false

				};
			return availabilitySchedule;
		}
		
		/// <summary>
		/// Create a new copy of a AvailabilitySchedule.
		/// This is used in cases where you need a copy of an AvailabilitySchedule, but you need to invalidate it to indicate that it has been saved as a new record.
		/// </summary>
		public AvailabilitySchedule CopyNew()
		{
			// ID 0 makes the copy a new record when saved; everything else matches the source.
			AvailabilitySchedule availabilitySchedule = new AvailabilitySchedule()
				{
					ID = 0,
					EmployeeID = this.employeeID,
					ExceptionDate = this.exceptionDate,
					DayValue = this.dayValue,
					StartTime = this.startTime,
					EndTime = this.endTime,
					DateCreated = this.dateCreated,
					LastUpdated = this.lastUpdated,
					IsDirty = false
				};
			return availabilitySchedule;
		}
		#endregion


		#region Overrides
		/// <summary>
		/// Returns a string that represents the current AvailabilitySchedule.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			string str = string.Empty;
			str += String.Format("{0}", employeeID);
			return str;
		}
		#endregion


		#region Public Methods
		///<summary>
		/// Sets the default values for a new record.
		///</summary>
		protected override void SetDefaults()
		{
			SetDefaults(DayOfWeek.Monday);
		}

		///<summary>
		/// Sets the default values for a new record.
		///</summary>
		public void SetDefaults(DayOfWeek dayOfWeek)
		{
			// DayOfWeek is stored in DayValue shifted by one, so Monday (1) is stored as 2 and
			// Sunday (0) as 1.
			this.DayOfWeek = dayOfWeek;
			this.IsException = false;
			this.StartTime = AllDayStartTime;
			this.EndTime = AllDayEndTime;
		}

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="dayOfWeek">DayOfWeek of the availability schedule.</param>
		public AvailabilitySchedule(DayOfWeek dayOfWeek)
			: this()
		{
			SetDefaults(dayOfWeek);
		}

		/// <summary>
		/// Gets the time range.
		/// </summary>
		public TimeRange TimeRange
		{
			get
			{
				// An end at or before the start is taken to run into the next day: 22:00 to 06:00
				// becomes 22:00 to 30:00. The all-day case 00:00 to 00:00 becomes 00:00 to 24:00.
				return new TimeRange( startTime, endTime <= startTime ? endTime.Add(new TimeSpan(24,0,0)) : endTime);
			}
		}		
		
		/// <summary>
		/// If the start time is the AllDay Start time, and the end time is the AllDay End time then this is an allday availabilitySchedule.
		/// </summary>
		public bool IsAllDay
		{
			get
			{
				// AllDayStartTime and AllDayEndTime are both midnight, so any entry running from
				// 00:00 to 00:00 counts as all day.
				return startTime == AllDayStartTime && endTime == AllDayEndTime;
			}
		}

		/// <summary>
		/// Gets or sets the DayOfWeek of the availability schedule.
		/// </summary>
		public DayOfWeek DayOfWeek
		{
			get 
			{
                // A DayValue that does not map to a DayOfWeek after subtracting one, such as 0 or
                // 8, reads back as Sunday.
                if (ArgumentValidation.CheckEnum(typeof(DayOfWeek), dayValue - 1))
				{
					return (DayOfWeek)(dayValue - 1);
				}
				return DayOfWeek.Sunday;
			}
			set
			{
				DayValue = (int)value + 1;
			}
		}
			
		/// <summary>
		/// If the start time is not null, the availability schedule is available.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				// Availability is shown only by the start time; an end time alone is never
				// checked.
				return startTime != Sql.NullTime;
			}
			set
			{
				// Only a real change rewrites the times, so turning on an entry that is already
				// available keeps its custom hours.
				if ( IsAvailable != value )
				{
					if( value )
					{
						this.StartTime = AllDayStartTime;
						this.EndTime = AllDayEndTime;
					}
					else
					{
						this.StartTime = Sql.NullTime;
						this.EndTime = Sql.NullTime;
					}
				}
			}
		}

		/// <summary>
		/// If the exception date is not null, the availability schedule is an exception.
		/// </summary>
		public bool IsException
		{
			get
			{
				return exceptionDate != Sql.NullDate;
			}
			// Switching on stamps today's date as the exception date; switching off stores the
			// null date that marks a weekly entry.
			set
			{
				if ( IsException != value )
				{
					if( value )
					{
						this.ExceptionDate = DateTime.Today;
					}
					else
					{
						this.ExceptionDate = Sql.NullDate;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Compares two availability schedules for ordering.
		/// </summary>
		/// <param name="a">First availability schedule</param>
		/// <param name="b">Second availability schedule</param>
		public static int CompareTo( AvailabilitySchedule a, AvailabilitySchedule b )
		{
			// Ordering: weekly entries sort before exception entries because false sorts before
			// true, then by exception date, day, start time and end time.
			int returnValue = a.IsException.CompareTo( b.IsException );
			if (returnValue == 0)
			{
				returnValue = a.exceptionDate.CompareTo(b.exceptionDate);
			}
			if (returnValue == 0)
			{
				returnValue = a.dayValue.CompareTo(b.dayValue);
			}
			if (returnValue == 0)
			{
				returnValue = a.startTime.CompareTo(b.startTime);
			}
			if (returnValue == 0)
			{
				returnValue = a.endTime.CompareTo(b.endTime);
			}
			return returnValue;
		}

		/// <summary>
		/// The start time of All Day availability.
		/// </summary>
        public static readonly TimeSpan AllDayStartTime = new TimeSpan( 0, 0, 0);
		
		/// <summary>
		/// The end time of All Day availability.
		/// </summary>
		public static readonly TimeSpan AllDayEndTime = new TimeSpan(0, 0, 0);
		
		/// <summary>
		/// The default start time.
		/// </summary>
		public static readonly TimeSpan DefaultStartTime = new TimeSpan(8, 0, 0);

		/// <summary>
		/// The default end time.
		/// </summary>
		public static readonly TimeSpan DefaultEndTime = new TimeSpan(17, 0, 0);
	}
}
