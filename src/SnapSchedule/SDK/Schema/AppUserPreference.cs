/*
 * Declares a Field descriptor for each column of the AppUserPreference table as a static readonly
 * member. Each Field is tied to the DatabaseTableName constant and carries the column's SQL type
 * and CLR type.
 */
using System;
using System.Data;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
	#region AppUserPreference Class

	/// <summary>
	/// Field definitions for the AppUserPreference table.
	/// </summary>
	internal static class AppUserPreference
	{
		public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
		public static readonly Field AppUserPreferenceCategoryID = new Field(DatabaseTableName, "AppUserPreferenceCategoryID", SqlDbType.Int, typeof(int), false, true, false);
		public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(String), 60, true, false, false);
		public static readonly Field ShortDescription = new Field(DatabaseTableName, "ShortDescription", SqlDbType.NVarChar, typeof(String), 12, true, false, false);
		/// <summary>
		/// Value1 is declared as NText with a far larger length than the other value columns, which
		/// are NVarChar.
		/// </summary>
		public static readonly Field Value1 = new Field(DatabaseTableName, "Value1", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
		public static readonly Field Value2 = new Field(DatabaseTableName, "Value2", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
		public static readonly Field Value3 = new Field(DatabaseTableName, "Value3", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
		public static readonly Field Value4 = new Field(DatabaseTableName, "Value4", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
		public static readonly Field AppUserID = new Field(DatabaseTableName, "AppUserID", SqlDbType.Int, typeof(int), true, false, false);
		public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
		 
		/// <summary>
		/// Being const, this value is fixed at compile time, so the Field initializers above can
		/// use it even though it is declared after them.
		/// </summary>
		internal const string DatabaseTableName = "AppUserPreference";
  }

	#endregion
}
