using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    /// <summary>
    /// Persistence for EmployeeAssignmentReason. With UseDictionary on, reads are served from an
    /// in-memory copy of the whole table. Writes go through the updateable resultset first and then
    /// into that copy.
    /// </summary>
    class EmployeeAssignmentReasonPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// Each thread has its own instance, resultset and dictionary. A save on one thread is not
        /// seen in another thread's dictionary until that thread reloads. The instance is created
        /// lazily in the getter because a ThreadStatic initializer would run on only one thread.
        /// </summary>
        [ThreadStatic]
        private static EmployeeAssignmentReasonPersistence instance;

        private ResultsetWrapper resultset;

        private Dictionary<int, EmployeeAssignmentReason> dictionary;

        public static EmployeeAssignmentReasonPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EmployeeAssignmentReasonPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance. The next Instance call on that thread builds
        /// a new one, which rereads the table on first use.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// A closed resultset is disposed and reopened. An open one is reused across calls.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (this.resultset == null || this.resultset.IsClosed)
            {
                if (this.resultset != null)
                {
                    this.resultset.Dispose();
                }

                this.resultset = Sql.CreateUpdateableResultset(
                    connection,
                    Schema.EmployeeAssignmentReason.ID,
                    Schema.EmployeeAssignmentReason.EmployeeID,
                    Schema.EmployeeAssignmentReason.AssignmentReason_DefID,
                    Schema.EmployeeAssignmentReason.DateCreated,
                    Schema.EmployeeAssignmentReason.LastUpdated);
            }

            return this.resultset;
        }

        /// <summary>
        /// Always true, so Read and ReadAll always take their dictionary branch.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        private Dictionary<int, EmployeeAssignmentReason> GetDictionary(ConnectionWrapper connection)
        {
            // We are currently using this persistence class in either "resultset mode" or "dictionary mode".

            // In resultset mode, we use an UpdateableResultset to persist entities directly from/to the database.
            // In dictionary mode, we control the persistency ourselves by retrieving data from this dictionary or comitting to this dictionary.

            // Assert that the above flag is set to true.
            if (!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // If the resultset is null, closed or the dictionary is null, we need to (re)read the entire EmployeeAssignmentReason table from the database into the dictionary.
            if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null)
            {
                // The cache is tied to the resultset. If the resultset is missing or closed, the
                // whole table is read again and any cached entries are discarded.
                this.dictionary = new Dictionary<int, EmployeeAssignmentReason>();

                // We use the GetResultset method to open the resultset and keep it for re-use until it is re-initialized.
                ResultsetWrapper resultset = this.GetResultset(connection);

                // Now read all records from the database into the dictionary..
                bool exists = resultset.ReadFirst();
                while (exists)
                {
                    EmployeeAssignmentReason entity = new EmployeeAssignmentReason();
                    this.ReadResultset(entity, connection, resultset);
                    // Add throws on a duplicate ID. The load relies on ID being unique, since ID
                    // is also the seek key.
                    this.dictionary.Add(entity.ID, entity);
                    exists = resultset.ReadNext();
                }
            }
         
            return this.dictionary;
        }

        /// <summary>
        /// Fills the caller's dictionary, not the cache. A duplicate ID keeps the first row seen
        /// instead of throwing.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, EmployeeAssignmentReason> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                EmployeeAssignmentReason entity = new EmployeeAssignmentReason();
                entity.ID = TORSATRA.SqlDriver.SDK.Sql.ReadInt(row, Schema.EmployeeAssignmentReason.ID);
                entity.EmployeeID = TORSATRA.SqlDriver.SDK.Sql.ReadInt(row, Schema.EmployeeAssignmentReason.EmployeeID);
                entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, TORSATRA.SqlDriver.SDK.Sql.ReadInt(row, Schema.EmployeeAssignmentReason.AssignmentReason_DefID));
                entity.DateCreated = TORSATRA.SqlDriver.SDK.Sql.ReadDateTime(row, Schema.EmployeeAssignmentReason.DateCreated);
                entity.LastUpdated = TORSATRA.SqlDriver.SDK.Sql.ReadDateTime(row, Schema.EmployeeAssignmentReason.LastUpdated);

                // Finishing touch..
                entity.IsDirty = false;

                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        // For use in the read method..
        private void ReadResultset(EmployeeAssignmentReason entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = TORSATRA.SqlDriver.SDK.Sql.ReadInt(resultset, Schema.EmployeeAssignmentReason.ID);
            entity.EmployeeID = TORSATRA.SqlDriver.SDK.Sql.ReadInt(resultset, Schema.EmployeeAssignmentReason.EmployeeID);
            entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, TORSATRA.SqlDriver.SDK.Sql.ReadInt(resultset, Schema.EmployeeAssignmentReason.AssignmentReason_DefID));
            entity.DateCreated = TORSATRA.SqlDriver.SDK.Sql.ReadDateTime(resultset, Schema.EmployeeAssignmentReason.DateCreated);
            entity.LastUpdated = TORSATRA.SqlDriver.SDK.Sql.ReadDateTime(resultset, Schema.EmployeeAssignmentReason.LastUpdated);

            // A newly read object is not dirty yet, so we mark it not dirty manually here.
            entity.IsDirty = false;
        }

        // For use in the save method..
        private void WriteResultset(ResultsetWrapper resultset, EmployeeAssignmentReason entity)
        {
            TORSATRA.SqlDriver.SDK.Sql.Write(resultset, Schema.EmployeeAssignmentReason.EmployeeID, entity.EmployeeID);
            TORSATRA.SqlDriver.SDK.Sql.Write(resultset, Schema.EmployeeAssignmentReason.AssignmentReason_DefID, entity.AssignmentReason.ID);
            DateTime now = DateTime.Now;
            if (entity.ID == 0)
            {
                entity.DateCreated = now;
                TORSATRA.SqlDriver.SDK.Sql.Write(resultset, Schema.EmployeeAssignmentReason.DateCreated, now);
            }
            entity.LastUpdated = now;
            TORSATRA.SqlDriver.SDK.Sql.Write(resultset, Schema.EmployeeAssignmentReason.LastUpdated, now);
        }

        /// <summary>
        /// Read eventually returns an entity with the ID given. If a record with this ID does not exist in the database 
        /// an entity with default values and ID zero will be created. This is done in order for controls to NEVER 
        /// have to be null but instead have an entity with default values.
        /// 
        /// If we're using a dictionary (UseDictionary is true) we will always return a clone of the entity in the 
        /// dictionary.
        /// </summary>
        public EmployeeAssignmentReason Read(ConnectionWrapper connection, int id)
        {
            EmployeeAssignmentReason entity = null;

            if (this.UseDictionary)
            {
                Dictionary<int, EmployeeAssignmentReason> dictionary = this.GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // Callers receive a clone, so their edits do not reach the cached entry until
                    // Save writes them back. AssignmentReason is read again for the clone.
                    entity = dictionary[id].Clone();
                    entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                    // Cleared after AssignmentReason is replaced, so the returned entity is
                    // unchanged.
                    entity.IsDirty = false;
                }
                else
                {
                    // An unknown ID yields a new entity with ID zero, never null. Saving that
                    // entity would create a record.
                    entity = new EmployeeAssignmentReason();
                }
            }
            else // Read directly from the database..
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                entity = new EmployeeAssignmentReason(); 

                if (resultset.SeekRecord(id))
                {
                    this.ReadResultset(entity, connection, resultset);
                    entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                    entity.IsDirty = false;
                }
            }

            return entity;
        }

        internal List<EmployeeAssignmentReason> ReadAll(ConnectionWrapper connection)
        {
            List<EmployeeAssignmentReason> entities = new List<EmployeeAssignmentReason>();

            if (this.UseDictionary)
            {
                Dictionary<int, EmployeeAssignmentReason> dictionary = this.GetDictionary(connection);

                // Dictionary value order is not defined, so the list comes back in no particular
                // order.
                foreach (EmployeeAssignmentReason dictionaryEntity in dictionary.Values)
                {
                    EmployeeAssignmentReason entity = dictionaryEntity.Clone();
                    entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                    entity.IsDirty = false;
                    entities.Add(entity);
                }
            }
            else // Read directly from database..
            {
                ResultsetWrapper resultset = this.GetResultset(connection);

                bool exists = resultset.ReadFirst();
                while (exists)
                {
                    EmployeeAssignmentReason entity = new EmployeeAssignmentReason();
                    this.ReadResultset(entity, connection, resultset);
                    entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                    entity.IsDirty = false;
                    entities.Add(entity);
                    exists = resultset.ReadNext();
                }
            }

            return entities;
        }

        internal List<EmployeeAssignmentReason> ReadAll(ConnectionWrapper connection, List<Employee> parents)
        {
            return this.ReadAll(connection);
        }

        /// <summary>
        /// Save does the appropriate change action on entity depending on the state of the entity. The state 
        /// is implied by the data in the entity and is not explicitly stored in the entity itself.
        /// 
        /// The entity is deleted if it is marked for deletion, created if it is new and updated only if it is dirty.
        /// 
        /// Assumes the transaction is available through connection.
        /// </summary>
        public bool Save(ConnectionWrapper connection, EmployeeAssignmentReason entity)
        {
            bool success = true;
       
            if (success)
            {
                // Deletion is checked first, so an entity marked for deletion is never created or
                // updated, even when its ID is zero. An entity with a nonzero ID that is not dirty
                // is left alone and still counts as success.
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

        public bool BulkSave(ConnectionWrapper connection, List<EmployeeAssignmentReason> entities)
        {
            bool success = true;

            // Stops at the first failure. Entities saved before it are not undone here. Whether
            // they persist depends on the caller's transaction.
            foreach (EmployeeAssignmentReason entity in entities)
            {   
                success &= this.Save(connection, entity);

                if (!success)
                {
                    break;
                }
            }

            return success;
        }

        public void Populate(EmployeeAssignmentReason entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = TORSATRA.SqlDriver.SDK.Sql.ReadInt(row, Schema.EmployeeAssignmentReason.ID);
            entity.EmployeeID = TORSATRA.SqlDriver.SDK.Sql.ReadInt(row, Schema.EmployeeAssignmentReason.EmployeeID);
            entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, TORSATRA.SqlDriver.SDK.Sql.ReadInt(row, Schema.EmployeeAssignmentReason.AssignmentReason_DefID));
            entity.DateCreated = TORSATRA.SqlDriver.SDK.Sql.ReadDateTime(row, Schema.EmployeeAssignmentReason.DateCreated);
            entity.LastUpdated = TORSATRA.SqlDriver.SDK.Sql.ReadDateTime(row, Schema.EmployeeAssignmentReason.LastUpdated);

            // A newly read object is not dirty yet, so we mark it not dirty manually here.
            entity.IsDirty = false;
        }

        /// <summary>
        /// Leaves AssignmentReason as it was, so no definition lookup is made.
        /// </summary>
        internal void PopulateNoChildren(EmployeeAssignmentReason entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = TORSATRA.SqlDriver.SDK.Sql.ReadInt(row, Schema.EmployeeAssignmentReason.ID);
            entity.EmployeeID = TORSATRA.SqlDriver.SDK.Sql.ReadInt(row, Schema.EmployeeAssignmentReason.EmployeeID);
            entity.DateCreated = TORSATRA.SqlDriver.SDK.Sql.ReadDateTime(row, Schema.EmployeeAssignmentReason.DateCreated);
            entity.LastUpdated = TORSATRA.SqlDriver.SDK.Sql.ReadDateTime(row, Schema.EmployeeAssignmentReason.LastUpdated);

            // A newly read object is not dirty yet, so we mark it not dirty manually here.
            entity.IsDirty = false;
        }

        // For use in the save method..
        private bool Delete(ConnectionWrapper connection, EmployeeAssignmentReason entity)
        {
            bool success = true;

            ResultsetWrapper resultset = this.GetResultset(connection);

            // A record that is not found still counts as success, and the dictionary is left as it
            // is.
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();

                if (success && this.UseDictionary)
                {
                    Dictionary<int, EmployeeAssignmentReason> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return success;
        }

        // For use in the save method..
        private bool Create(ConnectionWrapper connection, EmployeeAssignmentReason entity)
        {
            bool success = true;

            ResultsetWrapper resultset = this.GetResultset(connection);

            success &= resultset.CreateNewRecord();

            if (success)
            {
                this.WriteResultset(resultset, entity);

                int createdID;

                success &= resultset.SaveNewRecord(out createdID);

                if (success)
                {
                    // The new ID is known only after SaveNewRecord. A clone of the caller's object
                    // goes into the cache, so later changes to that object do not change the
                    // cached entry until saved.
                    entity.ID = createdID; // And finally set the new auto incremented ID...
                    entity.IsDirty = false;

                    if (this.UseDictionary)
                    {
                        Dictionary<int, EmployeeAssignmentReason> dictionary = this.GetDictionary(connection);

                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return success;
        }

        // For use in the save method..
        private bool Update(ConnectionWrapper connection, EmployeeAssignmentReason entity)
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
                    entity.IsDirty = false;

                    if (this.UseDictionary)
                    {
                        Dictionary<int, EmployeeAssignmentReason> dictionary = this.GetDictionary(connection);

                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // A copy of the caller's object replaces the cached one, so it is not
                            // shared with the cache.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // The database row has already been written when this check runs.
                            ArgumentValidation.Fail("Could not update EmployeeAssignmentReason with ID=" + entity.ID + " in dictionary.");
                        }
                    }
                }
            }

            return success;
        }
    }
}
