/*
 * Describes the columns of the OpenShiftAssignmentBid table as static Field objects, each pairing
 * a column name with its SQL Server type and CLR type; Notes also carries a length of 256.
 */
using System;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema {
    internal static class OpenShiftAssignmentBid {
        /// <summary>
        /// Passed to every Field below, so all of them refer to this one table.
        /// </summary>
        internal const string DatabaseTableName = "OpenShiftAssignmentBid";

        /// <summary>
        /// Only ID sets the last flag; OpenShiftAssignmentID and EmployeeID set the middle one, and
        /// DateOffset, Notes and LastUpdated set the first.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, true);
        public static readonly Field OpenShiftAssignmentID = new Field(DatabaseTableName, "OpenShiftAssignmentID", System.Data.SqlDbType.Int, typeof(System.Int32), false, true, false);
        public static readonly Field StatusValue = new Field(DatabaseTableName, "StatusValue", System.Data.SqlDbType.Int, typeof(System.Int32), false, false, false);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", System.Data.SqlDbType.Int, typeof(System.Int32), false, true, false);
        public static readonly Field DateOffset = new Field(DatabaseTableName, "DateOffset", System.Data.SqlDbType.Int, typeof(System.Int32), true, false, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", System.Data.SqlDbType.NVarChar, typeof(System.String), 256, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(System.DateTime), true, false, false);
    }
}
