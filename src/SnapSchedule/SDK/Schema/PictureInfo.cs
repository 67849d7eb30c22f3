/*
 * Declares the four columns of the PictureInfo table as Field objects, one of which holds the
 * picture itself.
 */
using System;
using System.Data;

using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    /// <summary>
    /// Represents the Database Schema for the PictureInfo table
    /// </summary>
    internal static class PictureInfo
    {
        internal const string DatabaseTableName = "PictureInfo";
        public static readonly Field ID = new Field(DatabaseTableName, "ID", SqlDbType.Int, typeof(int), false, false, true);
        /// <summary>
        /// The SQL image type stores raw bytes while the .NET type is System.Drawing.Image. A value
        /// must be converted between bytes and an image object when it crosses over, and the type
        /// is fully qualified because the file has no using for System.Drawing.
        /// </summary>
        public static readonly Field Picture = new Field(DatabaseTableName, "Picture", SqlDbType.Image, typeof(System.Drawing.Image), true, false, false);
        public static readonly Field DateCreated = new Field(DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
        public static readonly Field LastUpdated = new Field(DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
    }
}
