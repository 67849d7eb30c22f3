/*
 * Maps the Punch table's columns to Field objects: a shift and an employee reference plus a
 * snapshot of the assignment's date, start time and duration.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the Punch table
    /// </summary>
    internal static class Punch
    {
        internal const string DatabaseTableName = "Punch";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// ShiftID sets both the first and middle flags while EmployeeID sets only the middle one;
        /// ShiftAssignment declares its ShiftID with the first flag cleared.
        /// </summary>
        public static readonly Field ShiftID = new Field(DatabaseTableName, "ShiftID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field SnapshotAssignmentDate = new Field(DatabaseTableName, "SnapshotAssignmentDate", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// SnapshotAssignmentStartTime is DateTime in SQL but TimeSpan in .NET, the same split as
        /// Shift.StartTime, so values need converting.
        /// </summary>
        public static readonly Field SnapshotAssignmentStartTime = new Field(DatabaseTableName, "SnapshotAssignmentStartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field SnapshotAssignmentDuration = new Field(DatabaseTableName, "SnapshotAssignmentDuration", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
