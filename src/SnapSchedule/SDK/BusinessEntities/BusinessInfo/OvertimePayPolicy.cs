/*
 * Holds an overtime pay policy: three tiers of daily thresholds and pay multipliers, three tiers
 * of per-period thresholds and multipliers, and the rule for when a period restarts. The reset
 * rule is stored as an int and read through OvertimeResetFrequencyEnum, which falls back to one
 * week for values the enum check rejects. GetWorkPeriodStartDate and GetDaysInWorkPeriod use that
 * rule to place any date within its period. Calendar months and half-months start on fixed days,
 * while the fixed-length periods are counted from a reference start date. Setters mark the policy
 * dirty only on a real change, and Clone and CopyNew clear the flag on the copy.
 */
using System;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    public class OvertimePayPolicy : BaseEntity
    {
        /// <summary>
        /// Kept by position as an int in OvertimeResetFrequency: OneWeek is 0, SemiMonth is 5 and
        /// EightWeeks is 6. Reordering or inserting members changes what saved values mean.
        /// </summary>
        public enum Frequency { OneWeek, TwoWeeks, FourWeeks, OneMonth, SixWeeks, SemiMonth, EightWeeks }

        private int id = 0;
        private string code = string.Empty;
        private string description = string.Empty;
        private int dailyDurationBeforeOvertime1 = 0;
        private int dailyDurationBeforeOvertime2 = 0;
        private int dailyDurationBeforeOvertime3 = 0;
        /// <summary>
        /// Multipliers default to 1.0; the float literal converts exactly to the double 1.0.
        /// </summary>
        private double dailyOvertimePayMultiplier1 = 1.0F;
        private double dailyOvertimePayMultiplier2 = 1.0F;
        private double dailyOvertimePayMultiplier3 = 1.0F;
        /// <summary>
        /// Raw Frequency value; the default 0 is OneWeek.
        /// </summary>
        private int overtimeResetFrequency = 0;
        /// <summary>
        /// Anchor for the fixed-length periods; GetWorkPeriodStartDate treats Sql.NullDate here as
        /// unset.
        /// </summary>
        private DateTime referenceOvertimePeriodStartDate = DateTime.Today;
        private int periodDurationBeforeOvertime1 = 0;
        private int periodDurationBeforeOvertime2 = 0;
        private int periodDurationBeforeOvertime3 = 0;
        private double periodOvertimePayMultiplier1 = 1.0F;
        private double periodOvertimePayMultiplier2 = 1.0F;
        private double periodOvertimePayMultiplier3 = 1.0F;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// Runs SetDefaults before clearing the dirty flag, so defaults applied there are not
        /// reported as edits.
        /// </summary>
        public OvertimePayPolicy()
        {
            id = 0;
            code = string.Empty;
            description = string.Empty;
            dailyDurationBeforeOvertime1 = 0;
            dailyDurationBeforeOvertime2 = 0;
            dailyDurationBeforeOvertime3 = 0;
            dailyOvertimePayMultiplier1 = 1.0F;
            dailyOvertimePayMultiplier2 = 1.0F;
            dailyOvertimePayMultiplier3 = 1.0F;
            overtimeResetFrequency = 0;
            referenceOvertimePeriodStartDate = DateTime.Today;
            periodDurationBeforeOvertime1 = 0;
            periodDurationBeforeOvertime2 = 0;
            periodDurationBeforeOvertime3 = 0;
            periodOvertimePayMultiplier1 = 1.0F;
            periodOvertimePayMultiplier2 = 1.0F;
            periodOvertimePayMultiplier3 = 1.0F;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// The ID is written to the field directly after the default constructor runs, so it does
        /// not count as an edit.
        /// </summary>
        public OvertimePayPolicy(int id)
            : this()
        {
            this.id = id;
            IsDirty = false;
        }

        public OvertimePayPolicy(int id, string code, string description, int dailyDurationBeforeOvertime1, int dailyDurationBeforeOvertime2, int dailyDurationBeforeOvertime3, double dailyOvertimePayMultiplier1, double dailyOvertimePayMultiplier2, double dailyOvertimePayMultiplier3, int overtimeResetFrequency, DateTime referenceOvertimePeriodStartDate, int periodDurationBeforeOvertime1, int periodDurationBeforeOvertime2, int periodDurationBeforeOvertime3, double periodOvertimePayMultiplier1, double periodOvertimePayMultiplier2, double periodOvertimePayMultiplier3, DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.code = code;
            this.description = description;
            this.dailyDurationBeforeOvertime1 = dailyDurationBeforeOvertime1;
            this.dailyDurationBeforeOvertime2 = dailyDurationBeforeOvertime2;
            this.dailyDurationBeforeOvertime3 = dailyDurationBeforeOvertime3;
            this.dailyOvertimePayMultiplier1 = dailyOvertimePayMultiplier1;
            this.dailyOvertimePayMultiplier2 = dailyOvertimePayMultiplier2;
            this.dailyOvertimePayMultiplier3 = dailyOvertimePayMultiplier3;
            this.overtimeResetFrequency = overtimeResetFrequency;
            this.referenceOvertimePeriodStartDate = referenceOvertimePeriodStartDate;
            this.periodDurationBeforeOvertime1 = periodDurationBeforeOvertime1;
            this.periodDurationBeforeOvertime2 = periodDurationBeforeOvertime2;
            this.periodDurationBeforeOvertime3 = periodDurationBeforeOvertime3;
            this.periodOvertimePayMultiplier1 = periodOvertimePayMultiplier1;
            this.periodOvertimePayMultiplier2 = periodOvertimePayMultiplier2;
            this.periodOvertimePayMultiplier3 = periodOvertimePayMultiplier3;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            IsDirty = false;
        }

        /// <summary>
        /// Each assignment in the initializer goes through a setter and may mark the copy dirty, so
        /// IsDirty = false has to stay last.
        /// </summary>
        public OvertimePayPolicy Clone()
        {
            OvertimePayPolicy clone = new OvertimePayPolicy()
            {
                ID = id,
                Code = code,
                Description = description,
                DailyDurationBeforeOvertime1 = dailyDurationBeforeOvertime1,
                DailyDurationBeforeOvertime2 = dailyDurationBeforeOvertime2,
                DailyDurationBeforeOvertime3 = dailyDurationBeforeOvertime3,
                DailyOvertimePayMultiplier1 = dailyOvertimePayMultiplier1,
                DailyOvertimePayMultiplier2 = dailyOvertimePayMultiplier2,
                DailyOvertimePayMultiplier3 = dailyOvertimePayMultiplier3,
                OvertimeResetFrequency = overtimeResetFrequency,
                ReferenceOvertimePeriodStartDate = referenceOvertimePeriodStartDate,
                PeriodDurationBeforeOvertime1 = periodDurationBeforeOvertime1,
                PeriodDurationBeforeOvertime2 = periodDurationBeforeOvertime2,
                PeriodDurationBeforeOvertime3 = periodDurationBeforeOvertime3,
                PeriodOvertimePayMultiplier1 = periodOvertimePayMultiplier1,
                PeriodOvertimePayMultiplier2 = periodOvertimePayMultiplier2,
                PeriodOvertimePayMultiplier3 = periodOvertimePayMultiplier3,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
            return clone;
        }

        /// <summary>
        /// Identical to Clone except that the ID is 0, so the copy has no record ID yet.
        /// </summary>
        public OvertimePayPolicy CopyNew()
        {
            OvertimePayPolicy clone = new OvertimePayPolicy()
            {
                ID = 0,
                Code = code,
                Description = description,
                DailyDurationBeforeOvertime1 = dailyDurationBeforeOvertime1,
                DailyDurationBeforeOvertime2 = dailyDurationBeforeOvertime2,
                DailyDurationBeforeOvertime3 = dailyDurationBeforeOvertime3,
                DailyOvertimePayMultiplier1 = dailyOvertimePayMultiplier1,
                DailyOvertimePayMultiplier2 = dailyOvertimePayMultiplier2,
                DailyOvertimePayMultiplier3 = dailyOvertimePayMultiplier3,
                OvertimeResetFrequency = overtimeResetFrequency,
                ReferenceOvertimePeriodStartDate = referenceOvertimePeriodStartDate,
                PeriodDurationBeforeOvertime1 = periodDurationBeforeOvertime1,
                PeriodDurationBeforeOvertime2 = periodDurationBeforeOvertime2,
                PeriodDurationBeforeOvertime3 = periodDurationBeforeOvertime3,
                PeriodOvertimePayMultiplier1 = periodOvertimePayMultiplier1,
                PeriodOvertimePayMultiplier2 = periodOvertimePayMultiplier2,
                PeriodOvertimePayMultiplier3 = periodOvertimePayMultiplier3,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
            return clone;
        }

        /// <summary>
        /// Like every setter in this class, assigning the current value leaves the dirty flag
        /// unchanged.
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

        public string Code
        {
            get { return code; }
            set
            {
                if (code != value)
                {
                    code = value;
                    IsDirty = true;
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    IsDirty = true;
                }
            }
        }

        public int DailyDurationBeforeOvertime1
        {
            get { return dailyDurationBeforeOvertime1; }
            set
            {
                if (dailyDurationBeforeOvertime1 != value)
                {
                    dailyDurationBeforeOvertime1 = value;
                    IsDirty = true;
                }
            }
        }

        public int DailyDurationBeforeOvertime2
        {
            get { return dailyDurationBeforeOvertime2; }
            set
            {
                if (dailyDurationBeforeOvertime2 != value)
                {
                    dailyDurationBeforeOvertime2 = value;
                    IsDirty = true;
                }
            }
        }

        public int DailyDurationBeforeOvertime3
        {
            get { return dailyDurationBeforeOvertime3; }
            set
            {
                if (dailyDurationBeforeOvertime3 != value)
                {
                    dailyDurationBeforeOvertime3 = value;
                    IsDirty = true;
                }
            }
        }

        public double DailyOvertimePayMultiplier1
        {
            get { return dailyOvertimePayMultiplier1; }
            set
            {
                if (dailyOvertimePayMultiplier1 != value)
                {
                    dailyOvertimePayMultiplier1 = value;
                    IsDirty = true;
                }
            }
        }

        public double DailyOvertimePayMultiplier2
        {
            get { return dailyOvertimePayMultiplier2; }
            set
            {
                if (dailyOvertimePayMultiplier2 != value)
                {
                    dailyOvertimePayMultiplier2 = value;
                    IsDirty = true;
                }
            }
        }

        public double DailyOvertimePayMultiplier3
        {
            get { return dailyOvertimePayMultiplier3; }
            set
            {
                if (dailyOvertimePayMultiplier3 != value)
                {
                    dailyOvertimePayMultiplier3 = value;
                    IsDirty = true;
                }
            }
        }

        public int OvertimeResetFrequency
        {
            get { return overtimeResetFrequency; }
            set
            {
                if (overtimeResetFrequency != value)
                {
                    overtimeResetFrequency = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime ReferenceOvertimePeriodStartDate
        {
            get { return referenceOvertimePeriodStartDate; }
            set
            {
                if (referenceOvertimePeriodStartDate != value)
                {
                    referenceOvertimePeriodStartDate = value;
                    IsDirty = true;
                }
            }
        }

        public int PeriodDurationBeforeOvertime1
        {
            get { return periodDurationBeforeOvertime1; }
            set
            {
                if (periodDurationBeforeOvertime1 != value)
                {
                    periodDurationBeforeOvertime1 = value;
                    IsDirty = true;
                }
            }
        }

        public int PeriodDurationBeforeOvertime2
        {
            get { return periodDurationBeforeOvertime2; }
            set
            {
                if (periodDurationBeforeOvertime2 != value)
                {
                    periodDurationBeforeOvertime2 = value;
                    IsDirty = true;
                }
            }
        }

        public int PeriodDurationBeforeOvertime3
        {
            get { return periodDurationBeforeOvertime3; }
            set
            {
                if (periodDurationBeforeOvertime3 != value)
                {
                    periodDurationBeforeOvertime3 = value;
                    IsDirty = true;
                }
            }
        }

        public double PeriodOvertimePayMultiplier1
        {
            get { return periodOvertimePayMultiplier1; }
            set
            {
                if (periodOvertimePayMultiplier1 != value)
                {
                    periodOvertimePayMultiplier1 = value;
                    IsDirty = true;
                }
            }
        }

        public double PeriodOvertimePayMultiplier2
        {
            get { return periodOvertimePayMultiplier2; }
            set
            {
                if (periodOvertimePayMultiplier2 != value)
                {
                    periodOvertimePayMultiplier2 = value;
                    IsDirty = true;
                }
            }
        }

        public double PeriodOvertimePayMultiplier3
        {
            get { return periodOvertimePayMultiplier3; }
            set
            {
                if (periodOvertimePayMultiplier3 != value)
                {
                    periodOvertimePayMultiplier3 = value;
                    IsDirty = true;
                }
            }
        }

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
        /// The policy has no child objects, so only the base flag counts. As in Location, only the
        /// getter is overridden.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool dirty = 
                base.IsDirty ;
                return dirty;
            }
        }

        /// <summary>
        /// Reads the stored int as a Frequency, or as OneWeek when ArgumentValidation.CheckEnum
        /// rejects it, so a stored 9 reads as OneWeek. The setter stores the member's position
        /// through OvertimeResetFrequency, so a change marks the policy dirty.
        /// </summary>
        public Frequency OvertimeResetFrequencyEnum
        {
            get
            {
                if (ArgumentValidation.CheckEnum(typeof(Frequency), OvertimeResetFrequency))
                {
                    return (Frequency)OvertimeResetFrequency;
                }
                else return Frequency.OneWeek;
            }
            set
            {
                OvertimeResetFrequency = (int) value;
            }
        }

        /// <summary>
        /// Length in days of the period that contains date. Only OneMonth and SemiMonth depend on
        /// date; the others are fixed multiples of seven.
        /// </summary>
        public int GetDaysInWorkPeriod(DateTime date)
        {
            switch (OvertimeResetFrequencyEnum)
            {
                case Frequency.OneWeek:
                    return 7; 

                case Frequency.TwoWeeks:
                    return 14; 

                case Frequency.FourWeeks:
                    return 28; 

                case Frequency.OneMonth:
                    // The whole calendar month of date, for example 30 in a 30-day month.
                    return DateTime.DaysInMonth(date.Year, date.Month);

                case Frequency.SixWeeks:
                    return 42;

                case Frequency.EightWeeks:
                    return 56;

                case Frequency.SemiMonth:
                    // Days 1 to 15 form the first half and the rest of the month the second, which
                    // gives 16 days in a 31-day month and 13 in a 28-day month.
                    if (date.Day <= 15) return 15;
                    else return DateTime.DaysInMonth(date.Year, date.Month) - 15;

                default: ArgumentValidation.Fail(String.Format("Unknown Overtime Reset Frequency [{0}]", OvertimeResetFrequencyEnum));
                    return 7;
            }
        }

        /// <summary>
        /// Returns midnight of the first day of the period that holds date. Calendar-based
        /// frequencies return early, and the others are counted in whole periods forward or back
        /// from the reference start date.
        /// </summary>
        public DateTime GetWorkPeriodStartDate(DateTime date, DayOfWeek workStartDayOfWeek)
        {
            if (OvertimeResetFrequencyEnum == Frequency.OneMonth)
            {
                return new DateTime(date.Year, date.Month, 1);
            }
            else if (OvertimeResetFrequencyEnum == Frequency.SemiMonth)
            {
                // 1st Semi-Month of the month will be [1-15] and [16-End of Month] will be the 2nd Semi-Month
                return new DateTime(date.Year, date.Month, (date.Day <= 15) ? 1 : 16);
            }
            // Only the fixed-length frequencies get this far, so this length does not depend on
            // date.
            int daysInWorkPeriod = GetDaysInWorkPeriod(date);
            DateTime refDate = ReferenceOvertimePeriodStartDate;
            // With no reference date, the anchor is the latest workStartDayOfWeek on or before
            // today; for a one-week period, any such day gives the same result.
            if (refDate == Sql.NullDate)
            {
                refDate = DateTime.Today.Date;
                // Steps back at most six days, since any seven consecutive days include the wanted
                // weekday.
                while (refDate.DayOfWeek != workStartDayOfWeek)
                {
                    refDate = refDate.AddDays(-1);
                }
            }
            // Whole days since the anchor, reduced to an offset within the current period. With a
            // 7-day period and a date 9 days after the anchor, 9 % 7 is 2, so the period starts 7
            // days after the anchor.
            int delta = date.Date.Subtract(refDate.Date).Days % daysInWorkPeriod;
            // In C#, % keeps the sign of the dividend, so dates before the anchor give a negative
            // remainder. A date 10 days before the anchor with a 7-day period gives -3, raised to
            // 4, so its period starts 14 days before the anchor.
            if (delta < 0) delta += daysInWorkPeriod;
            return date.Date.AddDays(-delta);
        }

        /// <summary>
        /// Uses only the description.
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            text +=  String.Format("{0}", description);
            return text;
        }
    }
}
