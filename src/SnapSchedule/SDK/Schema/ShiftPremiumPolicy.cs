/*
 * Describes the ShiftPremiumPolicy table column by column as static Field descriptors that share
 * one table name. The columns come in parallel groups: a shift rate, an hourly rate and a rate
 * multiplier, each paired with an Is flag. The same groups repeat for on-call work, beside the
 * days and time window the policy applies to. Rates use Money with a decimal CLR type, and
 * multipliers use Float with double.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the ShiftPremiumPolicy table
    /// </summary>
    internal static class ShiftPremiumPolicy
    {
        /// <summary>
        /// Renaming the table means changing only this constant, since every Field below reads it.
        /// </summary>
        internal const string DatabaseTableName = "ShiftPremiumPolicy";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// Text columns use the constructor that takes a size before the three flags: 20 here, and
        /// 60 for Description.
        /// </summary>
        public static readonly Field Code = new Field(DatabaseTableName, "Code", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// Each Bit column named Is... is declared directly before the value column it names:
        /// ShiftRate here, then HourlyRate and RateMultiplier below.
        /// </summary>
        public static readonly Field IsShiftRate = new Field(DatabaseTableName, "IsShiftRate", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field ShiftRate = new Field(DatabaseTableName, "ShiftRate", SqlDbType.Money, typeof(decimal), false, false, false);
        public static readonly Field IsHourlyRate = new Field(DatabaseTableName, "IsHourlyRate", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field HourlyRate = new Field(DatabaseTableName, "HourlyRate", SqlDbType.Money, typeof(decimal), false, false, false);
        public static readonly Field IsRateMulitiplier = new Field(DatabaseTableName, "IsRateMulitiplier", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// Float maps to a CLR double, unlike the Money rates, which map to decimal.
        /// </summary>
        public static readonly Field RateMultiplier = new Field(DatabaseTableName, "RateMultiplier", SqlDbType.Float, typeof(double), false, false, false);
        /// <summary>
        /// This is a plain Int with all three flags false, and nothing in this class defines what
        /// its bits mean.
        /// </summary>
        public static readonly Field ApplicableDayMask = new Field(DatabaseTableName, "ApplicableDayMask", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// The SQL type is DateTime while the CLR type is TimeSpan, so a time of day such as 22:00
        /// is a TimeSpan in code and a DateTime column in the database. The first flag is true
        /// here, unlike on ApplicableDuration.
        /// </summary>
        public static readonly Field ApplicableStartTime = new Field(DatabaseTableName, "ApplicableStartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field ApplicableDuration = new Field(DatabaseTableName, "ApplicableDuration", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// IncludeOvertimeExempt and IncludeInOvertimeCalculation are two independent Bit columns,
        /// not one combined value.
        /// </summary>
        public static readonly Field IncludeOvertimeExempt = new Field(DatabaseTableName, "IncludeOvertimeExempt", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field IncludeInOvertimeCalculation = new Field(DatabaseTableName, "IncludeInOvertimeCalculation", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// The on-call group repeats the shift, hourly and multiplier columns above with the same
        /// SQL and CLR types.
        /// </summary>
        public static readonly Field IsOnCallShiftRate = new Field(DatabaseTableName, "IsOnCallShiftRate", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field OnCallShiftRate = new Field(DatabaseTableName, "OnCallShiftRate", SqlDbType.Money, typeof(decimal), false, false, false);
        public static readonly Field IsOnCallHourlyRate = new Field(DatabaseTableName, "IsOnCallHourlyRate", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field OnCallHourlyRate = new Field(DatabaseTableName, "OnCallHourlyRate", SqlDbType.Money, typeof(decimal), false, false, false);
        public static readonly Field IsOnCallRateMulitiplier = new Field(DatabaseTableName, "IsOnCallRateMulitiplier", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field OnCallRateMultiplier = new Field(DatabaseTableName, "OnCallRateMultiplier", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field IncludeOnCallInOvertimeCalculation = new Field(DatabaseTableName, "IncludeOnCallInOvertimeCalculation", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// DateCreated passes false as the first flag and LastUpdated passes true, the same pairing
        /// every table here that declares both columns uses.
        /// </summary>
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
