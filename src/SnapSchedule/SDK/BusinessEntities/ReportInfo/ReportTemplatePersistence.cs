/*
 * Loads and saves ReportTemplate records through one updateable resultset per thread, and keeps an
 * in-memory cache of them keyed by ID. Reads go through GetDictionary, which fills the cache by
 * walking every row of the resultset and refills it whenever that resultset is closed. Callers
 * receive clones, with TemplateType read again from DefinitionPersistence. Save sends each entity
 * to Delete, Create or Update according to its deletion mark, a zero ID and its dirty flag, and
 * each write path patches the cache only after the database step succeeds. The Populate methods
 * fill entities from DataRow data instead of the resultset.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ReportInfo
{
    // TORSATRA.SDK:PERSISTENCE
    internal class ReportTemplatePersistence : BaseEntityPersistence
    {
        #region Static Access

        /// <summary>
        /// ThreadStatic gives each thread its own instance, so the resultset and cache below are
        /// never shared across threads; a change saved on one thread does not reach another
        /// thread's cache.
        /// </summary>
        [System.ThreadStatic]
        private static ReportTemplatePersistence instance;

        public static ReportTemplatePersistence Instance
        {
            get
            {
                // Built lazily on the first access from each thread; the ThreadStatic field starts
                // out null on every thread.
                if(instance == null)
                {
                    instance = new ReportTemplatePersistence();
                }

                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance. The next Instance access on that thread
        /// builds a new one, with an empty cache and no resultset.
        /// </summary>
        public static void KillInstance()
        {
            if(instance != null)
            {
                instance = null;
            }
        }

        #endregion

        #region Resultset

        /// <summary>
        /// Lazily opened by GetResultset and shared by every read and write path in this class. Its
        /// open or closed state also decides whether GetDictionary rebuilds the cache.
        /// </summary>
        private ResultsetWrapper resultset = null;

        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // A closed resultset is disposed and replaced. The connection argument matters only
            // when a resultset is opened here; while the current one stays open, later calls reuse
            // it whatever connection they pass.
            if(resultset == null || resultset.IsClosed)
            {
                if(resultset != null)
                {
                    resultset.Dispose();
                }

                // Opens an updateable resultset over these ten ReportTemplate columns.
                // ReadResultset and WriteResultset can only touch fields listed here.
                resultset = Sql.CreateUpdateableResultset(connection, new TORSATRA.Framework.SDK.Schema.Field[] { TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.ID, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Name, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Description, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.TemplateType_DefID, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsActive, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsDefault, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.FileData, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DefaultFileData, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DateCreated, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.LastUpdated });
            }

            return resultset;
        }

        #endregion

        #region Dictionary

        // TORSATRA.SDK:DICTIONARY:USE
        private bool UseDictionary { get { return true; } }
        /// <summary>
        /// The ID-keyed cache of ReportTemplate entities. UseDictionary always returns true, so
        /// Read and ReadAll always take the cached branch and never reach their resultset-only
        /// branches.
        /// </summary>
        private Dictionary<int, ReportTemplate> dictionary = null;

        // TORSATRA.SDK:DICTIONARY:GET
        private Dictionary<int, ReportTemplate> GetDictionary(ConnectionWrapper connection)
        {
            if(!this.UseDictionary)
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

            // This tests the field before GetResultset runs, so a closed or missing resultset
            // forces a full rebuild. The old cache is discarded, and every row is read again with
            // a DefinitionPersistence lookup for each one.
            if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null)
            {
               	this.dictionary = new Dictionary<int, ReportTemplate>();

	            ResultsetWrapper resultset = GetResultset(connection);
	            // ReadFirst and ReadNext move the shared resultset's cursor, so after a rebuild it
	            // no longer sits on any record sought earlier.
	            bool success = resultset.ReadFirst();

	            while(success)
                {
            		ReportTemplate _ReportTemplate = new ReportTemplate();
            		ReadResultset(_ReportTemplate, connection, resultset);
            		// Dictionary.Add throws on a repeated key, so two rows with the same ID would
            		// stop the rebuild partway, with the cache field already replaced.
            		this.dictionary.Add(_ReportTemplate.ID, _ReportTemplate);

		        	success = resultset.ReadNext();
		        }
            }

            return this.dictionary;
        }

        /// <summary>
        /// Fills a dictionary the caller supplies, not the cached one, from the rows of a
        /// DataTable. Each row costs one DefinitionPersistence lookup for its TemplateType.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, ReportTemplate> dictionary, ConnectionWrapper connection, DataTable table)
        {
            ReportTemplate _ReportTemplate;

            foreach(DataRow row in table.Rows)
            {
            	_ReportTemplate = new ReportTemplate();
            	_ReportTemplate.ID = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.ID);
            	_ReportTemplate.Name = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Name);
            	_ReportTemplate.Description = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Description);
            	_ReportTemplate.TemplateType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.TemplateType_DefID));
            	_ReportTemplate.IsActive = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsActive);
            	_ReportTemplate.IsDefault = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsDefault);
            	_ReportTemplate.FileData = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.FileData);
            	_ReportTemplate.DefaultFileData = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DefaultFileData);
            	_ReportTemplate.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DateCreated);
            	_ReportTemplate.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.LastUpdated);
            	_ReportTemplate.IsDirty = false;

            	// When two rows share an ID, the first one wins and later ones are skipped, so
            	// duplicate IDs do not throw here, unlike in GetDictionary.
            	if(!dictionary.ContainsKey(_ReportTemplate.ID))
            	{
            		dictionary.Add(_ReportTemplate.ID, _ReportTemplate);
            	}
            }
        }

        /// <summary>
        /// Copies the resultset's current row into the entity, so the cursor must already be on a
        /// record, either through ReadFirst, ReadNext or SeekRecord.
        /// </summary>
        private void ReadResultset(ReportTemplate entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.ID);
            entity.Name = Sql.ReadString(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Name);
            entity.Description = Sql.ReadString(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Description);
            entity.TemplateType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.TemplateType_DefID));
            entity.IsActive = Sql.ReadBoolean(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsActive);
            entity.IsDefault = Sql.ReadBoolean(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsDefault);
            entity.FileData = Sql.ReadString(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.FileData);
            entity.DefaultFileData = Sql.ReadString(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DefaultFileData);
            entity.DateCreated = Sql.ReadDateTime(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// ID is never written: Create gets it back from SaveNewRecord and Update locates the row
        /// with SeekRecord. TemplateType must not be null, because its ID is read here.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, ReportTemplate entity)
        {
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Name, entity.Name);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Description, entity.Description);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.TemplateType_DefID, entity.TemplateType.ID);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsActive, entity.IsActive);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsDefault, entity.IsDefault);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.FileData, entity.FileData);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DefaultFileData, entity.DefaultFileData);
            // LastUpdated takes the local clock at the moment of writing; DateCreated does so only
            // for inserts, and an update leaves the stored value. The entity's own values are not
            // written.
            if (entity.ID == 0)
                Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DateCreated, DateTime.Now);
            // The caller's entity keeps its old DateCreated and LastUpdated, because only the
            // resultset receives these clock values.
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.LastUpdated, DateTime.Now);
        }

        #endregion

        #region IBMSEntityPersistence Members

        // TORSATRA.SDK:PERSISTENCE:READ(<int>)
        public ReportTemplate Read(ConnectionWrapper connection, int id)
        {
            ReportTemplate entity = null;

            // A cache hit returns a clone. A miss returns a new, unpopulated ReportTemplate rather
            // than null, so callers have to check the result themselves instead of testing for
            // null.
            if (this.UseDictionary)
            {
                Dictionary<int, ReportTemplate> dictionary = GetDictionary(connection);

                if (dictionary.ContainsKey(id))
                {
                    entity = dictionary[id].Clone();
                    // Replaces the TemplateType carried over by the clone with one freshly
                    // obtained from DefinitionPersistence for the same ID. IsDirty is then reset,
                    // so the returned object starts out unchanged.
                    entity.TemplateType = DefinitionPersistence.Instance.Read(connection, entity.TemplateType.ID);
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new ReportTemplate();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                entity = new ReportTemplate();

                // When SeekRecord finds no record, the empty new entity is returned unchanged.
                if (resultset.SeekRecord(id))
                {
                    this.ReadResultset(entity, connection, resultset);
                    entity.TemplateType = DefinitionPersistence.Instance.Read(connection, entity.TemplateType.ID);
                    entity.IsDirty = false;
                }
            }

            return entity;
        }

        // TORSATRA.SDK:PERSISTENCE:READ(list)
        internal List<ReportTemplate> ReadAll(ConnectionWrapper connection)
        {
           	List<ReportTemplate> entities = new List<ReportTemplate>();
            ReportTemplate entity;

            if(this.UseDictionary)
            {
            	Dictionary<int, ReportTemplate> dictionary = this.GetDictionary(connection);

	            // Entries come out in the dictionary's enumeration order, and each one is cloned,
	            // so changing a returned entity does not alter the cache until it is saved.
	            foreach(ReportTemplate _ReportTemplate in dictionary.Values)
	            {
		            entity = _ReportTemplate.Clone();
		            entity.TemplateType = DefinitionPersistence.Instance.Read(connection, entity.TemplateType.ID);
		            entity.IsDirty = false;

		            entities.Add(entity);
	            }
            }
            else
            {
            	ResultsetWrapper resultset = GetResultset(connection);
	            bool success = resultset.ReadFirst();

	            while(success)
                {
                    entity = new ReportTemplate();
                    this.ReadResultset(entity, connection, resultset);
                    entity.TemplateType = DefinitionPersistence.Instance.Read(connection, entity.TemplateType.ID);
                    entity.IsDirty = false;

                    entities.Add(entity);

                    success = resultset.ReadNext();
                }
            }

            return entities;
        }

        /// <summary>
        /// The checks run in a fixed order. An entity marked for deletion goes to Delete even when
        /// its ID is 0. A nonzero ID that is not dirty does no work and returns true.
        /// </summary>
        public bool Save(ConnectionWrapper connection, ReportTemplate entity)
        {
            bool success = true;

            if(success)
            {
                if(entity.MarkedForDeletion)
                {
                    success &= this.Delete(connection, entity);
                }
                else if (entity.ID == 0)
                {
                    success &= this.Create(connection, entity);
                }
                else if(entity.IsDirty)
                {
                    success &= this.Update(connection, entity);
                }
            }

            return success;
        }

        /// <summary>
        /// Stops at the first failed Save and returns false. Entities saved before it stay saved,
        /// and later ones are not tried. An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<ReportTemplate> entities)
        {
            bool success = true;

            foreach (ReportTemplate _entity in entities)
            {
                success &= Save(connection, _entity);

                if (!success)
                    break;
            }

            return success;
        }

        /// <summary>
        /// Fills the entity from a DataRow with one DefinitionPersistence lookup, and leaves the
        /// cache alone.
        /// </summary>
        public void Populate(ReportTemplate entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.ID);
            entity.Name = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Name);
            entity.Description = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Description);
            entity.TemplateType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.TemplateType_DefID));
            entity.IsActive = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsActive);
            entity.IsDefault = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsDefault);
            entity.FileData = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.FileData);
            entity.DefaultFileData = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DefaultFileData);
            entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.LastUpdated);
            entity.IsDirty = false;
        }
        
        /// <summary>
        /// Same as Populate but skips TemplateType, so the entity keeps whatever TemplateType it
        /// already had, and no connection is needed.
        /// </summary>
        internal void PopulateNoChildren(ReportTemplate entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.ID);
            entity.Name = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Name);
            entity.Description = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.Description);
            entity.IsActive = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsActive);
            entity.IsDefault = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.IsDefault);
            entity.FileData = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.FileData);
            entity.DefaultFileData = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DefaultFileData);
            entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.ReportTemplate.LastUpdated);
            entity.IsDirty = false;
        }

        private bool Delete(ConnectionWrapper connection, ReportTemplate entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);

	        // When no record matches the ID, success stays true and the cache is left as it is.
	        if (resultset.SeekRecord(entity.ID))
	        {
                success &= resultset.Delete();

                // Remove the entity from the dictionary
                if (success && this.UseDictionary)
                {
                    // GetDictionary may rebuild the cache here if the resultset was closed, and a
                    // rebuild after the delete no longer contains the row, so ContainsKey guards
                    // the Remove.
                    Dictionary<int, ReportTemplate> dictionary = GetDictionary(connection);

                    if(dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
	        }

            return success;
        }

        private bool Create(ConnectionWrapper connection, ReportTemplate entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // The order matters: WriteResultset runs while entity.ID is still 0, so DateCreated
            // gets written. Assigning the new ID before the write would skip it.
            success &= resultset.CreateNewRecord();

            if (success)
            {
                this.WriteResultset(resultset, entity);

                int id = 0;
                // SaveNewRecord reports the ID of the new record, and only on success is it copied
                // into the caller's entity.
                success &= resultset.SaveNewRecord(out id);

                if (success)
                {
                    entity.ID = id;
                    entity.IsDirty = false;

                    // Add the cached instance
                    if (this.UseDictionary)
                    {
                        Dictionary<int, ReportTemplate> dictionary = GetDictionary(connection);

                        // If the cache was just rebuilt from the resultset, it may already hold
                        // the new row, so the check prevents a duplicate-key exception.
                        if(!dictionary.ContainsKey(entity.ID))
                        {
                            // A clone goes into the cache, so later changes to the caller's
                            // object do not reach the cache before a save.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return success;
        }

        private bool Update(ConnectionWrapper connection, ReportTemplate entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);

            // A failed seek returns false without writing, so an entity whose ID has no row is not
            // updated.
            success &= resultset.SeekRecord(entity.ID);

            if (success)
            {
                this.WriteResultset(resultset, entity);

                success &= resultset.Update();

                if (success)
                {
                    entity.IsDirty = false;

                    // Update the cached instance
                    if (this.UseDictionary)
                    {
                        Dictionary<int, ReportTemplate> dictionary = GetDictionary(connection);

                        // The cache has to hold the ID already. If it does not,
                        // ArgumentValidation.Fail is called after the database update has already
                        // succeeded.
                        if(dictionary.ContainsKey(entity.ID))
                        {
                            // A clone of the caller's object replaces the cached entry.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            ArgumentValidation.Fail("Could not update ReportTemplate with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return success;
        }

        #endregion
    }
}
