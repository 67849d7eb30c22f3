/*
 * Describes the SynchronizationLog table. Each row holds a Description, a CPUIdHash, an
 * AutoSynchMinutes value, an external source type, free-form ExternalOptions and the
 * LastSynchronized time. SynchronizationLogEntry rows refer to it through SynchronizationLogID.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the SynchronizationLog table
    /// </summary>
    internal static class SynchronizationLog
    {
        internal const string DatabaseTableName = "SynchronizationLog";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// CPUIdHash is an NVarChar of size 128, and nothing in this class computes its value.
        /// </summary>
        public static readonly Field CPUIdHash = new Field(DatabaseTableName, "CPUIdHash", SqlDbType.NVarChar, typeof(string), 128, true, false, false);
        public static readonly Field AutoSynchMinutes = new Field(DatabaseTableName, "AutoSynchMinutes", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field ExternalSourceType_DefID = new Field(DatabaseTableName, "ExternalSourceType_DefID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// The column is NText with size 1073741823, the largest character count an ntext column
        /// can hold, so ExternalOptions has no practical length limit.
        /// </summary>
        public static readonly Field ExternalOptions = new Field(DatabaseTableName, "ExternalOptions", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
        /// <summary>
        /// LastSynchronized passes true for the first flag, as LastUpdated does.
        /// </summary>
        public static readonly Field LastSynchronized = new Field(DatabaseTableName, "LastSynchronized", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
