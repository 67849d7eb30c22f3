using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.Exceptions;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
    /// <summary>
    /// This class represents the daily pay data calculations
    /// It is created by the PayData class
    /// </summary>
    public class PayDataDailyRecorded
    {
        #region Locally Scoped Vars

        /// <summary>
        /// The total shift duration (in minutes)
        /// </summary>
        private int totalWorkDuration = 0;
        
        /// <summary>
        /// The Punches that occur on this date
        /// </summary>
        private List<Punch> punches = new List<Punch>();

        /// <summary>
        /// The Punches associated with this dateOffset
        /// </summary>
        private List<Punch> associatedPunches = new List<Punch>();

        /// <summary>
        /// Vars used to track the 3 types of pay for the day
        /// </summary>
        private PayDataDetailRegular regularPayData = new PayDataDetailRegular();
        /// <summary>
        /// Regular, overtime, on-call and time-off pay are kept apart so that totals can be
        /// composed in different ways. TotalWorkPay excludes on-call and time off, while TotalPay
        /// includes them.
        /// </summary>
        private PayDataDetailOvertime overtimePayData = new PayDataDetailOvertime();
        private decimal onCallPay = 0.0M;
        /// <summary>
        /// Holds the portion of on-call pay that the overtime rule considers. It is internal and is
        /// not added into any total shown here.
        /// </summary>
        private decimal onCallPaySubjectToOvertimeRule = 0.0M;
        private decimal timeOffPay = 0.0M;

        /// <summary>
        /// Flag indicating whether a ClockOut is pending for this day
        /// </summary>
        private bool punchOutPending = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Non-public constructor. This class is only created by the PayData class
        /// </summary>
        internal PayDataDailyRecorded()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The Punches that occur on this date
        /// </summary>
        public List<Punch> Punches
        {
            get { return punches; }
        }

        /// <summary>
        /// The Punches associated with this dateOffset
        /// </summary>
        public List<Punch> AssociatedPunches
        {
            get { return associatedPunches; }
        }
        
        /// <summary>
        /// Flag indicating whether a ClockOut is pending for this day
        /// </summary>
        public bool PunchOutPending
        {
            get { return punchOutPending; }
            // The setter ignores the value assigned, so the flag can only be raised, never
            // cleared.
            internal set { punchOutPending = true; }
        }

        #region Durations

        /// <summary>
        /// The total shiftDuration (in minutes)
        /// </summary>
        public int TotalWorkDuration
        {
            get { return totalWorkDuration; }
            internal set { totalWorkDuration = value; }
        }

        /// <summary>
        /// The total shift duration (in hours)
        /// </summary>
        public double TotalWorkHours
        {
            get { return Formatter.DurationToHours(TotalWorkDuration); }
        }

        /// <summary>
        /// The duration at regular rate (in minutes)
        /// </summary>
        public int RegularWorkDuration
        {
            // Regular minutes are total minutes minus overtime minutes, e.g. 600 total and 120
            // overtime give 480 regular. Overtime must never exceed the total, or this goes
            // negative.
            get { return TotalWorkDuration - overtimePayData.OvertimeWorkDuration; }
        }

        /// <summary>
        /// The duration at regular rate (in hours)
        /// </summary>
        public double RegularWorkHours
        {
            get { return Formatter.DurationToHours(RegularWorkDuration); }
        }

        #endregion

        #region Pay

        /// <summary>
        /// The Regular portion PayData
        /// </summary>
        public PayDataDetailRegular RegularPayData
        {
            get { return regularPayData; }
        }

        /// <summary>
        /// The regular pay at regular rate for this date (no overtime or on call factored)
        /// </summary>
        public decimal RegularPay
        {
            // Regular pay counts shift premium on top of pay at the regular rate.
            get { return regularPayData.PayAtRegularRate + regularPayData.ShiftPremiumPay; }
        }

        /// <summary>
        /// The Overtime portion PayData
        /// </summary>
        public PayDataDetailOvertime OvertimePayData
        {
            get { return overtimePayData; }
        }

        /// <summary>
        /// The overtime duration (in minutes)
        /// </summary>
        public int OvertimeWorkDuration
        {
            get { return overtimePayData.OvertimeWorkDuration; }
        }

        /// <summary>
        /// The overtime duration (in hours)
        /// </summary>
        public double OvertimeWorkHours
        {
            get { return overtimePayData.OvertimeWorkHours; }
        }

        /// <summary>
        /// The overtime pay for this date (no regular or on call factored)
        /// </summary>
        public decimal OvertimePay
        {
            get { return overtimePayData.OvertimePay; }
        }

        /// <summary>
        /// The on-call pay for this date  (no regular or overtime factored)
        /// </summary>
        public decimal OnCallPay
        {
            get { return onCallPay; }
            internal set { onCallPay = value; }
        }

        /// <summary>
        /// The on-call pay that is considered for OT for this date (no regular or overtime factored)
        /// </summary>
        internal decimal OnCallPaySubjectToOvertimeRule
        {
            get { return onCallPaySubjectToOvertimeRule; }
            set { onCallPaySubjectToOvertimeRule = value; }
        }

        /// <summary>
        /// The time-off pay for this date
        /// </summary>
        public decimal TimeOffPay
        {
            get { return timeOffPay; }
            internal set { timeOffPay = value; }
        }

        /// <summary>
        /// The total work pay for this date (regular + overtime)
        /// </summary>
        public decimal TotalWorkPay
        {
            get { return RegularPay + OvertimePay; }
        }

        /// <summary>
        /// The total pay for this date (work + on-call + time off)
        /// </summary>
        public decimal TotalPay
        {
            get { return RegularPay + OvertimePay + OnCallPay + TimeOffPay; }
        }

        #endregion

        /// <summary>
        /// Returns whether this record contains any activities
        /// </summary>
        public bool HasActivities
        {
            // Activity is judged by associated punches, not by punches dated on this day. An
            // overnight shift can therefore count as activity for the day it is associated with.
            get { return AssociatedPunches.Count > 0; }
        }

        #endregion
    }
}
