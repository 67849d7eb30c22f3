/*
 * Describes the SynchronizationLogEntry table. Each row is tied to a SynchronizationLog through
 * SynchronizationLogID and pairs a local record with a remote one. Each side has a key, a
 * description and a last-updated tick count, and the row also holds the entity type and action as
 * _DefID references.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the SynchronizationLogEntry table
    /// </summary>
    internal static class SynchronizationLogEntry
    {
        internal const string DatabaseTableName = "SynchronizationLogEntry";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field SynchronizationLogID = new Field(DatabaseTableName, "SynchronizationLogID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field SynchronizationEntityType_DefID = new Field(DatabaseTableName, "SynchronizationEntityType_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field SynchronizationAction_DefID = new Field(DatabaseTableName, "SynchronizationAction_DefID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// LocalKey and RemoteKey are plain Int columns with every flag false, unlike the ID-named
        /// reference columns, which set the second flag.
        /// </summary>
        public static readonly Field LocalKey = new Field(DatabaseTableName, "LocalKey", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field LocalDescription = new Field(DatabaseTableName, "LocalDescription", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        /// <summary>
        /// BigInt maps to long, and these are the only 64-bit columns here, so values above
        /// int.MaxValue (2147483647) fit.
        /// </summary>
        public static readonly Field LocalLastUpdatedTicks = new Field(DatabaseTableName, "LocalLastUpdatedTicks", SqlDbType.BigInt, typeof(long), false, false, false);
        public static readonly Field RemoteKey = new Field(DatabaseTableName, "RemoteKey", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// RemoteGuid is text of up to 40 characters rather than a uniqueidentifier column, which
        /// leaves room for a Guid in its 36-character hyphenated form.
        /// </summary>
        public static readonly Field RemoteGuid = new Field(DatabaseTableName, "RemoteGuid", SqlDbType.NVarChar, typeof(string), 40, true, false, false);
        public static readonly Field RemoteDescription = new Field(DatabaseTableName, "RemoteDescription", SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Field RemoteLastUpdatedTicks = new Field(DatabaseTableName, "RemoteLastUpdatedTicks", SqlDbType.BigInt, typeof(long), false, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
