/*
 * Declares Field descriptors for the Shift table. It has code, description, notes and shortcut
 * strings, location and category references, and a start time with an int duration and unpaid
 * duration. It also holds a day mask, two colour values, a date offset, an active switch and a
 * custom info reference.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the Shift table
    /// </summary>
    internal static class Shift
    {
        internal const string DatabaseTableName = "Shift";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field Code = new Field(DatabaseTableName, "Code", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Description = new Field(DatabaseTableName, "Description", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// LocationID and ShiftCategory_DefID both set the first and middle flags.
        /// </summary>
        public static readonly Field LocationID = new Field(DatabaseTableName, "LocationID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field ShiftCategory_DefID = new Field(DatabaseTableName, "ShiftCategory_DefID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// StartTime pairs SqlDbType.DateTime with TimeSpan, so it needs a conversion, while
        /// Duration and UnpaidDuration are plain ints with no flags.
        /// </summary>
        public static readonly Field StartTime = new Field(DatabaseTableName, "StartTime", SqlDbType.DateTime, typeof(TimeSpan), true, false, false);
        public static readonly Field Duration = new Field(DatabaseTableName, "Duration", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// ApplicableDayMask is an int with every flag cleared, declared like
        /// BusinessInformation.VisibleDayMask.
        /// </summary>
        public static readonly Field ApplicableDayMask = new Field(DatabaseTableName, "ApplicableDayMask", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field UnpaidDuration = new Field(DatabaseTableName, "UnpaidDuration", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// ShortcutKey is limited to 10 characters, the shortest string length in this class.
        /// </summary>
        public static readonly Field ShortcutKey = new Field(DatabaseTableName, "ShortcutKey", SqlDbType.NVarChar, typeof(string), 10, true, false, false);
        /// <summary>
        /// The foreground and background colour values are ints with the first flag set.
        /// </summary>
        public static readonly Field ForegroundColorValue = new Field(DatabaseTableName, "ForegroundColorValue", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field BackgroundColorValue = new Field(DatabaseTableName, "BackgroundColorValue", SqlDbType.Int, typeof(int), true, false, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        /// <summary>
        /// AssociationDateOffset is an int with every flag cleared.
        /// </summary>
        public static readonly Field AssociationDateOffset = new Field(DatabaseTableName, "AssociationDateOffset", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// CustomInfoID sets the first and middle flags, matching Employee.CustomInfoID.
        /// </summary>
        public static readonly Field CustomInfoID = new Field(DatabaseTableName, "CustomInfoID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
