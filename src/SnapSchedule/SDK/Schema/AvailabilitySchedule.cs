/*
 * Maps the columns of the AvailabilitySchedule table to static Field objects. Its rows carry an
 * EmployeeID, an optional ExceptionDate, an int DayValue and a start and end time.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the AvailabilitySchedule table
    /// </summary>
    internal static class AvailabilitySchedule
    {
        internal const string DatabaseTableName = "AvailabilitySchedule";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), false, true, false);
        /// <summary>
        /// ExceptionDate sets the first flag while DayValue clears it, so the two columns are
        /// declared differently.
        /// </summary>
        public static readonly Field ExceptionDate = new Field(DatabaseTableName, "ExceptionDate", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DayValue = new Field(DatabaseTableName, "DayValue", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// StartTime and EndTime are declared as SqlDbType.DateTime on the database side but
        /// TimeSpan on the .NET side. Code that moves a value between the two has to convert
        /// between a date-time and a time span rather than assign it directly.
        /// </summary>
        public static readonly Field StartTime = new Field(DatabaseTableName, "StartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field EndTime = new Field(DatabaseTableName, "EndTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
