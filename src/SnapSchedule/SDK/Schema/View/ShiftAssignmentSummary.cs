/*
 * Column descriptors for the ShiftAssignmentSummary database view, built with the same Field
 * constructor as the table schemas but taking the view name in place of a table name.
 */
namespace TORSATRA.SnapSchedule.SDK.Schema.View
{
	using System;
	using TORSATRA.Framework.SDK;
	using TORSATRA.Framework.SDK.Schema;
	using TORSATRA.SqlDriver.SDK;
	using System.Data;

	internal static class ShiftAssignmentSummary
	{
		internal const string DatabaseViewName = "ShiftAssignmentSummary";

		/// <summary>
		/// Every column of this view has its second and third flags set to false.
		/// </summary>
		public static readonly Field Date = new Field(DatabaseViewName, "Date", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public static readonly Field ShiftID = new Field(DatabaseViewName, "ShiftID", SqlDbType.Int, typeof(int), false, false, false);
		public static readonly Field ID = new Field(DatabaseViewName, "ID", SqlDbType.Int, typeof(int), false, false, false);
		/// <summary>
		/// Definition_DefID, TotalCount and TotalDuration set the first flag, unlike Date, ShiftID
		/// and ID.
		/// </summary>
		public static readonly Field Definition_DefID = new Field(DatabaseViewName, "Definition_DefID", SqlDbType.Int, typeof(int), true, false, false);
		public static readonly Field TotalCount = new Field(DatabaseViewName, "TotalCount", SqlDbType.Int, typeof(int), true, false, false);
		public static readonly Field TotalDuration = new Field(DatabaseViewName, "TotalDuration", SqlDbType.Int, typeof(int), true, false, false);
	}
}
