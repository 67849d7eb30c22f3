/*
 * Describes the TeamRotation table, which names a shift pattern through ShiftPatternID and adds a
 * WeekStartDay, a RotationCount and Notes.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the TeamRotation table
    /// </summary>
    internal static class TeamRotation
    {
        internal const string DatabaseTableName = "TeamRotation";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// ShiftPatternID names a row of the ShiftPattern table described above and sets the second
        /// flag.
        /// </summary>
        public static readonly Field ShiftPatternID = new Field(DatabaseTableName, "ShiftPatternID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// WeekStartDay is a plain Int, and no mapping to System.DayOfWeek or any other enumeration
        /// is declared here.
        /// </summary>
        public static readonly Field WeekStartDay = new Field(DatabaseTableName, "WeekStartDay", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// RotationCount, like ShiftPattern's DayCount and PatternCount, is an Int with every flag
        /// false.
        /// </summary>
        public static readonly Field RotationCount = new Field(DatabaseTableName, "RotationCount", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
