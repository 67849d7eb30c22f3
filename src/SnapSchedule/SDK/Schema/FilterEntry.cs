/*
 * Declares one static Field per column of the FilterEntry table, each tagged with the table name.
 * Apart from the ID key, every integer column is a foreign key, and all of them accept nulls
 * except FilterID. The Bit and DateTime columns carry no key flags. No field passes a length, so
 * Length stays 0 throughout.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// This class is used to expose the FilterEntry table.
    /// </summary>
    internal static class FilterEntry
    {
        internal const string DatabaseTableName = "FilterEntry";

        /// <summary>
        /// Not nullable and flagged as the primary key member.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// This is the only foreign key that rejects nulls, so the metadata requires a value here.
        /// </summary>
        public static readonly Field FilterID = new Field(DatabaseTableName, "FilterID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// The three bools are allowDBNull, isForeignKeyMember and isPrimaryKeyMember. Here true,
        /// true, false gives a nullable foreign key, the same pattern used for every other optional
        /// ID column below.
        /// </summary>
        public static readonly Field ShiftID = new Field(DatabaseTableName, "ShiftID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field ShiftLocationID = new Field(DatabaseTableName, "ShiftLocationID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field ShiftCategory_DefID = new Field(DatabaseTableName, "ShiftCategory_DefID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// A Bit column mapped to bool. It is not nullable and has no key flag, like ShiftIsActive,
        /// ApplyEmployeeIsActive and EmployeeIsActive.
        /// </summary>
        public static readonly Field ApplyShiftIsActive = new Field(DatabaseTableName, "ApplyShiftIsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field ShiftIsActive = new Field(DatabaseTableName, "ShiftIsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field Position_DefID = new Field(DatabaseTableName, "Position_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field Team_DefID = new Field(DatabaseTableName, "Team_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field EmployeeLocationID = new Field(DatabaseTableName, "EmployeeLocationID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field EmployeeHomeLocationID = new Field(DatabaseTableName, "EmployeeHomeLocationID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field Skill_DefID = new Field(DatabaseTableName, "Skill_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field ApplyEmployeeIsActive = new Field(DatabaseTableName, "ApplyEmployeeIsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field EmployeeIsActive = new Field(DatabaseTableName, "EmployeeIsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        /// <summary>
        /// Unlike DateCreated, this column accepts nulls.
        /// </summary>
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
