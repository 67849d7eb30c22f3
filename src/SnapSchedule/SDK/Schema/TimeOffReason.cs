/*
 * Declares the columns of the TimeOffReason table as static Field descriptors, each pairing a
 * column name with its SQL type and its CLR type. The optional flags and lengths are passed as
 * named or extra constructor arguments.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema {
	internal static class TimeOffReason {
		#region Database constants
		internal const string DatabaseTableName = "TimeOffReason";

		public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), IsNullable: false, IsForeignKey: false, IsIdentity: true);
		/// <summary>
		/// Code and Description are nullable NVarChar columns limited to 20 and 60 characters
		/// respectively.
		/// </summary>
		public static readonly Field Code = new Field(DatabaseTableName, "Code", SqlDbType.NVarChar, typeof(string), 20, IsNullable: true);
		public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, IsNullable: true);
		/// <summary>
		/// IsPaid and AllDayDuration pass no nullability, key or identity arguments, so they take
		/// the Field constructor's defaults for those.
		/// </summary>
		public static readonly Field IsPaid = new Field(DatabaseTableName, "IsPaid", SqlDbType.Bit, typeof(Boolean));
		public static readonly Field AllDayDuration = new Field(DatabaseTableName, "AllDayDuration", SqlDbType.Int, typeof(Int32));
		/// <summary>
		/// Foreground and background colors are stored as nullable Int32 values.
		/// </summary>
		public static readonly Field ForegroundColorValue = new Field(DatabaseTableName, "ForegroundColorValue", SqlDbType.Int, typeof(Int32), IsNullable: true);
		public static readonly Field BackgroundColorValue = new Field(DatabaseTableName, "BackgroundColorValue", SqlDbType.Int, typeof(Int32), IsNullable: true);
		public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), IsNullable: false, IsForeignKey: false, IsIdentity: false);
		public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), IsNullable: true, IsForeignKey: false, IsIdentity: false);
		#endregion
	}
}
