/*
 * Describes the seven columns of the AppUserLogin table as static Field objects, giving each
 * column's name, SQL type, .NET type and flags. AppUserID is the only column here with the middle
 * flag set.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the AppUserLogin table
    /// </summary>
    internal static class AppUserLogin
    {
        internal const string DatabaseTableName = "AppUserLogin";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field IsLoggedIn = new Field(DatabaseTableName, "IsLoggedIn", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field AppUserID = new Field(DatabaseTableName, "AppUserID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field MachineName = new Field(DatabaseTableName, "MachineName", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// MachineHash allows 128 characters, more than twice the 60 given to MachineName.
        /// </summary>
        public static readonly Field MachineHash = new Field(DatabaseTableName, "MachineHash", SqlDbType.NVarChar, typeof(string), 128, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// LastUpdated sets the first flag and DateCreated clears it; every schema class in this
        /// document splits these two columns the same way.
        /// </summary>
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
