/*
 * Loads, caches and saves AppUserPreferenceCategory rows through one updatable resultset over the
 * table's five columns, held by a lazily created instance per thread. The first read fills a
 * dictionary keyed by ID from that resultset. Read and ReadAll hand out clones of the cached
 * entities, so edits by the caller stay out of the cache until they are saved. Save chooses
 * delete, create or update from the entity's flags. Each of those positions the shared resultset
 * cursor with SeekRecord or CreateNewRecord, acts at that position, and on success brings the
 * cache in line. A closed resultset makes the next GetDictionary call discard the cache and reload
 * it from a fresh resultset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

using AppUserPreferenceCategoryTable = TORSATRA.SnapSchedule.SDK.Schema.AppUserPreferenceCategory;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    internal class AppUserPreferenceCategoryPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// Each thread gets its own instance, and with it its own resultset and cache; a thread
        /// that has not yet read Instance sees null here and gets a new object on first access.
        /// </summary>
        [ThreadStatic]
        private static AppUserPreferenceCategoryPersistence instance;
        public static AppUserPreferenceCategoryPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AppUserPreferenceCategoryPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Drops only the calling thread's instance; the next Instance call on that thread starts
        /// with no resultset and no cache, so its first read reloads everything.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Shared cursor for every operation in this class. Delete and Update seek on it and then
        /// act on the current row, so nothing may move it between those two steps.
        /// </summary>
        private ResultsetWrapper resultset;

        /// <summary>
        /// Returns the open resultset as it is. A closed one is disposed and replaced by a new one
        /// over ID, Category, Description, DateCreated and LastUpdated, and a null field simply
        /// gets a new one.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }
                resultset = Sql.CreateUpdateableResultset(connection,
                    AppUserPreferenceCategoryTable.ID,
                    AppUserPreferenceCategoryTable.Category,
                    AppUserPreferenceCategoryTable.Description,
                    AppUserPreferenceCategoryTable.DateCreated,
                    AppUserPreferenceCategoryTable.LastUpdated
                    );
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

        /// <summary>
        /// Cache of every row keyed by ID, valid only while the resultset it was read from stays
        /// open.
        /// </summary>
        private Dictionary<int, AppUserPreferenceCategory> dictionary;

        private Dictionary<int, AppUserPreferenceCategory> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // The cache is rebuilt when there is none yet, or when the field resultset is missing
            // or closed, so a cache read through a closed cursor is not reused.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, AppUserPreferenceCategory>();
                // This local shadows the field, but GetResultset stores the new resultset in the
                // field as well, so both refer to the same object.
                ResultsetWrapper resultset = GetResultset(connection);
                bool goodRead = resultset.ReadFirst();

                while (goodRead)
                {
                    AppUserPreferenceCategory entity = new AppUserPreferenceCategory();
                    ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws on a repeated key, so two rows with the same ID would
                    // stop the load here; PopulateDictionary keeps the first instead.
                    dictionary.Add(entity.ID, entity);
                    goodRead = resultset.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Fills a dictionary supplied by the caller from a DataTable rather than from the
        /// resultset. A row whose ID is already a key is skipped, so for duplicates the first row
        /// wins and existing entries are never replaced. This class's own cache is not touched.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, AppUserPreferenceCategory> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                AppUserPreferenceCategory entity = new AppUserPreferenceCategory();
                entity.ID = Sql.ReadInt(row, AppUserPreferenceCategoryTable.ID);
                entity.Category = Sql.ReadString(row, AppUserPreferenceCategoryTable.Category);
                entity.Description = Sql.ReadString(row, AppUserPreferenceCategoryTable.Description);
                entity.DateCreated = Sql.ReadDateTime(row, AppUserPreferenceCategoryTable.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, AppUserPreferenceCategoryTable.LastUpdated);
                // Cleared after all the fields are set, so loading values does not count as an
                // edit.
                entity.IsDirty = false;
                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        /// <summary>
        /// Copies the five columns of the resultset's current row into the entity; the caller
        /// positions the cursor first with ReadFirst, ReadNext or SeekRecord.
        /// </summary>
        private void ReadResultset(AppUserPreferenceCategory entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            entity.ID = Sql.ReadInt(resultset, AppUserPreferenceCategoryTable.ID);
            entity.Category = Sql.ReadString(resultset, AppUserPreferenceCategoryTable.Category);
            entity.Description = Sql.ReadString(resultset, AppUserPreferenceCategoryTable.Description);
            entity.DateCreated = Sql.ReadDateTime(resultset, AppUserPreferenceCategoryTable.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, AppUserPreferenceCategoryTable.LastUpdated);
            entity.IsDirty = false;
        }

        private void WriteResultset(ResultsetWrapper resultset, AppUserPreferenceCategory entity)
        {
            // Only Category, Description and the timestamps are written; the ID is not, and Create
            // takes it from SaveNewRecord instead.
            Sql.Write(resultset, AppUserPreferenceCategoryTable.Category, entity.Category);
            Sql.Write(resultset, AppUserPreferenceCategoryTable.Description, entity.Description);
            // Timestamps take the local current time. DateCreated is written only for a new
            // entity (ID 0); LastUpdated on every write. The entity's own values are not written.
            if (entity.ID == 0) Sql.Write(resultset, AppUserPreferenceCategoryTable.DateCreated, DateTime.Now);
            Sql.Write(resultset, AppUserPreferenceCategoryTable.LastUpdated, DateTime.Now);
        }

        /// <summary>
        /// Never returns null. With the cache, an unknown ID yields a fresh entity whose ID is 0,
        /// so passing that to Save creates a new row rather than updating one.
        /// </summary>
        public AppUserPreferenceCategory Read(ConnectionWrapper connection, int id)
        {
            AppUserPreferenceCategory entity = null;
            if (UseDictionary)
            {
                Dictionary<int, AppUserPreferenceCategory> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // A clone, so edits by the caller leave the cached copy unchanged until Save
                    // succeeds.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new AppUserPreferenceCategory();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                entity = new AppUserPreferenceCategory();
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        /// <summary>
        /// Returns clones of every cached entity in the dictionary's enumeration order; an empty
        /// table gives an empty list.
        /// </summary>
        internal List<AppUserPreferenceCategory> ReadAll(ConnectionWrapper connection)
        {
            List<AppUserPreferenceCategory> list = new List<AppUserPreferenceCategory>();

            if (UseDictionary)
            {
                Dictionary<int, AppUserPreferenceCategory> dictionary = GetDictionary(connection);
                foreach (AppUserPreferenceCategory tmp in dictionary.Values)
                {
                    AppUserPreferenceCategory entity = tmp.Clone();
                    entity.IsDirty = false;
                    list.Add(entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                bool goodRead = resultset.ReadFirst();

                while (goodRead)
                {
                    AppUserPreferenceCategory entity = new AppUserPreferenceCategory();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    list.Add(entity);
                    goodRead = resultset.ReadNext();
                }
            }
            return list;
        }

        /// <summary>
        /// The checks run in order: deletion wins over everything, then an ID of 0 means create,
        /// then the dirty flag means update. An existing entity that is neither dirty nor marked is
        /// left alone and the result is true.
        /// </summary>
        public bool Save(ConnectionWrapper connection, AppUserPreferenceCategory entity)
        {
            bool goodWrite = true;
            if (goodWrite)
            {
                if (entity.MarkedForDeletion) goodWrite &= Delete(connection, entity);
                else if (entity.ID == 0) goodWrite &= Create(connection, entity);
                else if (entity.IsDirty) goodWrite &= Update(connection, entity);
            }
            return goodWrite;
        }

        /// <summary>
        /// Saves in list order and stops at the first failure, leaving the later entities unsaved;
        /// entities saved before the failure stay saved. An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<AppUserPreferenceCategory> entities)
        {
            bool goodWrite = true;
            foreach (AppUserPreferenceCategory entity in entities)
            {
                goodWrite &= Save(connection, entity);
                if (!goodWrite) break;
            }
            return goodWrite;
        }

        /// <summary>
        /// Fills the given entity from a DataRow without reading or changing the cache.
        /// </summary>
        public void Populate(AppUserPreferenceCategory entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, AppUserPreferenceCategoryTable.ID);
            entity.Category = Sql.ReadString(row, AppUserPreferenceCategoryTable.Category);
            entity.Description = Sql.ReadString(row, AppUserPreferenceCategoryTable.Description);
            entity.DateCreated = Sql.ReadDateTime(row, AppUserPreferenceCategoryTable.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, AppUserPreferenceCategoryTable.LastUpdated);
            entity.IsDirty = false;
        }

        private bool Delete(ConnectionWrapper connection, AppUserPreferenceCategory entity)
        {
            bool goodWrite = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // When no row has the entity's ID, nothing is deleted and the method still returns
            // true.
            if (resultset.SeekRecord(entity.ID))
            {
                goodWrite &= resultset.Delete();
                // The cache entry is removed only after the row delete succeeds.
                if (goodWrite && UseDictionary)
                {
                    Dictionary<int, AppUserPreferenceCategory> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return goodWrite;
        }

        private bool Create(ConnectionWrapper connection, AppUserPreferenceCategory entity)
        {
            bool goodWrite = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // CreateNewRecord places the cursor on a blank row that WriteResultset then fills;
            // SaveNewRecord commits it and reports the new ID.
            goodWrite &= resultset.CreateNewRecord();
            if (goodWrite)
            {
                WriteResultset(resultset, entity);
                int id = 0;
                goodWrite &= resultset.SaveNewRecord(out id);
                if (goodWrite)
                {
                    // The entity takes the ID assigned on save. The cache then holds a copy,
                    // so later edits by the caller do not reach the cache.
                    entity.ID = id;
                    entity.IsDirty = false;
                    if (UseDictionary)
                    {
                        Dictionary<int, AppUserPreferenceCategory> dictionary = GetDictionary(connection);
                        // An ID already present in the cache is left as it is rather than
                        // overwritten.
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return goodWrite;
        }

        private bool Update(ConnectionWrapper connection, AppUserPreferenceCategory entity)
        {
            bool goodWrite = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // An ID with no row makes the update return false before anything is written.
            goodWrite &= resultset.SeekRecord(entity.ID);
            if (goodWrite)
            {
                WriteResultset(resultset, entity);
                goodWrite &= resultset.Update();
                if (goodWrite)
                {
                    entity.IsDirty = false;
                    if (UseDictionary)
                    {
                        Dictionary<int, AppUserPreferenceCategory> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // As in Create, the cache keeps a copy rather than the caller's
                            // object.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reached only after the row itself has been written, when the cache
                            // has no entry for that ID.
                            ArgumentValidation.Fail("Could not update AppUserPreferenceCategory with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }
            return goodWrite;
        }
    }
}
