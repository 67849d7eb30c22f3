/*
 * Describes the TimeOffRequest table: an employee's request for a Date, from a StartTime for a
 * Duration, with a TimeOffReasonID, a StatusValue and Notes.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the TimeOffRequest table
    /// </summary>
    internal static class TimeOffRequest
    {
        internal const string DatabaseTableName = "TimeOffRequest";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// StatusValue is a plain Int, and the set of status values is not defined in this class.
        /// </summary>
        public static readonly Field StatusValue = new Field(DatabaseTableName, "StatusValue", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field Date = new Field(DatabaseTableName, "Date", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// StartTime passes true for the first flag while Date passes false, and StartTime is
        /// DateTime in SQL but TimeSpan in code.
        /// </summary>
        public static readonly Field StartTime = new Field(DatabaseTableName, "StartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        /// <summary>
        /// TimeOffReasonID and EmployeeID both set the second flag and pass false for the first.
        /// </summary>
        public static readonly Field TimeOffReasonID = new Field(DatabaseTableName, "TimeOffReasonID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field Duration = new Field(DatabaseTableName, "Duration", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
