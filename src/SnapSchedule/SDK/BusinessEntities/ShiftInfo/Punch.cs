using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Encapsulates a punch object.
    /// </summary>
    public class Punch : BaseEntity
    {
        /// <summary>
        /// Creates an unsaved punch with empty shift and employee objects, so Shift and Employee
        /// are never null after this constructor.
        /// </summary>
        public Punch()
        {
            this.id = 0;
            this.shift = new Shift();
            this.employee = new Employee();
            
            // Set the SnapshotAssignment date information for this punch.
            this.snapshotAssignmentDate = DateTime.Today;
            this.snapshotAssignmentStartTime = TimeSpan.Zero;
            this.snapshotAssignmentDuration = 0;
            
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            this.punchEntries = new List<PunchEntry>();
            
            // SetDefaults runs after every field is assigned, and the dirty flag is cleared last
            // so that a freshly built punch reads as unchanged.
            SetDefaults();

            base.IsDirty = false;
        }

        /// <summary>
        /// Initializes a punch object from the specified shift and employee.
        /// </summary>
        public Punch (Shift shift, Employee employee)
        {
            // Keeps the given shift and employee references as they are; passing null leaves
            // AssociationDate and Clone without a shift or employee to read.
            this.id = 0;
            this.shift = shift;
            this.employee = employee;

            // Set the SnapshotAssignment date information for this punch.
            this.snapshotAssignmentDate = DateTime.Today;
            this.snapshotAssignmentStartTime = TimeSpan.Zero;
            this.snapshotAssignmentDuration = 0;

            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            this.punchEntries = new List<PunchEntry>();

            SetDefaults();

            base.IsDirty = false;
        }

        /// <summary>
        /// Initializes a punch object from the specified punch ID.
        /// </summary>
        public Punch(int id) : this()
        {
            this.id = id;

            base.IsDirty = false;
        }

        /// <summary>
        /// Initializes a punch object from the specified field values.
        /// </summary>
        public Punch(
            int id, Shift shift, Employee employee,
            DateTime snapshotAssignmentDate, TimeSpan snapshotAssignmentStartTime,
            int snapshotAssignmentDuration,
            DateTime dateCreated, DateTime lastUpdated)
            : this ()
        {
            this.id = id;
            this.shift = shift;
            this.employee = employee;

            this.snapshotAssignmentDate = snapshotAssignmentDate;
            this.snapshotAssignmentStartTime = snapshotAssignmentStartTime;
            this.snapshotAssignmentDuration = snapshotAssignmentDuration;

            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            // Clearing the flag after the assignments keeps a punch loaded with field values from
            // reading as changed.
            base.IsDirty = false;
        }

        /// <summary>
        /// Initializes a new Punch object using this Punch object as
        /// a model.
        /// </summary>
        public Punch Clone()
        {
            // Builds from the shared shift and employee, then replaces them with clones, so the
            // copy never shares those objects or its entries with this punch.
            Punch punch = new Punch(
                this.shift,
                this.employee);
            punch.ID = this.id;
            // Calls Clone on shift and employee directly, so both must be non-null here.
            punch.Shift = this.shift.Clone();
            punch.Employee = this.employee.Clone();

            punch.SnapshotAssignmentDate = this.snapshotAssignmentDate;
            punch.SnapshotAssignmentStartTime = this.snapshotAssignmentStartTime;
            punch.SnapshotAssignmentDuration = this.snapshotAssignmentDuration;

            punch.DateCreated = this.dateCreated;
            punch.LastUpdated = this.lastUpdated;

            // Clone the punch entries.
            foreach (PunchEntry punchEntry in this.PunchEntries)
            {
                punch.PunchEntries.Add(punchEntry.Clone());
            }

            // Reset after the property setters, which each mark the copy dirty when a value
            // changes.
            punch.IsDirty = false;

            return punch;
        }

        /// <summary>
        /// Returns a copy of this Punch object with all entity IDs set to 0 so 
        /// they will be treated like a new entity when saved.
        /// </summary>
        public Punch CopyNew()
        {
            Punch punch = new Punch(
                this.shift,
                this.employee);
            // An ID of 0 makes the save code treat the copy as a new record; the entries use
            // CopyNew so that they are new as well.
            punch.ID = 0;
            punch.Shift = this.shift.Clone();
            punch.Employee = this.employee.Clone();

            punch.SnapshotAssignmentDate = this.snapshotAssignmentDate;
            punch.SnapshotAssignmentStartTime = this.snapshotAssignmentStartTime;
            punch.SnapshotAssignmentDuration = this.snapshotAssignmentDuration;

            punch.DateCreated = this.dateCreated;
            punch.LastUpdated = this.lastUpdated;

            // Clone the punch entries.
            foreach (PunchEntry punchEntry in this.PunchEntries)
            {
                punch.PunchEntries.Add(punchEntry.CopyNew());
            }

            punch.IsDirty = false;

            return punch;
        }


        /// <summary>
        /// Property that gets/sets the punch ID.
        /// </summary>
        public int ID
        {
            get { return this.id; }
            set
            {
                // Each setter marks the entity dirty only when the value really changes, so
                // assigning the same value leaves IsDirty unchanged.
                if ( this.id != value )
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Property that gets/sets the shift.
        /// </summary>
        public Shift Shift
        {
            get { return this.shift; }
            set
            {
                // Compares references, so assigning an equal but separate Shift object still marks
                // the punch dirty.
                if ( this.shift != value )
                {
                    this.shift = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Property that gets/sets the employee.
        /// </summary>
        public Employee Employee
        {
            get { return this.employee; }
            set
            {
                if ( this.employee != value )
                {
                    this.employee = value;
                    this.IsDirty = true;
                }
            }
        }


        /// <summary>
        /// Property that gets/sets the snapshot assignment date.
        /// </summary>
        public DateTime SnapshotAssignmentDate
        {
            get { return this.snapshotAssignmentDate; }
            set
            {
                if ( this.snapshotAssignmentDate != value )
                {
                    this.snapshotAssignmentDate = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Property that gets/sets the snapshot assignment start time.
        /// </summary>
        public TimeSpan SnapshotAssignmentStartTime
        {
            get { return this.snapshotAssignmentStartTime; }
            set
            {
                if ( this.snapshotAssignmentStartTime != value )
                {
                    this.snapshotAssignmentStartTime = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Property that gets/sets the snapshot assignment duration in minutes.
        /// </summary>
        public int SnapshotAssignmentDuration
        {
            get { return this.snapshotAssignmentDuration; }
            set
            {
                if ( this.snapshotAssignmentDuration != value )
                {
                    this.snapshotAssignmentDuration = value;
                    this.IsDirty = true;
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
                    this.IsDirty = true;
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
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The list has no setter, but callers can add or remove entries through it; that does not
        /// set the dirty flag.
        /// </summary>
        public List<PunchEntry> PunchEntries
        {
            get { return this.punchEntries; }
        }


        /// <summary>
        /// Property that gets the dirty flag for this business entity.
        /// </summary>
        /// <remarks>
        /// Overrides the base implementation to take sub-entities into consideration.
        /// </remarks>
        public override bool IsDirty
        {
            get
            {
                // A change inside the shift or employee makes the punch dirty too; changes to
                // punch entries are not counted here.
                bool isDirty = base.IsDirty;
                isDirty |= (shift != null && shift.IsDirty);
                isDirty |= (employee != null && employee.IsDirty);
                return isDirty;
            }
        }


        /// <summary>
        /// Returns a string representation of this punch.
        /// </summary>
        public override string ToString()
        {
            string output = string.Empty;

            output += string.Format("{0}", this.shift);
            output += string.Format(", {0}", this.employee);

            return output;
        }


        #region Punch Calculations

        /// <summary>
        /// Calculates the end time of the snapshot assignment in terms of a TimeSpan object.
        /// </summary>
        public TimeSpan SnapshotAssignmentEndTime
        {
            // Duration is in minutes. Start 22:00 with 180 minutes gives 1.01:00:00, which the
            // date/time properties below roll into the next day.
            get { return this.snapshotAssignmentStartTime.Add(new TimeSpan(0, this.snapshotAssignmentDuration, 0)); }
        }

        /// <summary>
        /// Calculates the start date/time of the snapshot assignment.
        /// </summary>
        public DateTime SnapshotAssignmentStartDateTime
        {
            // For 8/1 with start 22:00 this gives 8/1 22:00; with the 180-minute duration above,
            // the end is 8/2 01:00.
            get { return this.snapshotAssignmentDate.Add(this.snapshotAssignmentStartTime); }
        }

        /// <summary>
        /// Calculates the end date/time of the snapshot assignment.
        /// </summary>
        public DateTime SnapshotAssignmentEndDateTime
        {
            get { return this.snapshotAssignmentDate.Add(this.SnapshotAssignmentEndTime); }
        }

        /// <summary>
        /// Calculates the association date of a punch.
        /// </summary>
        /// <remarks>
        /// The association date is the calendar date the punch is associated with based on the 
        /// admin supplied offset.  For instance, a punch that occurs between 12am to 5am will
        /// be associated with the previous date if the admin sets an offset of -5 hours.  In this
        /// scenario, a punchdate of 8/2/08 12:30am with an offset of -5 hours will be associated with
        /// 8/1/08 rather than the actual punch date based on the punchdata.
        /// </remarks>
        public DateTime AssociationDate
        {
            get
            {
                // The offset is applied to the snapshot date, not to the punch times. The date has
                // no time part, so an offset of -300 minutes moves 8/2 00:00 back to 7/31 19:00,
                // and .Date trims that to 7/31.
                DateTime associationDate = this.snapshotAssignmentDate;

                // Offset the shifts association day by the specified time in the shift.
                if (this.shift.ID > 0)
                {
                    associationDate = associationDate.AddMinutes(shift.AssociationDateOffset).Date;
                }
                else
                {
                    ArgumentValidation.Fail("Shift data has not been populated for the punch record.");
                }

                return associationDate;
            }
        }

        /// <summary>
        /// Calculates the work duration of this punch object in minutes.
        /// </summary>
        public int CalculateWorkDuration()
        {
            // These overloads pick which options the private method uses. A workDateRanges list,
            // when given, has each counted interval appended to it, and existing items are not
            // cleared.
            return this.CalculateWorkDuration(false, DateTime.MinValue, null, false, DateTime.MinValue, DateTime.MinValue);
        }

        public int CalculateWorkDuration(List<DateRange> workDateRanges)
        {
            return this.CalculateWorkDuration(false, DateTime.MinValue, workDateRanges, false, DateTime.MinValue, DateTime.MinValue);
        }

        public int CalculateWorkDuration(List<DateRange> workDateRanges, DateTime startDateTime, DateTime endDateTime)
        {
            return this.CalculateWorkDuration(false, DateTime.MinValue, workDateRanges, true, startDateTime, endDateTime);
        }

        /// <summary>
        /// Adds a virtual punch-out at the given time, so an open punch-in is counted up to that
        /// moment.
        /// </summary>
        public int CalculateWorkDuration(DateTime currentPunchDateTime)
        {
            return this.CalculateWorkDuration(true, currentPunchDateTime, null, false, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Counts only the minutes that fall between startDateTime and endDateTime.
        /// </summary>
        public int CalculateWorkDuration(DateTime startDateTime, DateTime endDateTime)
        {
            return this.CalculateWorkDuration(false, DateTime.MinValue, null, true, startDateTime, endDateTime);
        }


        /// <summary>
        /// Calculates the work duration of this punch object in minutes.
        /// </summary>
        private int CalculateWorkDuration(bool forcePunchOut, DateTime punchOutDateTime,
            List<DateRange> workDateRanges, 
            bool applyTimeFilter, DateTime filterStartDateTime, DateTime filterEndDateTime)
        {
            int duration = 0;

            DateTime currentPunchIn = DateTime.MinValue;
            // Built even when no filter is used; it is only read when applyTimeFilter is true.
            DateRange timeFilterDateRange = new DateRange(filterStartDateTime, filterEndDateTime);

            // Clone the punch entries and manipulate the clone.
            List<PunchEntry> workPunchEntries = new List<PunchEntry>(punchEntries);

            // The extra punch-out goes only into the copied list, so punchEntries is never
            // changed. It is added before the sort so it lands in time order.
            if (forcePunchOut)
            {
                PunchEntry punchOut = new PunchEntry();
                punchOut.PunchDate = punchOutDateTime;
                punchOut.PunchType = PunchEntry.Type.PunchOut;
                workPunchEntries.Add(punchOut);
            }   

            // Sort the punch entries.
            workPunchEntries.Sort(PunchEntry.ComparePunchDateTime);

            // Add up work durations (only take Punch-In -> Punch-Outs into account).
            foreach (PunchEntry punchEntry in workPunchEntries)
            {
                // Only take punch entries that have not been marked for deletion into account.
                if (punchEntry.MarkedForDeletion)
                {
                    continue;
                }

                // Only the first punch-in in a run counts. For In 8:00, In 9:00, Out 12:00 the
                // interval is 8:00 to 12:00.
                if (punchEntry.PunchType == PunchEntry.Type.PunchIn)
                {
                    if (currentPunchIn == DateTime.MinValue)
                    {
                        currentPunchIn = punchEntry.PunchDate;
                    }
                }
                else if (punchEntry.PunchType == PunchEntry.Type.PunchOut)
                {
                    // A punch-out with no open punch-in adds nothing. Either way, the reset below
                    // ends the open interval.
                    if (currentPunchIn != DateTime.MinValue)
                    {
                        // Normal calculation.
                        DateRange punchDateRange = 
                            new DateRange(currentPunchIn, punchEntry.PunchDate);

                        // Handle time filters.
                        if (!applyTimeFilter)
                        {
                            // Normal calculations can occur outside the SnapshotAssignment regime.
                            duration += punchDateRange.DurationMinutes();

                            if (workDateRanges != null)
                            {
                                workDateRanges.Add(punchDateRange);
                            }
                        }
                        else
                        {
                            // Only the overlap with the filter window counts. A punch 8:00 to
                            // 12:00 with a window from 10:00 gives 120 minutes.
                            if (punchDateRange.Intersects(timeFilterDateRange))
                            {
                                DateRange intersectionRange = 
                                    DateRange.Intersection(punchDateRange, timeFilterDateRange);
                                duration += intersectionRange.DurationMinutes();

                                if (workDateRanges != null)
                                {
                                    workDateRanges.Add(intersectionRange);
                                }
                            }
                        }
                    }

                    // Reset for the next punch in timeslot.
                    currentPunchIn = DateTime.MinValue;
                }
            }

            // A punch-in with no later punch-out adds nothing unless a punch-out is forced.
            return duration;
        }


        /// <summary>
        /// Finds a specific punch entry object with the specified punch type.
        /// </summary>
        public PunchEntry FindPunchEntry(PunchEntry.Type punchType)
        {
            // Searches in list order, not by time, so with several matches the first one stored is
            // returned. Returns null when none is found.
            foreach(PunchEntry punchEntry in this.punchEntries) 
            {
                if (punchEntry.PunchType == punchType && !punchEntry.MarkedForDeletion)
                {
                    return punchEntry;
                }
            }
            
            return null;
        }


        /// <summary>
        /// Finds the latest punch entry that is not marked for deletion.
        /// </summary>
        public PunchEntry FindLastPunchEntry()
        {
            PunchEntry found = null;

            // Clone the punch entries and manipulate the clone.
            List<PunchEntry> workPunchEntries = new List<PunchEntry>(punchEntries);

            // Sort the punch entries.
            workPunchEntries.Sort(PunchEntry.ComparePunchDateTime);

            // Find last punch.
            for (int i = workPunchEntries.Count - 1; i >= 0; i--)
            {
                // Ignore punch entries that have been marked for deletion.
                if (workPunchEntries[i].MarkedForDeletion)
                {
                    continue;
                }

                found = workPunchEntries[i];
                break;
            }

            return found;
        }

        /// <summary>
        /// Finds the last punch type in this punch object.
        /// </summary>
        public PunchEntry.Type LastPunchType
        {
            get
            {
                PunchEntry punchEntry = this.FindLastPunchEntry();

                // An empty list, or one whose entries are all marked for deletion, yields
                // Type.None.
                if (punchEntry == null)
                {
                    return PunchEntry.Type.None;
                }

                return punchEntry.PunchType;
            }
        }

        /// <summary>
        /// Property that queries if this punch record has a valid punch out.
        /// </summary>
        public bool IsPunchedOut
        {
            // A list with no entries, or with only deleted ones, reports false.
            get { return (this.LastPunchType == PunchEntry.Type.PunchOut); }
        }


        /// <summary>
        /// Queries if this punch object contains the specified punch entry ID.
        /// </summary>
        public bool ContainsPunchEntryID(int punchEntryID)
        {
            // Unlike the search methods, this also matches entries marked for deletion.
            foreach (PunchEntry punchEntry in this.punchEntries)
            {
                if (punchEntry.ID == punchEntryID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calculates the earliest punchDateTime loaded from punch entries.
        /// </summary>
        public DateTime EarliestPunchDateTime
        {
            get
            {
                // Returns DateTime.MaxValue when there are no entries. This scan includes deleted
                // entries.
                DateTime earliest = DateTime.MaxValue;

                foreach (PunchEntry punch in this.PunchEntries)
                {
                    if (punch.PunchDate < earliest)
                    {
                        earliest = punch.PunchDate;
                    }
                }

                return earliest;
            }
        }

        /// <summary>
        /// Calculates the latest punchDateTime loaded from punch entries.
        /// </summary>
        public DateTime LatestPunchDateTime
        {
            get
            {
                // Returns DateTime.MinValue when there are no entries, and includes deleted
                // entries.
                DateTime latest = DateTime.MinValue;

                foreach (PunchEntry punch in this.PunchEntries)
                {
                    if (punch.PunchDate > latest)
                    {
                        latest = punch.PunchDate;
                    }
                }

                return latest;
            }
        }

        /// <summary>
        /// Calculates the earliest punchDateTime loaded from punch entries or the
        /// schedule start time.
        /// </summary>
        public DateTime EarliestDateTime
        {
            get 
            {
                // With no entries, the MaxValue sentinel makes the scheduled start the result.
                DateTime earliestPunch = this.EarliestPunchDateTime;

                if (this.SnapshotAssignmentStartDateTime < earliestPunch)
                {
                    return this.SnapshotAssignmentStartDateTime;
                }

                return earliestPunch;

            }
        }

        /// <summary>
        /// Calculates the latest punchDateTime loaded from punch entries or the schedule 
        /// end time.
        /// </summary>
        public DateTime LatestDateTime
        {
            get 
            {
                // With no entries, the MinValue sentinel makes the scheduled end the result.
                DateTime latestPunch = this.LatestPunchDateTime;

                if (this.SnapshotAssignmentEndDateTime > latestPunch)
                {
                    return this.SnapshotAssignmentEndDateTime;
                }

                return latestPunch;
            }
        }
        #endregion

        #region Attribute Data

        private int id;
        private Shift shift;
        private Employee employee;

        // Snapshot of Shift field values.
        private DateTime snapshotAssignmentDate = DateTime.Today;
        private TimeSpan snapshotAssignmentStartTime = TimeSpan.Zero;
        private int snapshotAssignmentDuration = 0;

        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        // Aggregation.
        private List<PunchEntry> punchEntries;
        #endregion
    }
}
