/*
 * Declares the columns of the PortalInformation database table as static Field objects. Each Field
 * gives the table name, column name, SqlDbType, .NET type, a maximum length for text columns, and
 * three boolean flags. Besides ID and the two timestamps, the table holds three 60-character text
 * columns, six Bit switches read as bool, and seven Int settings.
 */
#region Using statements

using System;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using System.Data;

#endregion

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    internal static class PortalInformation
    {
        #region Constants

        /// <summary>
        /// Passed as the table name to every Field below, so changing it here changes it for all
        /// columns.
        /// </summary>
        internal const string DatabaseTableName = "PortalInformation";

        #endregion

        #region Fields

        /// <summary>
        /// Only ID sets the last flag, and no column in this table sets the middle one.
        /// </summary>
        public static readonly Field ID = new Field( DatabaseTableName, "ID", SqlDbType.Int, typeof ( int ), false, false, true );
        /// <summary>
        /// The three Company text columns are NVarChar capped at 60 characters, and each sets the
        /// first flag.
        /// </summary>
        public static readonly Field CompanyCode = new Field( DatabaseTableName, "CompanyCode", SqlDbType.NVarChar, typeof ( string ), 60, true, false, false );
        public static readonly Field CompanyResource = new Field( DatabaseTableName, "CompanyResource", SqlDbType.NVarChar, typeof ( string ), 60, true, false, false );
        public static readonly Field CompanyPassword = new Field( DatabaseTableName, "CompanyPassword", SqlDbType.NVarChar, typeof ( string ), 60, true, false, false );
        /// <summary>
        /// The six Allow columns are Bit columns read as bool, and none of them sets the first
        /// flag.
        /// </summary>
        public static readonly Field AllowScheduleView = new Field( DatabaseTableName, "AllowScheduleView", SqlDbType.Bit, typeof ( bool ), false, false, false );
        public static readonly Field AllowEmployeeDirectoryView = new Field( DatabaseTableName, "AllowEmployeeDirectoryView", SqlDbType.Bit, typeof ( bool ), false, false, false );
        public static readonly Field AllowOpenShiftRequest = new Field( DatabaseTableName, "AllowOpenShiftRequest", SqlDbType.Bit, typeof ( bool ), false, false, false );
        public static readonly Field AllowTimeOffRequest = new Field( DatabaseTableName, "AllowTimeOffRequest", SqlDbType.Bit, typeof ( bool ), false, false, false );
        public static readonly Field AllowPunchRequest = new Field( DatabaseTableName, "AllowPunchRequest", SqlDbType.Bit, typeof ( bool ), false, false, false );
        public static readonly Field AllowUpdateEmployee = new Field( DatabaseTableName, "AllowUpdateEmployee", SqlDbType.Bit, typeof ( bool ), false, false, false );
        /// <summary>
        /// The three LookAhead settings and the four Max…Duration settings are Int columns, and
        /// like the Allow columns they leave the first flag false.
        /// </summary>
        public static readonly Field ScheduleViewPeriodLookAhead = new Field( DatabaseTableName, "ScheduleViewPeriodLookAhead", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field OpenShiftRequestPeriodLookAhead = new Field( DatabaseTableName, "OpenShiftRequestPeriodLookAhead", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field TimeOffRequestPeriodLookAhead = new Field( DatabaseTableName, "TimeOffRequestPeriodLookAhead", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field MaxEarlyPunchInDuration = new Field( DatabaseTableName, "MaxEarlyPunchInDuration", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field MaxLatePunchInDuration = new Field( DatabaseTableName, "MaxLatePunchInDuration", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field MaxEarlyPunchOutDuration = new Field( DatabaseTableName, "MaxEarlyPunchOutDuration", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field MaxLatePunchOutDuration = new Field( DatabaseTableName, "MaxLatePunchOutDuration", SqlDbType.Int, typeof ( int ), false, false, false );
        /// <summary>
        /// DateCreated leaves the first flag false while LastUpdated sets it, the same pairing as
        /// in the AppUserRole and OpenShiftAssignment tables.
        /// </summary>
        public static readonly Field DateCreated = new Field( DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof ( DateTime ), false, false, false );
        public static readonly Field LastUpdated = new Field( DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof ( DateTime ), true, false, false );

        #endregion
    }
}
