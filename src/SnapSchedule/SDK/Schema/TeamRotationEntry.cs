/*
 * Describes the columns of the TeamRotationEntry table as static Field descriptors, each tying a
 * column name in that table to its SqlDbType, its .NET type and three flags.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema {
    internal static class TeamRotationEntry
    {
        internal const string DatabaseTableName = "TeamRotationEntry";

        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// TeamRotationID and Team_DefID are the only fields here with the second flag set; both
        /// are Int columns mapped to int.
        /// </summary>
        public static readonly Field TeamRotationID = new Field(DatabaseTableName, "TeamRotationID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field Team_DefID = new Field(DatabaseTableName, "Team_DefID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field RotationNumber = new Field(DatabaseTableName, "RotationNumber", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field PatternNumber = new Field(DatabaseTableName, "PatternNumber", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
