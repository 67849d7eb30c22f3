/*
 * Loads and saves Filter rows through one updatable resultset per thread and keeps a cache of
 * every filter keyed by ID. The first read fills the cache from the resultset. After that, Read
 * and ReadAll hand out clones whose FilterType is fetched again from DefinitionPersistence. Save
 * chooses delete, create or update from the entity's state, writes through the same resultset and
 * then updates the cache to match. The cache is rebuilt whenever the resultset is missing or
 * closed, so the two share one lifetime.
 */
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SqlDriver.SDK;


namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.FilterInfo
{
    internal class FilterPersistence : BaseEntityPersistence
    {
        private ResultsetWrapper resultset = null;
        private Dictionary<int, Filter> dictionary = null;

        /// <summary>
        /// ThreadStatic gives each thread its own instance, resultset and cache, so a save on one
        /// thread does not update another thread's cache.
        /// </summary>
        [System.ThreadStatic]
        static private FilterPersistence instance = null;
        static public FilterPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FilterPersistence();
                }
                return instance;
            }

        }

        /// <summary>
        /// Drops only the calling thread's instance; the next Instance call creates a fresh one
        /// with no resultset or cache.
        /// </summary>
        static public void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Opens the resultset over the six Filter columns on first use and reopens it once it is
        /// closed, disposing the closed one first. The connection argument matters only when a
        /// resultset is opened; while one stays open, later calls reuse it whatever connection they
        /// pass.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }

                resultset = Sql.CreateUpdateableResultset(
                    connection,
                    Schema.Filter.ID,
                    Schema.Filter.Code,
                    Schema.Filter.Description,
                    Schema.Filter.FilterType_DefID,
                    Schema.Filter.DateCreated,
                    Schema.Filter.LastUpdated);
            }
            return resultset;
        }

        /// <summary>
        /// Returns true, so Read, ReadAll and the save methods take the cache path.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        private Dictionary<int, Filter> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The cache is rebuilt from scratch whenever the resultset is missing or closed, even
            // if a dictionary already exists, because its entries came from that resultset. Add
            // throws if two rows share an ID.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, Filter>();
                // This local shadows the field, but GetResultset also stores the opened resultset
                // in the field, so the check above sees it on the next call.
                ResultsetWrapper resultset = GetResultset(connection);

                bool result = resultset.ReadFirst();
                while (result)
                {
                    Filter filter = new Filter();
                    ReadResultset(filter, connection, resultset);
                    dictionary.Add(filter.ID, filter);
                    result = resultset.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Fills a dictionary supplied by the caller from a DataTable. When an ID is already
        /// present, the existing entry is kept and the row is skipped, whereas GetDictionary throws
        /// on a duplicate. Each row costs one DefinitionPersistence read for its FilterType.
        /// </summary>
        internal void PopulateDictionary(
            Dictionary<int, Filter> dictionary,
            ConnectionWrapper connection,
            DataTable table)
        {
            Filter filter;

            foreach (DataRow row in table.Rows)
            {
                filter = new Filter();
                filter.ID = Sql.ReadInt(row, Schema.Filter.ID);
                filter.Code = Sql.ReadString(row, Schema.Filter.Code);
                filter.Description = Sql.ReadString(row, Schema.Filter.Description);
                filter.FilterType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Filter.FilterType_DefID));
                filter.DateCreated = Sql.ReadDateTime(row, Schema.Filter.DateCreated);
                filter.LastUpdated = Sql.ReadDateTime(row, Schema.Filter.LastUpdated);
                filter.IsDirty = false;

                if (!dictionary.ContainsKey(filter.ID))
                {
                    dictionary.Add(filter.ID, filter);
                }
            }
        }

        /// <summary>
        /// Copies the resultset's current row into the entity, then clears IsDirty after all the
        /// assignments so the loaded entity starts clean.
        /// </summary>
        private void ReadResultset(Filter entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, Schema.Filter.ID);
            entity.Code = Sql.ReadString(resultset, Schema.Filter.Code);
            entity.Description = Sql.ReadString(resultset, Schema.Filter.Description);
            entity.FilterType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Filter.FilterType_DefID));
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.Filter.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.Filter.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// The ID column is never written, because the new ID comes back from SaveNewRecord.
        /// DateCreated is stamped only for a new entity (ID 0), and LastUpdated on every write,
        /// both in local time. FilterType must be set, or reading its ID throws
        /// NullReferenceException.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, Filter entity)
        {
            Sql.Write(resultset, Schema.Filter.Code, entity.Code);
            Sql.Write(resultset, Schema.Filter.Description, entity.Description);
            Sql.Write(resultset, Schema.Filter.FilterType_DefID, entity.FilterType.ID);
            if (entity.ID == 0)
            {
                Sql.Write(resultset, Schema.Filter.DateCreated, System.DateTime.Now);
            }
            Sql.Write(resultset, Schema.Filter.LastUpdated, System.DateTime.Now);
        }

        /// <summary>
        /// On a cache hit the caller gets a clone, so changes to it do not reach the cache until it
        /// is saved. Its FilterType is replaced with a fresh read from DefinitionPersistence. An
        /// unknown ID returns a new Filter, not null.
        /// </summary>
        public Filter Read(ConnectionWrapper connection, int id)
        {
            Filter entity = null;

            if (UseDictionary)
            {
                Dictionary<int, Filter> dictionary = GetDictionary(connection);

                if (dictionary.ContainsKey(id))
                {
                    entity = dictionary[id].Clone();
                    entity.FilterType = DefinitionPersistence.Instance.Read(connection, entity.FilterType.ID);
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new Filter();
                }
            }
            else
            {
                // Seeks the ID on the resultset and reads that row; a missing ID leaves the new
                // Filter as it was constructed.
                ResultsetWrapper resultset = GetResultset(connection);
                entity = new Filter();

                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.FilterType = DefinitionPersistence.Instance.Read(connection, entity.FilterType.ID);
                    entity.IsDirty = false;
                }
            }

            return entity;
        }

        /// <summary>
        /// The order follows the dictionary's enumeration. Every entry is cloned and its FilterType
        /// read again, so each filter costs one definition read.
        /// </summary>
        internal List<Filter> ReadAll(ConnectionWrapper connection)
        {
            List<Filter> entities = new List<Filter>();

            if (UseDictionary)
            {
                Dictionary<int, Filter> dictionary = GetDictionary(connection);

                foreach (Filter entity in dictionary.Values)
                {
                    Filter entityClone = entity.Clone();
                    entityClone.FilterType = DefinitionPersistence.Instance.Read(connection, entityClone.FilterType.ID);
                    entityClone.IsDirty = false;
                    entities.Add(entityClone);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                bool result = resultset.ReadFirst();

                while (result)
                {
                    Filter entity = new Filter();
                    ReadResultset(entity, connection, resultset);
                    entity.FilterType = DefinitionPersistence.Instance.Read(connection, entity.FilterType.ID);
                    entity.IsDirty = false;
                    entities.Add(entity);
                    result = resultset.ReadNext();
                }
            }
            return entities;
        }

        /// <summary>
        /// The checks run in a fixed order: deletion comes first, then ID 0 means create, then a
        /// dirty entity is updated. A clean, already saved entity is left alone and reports true. A
        /// new entity marked for deletion goes to Delete, where a failed seek returns true without
        /// any write.
        /// </summary>
        public bool Save(ConnectionWrapper connection, Filter entity)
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
        /// Saves in list order and stops at the first failure. Entities saved before that failure
        /// are not undone here, and an empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<Filter> entities)
        {
            bool success = true;

            foreach (Filter entity in entities)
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
        /// Same mapping as ReadResultset but from a DataRow. PopulateNoChildren below leaves
        /// FilterType untouched and makes no DefinitionPersistence call.
        /// </summary>
        public void Populate(Filter entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.Filter.ID);
            entity.Code = Sql.ReadString(row, Schema.Filter.Code);
            entity.Description = Sql.ReadString(row, Schema.Filter.Description);
            entity.FilterType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Filter.FilterType_DefID));
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Filter.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Filter.LastUpdated);
            entity.IsDirty = false;
        }

        internal void PopulateNoChildren(Filter entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.Filter.ID);
            entity.Code = Sql.ReadString(row, Schema.Filter.Code);
            entity.Description = Sql.ReadString(row, Schema.Filter.Description);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Filter.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Filter.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Returns true when no row has the entity's ID, so deleting a row that is already gone
        /// counts as success. The cache entry is removed only after the row delete succeeds.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, Filter entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);

            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();

                if (success && UseDictionary)
                {
                    Dictionary<int, Filter> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// CreateNewRecord, WriteResultset and SaveNewRecord must run in this order. The ID from
        /// SaveNewRecord is written back to the caller's entity before the cache stores its copy,
        /// so the cache key and the entity's ID match.
        /// </summary>
        private bool Create(ConnectionWrapper connection, Filter entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            success &= resultset.CreateNewRecord();

            if (success)
            {
                WriteResultset(resultset, entity);
                int newID = 0;
                success &= resultset.SaveNewRecord(out newID);
                if (success)
                {
                    entity.ID = newID;
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, Filter> dictionary = GetDictionary(connection);

                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // The cache holds a copy of the caller's instance; Read and
                            // ReadAll hand out clones of it.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return success;

        }

        /// <summary>
        /// A failed seek returns false without writing anything. Only after the resultset update
        /// succeeds is the entity marked clean and the cache refreshed.
        /// </summary>
        private bool Update(ConnectionWrapper connection, Filter entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            success &= resultset.SeekRecord(entity.ID);

            if (success)
            {
                WriteResultset(resultset, entity);
                success &= resultset.Update();
                if (success)
                {
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, Filter> dictionary = GetDictionary(connection);
                        // An updated filter must already be in the cache. A copy of the caller's
                        // instance replaces the cached one.
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            ArgumentValidation.Fail("Could not update Filter with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return success;

        }
    }
}
