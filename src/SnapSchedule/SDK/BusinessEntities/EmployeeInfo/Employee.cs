/*
 * Holds an employee's scalar fields, owned child objects and child lists, and answers availability
 * questions from its AvailabilitySchedule rows. Each scalar setter marks the employee dirty only
 * on a real change. Setting IsDirty false clears only the employee's own flag, while reading it
 * also ORs in the owned objects. Clone fills a fresh Employee through the setters, clones each
 * owned object and list entry, and clears the flag last. IsAvailable gathers
 * FindAvailabilityDateRanges for every day the request touches, starting a day early, then walks a
 * covered point across those ranges.
 */
using System;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    /// <summary>
    /// An employee with its locations, assignment reasons, skills, allowed tasks and
    /// availability. IsDirty also reports changes inside ContactInfo, CustomInfo and PictureInfo;
    /// changes to the child lists do not mark the employee dirty.
    /// </summary>
    public class Employee : BaseEntity
    {
        public Employee()
        {
            this.SetDefaults();
            // This resets only the base flag; the IsDirty getter below still adds in ContactInfo,
            // CustomInfo and PictureInfo.
            this.IsDirty = false;
        }

        /// <summary>
        /// A placeholder that carries only the ID of a stored employee.
        /// </summary>
        public Employee(int id)
            : this()
        {
            // Written to the field rather than through ID, whose setter would mark a change, so
            // the placeholder reads as unchanged.
            this.id = id;
            this.IsDirty = false;
        }

        /// <summary>
        /// The child objects and every entry of the child lists are cloned, so the copy shares
        /// nothing with this employee (the persistence cache hands out such copies).
        /// </summary>
        public Employee Clone()
        {
            // Built empty and filled through the setters, each of which marks the copy dirty when
            // its value changes.
            Employee employee = new Employee();

            employee.ID = this.id;
            employee.Code = this.code;
            employee.Name = this.name;
            employee.IsActive = this.isActive;
            employee.IsPortalAllowed = this.isPortalAllowed;
            employee.IsInPortalDirectory = this.isInPortalDirectory;
            employee.PortalPassword = this.portalPassword;
            // Definition.Clone copies the ID and every field, so Position, Gender and Team on the
            // copy are separate objects with the same IDs.
            employee.Position = this.position.Clone();
            employee.HourlyCost = this.hourlyCost;
            employee.ContactInfo = this.contactInfo.Clone();
            employee.CustomInfo = this.customInfo.Clone();
            employee.DesiredWorkWeekDuration = this.desiredWorkWeekDuration;
            employee.MaxWorkDurationPerDay = this.maxWorkDurationPerDay;
            employee.MinWorkDurationPerDay = this.minWorkDurationPerDay;
            employee.MaxWorkDurationPerWeek = this.maxWorkDurationPerWeek;
            employee.MinWorkDurationPerWeek = this.minWorkDurationPerWeek;
            employee.MaxOvertimeDurationPerDay = this.maxOvertimeDurationPerDay;
            employee.MaxOvertimeDurationPerWeek = this.maxOvertimeDurationPerWeek;
            employee.MaxConsecutiveWorkDays = this.maxConsecutiveWorkDays;
            employee.IsOvertimeExempt = this.isOvertimeExempt;
            employee.DateStarted = this.dateStarted;
            employee.DateTerminated = this.dateTerminated;
            employee.Gender = this.gender.Clone();
            employee.Team = this.team.Clone();
            employee.PictureInfo = this.pictureInfo.Clone();
            employee.Notes = this.notes;
            employee.DateCreated = this.dateCreated;
            employee.LastUpdated = this.lastUpdated;

            // The lists have no setters, so they are filled through their getters; entries keep
            // their original order.
            foreach (EmployeeLocation employeeLocation in this.employeeLocations)
            {
                employee.EmployeeLocations.Add(employeeLocation.Clone());
            }
            foreach (EmployeeAssignmentReason employeeAssignmentReason in this.employeeAssignmentReasons)
            {
                employee.EmployeeAssignmentReasons.Add(employeeAssignmentReason.Clone());
            }
            foreach (EmployeeSkill employeeSkill in this.employeeSkills)
            {
                employee.EmployeeSkills.Add(employeeSkill.Clone());
            }
            foreach (EmployeeTask employeeTask in this.employeeTasks)
            {
                employee.EmployeeTasks.Add(employeeTask.Clone());
            }
            foreach (AvailabilitySchedule availabilitySchedule in this.availabilitySchedules)
            {
                employee.AvailabilitySchedules.Add(availabilitySchedule.Clone());
            }

            // The setters above mark the copy dirty, so the flag is cleared at the end.
            employee.IsDirty = false;

            return employee;
        }

        #region Properties

        public int ID
        {
            get { return this.id; }
            set
            {
                // Every setter below follows this pattern: an equal value leaves IsDirty as it
                // was, a different one sets it, and none clears it.
                if (this.id != value)
                {
                    this.id = value;
                    IsDirty = true;
                }
            }
        }

        public string Code
        {
            get { return this.code; }
            set
            {
                if (this.code != value)
                {
                    this.code = value;
                    IsDirty = true;
                }
            }
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    IsDirty = true;
                }
            }
        }

        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;
                    IsDirty = true;
                }
            }
        }

        public bool IsPortalAllowed
        {
            get { return this.isPortalAllowed; }
            set
            {
                if (this.isPortalAllowed != value)
                {
                    this.isPortalAllowed = value;
                    IsDirty = true;
                }
            }
        }

        public bool IsInPortalDirectory
        {
            get { return this.isInPortalDirectory; }
            set
            {
                if (this.isInPortalDirectory != value)
                {
                    this.isInPortalDirectory = value;
                    IsDirty = true;
                }
            }
        }

        public string PortalPassword
        {
            get { return this.portalPassword; }
            set
            {
                if (this.portalPassword != value)
                {
                    this.portalPassword = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Never null: persistence writes Position.ID unguarded.
        /// </summary>
        public Definition Position
        {
            get { return this.position; }
            set
            {
                if (this.position != value)
                {
                    this.position = value;
                    IsDirty = true;
                }
            }
        }

        public decimal HourlyCost
        {
            get { return this.hourlyCost; }
            set
            {
                // Decimal equality compares values, so setting 20.00m over 20m is no change and
                // leaves IsDirty alone.
                if (this.hourlyCost != value)
                {
                    this.hourlyCost = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Owned by the employee: saved and deleted with it. Never null.
        /// </summary>
        public ContactInfo ContactInfo
        {
            get { return this.contactInfo; }
            set
            {
                if (this.contactInfo != value)
                {
                    this.contactInfo = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Owned by the employee: saved and deleted with it. Never null.
        /// </summary>
        public CustomInfo CustomInfo
        {
            get { return this.customInfo; }
            set
            {
                if (this.customInfo != value)
                {
                    this.customInfo = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The duration limits below are in minutes.
        /// </summary>
        public int DesiredWorkWeekDuration
        {
            get { return this.desiredWorkWeekDuration; }
            set
            {
                if (this.desiredWorkWeekDuration != value)
                {
                    this.desiredWorkWeekDuration = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// With minutes as the unit, a ten-hour daily maximum is stored as 600.
        /// </summary>
        public int MaxWorkDurationPerDay
        {
            get { return this.maxWorkDurationPerDay; }
            set
            {
                if (this.maxWorkDurationPerDay != value)
                {
                    this.maxWorkDurationPerDay = value;
                    IsDirty = true;
                }
            }
        }

        public int MinWorkDurationPerDay
        {
            get { return this.minWorkDurationPerDay; }
            set
            {
                if (this.minWorkDurationPerDay != value)
                {
                    this.minWorkDurationPerDay = value;
                    IsDirty = true;
                }
            }
        }

        public int MaxWorkDurationPerWeek
        {
            get { return this.maxWorkDurationPerWeek; }
            set
            {
                if (this.maxWorkDurationPerWeek != value)
                {
                    this.maxWorkDurationPerWeek = value;
                    IsDirty = true;
                }
            }
        }

        public int MinWorkDurationPerWeek
        {
            get { return this.minWorkDurationPerWeek; }
            set
            {
                if (this.minWorkDurationPerWeek != value)
                {
                    this.minWorkDurationPerWeek = value;
                    IsDirty = true;
                }
            }
        }

        public int MaxOvertimeDurationPerDay
        {
            get { return this.maxOvertimeDurationPerDay; }
            set
            {
                if (this.maxOvertimeDurationPerDay != value)
                {
                    this.maxOvertimeDurationPerDay = value;
                    IsDirty = true;
                }
            }
        }

        public int MaxOvertimeDurationPerWeek
        {
            get { return this.maxOvertimeDurationPerWeek; }
            set
            {
                if (this.maxOvertimeDurationPerWeek != value)
                {
                    this.maxOvertimeDurationPerWeek = value;
                    IsDirty = true;
                }
            }
        }

        public int MaxConsecutiveWorkDays
        {
            get { return this.maxConsecutiveWorkDays; }
            set
            {
                if (this.maxConsecutiveWorkDays != value)
                {
                    this.maxConsecutiveWorkDays = value;
                    IsDirty = true;
                }
            }
        }

        public bool IsOvertimeExempt
        {
            get { return this.isOvertimeExempt; }
            set
            {
                if (this.isOvertimeExempt != value)
                {
                    this.isOvertimeExempt = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime DateStarted
        {
            get { return this.dateStarted; }
            set
            {
                if (this.dateStarted != value)
                {
                    this.dateStarted = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Sql.NullDate (stored as no date) while the employee has not left.
        /// </summary>
        public DateTime DateTerminated
        {
            get { return this.dateTerminated; }
            set
            {
                if (this.dateTerminated != value)
                {
                    this.dateTerminated = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Never null, like Position.
        /// </summary>
        public Definition Gender
        {
            get { return this.gender; }
            set
            {
                if (this.gender != value)
                {
                    this.gender = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Never null, like Position.
        /// </summary>
        public Definition Team
        {
            get { return this.team; }
            set
            {
                if (this.team != value)
                {
                    this.team = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Never null. ID 0 and no Picture mean the employee has no picture.
        /// </summary>
        public PictureInfo PictureInfo
        {
            get { return this.pictureInfo; }
            set
            {
                if (this.pictureInfo != value)
                {
                    this.pictureInfo = value;
                    IsDirty = true;
                }
            }
        }

        public string Notes
        {
            get { return this.notes; }
            set
            {
                if (this.notes != value)
                {
                    this.notes = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime DateCreated
        {
            get { return this.dateCreated; }
            set
            {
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

        public List<EmployeeLocation> EmployeeLocations
        {
            get { return this.employeeLocations; }
        }

        public List<EmployeeAssignmentReason> EmployeeAssignmentReasons
        {
            get { return this.employeeAssignmentReasons; }
        }

        public List<EmployeeSkill> EmployeeSkills
        {
            get { return this.employeeSkills; }
        }

        /// <summary>
        /// The tasks the employee may be assigned (IsTaskAllowed).
        /// </summary>
        public List<EmployeeTask> EmployeeTasks
        {
            get { return this.employeeTasks; }
        }

        /// <summary>
        /// Weekly rows (one or more per DayOfWeek) and exception rows for single dates.
        /// </summary>
        public List<AvailabilitySchedule> AvailabilitySchedules
        {
            get { return this.availabilitySchedules; }
        }

        /// <summary>
        /// The Location of the first EmployeeLocation marked IsHome, or null when there is none.
        /// </summary>
        public Location HomeLocation
        {
            get
            {
                // Scans in list order, so when several rows are marked IsHome the first one wins.
                foreach (EmployeeLocation employeeLocation in this.employeeLocations)
                {
                    if (employeeLocation.IsHome)
                    {
                        return employeeLocation.Location;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The description of the home location, or an empty string when there is none.
        /// </summary>
        public string HomeLocationDescription
        {
            get
            {
                Location homeLocation = this.HomeLocation;
                // An empty string rather than null lets callers print or compare the result
                // directly.
                return (homeLocation == null) ? string.Empty : homeLocation.Description;
            }
        }

        public override bool IsDirty
        {
            get
            {
                // The base flag covers this employee's own setters; the owned objects are added
                // below.
                bool dirty = base.IsDirty;
                // A child counts only when present and dirty; a null child adds nothing instead of
                // throwing.
                dirty |= (this.contactInfo != null && this.contactInfo.IsDirty);
                dirty |= (this.customInfo != null && this.customInfo.IsDirty);
                dirty |= (this.pictureInfo != null && this.pictureInfo.IsDirty);
                return dirty;
            }
        }

        #endregion

        #region Availability and Tasks

        /// <summary>
        /// True when one of the employee's EmployeeTask rows names the task.
        /// </summary>
        public bool IsTaskAllowed(int taskID)
        {
            // Linear scan with an early return, so duplicate task rows change nothing and an empty
            // list allows no task.
            foreach (EmployeeTask employeeTask in this.employeeTasks)
            {
                if (employeeTask.Task.ID == taskID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The times the employee is available on the given date. Exception rows for the date
        /// replace the weekly rows of its DayOfWeek; a row that is not available (no start time)
        /// gives no range, so an unavailable exception blocks the whole day. A range whose end is
        /// not after its start runs into the next day (00:00 to 00:00 is the whole day). No rows
        /// means no ranges: the employee is not available that day.
        /// </summary>
        public List<DateRange> FindAvailabilityDateRanges(DateTime date)
        {
            // Dropping the time of day makes the exception date comparison exact and gives
            // midnight as the base for date.Add below.
            date = date.Date;

            List<AvailabilitySchedule> exceptions = new List<AvailabilitySchedule>();
            List<AvailabilitySchedule> weekly = new List<AvailabilitySchedule>();
            foreach (AvailabilitySchedule availabilitySchedule in this.availabilitySchedules)
            {
                if (availabilitySchedule.IsException)
                {
                    // Only exceptions for this exact day are kept; exceptions for other dates are
                    // ignored.
                    if (availabilitySchedule.ExceptionDate.Date == date)
                    {
                        exceptions.Add(availabilitySchedule);
                    }
                }
                else if (availabilitySchedule.DayOfWeek == date.DayOfWeek)
                {
                    // A weekly row is kept only when its DayOfWeek matches the date's day of the
                    // week.
                    weekly.Add(availabilitySchedule);
                }
            }

            List<DateRange> ranges = new List<DateRange>();
            // Any matching exception drops the weekly rows entirely. Example: Monday weekly rows
            // 09:00-12:00 and 13:00-17:00 plus a Monday exception 10:00-14:00 give only
            // 10:00-14:00. An unavailable exception instead gives nothing.
            foreach (AvailabilitySchedule availabilitySchedule in (exceptions.Count > 0) ? exceptions : weekly)
            {
                if (availabilitySchedule.IsAvailable)
                {
                    TimeRange timeRange = availabilitySchedule.TimeRange;
                    // Times are added to midnight of the date, so 09:00-17:00 on a Monday becomes
                    // that Monday 09:00 to 17:00.
                    ranges.Add(new DateRange(date.Add(timeRange.StartTime), date.Add(timeRange.EndTime)));
                }
            }
            return ranges;
        }

        /// <summary>
        /// True when the availability ranges, joined end to start, cover the whole range, which
        /// may run past midnight. The ranges of the day before the start are included because an
        /// overnight availability reaches into the next morning. An empty range is available.
        /// </summary>
        public bool IsAvailable(DateRange range)
        {
            List<DateRange> ranges = new List<DateRange>();
            // Runs from the day before the start through the end's date inclusive. A request from
            // Tuesday 22:00 to Wednesday 06:00 collects Monday, Tuesday and Wednesday rows.
            for (DateTime date = range.StartDate.Date.AddDays(-1); date <= range.EndDate.Date; date = date.AddDays(1))
            {
                ranges.AddRange(this.FindAvailabilityDateRanges(date));
            }

            // Move the covered point forward while some range contains it.
            DateTime covered = range.StartDate;
            // The loop stops when a full pass moves covered no further, which happens at a gap in
            // availability.
            bool extended = true;
            while (covered < range.EndDate && extended)
            {
                extended = false;
                foreach (DateRange available in ranges)
                {
                    // A range counts when it holds covered, start inclusive and end exclusive, so
                    // covered only moves to later ends and the loop ends. Example: ranges
                    // 09:00-12:00 and 12:00-17:00 with a request 10:00-16:00 move covered 10:00,
                    // 12:00, 17:00, giving true. With 13:00-17:00 instead, covered stops at 12:00,
                    // giving false.
                    if (available.StartDate <= covered && available.EndDate > covered)
                    {
                        covered = available.EndDate;
                        extended = true;
                    }
                }
            }
            // A request whose start is not before its end skips the loop and returns true.
            return covered >= range.EndDate;
        }

        #endregion

        public override string ToString()
        {
            // Formatting through {0} prints an empty string when the name is null.
            return string.Format("{0}", this.name);
        }

        #region Private Members
        private int id;
        private string code = string.Empty;
        private string name = string.Empty;
        /// <summary>
        /// New employees are active unless set otherwise.
        /// </summary>
        private bool isActive = true;
        private bool isPortalAllowed;
        private bool isInPortalDirectory;
        private string portalPassword = string.Empty;
        /// <summary>
        /// Definitions and owned objects start as new instances, which is what keeps the never-null
        /// properties non-null from construction.
        /// </summary>
        private Definition position = new Definition();
        private decimal hourlyCost;
        private ContactInfo contactInfo = new ContactInfo();
        private CustomInfo customInfo = new CustomInfo();
        private int desiredWorkWeekDuration;
        private int maxWorkDurationPerDay;
        private int minWorkDurationPerDay;
        private int maxWorkDurationPerWeek;
        private int minWorkDurationPerWeek;
        private int maxOvertimeDurationPerDay;
        private int maxOvertimeDurationPerWeek;
        private int maxConsecutiveWorkDays;
        private bool isOvertimeExempt;
        /// <summary>
        /// Both dateStarted and the creation dates take the day of construction.
        /// </summary>
        private DateTime dateStarted = DateTime.Today;
        private DateTime dateTerminated = Sql.NullDate;
        private Definition gender = new Definition();
        private Definition team = new Definition();
        private PictureInfo pictureInfo = new PictureInfo();
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// Each list is created once and exposed without a setter, so callers add to and remove
        /// from these same instances.
        /// </summary>
        private List<EmployeeLocation> employeeLocations = new List<EmployeeLocation>();
        private List<EmployeeAssignmentReason> employeeAssignmentReasons = new List<EmployeeAssignmentReason>();
        private List<EmployeeSkill> employeeSkills = new List<EmployeeSkill>();
        private List<EmployeeTask> employeeTasks = new List<EmployeeTask>();
        private List<AvailabilitySchedule> availabilitySchedules = new List<AvailabilitySchedule>();
        #endregion
    }
}
