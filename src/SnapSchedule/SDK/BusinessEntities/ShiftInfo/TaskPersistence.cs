/*
 * Loads, caches and saves Task records through one updateable resultset over the Task columns.
 * Each thread has its own instance, holding that resultset and a dictionary of Tasks keyed by ID;
 * the dictionary is filled by reading every row the first time it is needed, and again whenever
 * the resultset has closed. Reads hand out clones whose category and custom info are fetched again
 * from their own persistence singletons. Save picks delete, create or update from
 * MarkedForDeletion, a zero ID and IsDirty, saves the custom info around that step, and keeps the
 * dictionary in line with each successful row change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    internal class TaskPersistence : BaseEntityPersistence
    {
        #region Public Static Variables

        /// <summary>
        /// Because the field is thread-static, each thread gets its own instance, and with it a
        /// separate resultset and cache; a change saved on one thread does not reach another
        /// thread's cache until that cache is rebuilt.
        /// </summary>
        [ThreadStatic]
        private static TaskPersistence instance;
        /// <summary>
        /// Creates the current thread's instance on first access and returns that same object
        /// afterwards.
        /// </summary>
        public static TaskPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TaskPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Drops only the calling thread's instance; the next Instance call starts with no
        /// resultset and no cache, so the first read loads every row again.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion


        #region Resultset

        /// <summary>
        /// Shared by every read and write in this class; once it is closed, GetDictionary treats
        /// the cache as stale and rebuilds it.
        /// </summary>
        private ResultsetWrapper resultset;
        /// <summary>
        /// The connection is used only when a new resultset is opened; while the current one stays
        /// open, later calls get it back whatever connection they pass.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null) { resultset.Dispose(); }

                // ReadResultset and WriteResultset use these same columns, so a new Task column
                // has to be added here as well as in both of those methods.
                resultset = Sql.CreateUpdateableResultset(connection,
                                                          Schema.Task.ID,
                                                          Schema.Task.Code,
                                                          Schema.Task.Description,
                                                          Schema.Task.TaskCategory_DefID,
                                                          Schema.Task.WindowStartTime,
                                                          Schema.Task.WindowDuration,
                                                          Schema.Task.Duration,
                                                          Schema.Task.AllowMultipleAssignments,
                                                          Schema.Task.ForegroundColorValue,
                                                          Schema.Task.BackgroundColorValue,
                                                          Schema.Task.Notes,
                                                          Schema.Task.IsActive,
                                                          Schema.Task.CustomInfoID,
                                                          Schema.Task.DateCreated,
                                                          Schema.Task.LastUpdated);
            }
            return resultset;
        }

        #endregion


        #region Dictionary

        /// <summary>
        /// Every method that checks this flag takes the cached path while it returns true.
        /// </summary>
        bool UseDictionary { get { return true; } }
        private Dictionary<int, Task> dictionary;
        /// <summary>
        /// The field resultset is checked before GetResultset reopens it, so a closed resultset
        /// throws away the whole cache and reloads every row, even entries added by Create or
        /// Update.
        /// </summary>
        private Dictionary<int, Task> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, Task>();

                // This local shadows the field; GetResultset also stores the reopened resultset in
                // the field, so the next call finds it open and keeps the cache.
                ResultsetWrapper resultset = this.GetResultset(connection);
                bool success = resultset.ReadFirst();
                while (success)
                {
                    Task entity = new Task();
                    this.ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws ArgumentException if two rows carry the same ID, which
                    // would stop the load partway through.
                    dictionary.Add(entity.ID, entity);
                    success = resultset.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Fills a dictionary the caller supplies, not this instance's cache, from a DataTable.
        /// Custom info comes from the preloaded map instead of a lookup per row, but the category
        /// is still read through DefinitionPersistence for each row.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, Task> dictionary, ConnectionWrapper connection,
            DataTable table, Dictionary<int, CustomInfo> dictionaryCustomInfo)
        {
            Task entity;
            foreach (DataRow row in table.Rows)
            {
                entity = new Task();
                entity.ID = Sql.ReadInt(row, Schema.Task.ID);
                entity.Code = Sql.ReadString(row, Schema.Task.Code);
                entity.Description = Sql.ReadString(row, Schema.Task.Description);
                entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Task.TaskCategory_DefID));
                entity.WindowStartTime = Sql.ReadTime(row, Schema.Task.WindowStartTime);
                entity.WindowDuration = Sql.ReadInt(row, Schema.Task.WindowDuration);
                entity.Duration = Sql.ReadInt(row, Schema.Task.Duration);
                entity.AllowMultipleAssignments = Sql.ReadBoolean(row, Schema.Task.AllowMultipleAssignments);
                entity.ForegroundColorValue = Sql.ReadInt(row, Schema.Task.ForegroundColorValue);
                entity.BackgroundColorValue = Sql.ReadInt(row, Schema.Task.BackgroundColorValue);
                entity.Notes = Sql.ReadString(row, Schema.Task.Notes);
                entity.IsActive = Sql.ReadBoolean(row, Schema.Task.IsActive);
                
                // A CustomInfoID that is not in the map gets a new CustomInfo rather than null, so
                // later code can read entity.CustomInfo.ID without a null check.
                entity.CustomInfo = (dictionaryCustomInfo.ContainsKey(Sql.ReadInt(row, Schema.Task.CustomInfoID))) 
                                        ? dictionaryCustomInfo[Sql.ReadInt(row, Schema.Task.CustomInfoID)] : new CustomInfo();
                
                entity.DateCreated = Sql.ReadDateTime(row, Schema.Task.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.Task.LastUpdated);
                entity.IsDirty = false;

                // When IDs repeat, the first row wins: with two rows for ID 5, only the first
                // becomes the entry and the second is skipped without error.
                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        #endregion

        #region Copy To/From

        /// <summary>
        /// Copies the resultset's current row into the entity; the caller has to position the
        /// resultset first with ReadFirst, ReadNext or SeekRecord.
        /// </summary>
        private void ReadResultset(Task entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, Schema.Task.ID);
            entity.Code = Sql.ReadString(resultset, Schema.Task.Code);
            entity.Description = Sql.ReadString(resultset, Schema.Task.Description);
            entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Task.TaskCategory_DefID));
            entity.WindowStartTime = Sql.ReadTime(resultset, Schema.Task.WindowStartTime);
            entity.WindowDuration = Sql.ReadInt(resultset, Schema.Task.WindowDuration);
            entity.Duration = Sql.ReadInt(resultset, Schema.Task.Duration);
            entity.AllowMultipleAssignments = Sql.ReadBoolean(resultset, Schema.Task.AllowMultipleAssignments);
            entity.ForegroundColorValue = Sql.ReadInt(resultset, Schema.Task.ForegroundColorValue);
            entity.BackgroundColorValue = Sql.ReadInt(resultset, Schema.Task.BackgroundColorValue);
            entity.Notes = Sql.ReadString(resultset, Schema.Task.Notes);
            entity.IsActive = Sql.ReadBoolean(resultset, Schema.Task.IsActive);
            entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Task.CustomInfoID));
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.Task.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.Task.LastUpdated);
            // IsDirty is cleared last, after every property assignment, so a freshly loaded entity
            // counts as unchanged.
            entity.IsDirty = false;
        }

        /// <summary>
        /// The ID is never written here, because Create takes the key from SaveNewRecord.
        /// entity.TaskCategory and entity.CustomInfo must be non-null, since both are dereferenced
        /// for their IDs.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, Task entity)
        {
            Sql.Write(resultset, Schema.Task.Code, entity.Code);
            Sql.Write(resultset, Schema.Task.Description, entity.Description);
            Sql.Write(resultset, Schema.Task.TaskCategory_DefID, entity.TaskCategory.ID);
            Sql.Write(resultset, Schema.Task.WindowStartTime, entity.WindowStartTime);
            Sql.Write(resultset, Schema.Task.WindowDuration, entity.WindowDuration);
            Sql.Write(resultset, Schema.Task.Duration, entity.Duration);
            Sql.Write(resultset, Schema.Task.AllowMultipleAssignments, entity.AllowMultipleAssignments);
            Sql.Write(resultset, Schema.Task.ForegroundColorValue, entity.ForegroundColorValue);
            Sql.Write(resultset, Schema.Task.BackgroundColorValue, entity.BackgroundColorValue);
            Sql.Write(resultset, Schema.Task.Notes, entity.Notes);
            Sql.Write(resultset, Schema.Task.IsActive, entity.IsActive);
            Sql.Write(resultset, Schema.Task.CustomInfoID, entity.CustomInfo.ID);
            // A zero ID marks a row being created, so DateCreated is set once on insert and kept
            // on later updates, while LastUpdated gets the local time on every write.
            if (entity.ID == 0) { Sql.Write(resultset, Schema.Task.DateCreated, DateTime.Now); }
            Sql.Write(resultset, Schema.Task.LastUpdated, DateTime.Now);
        }

        #endregion


        #region Crud Methods

        /// <summary>
        /// Reads the entity.
        /// </summary>
        public Task Read(ConnectionWrapper connection, int id)
        {
            // A missing ID yields a new, empty Task, not null.
            Task entity = null;

            if (this.UseDictionary)
            {
                Dictionary<int, Task> dictionary = this.GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // The clone keeps caller edits out of the cache; category and custom info are
                    // then fetched again, so the caller does not share child objects with the
                    // cache.
                    entity = dictionary[id].Clone();
                    entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, entity.TaskCategory.ID);
                    entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, entity.CustomInfo.ID);
                    // Cleared again after the child assignments so the returned entity starts
                    // clean.
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new Task();
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                entity = new Task();
                if (resultset.SeekRecord(id))
                {
                    this.ReadResultset(entity, connection, resultset);
                    entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, entity.TaskCategory.ID);
                    entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, entity.CustomInfo.ID);
                    entity.IsDirty = false;
                }
            }

            return entity;
        }

        /// <summary>
        /// Results come in the dictionary's enumeration order, and each task costs one category
        /// read and one custom info read.
        /// </summary>
        internal List<Task> ReadAll(ConnectionWrapper connection)
        {
            List<Task> results = new List<Task>();
            if (this.UseDictionary)
            {
                // Like Read, every returned task is a clone, so changes to the list have no effect
                // on the cache until they go through Save.
                Dictionary<int, Task> dictionary = this.GetDictionary(connection);
                foreach(Task task in dictionary.Values)
                {
                    Task result = task.Clone();
                    result.TaskCategory = DefinitionPersistence.Instance.Read(connection, result.TaskCategory.ID);
                    result.CustomInfo = CustomInfoPersistence.Instance.Read(connection, result.CustomInfo.ID);
                    result.IsDirty = false;

                    results.Add(result);
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                bool success = resultset.ReadFirst();
                while (success)
                {
                    Task entity = new Task();
                    this.ReadResultset(entity, connection, resultset);
                    entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, entity.TaskCategory.ID);
                    entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, entity.CustomInfo.ID);
                    entity.IsDirty = false;
                    results.Add(entity);
                    success = resultset.ReadNext();
                }
            }

            return results;
        }

        /// <summary>
        /// Saves an entity.
        /// </summary>
        public bool Save(ConnectionWrapper connection, Task entity)
        {
            // Each step is combined with &=, so one failure keeps the result false and, through
            // the if (success) checks, blocks the steps after it.
            bool success = true;

            // Custom info is saved before the Task row, so its ID is set when WriteResultset
            // writes CustomInfoID. An existing task that is not dirty writes no row, yet its
            // custom info is still saved here.
            if (!entity.MarkedForDeletion)
            {
                // Save any child objects.
                success &= CustomInfoPersistence.Instance.Save(connection, entity.CustomInfo);
            }
            
            if (success)
            {
                // Deletion takes priority over the other two: a task with ID 0 that is marked for
                // deletion goes to Delete, where SeekRecord(0) decides the outcome, and is never
                // created.
                if (entity.MarkedForDeletion)  { success &= this.Delete(connection, entity); }
                else if (entity.ID == 0)       { success &= this.Create(connection, entity); }
                else if (entity.IsDirty)       { success &= this.Update(connection, entity); }
            }

            // The custom info is deleted only after the Task row is gone, so a failed row delete
            // leaves both records in place.
            if (success && entity.MarkedForDeletion)
            {
                entity.CustomInfo.MarkedForDeletion = true;
                success &= CustomInfoPersistence.Instance.Save(connection, entity.CustomInfo);
            }

            return success;
        }

        /// <summary>
        /// Saves in list order and stops at the first failure; tasks saved before it stay saved,
        /// and the rest are not tried. An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<Task> entities)
        {
            bool success = true;

            foreach (Task entity in entities)
            {
                success &= Save(connection, entity);
                if (!success)
                {
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// Fills a caller-supplied entity from a DataRow, reading the category and custom info
        /// through their persistence singletons; the entity is not added to this instance's cache.
        /// </summary>
        public void Populate(Task entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.Task.ID);
            entity.Code = Sql.ReadString(row, Schema.Task.Code);
            entity.Description = Sql.ReadString(row, Schema.Task.Description);
            entity.TaskCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Task.TaskCategory_DefID));
            entity.WindowStartTime = Sql.ReadTime(row, Schema.Task.WindowStartTime);
            entity.WindowDuration = Sql.ReadInt(row, Schema.Task.WindowDuration);
            entity.Duration = Sql.ReadInt(row, Schema.Task.Duration);
            entity.AllowMultipleAssignments = Sql.ReadBoolean(row, Schema.Task.AllowMultipleAssignments);
            entity.ForegroundColorValue = Sql.ReadInt(row, Schema.Task.ForegroundColorValue);
            entity.BackgroundColorValue = Sql.ReadInt(row, Schema.Task.BackgroundColorValue);
            entity.Notes = Sql.ReadString(row, Schema.Task.Notes);
            entity.IsActive = Sql.ReadBoolean(row, Schema.Task.IsActive);
            entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Task.CustomInfoID));
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Task.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Task.LastUpdated);
            entity.IsDirty = false;
        }


        /// <summary>
        /// Fills the same columns as Populate except the category and custom info, which stay as
        /// they were on the entity, so no other table is queried.
        /// </summary>
        internal void PopulateNoChildren(Task entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.Task.ID);
            entity.Code = Sql.ReadString(row, Schema.Task.Code);
            entity.Description = Sql.ReadString(row, Schema.Task.Description);
            entity.WindowStartTime = Sql.ReadTime(row, Schema.Task.WindowStartTime);
            entity.WindowDuration = Sql.ReadInt(row, Schema.Task.WindowDuration);
            entity.Duration = Sql.ReadInt(row, Schema.Task.Duration);
            entity.AllowMultipleAssignments = Sql.ReadBoolean(row, Schema.Task.AllowMultipleAssignments);
            entity.ForegroundColorValue = Sql.ReadInt(row, Schema.Task.ForegroundColorValue);
            entity.BackgroundColorValue = Sql.ReadInt(row, Schema.Task.BackgroundColorValue);
            entity.Notes = Sql.ReadString(row, Schema.Task.Notes);
            entity.IsActive = Sql.ReadBoolean(row, Schema.Task.IsActive);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Task.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Task.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// A record that SeekRecord cannot find counts as success, so Save then goes on to delete
        /// the custom info as well.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, Task entity)
        {
            bool success = true;
            ResultsetWrapper resultset = this.GetResultset(connection);
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();
                // The cache entry is removed only after the database delete succeeds, so on
                // failure cache and table still agree.
                if (success && this.UseDictionary)
                {
                    Dictionary<int, Task> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Assumes the entity has no row yet; Save sends it here only when its ID is 0.
        /// </summary>
        private bool Create(ConnectionWrapper connection, Task entity)
        {
            bool success = true;
            ResultsetWrapper resultset = this.GetResultset(connection);
            success &= resultset.CreateNewRecord();
            if (success)
            {
                this.WriteResultset(resultset, entity);
                int key = 0;
                // SaveNewRecord returns the database-assigned key through its out parameter; until
                // then the entity still has ID 0.
                success &= resultset.SaveNewRecord(out key);
                if (success)
                {
                    // The key comes from SaveNewRecord. A copy of the caller's object goes into
                    // the cache, so later changes to it do not show up in the cache until saved.
                    entity.ID = key;
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, Task> dictionary = this.GetDictionary(connection);
                        // An entry already under this key is left as it is rather than replaced.
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// A failed SeekRecord makes Update return false without writing, so a Task whose row has
        /// been removed elsewhere cannot be saved as an update.
        /// </summary>
        private bool Update(ConnectionWrapper connection, Task entity)
        {
            bool success = true;
            ResultsetWrapper resultset = this.GetResultset(connection);
            success &= resultset.SeekRecord(entity.ID);
            if (success)
            {
                this.WriteResultset(resultset, entity);
                success &= resultset.Update();
                if (success)
                {
                    // IsDirty is cleared only after the row update succeeds, so a failed update
                    // leaves the entity marked for another attempt.
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, Task> dictionary = this.GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // The cache entry is replaced with a copy of the caller's object.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reached when the row exists but the cache has no entry for it; the
                            // database update has already gone through by this point.
                            ArgumentValidation.Fail("Could not update Task with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return success;
        }

        #endregion
    }
}
