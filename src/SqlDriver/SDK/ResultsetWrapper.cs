/*
 * Wraps a scrollable, updatable SQL Server Compact cursor opened directly on one table through its
 * primary-key index. Callers move the cursor with SeekRecord, ReadFirst and ReadNext, read and
 * write columns by Field, and commit changes with Update, Delete, or the CreateNewRecord and
 * SaveNewRecord pair. While a new record is pending, every Set and Get method addresses that
 * record instead of the cursor's current row; SaveNewRecord inserts it, clears it and reports the
 * new key. SqlCeException failures in the write methods are logged, passed to ExecuteFailed
 * listeners and turned into a false return, and each successful change sets Sql.IsDirty.
 */
namespace TORSATRA.SqlDriver.SDK
{
    using System;
    using System.Data.SqlServerCe;

    using System.Collections.Generic;

    using TORSATRA.Framework.SDK;
    using TORSATRA.Framework.SDK.Schema;

    /// <summary>Wraps the resultset</summary>
    internal class ResultsetWrapper : IDisposable
    {
        /// <summary>
        /// The open table cursor; null after Dispose, which IsClosed reports as closed.
        /// </summary>
        private SqlCeResultSet resultset;
        /// <summary>
        /// Pending new row between CreateNewRecord and a successful insert in SaveNewRecord; while
        /// set, all Set and Get calls target it rather than the current row.
        /// </summary>
        private SqlCeUpdatableRecord record;
        /// <summary>
        /// Fields passed to the constructor; GetOrdinal resolves only columns listed here.
        /// </summary>
        private List<Field> fields = new List<Field>();
        /// <summary>
        /// Key column used to build the index name and to read back a new record's ID; if several
        /// fields are key members, the last one in the list wins.
        /// </summary>
        private Field primaryKeyField;

        /// <summary>Raised when a SQL operation on the resultset fails.</summary>
        public event ExecuteFailedHandler ExecuteFailed;

        /// <summary>
        /// Executes the resultset wrapper constructor.
        /// </summary>
        /// <param name = "connectionWrapper">The SQL Server connection wrapper.</param>
        public ResultsetWrapper(ConnectionWrapper connectionWrapper, params Field[] fields)
        {
            //Figure out who the primary key is.
            foreach (Field field in fields)
            {
                // The key field is picked up in the same pass that records every field, so field
                // order matters only when more than one field is a key member.
                if (field.IsPrimaryKeyMember)
                {
                    this.primaryKeyField = field;
                }
                this.fields.Add(field);
            }

            // At least one field must be a key member, since its TableName and Name are used here.
            // TableDirect opens the table by name without a query, and the index name lets Seek
            // look rows up by key: a key field ID on table Definition gives PK_DEFINITION_ID.
            // Scrollable and Updatable allow moving in both directions and editing rows in place.
            CommandWrapper command = new CommandWrapper("", connectionWrapper);
            command.Command.CommandText = this.primaryKeyField.TableName;
            command.Command.CommandType = System.Data.CommandType.TableDirect;
            command.Command.IndexName = string.Format("PK_{0}_{1}", this.primaryKeyField.TableName.ToUpper(), this.primaryKeyField.Name.ToUpper());
            this.resultset = command.Command.ExecuteResultSet(ResultSetOptions.Scrollable | ResultSetOptions.Updatable);
        }

        /// <summary>
        /// Disposes the wrapper.
        /// </summary>
        public void Dispose()
        {
            // Closes before disposing and then sets the field to null, so a second Dispose does
            // nothing and IsClosed returns true afterwards.
            if (this.resultset != null)
            {
                if (!this.resultset.IsClosed)
                {
                    this.resultset.Close();
                }
                this.resultset.Dispose();
                this.resultset = null;
            }
        }

        /// <summary>
        /// Logs the SQL exception and notifies event listeners of the error.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>The response to the execute failed event.</returns>
        #region RaiseExecuteFailedEvent
        private ExecuteFailedEventArgs.ExecuteAction RaiseExecuteFailedEvent(SqlCeException exception)
        {
            // The exception is logged first; listeners may then set an action on the args, and
            // that action is returned to the caller.
            EventManager.LogException(exception);

            ExecuteFailedEventArgs args = new ExecuteFailedEventArgs(exception.Message, exception.NativeError);
            if (this.ExecuteFailed != null)
            {
                // Listeners run synchronously on the calling thread, before the failing method
                // returns false.
                this.ExecuteFailed(this, args);
            }
            return args.Action;
        }        
        #endregion

        /// <summary>
        /// Determines whether this instance is closed.
        /// </summary>
        /// <returns><c>true</c> if this instance is closed; otherwise, <c>false</c>.</returns>
        #region IsClosed
        public bool IsClosed
        {
            get
            {
                // Defaults to closed, so a disposed wrapper is treated like one whose cursor
                // closed, which lets owners detect it and open a new one.
                bool isClosed = true;
                if (this.resultset != null)
                {
                    isClosed = this.resultset.IsClosed;
                }
                return isClosed;
            }
        }        
        #endregion

        /// <summary>
        /// Selects the record identified by unique key.
        /// </summary>
        /// <param name="recordID">The record ID.</param>
        /// <returns><c>true</c> if the record is selected; otherwise, <c>false</c>.</returns>
        #region SelectRecord
        internal bool SeekRecord(int recordID)
        {
            bool selected = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                // FirstEqual positions the cursor on the first row whose key equals recordID, and
                // the following Read makes that row current so Get, Set, Update and Delete act on
                // it; the result reflects only the seek.
                selected = this.resultset.Seek(DbSeekOptions.FirstEqual, recordID);
                this.resultset.Read();
            }
            return selected;
        }        
        #endregion

        /// <summary>
        /// Reads the first.
        /// </summary>
        /// <returns><c>true</c> if there are any records found.</returns>
        #region ReadFirst
        internal bool ReadFirst()
        {
            bool hasRecord = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                // Moves to the first row in index order; false means the table is empty.
                hasRecord = this.resultset.ReadFirst();
            }
            return hasRecord;
        }        
        #endregion

        /// <summary>
        /// Reads the next record.
        /// </summary>
        /// <returns><c>true</c> if there is another record found.</returns>
        #region ReadNext
        internal bool ReadNext()
        {
            bool hasRecord = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                // Steps one row forward; false once the last row has been passed, which ends the
                // caller's loop.
                hasRecord = this.resultset.ReadRelative(1);
            }
            return hasRecord;
        }
        #endregion

        /// <summary>
        /// Creates a new record but does not save it to the database.
        /// </summary>
        /// <returns><c>true</c> if the record was created; otherwise, <c>false</c>.</returns>
        #region CreateNewRecord
        internal bool CreateNewRecord()
        {
            bool created = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                try
                {
                    // CreateRecord only builds an unsaved record with the table's columns; nothing
                    // reaches the table until SaveNewRecord inserts it.
                    this.record = this.resultset.CreateRecord();
                    // The dirty flag is set on creation, before anything has been written to the
                    // table.
                    Sql.IsDirty = true;
                    created = true;
                }
                catch (SqlCeException sqlException)
                {
                    // The exception is logged and reported through ExecuteFailed, and the method
                    // returns false.
                    ExecuteFailedEventArgs.ExecuteAction action = this.RaiseExecuteFailedEvent(sqlException);
                }
            }
            return created;
        }
        #endregion

        /// <summary>
        /// Saves the record to the database.
        /// </summary>
        /// <param name="entityID">The entity ID.</param>
        /// <returns><c>true</c> if the record was saved; otherwise, <c>false</c>.</returns>
        #region SaveNewRecord
        internal bool SaveNewRecord(out int entityID)
        {
            bool saved = false;
            entityID = 0;
            // Needs an open cursor, a pending record from CreateNewRecord and a key field from the
            // constructor; if any is missing, entityID stays 0 and false is returned.
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset") && ArgumentValidation.CheckNull(this.record, "this.record") && ArgumentValidation.CheckNull(this.primaryKeyField, "this.primaryKeyField"))
            {
                // After Insert, ReadLast moves to the last row in key-index order, and that row's
                // key column is taken as the new ID.
                try
                {
                    //Create the record
                    this.resultset.Insert(this.record);
                    // Cleared only once Insert has returned, so if Insert throws, the record stays
                    // pending and later Set calls still go to it.
                    this.record = null;

                    //Move to the last record
                    this.resultset.ReadLast();

                    //Get the primary key
                    entityID = (int)this.resultset[this.GetOrdinal(this.primaryKeyField)];

                    // Update then runs on the row ReadLast made current, and saved becomes true
                    // once these steps finish without a SqlCeException.
                    Sql.IsDirty = true;
                    this.Update();
                    saved = true;
                }
                catch (SqlCeException sqlException)
                {
                    ExecuteFailedEventArgs.ExecuteAction action = this.RaiseExecuteFailedEvent(sqlException);
                }
            }
            return saved;
        }
        #endregion

        /// <summary>
        /// Saves the modifications to the currently selected record.
        /// </summary>
        /// <returns><c>true</c> if the record was updated; otherwise <c>false</c>.</returns>
        #region Update
        internal bool Update()
        {
            bool updated = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                try
                {
                    // Commits changes made through the Set methods to the current row.
                    this.resultset.Update();
                    Sql.IsDirty = true;
                    updated = true;
                }
                catch (SqlCeException sqlException)
                {
                    ExecuteFailedEventArgs.ExecuteAction action = this.RaiseExecuteFailedEvent(sqlException);
                }
            }
            return updated;
        } 
        #endregion

        /// <summary>
        /// Gets the column ordinal, given the name of the field.
        /// </summary>
        /// <returns>The ordinal.</returns>
        #region GetOrdinal
        private int GetOrdinal(Field field)
        {
            // The ordinal is looked up by name on the live cursor, but only for fields in the
            // constructor's list; any other field goes to ArgumentValidation.Fail, and 0 is
            // returned if Fail returns.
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
        #endregion

        /// <summary>
        /// Deletes the currently selected record in the resultset.
        /// </summary>
        /// <returns><c>true</c> if the record was deleted; otherwise <c>false</c>.</returns>
        #region Delete
        internal bool Delete()
        {
            bool deleted = false;
            if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                try
                {
                    // Removes the current row, so the caller must position the cursor first, as
                    // DefinitionPersistence.Delete does with SeekRecord.
                    this.resultset.Delete();
                    Sql.IsDirty = true;
                    deleted = true;
                }
                catch (SqlCeException sqlException)
                {
                    ExecuteFailedEventArgs.ExecuteAction action = this.RaiseExecuteFailedEvent(sqlException);
                }
            }
            return deleted;
        }        
        #endregion

        /// <summary>
        /// Populates a field in the current record.
        /// </summary>
        /// <param name = "field">The <code>Field</code>.</param>
        /// <param name = "value">The value to insert.</param>
        #region SET methods
        public void SetValue(Field field, object value)
        {
            // Set methods write to the pending record when there is one, and otherwise to the
            // cursor's current row, where the change is kept only after Update.
            if (this.record != null)
            {
                this.record.SetValue(this.GetOrdinal(field), value);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetValue(this.GetOrdinal(field), value);
            }
        }

        public void SetString(Field field, string value)
        {
            if (this.record != null)
            {
                this.record.SetString(this.GetOrdinal(field), value);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetString(this.GetOrdinal(field), value);
            }
        }

        public void SetBoolean(Field field, bool value)
        {
            if (this.record != null)
            {
                this.record.SetBoolean(this.GetOrdinal(field), value);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetBoolean(this.GetOrdinal(field), value);
            }
        }

        public void SetDouble(Field field, double value)
        {
            if (this.record != null)
            {
                this.record.SetDouble(this.GetOrdinal(field), value);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetDouble(this.GetOrdinal(field), value);
            }
        }

        public void SetInt32(Field field, Int32 value)
        {
            if (this.record != null)
            {
                this.record.SetInt32(this.GetOrdinal(field), value);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetInt32(this.GetOrdinal(field), value);
            }
        }

        public void SetInt16(Field field, Int16 value)
        {
            if (this.record != null)
            {
                this.record.SetInt16(this.GetOrdinal(field), value);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetInt16(this.GetOrdinal(field), value);
            }
        }

        public void SetInt64(Field field, Int64 value)
        {
            if (this.record != null)
            {
                this.record.SetInt64(this.GetOrdinal(field), value);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetInt64(this.GetOrdinal(field), value);
            }
        }

        public void SetDecimal(Field field, decimal value)
        {
            if (this.record != null)
            {
                this.record.SetDecimal(this.GetOrdinal(field), value);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetDecimal(this.GetOrdinal(field), value);
            }
        }

        public void SetDateTime(Field field, DateTime value)
        {
            if (this.record != null)
            {
                this.record.SetDateTime(this.GetOrdinal(field), value);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetDateTime(this.GetOrdinal(field), value);
            }
        }

        /// <summary>
        /// dataIndex is the offset within the column, while bufferIndex and length select the part
        /// of buffer to write.
        /// </summary>
        public void SetBytes(Field field, long dataIndex, byte[] buffer, int bufferIndex, int length)
        {
            if (this.record != null)
            {
                this.record.SetBytes(this.GetOrdinal(field), dataIndex, buffer, bufferIndex, length);
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                this.resultset.SetBytes(this.GetOrdinal(field), dataIndex, buffer, bufferIndex, length);
            }
        }
        #endregion

        /// <summary>
        /// Reads a value from a field
        /// </summary>
        /// <param name = "field">The <code>Field</code>.</param>
        /// <returns>The row value of the field requested.</returns>
        #region GET methods
        public object GetValue(Field field)
        {
            // Get methods read the pending record first, so values just set on a new record can be
            // read back before it is saved.
            if (this.record != null)
            {
                return this.record.GetValue(this.GetOrdinal(field));
            }
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetValue(this.GetOrdinal(field));
            }

            // Reached only when there is no pending record and CheckNull rejects the cursor; each
            // typed getter has its own fallback, such as an empty string, false, zero or
            // DateTime.MinValue.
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
            else if (ArgumentValidation.CheckNull(this.resultset, "this.resultset"))
            {
                return this.resultset.GetBoolean(this.GetOrdinal(field));
            }

            return false;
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

            return 0.0;
        }

        public Int32 GetInt32(Field field)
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

            return 0.0M;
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
        /// Returns the number of bytes copied into buffer, read from the column starting at
        /// dataIndex.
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
        #endregion
    }
}
