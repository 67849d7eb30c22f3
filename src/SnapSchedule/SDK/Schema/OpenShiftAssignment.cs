/*
 * Declares the columns of the OpenShiftAssignment database table as static Field objects. Each
 * Field pairs a column name with its SqlDbType and .NET type, adds a maximum length for text, and
 * ends with three boolean flags. Every column takes its table name from DatabaseTableName.
 */
#region Using statements

using System;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using System.Data;

#endregion

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    internal static class OpenShiftAssignment
    {
        #region Constants

        /// <summary>
        /// Passed as the table name to every Field below, so changing it here changes it for all
        /// columns.
        /// </summary>
        internal const string DatabaseTableName = "OpenShiftAssignment";

        #endregion

        #region Fields

        /// <summary>
        /// ID alone sets the last flag. ShiftID and the three _DefID columns set the middle one.
        /// </summary>
        public static readonly Field ID = new Field( DatabaseTableName, "ID", SqlDbType.Int, typeof ( int ), false, false, true );
        public static readonly Field IsActive = new Field( DatabaseTableName, "IsActive", SqlDbType.Bit, typeof ( bool ), false, false, false );
        public static readonly Field ShiftID = new Field( DatabaseTableName, "ShiftID", SqlDbType.Int, typeof ( int ), false, true, false );
        public static readonly Field Position_DefID = new Field( DatabaseTableName, "Position_DefID", SqlDbType.Int, typeof ( int ), false, true, false );
        /// <summary>
        /// Skill_DefID and AssignmentReason_DefID also set the first flag, unlike ShiftID and
        /// Position_DefID. The Adjusted columns, Notes and LastUpdated set it as well.
        /// </summary>
        public static readonly Field Skill_DefID = new Field( DatabaseTableName, "Skill_DefID", SqlDbType.Int, typeof ( int ), true, true, false );
        public static readonly Field AssignmentReason_DefID = new Field( DatabaseTableName, "AssignmentReason_DefID", SqlDbType.Int, typeof ( int ), true, true, false );
        /// <summary>
        /// SQL float is an 8-byte floating-point type, which matches double, so RequiredCount can
        /// hold fractional values.
        /// </summary>
        public static readonly Field RequiredCount = new Field( DatabaseTableName, "RequiredCount", SqlDbType.Float, typeof ( double ), false, false, false );
        public static readonly Field Date = new Field( DatabaseTableName, "Date", SqlDbType.DateTime, typeof ( DateTime ), false, false, false );
        public static readonly Field IsOnCall = new Field( DatabaseTableName, "IsOnCall", SqlDbType.Bit, typeof ( bool ), false, false, false );
        public static readonly Field IsShiftAdjusted = new Field( DatabaseTableName, "IsShiftAdjusted", SqlDbType.Bit, typeof ( bool ), false, false, false );
        /// <summary>
        /// This column pairs SqlDbType.DateTime with the .NET type TimeSpan, while Date,
        /// DateCreated and LastUpdated pair DateTime with DateTime.
        /// </summary>
        public static readonly Field AdjustedStartTime = new Field( DatabaseTableName, "AdjustedStartTime", SqlDbType.DateTime, typeof ( System.TimeSpan ), true, false, false );
        public static readonly Field AdjustedDuration = new Field( DatabaseTableName, "AdjustedDuration", SqlDbType.Int, typeof ( int ), true, false, false );
        public static readonly Field AdjustedUnpaidDuration = new Field( DatabaseTableName, "AdjustedUnpaidDuration", SqlDbType.Int, typeof ( int ), true, false, false );
        /// <summary>
        /// Notes is an NVarChar column capped at 256 characters.
        /// </summary>
        public static readonly Field Notes = new Field( DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof ( string ), 256, true, false, false );
        public static readonly Field DateCreated = new Field( DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof ( DateTime ), false, false, false );
        public static readonly Field LastUpdated = new Field( DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof ( DateTime ), true, false, false );

        #endregion
    }
}
