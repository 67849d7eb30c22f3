/*
 * Describes the Task table. It holds a Code and Description, an optional category, a time window
 * given by WindowStartTime and WindowDuration, the task's own Duration, display colours, Notes, an
 * IsActive flag and a CustomInfoID reference. TaskAssignment rows refer to tasks through TaskID.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the Task table
    /// </summary>
    internal static class Task
    {
        /// <summary>
        /// Inside this namespace, the simple name Task refers to this class ahead of any Task type
        /// brought in by a using directive.
        /// </summary>
        internal const string DatabaseTableName = "Task";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field Code = new Field(DatabaseTableName, "Code", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field TaskCategory_DefID = new Field(DatabaseTableName, "TaskCategory_DefID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// WindowStartTime, like the other start-time columns, is DateTime in SQL but TimeSpan in
        /// code, while WindowDuration and Duration are plain Int columns.
        /// </summary>
        public static readonly Field WindowStartTime = new Field(DatabaseTableName, "WindowStartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field WindowDuration = new Field(DatabaseTableName, "WindowDuration", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field Duration = new Field(DatabaseTableName, "Duration", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field AllowMultipleAssignments = new Field(DatabaseTableName, "AllowMultipleAssignments", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// Both colours are stored as Int values with the first flag true, and nothing here defines
        /// how an int encodes a colour.
        /// </summary>
        public static readonly Field ForegroundColorValue = new Field(DatabaseTableName, "ForegroundColorValue", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field BackgroundColorValue = new Field(DatabaseTableName, "BackgroundColorValue", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// CustomInfoID sets both the first and the second flag, the same combination as
        /// TaskCategory_DefID.
        /// </summary>
        public static readonly Field CustomInfoID = new Field(DatabaseTableName, "CustomInfoID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
