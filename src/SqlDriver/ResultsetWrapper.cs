/*
 * Wraps a SQL Server Compact result set that is opened directly on one table through its primary
 * key index, so callers can seek rows by key, walk them, insert, update, delete, and read or write
 * columns by Field. Each typed setter and getter goes to a pending new record while one exists and
 * otherwise to the result set's current row. CreateNewRecord starts a pending record and
 * SaveNewRecord inserts it and clears it. Writes set Sql.IsDirty. A SqlCeException from a write is
 * logged and passed to ExecuteFailed subscribers, and the method returns false. Dispose closes the
 * result set, after which IsClosed reports true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlServerCe;
using TORSATRA.Framework.Schema;
using TORSATRA.Framework;

namespace TORSATRA.SqlDriver
{
    internal class ResultsetWrapper : IDisposable
    {
        /// <summary>
        /// Raised by RaiseExecuteFailedEvent after a SqlCeException in a create, save, update or
        /// delete. Handlers receive the exception message and native error code.
        /// </summary>
        public event ExecuteFailedHandler ExecuteFailed;

        private SqlCeResultSet resultset;
        /// <summary>
        /// Pending row from CreateNewRecord. It is non-null only between that call and a successful
        /// insert in SaveNewRecord, and while it is set every SetX and GetX call uses it instead of
        /// the current row.
        /// </summary>
        private SqlCeUpdatableRecord record;
        /// <summary>
        /// Taken from the constructor's field list; if several fields are primary key members, the
        /// last one wins. It supplies the table name, the index name and the new key read in
        /// SaveNewRecord.
        /// </summary>
        private Field primaryKeyField;
        /// <summary>
        /// Only fields listed here can be resolved by GetOrdinal.
        /// </summary>
        private List<Field> fields = new List<Field>();


        /// <summary>
        /// At least one field must be a primary key member, because its table name and name are
        /// read below without a null check.
        /// </summary>
        public ResultsetWrapper(ConnectionWrapper connectionWrapper, params Field[] fields)
        {
            foreach (Field field in fields)
            {
                if (field.IsPrimaryKeyMember)
                {
                    primaryKeyField = field;
                }
                this.fields.Add(field);
            }

            CommandWrapper command = new CommandWrapper("", connectionWrapper);
            // TableDirect opens the whole table by name without a SQL statement. IndexName orders
            // the rows by that index and lets Seek look up by key. For table Orders and key field
            // Id, the index name becomes PK_ORDERS_ID, so the schema's primary key index must be
            // named that way.
            command.Command.CommandText = this.primaryKeyField.TableName;
            command.Command.CommandType = System.Data.CommandType.TableDirect;
            command.Command.IndexName = string.Format("PK_{0}_{1}",
                this.primaryKeyField.TableName.ToUpper(), this.primaryKeyField.Name.ToUpper());
            // Updatable allows Insert, Update and Delete through this result set, and Scrollable
            // allows ReadFirst, ReadLast and ReadRelative.
            resultset = command.Command.ExecuteResultSet(ResultSetOptions.Updatable | ResultSetOptions.Scrollable);

        }


        #region IDisposable Members

        /// <summary>
        /// Calling this again does nothing, because the reference is cleared after the first
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            if (resultset != null)
            {
                if (!resultset.IsClosed)
                {
                    resultset.Close();
                }
                resultset.Dispose();
                resultset = null;
            }
        }

        #endregion


        /// <summary>
        /// Logs the exception first and then lets handlers inspect the args. Any Action a handler
        /// sets on the args is what gets returned.
        /// </summary>
        private ExecuteFailedEventArgs.ExecuteAction RaiseExecuteFailedEvent(SqlCeException e)
        {

            EventManager.LogException(e);
            ExecuteFailedEventArgs args = new ExecuteFailedEventArgs(e.Message, e.NativeError);
            if (ExecuteFailed != null)
            {
                ExecuteFailed(this, args);
            }
            return args.Action;
        }

        /// <summary>
        /// Reports true both after Dispose, when the result set is null, and when the result set
        /// has been closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                bool isClosed = true;
                if (resultset != null)
                {
                    isClosed = resultset.IsClosed;
                }
                return isClosed;

            }

        }


        internal bool SeekRecord(int recordID)
        {
            bool foundRecord = false;
            // The seek runs against the primary key index chosen in the constructor, so recordID
            // is matched against the key column. Seek only positions the cursor, and Read then
            // moves onto the matching row so its values can be read. The value returned is the
            // Seek result, not the result of Read.
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                foundRecord = this.resultset.Seek(DbSeekOptions.FirstEqual, recordID);
                this.resultset.Read();
            }
            return foundRecord;
        }


        internal bool ReadFirst()
        {
            bool foundRecord = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                foundRecord = this.resultset.ReadFirst();
            }
            return foundRecord;
        }

        internal bool ReadNext()
        {
            bool foundRecord = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                // Moves one row forward from the current position and returns false once it passes
                // the last row.
                foundRecord = this.resultset.ReadRelative(1);
            }
            return foundRecord;
        }



        internal bool CreateNewRecord()
        {
            bool success = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                try
                {
                    // From here until SaveNewRecord succeeds, setters and getters address this
                    // unsaved record, not the current row.
                    this.record = this.resultset.CreateRecord();
                    Sql.IsDirty = true;
                    success = true;
                }
                catch (SqlCeException e)
                {
                    RaiseExecuteFailedEvent(e);
                }
            }
            return success;
        }

        internal bool SaveNewRecord(out int entityID)
        {
            bool success = false;
            entityID = 0;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset")
                && ArgumentValidation.CheckNull(this.record, "this.record")
                && ArgumentValidation.CheckNull(primaryKeyField, "this.primaryKeyField"))
            {

                try
                {
                    // The order matters. The record is cleared right after the insert so that
                    // later setters and getters go back to the result set's rows. ReadLast then
                    // moves to the last row in primary key index order, and the key is read there;
                    // that is the new row's key only when that key sorts last. The key column must
                    // hold an int for the cast to work. If a SqlCeException is thrown before the
                    // key is read, entityID stays 0 and false is returned.
                    this.resultset.Insert(this.record);
                    this.record = null;
                    this.resultset.ReadLast();
                    entityID = (int)this.resultset[this.GetOrdinal(primaryKeyField)];
                    Sql.IsDirty = true;
                    this.Update();
                    success = true;
                }
                catch (SqlCeException e)
                {
                    RaiseExecuteFailedEvent(e);
                }
            }
            return success;
        }


        internal bool Update()
        {
            bool success = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                try
                {
                    // Commits the values written through the setters to the current row.
                    this.resultset.Update();
                    Sql.IsDirty = true;
                    success = true;
                }
                catch (SqlCeException e)
                {
                    RaiseExecuteFailedEvent(e);
                }
            }

            return success;
        }

        /// <summary>
        /// Resolves the column position by name from the result set. A field that was not passed to
        /// the constructor goes to ArgumentValidation.Fail, and if that returns, ordinal 0 is used,
        /// which is the first column.
        /// </summary>
        private int GetOrdinal(Field field)
        {
            int ordinal = 0;
            if (this.fields.Contains(field))
            {
                ordinal = this.resultset.GetOrdinal(field.Name);
            }
            else
            {
                ArgumentValidation.Fail("Field {0} not found in field list.", field.Name);
            }

            return ordinal;
        }

        internal bool Delete()
        {
            bool success = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                try
                {
                    // Removes the row the cursor is on, for example the row positioned by
                    // SeekRecord.
                    this.resultset.Delete();
                    Sql.IsDirty = true;
                    success = true;
                }
                catch (SqlCeException e)
                {
                    RaiseExecuteFailedEvent(e);
                }
                
            }
            return success;
        }

        /// <summary>
        /// Every setter below routes the same way. A pending record from CreateNewRecord takes the
        /// value; otherwise the current row of the result set takes it, and Update is then needed
        /// to store it.
        /// </summary>
        public void SetValue(Field field, object value)
        {
            if (this.record != null)
            {
                this.record.SetValue(this.GetOrdinal(field), value);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetValue(this.GetOrdinal(field), value);
                }
            }
        }


        public void SetString(Field field, string value)
        {
            if (this.record != null)
            {
                this.record.SetString(this.GetOrdinal(field), value);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetString(this.GetOrdinal(field), value);
                }
            }
        }

        public void SetBoolean(Field field, bool value)
        {
            if (this.record != null)
            {
                this.record.SetBoolean(this.GetOrdinal(field), value);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetBoolean(this.GetOrdinal(field), value);
                }
            }
        }

        public void SetDouble(Field field, double value)
        {
            if (this.record != null)
            {
                this.record.SetDouble(this.GetOrdinal(field), value);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetDouble(this.GetOrdinal(field), value);
                }
            }
        }

        public void SetInt32(Field field, int value)
        {
            if (this.record != null)
            {
                this.record.SetInt32(this.GetOrdinal(field), value);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetInt32(this.GetOrdinal(field), value);
                }
            }
        }

        public void SetInt16(Field field, Int16 value)
        {
            if (this.record != null)
            {
                this.record.SetInt16(this.GetOrdinal(field), value);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetInt16(this.GetOrdinal(field), value);
                }
            }
        }

        public void SetInt64(Field field, Int64 value)
        {
            if (this.record != null)
            {
                this.record.SetInt64(this.GetOrdinal(field), value);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetInt64(this.GetOrdinal(field), value);
                }
            }
        }

        public void SetDecimal(Field field, decimal value)
        {
            if (this.record != null)
            {
                this.record.SetDecimal(this.GetOrdinal(field), value);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetDecimal(this.GetOrdinal(field), value);
                }
            }
        }

        public void SetDateTime(Field field, DateTime value)
        {
            if (this.record != null)
            {
                this.record.SetDateTime(this.GetOrdinal(field), value);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetDateTime(this.GetOrdinal(field), value);
                }
            }
        }

        /// <summary>
        /// dataIndex is the offset within the column's data where writing starts, and length bytes
        /// are taken from buffer starting at bufferIndex.
        /// </summary>
        public void SetBytes(Field field, long dataIndex, byte[] buffer, int bufferIndex, int length)
        {
            if (this.record != null)
            {
                this.record.SetBytes(this.GetOrdinal(field), dataIndex, buffer, bufferIndex, length);
            }
            else
            {
                if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
                {
                    this.resultset.SetBytes(this.GetOrdinal(field), dataIndex, buffer, bufferIndex, length);
                }
            }
        }


        /// <summary>
        /// The getters route the same way as the setters. When there is no pending record and
        /// CheckNull reports no result set, each one returns a default: null here, and below an
        /// empty string, false, 0 or DateTime.MinValue.
        /// </summary>
        public object GetValue(Field field)
        {
            if (this.record != null)
            {
                return this.record.GetValue(this.GetOrdinal(field));
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetValue(this.GetOrdinal(field));
            }
            return null;
        }

        public string GetString(Field field)
        {
            if (this.record != null)
            {
                return this.record.GetString(this.GetOrdinal(field));
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetString(this.GetOrdinal(field));
            }
            return string.Empty;
        }

        public bool GetBoolean(Field field)
        {
            if (this.record != null)
            {
                return this.record.GetBoolean(this.GetOrdinal(field));
            }
            // The column is read only when CheckNull succeeds, because the && short-circuits;
            // otherwise the result is false.
            return (ArgumentValidation.CheckNull(this.resultset, "this.resultset")
                && this.resultset.GetBoolean(this.GetOrdinal(field)));
        }

        public double GetDouble(Field field)
        {
            if (this.record != null)
            {
                return this.record.GetDouble(this.GetOrdinal(field));
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetDouble(this.GetOrdinal(field));
            }
            return 0;
        }

        public int GetInt32(Field field)
        {
            if (this.record != null)
            {
                return this.record.GetInt32(this.GetOrdinal(field));
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetInt32(this.GetOrdinal(field));
            }
            return 0;
        }

        public Int16 GetInt16(Field field)
        {
            if (this.record != null)
            {
                return this.record.GetInt16(this.GetOrdinal(field));
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetInt16(this.GetOrdinal(field));
            }
            return 0;
        }

        public Int64 GetInt64(Field field)
        {
            if (this.record != null)
            {
                return this.record.GetInt64(this.GetOrdinal(field));
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetInt64(this.GetOrdinal(field));
            }
            return 0;
        }

        public decimal GetDecimal(Field field)
        {
            if (this.record != null)
            {
                return this.record.GetDecimal(this.GetOrdinal(field));
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetDecimal(this.GetOrdinal(field));
            }
            return 0;
        }

        public DateTime GetDateTime(Field field)
        {
            if (this.record != null)
            {
                return this.record.GetDateTime(this.GetOrdinal(field));
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetDateTime(this.GetOrdinal(field));
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns the count of bytes copied into buffer, read from dataIndex onward in the column,
        /// or 0 when there is neither a pending record nor a result set.
        /// </summary>
        public long GetBytes(Field field, long dataIndex, byte[] buffer, int bufferIndex, int length)
        {
            if (this.record != null)
            {
                return this.record.GetBytes(this.GetOrdinal(field), dataIndex, buffer, bufferIndex, length);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetBytes(this.GetOrdinal(field), dataIndex, buffer, bufferIndex, length);
            }
            return 0;

        }

    }
}
