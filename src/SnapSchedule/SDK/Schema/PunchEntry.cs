/*
 * Declares the PunchEntry table's columns as static Field descriptors. Each one is built from the
 * table name, the column name, its SqlDbType, the matching .NET type and three boolean flags. The
 * two NVarChar columns also pass a length.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for a PunchEntry
    /// </summary>
    internal static class PunchEntry
    {
        /// <summary>
        /// The database table name
        /// </summary>
        internal const string DatabaseTableName = "PunchEntry";
        /// <summary>
        /// The database fields
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// ID is the only field with the third flag set. PunchID and PunchReason_DefID are the only
        /// ones with the second flag set. The first flag is set on PunchDate, the three device
        /// fields, PunchReason_DefID, Notes, DateOffset and LastUpdated.
        /// </summary>
        public static readonly Field PunchID = new Field(DatabaseTableName, "PunchID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field PunchTypeValue = new Field(DatabaseTableName, "PunchTypeValue", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field PunchDate = new Field(DatabaseTableName, "PunchDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// This overload takes a length before the flags: 20 here and 80 for Notes.
        /// </summary>
        public static readonly Field DeviceIdentifier = new Field(DatabaseTableName, "DeviceIdentifier", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        /// <summary>
        /// The coordinates are stored as SQL Float and read as double.
        /// </summary>
        public static readonly Field DeviceLatitude = new Field(DatabaseTableName, "DeviceLatitude", SqlDbType.Float, typeof(double), true, false, false);
        public static readonly Field DeviceLongitude = new Field(DatabaseTableName, "DeviceLongitude", SqlDbType.Float, typeof(double), true, false, false);
        public static readonly Field PunchReason_DefID = new Field(DatabaseTableName, "PunchReason_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 80, true, false, false);
        public static readonly Field IsAdjusted = new Field(DatabaseTableName, "IsAdjusted", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field DateOffset = new Field(DatabaseTableName, "DateOffset", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
