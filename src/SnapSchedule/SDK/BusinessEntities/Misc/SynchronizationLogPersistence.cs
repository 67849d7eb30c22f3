/*
 * Loads, caches and saves SynchronizationLog records through a per-thread singleton that keeps one
 * updateable resultset over the log's nine columns. Read, ReadAll, Create, Update and Delete all
 * reuse that resultset, and reads attach the ExternalSourceType by looking up its stored
 * definition ID through DefinitionPersistence. Save picks the operation from the entity's state:
 * marked for deletion, then new (ID 0), then dirty. A dictionary cache path sits behind
 * UseDictionary, but that property returns false, so every shown read and write goes straight to
 * the resultset. The DataRow and DataTable methods fill entities from query results produced by
 * other callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc
{
    /// <summary>
    /// Holds state per instance (the open resultset and the optional cache), so callers reach it
    /// through Instance rather than constructing it.
    /// </summary>
    internal class SynchronizationLogPersistence : BaseEntityPersistence
    {

        #region Variables

        /// <summary>
        /// Opened lazily by GetResultset and reused by every later call on the same instance until
        /// it is found closed.
        /// </summary>
        private ResultsetWrapper resultset;
        /// <summary>
        /// Cache keyed by entity ID, built only by GetDictionary and kept in step by Create, Update
        /// and Delete when caching is on.
        /// </summary>
        private Dictionary<int, SynchronizationLog> dictionary;

        /// <summary>
        /// Each thread sees its own copy of this field, starting as null, so each thread gets a
        /// separate instance with its own resultset and cache.
        /// </summary>
        [ThreadStatic]
        private static SynchronizationLogPersistence instance;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the calling thread's instance on first access; no locking is used because the
        /// backing field is per-thread.
        /// </summary>
        public static SynchronizationLogPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SynchronizationLogPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance; the next Instance call on this thread builds
        /// a fresh object that opens its own resultset.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion

        #region Manipulation

        /// <summary>
        /// Returns the open resultset, or opens a new updateable one when none exists or the last
        /// one is closed. ReadResultset and WriteResultset use these same columns, so a column
        /// added there must also be added to this field list.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (this.resultset == null || this.resultset.IsClosed)
            {
                // A closed resultset is still disposed before it is replaced, so its resources are
                // released.
                if (this.resultset != null)
                {
                    this.resultset.Dispose();
                }
                
                this.resultset = Sql.CreateUpdateableResultset(
                    connection, 
                    new Field[] { 
                        Schema.SynchronizationLog.ID, 
                        Schema.SynchronizationLog.Description, 
                        Schema.SynchronizationLog.CPUIdHash, 
                        Schema.SynchronizationLog.AutoSynchMinutes, 
                        Schema.SynchronizationLog.ExternalSourceType_DefID, 
                        Schema.SynchronizationLog.ExternalOptions, 
                        Schema.SynchronizationLog.LastSynchronized, 
                        Schema.SynchronizationLog.DateCreated, 
                        Schema.SynchronizationLog.LastUpdated } 
                    );
            }
            return this.resultset;
        }

        /// <summary>
        /// Constant switch for the cache; with false, every branch guarded by it in Read, ReadAll,
        /// Create, Update and Delete is skipped.
        /// </summary>
        private Boolean UseDictionary
        {
            get
            {
                return false;
            }
        }

        private Dictionary<int, SynchronizationLog> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The cache is rebuilt from the whole table whenever the resultset is missing or
            // closed, so a reopened resultset also invalidates any cached entries.
            if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null)
            {
                this.dictionary = new Dictionary<int, SynchronizationLog>();
                ResultsetWrapper resultset = GetResultset(connection);
                bool success = resultset.ReadFirst();
                while (success)
                {
                    SynchronizationLog entity = new SynchronizationLog();
                    this.ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws on a duplicate key, so this loop expects IDs to be
                    // unique in the table.
                    this.dictionary.Add(entity.ID, entity);
                    success = resultset.ReadNext();
                }
            }
            return this.dictionary;
        }

        #endregion

        #region Population Methods

        /// <summary>
        /// Builds one entity per row and adds it under its ID; when two rows share an ID the first
        /// one is kept and later ones are dropped. Each row also costs one DefinitionPersistence
        /// lookup.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, SynchronizationLog> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                SynchronizationLog entity = new SynchronizationLog();

                entity.ID = Sql.ReadInt(row, Schema.SynchronizationLog.ID);
                entity.Description = Sql.ReadString(row, Schema.SynchronizationLog.Description);
                entity.CPUIdHash = Sql.ReadString(row, Schema.SynchronizationLog.CPUIdHash);
                entity.AutoSynchMinutes = Sql.ReadInt(row, Schema.SynchronizationLog.AutoSynchMinutes);
                entity.ExternalSourceType = DefinitionPersistence.Instance.Read( connection, Sql.ReadInt( row, Schema.SynchronizationLog.ExternalSourceType_DefID ) );
                entity.ExternalOptions = Sql.ReadString(row, Schema.SynchronizationLog.ExternalOptions);
                entity.LastSynchronized = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastSynchronized);
                entity.DateCreated = Sql.ReadDateTime(row, Schema.SynchronizationLog.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastUpdated);
                entity.IsDirty = false;

                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }//end: foreach  (DataRow row in table.Rows)
        }



        /// <summary>
        /// Copies the row the resultset is currently positioned on, so the caller must first move
        /// it with ReadFirst, ReadNext or SeekRecord. IsDirty is cleared because the entity now
        /// matches the stored row.
        /// </summary>
        private void ReadResultset(SynchronizationLog entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, Schema.SynchronizationLog.ID);
            entity.Description = Sql.ReadString(resultset, Schema.SynchronizationLog.Description);
            entity.CPUIdHash = Sql.ReadString(resultset, Schema.SynchronizationLog.CPUIdHash);
            entity.AutoSynchMinutes = Sql.ReadInt(resultset, Schema.SynchronizationLog.AutoSynchMinutes);
            entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.SynchronizationLog.ExternalSourceType_DefID));
            entity.ExternalOptions = Sql.ReadString(resultset, Schema.SynchronizationLog.ExternalOptions);
            entity.LastSynchronized = Sql.ReadDateTime(resultset, Schema.SynchronizationLog.LastSynchronized);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.SynchronizationLog.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.SynchronizationLog.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes every column except ID, which the database assigns on create. ExternalSourceType
        /// must be set, because its ID is read here. The timestamps go only to the resultset and
        /// are not copied back onto the entity.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, SynchronizationLog entity)
        {
            Sql.Write(resultset, Schema.SynchronizationLog.Description, entity.Description);
            Sql.Write(resultset, Schema.SynchronizationLog.CPUIdHash, entity.CPUIdHash);
            Sql.Write(resultset, Schema.SynchronizationLog.AutoSynchMinutes, entity.AutoSynchMinutes);
            Sql.Write(resultset, Schema.SynchronizationLog.ExternalSourceType_DefID, entity.ExternalSourceType.ID);
            Sql.Write(resultset, Schema.SynchronizationLog.ExternalOptions, entity.ExternalOptions);
            Sql.Write(resultset, Schema.SynchronizationLog.LastSynchronized, entity.LastSynchronized);
            // DateCreated is written only for a new record. For example, updating entity 12 leaves
            // its stored creation time unchanged while LastUpdated gets the current local time.
            if (entity.ID == 0)
            {
                Sql.Write(resultset, Schema.SynchronizationLog.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, Schema.SynchronizationLog.LastUpdated, DateTime.Now);
        }

        #endregion

        #region Read Methods

        /// <summary>
        /// Never returns null: when no record has the given id, a newly constructed
        /// SynchronizationLog is returned, so callers must tell a miss apart by its contents.
        /// </summary>
        public SynchronizationLog Read(ConnectionWrapper connection, int id)
        {
            SynchronizationLog entity = null;
            
            if (this.UseDictionary)
            {
                Dictionary<int, SynchronizationLog> dictionary = this.GetDictionary(connection);

                if (dictionary.ContainsKey(id))
                {
                    // Returns a clone so callers cannot change the cached copy, and re-reads the
                    // definition so the caller gets it from DefinitionPersistence rather than the
                    // cached object.
                    entity = dictionary[id].Clone();
                    entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, entity.ExternalSourceType.ID);
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new SynchronizationLog();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                entity = new SynchronizationLog();
                // SeekRecord positions the resultset on the row whose key equals id, and
                // ReadResultset then copies that row.
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
					entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, entity.ExternalSourceType.ID);
                    // Cleared again after the definition is assigned, so the returned entity
                    // starts clean.
                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        /// <summary>
        /// Walks the resultset from its first row to its last, so the list follows the resultset's
        /// order. An empty table gives an empty list.
        /// </summary>
        internal List<SynchronizationLog> ReadAll(ConnectionWrapper connection)
        {
            List<SynchronizationLog> list = new List<SynchronizationLog>();

            if (this.UseDictionary)
            {
                Dictionary<int, SynchronizationLog> dictionary = this.GetDictionary(connection);

                foreach (SynchronizationLog destination in dictionary.Values)
                {
                    SynchronizationLog entity = destination.Clone();
                    entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, entity.ExternalSourceType.ID);
                    entity.IsDirty = false;
                    list.Add(entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                bool success = resultset.ReadFirst();
                while (success)
                {
                    SynchronizationLog entity = new SynchronizationLog();
                    this.ReadResultset(entity, connection, resultset);
                    entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, entity.ExternalSourceType.ID);
                    entity.IsDirty = false;
                    list.Add(entity);
                    success = resultset.ReadNext();
                }
            }
            return list;
        }

        #endregion

        #region Write Methods

        /// <summary>
        /// Deletion takes precedence over creation, so an entity with ID 0 that is marked for
        /// deletion goes to Delete, not Create. A clean, existing entity is left untouched and
        /// still reports true.
        /// </summary>
        public bool Save(ConnectionWrapper connection, SynchronizationLog entity)
        {
            bool success = true;
            if (success)
            {
				if (entity.MarkedForDeletion)
				{
					success &= this.Delete(connection, entity);
				}
				else if (entity.ID == 0)
				{
					success &= this.Create(connection, entity);
				}
				else if (entity.IsDirty)
				{
					success &= this.Update(connection, entity);
				}
            }
            return success;
        }

        /// <summary>
        /// Stops at the first failed save and returns false. Entities saved before that point stay
        /// saved, since this method opens no transaction. An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<SynchronizationLog> entities)
        {
            bool success = true;
            foreach (SynchronizationLog entity in entities)
            {
                success &= this.Save(connection, entity);
                if (!success)
                {
                    break;
                }
            }
            return success;
        }

        /// <summary>
        /// Same mapping as ReadResultset, but taken from a DataRow returned by a query elsewhere.
        /// It includes one definition lookup for ExternalSourceType.
        /// </summary>
        public void Populate(SynchronizationLog entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.SynchronizationLog.ID);
            entity.Description = Sql.ReadString(row, Schema.SynchronizationLog.Description);
            entity.CPUIdHash = Sql.ReadString(row, Schema.SynchronizationLog.CPUIdHash);
            entity.AutoSynchMinutes = Sql.ReadInt(row, Schema.SynchronizationLog.AutoSynchMinutes);
            entity.ExternalSourceType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.SynchronizationLog.ExternalSourceType_DefID));
            entity.ExternalOptions = Sql.ReadString(row, Schema.SynchronizationLog.ExternalOptions);
            entity.LastSynchronized = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastSynchronized);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.SynchronizationLog.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Skips ExternalSourceType, so no definition lookup is made and that property keeps
        /// whatever value the entity already had. It must be set before a save, because
        /// WriteResultset reads its ID.
        /// </summary>
        internal void PopulateNoChildren(SynchronizationLog entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.SynchronizationLog.ID);
            entity.Description = Sql.ReadString(row, Schema.SynchronizationLog.Description);
            entity.CPUIdHash = Sql.ReadString(row, Schema.SynchronizationLog.CPUIdHash);
            entity.AutoSynchMinutes = Sql.ReadInt(row, Schema.SynchronizationLog.AutoSynchMinutes);
            entity.ExternalOptions = Sql.ReadString(row, Schema.SynchronizationLog.ExternalOptions);
            entity.LastSynchronized = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastSynchronized);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.SynchronizationLog.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.SynchronizationLog.LastUpdated);
            entity.IsDirty = false;
        }

        #endregion

        #region SQL Statements

        /// <summary>
        /// Returns true without changing anything when no record has the entity's ID, so a missing
        /// row counts as a successful delete.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, SynchronizationLog entity)
        {
            bool success = true;

            ResultsetWrapper resultset = GetResultset(connection);
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();
                if (success && this.UseDictionary)
                {
                    Dictionary<int, SynchronizationLog> dictionary = this.GetDictionary(connection);

                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Adds a row, writes the entity's values and saves it. SaveNewRecord reports the generated
        /// key through newID.
        /// </summary>
        private bool Create(ConnectionWrapper connection, SynchronizationLog entity)
        {
            bool success = true;

			ResultsetWrapper resultset = GetResultset(connection);
			success &= resultset.CreateNewRecord();
			if (success)
			{
			    this.WriteResultset(resultset, entity);
				int newID = 0;
				success &= resultset.SaveNewRecord(out newID);
				if (success)
				{
					// The ID is assigned only after the save succeeds. After a failed create the
					// entity keeps ID 0, so the next Save tries to create it again.
					entity.ID = newID;
				    entity.IsDirty = false;

			        if (this.UseDictionary)
			        {
			            Dictionary<int, SynchronizationLog> dictionary = this.GetDictionary(connection);

			            if (!dictionary.ContainsKey(entity.ID))
			            {
			                dictionary.Add(entity.ID, entity.Clone());
			            }
			        }
				}
			}
            return success;
        }

        private bool Update(ConnectionWrapper connection, SynchronizationLog entity)
        {
            bool success = true;

			ResultsetWrapper resultset = GetResultset(connection);
			// Returns false when no record has the entity's ID; the seek also positions the row
			// that WriteResultset then overwrites.
			success &= resultset.SeekRecord(entity.ID);
			if (success)
			{
				this.WriteResultset(resultset, entity);
				success &= resultset.Update();
				if (success)
				{
				    entity.IsDirty = false;

                    if (this.UseDictionary)
                    {
                        Dictionary<int, SynchronizationLog> dictionary = this.GetDictionary(connection);

                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // Stores a clone so later changes by the caller do not reach the
                            // cache; an ID missing from the cache means the two have drifted
                            // apart.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            ArgumentValidation.Fail("Could not update SynchronizationLog with ID={0} in dictionary.", entity.ID );
                        }
                    }
				}
			}
            return success;
        }

        #endregion

	}//end: internal class SynchronizationLogPersistence
}//end: namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc...
