using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SqlDriver.SDK
{	// CLASS Sql
	internal static class Sql
	{	// Globals
		internal static event ConnectionFailedHandler ConnectionFailed;
		internal static event ExecuteFailedHandler ExecuteFailed;
		
		
		/// <summary>
		/// NullDate is one day before MinDate and stands for "no date". The writers store any value
		/// at or below it as DBNull, or as MinDate when the column is not nullable. The readers
		/// return it for DBNull, so default(DateTime) also counts as no date.
		/// </summary>
		internal static readonly DateTime NullDate = new DateTime(1752, 12, 31);	// default is zero => 12/31/1752
		internal static readonly DateTime MinDate = new DateTime(1753, 1, 1);
		internal static readonly DateTime MaxDate = new DateTime(9998, 12, 31);		
		/// <summary>
		/// Times are stored as a DateTime offset from BaseDate. For example, 08:30 is stored as
		/// 1900-01-01 08:30, and reading that back subtracts BaseDate to give 08:30 again. A
		/// negative span lands before 1900.
		/// </summary>
		internal static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
		/// <summary>
		/// NullTime is TimeSpan.MinValue. Callers must pass exactly this value for the time writers
		/// on rows and result sets to store null. The parameter setter below treats any value at or
		/// below it as null.
		/// </summary>
		internal static readonly TimeSpan NullTime = TimeSpan.MinValue;

		private static ConnectionManager connectionManager = null;
		private static bool isDirty = false;

		internal enum TableJoinType
		{
			LeftJoin,
			Join,
			OuterJoin,
		}

		
		internal static ConnectionManager ConnectionManager
		{	// support on demand loading of the connection manager
			get
			{
				// The manager is created on first use and subscribed once. Its failures are then
				// re-raised through this class's static events. This lazy creation is not guarded
				// against concurrent first access.
				if (connectionManager == null)
				{	// create on demand
					connectionManager = new ConnectionManager();
					// subscribe to the connection events
					connectionManager.ConnectionFailed += new ConnectionFailedHandler(connectionManager_ConnectionFailed);
					connectionManager.ExecuteFailed += new ExecuteFailedHandler(connectionManager_ExecuteFailed);
				}
				return connectionManager;
			}
		}
		/// <summary>
		/// This forwards the manager's event with its original sender, and does nothing when there
		/// are no subscribers.
		/// </summary>
		private static void connectionManager_ExecuteFailed(object sender, ExecuteFailedEventArgs e)
		{
			if (ExecuteFailed != null)
			{
				ExecuteFailed(sender, e);
			}
		}
		private static void connectionManager_ConnectionFailed(object sender, ConnectionFailedEventArgs e)
		{
			if (ConnectionFailed != null)
			{
				ConnectionFailed(sender, e);
			}
		}
		internal static ConnectionWrapper GetConnection()
		{
			return ConnectionManager.GetConnection();
		}
		internal static void ReleaseConnection()
		{
			ConnectionManager.ReleaseConnection();
		}
		internal static CommandWrapper CreateCommand(string SQL, ConnectionWrapper connectionWrapper)
		{
			return new CommandWrapper(SQL, connectionWrapper);
		}
		internal static TransactionWrapper GetTransaction()
		{
			return new TransactionWrapper(ConnectionManager);
		}
		internal static DataSet ExecuteDataSet(CommandWrapper commandWrapper)
		{
			return ConnectionManager.ExecuteDataSet(commandWrapper);
		}
		internal static bool Execute(CommandWrapper commandWrapper, out int rowsAffected)
		{
			// The flag is set before the call runs, so it stays set even when execution fails.
			IsDirty = true;
			return ConnectionManager.Execute(commandWrapper, out rowsAffected);
		}
		internal static bool ExecuteInsert(CommandWrapper commandWrapper, out int newID)
		{
			IsDirty = true;
			return ConnectionManager.ExecuteInsert(commandWrapper, out newID);
		}
		internal static string ServerName
		{	// readonly
			get
			{
				string serverName = String.Empty;
				// Each read opens a connection wrapper and disposes it right away, so every access
				// costs a connection round trip.
				using (ConnectionWrapper connectionWrapper = GetConnection())
				{
					serverName = connectionWrapper.DataSource;
				}
				return serverName;
			}
		}
		internal static string DatabaseName
		{	// readonly
			get
			{
				string databaseName = String.Empty;
				using (ConnectionWrapper connectionWrapper = GetConnection())
				{
					databaseName = connectionWrapper.Database;
				}
				return databaseName;
			}
		}
		/// <summary>
		/// IsDirty is set by every execute and every result set write. It is never cleared in this
		/// class.
		/// </summary>
		internal static bool IsDirty
		{
			get { return isDirty; }
			set { isDirty = value; }
		}

		#region ResultsetClasses
		
		/// <summary>
		/// The result set's failures are routed to the same ExecuteFailed event that the connection
		/// manager uses.
		/// </summary>
		internal static ResultsetWrapper CreateUpdateableResultset(ConnectionWrapper connectionWrapper, params Field[] fields)
		{
			ResultsetWrapper resultsetWrapper = new ResultsetWrapper(connectionWrapper, fields);

			// subscribe exceptions so it will be handled by the driver and dispatched via a driver excepion event
			resultsetWrapper.ExecuteFailed += new ExecuteFailedHandler(resultset_ExecuteFailed);
			return resultsetWrapper;
		}
		private static void resultset_ExecuteFailed(object sender, ExecuteFailedEventArgs e)
		{
			if (ExecuteFailed != null)
			{
				ExecuteFailed(sender, e);
			}
		}
		#endregion

		#region SetParameterMethods

		/// <summary>
		/// The value is routed by its exact runtime type, except that any Image, such as a Bitmap,
		/// goes to the Image overload. A null value throws on GetType. Guid has an overload of
		/// its own but is not routed from here.
		/// </summary>
		internal static void SetObjectParameter(CommandWrapper commandWrapper, string parameterName, Field field, object value)
		{
			if (value.GetType() == typeof(int))
			{
				SetParameter(commandWrapper, parameterName, field, (int)value);
			}
			else if (value.GetType() == typeof(string))
			{
				SetParameter(commandWrapper, parameterName, field, (string)value);
			}
			else if (value.GetType() == typeof(double))
			{
				SetParameter(commandWrapper, parameterName, field, (double)value);
			}
			else if (value.GetType() == typeof(DateTime))
			{
				SetParameter(commandWrapper, parameterName, field, (DateTime)value);
			}
			else if (value.GetType() == typeof(TimeSpan))
			{
				SetParameter(commandWrapper, parameterName, field, (TimeSpan)value);
			}
			else if (value.GetType() == typeof(bool))
			{
				SetParameter(commandWrapper, parameterName, field, (bool)value);
			}
			else if (value.GetType() == typeof(byte[]))
			{
				SetParameter(commandWrapper, parameterName, field, (byte[])value);
			}
			else if (value.GetType() == typeof(decimal))
			{
				SetParameter(commandWrapper, parameterName, field, (decimal)value);
			}
			else if (value is System.Drawing.Image)
			{
				SetParameter(commandWrapper, parameterName, field, (System.Drawing.Image)value);
			}
			else if (value.GetType() == typeof(System.Drawing.Color))
			{
				SetParameter(commandWrapper, parameterName, field, (Color)value);
			}
			else if (value.GetType() == typeof(long))
			{
				SetParameter(commandWrapper, parameterName, field, (long)value);
			}
			else if (value.GetType() == typeof(Int16))
			{
				SetParameter(commandWrapper, parameterName, field, (Int16)value);
			}
			else
			{
				ArgumentValidation.Fail("Invalid object type for SQL parameter");
			}
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, int value)
		{	// support for setting null fields
			// A zero on a nullable foreign key column is sent as NULL, so that 0 never has to
			// match a parent row. The same rule is applied when writing to rows and result sets,
			// and ReadInt turns NULL back into 0.
			if (field.AllowDBNull && field.IsForeignKeyMember && value == 0)
			{	// set null
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
			}
			else
			{	// set value
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
			}
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, long value)
		{
			SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, string value)
		{
			if (value == null)
			{
				value = String.Empty;
			}
			else if (field.Length > 0 && value.Length > field.Length)
			{
				value = value.Substring(0, field.Length);
			}
			SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, double value)
		{
			SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, DateTime value)
		{	// SQL date range 1/1/1753 - 12/31/9998.
			// Values are checked in this order: null marker, then below the range, then above it.
			// Any value up to and including NullDate means "no date", not "too early". For
			// example, 1752-06-01 becomes null on a nullable column. Values strictly between
			// NullDate and MinDate, such as 1752-12-31 at 12:00, are raised to MinDate.
			if (value <= NullDate)			// check for empty date
			{
				if (field.AllowDBNull)
				{
					SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);	// null
				}
				else
				{	// can't allow header header time to be a null date, bump it up to minimum date
					SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, MinDate);
				}
			}
			else if (value < MinDate)	// check for invalid date
			{
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, MinDate);
			}
			else if (value > MaxDate)	// check for invalid date
			{
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, MaxDate);
			}
			else						// valid date
			{
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
			}
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, TimeSpan value)
		{
			// This is <= because NullTime is TimeSpan.MinValue, so only that exact value matches.
			// Unlike the row and result set writers, the SQL type here is always DateTime and
			// Field.SqlDbType is ignored.
			if (field.AllowDBNull && value <= NullTime)
			{
				SetParameter(commandWrapper.Command.Parameters, parameterName, SqlDbType.DateTime, DBNull.Value);
			}
			else
			{
				SetParameter(commandWrapper.Command.Parameters, parameterName, SqlDbType.DateTime, BaseDate + value);
			}
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, Guid value)
		{
			if (field.AllowDBNull && value == Guid.Empty)
			{	// set null
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
			}
			else
			{	// set value
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
			}
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, bool value)
		{
			SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, byte[] value)
		{
			if (field.AllowDBNull && value == null)
			{
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
			}
			else
			{
				// Only this overload passes the field length as the parameter size. The size is
				// applied only when the parameter is first created.
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value, field.Length);
			}
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, decimal value)
		{
			SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, value);
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, System.Drawing.Image value)
		{	// images are stored as JPEG or some other similar format (almost always super small)
			if (field.AllowDBNull && value == null)
			{
				SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, DBNull.Value);
			}
			else
			{
				// This branch is reached only when the image is null and the column is not
				// nullable, so CheckNull reports the missing value.
				if (value != null)
				{
					// read the internal array of the stream directly
					System.IO.MemoryStream stream = new System.IO.MemoryStream();
					value.Save(stream, ImageFormat.Jpeg);
					// GetBuffer returns the stream's whole internal array. That array can be
					// longer than the JPEG data, and any trailing bytes are stored with it.
					SetParameter(commandWrapper.Command.Parameters, parameterName, field.SqlDbType, stream.GetBuffer());
					stream.Close();
				}
				else
				{
					ArgumentValidation.CheckNull(value, "value");
				}
			}
		}
		internal static void SetParameter(CommandWrapper commandWrapper, string parameterName, Field field, Color value)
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
		/// A parameter that already exists keeps its original SqlDbType and only its value is
		/// replaced. This lets one command be reused with new values for each execution.
		/// </summary>
		private static void SetParameter(SqlCeParameterCollection parameters, string parameterName, SqlDbType sqlDbType, object value)
		{
			if (parameters.Contains(parameterName))
			{
				parameters[parameterName].Value = value;
			}
			else
			{
				parameters.Add(parameterName, sqlDbType).Value = value;
			}
		}
		private static void SetParameter(SqlCeParameterCollection parameters, string parameterName, SqlDbType sqlDbType, object value, int size)
		{
			if (parameters.Contains(parameterName))
			{
				parameters[parameterName].Value = value;
			}
			else
			{
				parameters.Add(parameterName, sqlDbType, size).Value = value;
			}
		}
		#endregion
			
		#region ReadFromRowMethods

		internal static string ReadString(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(string), field.Type, "Field");
			return ReadString(row, field.Name);
		}
		internal static string ReadString(DataRow row, string fieldName)
		{
			if (row[fieldName] == DBNull.Value)
			{
				return String.Empty;
			}
			else
			{
				return row[fieldName].ToString();
			}
		}
		internal static bool ReadBoolean(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(bool), field.Type, "Field");
			if (row[field.Name] == DBNull.Value)
			{
				return false;
			}
			else
			{
				return (bool)row[field.Name];
			}
		}
		internal static double ReadDouble(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(double), field.Type, "Field");
			if (row[field.Name] == DBNull.Value)
			{
				return 0;
			}
			else
			{
				return (double)row[field.Name];
			}
		}
		internal static int ReadInt(DataRow row, Field field)
		{
			// When the type check fails, CheckType's result is returned and the method returns 0
			// without reading the row. ReadColor does the same and returns Color.Empty.
			if (ArgumentValidation.CheckType(typeof(int), field.Type, "Field"))
			{
				return ReadInt(row, field.Name);
			}
			return 0;
		}
		/// <summary>
		/// A stored NULL reads back as 0. This matches the foreign key rule, where 0 is written as
		/// NULL.
		/// </summary>
		internal static int ReadInt(DataRow row, string fieldName)
		{
			if (row[fieldName] == DBNull.Value)
			{ // return zero for null value
				return 0;
			}
			else
			{ // cast to int
				return (int)row[fieldName];
			}
		}
		internal static short ReadShortInt(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(short), field.Type, "Field");
			if (row[field.Name] == DBNull.Value)
			{ // return zero for null value
				return 0;
			}
			else
			{ // cast to short
				return (short)row[field.Name];
			}
		}
		internal static long ReadLong(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(long), field.Type, "Field");
			if (row[field.Name] == DBNull.Value)
			{ // return zero for null value
				return 0;
			}
			else
			{ // cast to long
				return (long)row[field.Name];
			}
		}
		internal static decimal ReadDecimal(DataRow row, string fieldName)
		{
			decimal returnVal;
			if (row[fieldName] == DBNull.Value)
			{ // return zero for null value
				returnVal = 0;
			}
			else
			{ // cast to decimal
				returnVal = (decimal)row[fieldName];
			}
			return returnVal;
		}
		internal static decimal ReadDecimal(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(decimal), field.Type, "Field");
			return ReadDecimal(row, field.Name);
		}
		internal static DateTime ReadDateTime(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(DateTime), field.Type, "Field");
			if (row[field.Name] == DBNull.Value)
			{
				return NullDate;
			}
			else
			{	// SQL date range Jan 1, 1753 through Dec 31, 9999.
				return (DateTime)row[field.Name];
			}
		}
		internal static TimeSpan ReadTime(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(TimeSpan), field.Type, "Field");
			if (row[field.Name] == DBNull.Value)
			{
				return NullTime;
			}
			else
			{
				// This reverses the BaseDate offset used by the time writers.
				return ((DateTime)row[field.Name]).Subtract(BaseDate);
			}
		}
		internal static byte[] ReadTimeStamp(DataRow row, Field field)
		{	// this version isn't working! (throws on cast), we're going to smash the timestamp value
			// No row data is read here. Every call returns a new one-byte array.
			return new byte[1];
		}
		internal static Guid ReadGuid(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(Guid), field.Type, "Field");
			if (row[field.Name] == DBNull.Value)
			{
				return Guid.Empty;
			}
			else
			{
				return (Guid)row[field.Name];
			}
		}
		internal static byte[] ReadBinary(DataRow row, Field field)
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
		internal static System.Drawing.Image ReadImage(DataRow row, Field field)
		{
			ArgumentValidation.CheckType(typeof(System.Drawing.Image), field.Type, "Field");
			if (row[field.Name] == DBNull.Value)
			{
				return null;
			}
			else
			{
				Image reply = null;
				byte[] rowImage = (byte[])row[field.Name];
				// A zero-length blob gives back null, the same result as DBNull.
				if (rowImage.Length > 0)
				{
					MemoryStream ms = new MemoryStream(rowImage);
					reply = Image.FromStream(ms);
				}
				return reply;
			}
		}
		internal static System.Drawing.Image ReadImage(DataRow row, string fieldName)
		{
			if (row[fieldName] == DBNull.Value)
			{
				return null;
			}
			else
			{
				Image reply = null;
				byte[] rowImage = (byte[])row[fieldName];
				if (rowImage.Length > 0)
				{
					MemoryStream ms = new MemoryStream(rowImage);
					reply = Image.FromStream(ms);
				}
				return reply;
			}
		}
		internal static Color ReadColor(DataRow row, Field field)
		{
			if (ArgumentValidation.CheckType(typeof(System.Drawing.Color), field.Type, "Field"))
			{
				if (row[field.Name] == DBNull.Value)
				{
					return Color.Empty;
				}
				else
				{
					return Color.FromArgb((int)row[field.Name]);
				}
			}
			return Color.Empty;

		}
		/// <summary>
		/// Only string, double, int, DateTime, TimeSpan and decimal are supported. Any other type
		/// goes to Fail and returns an empty string if that call returns.
		/// </summary>
		internal static string ReadStringFormatted(DataRow row, Field field)
		{
			string reply = string.Empty;
			if (field.Type == typeof(string))
			{
				reply = ReadString(row, field);
			}
			else if (field.Type == typeof(double))
			{
				reply = Formatter.FormatDouble(ReadDouble(row, field));
			}
			else if (field.Type == typeof(int))
			{
				reply = Formatter.FormatInteger(ReadInt(row, field));
			}
			else if (field.Type == typeof(DateTime))
			{
				reply = Formatter.FormatDateTime(ReadDateTime(row, field));
			}
			else if (field.Type == typeof(TimeSpan))
			{
				reply = Formatter.FormatTime(ReadTime(row, field));
			}
			else if (field.Type == typeof(decimal))
			{
				reply = Formatter.FormatDecimal(ReadDecimal(row, field));
			}
			else
			{
				ArgumentValidation.Fail(String.Format("Unexpected field type {0} for field {1}.", field.Type.ToString(), field.CompoundName));
			}
			return reply;
		}
		
		#endregion

		#region WriteToRowMethods

		internal static void Write(DataRow row, string fieldName, string value)
		{
			row[fieldName] = value;
		}
		/// <summary>
		/// Unlike the parameter setter, this does not replace a null value with an empty string; a
		/// null value throws on Length.
		/// </summary>
		internal static void Write(DataRow row, Field field, string value)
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
		internal static void Write(DataRow row, Field field, bool value)
		{
			if (ArgumentValidation.CheckType(typeof(bool), field.Type, "Field"))
			{
				row[field.Name] = value;
			}
		}
		internal static void Write(DataRow row, Field field, double value)
		{
			if (ArgumentValidation.CheckType(typeof(double), field.Type, "Field"))
			{
				row[field.Name] = value;
			}
		}
		internal static void Write(DataRow row, Field field, int value)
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
		internal static void Write(DataRow row, Field field, short value)
		{
			if (ArgumentValidation.CheckType(typeof(short), field.Type, "Field"))
			{
				row[field.Name] = value;
			}
		}
		internal static void Write(DataRow row, Field field, long value)
		{
			if (ArgumentValidation.CheckType(typeof(long), field.Type, "Field"))
			{
				row[field.Name] = value;
			}
		}
		internal static void Write(DataRow row, Field field, decimal value)
		{
			if (ArgumentValidation.CheckType(typeof(decimal), field.Type, "Field"))
			{	
				row[field.Name] = value;
			}
		}
		internal static void Write(DataRow row, Field field, DateTime value)
		{	// SQL date range 1/1/1753 - 12/31/9998.
			if (ArgumentValidation.CheckType(typeof(DateTime), field.Type, "Field"))
			{
				if (value <= NullDate)
				{
					if (field.AllowDBNull)
					{
						row[field.Name] = DBNull.Value;	// null
					}
					else
					{	// can't allow header header time to be a null date, bump it up to minimum date
						row[field.Name] = MinDate;
					}
				}
				else if (value < MinDate)	// check for invalid date
				{
					row[field.Name] = MinDate;
				}
				else if (value > MaxDate)	// check for invalid date
				{
					row[field.Name] = MaxDate;
				}
				else						// valid date
				{
					row[field.Name] = value;
				}
			}
		}
		internal static void Write(DataRow row, Field field, TimeSpan value)
		{
			if (ArgumentValidation.CheckType(typeof(TimeSpan), field.Type, "Field"))
			{
				// Here null is stored only for exactly NullTime. Any other value goes through
				// BaseDate + value.
				if (field.AllowDBNull && value == NullTime)
				{
					row[field.Name] = DBNull.Value;
				}
				else
				{
					row[field.Name] = BaseDate + value;
				}
			}
		}
		internal static void Write(DataRow row, Field field, System.Drawing.Image value)
		{	// images are stored as JPEG or some other similar format (almost always super small)
			if (ArgumentValidation.CheckType(typeof(System.Drawing.Image), field.Type, "Field"))
			{
				if (field.AllowDBNull && value == null)
				{
					row[field.Name] = DBNull.Value;
				}
				else
				{
					if (value != null)
					{
						// read the internal array of the stream directly
						System.IO.MemoryStream stream = new System.IO.MemoryStream();
						value.Save(stream, ImageFormat.Jpeg);
						row[field.Name] = stream.GetBuffer();
						stream.Close();
					}
					else
					{
						ArgumentValidation.CheckNull(value, "value");
					}
				}
			}
		}
		internal static void Write(DataRow row, Field field, Color value)
		{
			if (ArgumentValidation.CheckType(typeof(System.Drawing.Color), field.Type, "Field"))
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

		#region WriteToResultsetMethods

		internal static void Write(ResultsetWrapper resultset, Field field, string value)
		{
			if (ArgumentValidation.CheckType(typeof(string), field.Type, "Field"))
			{
				IsDirty = true;
				if (field.Length > 0 && value.Length > field.Length)
				{
					value = value.Substring(0, field.Length);
				}
				resultset.SetString(field, value);
			}
		}
		internal static void Write(ResultsetWrapper resultset, Field field, bool value)
		{
			if (ArgumentValidation.CheckType(typeof(bool), field.Type, "Field"))
			{
				IsDirty = true;
				resultset.SetBoolean(field, value);
			}
		}
		internal static void Write(ResultsetWrapper resultset, Field field, double value)
		{
			if (ArgumentValidation.CheckType(typeof(double), field.Type, "Field"))
			{
				IsDirty = true;
				resultset.SetDouble(field, value);
			}
		}
		internal static void Write(ResultsetWrapper resultset, Field field, int value)
		{
			if (ArgumentValidation.CheckType(typeof(int), field.Type, "Field"))
			{
				IsDirty = true;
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
		internal static void Write(ResultsetWrapper resultset, Field field, short value)
		{
			if (ArgumentValidation.CheckType(typeof(short), field.Type, "Field"))
			{
				IsDirty = true;
				resultset.SetInt16(field, value);
			}
		}
		internal static void Write(ResultsetWrapper resultset, Field field, long value)
		{
			if (ArgumentValidation.CheckType(typeof(long), field.Type, "Field"))
			{
				IsDirty = true;
				resultset.SetInt64(field, value);
			}
		}
		internal static void Write(ResultsetWrapper resultset, Field field, decimal value)
		{
			if (ArgumentValidation.CheckType(typeof(decimal), field.Type, "Field"))
			{
				IsDirty = true;
				resultset.SetDecimal(field, value);
			}
		}
		internal static void Write(ResultsetWrapper resultset, Field field, DateTime value)
		{	// SQL date range 1/1/1753 - 12/31/9998.
			if (ArgumentValidation.CheckType(typeof(DateTime), field.Type, "Field"))
			{
				IsDirty = true;
				if (value <= NullDate)
				{
					if (field.AllowDBNull)
					{
						resultset.SetValue(field, SqlDateTime.Null);	// null
					}
					else
					{	// can't allow a null date, bump it up to minimum date
						resultset.SetDateTime(field, MinDate);
					}
				}
				else if (value < MinDate)	// check for invalid date
				{
					resultset.SetDateTime(field, MinDate);
				}
				else if (value > MaxDate)	// check for invalid date
				{
					resultset.SetDateTime(field, MaxDate);
				}
				else						// valid date
				{
					resultset.SetDateTime(field, value);
				}
			}
		}
		internal static void Write(ResultsetWrapper resultset, Field field, TimeSpan value)
		{
			if (ArgumentValidation.CheckType(typeof(TimeSpan), field.Type, "Field"))
			{
				IsDirty = true;
				if (field.AllowDBNull && value == NullTime)
				{
					resultset.SetValue(field, SqlDateTime.Null);
				}
				else
				{
					resultset.SetDateTime(field, BaseDate + value);
				}
			}
		}
		internal static void Write(ResultsetWrapper resultset, Field field, System.Drawing.Image value)
		{	// images are stored as JPEG
			if (ArgumentValidation.CheckType(typeof(System.Drawing.Image), field.Type, "Field"))
			{
				IsDirty = true;
				if (field.AllowDBNull && value == null)
				{
					resultset.SetValue(field, SqlBytes.Null);
				}
				else
				{
					if (value != null)
					{
						// read the internal array of the stream directly
						System.IO.MemoryStream stream = new System.IO.MemoryStream();
						value.Save(stream, ImageFormat.Jpeg);
						// The stream is closed only after the buffer has been taken, because
						// GetBuffer cannot be called on a closed stream. The whole buffer length,
						// including any unused tail, is written.
						byte[] buffer = stream.GetBuffer();
						stream.Close();
						resultset.SetBytes(field, 0, buffer, 0, buffer.Length);
					}
					else
					{
						ArgumentValidation.CheckNull(value, "value");
					}
				}
			}
		}
		internal static void Write(ResultsetWrapper resultset, Field field, byte[] value)
		{
			if (ArgumentValidation.CheckType(typeof(byte[]), field.Type, "Field"))
			{
				IsDirty = true;
				if (field.AllowDBNull && value == null)
				{
					resultset.SetValue(field, SqlBytes.Null);
				}
				else
				{
					if (value != null)
					{
						resultset.SetBytes(field, 0, value, 0, value.Length);
					}
					else
					{
						ArgumentValidation.CheckNull(value, "value");
					}
				}
			}
		}
		/// <summary>
		/// Colours are stored as an ARGB integer. Color.Empty becomes NULL only on nullable
		/// columns, and otherwise is stored as its ARGB value, which is 0.
		/// </summary>
		internal static void Write(ResultsetWrapper resultset, Field field, Color value)
		{
			if (ArgumentValidation.CheckType(typeof(System.Drawing.Color), field.Type, "Field"))
			{
				IsDirty = true;
				if (field.AllowDBNull && value == Color.Empty)
				{
					resultset.SetValue(field, SqlInt32.Null);
				}
				else
				{
					resultset.SetInt32(field, value.ToArgb());
				}
			}
		}

		#endregion

		#region ReadFromResultsetMethods
		internal static string ReadString(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(string), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{
				return String.Empty;
			}
			else
			{
				return resultset.GetValue(field).ToString();
			}
		}
		internal static bool ReadBoolean(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(bool), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{
				return false;
			}
			else
			{
				return (bool)resultset.GetValue(field);
			}
		}
		internal static double ReadDouble(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(double), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{
				return 0;
			}
			else
			{
				return (double)resultset.GetValue(field);
			}
		}
		internal static int ReadInt(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(int), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{ // return zero for null value
				return 0;
			}
			else
			{ // cast to int
				return (int)resultset.GetValue(field);
			}
		}
		internal static short ReadShortInt(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(short), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{ // return zero for null value
				return 0;
			}
			else
			{ // cast to short
				return (short)resultset.GetValue(field);
			}
		}
		internal static long ReadLong(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(long), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{ // return zero for null value
				return 0;
			}
			else
			{ // cast to long
				return (long)resultset.GetValue(field);
			}
		}
		internal static decimal ReadDecimal(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(decimal), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{ // return zero for null value
				return 0;
			}
			else
			{ // cast to decimal
				return (decimal)resultset.GetValue(field);
			}
		}
		internal static DateTime ReadDateTime(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(DateTime), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{
				return NullDate;
			}
			else
			{	// SQL date range Jan 1, 1753 through Dec 31, 9999.
				return (DateTime)resultset.GetValue(field);
			}
		}
		internal static TimeSpan ReadTime(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(TimeSpan), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{ // return the null time for null value
				return NullTime;
			}
			else
			{
				return ((DateTime)resultset.GetValue(field)).Subtract(BaseDate);
			}
		}
		internal static byte[] ReadTimeStamp(ResultsetWrapper resultset, Field field)
		{	// this version isn't working! (throws on cast), we're going to smash the timestamp value
			return new byte[1];
		}
		internal static Guid ReadGuid(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(Guid), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{ // return null value
				return Guid.Empty;
			}
			else
			{
				return (Guid)resultset.GetValue(field);
			}
		}
		internal static byte[] ReadBinary(ResultsetWrapper resultset, Field field)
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
		internal static System.Drawing.Image ReadImage(ResultsetWrapper resultset, Field field)
		{
			ArgumentValidation.CheckType(typeof(System.Drawing.Image), field.Type, "Field");
			if (resultset.GetValue(field) == DBNull.Value)
			{
				return null;
			}
			else
			{
				Image reply = null;
				byte[] rowImage = (byte[])resultset.GetValue(field);
				if (rowImage.Length > 0)
				{
					MemoryStream ms = new MemoryStream(rowImage);
					reply = Image.FromStream(ms);
				}
				return reply;
			}
		}
		internal static Color ReadColor(ResultsetWrapper resultset, Field field)
		{
			if (ArgumentValidation.CheckType(typeof(System.Drawing.Color), field.Type, "Field"))
			{
				if (resultset.GetValue(field) == DBNull.Value)
				{
					return Color.Empty;
				}
				else
				{
					return Color.FromArgb((int)resultset.GetValue(field));
				}
			}
			return Color.Empty;
		}
		internal static string ReadStringFormatted(ResultsetWrapper resultset, Field field)
		{
			string reply = string.Empty;
			if (field.Type == typeof(string))
			{
				reply = ReadString(resultset, field);
			}
			else if (field.Type == typeof(double))
			{
				reply = Formatter.FormatDouble(ReadDouble(resultset, field));
			}
			else if (field.Type == typeof(int))
			{
				reply = Formatter.FormatInteger(ReadInt(resultset, field));
			}
			else if (field.Type == typeof(DateTime))
			{
				reply = Formatter.FormatDateTime(ReadDateTime(resultset, field));
			}
			else if (field.Type == typeof(TimeSpan))
			{
				reply = Formatter.FormatTime(ReadTime(resultset, field));
			}
			else if (field.Type == typeof(decimal))
			{
				reply = Formatter.FormatDecimal(ReadDecimal(resultset, field));
			}
			else
			{
				ArgumentValidation.Fail(String.Format("Unexpected field type {0} for field {1}.", field.Type.ToString(), field.CompoundName));
			}
			return reply;
		}


		#endregion

		#region DataSetMethods

		/// <summary>
		/// retrieves the first table from the data set or null if there is none
		/// </summary>
		/// <param name="dataSet"></param>
		/// <returns></returns>
		internal static DataTable GetSingleTable(DataSet dataSet)
		{
			ArgumentValidation.CheckNull(dataSet, "dataSet");
			DataTable dataTable = null;
			if (dataSet.Tables.Count > 0)
			{
				dataTable = dataSet.Tables[0];
			}
			return dataTable;
		}
		internal static DataTable GetTable(DataSet dataSet, int tableIndex)
		{
			ArgumentValidation.CheckNull(dataSet, "dataSet");
			DataTable dataTable = null;
			// An index outside the range returns null instead of throwing.
			if (tableIndex >= 0 && tableIndex < dataSet.Tables.Count)
			{
				dataTable = dataSet.Tables[tableIndex];
			}
			return dataTable;
		}
		/// <summary>
		/// gets a view for the first table in a dataset, retuns null if dataset has no tables
		/// </summary>
		/// <param name="dataSet"></param>
		/// <returns></returns>
		internal static DataView GetSingleView(DataSet dataSet)
		{
			ArgumentValidation.CheckNull(dataSet, "dataSet");
			DataTable dataTable = GetSingleTable(dataSet);
			if (dataTable != null)
			{	
				return dataTable.DefaultView;
			}
			return null;
		}
		/// <summary>
		/// gets a single row if there are exactly 1 rows in a single row data set
		/// </summary>
		/// <param name="dataSet"></param>
		/// <returns></returns>
		internal static DataRow GetSingleRow(DataSet dataSet)
		{
			ArgumentValidation.CheckNull(dataSet, "dataSet");
			DataRow row = null;
			DataTable dataTable = GetSingleTable(dataSet);
			// When the table has zero rows or more than one row, the result is null.
			if (dataTable != null && dataTable.Rows.Count == 1)
			{
				row = dataTable.Rows[0];
			}
			return row;
		}
		/// <summary>
		/// returns the first row from the table
		/// </summary>
		/// <param name="dataSet"></param>
		/// <returns></returns>
		internal static DataRow GetFirstRow(DataSet dataSet)
		{
			ArgumentValidation.CheckNull(dataSet, "dataSet");
			DataRow row = null;
			DataTable dataTable = GetSingleTable(dataSet);
			if (dataTable != null && dataTable.Rows.Count >= 1)
			{
				row = dataTable.Rows[0];
			}
			return row;
		}
		
		#endregion

		#region TableSchemaAdapter
		internal static void AddColumn(DataTable table, Field field)
		{
			// Column types follow the storage forms used by the writers: a TimeSpan is held as a
			// DateTime, an Image as bytes and a Color as an ARGB integer.
			Type localType = field.Type;

			// these 3 types must be converted
			if (field.Type == typeof(TimeSpan))
			{
				localType = typeof(DateTime);
			}
			if (field.Type == typeof(System.Drawing.Image))
			{	// images are converted to bytes, which is the only suitable object type
				localType = typeof(byte[]);
			}
			if (field.Type == typeof(System.Drawing.Color))
			{
				localType = typeof(int);
			}
			// add the column
			DataColumn column = table.Columns.Add(field.Name, localType);
			// create a default value of the appropriate type
			if (field.Type == typeof(int))
			{
				column.DefaultValue = 0;
			}
			else if (field.Type == typeof(bool))
			{
				column.DefaultValue = false;
			}
			else if (field.Type == typeof(decimal))
			{
				column.DefaultValue = 0m;
			}
			else if (field.Type == typeof(double))
			{
				// This boxes an int 0 for a double column, and DataColumn converts it to the
				// column type.
				column.DefaultValue = 0;
			}
			else if (field.Type == typeof(string))
			{
				column.DefaultValue = string.Empty;
			}
		}
		internal static void AddColumn(DataTable table, Field field, int defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name, field.Type);
			column.DefaultValue = defaultValue;
		}
		internal static void AddColumn(DataTable table, Field field, bool defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name, field.Type);
			column.DefaultValue = defaultValue;
		}
		internal static void AddColumn(DataTable table, Field field, string defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name, field.Type);
			column.DefaultValue = defaultValue;
		}
		internal static void AddColumn(DataTable table, Field field, DateTime defaultValue)
		{	// SQL date range 1/1/1753 - 12/31/9998.
			DataColumn column = table.Columns.Add(field.Name, field.Type);
			column.DefaultValue = defaultValue;
		}
		internal static void AddColumn(DataTable table, Field field, TimeSpan defaultValue)
		{
			// The default is offset from BaseDate, so ReadTime gives the same span back.
			DataColumn column = table.Columns.Add(field.Name, typeof(DateTime));
			column.DefaultValue = BaseDate.Add(defaultValue);
		}
		internal static void AddColumn(DataTable table, Field field, decimal defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name, field.Type);
			column.DefaultValue = defaultValue;
		}
		internal static void AddColumn(DataTable table, Field field, double defaultValue)
		{
			DataColumn column = table.Columns.Add(field.Name, field.Type);
			column.DefaultValue = defaultValue;
		}
		internal static void AddColumn(DataTable table, Field field, Color defaultValue)
		{
			// field.Type is Color here, and as in the other AddColumn it is held in an int column
			// with an int default.
			DataColumn column = table.Columns.Add(field.Name, typeof(int));
			column.DefaultValue = defaultValue.ToArgb();
		}
		
		#endregion

		#region TableJoinMethods

		/// <summary>
		/// Returns a new table with one row for each distinct group value. The first raw row for
		/// each group supplies every non-summed column. For later rows in the same group, only the
		/// int, decimal and double fields in sumFields are added to the totals; fields of any other
		/// type keep the first row's value. An empty raw table yields an empty clone.
		/// </summary>
		internal static DataTable GroupBy(DataTable rawTable, Field groupField, params Field[] sumFields)
		{
			//  create a dictionary based on the group field for easy look up
			Dictionary<object, DataRow> dictionary = new Dictionary<object,DataRow>();
			//  create and clone the raw table to use as the new group table
			DataTable table = rawTable.Clone();
			//  now enumerate the rows in the raw table
			DataRow newRow, currentRow;
			foreach (DataRow rawRow in rawTable.Rows)
			{
				//  if the row contains a group value that is not one of the rows in the new table
				if (!dictionary.ContainsKey(rawRow[groupField.Name]))
				{	//  add the new row to the table
					newRow = table.Rows.Add(rawRow.ItemArray);
					//  add it to the dictionary, key is the group field, data is the row
					dictionary.Add(newRow[groupField.Name], newRow);
				}
				else //  update the existing row to reflect a new summation
				{
					currentRow = dictionary[rawRow[groupField.Name]];
					foreach (Field field in sumFields)
					{
						if (field.Type == typeof(int))
						{
							// A null on either side is read as 0. For example, totals of 5, null
							// and 3 give 8.
							Write(currentRow, field, ReadInt(currentRow, field) + ReadInt(rawRow, field));
						}
						else if (field.Type == typeof(decimal))
						{
							Write(currentRow, field, ReadDecimal(currentRow, field) + ReadDecimal(rawRow, field));
						}
						else if (field.Type == typeof(double))
						{
							Write(currentRow, field, ReadDouble(currentRow, field) + ReadDouble(rawRow, field));
						}
					}
				}
			}
			return table;
		}
		/// <summary>
		/// merges the data of 2 tables into a single dataset
		/// </summary>
		/// <param name="parentTable"></param>
		/// <param name="childTable"></param>
		/// <param name="parentField"></param>
		/// <param name="childField"></param>
		/// <returns></returns>
		internal static DataSet MergeTables(DataTable parentTable, DataTable childTable, Field parentField, Field childField)
		{	// the tables are already associated with their current datasets and their names
			// can't be changed there, so the datasets are cleared before the new relation is built
			parentTable.DataSet.Tables.Clear();
			parentTable.TableName = "Table";
			if (childTable.DataSet != null)
			{
				childTable.DataSet.Tables.Clear();
			}
			childTable.TableName = "Table1";

			DataSet setWithRelation = new DataSet()
				{
					Tables = { parentTable, childTable },
					Relations = { { parentTable.Columns[parentField.Name], childTable.Columns[childField.Name] } }
				};

			return setWithRelation;
		}
		/// <summary>
		/// Performs the join in memory on copies of both tables, so the caller's tables are never
		/// modified. Columns found only in the right table are appended to the left copy, and
		/// matching right values are copied into each left row. The result is a data set whose only
		/// table is named "Table". The two join field arrays are paired by index, and the right
		/// array must be at least as long as the left one.
		/// </summary>
		internal static DataSet CreateTableJoin(TableJoinType joinType, DataTable leftTable, DataTable rightTable, 
			Field[] leftTableJoinFields, Field[] rightTableJoinFields)
		{
			DataSet joinSet = new DataSet();
			DataTable table1a = leftTable.Copy();
			DataTable table2a = rightTable.Copy();

			table1a.TableName = "Table";
			table2a.TableName = "Table1";
			joinSet.Tables.Add(table1a);
			joinSet.Tables.Add(table2a);

			// create a list of the columns that are unique to the right table
			List<string> uniqueColumns = new List<string>();
			// now add the unique columns to the new table (left table)
			foreach (DataColumn column in table2a.Columns)
			{	// add the new column (columns already in the left table are skipped)
				if (!table1a.Columns.Contains(column.ColumnName))
				{
					table1a.Columns.Add(column.ColumnName, column.DataType);
					uniqueColumns.Add(column.ColumnName);
				}
			}
			// get the join fields from the arguments
			DataColumn[] parentFields = new DataColumn[leftTableJoinFields.Length];
			DataColumn[] childFields = new DataColumn[rightTableJoinFields.Length];
			for (int fields = 0; fields < leftTableJoinFields.Length; fields++)
			{
				parentFields[fields] = table1a.Columns[leftTableJoinFields[fields].Name];
				childFields[fields] = table2a.Columns[rightTableJoinFields[fields].Name];
			}
			// now that all the columns have been added, create a fake* relationship
			// * name for this relationship isn't important because it's the only reference in the dataset
			table1a.ParentRelations.Add("", childFields, parentFields, false);
			// enumerate the right rows, an iterate thru their children in the left set
			DataRow newRow;
			DataRow[] childRows;
			foreach (DataRow rightRow in table2a.Rows)
			{	// find the child rows in the left table
				// ParentRelations[0] is always this relation because it is the only relation added
				// to table1a.
				childRows = rightRow.GetChildRows(table1a.ParentRelations[0]);
				// if its an outer join then add all the right data to a new row
				if (joinType == TableJoinType.OuterJoin && childRows.Length == 0)
				{
					// Rows appended here have a parent, so the Join pass below keeps them. That
					// pass only runs for Join, which never reaches this branch anyway.
					newRow = table1a.NewRow();
					foreach (DataColumn column in table2a.Columns)
					{
						newRow[column.ColumnName] = rightRow[column.ColumnName];
					}
					table1a.Rows.Add(newRow);
				}
				else
				{	// if join is not an outer join then iterate thru results
					// Only the columns unique to the right table are copied into matched rows.
					// Same-named columns keep the left table's value.
					foreach (DataRow childRow in childRows)
					{	// and iterate thru the unique columns as well 
						foreach (string columnName in uniqueColumns)
						{	// add the right column to the left row
							childRow[columnName] = rightRow[columnName];
						}
					}
				}
			}
			// remove rows without child reference if its an equijoin
			if (joinType == TableJoinType.Join)
			{
				foreach (DataRow leftRow in table1a.Select())
				{
					if (leftRow.GetParentRow(table1a.ParentRelations[0]) == null)
					{
						leftRow.Delete();
					}
				}
			}
			// make changes permanent
			table1a.AcceptChanges();
			// get rid of the fake relationship, not doing so throws
			table1a.ParentRelations.Clear();
			// get rid of the right table in the dataset
			joinSet.Tables.Remove(table2a);
			return joinSet;
		}
		#endregion
	}
}
