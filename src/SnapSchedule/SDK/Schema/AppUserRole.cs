/*
 * Declares the columns of the AppUserRole database table as static Field objects. Each Field gives
 * the table name, column name, SqlDbType, .NET type, a maximum length for text columns, and three
 * boolean flags.
 */
#region Using statements

using System;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using System.Data;

#endregion

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    internal static class AppUserRole
    {
        #region Constants

        /// <summary>
        /// Every Field below passes this as its table name, so changing it here changes the table
        /// for all columns.
        /// </summary>
        internal const string DatabaseTableName = "AppUserRole";

        #endregion

        #region Fields

        /// <summary>
        /// Of the three trailing flags, only ID sets the last one. Description, Notes and
        /// LastUpdated set the first.
        /// </summary>
        public static readonly Field ID = new Field( DatabaseTableName, "ID", SqlDbType.Int, typeof ( int ), false, false, true );
        public static readonly Field Description = new Field( DatabaseTableName, "Description", SqlDbType.NVarChar, typeof ( string ), 50, true, false, false );
        /// <summary>
        /// The role's privileges are spread over five separate Int columns, Privileges1 to
        /// Privileges5.
        /// </summary>
        public static readonly Field Privileges1 = new Field( DatabaseTableName, "Privileges1", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field Privileges2 = new Field( DatabaseTableName, "Privileges2", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field Privileges3 = new Field( DatabaseTableName, "Privileges3", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field Privileges4 = new Field( DatabaseTableName, "Privileges4", SqlDbType.Int, typeof ( int ), false, false, false );
        public static readonly Field Privileges5 = new Field( DatabaseTableName, "Privileges5", SqlDbType.Int, typeof ( int ), false, false, false );
        /// <summary>
        /// 1073741823 is 2^30 − 1, the largest character count of an ntext column in SQL Server.
        /// </summary>
        public static readonly Field Notes = new Field( DatabaseTableName, "Notes", SqlDbType.NText, typeof ( string ), 1073741823, true, false, false );
        public static readonly Field DateCreated = new Field( DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof ( DateTime ), false, false, false );
        public static readonly Field LastUpdated = new Field( DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof ( DateTime ), true, false, false );

        #endregion
    }
}
