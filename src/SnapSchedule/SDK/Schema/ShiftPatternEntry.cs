/*
 * Column descriptors for the ShiftPatternEntry table. Each one is a shared read-only Field that
 * gives the table name, column name, SQL type and CLR type, followed by three boolean flags whose
 * meaning is defined by the Field class.
 */
namespace TORSATRA.SnapSchedule.SDK.Schema
{
	using System;
	using TORSATRA.Framework.SDK;
	using TORSATRA.Framework.SDK.Schema;
	using TORSATRA.SqlDriver.SDK;
	using System.Data;

	internal static class ShiftPatternEntry
	{
		internal const string DatabaseTableName = "ShiftPatternEntry";

		/// <summary>
		/// ID is the only column here whose third flag is true.
		/// </summary>
		public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
		/// <summary>
		/// ShiftPatternID and ShiftID share the flag pattern false, true, false.
		/// </summary>
		public static readonly Field ShiftPatternID = new Field(DatabaseTableName, "ShiftPatternID", SqlDbType.Int, typeof(int), false, true, false);
		/// <summary>
		/// PatternNumber, DayNumber and LastUpdated set only the first flag; DateCreated sets none
		/// of the three.
		/// </summary>
		public static readonly Field PatternNumber = new Field(DatabaseTableName, "PatternNumber", SqlDbType.Int, typeof(int), true, false, false);
		public static readonly Field DayNumber = new Field(DatabaseTableName, "DayNumber", SqlDbType.Int, typeof(int), true, false, false);
		public static readonly Field ShiftID = new Field(DatabaseTableName, "ShiftID", SqlDbType.Int, typeof(int), false, true, false);
		public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
	}
}
