/*
 * Reads, caches and saves ShiftPremiumPolicyDate rows through one updateable resultset held by a
 * per-thread instance. The first read loads the whole table into a dictionary keyed by ID. Read
 * and ReadAll hand out clones of the cached objects. Save sends each entity to Delete, Create or
 * Update according to its flags, writes through the resultset, and then mirrors the change into
 * the dictionary. The dictionary is rebuilt whenever the resultset is missing or closed, so the
 * cache lasts only as long as that resultset.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using ShiftPremiumPolicyDateSchema = TORSATRA.SnapSchedule.SDK.Schema.ShiftPremiumPolicyDate;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    internal class ShiftPremiumPolicyDatePersistence : BaseEntityPersistence
    {
        /// <summary>
        /// One resultset serves every read and write on this instance. It is opened lazily by
        /// GetResultset.
        /// </summary>
        private ResultsetWrapper resultset;
        /// <summary>
        /// Cache of every row keyed by ID. It stays null until GetDictionary first builds it, and
        /// it holds the instance's own objects, which are never handed to callers directly.
        /// </summary>
        private Dictionary<int, ShiftPremiumPolicyDate> dictionary;

        /// <summary>
        /// Each thread gets its own instance, so the resultset and the cache are never shared
        /// between threads.
        /// </summary>
        [ThreadStatic]
        private static ShiftPremiumPolicyDatePersistence instance;
        public static ShiftPremiumPolicyDatePersistence Instance
        {
            get
            {
                // No locking is needed here because the field is thread-local.
                if (instance == null)
                {
                    instance = new ShiftPremiumPolicyDatePersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance. The next Instance access on that thread
        /// builds a fresh one with no resultset and no cache.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // A closed resultset is disposed and replaced by a new one opened on the connection
            // passed in.
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }
                resultset = Sql.CreateUpdateableResultset(connection,
                                                          ShiftPremiumPolicyDateSchema.ID,
                                                          ShiftPremiumPolicyDateSchema.ShiftPremiumPolicyID,
                                                          ShiftPremiumPolicyDateSchema.Date,
                                                          ShiftPremiumPolicyDateSchema.DateCreated,
                                                          ShiftPremiumPolicyDateSchema.LastUpdated);
            }
            return resultset;
        }

        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        private Dictionary<int, ShiftPremiumPolicyDate> GetDictionary(ConnectionWrapper connection)
        {
            if (UseDictionary == false)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            
            // This checks this.resultset before GetResultset reopens it, so a closed resultset
            // forces a full reload and drops every cached entry, including entries added by Create
            // or Update.
            if (resultset == null || this.resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, ShiftPremiumPolicyDate>();

                ResultsetWrapper resultset = this.GetResultset(connection); 
                bool readResult = resultset.ReadFirst();
                while (readResult)
                {
                    ShiftPremiumPolicyDate entity = new ShiftPremiumPolicyDate();
                    ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws on a repeated key, so two rows with the same ID stop
                    // the load.
                    dictionary.Add(entity.ID, entity);
                    readResult = resultset.ReadNext();
                }
            }

            return this.dictionary;
        }

        /// <summary>
        /// Fills a dictionary supplied by the caller from a DataTable and leaves this instance's
        /// cache untouched. When IDs repeat, the first row wins.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, ShiftPremiumPolicyDate> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                ShiftPremiumPolicyDate entity = new ShiftPremiumPolicyDate();
                
                entity.ID = Sql.ReadInt(row, ShiftPremiumPolicyDateSchema.ID);
                entity.ShiftPremiumPolicyID = Sql.ReadInt(row, ShiftPremiumPolicyDateSchema.ShiftPremiumPolicyID);
                entity.Date = Sql.ReadDateTime(row, ShiftPremiumPolicyDateSchema.Date);
                entity.DateCreated = Sql.ReadDateTime(row, ShiftPremiumPolicyDateSchema.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, ShiftPremiumPolicyDateSchema.LastUpdated);

                // The entity now matches what is stored, so it starts clean.
                entity.IsDirty = false;

                if (dictionary.ContainsKey(entity.ID) == false)
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        /// <summary>
        /// Copies the resultset's current row into the entity. The caller must already have
        /// positioned the row with ReadFirst, ReadNext or SeekRecord.
        /// </summary>
        private void ReadResultset(ShiftPremiumPolicyDate entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, ShiftPremiumPolicyDateSchema.ID);
            entity.ShiftPremiumPolicyID = Sql.ReadInt(resultset, ShiftPremiumPolicyDateSchema.ShiftPremiumPolicyID);
            entity.Date = Sql.ReadDateTime(resultset, ShiftPremiumPolicyDateSchema.Date);
            entity.DateCreated = Sql.ReadDateTime(resultset, ShiftPremiumPolicyDateSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, ShiftPremiumPolicyDateSchema.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// The ID is never written. Create gets it back from SaveNewRecord, and Update finds the
        /// row by seeking on it.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, ShiftPremiumPolicyDate entity)
        {
            Sql.Write(resultset, ShiftPremiumPolicyDateSchema.ShiftPremiumPolicyID, entity.ShiftPremiumPolicyID);
            Sql.Write(resultset, ShiftPremiumPolicyDateSchema.Date, entity.Date);
            // DateCreated gets the current time on create only, LastUpdated on every write. The
            // entity's own timestamps are never written, and the new values are not copied back
            // to it.
            if (entity.ID == 0)
                Sql.Write(resultset, ShiftPremiumPolicyDateSchema.DateCreated, DateTime.Now);
            Sql.Write(resultset, ShiftPremiumPolicyDateSchema.LastUpdated, DateTime.Now);
        }

        /// <summary>
        /// An unknown ID returns a new, empty entity with ID 0, not null. For example,
        /// Read(connection, 42) with no row 42 gives an entity that Save would insert as a new
        /// record.
        /// </summary>
        public ShiftPremiumPolicyDate Read(ConnectionWrapper connection, int id)
        {
            ShiftPremiumPolicyDate entity = null;

            if (this.UseDictionary)
            {
                Dictionary<int, ShiftPremiumPolicyDate> dictionary = this.GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // A clone is returned, so the caller's edits do not touch the cache until Save
                    // writes them.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new ShiftPremiumPolicyDate();
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                entity = new ShiftPremiumPolicyDate();
                // When the seek fails, the entity returned here is empty as well.
                bool seekResult = resultset.SeekRecord(id);
                if (seekResult)
                {
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }
        /// <summary>
        /// Because UseDictionary returns true, this path returns clones of every cached entity in
        /// the dictionary's enumeration order.
        /// </summary>
        internal List<ShiftPremiumPolicyDate> ReadAll(ConnectionWrapper connection)
        {
            List<ShiftPremiumPolicyDate> list = new List<ShiftPremiumPolicyDate>();

            if (this.UseDictionary)
            {
                Dictionary<int, ShiftPremiumPolicyDate> dictionary = this.GetDictionary(connection);
                foreach (ShiftPremiumPolicyDate entity in dictionary.Values)
                {
                    ShiftPremiumPolicyDate clone = entity.Clone();
                    clone.IsDirty = false;
                    list.Add(clone);
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                bool readResult = resultset.ReadFirst();
                while (readResult)
                {
                    ShiftPremiumPolicyDate entity = new ShiftPremiumPolicyDate();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    list.Add(entity);
                    readResult = resultset.ReadNext();
                }
            }

            return list;
        }
        /// <summary>
        /// The parents list is ignored: every row is returned whatever the parents.
        /// </summary>
        internal List<ShiftPremiumPolicyDate> ReadAll(ConnectionWrapper connection, List<ShiftPremiumPolicy> parents)
        {
            return ReadAll(connection);
        }

        /// <summary>
        /// Deletion takes precedence, so a new entity (ID 0) that is marked for deletion goes to
        /// Delete, which seeks ID 0. A clean entity with an existing ID is left alone, and the
        /// method returns true.
        /// </summary>
        public bool Save(ConnectionWrapper connection, ShiftPremiumPolicyDate entity)
        {
            bool result = true;
            if (result)
            {
                if (entity.MarkedForDeletion)
                {
                    result &= Delete(connection, entity);
                }
                else if (entity.ID == 0) // new instance
                {
                    result &= Create(connection, entity);
                }
                else if (entity.IsDirty)
                {
                    result &= Update(connection, entity);
                }
            }
            return result;
        }

        /// <summary>
        /// Stops at the first failure and returns false. Earlier saves stay in place; with three
        /// entities, if the second fails, the third is never tried.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<ShiftPremiumPolicyDate> entities)
        {
            bool result = true;
            foreach (ShiftPremiumPolicyDate entity in entities)
            {
                result &= Save(connection, entity);
                if (result == false)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Fills a single entity from a DataRow, as PopulateDictionary does for each row, without
        /// touching the cache.
        /// </summary>
        public void Populate(ShiftPremiumPolicyDate entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, ShiftPremiumPolicyDateSchema.ID);
            entity.ShiftPremiumPolicyID = Sql.ReadInt(row, ShiftPremiumPolicyDateSchema.ShiftPremiumPolicyID);
            entity.Date = Sql.ReadDateTime(row, ShiftPremiumPolicyDateSchema.Date);
            entity.DateCreated = Sql.ReadDateTime(row, ShiftPremiumPolicyDateSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, ShiftPremiumPolicyDateSchema.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// When no record has the entity's ID, nothing is deleted and the result stays true.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, ShiftPremiumPolicyDate entity)
        {
            bool result = true;
            bool deleteResult;
            ResultsetWrapper resultset = GetResultset(connection);

            bool seekResult = resultset.SeekRecord(entity.ID);

            if (seekResult)
            {
                deleteResult = resultset.Delete();
                result &= deleteResult;

                // The cache entry is removed only after the store delete succeeds, so a failed
                // delete leaves both the store and the cache unchanged.
                if (result && UseDictionary)
                {
                    Dictionary<int, ShiftPremiumPolicyDate> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Inserts a new record. On success the entity gets its new ID and is marked clean; on
        /// failure its ID stays 0, so a later Save tries the insert again.
        /// </summary>
        private bool Create(ConnectionWrapper connection, ShiftPremiumPolicyDate entity)
        {
            bool result = true;
            bool createResult;
            ResultsetWrapper resultset = GetResultset(connection);

            // If no new record can be started, nothing is written and false is returned.
            createResult = resultset.CreateNewRecord();
            result &= createResult;

            if (result)
            {
                WriteResultset(resultset, entity);
                int newEntityID;
                // SaveNewRecord supplies the key the store assigned. The entity's ID is set from
                // it only if the save succeeded.
                bool saveNewResult = resultset.SaveNewRecord(out newEntityID);
                result &= saveNewResult;
                if (result)
                {
                    // A clone of the caller's object goes into the cache, so later edits to it
                    // do not change the cached entry until saved.
                    entity.ID = newEntityID;
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, ShiftPremiumPolicyDate> dictionary = this.GetDictionary(connection);
                        // If the ID is already cached, for example because GetDictionary has just
                        // reloaded the table including this row, the existing entry is kept.
                        if (dictionary.ContainsKey(entity.ID) == false)
                        {
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the entity over its stored record. If the ID cannot be found, nothing is written
        /// and false is returned.
        /// </summary>
        private bool Update(ConnectionWrapper connection, ShiftPremiumPolicyDate entity)
        {
            bool result = true;
            ResultsetWrapper resultset = GetResultset(connection);

            bool seekResult = resultset.SeekRecord(entity.ID);
            result &= seekResult;
            
            if (result)
            {
                // LastUpdated is set to the current time on every update, even when only Date
                // changed.
                WriteResultset(resultset, entity);
                bool updateResult = resultset.Update();
                result &= updateResult;
                if (result)
                {
                    // The entity is marked clean only after both the seek and the write succeed.
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, ShiftPremiumPolicyDate> dictionary = this.GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // The cached entry is replaced by a copy of the caller's object.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // This is reached when the store accepted the update but the ID has no
                            // cache entry.
                            ArgumentValidation.Fail("Could not update ShiftPremiumPolicyDate with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }
            return result;
        }
    }
}
