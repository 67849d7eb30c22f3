/*
 * Maps SynchronizationLogEntry entities to and from a database table through one updateable
 * resultset per instance, with a separate instance for each thread. Reads either seek one record
 * by ID or scan every record. Each reader copies columns into an entity and resolves the two
 * definition columns through DefinitionPersistence on the same connection. Save sends each entity
 * to Delete, Create or Update depending on its deletion flag, ID and dirty flag; each of these
 * positions the shared resultset cursor before writing. An in-memory dictionary cache keyed by ID
 * is kept in step on every path, but UseDictionary returns false, so only the resultset path runs.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc
{
    internal class SynchronizationLogEntryPersistence : BaseEntityPersistence
    {
        #region Private Members

        /// <summary>
        /// Created lazily by GetResultset and reused by every read and write on this instance, so
        /// its cursor position is shared. A seek followed by a write must not be interleaved with
        /// another seek on the same instance.
        /// </summary>
        private ResultsetWrapper resultset;
        /// <summary>
        /// Cache of entries keyed by ID, holding clones rather than caller instances; it is only
        /// touched when UseDictionary is true.
        /// </summary>
        private Dictionary<int, SynchronizationLogEntry> dictionary;

        #endregion

        #region Singleton Pattern...

        /// <summary>
        /// Each thread sees its own copy of this field, so Instance hands out one object per thread
        /// and each object has its own resultset and cache.
        /// </summary>
        [ThreadStatic]
        private static SynchronizationLogEntryPersistence instance;

        /// <summary>
        /// Lazily creates the calling thread's instance on first access and returns that same
        /// object on later accesses from that thread.
        /// </summary>
        public static SynchronizationLogEntryPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SynchronizationLogEntryPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance; the next Instance access on that thread
        /// builds a fresh object with no resultset or dictionary.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion

        #region Constructor...

        /// <summary>
        /// The constructor is public, so code can create instances beside the per-thread one; each
        /// has its own resultset and cache.
        /// </summary>
        public SynchronizationLogEntryPersistence()
        {
        }

        #endregion

        #region Resultset Management...

        /// <summary>
        /// Reopens the resultset when none exists or the current one is closed, disposing a closed
        /// one first. The connection argument is only used when a new resultset is created; while
        /// one stays open, later calls get it whatever connection they pass.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }

                // ID is selected so seeks and reads can use it, but WriteResultset never writes
                // it. DateCreated and LastUpdated are included so WriteResultset can stamp them.
                resultset = Sql.CreateUpdateableResultset(connection, new Field[]
                {                    
                    Schema.SynchronizationLogEntry.ID,
                    Schema.SynchronizationLogEntry.SynchronizationLogID,
                    Schema.SynchronizationLogEntry.SynchronizationEntityType_DefID,
                    Schema.SynchronizationLogEntry.SynchronizationAction_DefID,
                    Schema.SynchronizationLogEntry.LocalKey,
                    Schema.SynchronizationLogEntry.LocalDescription,
                    Schema.SynchronizationLogEntry.LocalLastUpdatedTicks,
                    Schema.SynchronizationLogEntry.RemoteKey,
                    Schema.SynchronizationLogEntry.RemoteGuid,
                    Schema.SynchronizationLogEntry.RemoteDescription,
                    Schema.SynchronizationLogEntry.RemoteLastUpdatedTicks,
                    Schema.SynchronizationLogEntry.DateCreated,
                    Schema.SynchronizationLogEntry.LastUpdated
                });
            }
            return resultset;
        }

        #endregion

        #region Dictionary Management...

        /// <summary>
        /// Hard-coded to false, which makes Read, ReadAll, Delete, Create and Update take their
        /// resultset branches. Returning true would switch all of them to the dictionary cache
        /// together.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return false;
            }
        }

        private Dictionary<int, SynchronizationLogEntry> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                // Calls ArgumentValidation.Fail when the cache is requested while disabled.
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The cache is rebuilt whenever the resultset is missing or closed, so reopening the
            // resultset discards every cached entry. GetResultset then reopens it before the scan.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                // Initialise the dictionary
                dictionary = new Dictionary<int, SynchronizationLogEntry>();

                // Populate the dictionary
                ResultsetWrapper localResultset = GetResultset(connection);
                bool success = localResultset.ReadFirst();
                while (success)
                {
                    SynchronizationLogEntry entity = new SynchronizationLogEntry();
                    ReadResultset(entity, connection, localResultset);
                    // Dictionary.Add throws on a duplicate key, so the scan relies on IDs being
                    // unique in the table.
                    dictionary.Add(entity.ID, entity);

                    success = localResultset.ReadNext();
                }
            }
            return dictionary;
        }

        #endregion

        #region Dictionary Population Methods...

        /// <summary>
        /// Fills the dictionary passed in, which hides the field of the same name, from the rows of
        /// a DataTable. When two rows share an ID, the first row's entity is kept and later ones
        /// are dropped. Each row costs two DefinitionPersistence lookups.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, SynchronizationLogEntry> dictionary, ConnectionWrapper connection, DataTable table)
        {
            SynchronizationLogEntry entity;
            foreach (DataRow row in table.Rows)
            {
                entity = new SynchronizationLogEntry();

                entity.ID = Sql.ReadInt(row, Schema.SynchronizationLogEntry.ID);
                entity.SynchronizationLogID = Sql.ReadInt(row, Schema.SynchronizationLogEntry.SynchronizationLogID);
                entity.SynchronizationEntityType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.SynchronizationLogEntry.SynchronizationEntityType_DefID));
                entity.SynchronizationAction = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.SynchronizationLogEntry.SynchronizationAction_DefID));
                entity.LocalKey = Sql.ReadInt(row, Schema.SynchronizationLogEntry.LocalKey);
                entity.LocalDescription = Sql.ReadString(row, Schema.SynchronizationLogEntry.LocalDescription);
                entity.LocalLastUpdatedTicks = Sql.ReadLong(row, Schema.SynchronizationLogEntry.LocalLastUpdatedTicks);
                entity.RemoteKey = Sql.ReadInt(row, Schema.SynchronizationLogEntry.RemoteKey);
                entity.RemoteGuid = Sql.ReadString(row, Schema.SynchronizationLogEntry.RemoteGuid);
                entity.RemoteDescription = Sql.ReadString(row, Schema.SynchronizationLogEntry.RemoteDescription);
                entity.RemoteLastUpdatedTicks = Sql.ReadLong(row, Schema.SynchronizationLogEntry.RemoteLastUpdatedTicks);
                entity.DateCreated = Sql.ReadDateTime(row, Schema.SynchronizationLogEntry.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.SynchronizationLogEntry.LastUpdated);

                // Cleared after all fields are set, so the loaded entity counts as unchanged and
                // Save skips it until something marks it dirty.
                entity.IsDirty = false;
                
                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        #endregion

        #region Resultset Access Methods...

        /// <summary>
        /// Reads whichever record the resultset cursor is on. The caller must first position it
        /// with ReadFirst, ReadNext or SeekRecord.
        /// </summary>
        private void ReadResultset(SynchronizationLogEntry entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, Schema.SynchronizationLogEntry.ID);
            entity.SynchronizationLogID = Sql.ReadInt(resultset, Schema.SynchronizationLogEntry.SynchronizationLogID);
            entity.SynchronizationEntityType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.SynchronizationLogEntry.SynchronizationEntityType_DefID));
            entity.SynchronizationAction = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.SynchronizationLogEntry.SynchronizationAction_DefID));
            entity.LocalKey = Sql.ReadInt(resultset, Schema.SynchronizationLogEntry.LocalKey);
            entity.LocalDescription = Sql.ReadString(resultset, Schema.SynchronizationLogEntry.LocalDescription);
            entity.LocalLastUpdatedTicks = Sql.ReadLong(resultset, Schema.SynchronizationLogEntry.LocalLastUpdatedTicks);
            entity.RemoteKey = Sql.ReadInt(resultset, Schema.SynchronizationLogEntry.RemoteKey);
            entity.RemoteGuid = Sql.ReadString(resultset, Schema.SynchronizationLogEntry.RemoteGuid);
            entity.RemoteDescription = Sql.ReadString(resultset, Schema.SynchronizationLogEntry.RemoteDescription);
            entity.RemoteLastUpdatedTicks = Sql.ReadLong(resultset, Schema.SynchronizationLogEntry.RemoteLastUpdatedTicks);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.SynchronizationLogEntry.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.SynchronizationLogEntry.LastUpdated);

            entity.IsDirty = false;
        }

        private void WriteResultset(ResultsetWrapper resultset, SynchronizationLogEntry entity)
        {
            // NOTE: Do not update the ID as the resultset will stuff it up.

            Sql.Write(resultset, Schema.SynchronizationLogEntry.SynchronizationLogID, entity.SynchronizationLogID);
            // Both definition properties must be non-null here because their IDs are dereferenced;
            // an entity whose definitions were never set cannot be written.
            Sql.Write(resultset, Schema.SynchronizationLogEntry.SynchronizationEntityType_DefID, entity.SynchronizationEntityType.ID);
            Sql.Write(resultset, Schema.SynchronizationLogEntry.SynchronizationAction_DefID, entity.SynchronizationAction.ID);
            Sql.Write(resultset, Schema.SynchronizationLogEntry.LocalKey, entity.LocalKey);
            Sql.Write(resultset, Schema.SynchronizationLogEntry.LocalDescription, entity.LocalDescription);
            Sql.Write(resultset, Schema.SynchronizationLogEntry.LocalLastUpdatedTicks, entity.LocalLastUpdatedTicks);
            Sql.Write(resultset, Schema.SynchronizationLogEntry.RemoteKey, entity.RemoteKey);
            Sql.Write(resultset, Schema.SynchronizationLogEntry.RemoteGuid, entity.RemoteGuid);
            Sql.Write(resultset, Schema.SynchronizationLogEntry.RemoteDescription, entity.RemoteDescription);
            Sql.Write(resultset, Schema.SynchronizationLogEntry.RemoteLastUpdatedTicks, entity.RemoteLastUpdatedTicks);
            // DateCreated is stamped with local DateTime.Now only when a new record is written
            // (ID 0); LastUpdated is stamped on every write. The entity's own DateCreated and
            // LastUpdated are never written, and they are not refreshed on the entity after saving.
            if (entity.ID == 0)
            {
                Sql.Write(resultset, Schema.SynchronizationLogEntry.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, Schema.SynchronizationLogEntry.LastUpdated, DateTime.Now);
        }

        #endregion

        #region Entity Retrieval Methods...

        /// <summary>
        /// Does not return null for a missing ID. It returns a freshly constructed entity, so
        /// callers must check its fields rather than test for null.
        /// </summary>
        public SynchronizationLogEntry Read(ConnectionWrapper connection, int id)
        {
            SynchronizationLogEntry entity = null;

            if (UseDictionary)
            {
                // Get the dictionary...
                Dictionary<int, SynchronizationLogEntry> dictionary = GetDictionary(connection);

                if (dictionary.ContainsKey(id))
                {
                    // The cached entry is cloned so the caller cannot alter the cache; the
                    // definitions are then read again so the returned copy gets its own definition
                    // objects.
                    entity = dictionary[id].Clone();
                    entity.SynchronizationEntityType = DefinitionPersistence.Instance.Read(connection, entity.SynchronizationEntityType.ID);
                    entity.SynchronizationAction = DefinitionPersistence.Instance.Read(connection, entity.SynchronizationAction.ID);
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new SynchronizationLogEntry();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                // Create the entity...
                entity = new SynchronizationLogEntry();

                // Moves the shared cursor to the record with this ID; when the seek fails, the
                // blank entity created above is returned unchanged.
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.SynchronizationEntityType = DefinitionPersistence.Instance.Read(connection, entity.SynchronizationEntityType.ID);
                    entity.SynchronizationAction = DefinitionPersistence.Instance.Read(connection, entity.SynchronizationAction.ID);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        /// <summary>
        /// Returns every entry, in the resultset's order or the dictionary's enumeration order. If
        /// ReadFirst finds no record, the list comes back empty.
        /// </summary>
        internal List<SynchronizationLogEntry> ReadAll(ConnectionWrapper connection)
        {
            List<SynchronizationLogEntry> entities = new List<SynchronizationLogEntry>();

            if (UseDictionary)
            {
                // Get the dictionary...
                Dictionary<int, SynchronizationLogEntry> dictionary = GetDictionary(connection);

                foreach (SynchronizationLogEntry temp in dictionary.Values)
                {
                    SynchronizationLogEntry entity = temp.Clone();
                    entity.SynchronizationEntityType = DefinitionPersistence.Instance.Read(connection, entity.SynchronizationEntityType.ID);
                    entity.SynchronizationAction = DefinitionPersistence.Instance.Read(connection, entity.SynchronizationAction.ID);
                    entity.IsDirty = false;
                    entities.Add(entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                // The scan leaves the shared cursor past the last record, so later operations must
                // seek again before reading or writing.
                bool success = resultset.ReadFirst();
                while (success)
                {
                    SynchronizationLogEntry entity = new SynchronizationLogEntry();
                    ReadResultset(entity, connection, resultset);
                    entity.SynchronizationEntityType = DefinitionPersistence.Instance.Read(connection, entity.SynchronizationEntityType.ID);
                    entity.SynchronizationAction = DefinitionPersistence.Instance.Read(connection, entity.SynchronizationAction.ID);

                    entity.IsDirty = false;
                    entities.Add(entity);
                    success = resultset.ReadNext();
                }
            }

            return entities;
        }

        /// <summary>
        /// The parents list is not consulted; the result is the same as ReadAll(connection), with
        /// every entry in the table.
        /// </summary>
        internal List<SynchronizationLogEntry> ReadAll(ConnectionWrapper connection, List<SynchronizationLog> parents)
        {
            return ReadAll(connection);
        }

        #endregion

        #region Save Methods...

        /// <summary>
        /// The checks run in order: deletion first, then ID 0 for creation, then dirtiness for
        /// update. An existing, clean, unmarked entity returns true without touching the database.
        /// Example: an entity with ID 0 that is marked for deletion goes to Delete, which finds no
        /// record 0 and returns true.
        /// </summary>
        public bool Save(ConnectionWrapper connection, SynchronizationLogEntry entity)
        {
            bool success = true;

            if (success)
            {
                if (entity.MarkedForDeletion)
                {
                    success &= Delete(connection, entity);
                }
                else if (entity.ID == 0)
                {
                    success &= Create(connection, entity);
                }
                else if (entity.IsDirty)
                {
                    success &= Update(connection, entity);
                }
            }

            return success;
        }

        /// <summary>
        /// Stops at the first failed save and returns false; entities saved before it stay saved,
        /// because nothing here wraps the loop in a transaction. Example: with three entities where
        /// the second fails, the first is stored, the third is never tried, and false is returned.
        /// An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<SynchronizationLogEntry> entities)
        {
            bool success = true;

            foreach (SynchronizationLogEntry entity in entities)
            {
                success &= Save(connection, entity);
                if (!success)
                {
                    break;
                }
            }

            return success;
        }

        #endregion

        #region Misc. Population Methods...

        /// <summary>
        /// Same column mapping as ReadResultset, taken from a DataRow instead of the resultset
        /// cursor; the definitions are resolved through the given connection.
        /// </summary>
        public void Populate(SynchronizationLogEntry entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.SynchronizationLogEntry.ID);
            entity.SynchronizationLogID = Sql.ReadInt(row, Schema.SynchronizationLogEntry.SynchronizationLogID);
            entity.SynchronizationEntityType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.SynchronizationLogEntry.SynchronizationEntityType_DefID));
            entity.SynchronizationAction = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.SynchronizationLogEntry.SynchronizationAction_DefID));
            entity.LocalKey = Sql.ReadInt(row, Schema.SynchronizationLogEntry.LocalKey);
            entity.LocalDescription = Sql.ReadString(row, Schema.SynchronizationLogEntry.LocalDescription);
            entity.LocalLastUpdatedTicks = Sql.ReadLong(row, Schema.SynchronizationLogEntry.LocalLastUpdatedTicks);
            entity.RemoteKey = Sql.ReadInt(row, Schema.SynchronizationLogEntry.RemoteKey);
            entity.RemoteGuid = Sql.ReadString(row, Schema.SynchronizationLogEntry.RemoteGuid);
            entity.RemoteDescription = Sql.ReadString(row, Schema.SynchronizationLogEntry.RemoteDescription);
            entity.RemoteLastUpdatedTicks = Sql.ReadLong(row, Schema.SynchronizationLogEntry.RemoteLastUpdatedTicks);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.SynchronizationLogEntry.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.SynchronizationLogEntry.LastUpdated);

            entity.IsDirty = false;
        }

        /// <summary>
        /// Skips both definition columns, so SynchronizationEntityType and SynchronizationAction
        /// keep whatever the entity held before and no connection is needed.
        /// </summary>
        internal void PopulateNoChildren(SynchronizationLogEntry entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.SynchronizationLogEntry.ID);
            entity.SynchronizationLogID = Sql.ReadInt(row, Schema.SynchronizationLogEntry.SynchronizationLogID);
            entity.LocalKey = Sql.ReadInt(row, Schema.SynchronizationLogEntry.LocalKey);
            entity.LocalDescription = Sql.ReadString(row, Schema.SynchronizationLogEntry.LocalDescription);
            entity.LocalLastUpdatedTicks = Sql.ReadLong(row, Schema.SynchronizationLogEntry.LocalLastUpdatedTicks);
            entity.RemoteKey = Sql.ReadInt(row, Schema.SynchronizationLogEntry.RemoteKey);
            entity.RemoteGuid = Sql.ReadString(row, Schema.SynchronizationLogEntry.RemoteGuid);
            entity.RemoteDescription = Sql.ReadString(row, Schema.SynchronizationLogEntry.RemoteDescription);
            entity.RemoteLastUpdatedTicks = Sql.ReadLong(row, Schema.SynchronizationLogEntry.RemoteLastUpdatedTicks);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.SynchronizationLogEntry.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.SynchronizationLogEntry.LastUpdated);

            entity.IsDirty = false;
        }

        #endregion

        #region Delete Methods...

        /// <summary>
        /// A missing record is not an error: if the seek fails, nothing is deleted and true is
        /// returned. Example: deleting an entity whose row was already removed still reports
        /// success.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, SynchronizationLogEntry entity)
        {
            bool success = true;

            // Seek to the appropriate record in the resultset...
            ResultsetWrapper resultset = GetResultset(connection);  
            // The cache entry is removed only after the database delete succeeds, so a failed
            // delete leaves the cache unchanged.
            if (resultset.SeekRecord(entity.ID))
            {
                // Delete the record...
                success &= resultset.Delete();

                // If we are a IUseDictionaryCompact thing then lets remove the entity from the dictionary.
                if (success && UseDictionary)
                {
                    // Get the dictionary...
                    Dictionary<int, SynchronizationLogEntry> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return success;
        }

        #endregion

        #region Create Methods...

        /// <summary>
        /// The steps run in a fixed order: open a new record, fill it through WriteResultset, then
        /// commit it with SaveNewRecord, which returns the generated ID. WriteResultset sees ID 0
        /// at this point, so DateCreated gets stamped.
        /// </summary>
        private bool Create(ConnectionWrapper connection, SynchronizationLogEntry entity)
        {
            bool success = true;

            // Create a new resultset record...
            ResultsetWrapper resultset = GetResultset(connection);
            success &= resultset.CreateNewRecord();

            if (success)
            {
                // Write the entity into the resultset record...
                WriteResultset(resultset, entity);

                // Save the record to the resultset...
                int id = 0;
                // The new ID is copied to the entity only when the save succeeds. A failed create
                // leaves ID 0, so a later Save routes the entity to Create again.
                success &= resultset.SaveNewRecord(out id);

                if (success)
                {
                    // Update the entity's ID...
                    entity.ID = id;
                    entity.IsDirty = false;

                    // If we are a IUseDictionaryCompact thing then lets store the entity in the dictionary.
                    if (UseDictionary)
                    {
                        // Get the dictionary...
                        Dictionary<int, SynchronizationLogEntry> dictionary = GetDictionary(connection);
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // A clone of the caller's instance is cached. Later edits to it do not
                            // show up in the cache until saved.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return success;
        }

        #endregion

        #region Update Methods...

        /// <summary>
        /// If the seek finds no record with this ID, false is returned before anything is written,
        /// and the entity stays dirty.
        /// </summary>
        private bool Update(ConnectionWrapper connection, SynchronizationLogEntry entity)
        {
            bool success = true;

            // Seek to the correct record in the resultset...
            ResultsetWrapper resultset = GetResultset(connection);
            // Seeking by the entity's ID positions the shared cursor on the record that
            // WriteResultset and Update then act on.
            success &= resultset.SeekRecord(entity.ID);
            if (success)
            {
                // Write the entity to the record...
                WriteResultset(resultset, entity);

                // Save the record to the resultset...
                success &= resultset.Update();

                if (success)
                {
                    // Update the flag...
                    entity.IsDirty = false;

                    // If we are a IUseDictionaryCompact thing then lets store the entity in the dictionary.
                    if (UseDictionary)
                    {
                        // Get the dictionary...
                        Dictionary<int, SynchronizationLogEntry> dictionary = GetDictionary(connection);
                        // The cached copy is replaced by a fresh clone, so later edits to the
                        // caller's instance do not reach the cache until the next save.
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // This simply updates the in-memory copy of the entity...
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reached only after the database row has already been updated, so
                            // this Fail call reports a cache that lacks the entry, not a failed
                            // write.
                            ArgumentValidation.Fail("Could not update SynchronizationLogEntry with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }
            return success;
        }

        #endregion
    }
}
