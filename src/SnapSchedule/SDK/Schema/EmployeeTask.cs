/*
 * Lists the five columns of the EmployeeTask table as Field objects. Its two payload columns,
 * EmployeeID and TaskID, both set the middle flag and clear the first.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the EmployeeTask table
    /// </summary>
    internal static class EmployeeTask
    {
        internal const string DatabaseTableName = "EmployeeTask";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// EmployeeID and TaskID are both declared as int with the flag pattern false, true, false.
        /// </summary>
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field TaskID = new Field(DatabaseTableName, "TaskID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
