/*
 * Describes the columns of the CustomInfo table as static Field objects. Each Field is built from
 * the table name constant, a column name, a SqlDbType and the matching .NET type, plus three
 * boolean flags. Being static readonly, each descriptor is created once per application domain and
 * cannot be reassigned afterwards.
 */
using System;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.Schema
{
    internal static class CustomInfo
    {
		/// <summary>
		/// Every Field below takes this constant, so renaming the table means changing only this
		/// value.
		/// </summary>
		internal const string DatabaseTableName = "CustomInfo";

        /// <summary>
        /// ID is the only field here whose third flag is true. Its first two flags are false, and
        /// it takes no extra argument after the .NET type.
        /// </summary>
        public static readonly Field ID = new Field( DatabaseTableName, "ID", SqlDbType.Int, typeof( int ), false, false, true );
        /// <summary>
        /// Text fields use the overload with an extra 256 argument right after the .NET type, which
        /// the other fields omit. All ten text fields pass the same value and the same flags (true,
        /// false, false), so a change to one usually means changing all ten alike.
        /// </summary>
        public static readonly Field CustomText1 = new Field( DatabaseTableName, "CustomText1", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        public static readonly Field CustomText2 = new Field( DatabaseTableName, "CustomText2", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        public static readonly Field CustomText3 = new Field( DatabaseTableName, "CustomText3", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        public static readonly Field CustomText4 = new Field( DatabaseTableName, "CustomText4", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        public static readonly Field CustomText5 = new Field( DatabaseTableName, "CustomText5", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        public static readonly Field CustomText6 = new Field( DatabaseTableName, "CustomText6", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        public static readonly Field CustomText7 = new Field( DatabaseTableName, "CustomText7", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        public static readonly Field CustomText8 = new Field( DatabaseTableName, "CustomText8", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        public static readonly Field CustomText9 = new Field( DatabaseTableName, "CustomText9", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        public static readonly Field CustomText10 = new Field( DatabaseTableName, "CustomText10", SqlDbType.NVarChar, typeof( String ), 256, true, false, false );
        /// <summary>
        /// The five date fields pair SqlDbType.DateTime with System.DateTime and, like the text
        /// fields, pass true, false, false.
        /// </summary>
        public static readonly Field CustomDate1 = new Field( DatabaseTableName, "CustomDate1", SqlDbType.DateTime, typeof( DateTime ), true, false, false );
        public static readonly Field CustomDate2 = new Field( DatabaseTableName, "CustomDate2", SqlDbType.DateTime, typeof( DateTime ), true, false, false );
        public static readonly Field CustomDate3 = new Field( DatabaseTableName, "CustomDate3", SqlDbType.DateTime, typeof( DateTime ), true, false, false );
        public static readonly Field CustomDate4 = new Field( DatabaseTableName, "CustomDate4", SqlDbType.DateTime, typeof( DateTime ), true, false, false );
        public static readonly Field CustomDate5 = new Field( DatabaseTableName, "CustomDate5", SqlDbType.DateTime, typeof( DateTime ), true, false, false );
        /// <summary>
        /// SqlDbType.Float is an 8-byte SQL float, so it maps to double in .NET rather than float;
        /// the five number fields share the flags of the date fields.
        /// </summary>
        public static readonly Field CustomNumber1 = new Field( DatabaseTableName, "CustomNumber1", SqlDbType.Float, typeof( double ), true, false, false );
        public static readonly Field CustomNumber2 = new Field( DatabaseTableName, "CustomNumber2", SqlDbType.Float, typeof( double ), true, false, false );
        public static readonly Field CustomNumber3 = new Field( DatabaseTableName, "CustomNumber3", SqlDbType.Float, typeof( double ), true, false, false );
        public static readonly Field CustomNumber4 = new Field( DatabaseTableName, "CustomNumber4", SqlDbType.Float, typeof( double ), true, false, false );
        public static readonly Field CustomNumber5 = new Field( DatabaseTableName, "CustomNumber5", SqlDbType.Float, typeof( double ), true, false, false );
        /// <summary>
        /// The checkbox fields map Bit to bool and are the only custom fields whose first flag is
        /// false.
        /// </summary>
        public static readonly Field CustomCheckBox1 = new Field( DatabaseTableName, "CustomCheckBox1", SqlDbType.Bit, typeof( bool ), false, false, false );
        public static readonly Field CustomCheckBox2 = new Field( DatabaseTableName, "CustomCheckBox2", SqlDbType.Bit, typeof( bool ), false, false, false );
        public static readonly Field CustomCheckBox3 = new Field( DatabaseTableName, "CustomCheckBox3", SqlDbType.Bit, typeof( bool ), false, false, false );
        public static readonly Field CustomCheckBox4 = new Field( DatabaseTableName, "CustomCheckBox4", SqlDbType.Bit, typeof( bool ), false, false, false );
        public static readonly Field CustomCheckBox5 = new Field( DatabaseTableName, "CustomCheckBox5", SqlDbType.Bit, typeof( bool ), false, false, false );
        /// <summary>
        /// DateCreated passes false as its first flag while LastUpdated passes true, so these two
        /// columns are not described alike.
        /// </summary>
        public static readonly Field DateCreated = new Field( DatabaseTableName, "DateCreated", SqlDbType.DateTime, typeof( DateTime ), false, false, false );
        public static readonly Field LastUpdated = new Field( DatabaseTableName, "LastUpdated", SqlDbType.DateTime, typeof( DateTime ), true, false, false );
    }
}
