/*
 * Describes the OvertimePayPolicy table with Field objects. Alongside a code and a description, it
 * holds two parallel groups, daily and period. Each group has three int duration thresholds and
 * three float multipliers, numbered 1 to 3. It also has a reset frequency and an optional
 * reference start date. All threshold, multiplier and frequency columns clear every flag.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the OvertimePayPolicy table
    /// </summary>
    internal static class OvertimePayPolicy
    {
        internal const string DatabaseTableName = "OvertimePayPolicy";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field Code = new Field(DatabaseTableName, "Code", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// Daily thresholds 1 to 3 sit beside the three DailyOvertimePayMultiplier columns carrying
        /// the same numeric suffixes.
        /// </summary>
        public static readonly Field DailyDurationBeforeOvertime1 = new Field(DatabaseTableName, "DailyDurationBeforeOvertime1", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field DailyDurationBeforeOvertime2 = new Field(DatabaseTableName, "DailyDurationBeforeOvertime2", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field DailyDurationBeforeOvertime3 = new Field(DatabaseTableName, "DailyDurationBeforeOvertime3", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// SqlDbType.Float pairs with double, the standard .NET mapping for an 8-byte SQL Server
        /// float.
        /// </summary>
        public static readonly Field DailyOvertimePayMultiplier1 = new Field(DatabaseTableName, "DailyOvertimePayMultiplier1", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field DailyOvertimePayMultiplier2 = new Field(DatabaseTableName, "DailyOvertimePayMultiplier2", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field DailyOvertimePayMultiplier3 = new Field(DatabaseTableName, "DailyOvertimePayMultiplier3", SqlDbType.Float, typeof(double), false, false, false);
        /// <summary>
        /// OvertimeResetFrequency is a plain int with no flags set.
        /// </summary>
        public static readonly Field OvertimeResetFrequency = new Field(DatabaseTableName, "OvertimeResetFrequency", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// ReferenceOvertimePeriodStartDate is the only DateTime column here besides LastUpdated
        /// that sets the first flag.
        /// </summary>
        public static readonly Field ReferenceOvertimePeriodStartDate = new Field(DatabaseTableName, "ReferenceOvertimePeriodStartDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// The Period thresholds and multipliers repeat the Daily layout exactly: three ints, then
        /// three floats, numbered 1 to 3.
        /// </summary>
        public static readonly Field PeriodDurationBeforeOvertime1 = new Field(DatabaseTableName, "PeriodDurationBeforeOvertime1", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field PeriodDurationBeforeOvertime2 = new Field(DatabaseTableName, "PeriodDurationBeforeOvertime2", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field PeriodDurationBeforeOvertime3 = new Field(DatabaseTableName, "PeriodDurationBeforeOvertime3", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field PeriodOvertimePayMultiplier1 = new Field(DatabaseTableName, "PeriodOvertimePayMultiplier1", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field PeriodOvertimePayMultiplier2 = new Field(DatabaseTableName, "PeriodOvertimePayMultiplier2", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field PeriodOvertimePayMultiplier3 = new Field(DatabaseTableName, "PeriodOvertimePayMultiplier3", SqlDbType.Float, typeof(double), false, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
