/*
 * Describes the SoftwareVersionHistory table, where each row holds a Version string, a Description
 * and a ReleaseDate.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the SoftwareVersionHistory table
    /// </summary>
    internal static class SoftwareVersionHistory
    {
        internal const string DatabaseTableName = "SoftwareVersionHistory";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// Version is kept as text of up to 20 characters, not as a number.
        /// </summary>
        public static readonly Field Version = new Field(DatabaseTableName, "Version", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// ReleaseDate passes true for the first flag, like LastUpdated and unlike DateCreated.
        /// </summary>
        public static readonly Field ReleaseDate = new Field(DatabaseTableName, "ReleaseDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
