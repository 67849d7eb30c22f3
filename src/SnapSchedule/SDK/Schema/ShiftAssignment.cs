/*
 * Describes the ShiftAssignment table with Field objects. A row links a shift and an employee on a
 * date, with an on-call switch and an optional reason reference. It also has an adjustment switch
 * plus an adjusted start time, duration and unpaid duration, and notes.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the ShiftAssignment table
    /// </summary>
    internal static class ShiftAssignment
    {
        internal const string DatabaseTableName = "ShiftAssignment";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// ShiftID and EmployeeID set only the middle flag, so the first flag is false for both.
        /// </summary>
        public static readonly Field ShiftID = new Field(DatabaseTableName, "ShiftID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field Date = new Field(DatabaseTableName, "Date", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field IsOnCall = new Field(DatabaseTableName, "IsOnCall", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// AssignmentReason_DefID sets both the first and middle flags.
        /// </summary>
        public static readonly Field AssignmentReason_DefID = new Field(DatabaseTableName, "AssignmentReason_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field IsShiftAdjusted = new Field(DatabaseTableName, "IsShiftAdjusted", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// All three Adjusted columns set the first flag, whereas Shift clears it on Duration and
        /// UnpaidDuration. AdjustedStartTime again pairs DateTime with TimeSpan.
        /// </summary>
        public static readonly Field AdjustedStartTime = new Field(DatabaseTableName, "AdjustedStartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field AdjustedDuration = new Field(DatabaseTableName, "AdjustedDuration", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field AdjustedUnpaidDuration = new Field(DatabaseTableName, "AdjustedUnpaidDuration", SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// Notes here allows 256 characters, a quarter of the 1024 allowed for Shift.Notes.
        /// </summary>
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
