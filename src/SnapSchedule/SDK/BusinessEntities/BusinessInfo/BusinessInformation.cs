using System;
using System.Drawing;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// Represents a customer that uses the product. Holds information about the
    /// customer's enterprise.
    /// </summary>
    /// <remarks>The minimumRestDuration is the minimum number of minutes
    /// that an employee who is scheduled must be awake before returning to work for another
    /// scheduled shift. The notesColorValue is a numeric representation of the color used
    /// to mark schedule cells that have notes. Color is an ARGB value where A=Alpha, R=Red,
    /// G=Green and B=Blue.</remarks>
    public class BusinessInformation : BaseEntity
    {
        // common private data
        private int id;
        /// <summary>
        /// Empty by default, and ToString returns it as is.
        /// </summary>
        private string name = string.Empty;
        private ContactInfo contactInfo;
        private OvertimePayPolicy overtimePayPolicy;
        private string federalTaxIDNumber = string.Empty;
        /// <summary>
        /// Stored one-based (Sunday = 1 ... Saturday = 7). The DayOfWeek properties subtract one to
        /// map it onto the zero-based enum.
        /// </summary>
        private int workWeekStartDay = 1;
        private int calendarWeekStartDay = 1;
        /// <summary>
        /// Bit n stands for DayOfWeek value n (Sunday = bit 0), as IsVisibleDay tests it. 0xFF
        /// starts with every day visible.
        /// </summary>
        private int visibleDayMask = 0xFF;
        /// <summary>
        /// Minutes, per the class remarks.
        /// </summary>
        private int minimumRestDuration;
        private int notesColorValue;
        private ScheduleValidationOptions scheduleValidationOptions;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;
        /// <summary>
        /// Owned list. Clone and CopyNew copy each entry into the fresh list the constructor makes.
        /// </summary>
        private List<NonWorkingDay> nonWorkingDays;

        /// <summary>
        /// Construct a new <see cref="BusinessInformation"/> object with default values.
        /// </summary>
        public BusinessInformation()
        {
            // initialize members to default values
            id = 0;
            this.name = string.Empty;
            this.contactInfo = new ContactInfo();
            this.overtimePayPolicy = new OvertimePayPolicy();
            this.federalTaxIDNumber = string.Empty;
            this.workWeekStartDay = 1;          // Sunday
            this.calendarWeekStartDay = 1;      // Sunday
            this.visibleDayMask = 0xFF;
            this.minimumRestDuration = 0;
            this.notesColorValue = 0;
            this.scheduleValidationOptions = new ScheduleValidationOptions();
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;
            this.nonWorkingDays = new List<NonWorkingDay>();

            // call the method that sets the values that can change by region
            SetDefaults();

            // return dirty state to false
            IsDirty = false;
        }

        /// <summary>
        /// Construct a new <see cref="BusinessInformation"/> object with default values.
        /// </summary>
        public BusinessInformation(ContactInfo contactInfo, OvertimePayPolicy overtimePayPolicy)
        {
            // initialize members to default values
            id = 0;
            this.name = string.Empty;
            // Stored as passed, without copying. Clone and CopyNew call methods on both objects,
            // so they must be non-null before either is used.
            this.contactInfo = contactInfo;
            this.overtimePayPolicy = overtimePayPolicy;
            this.federalTaxIDNumber = string.Empty;
            this.workWeekStartDay = 1;          // Sunday
            this.calendarWeekStartDay = 1;      // Sunday
            this.visibleDayMask = 0xFF;
            this.minimumRestDuration = 0;
            this.notesColorValue = 0;
            this.scheduleValidationOptions = new ScheduleValidationOptions();
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;
            this.nonWorkingDays = new List<NonWorkingDay>();

            // call the method that sets the values that can change by region
            SetDefaults();

            // return dirty state to false
            IsDirty = false;
        }

        /// <summary>
        /// Construct a new <see cref="BusinessInformation"/> object with a specific id.
        /// </summary>
        public BusinessInformation(int id)
            : this()
        {
            // Chains to the parameterless constructor for every default, then overrides only the
            // id.
            this.id = id;

            // return dirty state to false
            IsDirty = false;
        }

        /// <summary>
        /// Construct a copy a <see cref="BusinessInformation"/> object with specific member values.
        /// </summary>
        public BusinessInformation(int id, string name, ContactInfo contactInfo, OvertimePayPolicy overtimePayPolicy,
            string federalTaxIDNumber, int workWeekStartDay, int calendarWeekStartDay, int visibleDayMask,
            int minimumRestDuration, int notesColorValue, ScheduleValidationOptions scheduleValidationOptions,
            DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            // The default constructor has already run, so NonWorkingDays is a new empty list. It
            // is not among these parameters.
            this.id = id;
            this.name = name;
            this.contactInfo = contactInfo;
            this.overtimePayPolicy = overtimePayPolicy;
            this.federalTaxIDNumber = federalTaxIDNumber;
            this.workWeekStartDay = workWeekStartDay;
            this.calendarWeekStartDay = calendarWeekStartDay;
            this.visibleDayMask = visibleDayMask;
            this.minimumRestDuration = minimumRestDuration;
            this.notesColorValue = notesColorValue;
            this.scheduleValidationOptions = scheduleValidationOptions;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            // return dirty state to false
            IsDirty = false;
        }

        /// <summary>
        /// Return a clone of this <see cref="BusinessInformation"/> object with the same member values.
        /// </summary>
        new public BusinessInformation Clone()
        {
            // The constructor arguments are replaced below by independent copies. Every property
            // assignment can raise the dirty flag, which is cleared at the end.
            BusinessInformation clone = new BusinessInformation(this.contactInfo, this.overtimePayPolicy);

            clone.ID = this.id;
            clone.Name = this.name;
            // Child objects are cloned so that edits to the clone do not reach this instance.
            clone.ContactInfo = this.contactInfo.Clone();
            clone.OvertimePayPolicy = this.overtimePayPolicy.Clone();
            clone.FederalTaxIDNumber = this.federalTaxIDNumber;
            clone.WorkWeekStartDay = this.workWeekStartDay;
            clone.CalendarWeekStartDay = this.calendarWeekStartDay;
            clone.VisibleDayMask = this.visibleDayMask;
            clone.MinimumRestDuration = this.minimumRestDuration;
            clone.NotesColorValue = this.notesColorValue;
            // Assigned by reference, so the clone and this object share one options instance.
            clone.ScheduleValidationOptions = this.scheduleValidationOptions;
            clone.DateCreated = this.dateCreated;
            clone.LastUpdated = this.lastUpdated;

            foreach (NonWorkingDay nonWorkingDay in this.NonWorkingDays)
            {
                clone.NonWorkingDays.Add(nonWorkingDay.Clone());
            }
            // Must stay after all property assignments, because each of them may set the flag.
            clone.IsDirty = false;

            return clone;
        }

        /// <summary>
        /// Return a copy this <see cref="BusinessInformation"/> object with new identities when persisted.
        /// </summary>
        new public BusinessInformation CopyNew()
        {
            // Same shape as Clone, but ID 0 and CopyNew on the children mark them as new records
            // when persisted.
            BusinessInformation copy = new BusinessInformation(this.contactInfo, this.overtimePayPolicy);

            copy.ID = 0;
            copy.Name = this.name;
            copy.ContactInfo = this.contactInfo.CopyNew();
            // Cloned rather than copied new, so the policy keeps its id and the copy refers to the
            // same stored policy.
            copy.OvertimePayPolicy = this.overtimePayPolicy.Clone();
            copy.FederalTaxIDNumber = this.federalTaxIDNumber;
            copy.WorkWeekStartDay = this.workWeekStartDay;
            copy.CalendarWeekStartDay = this.calendarWeekStartDay;
            copy.VisibleDayMask = this.visibleDayMask;
            copy.MinimumRestDuration = this.minimumRestDuration;
            copy.NotesColorValue = this.notesColorValue;
            copy.ScheduleValidationOptions = this.scheduleValidationOptions;
            copy.DateCreated = this.dateCreated;
            copy.LastUpdated = this.lastUpdated;

            foreach (NonWorkingDay nonWorkingDay in this.NonWorkingDays)
            {
                // Each non-working day gets a new identity as well.
                copy.NonWorkingDays.Add(nonWorkingDay.CopyNew());
            }
            copy.IsDirty = false;

            return copy;
        }

        /// <summary>
        /// Gets or sets the id.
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
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the contact information.
        /// </summary>
        public ContactInfo ContactInfo
        {
            get { return contactInfo; }
            set
            {
                if (contactInfo != value)
                {
                    contactInfo = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the overtime pay policy.
        /// </summary>
        public OvertimePayPolicy OvertimePayPolicy
        {
            get { return overtimePayPolicy; }
            set
            {
                if (overtimePayPolicy != value)
                {
                    overtimePayPolicy = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the federal tax identification number.
        /// </summary>
        public string FederalTaxIDNumber
        {
            get { return federalTaxIDNumber; }
            set
            {
                if (federalTaxIDNumber != value)
                {
                    federalTaxIDNumber = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets the starting day of work week.
        /// </summary>
        public DayOfWeek WorkWeekStartDayOfWeek
        {
            // Maps the one-based stored day to the enum. For example, 2 becomes (DayOfWeek)1 =
            // Monday.
            get { return (DayOfWeek)(workWeekStartDay - 1); }
        }

        /// <summary>
        /// Gets or sets the work week starting day number (Sunday = 1 ... Saturday = 7).
        /// </summary>
        public int WorkWeekStartDay
        {
            get { return workWeekStartDay; }
            set
            {
                if (workWeekStartDay != value)
                {
                    workWeekStartDay = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets the starting day of calendar week.
        /// </summary>
        public DayOfWeek CalendarWeekStartDayOfWeek
        {
            get { return (DayOfWeek)(calendarWeekStartDay - 1); }
        }

        /// <summary>
        /// Gets or sets the calendar week starting day number (Sunday = 1 ... Saturday = 7).
        /// </summary>
        public int CalendarWeekStartDay
        {
            get { return calendarWeekStartDay; }
            set
            {
                if (calendarWeekStartDay != value)
                {
                    calendarWeekStartDay = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the visible day mask.
        /// </summary>
        public int VisibleDayMask
        {
            get { return visibleDayMask; }
            set
            {
                if (visibleDayMask != value)
                {
                    visibleDayMask = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets the number of work hours for a number of minutes based on an 8-hour day.
        /// </summary>
        /// <param name="minutes">The minutes.</param>
        /// <returns>
        /// The number of work hours with a resolution of one tenth of an hour (6 minutes).
        /// </returns>
        /// <remarks>This method is used in Payroll reports to convert minutes to work hours</remarks>
        public double MinutesToFTE(int minutes)
        {
            // Minutes to hours, then divided by 8 and rounded to one decimal. For example, 300
            // minutes is 5 h, which is 0.625 and rounds to 0.6. 480 minutes is 1.0.
            return Math.Round((double)minutes / 60 / 8, 1);
        }

        /// <summary>
        /// Gets or sets the minimum rest duration between shifts.
        /// </summary>
        public int MinimumRestDuration
        {
            get { return minimumRestDuration; }
            set
            {
                if (minimumRestDuration != value)
                {
                    minimumRestDuration = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the notes color value.
        /// </summary>
        public int NotesColorValue
        {
            get { return notesColorValue; }
            set
            {
                if (notesColorValue != value)
                {
                    notesColorValue = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the notes color value.
        /// </summary>
        public Color NotesColor
        {
            // FromArgb unpacks the 32-bit value, so the default 0 gives fully transparent black.
            get { return Color.FromArgb(notesColorValue); }
            // Routes through NotesColorValue so that a change raises the dirty flag.
            set { NotesColorValue = value.ToArgb(); }
        }

        /// <summary>
        /// Gets or sets the schedule validation options.
        /// </summary>
        public ScheduleValidationOptions ScheduleValidationOptions
        {
            get { return scheduleValidationOptions; }
            set
            {
                if (scheduleValidationOptions != value)
                {
                    scheduleValidationOptions = value;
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
        /// Gets the non working days.
        /// </summary>
        public List<NonWorkingDay> NonWorkingDays
        {
            get { return this.nonWorkingDays; }
        }

        /// <summary>
        /// Finds the non working day object by date. 
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The non working day object.</returns>
        public NonWorkingDay FindNonWorkingDay(DateTime date)
        {
            foreach (NonWorkingDay nonWorkingDay in nonWorkingDays)
            {
                // Uses exact DateTime equality, so a date carrying a time of day does not match an
                // entry stored at midnight. The first match wins.
                if (nonWorkingDay.Date == date)
                    return nonWorkingDay;
            }
            return null;
        }

        /// <summary>
        /// Indicates whether the specified day of the week is visible.
        /// </summary>
        /// <param name="dayOfWeek">The day of week.</param>
        /// <returns>
        /// A visible value indicating whether or not dayOfWeek is visible.
        /// </returns>
        public bool IsVisibleDay(DayOfWeek dayOfWeek)
        {
            // Tests bit (int)dayOfWeek, with Sunday = bit 0 and Saturday = bit 6.
            return MathUtility.TestBit(this.visibleDayMask, (int)dayOfWeek);
        }

        /// <summary>
        /// Sets the visible day.
        /// </summary>
        /// <param name="dayOfWeek">The day of week.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetVisibleDay(DayOfWeek dayOfWeek, bool value)
        {
            // Works on a local copy and assigns through the property, so the dirty flag is raised
            // only when the mask actually changes.
            int newVisibleDayMask = this.VisibleDayMask;
            if (value)
            {
                MathUtility.SetBit(ref newVisibleDayMask, (int)dayOfWeek);
            }
            else
            {
                MathUtility.ClearBit(ref newVisibleDayMask, (int)dayOfWeek);
            }
            VisibleDayMask = newVisibleDayMask;
        }

        /// <summary>
        /// Gets the start of the work period for a particular date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The start date of the work period that the date falls within.</returns>
        public DateTime GetWorkPeriodStartDate(DateTime date)
        {
            // An ID of 0 means the policy has not been loaded. This check runs before delegating
            // to the policy.
            if (OvertimePayPolicy.ID == 0)
            {
                ArgumentValidation.Fail("Overtime pay policy data has not been populated.");
            }

            return this.OvertimePayPolicy.GetWorkPeriodStartDate(date, this.WorkWeekStartDayOfWeek);
        }

        /// <summary>
        /// Gets the end of the work period for a particular date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The end date of the work period that the date falls within.</returns>
        public DateTime GetWorkPeriodEndDate(DateTime date)
        {
            if (OvertimePayPolicy.ID == 0)
            {
                ArgumentValidation.Fail("Overtime pay policy data has not been populated.");
            }

            // The start plus the period length minus one gives the last day, inclusive. For
            // example, a 7-day period starting Sunday ends on Saturday.
            return GetWorkPeriodStartDate(date).AddDays(this.OvertimePayPolicy.GetDaysInWorkPeriod(date) - 1);
        }

        /// <summary>
        /// Gets the start of another work period.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="periodOffset">Relative offset.</param>
        /// <returns>The start of a work period offset from the work period that the date falls within.</returns>
        public DateTime GetWorkPeriodStartDate(DateTime date, int periodOffset)
        {
            // this loop is O(periodOffset) but because periodOffset is usually small, the performance cost is low
            for (int i = 0; i < Math.Abs(periodOffset); i++)
            {
                // Each step moves to the day after the current period ends (forward) or the day
                // before it starts (backward). This lets the walk follow periods of differing
                // lengths. An offset of 0 returns the period that contains date.
                if (periodOffset > 0)
                {
                    date = GetWorkPeriodEndDate(date).AddDays(1);
                }
                else if (periodOffset < 0)
                {
                    date = GetWorkPeriodStartDate(date).AddDays(-1);
                }
            }
            return GetWorkPeriodStartDate(date);
        }

        /// <summary>
        /// Gets the end of another work period.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="periodOffset">Relative offset.</param>
        /// <returns>The end of a work period offset from the work period that the date falls within.</returns>
        public DateTime GetWorkPeriodEndDate(DateTime date, int periodOffset)
        {
            // this loop is O(periodOffset) but because periodOffset is usually small, the performance cost is low
            for (int i = 0; i < Math.Abs(periodOffset); i++)
            {
                if (periodOffset > 0)
                {
                    date = GetWorkPeriodEndDate(date).AddDays(1);
                }
                else if (periodOffset < 0)
                {
                    date = GetWorkPeriodStartDate(date).AddDays(-1);
                }
            }
            // After the walk, date lies inside the target period, so its end is returned.
            return GetWorkPeriodEndDate(date);
        }

        /// <summary>
        /// Determines whether the specified date is visible and working day based upon
        /// the corresponding <see cref="VisibleDayMask"/> bit and whether the date
        /// is not an entry in the <see cref="NonWorkingDays"/> collection.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>
        /// 	<c>true</c> if the specified date is visible and is working day; otherwise, <c>false</c>.
        /// </returns>
        public bool IsVisibleAndWorking(DateTime date)
        {
            bool result = true;
            // A date qualifies only if its weekday bit is set and it is absent from
            // NonWorkingDays.
            result &= IsVisibleDay(date.DayOfWeek);
            result &= FindNonWorkingDay(date) == null;
            return result;
        }

        /// <summary>
        /// Finds the first visible working date.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <returns>The first visible working date within this <see cref="BusinessInformation"/>.</returns>
        public DateTime FindFirstVisibleWorkingDate(DateTime startDate)
        {
            bool found = false;

            DateTime result = startDate;
            // Steps one day at a time. startDate itself is returned when it qualifies, and the
            // loop ends only once a qualifying day is found.
            while (!found)
            {
                if (IsVisibleAndWorking(result))
                {
                    found = true;
                }
                else
                {
                    result = result.AddDays(1);
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the next visible day that's marked as a work day.  
        /// During compressed MWFS schedule, visible
        /// working day is set to Monday, Wednesday, Friday.  If the start date is, say, a Monday, then
        /// the next visible working day would be Wednesday, even though Monday is considered
        /// a visible day.
        /// </summary>
        /// <param name="startDate">The starting date.</param>
        /// <returns></returns>
        public DateTime FindNextVisibleWorkingDate(DateTime startDate)
        {
            return FindNextVisibleWorkingDate(startDate, 1);
        }

        /// <summary>
        /// Finds the next visible day that's marked as a work day.  
        /// During compressed MWFS schedule, visible
        /// working day is set to Monday, Wednesday, Friday.  If the start date is a Monday, and
        /// this is the first time this method is called, then the next visible 
        /// working day would be Wednesday, even though Monday is considered
        /// a visible day.  If the method is called again with the previous
        /// result fed back, then the next result would be Friday.
        /// </summary>
        /// <param name="startDate">The starting date.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public DateTime FindNextVisibleWorkingDate(DateTime startDate, int count)
        {
            // First snaps to a working date on or after startDate, then advances count times, each
            // search starting the day after the last result. A count of 0 returns the snapped
            // date.
            DateTime result = FindFirstVisibleWorkingDate(startDate);
            for (int i = 0; i < count; i++)
            {
                result = result.AddDays(1);
                result = FindFirstVisibleWorkingDate(result);
            }

            return result;
        }

        /// <summary>
        /// Counts the number of visible working dates.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns>The number of visible working dates in this <see cref="BusinessInformation"/>.</returns>
        public int CountVisibleWorkingDates(DateTime startDate, DateTime endDate)
        {
            int count = 0;
            // Both ends are inclusive. If endDate is before startDate, the result is 0.
            for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
            {
                if (IsVisibleAndWorking(date))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Indicates whether or not this object contains unsaved changes.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool result = base.IsDirty;
                // Also reports dirty when the contact or policy has unsaved changes. Non-working
                // days and validation options are not consulted.
                result |= contactInfo != null && contactInfo.IsDirty;
                result |= overtimePayPolicy != null && overtimePayPolicy.IsDirty;
                return result;
            }
        }

        /// <summary>
        /// Return a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            text += string.Format("{0}", name);
            return text;
        }
    }
}
