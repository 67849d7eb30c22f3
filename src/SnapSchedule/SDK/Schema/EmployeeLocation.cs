/*
 * Holds the column metadata for the EmployeeLocation table as one static Field per column, each
 * naming DatabaseTableName, the column name, its SQL type and its CLR type, followed by three
 * flags.
 */
namespace TORSATRA.SnapSchedule.SDK.Schema
{
	using System;
	using System.Data;

	using TORSATRA.Framework.SDK.Schema;

	/// <summary>
	/// A class that contains definition and meta-data information for the EmployeeLocation table.
	/// </summary>
	internal static class EmployeeLocation
	{
		internal const string DatabaseTableName = "EmployeeLocation";

		public static readonly Field ID = new Field(DatabaseTableName,"ID",SqlDbType.Int,typeof(int),
													false,false,true);
		public static readonly Field EmployeeID = new Field(DatabaseTableName,"EmployeeID",SqlDbType.Int,typeof(int),
														false,true,false);
		public static readonly Field LocationID = new Field(DatabaseTableName,"LocationID",SqlDbType.Int,typeof(int),
														false,true,false);
		public static readonly Field IsHome = new Field(DatabaseTableName,"IsHome",SqlDbType.Bit,typeof(bool),
														false,false,false);
		public static readonly Field DateCreated = new Field(DatabaseTableName,"DateCreated",SqlDbType.DateTime,typeof(DateTime),
														false,false,false);
		/// <summary>
		/// LastUpdated is the only field with the first flag set, ID the only one with the third,
		/// and EmployeeID and LocationID the only ones with the second.
		/// </summary>
		public static readonly Field LastUpdated = new Field(DatabaseTableName,"LastUpdated",SqlDbType.DateTime,typeof(DateTime),
														true,false,false);
	}
}
