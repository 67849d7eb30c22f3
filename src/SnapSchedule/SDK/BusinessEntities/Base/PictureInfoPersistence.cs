/*
 * Loads, caches and saves PictureInfo records through one updateable resultset over the ID,
 * Picture, DateCreated and LastUpdated columns. Each thread gets its own instance through
 * Instance, and with it its own open resultset and its own dictionary cache keyed by ID. Read and
 * ReadAll hand out clones from that cache, so callers only ever edit copies. Save routes each
 * entity to Delete, Create or Update, which change the row first and only then bring the cache in
 * line. The cache is built from the resultset the first time it is needed, and again whenever the
 * resultset has been closed.
 */
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
	internal class PictureInfoPersistence : BaseEntityPersistence
	{
        /// <summary>
        /// Shared by every read and write on this instance; GetResultset reopens it when it is null
        /// or closed.
        /// </summary>
        private ResultsetWrapper resultset = null;
        /// <summary>
        /// Cache of every row keyed by ID, holding private copies that are never handed to callers
        /// directly; GetDictionary rebuilds it when this field or the resultset is missing.
        /// </summary>
        private Dictionary<int, PictureInfo> dictionary = null;

		#region Singleton Instance
        /// <summary>
        /// ThreadStatic gives each thread its own field, so two threads never share one instance,
        /// cache or resultset.
        /// </summary>
        [System.ThreadStatic]
        private static PictureInfoPersistence instance = null;
		/// <summary>
		/// Using the WIC pattern, provides singleton access to an Instance of this class. 
		/// </summary>
		public static PictureInfoPersistence Instance
		{
			get 
			{
				if (instance == null)
				{
					instance = new PictureInfoPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Use this only if you know what your doing...
		/// Basically this forces a brand new instance to be created next time you access the singleton
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				// Only the calling thread's instance is dropped; other threads keep theirs until
				// they call this themselves.
				instance = null;
			}
		}
		#endregion

        #region Private resultset
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // A closed resultset is disposed and replaced by a fresh one over the same four
            // columns; an open one is reused as is.
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null) resultset.Dispose();
                resultset = Sql.CreateUpdateableResultset(connection, new Field[] {
						Schema.PictureInfo.ID,
						Schema.PictureInfo.Picture, 
						Schema.PictureInfo.DateCreated, 
						Schema.PictureInfo.LastUpdated });
            }
            return resultset;
        }
        #endregion

        #region Private Dictionary

        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        private Dictionary<int, PictureInfo> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // Checking the resultset as well as the dictionary means that once the resultset
            // closes, the next call reloads every row from a fresh one.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, PictureInfo>();
                ResultsetWrapper resultset = GetResultset(connection);
                bool valid = resultset.ReadFirst();
                while (valid == true)
                {
					PictureInfo entity = new PictureInfo();
                    ReadResultset(entity, connection, resultset);
                    // Add throws if two rows share an ID, unlike PopulateDictionary, which keeps
                    // the first and skips the rest.
                    dictionary.Add(entity.ID, entity); 
                    valid = resultset.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Fills a caller-supplied dictionary from a DataTable instead of the resultset; rows whose
        /// ID is already present are skipped, so for duplicates the first row wins and existing
        /// entries are never replaced.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, PictureInfo> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                PictureInfo entity = new PictureInfo();
                entity.ID = Sql.ReadInt(row, Schema.PictureInfo.ID);
                entity.Picture = Sql.ReadImage(row, Schema.PictureInfo.Picture);
                entity.DateCreated = Sql.ReadDateTime(row, Schema.PictureInfo.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.PictureInfo.LastUpdated);
                entity.IsDirty = false;

                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }
		#endregion

        #region Read from Resultset

        /// <summary>
        /// Copies the current row's four columns into the entity and clears IsDirty last, so a
        /// freshly read entity counts as unchanged.
        /// </summary>
        private void ReadResultset(PictureInfo entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
			ArgumentValidation.CheckNull(resultset, "resultset");
            entity.ID = Sql.ReadInt(resultset, Schema.PictureInfo.ID);
            entity.Picture = Sql.ReadImage(resultset, Schema.PictureInfo.Picture);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.PictureInfo.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.PictureInfo.LastUpdated);
            entity.IsDirty = false;
        }
        #endregion

        #region Write to Resultset

        private void WriteResultset(ResultsetWrapper resultset, PictureInfo entity)
        {            
            // ID is not written, because the new value comes back from SaveNewRecord. DateCreated
            // is set to now only for a new record; LastUpdated is set to now on every write.
            Sql.Write(resultset, Schema.PictureInfo.Picture, entity.Picture);
            if (entity.ID == 0) Sql.Write(resultset, Schema.PictureInfo.DateCreated, System.DateTime.Now);
            Sql.Write(resultset, Schema.PictureInfo.LastUpdated, System.DateTime.Now);
        }        
		#endregion

        #region CRUD

        public PictureInfo Read(ConnectionWrapper connection, int id)
        {
            PictureInfo entity = null;

            if (UseDictionary)
            {
                Dictionary<int, PictureInfo> dictionary = GetDictionary(connection);

                // The clone keeps the cached copy private; an unknown ID yields a blank
                // PictureInfo with ID 0, which Save would treat as a new record rather than report
                // as missing.
                if (dictionary.ContainsKey(id))
                {
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new PictureInfo();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                entity = new PictureInfo();

                if (resultset.SeekRecord(id) == true)
                {                    
                    this.ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        internal List<PictureInfo> ReadAll(ConnectionWrapper connection)
        {
            List<PictureInfo> entities = new List<PictureInfo>();

            if (UseDictionary)
            {
                Dictionary<int, PictureInfo> dictionary = GetDictionary(connection);

                // Every cached entry is cloned, so the returned list can be changed freely; its
                // order follows dictionary enumeration, not ID.
                foreach (PictureInfo e in dictionary.Values)
                {
                    PictureInfo entity = e.Clone();
                    entity.IsDirty = false;
                    entities.Add(entity);                   
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                bool valid = resultset.ReadFirst();

                while (valid == true)
                {
                    PictureInfo entity = new PictureInfo();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    entities.Add(entity);

                    valid = resultset.ReadNext();
                }
            }
            return entities;
        }

        public bool Save(ConnectionWrapper connection, PictureInfo entity)
        {
            bool result = true;

            if (result == true)
            {
                // Deletion wins over everything else, then ID 0 means a new record, then IsDirty
                // means an update; a clean existing entity is left alone and the method reports
                // true.
                if (entity.MarkedForDeletion == true)
                {
                    result &= Delete(connection, entity);
                }
                else if (entity.ID == 0)
                {
                    result &= Create(connection, entity);
                }
                else if (entity.IsDirty == true)
                {
                    result &= Update(connection, entity);
                }
            }
            return result;
        }

        /// <summary>
        /// Saves in list order and stops at the first false; entities before it have already been
        /// written and are not undone, and later ones are not attempted. An empty list returns
        /// true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<PictureInfo> entities)
        {
            bool result = true;
            foreach (PictureInfo entity in entities)
            {
                result &= Save(connection, entity);
                if (result == false)
                {
                    //something went wrong so abort the loop
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Populate this object instance using the values inside the DataRow.
        /// </summary>
        /// <param name="row"></param>
        public void Populate(PictureInfo entity, ConnectionWrapper connection, DataRow row)
        {
            // Same column mapping as ReadResultset, but taken from a DataRow; a null row is
            // rejected by CheckNull before any field is touched.
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.PictureInfo.ID);
            entity.Picture = Sql.ReadImage(row, Schema.PictureInfo.Picture);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.PictureInfo.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.PictureInfo.LastUpdated);
            entity.IsDirty = false;
        }
		#endregion

        #region Private

        private bool Delete(ConnectionWrapper connection, PictureInfo entity)
        {
            bool result = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // A record that cannot be found is not an error: result stays true and the cache is
            // left as is.
            if (resultset.SeekRecord(entity.ID) == true)
            {
                result &= resultset.Delete();
                // The cached copy is removed only after the row delete succeeds, so a failed
                // delete leaves the cache matching the table.
                if (result == true && this.UseDictionary == true)
                {
                    Dictionary<int, PictureInfo> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return result;
        }

        private bool Create(ConnectionWrapper connection, PictureInfo entity)
        {
            bool result = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // The order is CreateNewRecord, write the columns, then SaveNewRecord, which supplies
            // the generated ID; the entity receives that ID only once the save succeeds.
            result &= resultset.CreateNewRecord();
            if (result)
            {
                this.WriteResultset(resultset, entity);
                int newID = 0;
                result &= resultset.SaveNewRecord(out newID);
                if (result)
                {
                    // The timestamps written by WriteResultset go only to the row; the entity and
                    // its cached clone keep the DateCreated and LastUpdated values they already
                    // had.
                    entity.ID = newID;
                    entity.IsDirty = false;
                    if (this.UseDictionary == true)
                    {
                        Dictionary<int, PictureInfo> dictionary = GetDictionary(connection);
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // A clone of the caller's object is cached, so later edits to it
                            // do not show in the cache.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return result;
        }

        private bool Update(ConnectionWrapper connection, PictureInfo entity)
        {
            bool result = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // If the record is not found, nothing is written and the method returns false.
            result &= resultset.SeekRecord(entity.ID);
            if (result == true)
            {
                this.WriteResultset(resultset, entity);
                result &= resultset.Update();
                if (result == true)
                {
                    entity.IsDirty = false;
                    if (this.UseDictionary == true)
                    {
                        Dictionary<int, PictureInfo> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // A clone of the caller's instance replaces the cached one, as in
                            // Create.
                            dictionary[entity.ID] = entity.Clone(); //already added in add method...
                        }
                        else
                        {
                            // A successful row update whose ID has no cache entry counts as an
                            // inconsistency and is reported through ArgumentValidation.Fail.
                            TORSATRA.Framework.SDK.ArgumentValidation.Fail("Could not update PictureInfo with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }
            return result;
        }

        #endregion
	}
} 
