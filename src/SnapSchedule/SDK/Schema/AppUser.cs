/*
 * Declares the AppUser table's columns as shared static Field objects. Each Field is built from
 * the DatabaseTableName constant, a column name, a SqlDbType, the matching .NET type, a length for
 * string columns and three boolean flags. The class is internal, so these public fields can only
 * be reached from inside this assembly.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the AppUser table
    /// </summary>
    internal static class AppUser
    {
        internal const string DatabaseTableName = "AppUser";
        /// <summary>
        /// ID is the only field here whose last flag is true; the other ten fields pass false in
        /// that position.
        /// </summary>
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        public static readonly Field IsActive = new Field(DatabaseTableName, "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field UseWindowsAuthentication = new Field(DatabaseTableName, "UseWindowsAuthentication", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// Three columns here name another table's ID, and all three set the middle flag:
        /// AppUserRoleID, EmployeeID and ContactInfoID. The first flag is true for AppUserRoleID
        /// and EmployeeID but false for ContactInfoID.
        /// </summary>
        public static readonly Field AppUserRoleID = new Field(DatabaseTableName, "AppUserRoleID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field EmployeeID = new Field(DatabaseTableName, "EmployeeID", SqlDbType.Int, typeof(int), true, true, false);
        /// <summary>
        /// String columns use the constructor form that takes a length before the flags: 60 here
        /// and for Password, 1024 for Notes.
        /// </summary>
        public static readonly Field Name = new Field(DatabaseTableName, "Name", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field Password = new Field(DatabaseTableName, "Password", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field ContactInfoID = new Field(DatabaseTableName, "ContactInfoID", SqlDbType.Int, typeof(int), false, true, false);
        public static readonly Field Notes = new Field(DatabaseTableName, "Notes", SqlDbType.NVarChar, typeof(string), 1024, true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
