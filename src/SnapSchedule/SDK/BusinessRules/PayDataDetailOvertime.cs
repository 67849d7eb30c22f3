/*
 * Holds overtime minutes or units and pay in two groups of three slots: daily-limit arrays and
 * period-limit arrays. The totals add all six slots and are recomputed on every read. The arrays
 * are fixed at three elements and are handed out directly, so callers fill them in place.
 * OvertimeWorkHours passes the summed duration through Formatter.DurationToHours.
 */
using TORSATRA.SnapSchedule.SDK.BusinessEntities;
using TORSATRA.SnapSchedule.SDK.Schema;

using TORSATRA.Framework.SDK;


namespace TORSATRA.SnapSchedule.SDK.BusinessRules
    {
    public class PayDataDetailOvertime
        {
        private int[] dailyLimitOvertimeDuration = new int[3];
        private int[] periodLimitOvertimeDuration = new int[3];
        private decimal[] dailyLimitOvertimePays = new decimal[3];
        private decimal[] periodLimitOvertimePays = new decimal[3];

        internal PayDataDetailOvertime()
            {
            }

        #region Attributes

        internal int OvertimeWorkDuration
            {
            get
                {
                // Adds the six duration slots. For example, daily {30,0,0} and period {0,15,0}
                // give 45.
                return
                    dailyLimitOvertimeDuration[0] + dailyLimitOvertimeDuration[1] + dailyLimitOvertimeDuration[2]
                     + periodLimitOvertimeDuration[0] + periodLimitOvertimeDuration[1] + periodLimitOvertimeDuration[2];
                }
            }

        internal decimal OvertimePay
            {
            get
                {
                // Sums the pay slots in the same way as the duration total, so a slot filled in
                // either pay array counts once.
                return
                        dailyLimitOvertimePays[0] + dailyLimitOvertimePays[1] + dailyLimitOvertimePays[2]
                         + periodLimitOvertimePays[0] + periodLimitOvertimePays[1] + periodLimitOvertimePays[2];
                }
            }

        internal double OvertimeWorkHours
            {
            get
                {
                return TORSATRA.Framework.SDK.Formatter.DurationToHours(OvertimeWorkDuration);
                }
            }

        /// <summary>
        /// Returns the array itself, not a copy, so writes through it change OvertimeWorkDuration
        /// and OvertimeWorkHours.
        /// </summary>
        public int[] DailyLimitOvertimeDuration
            {
            get
                {
                return dailyLimitOvertimeDuration;
                }
            }

        public int[] PeriodLimitOvertimeDuration
            {
            get
                {
                return periodLimitOvertimeDuration;
                }
            }

        public decimal[] DailyLimitOvertimePays
            {
            get
                {
                return dailyLimitOvertimePays;
                }
            }

        /// <summary>
        /// Like the other three array properties, this has no setter, so the three-slot length set
        /// at construction cannot be replaced.
        /// </summary>
        public decimal[] PeriodLimitOvertimePays
            {
            get
                {
                return periodLimitOvertimePays;
                }
            }
        #endregion
        }
    }
