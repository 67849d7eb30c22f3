/*
 * Declares the columns of the TimeOffSchedule table as static Field descriptors, giving each
 * column its SQL type, CLR type and flags. A row ties one employee to one time-off reason on a
 * date, with an optional start time, a duration and optional notes.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema {
	internal static class TimeOffSchedule {
		#region Database constants
		internal const string DatabaseTableName = "TimeOffSchedule";
		
		public static readonly Field ID =  new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(Int32), IsNullable: false, IsForeignKey: false, IsIdentity: true);
		public static readonly Field EmployeeID =  new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(Int32), IsNullable: false, IsForeignKey: true, IsIdentity: false);
		public static readonly Field Date =  new Field(DatabaseTableName, "Date", SqlDbType.DateTime, typeof(DateTime), IsNullable: false, IsForeignKey: false, IsIdentity: false);
		/// <summary>
		/// StartTime has SQL type DateTime but CLR type TimeSpan. It is nullable, so a row may have
		/// no start time.
		/// </summary>
		public static readonly Field StartTime =  new Field(DatabaseTableName, "StartTime", SqlDbType.DateTime, typeof(TimeSpan), IsNullable: true, IsForeignKey: false, IsIdentity: false);
		/// <summary>
		/// EmployeeID and TimeOffReasonID are both non-null foreign keys.
		/// </summary>
		public static readonly Field TimeOffReasonID =  new Field(DatabaseTableName, "TimeOffReasonID", SqlDbType.Int, typeof(Int32), IsNullable: false, IsForeignKey: true, IsIdentity: false);
		public static readonly Field Duration =  new Field(DatabaseTableName, "Duration", SqlDbType.Int, typeof(Int32), IsNullable: false, IsForeignKey: false, IsIdentity: false);
		/// <summary>
		/// Notes is a nullable NVarChar column limited to 256 characters.
		/// </summary>
		public static readonly Field Notes =  new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 256, IsNullable: true, IsForeignKey: false, IsIdentity: false);
		public static readonly Field DateCreated =  new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), IsNullable: false, IsForeignKey: false, IsIdentity: false);
		public static readonly Field LastUpdated =  new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), IsNullable: true, IsForeignKey: false, IsIdentity: false);
		#endregion
	}
}
