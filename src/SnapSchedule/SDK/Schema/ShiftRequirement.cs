/*
 * Describes the ShiftRequirement table. For a ShiftID, a Position_DefID and a Date, it records a
 * RequiredCount, and it can also name a skill and an assignment reason, whose first flag is true.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the ShiftRequirement table
    /// </summary>
    internal static class ShiftRequirement
    {
        internal const string DatabaseTableName = "ShiftRequirement";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field ShiftID = new Field(DatabaseTableName, "ShiftID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// The _DefID columns set the second flag, as ShiftID does. Position_DefID passes false for
        /// the first flag, while Skill_DefID and AssignmentReason_DefID pass true.
        /// </summary>
        public static readonly Field Position_DefID = new Field(DatabaseTableName, "Position_DefID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field Skill_DefID = new Field(DatabaseTableName, "Skill_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field AssignmentReason_DefID = new Field(DatabaseTableName, "AssignmentReason_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field Date = new Field(DatabaseTableName, "Date", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// The column is Float with a double CLR type, so a count such as 1.5 can be stored, not
        /// only whole numbers.
        /// </summary>
        public static readonly Field RequiredCount = new Field(DatabaseTableName, "RequiredCount", SqlDbType.Float, typeof(double), false, false, false);
        /// <summary>
        /// Notes here is sized 256, compared with 1024 in ShiftPattern and Task.
        /// </summary>
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
