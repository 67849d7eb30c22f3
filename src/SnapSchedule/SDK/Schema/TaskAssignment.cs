/*
 * Describes the TaskAssignment table, which places a task, through TaskID, within a shift
 * assignment, through ShiftAssignmentID. It does so at a StartTime, for a Duration, with a
 * DateOffset.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the TaskAssignment table
    /// </summary>
    internal static class TaskAssignment
    {
        /// <summary>
        /// Unlike the other tables in these files, this one declares no DateCreated or LastUpdated
        /// field.
        /// </summary>
        internal const string DatabaseTableName = "TaskAssignment";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field ShiftAssignmentID = new Field(DatabaseTableName, "ShiftAssignmentID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field TaskID = new Field(DatabaseTableName, "TaskID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// StartTime is DateTime in SQL and TimeSpan in code.
        /// </summary>
        public static readonly Field StartTime = new Field(DatabaseTableName, "StartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field Duration = new Field(DatabaseTableName, "Duration", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// DateOffset is an Int whose first flag is true, unlike Duration.
        /// </summary>
        public static readonly Field DateOffset = new Field(DatabaseTableName, "DateOffset", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
    }
}
