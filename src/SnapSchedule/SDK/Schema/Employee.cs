/*
 * Declares Field descriptors for the Employee table, the widest class in this document. Its string
 * columns are the code, name, portal password and notes. Its bools are the active, portal and
 * overtime-exempt switches. The rest are a money cost, eight integer duration and limit columns,
 * two optional dates, and several columns that name another table's ID. Every column whose name
 * ends in ID, apart from ID itself, sets the middle flag. All but ContactInfoID also set the
 * first.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the Employee table
    /// </summary>
    internal static class Employee
    {
        internal const string DatabaseTableName = "Employee";
        /// <summary>
        /// ID is the only field in this class whose last flag is true.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// Code is 20 characters, matching Configuration.LastEmployeeCode.
        /// </summary>
        public static readonly Field Code = new Field(DatabaseTableName, "Code", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field Name = new Field(DatabaseTableName, "Name", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field IsPortalAllowed = new Field(DatabaseTableName, "IsPortalAllowed", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field IsInPortalDirectory = new Field(DatabaseTableName, "IsInPortalDirectory", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// PortalPassword allows 60 characters, the same as AppUser.Password.
        /// </summary>
        public static readonly Field PortalPassword = new Field(DatabaseTableName, "PortalPassword", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field Position_DefID = new Field(DatabaseTableName, "Position_DefID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// SqlDbType.Money maps to decimal, and SQL Server money stores a fixed four decimal
        /// places, so extra decimal places in a value are not kept.
        /// </summary>
        public static readonly Field HourlyCost = new Field(DatabaseTableName, "HourlyCost", SqlDbType.Money, typeof(decimal), false, false, false);
        /// <summary>
        /// ContactInfoID sets only the middle flag; CustomInfoID on the next line sets both the
        /// first and the middle flag.
        /// </summary>
        public static readonly Field ContactInfoID = new Field(DatabaseTableName, "ContactInfoID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field CustomInfoID = new Field(DatabaseTableName, "CustomInfoID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// The eight int columns from DesiredWorkWeekDuration to MaxConsecutiveWorkDays all clear
        /// every flag.
        /// </summary>
        public static readonly Field DesiredWorkWeekDuration = new Field(DatabaseTableName, "DesiredWorkWeekDuration", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MaxWorkDurationPerDay = new Field(DatabaseTableName, "MaxWorkDurationPerDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MinWorkDurationPerDay = new Field(DatabaseTableName, "MinWorkDurationPerDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MaxWorkDurationPerWeek = new Field(DatabaseTableName, "MaxWorkDurationPerWeek", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MinWorkDurationPerWeek = new Field(DatabaseTableName, "MinWorkDurationPerWeek", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MaxOvertimeDurationPerDay = new Field(DatabaseTableName, "MaxOvertimeDurationPerDay", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MaxOvertimeDurationPerWeek = new Field(DatabaseTableName, "MaxOvertimeDurationPerWeek", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field MaxConsecutiveWorkDays = new Field(DatabaseTableName, "MaxConsecutiveWorkDays", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field IsOvertimeExempt = new Field(DatabaseTableName, "IsOvertimeExempt", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// DateStarted and DateTerminated set the first flag, unlike DateCreated further down.
        /// </summary>
        public static readonly Field DateStarted = new Field(DatabaseTableName, "DateStarted", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        public static readonly Field DateTerminated = new Field(DatabaseTableName, "DateTerminated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
        /// <summary>
        /// Gender_DefID and Team_DefID follow the same pattern as Position_DefID, with the first
        /// and middle flags both true.
        /// </summary>
        public static readonly Field Gender_DefID = new Field(DatabaseTableName, "Gender_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field Team_DefID = new Field(DatabaseTableName, "Team_DefID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// PictureInfoID carries the name of the PictureInfo table described in its own schema
        /// class, and sets both the first and the middle flag.
        /// </summary>
        public static readonly Field PictureInfoID = new Field(DatabaseTableName, "PictureInfoID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// Notes allows 1024 characters, the same as AppUser.Notes and Shift.Notes.
        /// </summary>
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
