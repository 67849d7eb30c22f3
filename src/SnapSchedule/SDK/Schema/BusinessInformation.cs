/*
 * Declares Field descriptors for the BusinessInformation table. Besides the name and tax number
 * strings, it lists integer settings for week start days, a day mask, a rest duration and a notes
 * colour. It also holds an XML options column typed as ntext, and two columns with the middle flag
 * set that name the ContactInfo and OvertimePayPolicy IDs.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the BusinessInformation table
    /// </summary>
    internal static class BusinessInformation
    {
        internal const string DatabaseTableName = "BusinessInformation";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field Name = new Field(DatabaseTableName, "Name", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// ContactInfoID and OvertimePayPolicyID set only the middle flag; their first flag is
        /// false.
        /// </summary>
        public static readonly Field ContactInfoID = new Field(DatabaseTableName, "ContactInfoID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field OvertimePayPolicyID = new Field(DatabaseTableName, "OvertimePayPolicyID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field FederalTaxIDNumber = new Field(DatabaseTableName, "FederalTaxIDNumber", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field WorkWeekStartDay = new Field(DatabaseTableName, "WorkWeekStartDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field CalendarWeekStartDay = new Field(DatabaseTableName, "CalendarWeekStartDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field VisibleDayMask = new Field(DatabaseTableName, "VisibleDayMask", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MinimumRestDuration = new Field(DatabaseTableName, "MinimumRestDuration", SqlDbType.Int, typeof(int), false, false, false);
        /// <summary>
        /// NotesColorValue is the only int column in this class with the first flag set.
        /// </summary>
        public static readonly Field NotesColorValue = new Field(DatabaseTableName, "NotesColorValue", SqlDbType.Int, typeof(int), true, false, false);
        /// <summary>
        /// 1073741823 is 2^30 − 1, the largest character count SQL Server allows for an ntext
        /// column. The length given here therefore matches the type's own ceiling.
        /// </summary>
        public static readonly Field ScheduleValidationOptionsXML = new Field(DatabaseTableName, "ScheduleValidationOptionsXML", SqlDbType.NText, typeof(string), 1073741823, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
