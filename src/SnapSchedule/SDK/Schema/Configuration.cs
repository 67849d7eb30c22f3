/*
 * Lists the columns of the Configuration table as Field objects. These cover the last employee
 * code, the sender name and address, SMTP host, port, credential and SSL settings, and a reference
 * to a template definition. Strings get explicit lengths between 20 and 80, and all the bools and
 * the port are declared with every flag false.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the Configuration table
    /// </summary>
    internal static class Configuration
    {
        internal const string DatabaseTableName = "Configuration";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// LastEmployeeCode has length 20, the same as Employee.Code, so a value taken from one
        /// column fits the other.
        /// </summary>
        public static readonly Field LastEmployeeCode = new Field(DatabaseTableName, "LastEmployeeCode", SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Field FromName = new Field(DatabaseTableName, "FromName", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Field FromEmailAddress = new Field(DatabaseTableName, "FromEmailAddress", SqlDbType.NVarChar, typeof(string), 80, true, false, false);
        public static readonly Field SmtpHost = new Field(DatabaseTableName, "SmtpHost", SqlDbType.NVarChar, typeof(string), 80, true, false, false);
        public static readonly Field SmtpPort = new Field(DatabaseTableName, "SmtpPort", SqlDbType.Int, typeof(int), false, false, false);
        public static readonly Field SmtpUseCredentials = new Field(DatabaseTableName, "SmtpUseCredentials", SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Field SmtpUseSsl = new Field(DatabaseTableName, "SmtpUseSsl", SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// SmtpUserName allows 80 characters, but SmtpPassword, declared next, allows only 60.
        /// </summary>
        public static readonly Field SmtpUserName = new Field(DatabaseTableName, "SmtpUserName", SqlDbType.NVarChar, typeof(string), 80, true, false, false);
        public static readonly Field SmtpPassword = new Field(DatabaseTableName, "SmtpPassword", SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        /// <summary>
        /// EmailScheduleTemplate_DefID is the only column here with the middle flag set. Like every
        /// _DefID column in this document, it also sets the first flag.
        /// </summary>
        public static readonly Field EmailScheduleTemplate_DefID = new Field(DatabaseTableName, "EmailScheduleTemplate_DefID", SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
