/*
 * Static column descriptors for the EmployeeSkill table: each Field pairs the table name with a
 * column name, its SQL type and its CLR type.
 */
using System.Data;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    static class EmployeeSkill
    {
        /// <summary>
        /// Every Field below takes this constant, so all of them name the same table.
        /// </summary>
        internal const string DatabaseTableName = "EmployeeSkill";

        /// <summary>
        /// Of the three trailing flags, only this field sets the third; EmployeeID and Skill_DefID
        /// set the second; ExpirationDate and LastUpdated set the first.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field Skill_DefID = new Field(DatabaseTableName, "Skill_DefID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field ExpirationDate = new Field(DatabaseTableName, "ExpirationDate", SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
    }
}
