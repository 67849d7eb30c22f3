/*
 * Holds one static, read-only Field per column of the DefinitionCategory table. Each Field carries
 * the table name, so CompoundName yields names such as DefinitionCategory.Category.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// This class is used to expose the DefinitionCategory table.
    /// </summary>
    internal static class DefinitionCategory
    {
        internal const string DatabaseTableName = "DefinitionCategory";

        /// <summary>
        /// This overload takes seven arguments and sets length 0 (no length). The bools mean no
        /// nulls, not a foreign key, and primary key.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// Uses the full constructor: length 40, not nullable, and no key flags.
        /// </summary>
        public static readonly Field Category = new Field(DatabaseTableName, "Category", SqlDbType.NVarChar, typeof(string), 40, false, false, false);
        public static readonly Field CategoryType = new Field(DatabaseTableName, "CategoryType", SqlDbType.NVarChar, typeof(string), 1, false, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 50, false, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// This is the only nullable column in this table, unlike DateCreated.
        /// </summary>
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
