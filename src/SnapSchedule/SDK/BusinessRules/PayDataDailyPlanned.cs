/*
 * Holds planned pay figures built from shift assignments and time-off entries, each kept in lists
 * split into work versus on-call, associated, and paid versus unpaid. Combined views and most
 * totals are recomputed on every read, so they always match the current list contents and stored
 * values. Durations and pay amounts are assigned through internal setters or the two detail
 * objects, then summed into regular, work and total pay. The lists are handed out by reference, so
 * code that adds to them changes this object's figures. No call order is enforced; totals reflect
 * whatever has been filled in at the moment they are read.
 */
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
    public class PayDataDailyPlanned
    {
        /// <summary>
        /// Regular duration is derived by subtracting the overtime detail's duration from this
        /// total, so the two must be kept consistent.
        /// </summary>
        private int totalWorkDuration;
        private int totalOnCallDuration;
        private decimal onCallPay;
        /// <summary>
        /// Held apart from onCallPay and never added into TotalPay; it can be read or written only
        /// inside the assembly.
        /// </summary>
        private decimal onCallPaySubjectToOvertimeRule;
        private decimal timeOffPay;
        /// <summary>
        /// Every list is created up front so its getter never returns null, even when nothing has
        /// been assigned.
        /// </summary>
        private List<ShiftAssignment> workShiftAssignments = new List<ShiftAssignment>();
        /// <summary>
        /// The associated lists are filled separately from the work and on-call lists, and only
        /// they feed HasActivities.
        /// </summary>
        private List<ShiftAssignment> associatedWorkShiftAssignments = new List<ShiftAssignment>();
        private List<ShiftAssignment> onCallShiftAssignments = new List<ShiftAssignment>();
        private List<ShiftAssignment> associatedOnCallShiftAssignments = new List<ShiftAssignment>();
        private List<TimeOffSchedule> unpaidTimeOffSchedules = new List<TimeOffSchedule>();
        private List<TimeOffSchedule> paidTimeOffSchedules = new List<TimeOffSchedule>();
        private List<TimeOffRequest> unpaidTimeOffRequests = new List<TimeOffRequest>();
        private List<TimeOffRequest> paidTimeOffRequests = new List<TimeOffRequest>();
        /// <summary>
        /// Both detail objects exist from construction, so the pay getters can read them without
        /// null checks.
        /// </summary>
        private PayDataDetailRegular regularPayData = new PayDataDetailRegular();
        private PayDataDetailOvertime overtimePayData = new PayDataDetailOvertime();

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create instances and then
        /// populate them.
        /// </summary>
        internal PayDataDailyPlanned() { }

        #region Shift Assignment Collections
        public List<ShiftAssignment> WorkShiftAssignments
        {
            get { return workShiftAssignments; }
        }

        public List<ShiftAssignment> OnCallShiftAssignments
        {
            get { return onCallShiftAssignments; }
        }

        /// <summary>
        /// Builds a new list on each read, work entries first and then on-call ones; adding to the
        /// result leaves the stored lists unchanged.
        /// </summary>
        public List<ShiftAssignment> ShiftAssignments
        {
            get
            {
                List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>();
                shiftAssignments.AddRange(workShiftAssignments);
                shiftAssignments.AddRange(onCallShiftAssignments);
                return shiftAssignments;
            }
        }

        public List<ShiftAssignment> AssociatedWorkShiftAssignments
        {
            get { return associatedWorkShiftAssignments; }
        }

        public List<ShiftAssignment> AssociatedOnCallShiftAssignments
        {
            get { return associatedOnCallShiftAssignments; }
        }

        public List<ShiftAssignment> AssociatedShiftAssignments
        {
            get
            {
                List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>();
                shiftAssignments.AddRange(associatedWorkShiftAssignments);
                shiftAssignments.AddRange(associatedOnCallShiftAssignments);
                return shiftAssignments;
            }
        }
        #endregion Shift Assignment Collections

        #region TimeOff Collections
        public List<TimeOffSchedule> PaidTimeOffSchedules
        {
            get { return paidTimeOffSchedules; }
        }

        public List<TimeOffSchedule> UnpaidTimeOffSchedules
        {
            get { return unpaidTimeOffSchedules; }
        }

        /// <summary>
        /// Paid schedules come before unpaid ones; like the other combined views, the result is a
        /// fresh copy on each read.
        /// </summary>
        public List<TimeOffSchedule> TimeOffSchedules
        {
            get
            {
                List<TimeOffSchedule> timeOffSchedules = new List<TimeOffSchedule>();
                timeOffSchedules.AddRange(paidTimeOffSchedules);
                timeOffSchedules.AddRange(unpaidTimeOffSchedules);
                return timeOffSchedules;
            }
        }

        public List<TimeOffRequest> PaidTimeOffRequests
        {
            get { return paidTimeOffRequests; }
        }

        public List<TimeOffRequest> UnpaidTimeOffRequests
        {
            get { return unpaidTimeOffRequests; }
        }

        public List<TimeOffRequest> TimeOffRequests
        {
            get
            {
                List<TimeOffRequest> timeOffRequests = new List<TimeOffRequest>();
                timeOffRequests.AddRange(paidTimeOffRequests);
                timeOffRequests.AddRange(unpaidTimeOffRequests);
                return timeOffRequests;
            }
        }
        #endregion TimeOff Collections

        #region Hours and Durations
        public int TotalWorkDuration
        {
            get { return totalWorkDuration; }
            internal set { totalWorkDuration = value; }
        }

        public double TotalWorkHours
        {
            get { return Formatter.DurationToHours(TotalWorkDuration); }
        }

        public int TotalOnCallDuration
        {
            get { return totalOnCallDuration; }
            internal set { totalOnCallDuration = value; }
        }

        public double TotalOnCallHours
        {
            get { return Formatter.DurationToHours(TotalOnCallDuration); }
        }

        /// <summary>
        /// Adds EffectiveDuration over the paid schedules on every read and returns 0 when there
        /// are none; paid time-off requests play no part.
        /// </summary>
        public int TotalPaidTimeOffDuration
        {
            get
            {
                int totalPaidTimeOffDuration = 0;
                foreach (TimeOffSchedule timeOffSchedule in paidTimeOffSchedules)
                {
                    totalPaidTimeOffDuration += timeOffSchedule.EffectiveDuration;
                }
                return totalPaidTimeOffDuration;
            }
        }

        public double TotalPaidTimeOffHours
        {
            get { return Formatter.DurationToHours(TotalPaidTimeOffDuration); }
        }

        /// <summary>
        /// Works like the paid total but over the unpaid schedules only.
        /// </summary>
        public int TotalUnpaidTimeOffDuration
        {
            get
            {
                int totalUnpaidTimeOffDuration = 0;
                foreach (TimeOffSchedule timeOffSchedule in unpaidTimeOffSchedules)
                {
                    totalUnpaidTimeOffDuration += timeOffSchedule.EffectiveDuration;
                }
                return totalUnpaidTimeOffDuration;
            }
        }

        public double TotalUnpaidTimeOffHours
        {
            get { return Formatter.DurationToHours(TotalUnpaidTimeOffDuration); }
        }

        /// <summary>
        /// For example, a total work duration of 480 with an overtime duration of 60 gives a
        /// regular duration of 420.
        /// </summary>
        public int RegularWorkDuration
        {
            get { return TotalWorkDuration - overtimePayData.OvertimeWorkDuration; }
        }

        public double RegularWorkHours
        {
            get { return Formatter.DurationToHours(RegularWorkDuration); }
        }
        #endregion Hours and Durations

        #region Pay
        public PayDataDetailRegular RegularPayData
        {
            get { return regularPayData; }
        }

        /// <summary>
        /// Adds the rate-based amount and the shift premium; the premium portion subject to the
        /// overtime rule is not added here.
        /// </summary>
        public decimal RegularPay
        {
            get { return regularPayData.PayAtRegularRate + regularPayData.ShiftPremiumPay; }
        }

        public PayDataDetailOvertime OvertimePayData
        {
            get { return overtimePayData; }
        }

        /// <summary>
        /// Passes through to the overtime detail, which is also the value RegularWorkDuration
        /// subtracts.
        /// </summary>
        public int OvertimeWorkDuration
        {
            get { return overtimePayData.OvertimeWorkDuration; }
        }

        public double OvertimeWorkHours
        {
            get { return overtimePayData.OvertimeWorkHours; }
        }

        public decimal OvertimePay
        {
            get { return overtimePayData.OvertimePay; }
        }

        public decimal OnCallPay
        {
            get { return onCallPay; }
            internal set { onCallPay = value; }
        }

        /// <summary>
        /// Both accessors are internal, so this amount is hidden from outside callers and left out
        /// of every total.
        /// </summary>
        internal decimal OnCallPaySubjectToOvertimeRule
        {
            get { return onCallPaySubjectToOvertimeRule; }
            set { onCallPaySubjectToOvertimeRule = value; }
        }

        public decimal TimeOffPay
        {
            get { return timeOffPay; }
            internal set { timeOffPay = value; }
        }

        /// <summary>
        /// Counts only pay for work, leaving out on-call and time-off pay.
        /// </summary>
        public decimal TotalWorkPay
        {
            get { return RegularPay + OvertimePay; }
        }

        public decimal TotalPay
        {
            // For example, regular 100, overtime 20, on-call 15 and time off 30 give 165; the
            // field read here holds the same value as TimeOffPay.
            get { return RegularPay + OvertimePay + OnCallPay + timeOffPay; }
        }
        #endregion Pay

        public bool HasActivities
        {
            // True when there is any associated shift assignment or any time-off schedule, paid or
            // unpaid. A day with only entries in WorkShiftAssignments, or only time-off requests,
            // returns false.
            get { return (AssociatedShiftAssignments.Count > 0) || (TimeOffSchedules.Count > 0); }
        }
    }
}
