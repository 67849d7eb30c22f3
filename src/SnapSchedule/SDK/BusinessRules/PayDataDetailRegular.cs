/*
 * Holds the regular part of pay as three decimal amounts; PayDataDailyPlanned.RegularPay adds only
 * the first two of them.
 */
namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
    public class PayDataDetailRegular
    {
        private decimal payAtRegularRate;
        private decimal shiftPremiumPay;
        private decimal shiftPremiumPaySubjectToOvertimeRule;

        /// <summary>
        /// Creation is limited to this assembly, but once an instance exists its public setters
        /// accept changes from any caller.
        /// </summary>
        internal PayDataDetailRegular() { }

        public decimal PayAtRegularRate
        {
            get { return payAtRegularRate; }
            set { payAtRegularRate = value; }
        }

        public decimal ShiftPremiumPay
        {
            get { return shiftPremiumPay; }
            set { shiftPremiumPay = value; }
        }

        /// <summary>
        /// Only code inside the assembly can read or set this amount.
        /// </summary>
        internal decimal ShiftPremiumPaySubjectToOvertimeRule
        {
            get { return shiftPremiumPaySubjectToOvertimeRule; }
            set { shiftPremiumPaySubjectToOvertimeRule = value; }
        }
    }
}
