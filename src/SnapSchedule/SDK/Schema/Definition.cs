/*
 * Describes the Definition table with Field objects: a category reference, a display order, long
 * and short descriptions, four generic value columns and a colour value.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the Definition table
    /// </summary>
    internal static class Definition
    {
        internal const string DatabaseTableName = "Definition";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// DefinitionCategoryID sets the middle flag but not the first.
        /// </summary>
        public static readonly Field DefinitionCategoryID = new Field(DatabaseTableName, "DefinitionCategoryID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field DisplayOrder = new Field(DatabaseTableName, "DisplayOrder", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// ShortDescription is capped at 12 characters, against 60 for Description.
        /// </summary>
        public static readonly Field ShortDescription = new Field(DatabaseTableName, "ShortDescription", SqlDbType.NVarChar, typeof(string), 12, true, false, false);
        /// <summary>
        /// Value1 is ntext with the 2^30 − 1 length, while Value2 to Value4 are nvarchar(60), so
        /// the four value columns do not share one size or type.
        /// </summary>
        public static readonly Field Value1 = new Field(DatabaseTableName, "Value1", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
        public static readonly Field Value2 = new Field(DatabaseTableName, "Value2", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field Value3 = new Field(DatabaseTableName, "Value3", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field Value4 = new Field(DatabaseTableName, "Value4", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// ColorValue is an int with the first flag set, like the colour columns in
        /// BusinessInformation and Shift.
        /// </summary>
        public static readonly Field ColorValue = new Field(DatabaseTableName, "ColorValue", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
