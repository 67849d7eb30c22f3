using System;
using System.Data;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    #region NonWorkingDay
    /// <summary>
    /// Represents the NonWorkingDay table in the database.
    /// </summary>
    internal static class NonWorkingDay
    {
        /// <summary>
        /// Name of database table.
        /// </summary>
        internal const string DatabaseTableName = "NonWorkingDay";

        /// <summary>
        /// Represents the ID field in the NonWorkingDay table.
        /// </summary>
        public static readonly Field ID = new Field("NonWorkingDay", "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// Represents the BusinessInformationID field in the NonWorkingDay table.
        /// </summary>
        public static readonly Field BusinessInformationID = new Field("NonWorkingDay", "BusinessInformationID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// Represents the Description field in the NonWorkingDay table.  This field is allowed to be null.
        /// </summary>
        public static readonly Field Description = new Field("NonWorkingDay", "Description", SqlDbType.NVarChar, typeof(string), 30, true, false, false);
        /// <summary>
        /// Represents the Date field in the NonWorkingDay table.
        /// </summary>
        public static readonly Field Date = new Field("NonWorkingDay", "Date", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// Represents the DateCreated field in the NonWorkingDay table.
        /// </summary>
        public static readonly Field DateCreated = new Field("NonWorkingDay", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// Represents the LastUpdated field in the NonWorkingDay table.  This field is allowed to be null.
        /// </summary>
        public static readonly Field LastUpdated = new Field("NonWorkingDay", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
    #endregion

    #region DatabaseUpdateLog
    /// <summary>
    /// Represents the DatabaseUpdateLog table in the database.
    /// </summary>
    internal static class DatabaseUpdateLog
    {
        /// <summary>
        /// Name of database table.
        /// </summary>
        internal const string DatabaseTableName = "DatabaseUpdateLog";

        /// <summary>
        /// Represents the ID field in the DatabaseUpdateLog table.
        /// </summary>
        public static readonly Field ID = new Field("DatabaseUpdateLog", "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// Represents the TableName field in the DatabaseUpdateLog table.
        /// </summary>
        public static readonly Field TableName = new Field("DatabaseUpdateLog", "TableName", SqlDbType.NVarChar, typeof(string), 40, false, false, false);
        /// <summary>
        /// Represents the PrimaryKey field in the DatabaseUpdateLog table.
        /// </summary>
        public static readonly Field PrimaryKey = new Field("DatabaseUpdateLog", "PrimaryKey", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// Represents the DateUpdated field in the DatabaseUpdateLog table.
        /// </summary>
        public static readonly Field DateUpdated = new Field("DatabaseUpdateLog", "DateUpdated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// Represents the IsDeleteAction field in the DatabaseUpdateLog table.
        /// </summary>
        public static readonly Field IsDeleteAction = new Field("DatabaseUpdateLog", "IsDeleteAction", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// Represents the OldRecordData field in the DatabaseUpdateLog table.  This field is allowed to be null.
        /// </summary>
        public static readonly Field OldRecordData = new Field("DatabaseUpdateLog", "OldRecordData", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
        /// <summary>
        /// Represents the NewRecordData field in the DatabaseUpdateLog table.  This field is allowed to be null.
        /// </summary>
        public static readonly Field NewRecordData = new Field("DatabaseUpdateLog", "NewRecordData", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
        /// <summary>
        /// Represents the DateCreated field in the DatabaseUpdateLog table.
        /// </summary>
        public static readonly Field DateCreated = new Field("DatabaseUpdateLog", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// Represents the LastUpdated field in the DatabaseUpdateLog table.  This field is allowed to be null.
        /// </summary>
        public static readonly Field LastUpdated = new Field("DatabaseUpdateLog", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
    #endregion
}
