/*
 * Loads, caches and saves Definition records through one updatable table resultset per thread.
 * Reads go through an in-memory dictionary keyed by ID, which GetDictionary fills by walking the
 * resultset from first row to last. Read and ReadAll hand out Clone results rather than the cached
 * instances. Save sends each entity to Delete, Create or Update according to its flags and ID.
 * Each of these moves the shared resultset cursor, writes or removes the row, and then brings the
 * dictionary entry into line with the table. The dictionary is rebuilt whenever the resultset is
 * found closed, so closing it forces a full reload on the next call.
 */
namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;

    using TORSATRA.Framework.SDK;
    using TORSATRA.Framework.SDK.Schema;
    using TORSATRA.SqlDriver.SDK;

    /// <summary>
    /// This class provides data persistence for
    /// <code>Definition</code> business objects (BOs).
    /// </summary>
    /// <remarks>The class provides methods for data persistence and related utilities.
    /// </remarks>
    internal class DefinitionPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// Shared cursor over the Definition table; Read, Delete, Create and Update all reposition
        /// it, so its current row only means something right after the call that moved it.
        /// </summary>
        private ResultsetWrapper resultset;
        /// <summary>
        /// Cache of Definition entities keyed by ID; GetDictionary rebuilds it whenever it is null
        /// or the resultset is null or closed.
        /// </summary>
        private Dictionary<int, Definition> dictionary;

        #region Singleton
        /// <summary>
        /// ThreadStatic gives each thread its own instance, and with it its own resultset and
        /// cache, so a save on one thread does not update another thread's dictionary.
        /// </summary>
        [ThreadStatic]
        private static DefinitionPersistence instance;

        /// <summary>Ensures that only one instance of this class exists per thread</summary>
        public static DefinitionPersistence Instance
        {
            get
            {
                // Created on first access from a given thread; no locking is involved because the
                // field is never shared between threads.
                if (instance == null)
                {
                    instance = new DefinitionPersistence();
                }

                return instance;
            }
        }

        /// <summary>Remove the singleton.  Should be done when clearing a component's cache.</summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                // Only the reference is dropped; the next Instance call on this thread builds a
                // new object whose resultset and dictionary start as null, so the next read
                // reloads the whole table.
                instance = null;
            }
        }
        #endregion

        #region Private methods for resultsets

        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // A null wrapper also counts as closed, so both the first call and any call after the
            // wrapper closed open a fresh one over the twelve Definition columns.
            if (resultset == null || resultset.IsClosed)
            {
                //If an old resultset is closed but not disposed, then dispose.
                if (resultset != null) resultset.Dispose();

                resultset = Sql.CreateUpdateableResultset(connection,
                    Schema.Definition.ID, 
                    Schema.Definition.DefinitionCategoryID, 
                    Schema.Definition.DisplayOrder, 
                    Schema.Definition.Description, 
                    Schema.Definition.ShortDescription, 
                    Schema.Definition.Value1, 
                    Schema.Definition.Value2, 
                    Schema.Definition.Value3, 
                    Schema.Definition.Value4, 
                    Schema.Definition.ColorValue, 
                    Schema.Definition.DateCreated, 
                    Schema.Definition.LastUpdated);
            }

            return resultset;
        }

        /// <summary>
        /// Fixed at true, so every read and save takes the dictionary path and the guard in
        /// GetDictionary never fails.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        private Dictionary<int, Definition> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The check reads the field before GetResultset runs, so a closed or never-opened
            // resultset triggers a full reload even when a dictionary already exists; old entries
            // are dropped by replacing the dictionary object.
            if (resultset == null || resultset.IsClosed || this.dictionary == null)
            {
                this.dictionary = new Dictionary<int, Definition>();

                // This local shadows the field; GetResultset also stores a reopened wrapper in the
                // field, so later calls find it open and reuse the cache.
                ResultsetWrapper resultset = this.GetResultset(connection);
                bool resultsFound = resultset.ReadFirst();
                while (resultsFound)
                {
                    Definition entity = new Definition();
                    this.ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws if an ID repeats, so this load depends on the ID
                    // column holding unique values.
                    this.dictionary.Add(entity.ID, entity);
                    resultsFound = resultset.ReadNext();
                }
            }

            return this.dictionary;
        }

        /// <summary>
        /// Fills a dictionary the caller owns from the rows of a DataTable and keeps the first row
        /// for any repeated ID: two rows with ID 7 leave only the first row's values.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, Definition> dictionary, ConnectionWrapper connection, DataTable table)
        {
            Definition entity;
            foreach (DataRow row in table.Rows)
            {
                entity = new Definition();
                entity.ID = Sql.ReadInt(row, Schema.Definition.ID);
                entity.DefinitionCategoryID = Sql.ReadInt(row, Schema.Definition.DefinitionCategoryID);
                entity.DisplayOrder = Sql.ReadInt(row, Schema.Definition.DisplayOrder);
                entity.Description = Sql.ReadString(row, Schema.Definition.Description);
                entity.ShortDescription = Sql.ReadString(row, Schema.Definition.ShortDescription);
                entity.Value1 = Sql.ReadString(row, Schema.Definition.Value1);
                entity.Value2 = Sql.ReadString(row, Schema.Definition.Value2);
                entity.Value3 = Sql.ReadString(row, Schema.Definition.Value3);
                entity.Value4 = Sql.ReadString(row, Schema.Definition.Value4);
                entity.ColorValue = Sql.ReadInt(row, Schema.Definition.ColorValue);
                entity.DateCreated = Sql.ReadDateTime(row, Schema.Definition.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.Definition.LastUpdated);
                // Values just loaded match the stored row, so the entity starts clean.
                entity.IsDirty = false;

                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }
        /// <summary>
        /// Copies the twelve columns of the resultset's current row into entity, so the caller must
        /// first position the cursor with ReadFirst, ReadNext or SeekRecord.
        /// </summary>
        private void ReadResultset(Definition entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            entity.ID = Sql.ReadInt(resultset, Schema.Definition.ID);
            entity.DefinitionCategoryID = Sql.ReadInt(resultset, Schema.Definition.DefinitionCategoryID);
            entity.DisplayOrder = Sql.ReadInt(resultset, Schema.Definition.DisplayOrder);
            entity.Description = Sql.ReadString(resultset, Schema.Definition.Description);
            entity.ShortDescription = Sql.ReadString(resultset, Schema.Definition.ShortDescription);
            entity.Value1 = Sql.ReadString(resultset, Schema.Definition.Value1);
            entity.Value2 = Sql.ReadString(resultset, Schema.Definition.Value2);
            entity.Value3 = Sql.ReadString(resultset, Schema.Definition.Value3);
            entity.Value4 = Sql.ReadString(resultset, Schema.Definition.Value4);
            entity.ColorValue = Sql.ReadInt(resultset, Schema.Definition.ColorValue);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.Definition.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.Definition.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes every column except ID, which comes back from SaveNewRecord on insert; ID 0 marks
        /// a new record, so only then is DateCreated stamped, while LastUpdated gets the local time
        /// on every write.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, Definition entity)
        {
            Sql.Write(resultset, Schema.Definition.DefinitionCategoryID, entity.DefinitionCategoryID);
            Sql.Write(resultset, Schema.Definition.DisplayOrder, entity.DisplayOrder);
            Sql.Write(resultset, Schema.Definition.Description, entity.Description);
            Sql.Write(resultset, Schema.Definition.ShortDescription, entity.ShortDescription);
            Sql.Write(resultset, Schema.Definition.Value1, entity.Value1);
            Sql.Write(resultset, Schema.Definition.Value2, entity.Value2);
            Sql.Write(resultset, Schema.Definition.Value3, entity.Value3);
            Sql.Write(resultset, Schema.Definition.Value4, entity.Value4);
            Sql.Write(resultset, Schema.Definition.ColorValue, entity.ColorValue);
            if (entity.ID == 0)
                Sql.Write(resultset, Schema.Definition.DateCreated, DateTime.Now);
            Sql.Write(resultset, Schema.Definition.LastUpdated, DateTime.Now);
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Reads the single entity from the database.
        /// </summary>
        /// <param name="id">The database record ID of the <code>Definition<code> to read.</param>
        /// <returns>A <code>Definition<code> entity populated with database record IDs.</returns>
        public Definition Read(ConnectionWrapper connection, int id)
        {
            // On the dictionary path a hit returns a Clone of the cached entity, not the cached
            // instance, and an unknown ID returns a new blank Definition rather than null.
            Definition entity = null;

            if (this.UseDictionary)
            {
                Dictionary<int, Definition> dictionary = this.GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new Definition();
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                entity = new Definition();
                // If the seek finds nothing, the blank entity is returned unchanged.
                if (resultset.SeekRecord(id))
                {
                    this.ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        /// <summary>
        /// Clones every cached entity in the dictionary's enumeration order, which Dictionary does
        /// not tie to ID or DisplayOrder; an empty table gives an empty list.
        /// </summary>
        internal List<Definition> ReadAll(ConnectionWrapper connection)
        {
            List<Definition> entities = new List<Definition>();
            if (this.UseDictionary)
            {
                Dictionary<int, Definition> dictionary = this.GetDictionary(connection);
                foreach (Definition dictEntity in dictionary.Values)
                {
                    Definition clone = dictEntity.Clone();
                    clone.IsDirty = false;
                    entities.Add(clone);
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                bool resultsFound = resultset.ReadFirst();
                while (resultsFound)
                {
                    Definition entity = new Definition();
                    this.ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    entities.Add(entity);
                    resultsFound = resultset.ReadNext();
                }
            }

            return entities;
        }

        /// <summary>
        /// Delegates to the one-argument overload and returns its list as is.
        /// </summary>
        internal List<Definition> ReadAll(ConnectionWrapper connection, List<DefinitionCategory> parents)
        {
            List<Definition> entities = ReadAll(connection);
            return entities;
        }

        
        /// <summary>
        /// Saves an entity.
        /// </summary>
        /// <returns><code>True</code> if successful, otherwise <code>false</code>.</returns>
        public bool Save(ConnectionWrapper connection, Definition entity)
        {
            // Deletion takes precedence, then ID 0 means create, then IsDirty means update; a
            // clean entity with a nonzero ID is left alone and the call reports success.
            bool succeeded = true;

            if (succeeded)
            {
                if (entity.MarkedForDeletion)
                {
                    succeeded &= this.Delete(connection, entity);
                }
                else if (entity.ID == 0)
                {
                    succeeded &= this.Create(connection, entity);
                }
                else if (entity.IsDirty)
                {
                    succeeded &= this.Update(connection, entity);
                }
            }

            return succeeded;
        }


        /// <summary>
        /// Saves a collection of entities, stopping at the first failure.
        /// </summary>
        /// <returns><code>True</code> if successful, otherwise <code>false</code>.</returns>
        public bool BulkSave(ConnectionWrapper connection, List<Definition> entities)
        {
            // Entities are saved in list order and the loop stops at the first failure; saves
            // already made stay in place, and an empty list returns true.
            bool succeeded = true;

            foreach (Definition entity in entities)
            {
                succeeded &= this.Save(connection, entity);
                if (!succeeded)
                {
                    break;
                }
            }

            return succeeded;
        }
        /// <summary>Initialises a <code>Definition<code> instance from database.</summary>
        /// <param name="entity">The <code>Definition<code> entity to populate.</param>
        /// <param name="row">A <code>DataRow<code> holding the record values.</param>
        public void Populate(Definition entity, ConnectionWrapper connection, DataRow row)
        {
            // Maps the same twelve columns as PopulateDictionary, but into an entity the caller
            // supplies, without touching the cache.
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.Definition.ID);
            entity.DefinitionCategoryID = Sql.ReadInt(row, Schema.Definition.DefinitionCategoryID);
            entity.DisplayOrder = Sql.ReadInt(row, Schema.Definition.DisplayOrder);
            entity.Description = Sql.ReadString(row, Schema.Definition.Description);
            entity.ShortDescription = Sql.ReadString(row, Schema.Definition.ShortDescription);
            entity.Value1 = Sql.ReadString(row, Schema.Definition.Value1);
            entity.Value2 = Sql.ReadString(row, Schema.Definition.Value2);
            entity.Value3 = Sql.ReadString(row, Schema.Definition.Value3);
            entity.Value4 = Sql.ReadString(row, Schema.Definition.Value4);
            entity.ColorValue = Sql.ReadInt(row, Schema.Definition.ColorValue);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Definition.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Definition.LastUpdated);
            entity.IsDirty = false;
        }

        #endregion
        #region Private load/save methods

        
        /// <summary>
        /// Deletes the entity from the database.
        /// </summary>
        /// <returns><code>True</code> if successful, otherwise <code>false</code>.</returns>
        private bool Delete(ConnectionWrapper connection, Definition entity)
        {
            bool succeeded = true;
            
            // Do the deletion of the entity here.
            ResultsetWrapper resultset = this.GetResultset(connection);
            // If no row has this ID, nothing is deleted, any cache entry stays and the method
            // still returns true.
            if (resultset.SeekRecord(entity.ID))
            {
                succeeded &= resultset.Delete();
                // The cache entry is removed only after the row delete succeeds, so cache and
                // table change together.
                if (succeeded && this.UseDictionary)
                {
                    Dictionary<int, Definition> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return succeeded;
        }

        
        /// <summary>
        /// Creates the entity in the database.
        /// </summary>
        /// <returns><code>True</code> if successful, otherwise <code>false</code>.</returns>
        private bool Create(ConnectionWrapper connection, Definition entity)
        {
            bool succeeded = true;

            ResultsetWrapper resultset = this.GetResultset(connection);
            // CreateNewRecord opens a pending record on the wrapper, so the writes in
            // WriteResultset go to that record instead of the current row.
            succeeded &= resultset.CreateNewRecord();
            if (succeeded)
            {
                // Do the creation of the entity here.
                this.WriteResultset(resultset, entity);
                int entityID;
                // SaveNewRecord inserts the pending record and hands back the key read from the
                // table, which becomes the entity's ID.
                succeeded &= resultset.SaveNewRecord(out entityID);
                if (succeeded)
                {
                    entity.ID = entityID;
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, Definition> dictionary = this.GetDictionary(connection);
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // The cache holds a clone, so later edits to the caller's object do
                            // not show in the cache without a save.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return succeeded;
        }

        
        /// <summary>
        /// Updates the entity in the database.
        /// </summary>
        /// <returns><code>True</code> if successful, otherwise <code>false</code>.</returns>
        private bool Update(ConnectionWrapper connection, Definition entity)
        {
            bool succeeded = true;

            ResultsetWrapper resultset = this.GetResultset(connection);
            // If the ID has no row, the update fails without writing anything.
            succeeded &= resultset.SeekRecord(entity.ID);
            if (succeeded)
            {
                this.WriteResultset(resultset, entity);
                succeeded &= resultset.Update();
                if (succeeded)
                {
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, Definition> dictionary = this.GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // This also replaces the cached entry with a copy of the caller's
                            // instance.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reached when the row exists in the table but has no entry in the
                            // cache.
                            ArgumentValidation.Fail("Could not update Definition with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return succeeded;
        }

        #endregion

    }
}
