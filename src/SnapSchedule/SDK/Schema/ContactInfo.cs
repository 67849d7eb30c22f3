/*
 * Describes the columns of the ContactInfo table as static Field descriptors. Each is built from
 * the table name, the column name, its SQL Server type, the matching .NET type, a length for
 * NVarChar columns, and three flags. The descriptors are created once, in declaration order, when
 * the class is first used, and every caller shares the same instances. Table and column names are
 * plain strings, so a renamed database column must be changed here by hand.
 */
using System;

namespace TORSATRA.SnapSchedule.SDK.Schema
    {
    static class ContactInfo
        {
        #region constants
        /// <summary>
        /// This is passed as the first argument to every field below, so changing it retargets all
        /// of them at once.
        /// </summary>
        internal const string DatabaseTableName = "ContactInfo";
        #endregion
        #region fields
        /// <summary>
        /// ID is the only field in this table whose third flag is true; its first two flags are
        /// false.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field ID = new Framework.SDK.Schema.Field(DatabaseTableName, "ID", System.Data.SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// The integer after typeof(string) is the length, 35 here. The NVarChar fields pass such a
        /// length, while the Int, Bit and DateTime fields do not, so two constructor overloads are
        /// in use. LastName and FirstName are the only text fields with false as the first flag.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field LastName = new Framework.SDK.Schema.Field(DatabaseTableName, "LastName", System.Data.SqlDbType.NVarChar, typeof(string), 35, false, false, false);
        public static readonly Framework.SDK.Schema.Field FirstName = new Framework.SDK.Schema.Field(DatabaseTableName, "FirstName", System.Data.SqlDbType.NVarChar, typeof(string), 25, false, false, false);
        /// <summary>
        /// Each text field from MiddleName through EmailAddress takes the flags true, false, false,
        /// and they differ only in column name and length.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field MiddleName = new Framework.SDK.Schema.Field(DatabaseTableName, "MiddleName", System.Data.SqlDbType.NVarChar, typeof(string), 25, true, false, false);
        public static readonly Framework.SDK.Schema.Field Salutation = new Framework.SDK.Schema.Field(DatabaseTableName, "Salutation", System.Data.SqlDbType.NVarChar, typeof(string), 10, true, false, false);
        public static readonly Framework.SDK.Schema.Field NameSuffix = new Framework.SDK.Schema.Field(DatabaseTableName, "NameSuffix", System.Data.SqlDbType.NVarChar, typeof(string), 10, true, false, false);
        public static readonly Framework.SDK.Schema.Field BusinessName = new Framework.SDK.Schema.Field(DatabaseTableName, "BusinessName", System.Data.SqlDbType.NVarChar, typeof(string), 60, true, false, false);
        public static readonly Framework.SDK.Schema.Field Address = new Framework.SDK.Schema.Field(DatabaseTableName, "Address", System.Data.SqlDbType.NVarChar, typeof(string), 128, true, false, false);
        public static readonly Framework.SDK.Schema.Field City = new Framework.SDK.Schema.Field(DatabaseTableName, "City", System.Data.SqlDbType.NVarChar, typeof(string), 30, true, false, false);
        public static readonly Framework.SDK.Schema.Field State = new Framework.SDK.Schema.Field(DatabaseTableName, "State", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Framework.SDK.Schema.Field PostalCode = new Framework.SDK.Schema.Field(DatabaseTableName, "PostalCode", System.Data.SqlDbType.NVarChar, typeof(string), 15, true, false, false);
        public static readonly Framework.SDK.Schema.Field CountryCode = new Framework.SDK.Schema.Field(DatabaseTableName, "CountryCode", System.Data.SqlDbType.NVarChar, typeof(string), 3, true, false, false);
        /// <summary>
        /// MailingAddress has the largest length in this table, 256, which is twice that of
        /// Address.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field MailingAddress = new Framework.SDK.Schema.Field(DatabaseTableName, "MailingAddress", System.Data.SqlDbType.NVarChar, typeof(string), 256, true, false, false);
        public static readonly Framework.SDK.Schema.Field HomePhone = new Framework.SDK.Schema.Field(DatabaseTableName, "HomePhone", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Framework.SDK.Schema.Field WorkPhone = new Framework.SDK.Schema.Field(DatabaseTableName, "WorkPhone", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Framework.SDK.Schema.Field MobilePhone = new Framework.SDK.Schema.Field(DatabaseTableName, "MobilePhone", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Framework.SDK.Schema.Field OtherPhone = new Framework.SDK.Schema.Field(DatabaseTableName, "OtherPhone", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Framework.SDK.Schema.Field Fax = new Framework.SDK.Schema.Field(DatabaseTableName, "Fax", System.Data.SqlDbType.NVarChar, typeof(string), 20, true, false, false);
        public static readonly Framework.SDK.Schema.Field EmailAddress = new Framework.SDK.Schema.Field(DatabaseTableName, "EmailAddress", System.Data.SqlDbType.NVarChar, typeof(string), 80, true, false, false);
        /// <summary>
        /// The six Do-not columns are all Bit columns mapped to bool, and all take the flags false,
        /// false, false.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field DoNotFax = new Framework.SDK.Schema.Field(DatabaseTableName, "DoNotFax", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Framework.SDK.Schema.Field DoNotPhone = new Framework.SDK.Schema.Field(DatabaseTableName, "DoNotPhone", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Framework.SDK.Schema.Field DoNotEmail = new Framework.SDK.Schema.Field(DatabaseTableName, "DoNotEmail", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Framework.SDK.Schema.Field DoNotBulkEmail = new Framework.SDK.Schema.Field(DatabaseTableName, "DoNotBulkEmail", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Framework.SDK.Schema.Field DoNotPostalMail = new Framework.SDK.Schema.Field(DatabaseTableName, "DoNotPostalMail", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        public static readonly Framework.SDK.Schema.Field DoNotBulkPostalMail = new Framework.SDK.Schema.Field(DatabaseTableName, "DoNotBulkPostalMail", System.Data.SqlDbType.Bit, typeof(bool), false, false, false);
        /// <summary>
        /// CommunicationType_DefID is the only field in this table with true as its second flag.
        /// </summary>
        public static readonly Framework.SDK.Schema.Field CommunicationType_DefID = new Framework.SDK.Schema.Field(DatabaseTableName, "CommunicationType_DefID", System.Data.SqlDbType.Int, typeof(int), true, true, false);
        public static readonly Framework.SDK.Schema.Field DateCreated = new Framework.SDK.Schema.Field(DatabaseTableName, "DateCreated", System.Data.SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Framework.SDK.Schema.Field LastUpdated = new Framework.SDK.Schema.Field(DatabaseTableName, "LastUpdated", System.Data.SqlDbType.DateTime, typeof(DateTime), true, false, false);
        #endregion
        }
    }
