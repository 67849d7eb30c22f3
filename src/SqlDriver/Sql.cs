/*
 * Static helpers that sit between the application's Field schema objects and SQL Server Compact.
 * They hand out connections, commands and transactions through one lazily created
 * ConnectionManager, bind typed values to SqlCe command parameters, and convert values read from
 * or written to DataRows and ResultsetWrappers. Binding, writing and reading share one set of
 * storage rules so values round-trip: dates at or before NullDate mean null, TimeSpans are stored
 * as BaseDate plus the span, Colors as ARGB ints, Images as JPEG bytes, and a zero int in a
 * nullable foreign-key field as DBNull. The execute paths and the resultset writers set a shared
 * dirty flag, and failures from the manager and from updatable resultsets are re-raised through
 * this class's static events. The last regions work on in-memory DataSets: picking a table or row,
 * adding typed columns, summing groups, relating tables and joining them.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Data.SqlServerCe;
using System.IO;
using System.Drawing;
using System.Data.SqlTypes;
using System.Drawing.Imaging;

using TORSATRA.Framework;
using TORSATRA.Framework.Logging;
using TORSATRA.Framework.Schema;
using TORSATRA.Framework.Java;

namespace TORSATRA.SqlDriver
{
	internal static class Sql
	{
        /// <summary>
        /// Dates at or before this value stand for null: the setters and writers turn them into
        /// DBNull for nullable fields, and ReadDateTime returns it for DBNull. It is one day before
        /// MinDate, so DateTime's default of 0001-01-01 also counts as null.
        /// </summary>
        public static readonly DateTime NullDate = new DateTime(1752, 12, 31);
        /// <summary>
        /// Lowest date the setters and writers store; 1753-01-01 is the start of SQL Server's
        /// datetime range. Non-null dates below it, and null dates on non-nullable fields, are
        /// raised to it.
        /// </summary>
        public static readonly DateTime MinDate = new DateTime(1753, 1, 1);
        /// <summary>
        /// Highest date the setters and writers store; later dates are lowered to it.
        /// </summary>
        public static readonly DateTime MaxDate = new DateTime(9998, 12, 31);
        /// <summary>
        /// Origin for time-of-day storage: a TimeSpan is written as BaseDate plus the span and read
        /// back by subtracting BaseDate, so 2h30m is stored as 1900-01-01 02:30.
        /// </summary>
        public static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// TimeSpan marker for null: the readers return it for DBNull, and the TimeSpan setters and
        /// writers turn it into DBNull on nullable fields.
        /// </summary>
        public static readonly TimeSpan NullTime = TimeSpan.MinValue;

        /// <summary>
        /// Selects how CreateTableJoin treats left rows without a match and right rows without a
        /// match; the rules for each value are traced at that method.
        /// </summary>
        public enum TableJoinType
        {
            LeftJoin,
            Join,
            OuterJoin,
        }

        /// <summary>
        /// These re-raise the failure events of the ConnectionManager and of every updatable
        /// resultset, so callers subscribe once here rather than on each object.
        /// </summary>
        public static event ConnectionFailedHandler ConnectionFailed;
        public static event ExecuteFailedHandler ExecuteFailed;

        /// <summary>
        /// Stays null until the ConnectionManager property is first read, which creates it.
        /// </summary>
        private static ConnectionManager connectionManager = null;
        /// <summary>
        /// Instance of the ConnectionManager object that controls the unique connection for this resource.
        /// </summary>
        internal static ConnectionManager ConnectionManager
        {
            get
            {
                // The manager is built once, and its two failure events are wired to the
                // forwarding handlers before it is returned, so every failure it raises reaches
                // this class's events.
                if (connectionManager == null)
                {
                    connectionManager = new ConnectionManager();
                    connectionManager.ConnectionFailed += new ConnectionFailedHandler(connectionManager_ConnectionFailed);
                    connectionManager.ExecuteFailed += new ExecuteFailedHandler(connectionManager_ExecuteFailed);
                }
                return connectionManager;
            }
        }

        /// <summary>
        /// Passes the manager's sender and arguments through unchanged; when no one has subscribed,
        /// nothing happens.
        /// </summary>
        static void connectionManager_ExecuteFailed(object sender, ExecuteFailedEventArgs e)
        {
            if (ExecuteFailed != null)
            {
                ExecuteFailed(sender, e);
            }
        }

        static void connectionManager_ConnectionFailed(object sender, ConnectionFailedEventArgs e)
        {
            if (ConnectionFailed != null)
            {
                ConnectionFailed(sender, e);
            }
        }

        /// <summary>
        /// All connection work goes through the shared ConnectionManager; ReleaseConnection is the
        /// matching call on the same manager.
        /// </summary>
        public static ConnectionWrapper GetConnection()
        {
            return ConnectionManager.GetConnection();
        }

        public static void ReleaseConnection()
        {
            ConnectionManager.ReleaseConnection();
        }

        /// <summary>
        /// The command is bound to the given connection wrapper; parameters are then added or
        /// refilled through the SetParameter overloads below.
        /// </summary>
        public static CommandWrapper CreateCommand(string SQL, ConnectionWrapper connectionWrapper)
        {
            return new CommandWrapper(SQL, connectionWrapper);
        }

        /// <summary>
        /// Opens a connection through GetConnection only to read its DataSource, and disposes the
        /// wrapper before returning the name.
        /// </summary>
        public static string ServerName
        {
            get
            {
                string result = String.Empty;
                using (ConnectionWrapper cw = GetConnection())
                {
                    result = cw.DataSource;
                }
                return result;
            }
        }

        /// <summary>
        /// Same pattern as ServerName, reading the Database property of a short-lived connection
        /// wrapper.
        /// </summary>
        public static string DatabaseName
        {
            get
            {
                string result = String.Empty;
                using (ConnectionWrapper cw = GetConnection())
                {
                    result = cw.Database;
                }
                return result;
            }
        }

        /// <summary>
        /// The transaction is built over the shared ConnectionManager rather than over one
        /// connection wrapper.
        /// </summary>
        public static TransactionWrapper GetTransaction()
        {
            return new TransactionWrapper(ConnectionManager);
        }

        /// <summary>
        /// Runs the query through the shared manager; unlike Execute and ExecuteInsert it does not
        /// set the dirty flag.
        /// </summary>
        public static DataSet ExecuteDataSet(CommandWrapper commandWrapper)
        {
            return ConnectionManager.ExecuteDataSet(commandWrapper);
        }

        /// <summary>
        /// The dirty flag is set before the call, so it is true even when the execution fails and
        /// false is returned.
        /// </summary>
        public static bool Execute(CommandWrapper commandWrapper, out int rowsAffected)
        {
            isDirty = true;
            return ConnectionManager.Execute(commandWrapper, out rowsAffected);
        }

        /// <summary>
        /// Same dirty-flag rule as Execute; newID receives the id the manager reports for the
        /// inserted row.
        /// </summary>
        public static bool ExecuteInsert(CommandWrapper commandWrapper, out int newID)
        {
            isDirty = true;
            return ConnectionManager.ExecuteInsert(commandWrapper, out newID);
        }

        /// <summary>
        /// Shared flag set by Execute, ExecuteInsert and each ResultsetWrapper Write overload whose
        /// type check passes; the DataRow Write overloads leave it alone. Nothing in this class
        /// clears it, so callers reset it through the setter.
        /// </summary>
        private static bool isDirty = false;
        public static bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        #region ResultSet Methods

        /// <summary>
        /// Before the resultset is handed back, its failure event is forwarded to ExecuteFailed, in
        /// the same way as the manager's failures.
        /// </summary>
        public static ResultsetWrapper CreateUpdateableResultset(ConnectionWrapper connectionWrapper, params Field[] fields)
        {
            ResultsetWrapper result = new ResultsetWrapper(connectionWrapper, fields);
            result.ExecuteFailed += new ExecuteFailedHandler(resultset_ExecuteFailed);
            return result;
        }

        static void resultset_ExecuteFailed(object sender, ExecuteFailedEventArgs e)
        {
            if (ExecuteFailed != null)
            {
                ExecuteFailed(sender, e);
            }
        }

        /// <summary>
        /// Dispatch uses the exact runtime type, so subclasses are not matched, except for
        /// Image, where a Bitmap instance is matched too. Guid has an overload but no branch
        /// here. A null value throws NullReferenceException when GetType is called.
        /// </summary>
        public static void SetObjectParameter(CommandWrapper commandWrapper, String parameterName, Field field, object value)
        {
            // Each branch calls the typed overload below, so that overload's null and clamping
            // rules apply; a boxed DateTime of 0001-01-01, for example, ends up as DBNull or as
            // MinDate depending on field.AllowDBNull.
            if (value.GetType() == typeof(int)) SetParameter(commandWrapper, parameterName, field, (int)value);
            else if (value.GetType() == typeof(string)) SetParameter(commandWrapper, parameterName, field, (string)value);
            else if (value.GetType() == typeof(double)) SetParameter(commandWrapper, parameterName, field, (double)value);
            else if (value.GetType() == typeof(DateTime)) SetParameter(commandWrapper, parameterName, field, (DateTime)value);
            else if (value.GetType() == typeof(TimeSpan)) SetParameter(commandWrapper, parameterName, field, (TimeSpan)value);
            else if (value.GetType() == typeof(bool)) SetParameter(commandWrapper, parameterName, field, (bool)value);
            else if (value.GetType() == typeof(byte[])) SetParameter(commandWrapper, parameterName, field, (byte[])value);
            else if (value.GetType() == typeof(decimal)) SetParameter(commandWrapper, parameterName, field, (decimal)value);
            else if (value is Image) SetParameter(commandWrapper, parameterName, field, (Image)value);
            else if (value.GetType() == typeof(Color)) SetParameter(commandWrapper, parameterName, field, (Color)value);
            else if (value.GetType() == typeof(long)) SetParameter(commandWrapper, parameterName, field, (long)value);
            else if (value.GetType() == typeof(short)) SetParameter(commandWrapper, parameterName, field, (short)value);
            else ArgumentValidation.Fail("Invalid object type for SQL parameter");
        }

        /// <summary>
        /// A zero in a nullable foreign-key field is sent as DBNull, so 0 stands for no reference;
        /// ReadInt turns DBNull back into 0, so the value round-trips.
        /// </summary>
        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, int value)
        {
            if (field.AllowDBNull && field.IsForeignKeyMember && value == 0)
            {
                SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
            }
            else
            {
                SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
            }
        }

        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, long value)
        {
            SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
        }

        /// <summary>
        /// Null becomes an empty string rather than DBNull, and a positive field.Length caps the
        /// text: with Length 5, "abcdefgh" is sent as "abcde". A Length of zero or less leaves the
        /// text uncut.
        /// </summary>
        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, string value)
        {
            if (value == null) value = String.Empty;
            else if (field.Length > 0 && value.Length > field.Length) value = value.Substring(0, field.Length);
            SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
        }

        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, double value)
        {
            SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
        }

        /// <summary>
        /// Four cases in order: at or before NullDate is null (DBNull if allowed, else MinDate);
        /// between NullDate and MinDate, such as 1752-12-31 12:00, rises to MinDate; after MaxDate
        /// drops to MaxDate; anything else is sent as is. The null test has to come first, since
        /// every null date is also below MinDate.
        /// </summary>
        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, DateTime value)
        {
            if (value <= NullDate)
            {
                if (field.AllowDBNull) SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
                else SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, MinDate);
            }
            else if (value < MinDate) SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, MinDate);
            else if (value > MaxDate) SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, MaxDate);
            else SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
        }

        /// <summary>
        /// Times are bound as SqlDbType.DateTime whatever field.SqlDbType says, and sent as
        /// BaseDate plus the span; a nullable field given NullTime or less gets DBNull.
        /// </summary>
        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, TimeSpan value)
        {
            if (field.AllowDBNull && value <= NullTime) SetParameter(commandWrapper.Command.Parameters, parameterName, SqlDbType.DateTime, DBNull.Value);
            else SetParameter(commandWrapper.Command.Parameters, parameterName, SqlDbType.DateTime, BaseDate + value);
        }

        /// <summary>
        /// Guid.Empty in a nullable field is sent as DBNull; in a non-nullable field it is sent as
        /// the empty Guid itself.
        /// </summary>
        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, Guid value)
        {
            if (field.AllowDBNull && value == Guid.Empty) SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
            else SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
        }

        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, bool value)
        {
            SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
        }

        /// <summary>
        /// field.Length is passed as the parameter size, which only takes effect when the private
        /// helper creates the parameter for the first time.
        /// </summary>
        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, byte[] value)
        {
            if (field.AllowDBNull && value == null) SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
            else SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value, field.Length);
        }

        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, decimal value)
        {
            SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
        }

        /// <summary>
        /// A nullable field with no image gets DBNull; otherwise the image is encoded as JPEG and
        /// the stream's buffer is bound as bytes. For a null image in a non-nullable field,
        /// CheckNull handles the error and the method returns without binding anything.
        /// </summary>
        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, Image value)
        {
            if (field.AllowDBNull && value == null)
            {
                SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
            }
            else
            {
                if (value == null)
                {
                    ArgumentValidation.CheckNull(value, "value");
                    return;
                }
                MemoryStream ms = new MemoryStream();
                value.Save(ms, ImageFormat.Jpeg);
                byte[] barray = ms.GetBuffer();
                ms.Close();
                SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, barray);
            }
        }

        /// <summary>
        /// Colors travel as their ARGB int, which ReadColor turns back with Color.FromArgb;
        /// Color.Empty in a nullable field becomes DBNull.
        /// </summary>
        public static void SetParameter(CommandWrapper commandWrapper, String parameterName, Field field, Color value)
        {
            if (field.AllowDBNull && value == Color.Empty)
            {
                SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
            }
            else
            {
                SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value.ToArgb());
            }
        }

        /// <summary>
        /// Every public overload ends here. An existing parameter of that name only gets its new
        /// value and keeps the type from its first creation, so one command can be refilled and run
        /// again; a missing one is added with the given SqlDbType.
        /// </summary>
        private static void SetParameter(SqlCeParameterCollection parameters, String parameterName, SqlDbType sqlDbType, Object value)
        {
            if (parameters.Contains(parameterName))
            {
                parameters[parameterName].Value = value;
            }
            else
            {
                SqlCeParameter parameter = (SqlCeParameter)parameters.Add(parameterName, sqlDbType);
                parameter.Value = value;
            }
        }

        /// <summary>
        /// Same as the helper above, but a newly added parameter also gets the given size; an
        /// existing one keeps the size it was created with.
        /// </summary>
        private static void SetParameter(SqlCeParameterCollection parameters, String parameterName, SqlDbType sqlDbType, Object value, int size)
        {
            if (parameters.Contains(parameterName))
            {
                parameters[parameterName].Value = value;
            }
            else
            {
                SqlCeParameter parameter = (SqlCeParameter)parameters.Add(parameterName, sqlDbType, size);
                parameter.Value = value;
            }
        }

        /// <summary>
        /// Checks that the field is declared as string, then reads by name; DBNull comes back as an
        /// empty string, matching how SetParameter turns null into an empty string.
        /// </summary>
        public static string ReadString(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(string), field.Type, "Field");
            return ReadString(row, field.Name);
        }

        public static string ReadString(DataRow row, string fieldName)
        {
            if (row[fieldName] == DBNull.Value) return String.Empty;
            else return row[fieldName].ToString();
        }

        /// <summary>
        /// DBNull reads as false; any other value is unboxed as bool, so the column has to hold
        /// bool values.
        /// </summary>
        public static bool ReadBoolean(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(bool), field.Type, "Field");
            if (row[field.Name] == DBNull.Value) return false;
            else return (bool)row[field.Name];
        }

        public static double ReadDouble(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(double), field.Type, "Field");
            if (row[field.Name] == DBNull.Value) return 0.0;
            else return (double)row[field.Name];
        }

        /// <summary>
        /// Unlike most readers here, a failed type check returns 0 without touching the row. DBNull
        /// also reads as 0, which matches the nullable foreign-key rule in the int setters and
        /// writers.
        /// </summary>
        public static int ReadInt(DataRow row, Field field)
        {
            if (!ArgumentValidation.CheckType(typeof(int), field.Type, "Field")) return 0;
            return ReadInt(row, field.Name);
        }

        public static int ReadInt(DataRow row, string fieldName)
        {
            if (row[fieldName] == DBNull.Value) return 0;
            else return (int)row[fieldName];
        }

        /// <summary>
        /// The cell has to be boxed as short exactly; unboxing another integer type throws
        /// InvalidCastException. DBNull reads as 0.
        /// </summary>
        public static short ReadShortInt(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(short), field.Type, "Field");
            if (row[field.Name] == DBNull.Value) return 0;
            else return (short)row[field.Name];
        }

        public static long ReadLong(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(long), field.Type, "Field");
            if (row[field.Name] == DBNull.Value) return 0;
            else return (long)row[field.Name];
        }

        public static decimal ReadDecimal(DataRow row, string fieldName)
        {
            if (row[fieldName] == DBNull.Value) return 0;
            else return (decimal)row[fieldName];
        }

        public static decimal ReadDecimal(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(decimal), field.Type, "Field");
            return ReadDecimal(row, field.Name);
        }

        /// <summary>
        /// DBNull reads as NullDate, so writing the result back through Write or SetParameter gives
        /// DBNull again on a nullable field.
        /// </summary>
        public static DateTime ReadDateTime(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(DateTime), field.Type, "Field");
            if (row[field.Name] == DBNull.Value) return Sql.NullDate;
            else return (DateTime)row[field.Name];
        }

        /// <summary>
        /// Reverses the BaseDate storage: a cell holding 1900-01-01 02:30 reads as 2h30m. DBNull
        /// reads as NullTime.
        /// </summary>
        public static TimeSpan ReadTime(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(TimeSpan), field.Type, "Field");
            if (row[field.Name] == DBNull.Value) return Sql.NullTime;
            else return ((DateTime)row[field.Name]).Subtract(BaseDate);
        }

        public static byte[] ReadTimeStamp(DataRow row, Field field)
        {
            // TimeStamp type values are not retrieved
            return new byte[1];
        }

        /// <summary>
        /// DBNull reads as Guid.Empty, the same value the Guid SetParameter sends as DBNull on
        /// nullable fields.
        /// </summary>
        public static Guid ReadGuid(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(Guid), field.Type, "Field");
            if (row[field.Name] == DBNull.Value) return Guid.Empty;
            else return (Guid)row[field.Name];
        }

        /// <summary>
        /// No type check here; DBNull gives null and any other value has to be a byte array.
        /// </summary>
        public static byte[] ReadBinary(DataRow row, Field field)
        {
            if (row[field.Name] == DBNull.Value)
            {
                return null;
            }
            else
            {
                return (byte[])row[field.Name];
            }
        }

        /// <summary>
        /// Decodes the stored bytes with Image.FromStream; DBNull gives null, and so does an empty
        /// array. The stream is not closed here, since an image loaded from a stream keeps reading
        /// from it while in use.
        /// </summary>
        public static Image ReadImage(DataRow row, Field field)
        {
            ArgumentValidation.CheckType(typeof(Image), field.Type, "Field");
            if (row[field.Name] == DBNull.Value)
            {
                return null;
            }
            Image result = null;
            byte[] barray = (byte[])row[field.Name];
            if (barray.Length > 0)
            {
                MemoryStream ms = new MemoryStream(barray);
                result = Image.FromStream(ms);
            }
            return result;
        }

        /// <summary>
        /// Same decoding as the Field overload, without a type check, for callers that only have a
        /// column name.
        /// </summary>
        public static Image ReadImage(DataRow row, String fieldName)
        {
            if (row[fieldName] == DBNull.Value)
            {
                return null;
            }
            Image result = null;
            byte[] barray = (byte[])row[fieldName];
            if (barray.Length > 0)
            {
                MemoryStream ms = new MemoryStream(barray);
                result = Image.FromStream(ms);
            }
            return result;
        }

        /// <summary>
        /// A failed type check or a DBNull cell gives Color.Empty; otherwise the stored int is read
        /// as ARGB.
        /// </summary>
        public static Color ReadColor(DataRow row, Field field)
        {
            if (!ArgumentValidation.CheckType(typeof(Color), field.Type, "Field")) return Color.Empty;
            if (row[field.Name] == DBNull.Value) return Color.Empty;
            else return Color.FromArgb((int)row[field.Name]);
        }

        /// <summary>
        /// Reads through the typed reader for field.Type and formats with Framework.Formatter, so
        /// the DBNull defaults (empty string, 0, NullDate, NullTime) are what get formatted. Types
        /// other than these six go to ArgumentValidation.Fail, and the empty string is returned if
        /// that call returns.
        /// </summary>
        public static string ReadStringFormatted(DataRow row, Field field)
        {
            string result = string.Empty;
            if (field.Type == typeof(string)) result = Sql.ReadString(row, field);
            else if (field.Type == typeof(double)) result = Framework.Formatter.FormatDouble(Sql.ReadDouble(row, field));
            else if (field.Type == typeof(int)) result = Framework.Formatter.FormatInteger(Sql.ReadInt(row, field));
            else if (field.Type == typeof(DateTime)) result = Framework.Formatter.FormatDateTime(Sql.ReadDateTime(row, field));
            else if (field.Type == typeof(TimeSpan)) result = Framework.Formatter.FormatTime(Sql.ReadTime(row, field));
            else if (field.Type == typeof(decimal)) result = Framework.Formatter.FormatDecimal(Sql.ReadDecimal(row, field));
            else ArgumentValidation.Fail(string.Format("Unexpected field type {0} for field {1}.", field.Type.ToString(), field.CompoundName));
            return result;
        }

        #endregion

        #region TableWrapper

        /// <summary>
        /// Stores the string as given, with no type check and no truncation, unlike the Field
        /// overload below.
        /// </summary>
        public static void Write(DataRow row, string fieldName, string value)
        {
            row[fieldName] = value;
        }

        /// <summary>
        /// Stores only when the field is declared as string, cutting the text to a positive
        /// field.Length as SetParameter does.
        /// </summary>
        public static void Write(DataRow row, Field field, string value)
        {
            if (ArgumentValidation.CheckType(typeof(string), field.Type, "Field"))
            {
                if (field.Length > 0 && value.Length > field.Length)
                {
                    value = value.Substring(0, field.Length);
                }
                row[field.Name] = value;
            }
        }

        public static void Write(DataRow row, Field field, bool value)
        {
            if (ArgumentValidation.CheckType(typeof(bool), field.Type, "Field"))
            {
                row[field.Name] = value;
            }
        }

        public static void Write(DataRow row, Field field, double value)
        {
            if (ArgumentValidation.CheckType(typeof(double), field.Type, "Field"))
            {
                row[field.Name] = value;
            }
        }

        /// <summary>
        /// Same nullable foreign-key rule as SetParameter: a 0 is stored as DBNull, and ReadInt
        /// reads it back as 0.
        /// </summary>
        public static void Write(DataRow row, Field field, int value)
        {
            if (ArgumentValidation.CheckType(typeof(int), field.Type, "Field"))
            {
				if (field.AllowDBNull && field.IsForeignKeyMember && value == 0)
				{
					row[field.Name] = DBNull.Value;
				}
				else
				{
                    row[field.Name] = value;
				}
            }
        }

        public static void Write(DataRow row, Field field, short value)
        {
            if (ArgumentValidation.CheckType(typeof(short), field.Type, "Field"))
            {
                row[field.Name] = value;
            }
        }

        public static void Write(DataRow row, Field field, long value)
        {
            if (ArgumentValidation.CheckType(typeof(long), field.Type, "Field"))
            {
                row[field.Name] = value;
            }
        }

        public static void Write(DataRow row, Field field, decimal value)
        {
            if (ArgumentValidation.CheckType(typeof(decimal), field.Type, "Field"))
            {
                row[field.Name] = value;
            }
        }

        /// <summary>
        /// Applies the same four-way date rule as the DateTime SetParameter, to the row cell
        /// instead of a parameter.
        /// </summary>
        public static void Write(DataRow row, Field field, DateTime value)
        {
            if (ArgumentValidation.CheckType(typeof(DateTime), field.Type, "Field"))
            {
                if (value <= Sql.NullDate)
                {
                    if (field.AllowDBNull) row[field.Name] = DBNull.Value;
                    else row[field.Name] = MinDate;
                }
                else if (value < MinDate) row[field.Name] = MinDate;
                else if (value > MaxDate) row[field.Name] = MaxDate;
                else row[field.Name] = value;
            }
        }

        /// <summary>
        /// Only a span equal to NullTime, on a nullable field, becomes DBNull; any other span is
        /// stored as BaseDate plus the span.
        /// </summary>
        public static void Write(DataRow row, Field field, TimeSpan value)
        {
            if (ArgumentValidation.CheckType(typeof(TimeSpan), field.Type, "Field"))
            {
                if (field.AllowDBNull && value == NullTime) row[field.Name] = DBNull.Value;
                else row[field.Name] = BaseDate + value;
            }
        }

        /// <summary>
        /// Same JPEG encoding and null handling as the Image SetParameter, storing the bytes in the
        /// cell.
        /// </summary>
        public static void Write(DataRow row, Field field, Image value)
        {
            if (ArgumentValidation.CheckType(typeof(Image), field.Type, "Field"))
            {
                if (field.AllowDBNull && value == null)
                {
                    row[field.Name] = DBNull.Value;
                }
                else
                {
                    if (value == null)
                    {
                        ArgumentValidation.CheckNull(value, "value");
                        return;
                    }
                    MemoryStream ms = new MemoryStream();
                    value.Save(ms, ImageFormat.Jpeg);
                    byte[] barray = ms.GetBuffer();
                    ms.Close();
                    row[field.Name] = barray;
                }
            }
        }

        /// <summary>
        /// Stores the ARGB int, or DBNull for Color.Empty on a nullable field.
        /// </summary>
        public static void Write(DataRow row, Field field, Color value)
        {
            if (ArgumentValidation.CheckType(typeof(Color), field.Type, "Field"))
            {
                if (field.AllowDBNull && value == Color.Empty)
                {
                    row[field.Name] = DBNull.Value;
                }
                else
                {
                    row[field.Name] = value.ToArgb();
                }
            }
        }

        #endregion

        #region Resultset

        /// <summary>
        /// The ResultsetWrapper writers follow the same rules as the DataRow writers, but each sets
        /// the dirty flag as soon as the type check passes, before the value is set.
        /// </summary>
        public static void Write(ResultsetWrapper resultset, Field field, string value)
        {
            if (ArgumentValidation.CheckType(typeof(string), field.Type, "Field"))
            {
                isDirty = true;
                if (field.Length > 0 && value.Length > field.Length)
                {
                    value = value.Substring(0, field.Length);
                }
                resultset.SetString(field, value);
            }
        }

        public static void Write(ResultsetWrapper resultset, Field field, bool value)
        {
            if (ArgumentValidation.CheckType(typeof(bool), field.Type, "Field"))
            {
                isDirty = true;
                resultset.SetBoolean(field, value);
            }
        }

        public static void Write(ResultsetWrapper resultset, Field field, double value)
        {
            if (ArgumentValidation.CheckType(typeof(double), field.Type, "Field"))
            {
                isDirty = true;
                resultset.SetDouble(field, value);
            }
        }

        /// <summary>
        /// Nulls go through SetValue as a typed SqlInt32.Null, since SetInt32 takes only a plain
        /// int.
        /// </summary>
        public static void Write(ResultsetWrapper resultset, Field field, int value)
        {
            if (ArgumentValidation.CheckType(typeof(int), field.Type, "Field"))
            {
                isDirty = true;
				if (field.AllowDBNull && field.IsForeignKeyMember && value == 0)
				{
					resultset.SetValue(field, SqlInt32.Null);
				}
				else
				{
                    resultset.SetInt32(field, value);
				}
            }
        }

        public static void Write(ResultsetWrapper resultset, Field field, short value)
        {
            if (ArgumentValidation.CheckType(typeof(short), field.Type, "Field"))
            {
                isDirty = true;
                resultset.SetInt16(field, value);
            }
        }

        public static void Write(ResultsetWrapper resultset, Field field, long value)
        {
            if (ArgumentValidation.CheckType(typeof(long), field.Type, "Field"))
            {
                isDirty = true;
                resultset.SetInt64(field, value);
            }
        }

        public static void Write(ResultsetWrapper resultset, Field field, decimal value)
        {
            if (ArgumentValidation.CheckType(typeof(decimal), field.Type, "Field"))
            {
                isDirty = true;
                resultset.SetDecimal(field, value);
            }
        }

        /// <summary>
        /// Same four-way date rule as the other date writers; nulls go through SetValue as
        /// SqlDateTime.Null.
        /// </summary>
        public static void Write(ResultsetWrapper resultset, Field field, DateTime value)
        {
            if (ArgumentValidation.CheckType(typeof(DateTime), field.Type, "Field"))
            {
                isDirty = true;
                if (value <= Sql.NullDate)
                {
                    if (field.AllowDBNull) resultset.SetValue(field, SqlDateTime.Null);
                    else resultset.SetDateTime(field, MinDate);
                }
                else if (value < MinDate) resultset.SetDateTime(field, MinDate);
                else if (value > MaxDate) resultset.SetDateTime(field, MaxDate);
                else resultset.SetDateTime(field, value);
            }
        }

        /// <summary>
        /// Only a span equal to NullTime on a nullable field becomes SqlDateTime.Null; anything
        /// else becomes BaseDate plus the span.
        /// </summary>
        public static void Write(ResultsetWrapper resultset, Field field, TimeSpan value)
        {
            if (ArgumentValidation.CheckType(typeof(TimeSpan), field.Type, "Field"))
            {
                isDirty = true;
                if (field.AllowDBNull && value == NullTime) resultset.SetValue(field, SqlDateTime.Null);
                else resultset.SetDateTime(field, BaseDate + value);
            }
        }

        /// <summary>
        /// JPEG-encodes the image and writes the buffer from offset 0 for its full length; a null
        /// on a nullable field becomes SqlBytes.Null.
        /// </summary>
        public static void Write(ResultsetWrapper resultset, Field field, Image value)
        {
            if (ArgumentValidation.CheckType(typeof(Image), field.Type, "Field"))
            {
                isDirty = true;
                if (field.AllowDBNull && value == null)
                {
                    resultset.SetValue(field, SqlBytes.Null);
                }
                else
                {
                    if (value == null)
                    {
                        ArgumentValidation.CheckNull(value, "value");
                        return;
                    }
                    MemoryStream ms = new MemoryStream();
                    value.Save(ms, ImageFormat.Jpeg);
                    byte[] barray = ms.GetBuffer();
                    ms.Close();
                    resultset.SetBytes(field, 0, barray, 0, barray.Length);
                }
            }
        }

        /// <summary>
        /// Writes the whole array from offset 0; null follows the same rule as in the Image writer.
        /// </summary>
        public static void Write(ResultsetWrapper resultset, Field field, byte[] value)
        {
            if (ArgumentValidation.CheckType(typeof(byte[]), field.Type, "Field"))
            {
                isDirty = true;
                if (field.AllowDBNull && value == null)
                {
                    resultset.SetValue(field, SqlBytes.Null);
                }
                else
                {
                    if (value == null)
                    {
                        ArgumentValidation.CheckNull(value, "value");
                        return;
                    }
                    resultset.SetBytes(field, 0, value, 0, value.Length);
                }
            }
        }

        /// <summary>
        /// Writes the ARGB int, or SqlInt32.Null for Color.Empty on a nullable field.
        /// </summary>
        public static void Write(ResultsetWrapper resultset, Field field, Color value)
        {
            if (ArgumentValidation.CheckType(typeof(Color), field.Type, "Field"))
            {
                isDirty = true;
                if (field.AllowDBNull && value == Color.Empty) resultset.SetValue(field, SqlInt32.Null);
                else resultset.SetInt32(field, value.ToArgb());
            }
        }

        /// <summary>
        /// The resultset readers mirror the DataRow readers, using GetValue in place of the row
        /// indexer and giving the same DBNull defaults; GetValue is called twice when the value is
        /// not null.
        /// </summary>
        public static string ReadString(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(string), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return String.Empty;
            else return resultset.GetValue(field).ToString();
        }

        public static bool ReadBoolean(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(bool), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return false;
            else return (bool)resultset.GetValue(field);
        }

        public static double ReadDouble(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(double), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return 0.0;
            else return (double)resultset.GetValue(field);
        }

        public static int ReadInt(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(int), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return 0;
            else return (int)resultset.GetValue(field);
        }

        public static short ReadShortInt(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(short), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return 0;
            else return (short)resultset.GetValue(field);
        }

        public static long ReadLong(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(long), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return 0;
            else return (long)resultset.GetValue(field);
        }

        public static decimal ReadDecimal(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(decimal), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return 0;
            else return (decimal)resultset.GetValue(field);
        }

        public static DateTime ReadDateTime(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(DateTime), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return Sql.NullDate;
            else return (DateTime)resultset.GetValue(field);
        }

        /// <summary>
        /// Subtracts BaseDate from the stored DateTime, reversing the TimeSpan writers.
        /// </summary>
        public static TimeSpan ReadTime(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(TimeSpan), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return Sql.NullTime;
            else return ((DateTime)resultset.GetValue(field)).Subtract(BaseDate);
        }

        public static byte[] ReadTimeStamp(ResultsetWrapper resultset, Field field)
        {
            return new byte[1];
        }

        public static Guid ReadGuid(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(Guid), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value) return Guid.Empty;
            else return (Guid)resultset.GetValue(field);
        }

        public static byte[] ReadBinary(ResultsetWrapper resultset, Field field)
        {
            if (resultset.GetValue(field) == DBNull.Value)
            {
                return null;
            }
            else
            {
                return (byte[])resultset.GetValue(field);
            }
        }

        /// <summary>
        /// Same byte decoding as the DataRow ReadImage; DBNull or an empty array gives null.
        /// </summary>
        public static Image ReadImage(ResultsetWrapper resultset, Field field)
        {
            ArgumentValidation.CheckType(typeof(Image), field.Type, "Field");
            if (resultset.GetValue(field) == DBNull.Value)
            {
                return null;
            }
            Image result = null;
            byte[] barray = (byte[])resultset.GetValue(field);
            if (barray.Length > 0)
            {
                MemoryStream ms = new MemoryStream(barray);
                result = Image.FromStream(ms);
            }
            return result;
        }

        public static Color ReadColor(ResultsetWrapper resultset, Field field)
        {
            if (!ArgumentValidation.CheckType(typeof(Color), field.Type, "Field")) return Color.Empty;
            if (resultset.GetValue(field) == DBNull.Value) return Color.Empty;
            else return Color.FromArgb((int)resultset.GetValue(field));
        }

        /// <summary>
        /// Same dispatch and formatting as the DataRow ReadStringFormatted, reading through the
        /// resultset overloads.
        /// </summary>
        public static string ReadStringFormatted(ResultsetWrapper resultset, Field field)
        {
            string result = string.Empty;
            if (field.Type == typeof(string)) result = Sql.ReadString(resultset, field);
            else if (field.Type == typeof(double)) result = Framework.Formatter.FormatDouble(Sql.ReadDouble(resultset, field));
            else if (field.Type == typeof(int)) result = Framework.Formatter.FormatInteger(Sql.ReadInt(resultset, field));
            else if (field.Type == typeof(DateTime)) result = Framework.Formatter.FormatDateTime(Sql.ReadDateTime(resultset, field));
            else if (field.Type == typeof(TimeSpan)) result = Framework.Formatter.FormatTime(Sql.ReadTime(resultset, field));
            else if (field.Type == typeof(decimal)) result = Framework.Formatter.FormatDecimal(Sql.ReadDecimal(resultset, field));
            else ArgumentValidation.Fail(string.Format("Unexpected field type {0} for field {1}.", field.Type.ToString(), field.CompoundName));
            return result;
        }

        #endregion

        #region Memory Table Access

        /// <summary>
        /// Returns the first table, or null when the data set has none; any further tables are
        /// ignored.
        /// </summary>
        public static DataTable GetSingleTable(DataSet dataSet)
        {
            ArgumentValidation.CheckNull(dataSet, "dataSet");
            DataTable result = null;
            if (dataSet.Tables.Count > 0)
            {
                result = dataSet.Tables[0];
            }
            return result;
        }

        /// <summary>
        /// Returns the first table's DefaultView, or null when the data set has no table.
        /// </summary>
        public static DataView GetSingleView(DataSet dataSet)
        {
            ArgumentValidation.CheckNull(dataSet, "dataSet");
            DataTable table = Sql.GetSingleTable(dataSet);
            if (table != null)
            {
                return table.DefaultView;
            }
            return null;
        }

        /// <summary>
        /// Use this method when you know, for sure, that there will be exactly one row.
        /// </summary>
        /// <param name="dataSet">the source data set</param>
        /// <returns>the one row in the data set, or null, if there is not exactly one row</returns>
        public static DataRow GetSingleRow(DataSet dataSet)
        {
            ArgumentValidation.CheckNull(dataSet, "dataSet");
            DataRow result = null;
            DataTable table = Sql.GetSingleTable(dataSet);
            if (table != null && table.Rows.Count == 1)
            {
                result = table.Rows[0];
            }
            return result;
        }

		/// <summary>
		/// Unlike GetSingleRow, any row count of one or more gives the first row; only an empty or
		/// missing table gives null.
		/// </summary>
		public static DataRow GetFirstRow(DataSet dataSet)
		{
			ArgumentValidation.CheckNull(dataSet, "dataSet");
			DataRow result = null;
			DataTable table = Sql.GetSingleTable(dataSet);
			if (table != null && table.Rows.Count >= 1)
			{
				result = table.Rows[0];
			}
			return result;
		}

		#endregion

		#region Table Manipulation

        /// <summary>
        /// Column types follow how the writers store values: TimeSpan as DateTime, Image as byte[],
        /// Color as int. int, bool, decimal, double and string columns get a zero, false or empty
        /// default so new rows read without DBNull; other types get no default.
        /// </summary>
        public static void AddColumn(DataTable table, Field field)
        {
            Type cellType = field.Type;
            if (field.Type == typeof(TimeSpan)) cellType = typeof(DateTime);
            if (field.Type == typeof(Image)) cellType = typeof(byte[]);
            if (field.Type == typeof(Color)) cellType = typeof(int);
            DataColumn dataColumn = table.Columns.Add(field.Name, cellType);
            if (field.Type == typeof(int)) dataColumn.DefaultValue = 0;
            else if (field.Type == typeof(bool)) dataColumn.DefaultValue = false;
            else if (field.Type == typeof(decimal)) dataColumn.DefaultValue = 0M;
            else if (field.Type == typeof(double)) dataColumn.DefaultValue = 0;
            else if (field.Type == typeof(string)) dataColumn.DefaultValue = string.Empty;
        }

        /// <summary>
        /// These overloads create the column with field.Type unchanged, so they suit types the
        /// writers store as is; the TimeSpan and Color overloads below map the type instead.
        /// </summary>
        public static void AddColumn(DataTable table, Field field, int defaultValue)
        {
            DataColumn dataColumn =table.Columns.Add(field.Name, field.Type);
            dataColumn.DefaultValue = defaultValue;
        }

        public static void AddColumn(DataTable table, Field field, bool defaultValue)
        {
            DataColumn dataColumn = table.Columns.Add(field.Name, field.Type);
            dataColumn.DefaultValue = defaultValue;
        }

        public static void AddColumn(DataTable table, Field field, string defaultValue)
        {
            DataColumn dataColumn = table.Columns.Add(field.Name, field.Type);
            dataColumn.DefaultValue = defaultValue;
        }

        public static void AddColumn(DataTable table, Field field, DateTime defaultValue)
        {
            DataColumn dataColumn = table.Columns.Add(field.Name, field.Type);
            dataColumn.DefaultValue = defaultValue;
        }

        /// <summary>
        /// The default here is built from BaseDate, as Write and ReadTime use. Reading this
        /// default through ReadTime therefore gives back defaultValue.
        /// </summary>
        public static void AddColumn(DataTable table, Field field, TimeSpan defaultValue)
        {
            DataColumn dataColumn = table.Columns.Add(field.Name, typeof(DateTime));
            dataColumn.DefaultValue = BaseDate.Add(defaultValue);
        }

        public static void AddColumn(DataTable table, Field field, decimal defaultValue)
        {
            DataColumn dataColumn = table.Columns.Add(field.Name, field.Type);
            dataColumn.DefaultValue = defaultValue;
        }

        public static void AddColumn(DataTable table, Field field, double defaultValue)
        {
            DataColumn dataColumn = table.Columns.Add(field.Name, field.Type);
            dataColumn.DefaultValue = defaultValue;
        }

        /// <summary>
        /// This column is created as int and an int ARGB is assigned as its default, the same
        /// way the one-argument AddColumn stores Color.
        /// </summary>
        public static void AddColumn(DataTable table, Field field, Color defaultValue)
        {
            DataColumn dataColumn = table.Columns.Add(field.Name, typeof(int));
            dataColumn.DefaultValue = defaultValue.ToArgb();
        }

        /// <summary>
        /// Returns a new table with the same schema holding one row per distinct groupField value,
        /// in the order each value first appears. The first row of a group is copied whole, and
        /// each later row adds its int, decimal or double sumFields into that copy, while other
        /// columns keep the first row's values. Rows (A,2), (B,5), (A,3), summed on the second
        /// column, give (A,5), (B,5); rawTable is not changed.
        /// </summary>
        public static DataTable GroupBy(DataTable rawTable, Field groupField, params Field[] sumFields)
        {
            Dictionary<Object, DataRow> groups= new Dictionary<object, DataRow>();
            DataTable result = rawTable.Clone();
            DataRow detailRow;
            DataRow groupRow;
            foreach (DataRow row in rawTable.Rows)
            {
                // Keys are the boxed cell values, compared with Equals, so all DBNull cells fall
                // into one group.
                if (!groups.ContainsKey(row[groupField.Name]))
                {
                    detailRow = result.Rows.Add(row.ItemArray);
                    groups.Add(detailRow[groupField.Name], detailRow);
                }
                else
                {
                    groupRow = groups[row[groupField.Name]];
                    foreach (Field field in sumFields)
                    {
                        // Sums go through the Read and Write helpers, so DBNull counts as 0, and
                        // an int sum of 0 in a nullable foreign-key field is stored as DBNull. Sum
                        // fields of other types keep the first row's value.
                        if (field.Type == typeof(int)) Write(groupRow, field, ReadInt(groupRow, field) + ReadInt(row, field));
                        else if (field.Type == typeof(decimal)) Write(groupRow, field, ReadDecimal(groupRow, field) + ReadDecimal(row, field));
                        else if (field.Type == typeof(double)) Write(groupRow, field, ReadDouble(groupRow, field) + ReadDouble(row, field));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Moves both tables into a new DataSet, named Table and Table1, related from parentField
        /// to childField. A DataTable belongs to one DataSet at a time, so each source data set's
        /// tables are cleared first, which also removes any other tables they held. The two-column
        /// Relations.Add creates constraints, so a child key with no matching parent makes that
        /// call throw.
        /// </summary>
        public static DataSet MergeTables(DataTable parentTable, DataTable childTable, Field parentField, Field childField)
        {
            DataSet childDataSet = childTable.DataSet;
            parentTable.DataSet.Tables.Clear();
            parentTable.TableName = "Table";
            childDataSet.Tables.Clear();
            childTable.TableName = "Table1";
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(parentTable);
            dataSet.Tables.Add(childTable);
            dataSet.Relations.Add(parentTable.Columns[parentField.Name], childTable.Columns[childField.Name]);
            return dataSet;
        }

        /// <summary>
        /// Builds a DataSet holding one table named Table: a copy of the left table widened with
        /// the right table's extra columns, filled from matching right rows. LeftJoin keeps every
        /// left row, unmatched ones holding DBNull in the new columns; Join drops left rows without
        /// a match; OuterJoin also adds a row for each unmatched right row. For left keys 1, 2 and
        /// right keys 2, 3, LeftJoin gives 1 and 2, Join gives 2, and OuterJoin gives 1, 2 and 3.
        /// </summary>
        public static DataSet CreateTableJoin(TableJoinType joinType, DataTable leftTable, DataTable rightTable, Field[] leftTableJoinFields, Field[] rightTableJoinFields)
        {
            DataSet dataSet = new DataSet();
            // Working on copies leaves the caller's tables and their data sets untouched.
            DataTable table1 = leftTable.Copy();
            DataTable table2 = rightTable.Copy();
            table1.TableName = "Table";
            table2.TableName = "Table1";
            dataSet.Tables.Add(table1);
            dataSet.Tables.Add(table2);

            // replicate the schema
            List<string> newColumns = new List<string>();
            // Only right columns whose names are not in the left table are added; for a shared
            // name, the left table's column and values are kept.
            foreach (DataColumn column in table2.Columns)
            {
                if (!table1.Columns.Contains(column.ColumnName))
                {
                    table1.Columns.Add(column.ColumnName, column.DataType);
                    newColumns.Add(column.ColumnName);
                }
            }

            // create the relationship
            DataColumn[] parentColumns = new DataColumn[leftTableJoinFields.Length];
            DataColumn[] childColumns = new DataColumn[rightTableJoinFields.Length];
            // Join fields pair up by position, so both arrays need the same length and matching
            // order.
            for (int index = 0; index < leftTableJoinFields.Length; index++)
            {
                parentColumns[index] = table1.Columns[leftTableJoinFields[index].Name];
                childColumns[index] = table2.Columns[rightTableJoinFields[index].Name];
            }
            // The right copy is the parent and the left copy the child, so each right row can find
            // its matching left rows; no constraints are created, so left rows without a match are
            // allowed.
            table1.ParentRelations.Add("", childColumns, parentColumns, false);

            // move table2 data into table1
            DataRow fromRow;
            DataRow[] toRows;
            DataRow toRow;
            foreach (DataRow row in table2.Rows)
            {
                fromRow = (DataRow)row;
                // The join relation is the only one on table1, so index 0 always refers to it.
                toRows = fromRow.GetChildRows(table1.ParentRelations[0]);
                if (joinType == TableJoinType.OuterJoin && toRows.Length == 0)
                {
                    // For OuterJoin an unmatched right row becomes a new left row with every right
                    // column copied by name, join columns included; left-only columns take their
                    // defaults.
                    toRow = table1.NewRow();
                    foreach (DataColumn column in table2.Columns)
                    {
                        toRow[column.ColumnName] = fromRow[column.ColumnName];
                    }
                    table1.Rows.Add(toRow);
                }
                else
                {
                    // Several left rows can match one right row, and each gets that row's values;
                    // a left row matching several right rows ends with the values of the last one
                    // processed.
                    foreach (DataRow toRow2 in toRows)
                    {
                        foreach (string columnName in newColumns)
                        {
                            toRow2[columnName] = fromRow[columnName];
                        }
                    }
                }
            }
            if (joinType == TableJoinType.Join)
            {
                // Accepting first makes every row Unchanged, so Delete only marks rows instead of
                // removing them and the loop over Rows stays valid; the final AcceptChanges then
                // removes them.
                table1.AcceptChanges();
                foreach (DataRow row in table1.Rows)
                {
                    if (row.GetParentRow(table1.ParentRelations[0]) == null) row.Delete();
                }
            }
            // Commits the added rows and copied values, and for Join removes the rows marked as
            // deleted.
            table1.AcceptChanges();

            // clean up
            table1.ParentRelations.Clear();
            // The relation is cleared on the line above first, since a table that takes part in a
            // relation cannot be removed from its DataSet; the returned set then holds only the
            // joined table.
            dataSet.Tables.Remove(table2);
            return dataSet;
        }

        #endregion
    }
}
