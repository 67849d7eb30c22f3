/*
 * Describes the columns of the EmployeeAssignmentReason table as static Field descriptors. Each
 * one pairs the table and column name with its SQL type, CLR type, nullability, foreign-key flag
 * and identity flag. A row links one employee to one assignment reason definition through two
 * non-null foreign keys.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema {
	internal static class EmployeeAssignmentReason {
		#region Database constants
		internal const string DatabaseTableName = "EmployeeAssignmentReason";
		
		/// <summary>
		/// ID is the identity column, so its value is generated on insert.
		/// </summary>
		public static readonly Field ID =  new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), IsNullable: false, IsForeignKey: false, IsIdentity: true);
		public static readonly Field EmployeeID =  new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(Int32), IsNullable: false, IsForeignKey: true, IsIdentity: false);
		public static readonly Field AssignmentReason_DefID =  new Field(DatabaseTableName, "AssignmentReason_DefID", SqlDbType.Int, typeof(Int32), IsNullable: false, IsForeignKey: true, IsIdentity: false);
		public static readonly Field DateCreated =  new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), IsNullable: false, IsForeignKey: false, IsIdentity: false);
		/// <summary>
		/// LastUpdated is nullable, while DateCreated is not.
		/// </summary>
		public static readonly Field LastUpdated =  new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), IsNullable: true, IsForeignKey: false, IsIdentity: false);
		#endregion
	}
}
