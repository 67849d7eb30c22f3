/*
 * Describes the ShiftPremiumPolicyShift table, where each row pairs one ShiftPremiumPolicyID with
 * one ShiftID. Both are Int columns with the second flag set.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the ShiftPremiumPolicyShift table
    /// </summary>
    internal static class ShiftPremiumPolicyShift
    {
        internal const string DatabaseTableName = "ShiftPremiumPolicyShift";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field ShiftPremiumPolicyID = new Field(DatabaseTableName, "ShiftPremiumPolicyID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// Both reference columns pass false for the first flag, whereas Skill_DefID in
        /// ShiftRequirement passes true.
        /// </summary>
        public static readonly Field ShiftID = new Field(DatabaseTableName, "ShiftID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// DateCreated and LastUpdated differ only in the first flag.
        /// </summary>
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
