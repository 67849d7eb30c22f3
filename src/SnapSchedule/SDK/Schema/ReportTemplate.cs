/*
 * Describes the columns of the ReportTemplate table as static Field objects, each pairing a column
 * name with its SQL Server type and CLR type, with a length given for the NVarChar and NText
 * columns.
 */
using System;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema {
    internal static class ReportTemplate {
        /// <summary>
        /// Shared by every Field below, so all of them name this same table and renaming it only
        /// needs this constant changed.
        /// </summary>
        internal const string DatabaseTableName = "ReportTemplate";

        /// <summary>
        /// Only ID sets the last flag and only TemplateType_DefID sets the middle one; FileData,
        /// DefaultFileData and LastUpdated set the first.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, true);
        /// <summary>
        /// Name allows 50 characters and Description allows 80.
        /// </summary>
        public static readonly Field Name = new Field(DatabaseTableName, "Name", System.Data.SqlDbType.NVarChar, typeof(System.String), 50, false, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", System.Data.SqlDbType.NVarChar, typeof(System.String), 80, false, false, false);
        public static readonly Field TemplateType_DefID = new Field(DatabaseTableName, "TemplateType_DefID", System.Data.SqlDbType.Int, typeof(System.Int32), false, true, false);
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", System.Data.SqlDbType.Bit, typeof(System.Boolean), false, false, false);
        public static readonly Field IsDefault = new Field(DatabaseTableName, "IsDefault", System.Data.SqlDbType.Bit, typeof(System.Boolean), false, false, false);
        /// <summary>
        /// Both template data columns are NText strings with the same length argument.
        /// </summary>
        public static readonly Field FileData = new Field(DatabaseTableName, "FileData", System.Data.SqlDbType.NText, typeof(System.String), 1073741823, true, false, false);
        public static readonly Field DefaultFileData = new Field(DatabaseTableName, "DefaultFileData", System.Data.SqlDbType.NText, typeof(System.String), 1073741823, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
    }
}
