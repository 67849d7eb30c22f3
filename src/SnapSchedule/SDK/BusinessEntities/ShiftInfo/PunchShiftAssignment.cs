/*
 * Pairs a scheduled ShiftAssignment with a Punch and exposes one set of shift details for the
 * pair. Each detail property prefers the ShiftAssignment and falls back to the Punch, giving null,
 * zero or a MinValue when neither is set. EarliestStartDateTime and LatestEndDateTime instead take
 * the extreme across both sides. IsValid reports whether either side is present.
 */
using System;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    public class PunchShiftAssignment
    {
        #region Public Variables
        /// <summary>
        /// Plain public fields, so either side can be set or cleared at any time with no change
        /// tracking.
        /// </summary>
        public Punch Punch;
        public ShiftAssignment ShiftAssignment;
        #endregion

        #region Public Properties

        public bool IsValid
        {
            get
            {
                // True when at least one side is set; with both null every other property returns
                // its empty default.
                return ShiftAssignment != null || Punch != null;
            }
        }

        public Shift Shift
        {
            get
            {
                if (this.ShiftAssignment != null)
                {
                    return this.ShiftAssignment.Shift;
                }
                else if (this.Punch != null)
                {
                    return this.Punch.Shift;
                }

                return null;
            }
        }

        public TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee Employee
        {
            get
            {
                if (this.ShiftAssignment != null)
                {
                    return this.ShiftAssignment.Employee;
                }
                else if (this.Punch != null)
                {
                    return this.Punch.Employee;
                }

                return null;
            }
        }

        public DateTime Date
        {
            get
            {
                if (this.ShiftAssignment != null)
                {
                    return this.ShiftAssignment.Date;
                    
                }
                else if (this.Punch != null)
                {
                    // The punch side takes its date from SnapshotAssignmentDate, not from the
                    // punch times.
                    return this.Punch.SnapshotAssignmentDate;
                }

                return DateTime.MinValue;
            }
        }

        public TimeSpan StartTime
        {
            get
            {
                if (this.ShiftAssignment != null)
                {
                    return this.ShiftAssignment.StartTime;
                }
                else if (this.Punch != null)
                {
                    // On the punch side, start, end and duration values all come from Punch.Shift
                    // rather than from the punch record.
                    return this.Punch.Shift.StartTime;
                }

                // With neither side set this is TimeSpan.MinValue, a negative span, not zero.
                return TimeSpan.MinValue;
            }
        }

        public TimeSpan EndTime
        {
            get
            {
                if (this.ShiftAssignment != null)
                {
                    return this.ShiftAssignment.EndTime;
                }
                else if (this.Punch != null)
                {
                    return this.Punch.Shift.EndTime;
                }

                return TimeSpan.MinValue;
            }
        }

        public DateTime StartDateTime
        {
            get
            {
                if (this.ShiftAssignment != null)
                {
                    // Date plus StartTime, e.g. a date at midnight and a StartTime of 8:00 give
                    // 8:00 on that date.
                    return this.ShiftAssignment.Date.Add(this.ShiftAssignment.StartTime);
                }
                else if (this.Punch != null)
                {
                    // Uses the same SnapshotAssignmentDate as Date, so the punch side's start and
                    // end match its shift times, not the actual punches.
                    return this.Punch.SnapshotAssignmentDate.Add(this.Punch.Shift.StartTime);
                }

                return DateTime.MinValue;
            }
        }

        public DateTime EndDateTime
        {
            get
            {
                if (this.ShiftAssignment != null)
                {
                    return this.ShiftAssignment.Date.Add(this.ShiftAssignment.EndTime);
                }
                else if (this.Punch != null)
                {
                    return this.Punch.SnapshotAssignmentDate.Add(this.Punch.Shift.EndTime);
                }

                return DateTime.MinValue;
            }
        }

        public int Duration
        {
            get
            {
                if (this.ShiftAssignment != null)
                {
                    return this.ShiftAssignment.Duration;
                }
                else if (this.Punch != null)
                {
                    return this.Punch.Shift.Duration;
                }

                return 0;
            }
        }

        public int PaidDuration
        {
            get
            {
                if (this.ShiftAssignment != null)
                {
                    return this.ShiftAssignment.PaidDuration;
                }
                else if (this.Punch != null)
                {
                    return this.Punch.Shift.PaidDuration;
                }

                return 0;
            }
        }

        public DateTime EarliestStartDateTime
        {
            get
            {
                // Starting from DateTime.MaxValue lets the first candidate always win. With both
                // sides null, MaxValue itself is returned.
                DateTime earliest = DateTime.MaxValue;

                // Check Shift Start Time
                if (this.ShiftAssignment != null)
                {
                    if (this.ShiftAssignment.Date.Add(this.ShiftAssignment.StartTime) < earliest)
                    {
                        earliest = this.ShiftAssignment.Date.Add(this.ShiftAssignment.StartTime);
                    }
                }

                // Check Punch Start Time
                if (this.Punch != null)
                {
                    // Unlike StartDateTime, the punch side here uses Punch.EarliestDateTime, so a
                    // scheduled 9:00 start with a punch at 8:45 yields 8:45.
                    DateTime startTime = this.Punch.EarliestDateTime;
                    if (startTime < earliest)
                    {
                        earliest = startTime;
                    }                
                }

                return earliest;
            }
        }

        public DateTime LatestEndDateTime
        {
            get
            {
                // Starts from DateTime.MinValue, which is returned when both sides are null.
                DateTime latest = DateTime.MinValue;

                // Check Shift End Time
                if (this.ShiftAssignment != null)
                {
                    if (this.ShiftAssignment.Date.Add(this.ShiftAssignment.EndTime) > latest)
                    {
                        latest = this.ShiftAssignment.Date.Add(this.ShiftAssignment.EndTime);
                    }
                }

                // Check Punch End Time
                if (this.Punch != null)
                {
                    // A scheduled 17:00 end with Punch.LatestDateTime at 17:20 yields 17:20; the
                    // later of the two always wins.
                    DateTime endTime = this.Punch.LatestDateTime;
                    if (endTime > latest)
                    {
                        latest = endTime;
                    }
                }

                return latest;
            }
        }

        #endregion

    }
}
