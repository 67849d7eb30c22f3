/*
 * Keeps an older pay-data API working on top of PayData. EmployeePayData adds one lookup to
 * PayData: it asks GetPayDataDaily for one employee and day and wraps only the Planned part of the
 * answer in EmployeeDailyPayData. That wrapper holds a single reference and forwards every
 * property to it. All reads therefore see the planned object's current state, and the internal
 * setters change that object itself. Construction needs only a session and a date range, which go
 * straight to PayData.
 */
#region Using statements

using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessRules;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;

#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
    /// <summary>
    /// Kept for older callers. It only adds a per-day lookup on top of PayData.
    /// </summary>
    [Obsolete("This class has been replaced by PayData", false)]
    public class EmployeePayData : PayData
    {
        /// <summary>
        /// Sets up nothing of its own, so the data this class serves and how it is loaded depend
        /// entirely on the PayData base.
        /// </summary>
        public EmployeePayData(Session session, DateRange dateRange)
            : base(session, dateRange)
        {
        }

        /// <summary>
        /// Returns the planned figures for one employee and date, wrapped in the older type.
        /// </summary>
        public EmployeeDailyPayData GetEmployeeDailyPayData(int employeeID, DateTime date)
        {
            // Each call builds a new wrapper and keeps no cache here. Only the Planned member of
            // the daily result is used; any other member of that result is not reachable through
            // this method. A null daily result throws here, while a null Planned is accepted and
            // fails later.
            return new EmployeeDailyPayData(GetPayDataDaily(employeeID, date).Planned);
        }
    }

    /// <summary>
    /// Kept for older callers. Every member passes straight through to the wrapped
    /// PayDataDailyPlanned, so no values are copied.
    /// </summary>
    [Obsolete("This class has been replaced by PayDataDailyPlanned", false)]
    public class EmployeeDailyPayData
    {
        /// <summary>
        /// Every member reads this object, so a null passed to the constructor fails only on first
        /// use.
        /// </summary>
        private PayDataDailyPlanned planned;

        /// <summary>
        /// There is no null check and no defensive copy, so the wrapper and every caller of the
        /// older API share one planned object.
        /// </summary>
        public EmployeeDailyPayData(PayDataDailyPlanned planned)
        {
            this.planned = planned;
        }

        /// <summary>
        /// Returns the wrapped object's list itself, so any change to it changes the planned data.
        /// </summary>
        public List<ShiftAssignment> WorkShiftAssignments
        {
            get
            {
                return planned.WorkShiftAssignments;
            }
        }

        /// <summary>
        /// Like WorkShiftAssignments, each list property down to TimeOffRequests hands out the
        /// wrapped object's list itself, so adding or removing items alters the planned figures
        /// other readers see.
        /// </summary>
        public List<ShiftAssignment> OnCallShiftAssignments
        {
            get
            {
                return planned.OnCallShiftAssignments;
            }
        }

        public List<ShiftAssignment> ShiftAssignments
        {
            get
            {
                return planned.ShiftAssignments;
            }
        }

        public List<ShiftAssignment> AssociatedWorkShiftAssignments
        {
            get
            {
                return planned.AssociatedWorkShiftAssignments;
            }
        }

        public List<ShiftAssignment> AssociatedOnCallShiftAssignments
        {
            get
            {
                return planned.AssociatedOnCallShiftAssignments;
            }
        }

        public List<ShiftAssignment> AssociatedShiftAssignments
        {
            get
            {
                return planned.AssociatedShiftAssignments;
            }
        }

        public List<TimeOffSchedule> PaidTimeOffSchedules
        {
            get
            {
                return planned.PaidTimeOffSchedules;
            }
        }

        public List<TimeOffSchedule> UnpaidTimeOffSchedules
        {
            get
            {
                return planned.UnpaidTimeOffSchedules;
            }
        }

        public List<TimeOffSchedule> TimeOffSchedules
        {
            get
            {
                return planned.TimeOffSchedules;
            }
        }

        public List<TimeOffRequest> PaidTimeOffRequests
        {
            get
            {
                return planned.PaidTimeOffRequests;
            }
        }

        public List<TimeOffRequest> UnpaidTimeOffRequests
        {
            get
            {
                return planned.UnpaidTimeOffRequests;
            }
        }

        public List<TimeOffRequest> TimeOffRequests
        {
            get
            {
                return planned.TimeOffRequests;
            }
        }

        /// <summary>
        /// The internal setter writes through to the planned figures. It does not change any cached
        /// copy here.
        /// </summary>
        public int TotalWorkDuration
        {
            get
            {
                return planned.TotalWorkDuration;
            }
            // Only code in this assembly can assign. The value goes straight into the wrapped
            // object, so TotalWorkDuration read back from either object gives the assigned number.
            internal set
            {
                planned.TotalWorkDuration = value;
            }
        }

        /// <summary>
        /// Comes from the wrapped object. It is not recalculated when TotalWorkDuration is set
        /// through this wrapper.
        /// </summary>
        public double TotalWorkHours
        {
            get
            {
                return planned.TotalWorkHours;
            }
        }

        public int TotalOnCallDuration
        {
            get
            {
                return planned.TotalOnCallDuration;
            }
            // Writes through in the same way as TotalWorkDuration. TotalOnCallHours is read from
            // the wrapped object and is not computed from this value here.
            internal set
            {
                planned.TotalOnCallDuration = value;
            }
        }

        public double TotalOnCallHours
        {
            get
            {
                return planned.TotalOnCallHours;
            }
        }

        /// <summary>
        /// Paid and unpaid time off durations and hours are read-only through the wrapper, so older
        /// callers cannot adjust time off totals.
        /// </summary>
        public int TotalPaidTimeOffDuration
        {
            get
            {
                return planned.TotalPaidTimeOffDuration;
            }
        }

        public double TotalPaidTimeOffHours
        {
            get
            {
                return planned.TotalPaidTimeOffHours;
            }
        }

        public int TotalUnpaidTimeOffDuration
        {
            get
            {
                return planned.TotalUnpaidTimeOffDuration;
            }
        }

        public double TotalUnpaidTimeOffHours
        {
            get
            {
                return planned.TotalUnpaidTimeOffHours;
            }
        }

        public int RegularWorkDuration
        {
            get
            {
                return planned.RegularWorkDuration;
            }
        }

        public double RegularWorkHours
        {
            get
            {
                return planned.RegularWorkHours;
            }
        }

        /// <summary>
        /// Returns the wrapped detail objects themselves, so changes made to them through this
        /// property reach the planned data.
        /// </summary>
        public PayDataDetailRegular RegularPayData
        {
            get
            {
                return planned.RegularPayData;
            }
        }

        public decimal RegularPay
        {
            get
            {
                return planned.RegularPay;
            }
        }

        public PayDataDetailOvertime OvertimePayData
        {
            get
            {
                return planned.OvertimePayData;
            }
        }

        public int OvertimeWorkDuration
        {
            get
            {
                return planned.OvertimeWorkDuration;
            }
        }

        public double OvertimeWorkHours
        {
            get
            {
                return planned.OvertimeWorkHours;
            }
        }

        public decimal OvertimePay
        {
            get
            {
                return planned.OvertimePay;
            }
        }

        public decimal OnCallPay
        {
            get
            {
                return planned.OnCallPay;
            }
            // OnCallPay can be assigned inside the assembly, and the value lands on the wrapped
            // object. Whether TotalPay reflects it depends on how that object computes TotalPay.
            internal set
            {
                planned.OnCallPay = value;
            }
        }

        /// <summary>
        /// Internal only. It reads and writes the wrapped object's value directly.
        /// </summary>
        internal decimal OnCallPaySubjectToOvertimeRule
        {
            get
            {
                return planned.OnCallPaySubjectToOvertimeRule;
            }
            set
            {
                planned.OnCallPaySubjectToOvertimeRule = value;
            }
        }

        public decimal TimeOffPay
        {
            get
            {
                return planned.TimeOffPay;
            }
            // TimeOffPay follows the same write-through rule as OnCallPay. No total in this
            // wrapper is updated when it is set.
            internal set
            {
                planned.TimeOffPay = value;
            }
        }

        public decimal TotalWorkPay
        {
            get
            {
                return planned.TotalWorkPay;
            }
        }
        /// <summary>
        /// Whatever the wrapped object reports. This wrapper adds no totals of its own.
        /// </summary>
        public decimal TotalPay
        {
            get
            {
                return planned.TotalPay;
            }
        }

        /// <summary>
        /// Forwards to the wrapped object unchanged. This wrapper adds no test of its own on the
        /// lists or totals above.
        /// </summary>
        public bool HasActivities
        {
            get
            {
                return planned.HasActivities;
            }
        }

    }
}
