/*
 * Describes the Location table's columns as shared static Field descriptors, built the same way as
 * the other schema classes: table name, column name, SQL type, .NET type, a length for NVarChar
 * columns, and three flags.
 */
using System;

namespace TORSATRA.SnapSchedule.SDK.Schema
    {
    static class Location
        {
        #region constants
        internal const string DatabaseTableName = "Location";
        #endregion
        #region fields
        /// <summary>
        /// As in the other tables, only ID sets the third flag.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// IsActive is a Bit column mapped to bool, with false for all three flags.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field IsActive = new Framework.SDK.Schema.Field(DatabaseTableName, "IsActive", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Framework.SDK.Schema.Field Code = new Framework.SDK.Schema.Field(DatabaseTableName, "Code", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Framework.SDK.Schema.Field Description = new Framework.SDK.Schema.Field(DatabaseTableName, "Description", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// ContactInfoID and CustomInfoID are the fields with a true second flag. Their first flag
        /// differs: false for ContactInfoID and true for CustomInfoID.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field ContactInfoID = new Framework.SDK.Schema.Field(DatabaseTableName, "ContactInfoID", System.Data.SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Framework.SDK.Schema.Field CustomInfoID = new Framework.SDK.Schema.Field(DatabaseTableName, "CustomInfoID", System.Data.SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// Notes passes 1024 as its length, the largest here.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field Notes = new Framework.SDK.Schema.Field(DatabaseTableName, "Notes", System.Data.SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        public static readonly Framework.SDK.Schema.Field DateCreated = new Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Framework.SDK.Schema.Field LastUpdated = new Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(DateTime), true, false, false);
        #endregion
        }
    }
