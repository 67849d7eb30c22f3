using System;

namespace TORSATRA.SnapSchedule.SDK.Schema
    {
    static class ToDo
        {
        #region constants
        internal const string DatabaseTableName = "ToDo";
        #endregion
        #region fields
        /// <summary>
        /// ID is the only field here with true as its third flag.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Framework.SDK.Schema.Field ToDoType_DefID = new Framework.SDK.Schema.Field(DatabaseTableName, "ToDoType_DefID", System.Data.SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Framework.SDK.Schema.Field ToDoStatus_DefID = new Framework.SDK.Schema.Field(DatabaseTableName, "ToDoStatus_DefID", System.Data.SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Framework.SDK.Schema.Field EmployeeID = new Framework.SDK.Schema.Field(DatabaseTableName, "EmployeeID", System.Data.SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Framework.SDK.Schema.Field Description = new Framework.SDK.Schema.Field(DatabaseTableName, "Description", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Framework.SDK.Schema.Field Notes = new Framework.SDK.Schema.Field(DatabaseTableName, "Notes", System.Data.SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        /// <summary>
        /// DateDue and DateCompleted take true as their first flag, like LastUpdated, while
        /// DateCreated takes false.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field DateDue = new Framework.SDK.Schema.Field(DatabaseTableName, "DateDue", System.Data.SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// IsActive is the one Bit column, and it takes false for all three flags.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field IsActive = new Framework.SDK.Schema.Field(DatabaseTableName, "IsActive", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Framework.SDK.Schema.Field DateCompleted = new Framework.SDK.Schema.Field(DatabaseTableName, "DateCompleted", System.Data.SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Framework.SDK.Schema.Field DateCreated = new Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Framework.SDK.Schema.Field LastUpdated = new Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(DateTime), true, false, false);
        #endregion
        }
    }
