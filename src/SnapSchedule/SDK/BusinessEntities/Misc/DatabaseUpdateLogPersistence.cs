/*
 * Loads, caches and saves DatabaseUpdateLog entities, each holding a table name, primary key,
 * update date, delete flag and old and new record data, through one updateable resultset per
 * instance. Read, ReadAll, Save and BulkSave all reach the table through GetResultset, which
 * reopens the resultset whenever it is missing or closed. Save sends each entity to Delete, Create
 * or Update, and those write columns through WriteResultset. Cache branches build and maintain a
 * dictionary keyed by ID, but UseDictionary returns false, so every call goes straight to the
 * resultset. PopulateDictionary and Populate fill entities from DataTable rows instead.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc
{
    /// <summary>
    /// Per-thread persistence object that reads database rows into DatabaseUpdateLog entities and
    /// writes them back.
    /// </summary>
    class DatabaseUpdateLogPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// ThreadStatic gives each thread its own instance, so the resultset and dictionary fields
        /// are never shared across threads.
        /// </summary>
        [ThreadStatic]
        private static DatabaseUpdateLogPersistence instance;
        /// <summary>
        /// Creates the calling thread's instance on first access and returns that same object
        /// afterwards.
        /// </summary>
        public static DatabaseUpdateLogPersistence Instance {
            get {
                if (instance == null) {
                    instance = new DatabaseUpdateLogPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance, so the next Instance call on this thread
        /// starts with no open resultset; other threads keep theirs.
        /// </summary>
        public static void KillInstance() {
            if (instance != null) {
                instance = null;
            }
        }

		/// <summary>
		/// Shared by every read and write on this instance; SeekRecord, CreateNewRecord and
		/// ReadNext move its current position.
		/// </summary>
		ResultsetWrapper resultset;
        /// <summary>
        /// A closed resultset is disposed before a new one is opened, so at most one resultset is
        /// held per instance.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection) {
            if (resultset == null || resultset.IsClosed) {
                if (resultset != null) { resultset.Dispose(); }
                // Opens an updateable resultset over all ten columns; ID is listed first.
                resultset = Sql.CreateUpdateableResultset(connection, Schema.DatabaseUpdateLog.ID, Schema.DatabaseUpdateLog.TableName, Schema.DatabaseUpdateLog.PrimaryKey, Schema.DatabaseUpdateLog.DateUpdated, Schema.DatabaseUpdateLog.IsDeleteAction, Schema.DatabaseUpdateLog.OldRecordData, Schema.DatabaseUpdateLog.NewRecordData, Schema.DatabaseUpdateLog.DateCreated, Schema.DatabaseUpdateLog.LastUpdated);
            }
            return resultset;
        }

        /// <summary>
        /// Always false, so GetDictionary fails if called and every method takes its resultset
        /// branch.
        /// </summary>
        private bool UseDictionary {
            get { return false; }
        }

        Dictionary<int, DatabaseUpdateLog> dictionary;
        /// <summary>
        /// Builds the cache by walking the resultset from the first record to the last, and
        /// rebuilds it whenever the resultset has been closed or the cache is null.
        /// </summary>
        private Dictionary<int, DatabaseUpdateLog> GetDictionary(ConnectionWrapper connection) {
            if (!this.UseDictionary) {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // This check uses the resultset field, because the local variable declared below is
            // not yet in scope.
            if (resultset == null || resultset.IsClosed || dictionary == null) {
                dictionary = new Dictionary<int, DatabaseUpdateLog>();
                ResultsetWrapper resultset = GetResultset(connection);
                bool success = resultset.ReadFirst();
                while (success) {
                    DatabaseUpdateLog entity = new DatabaseUpdateLog();
                    ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws if two records share an ID.
                    dictionary.Add(entity.ID, entity);
                    success = resultset.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Adds entities from an already loaded DataTable to the caller's dictionary rather than
        /// the cached one.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, DatabaseUpdateLog> dictionary, ConnectionWrapper connection, DataTable table) {
            foreach (DataRow row in table.Rows) {
                DatabaseUpdateLog entity = new DatabaseUpdateLog();
				entity.ID = Sql.ReadInt(row, Schema.DatabaseUpdateLog.ID);
				entity.TableName = Sql.ReadString(row, Schema.DatabaseUpdateLog.TableName);
				entity.PrimaryKey = Sql.ReadInt(row, Schema.DatabaseUpdateLog.PrimaryKey);
				entity.DateUpdated = Sql.ReadDateTime(row, Schema.DatabaseUpdateLog.DateUpdated);
				entity.IsDeleteAction = Sql.ReadBoolean(row, Schema.DatabaseUpdateLog.IsDeleteAction);
				entity.OldRecordData = Sql.ReadString(row, Schema.DatabaseUpdateLog.OldRecordData);
				entity.NewRecordData = Sql.ReadString(row, Schema.DatabaseUpdateLog.NewRecordData);
				entity.DateCreated = Sql.ReadDateTime(row, Schema.DatabaseUpdateLog.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(row, Schema.DatabaseUpdateLog.LastUpdated);
				entity.IsDirty = false;
                // When an ID is already present, the entry already in the dictionary is kept and
                // the row is skipped. For example, rows with IDs 5, 7 and 5 add two entries, and
                // the first row with ID 5 wins.
                if (!dictionary.ContainsKey(entity.ID)) {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        /// <summary>
        /// Copies the resultset's current record into the entity, so the caller must have moved to
        /// a record with SeekRecord, ReadFirst or ReadNext beforehand.
        /// </summary>
        private void ReadResultset(DatabaseUpdateLog entity, ConnectionWrapper connection, ResultsetWrapper resultset) {
            ArgumentValidation.CheckNull(resultset, "resultset");
            entity.ID = Sql.ReadInt(resultset, Schema.DatabaseUpdateLog.ID);
            entity.TableName = Sql.ReadString(resultset, Schema.DatabaseUpdateLog.TableName);
            entity.PrimaryKey = Sql.ReadInt(resultset, Schema.DatabaseUpdateLog.PrimaryKey);
            entity.DateUpdated = Sql.ReadDateTime(resultset, Schema.DatabaseUpdateLog.DateUpdated);
            entity.IsDeleteAction = Sql.ReadBoolean(resultset, Schema.DatabaseUpdateLog.IsDeleteAction);
            entity.OldRecordData = Sql.ReadString(resultset, Schema.DatabaseUpdateLog.OldRecordData);
            entity.NewRecordData = Sql.ReadString(resultset, Schema.DatabaseUpdateLog.NewRecordData);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.DatabaseUpdateLog.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.DatabaseUpdateLog.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes to the resultset's current record, so Create must call CreateNewRecord first and
        /// Update must call SeekRecord first.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, DatabaseUpdateLog entity) {
            Sql.Write(resultset, Schema.DatabaseUpdateLog.TableName, entity.TableName);
            Sql.Write(resultset, Schema.DatabaseUpdateLog.PrimaryKey, entity.PrimaryKey);
            Sql.Write(resultset, Schema.DatabaseUpdateLog.DateUpdated, entity.DateUpdated);
            Sql.Write(resultset, Schema.DatabaseUpdateLog.IsDeleteAction, entity.IsDeleteAction);
            Sql.Write(resultset, Schema.DatabaseUpdateLog.OldRecordData, entity.OldRecordData);
            Sql.Write(resultset, Schema.DatabaseUpdateLog.NewRecordData, entity.NewRecordData);
            // DateCreated is stamped with the local time only when a new record is written, and
            // LastUpdated on every write, so the entity's own values for them are never stored. ID is not
            // written because SaveNewRecord supplies it.
            if (entity.ID == 0) {
                Sql.Write(resultset, Schema.DatabaseUpdateLog.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, Schema.DatabaseUpdateLog.LastUpdated, DateTime.Now);
        }

        /// <summary>
        /// Never returns null; when no record matches the ID, the caller gets a newly constructed
        /// DatabaseUpdateLog with none of its fields read from the table.
        /// </summary>
        public DatabaseUpdateLog Read(ConnectionWrapper connection, int id) {
            DatabaseUpdateLog entity = null;
            if (UseDictionary) {
                Dictionary<int, DatabaseUpdateLog> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id)) {
                    // Hands out a clone so that changes made by the caller cannot alter the cached
                    // entry.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else {
                    entity = new DatabaseUpdateLog();
                }
            }
            else {
                ResultsetWrapper resultset = GetResultset(connection);
                entity = new DatabaseUpdateLog();
                if (resultset.SeekRecord(id)) {
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        /// <summary>
        /// Returns an empty list when the table has no records, because ReadFirst then returns
        /// false and the loop body never runs.
        /// </summary>
        internal List<DatabaseUpdateLog> ReadAll(ConnectionWrapper connection) {
            List<DatabaseUpdateLog> list = new List<DatabaseUpdateLog>();
            if (this.UseDictionary) {
                Dictionary<int, DatabaseUpdateLog> dictionary = GetDictionary(connection);
                foreach (DatabaseUpdateLog cachedEntity in dictionary.Values) {
                    DatabaseUpdateLog entity = cachedEntity.Clone();
                    entity.IsDirty = false;
                    list.Add(entity);
                }
            }
            else {
                ResultsetWrapper resultset = GetResultset(connection);
                bool success = resultset.ReadFirst();
                while (success) {
                    DatabaseUpdateLog entity = new DatabaseUpdateLog();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    list.Add(entity);
                    success = resultset.ReadNext();
                }
            }
            return list;
        }
        
	    /// <summary>
	    /// The branches are checked in order, so deletion takes priority: an entity with ID 0 that
	    /// is marked for deletion goes to Delete, not Create. An entity that is neither marked, new
	    /// nor dirty is left untouched, and Save returns true.
	    /// </summary>
	    public bool Save(ConnectionWrapper connection, DatabaseUpdateLog entity)
        {
		    bool success = true;
		    if (success) {
                if (entity.MarkedForDeletion) {
				    success &= this.Delete(connection, entity);
                }
                else if (entity.ID == 0) {
                    success &= this.Create(connection, entity);
                }
                else if (entity.IsDirty) {
                    success &= this.Update(connection, entity);
                }
            }
            return success;
        }

       /// <summary>
       /// Stops at the first failed save. Entities saved before it stay written and later ones are
       /// not attempted. An empty list returns true.
       /// </summary>
       public bool BulkSave(ConnectionWrapper connection, List<DatabaseUpdateLog> entities) {
            bool success = true;
            foreach (DatabaseUpdateLog entity in entities) {
                success &= this.Save(connection, entity);
                if (!success) {
                    break;
                }
            }
            return success;
        }
		
        /// <summary>
        /// Fills the caller's entity from a DataTable row with the same column mapping as
        /// ReadResultset, and clears IsDirty afterwards.
        /// </summary>
        public void Populate(DatabaseUpdateLog entity, ConnectionWrapper connection, DataRow row) {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.DatabaseUpdateLog.ID);
            entity.TableName = Sql.ReadString(row, Schema.DatabaseUpdateLog.TableName);
            entity.PrimaryKey = Sql.ReadInt(row, Schema.DatabaseUpdateLog.PrimaryKey);
            entity.DateUpdated = Sql.ReadDateTime(row, Schema.DatabaseUpdateLog.DateUpdated);
            entity.IsDeleteAction = Sql.ReadBoolean(row, Schema.DatabaseUpdateLog.IsDeleteAction);
            entity.OldRecordData = Sql.ReadString(row, Schema.DatabaseUpdateLog.OldRecordData);
            entity.NewRecordData = Sql.ReadString(row, Schema.DatabaseUpdateLog.NewRecordData);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.DatabaseUpdateLog.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.DatabaseUpdateLog.LastUpdated);
			entity.IsDirty = false;
        }

        /// <summary>
        /// If no record has the entity's ID, nothing is deleted and true is returned; false comes
        /// only from resultset.Delete.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, DatabaseUpdateLog entity) {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            if (resultset.SeekRecord(entity.ID)) {
                success &= resultset.Delete();
                if (success) {
                    if (this.UseDictionary) {
						Dictionary<int, DatabaseUpdateLog> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID)) {
                            dictionary.Remove(entity.ID);
                        }
                    }
                }
            }
            return success;
        }
		
        /// <summary>
        /// WriteResultset runs while entity.ID is still 0, which is what makes it stamp
        /// DateCreated. The new ID is stored only after SaveNewRecord succeeds. The entity's own
        /// DateCreated and LastUpdated are not set to the stamped times.
        /// </summary>
        private bool Create(ConnectionWrapper connection, DatabaseUpdateLog entity) {
			bool success = true;
			ResultsetWrapper resultset = GetResultset(connection);
			success &= resultset.CreateNewRecord();
			if (success) {
			    this.WriteResultset(resultset, entity);
				int newRecordID = 0;
				// On failure entity.ID stays 0, so a later Save tries Create again.
				success &= resultset.SaveNewRecord(out newRecordID);
				if (success) {
                    entity.ID = newRecordID;
					entity.IsDirty = false;
					if (this.UseDictionary) {
						Dictionary<int, DatabaseUpdateLog> dictionary = GetDictionary(connection);
						if (!dictionary.ContainsKey(entity.ID)) {
							dictionary.Add(entity.ID, entity.Clone());
						}
					}
				}
			}
			return success;
		}
        
        /// <summary>
        /// Returns false without writing anything when SeekRecord finds no record with the entity's
        /// ID. Because the ID is non-zero, WriteResultset refreshes only LastUpdated and leaves
        /// DateCreated unchanged.
        /// </summary>
        private bool Update(ConnectionWrapper connection, DatabaseUpdateLog entity) {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            success &= resultset.SeekRecord(entity.ID);
            if (success) {
                this.WriteResultset(resultset, entity);
                success &= resultset.Update();
                if (success) {
					entity.IsDirty = false;
					if (this.UseDictionary) {
						Dictionary<int, DatabaseUpdateLog> dictionary = GetDictionary(connection);
						if (dictionary.ContainsKey(entity.ID)) {
							// Stores a clone of the caller's instance.
							dictionary[entity.ID] = entity.Clone();
						}
                        else {
							// An ID missing from the cache is reported as a failure, even though
							// the table row has already been updated.
							ArgumentValidation.Fail("Could not update DatabaseUpdateLog with ID={0} in dictionary.", entity.ID);
						}
					}
				}
            }
            return success;
        }
    }
}
