using System;
using System.Data;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    /// <summary>
    /// Persistence for EmployeeLocation rows. Each thread has its own instance, and that instance
    /// keeps its own open resultset and its own ID-keyed cache of entities, so data cached on one
    /// thread is not visible to another.
    /// </summary>
    internal class EmployeeLocationPersistence : BaseEntityPersistence
    {
        #region Fields

        /// <summary>
        ///     Storage for the Resultset of this EmployeeLocation.
        /// </summary>
        private ResultsetWrapper resultset = null;

        /// <summary>
        ///     The dictionary representation of all the EmployeeLocations.
        /// </summary>
        private Dictionary<int, EmployeeLocation> dictionary = null;

        /// <summary>
        ///     The instance of this class.  Since there is only 1
        ///     instance per thread, this field is marked as being local
        ///     to each thread.
        /// </summary>
        [ThreadStatic]
        private static EmployeeLocationPersistence instance = null;

        #endregion
        #region Class Methods

        /// <summary>
        ///     Class property to access the singleton instance of
        ///     this class.
        /// </summary>
        public static EmployeeLocationPersistence Instance
        {
            get
            {
                if (instance == null)
                    instance = new EmployeeLocationPersistence();
                return instance;
            }
        }

        /// <summary>
        ///     This method removes the instance of seen by the currect thread.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                // This clears only the calling thread's instance. The discarded instance's
                // resultset is dropped here without being disposed.
                instance = null;
            }
        }

        #endregion
        #region Instance Methods

        /// <summary>
        ///     This method reads all of the EmployeeLocation entities into a resultset.
        /// </summary>
        /// <param name="connection">
        ///     The connection to the database.
        /// </param>
        /// <returns>
        ///     A resultset of all the EmployeeLocation entities.
        /// </returns>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // The resultset is reopened only when it has never been opened or has been closed. Any
            // old wrapper is disposed before it is replaced.
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                    resultset.Dispose();

                resultset = Sql.CreateUpdateableResultset(connection,
                    new Field[] {
                        Schema.EmployeeLocation.ID,
                        Schema.EmployeeLocation.EmployeeID,
                        Schema.EmployeeLocation.LocationID,
                        Schema.EmployeeLocation.IsHome,
                        Schema.EmployeeLocation.DateCreated,
                        Schema.EmployeeLocation.LastUpdated});
            }
            return resultset;
        }

        /// <summary>
        ///     Boolean flag determining wether this ArType stores
        ///     a dictionary or not.
        /// </summary>
        private Boolean UseDictionary
        {
            // This is fixed to true, so Read, ReadAll, Delete, Create and Update all go through
            // the cached dictionary.
            get
            {
                // Need result set to enumerate.
                return true;
            }
        }

        /// <summary>
        ///     This method reads all of the EmployeeLocations into a dictionary
        ///     keyed to the ID.
        /// </summary>
        /// <param name="connection">
        ///     The connection to the database.
        /// </param>
        /// <returns>
        ///     A dictionary of all the EmployeeLocations.
        /// </returns>
        private Dictionary<int, EmployeeLocation> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // If we've already created the dictionary, return it.
            if (!(this.resultset == null || this.resultset.IsClosed || dictionary == null))
            {
                return dictionary;
            }

            // Create the dictionary.
            dictionary = new Dictionary<int, EmployeeLocation>();

            // Retrieve a Resultset.
            ResultsetWrapper resultset = GetResultset(connection);

            // Read through the Resultset and place each entity into the dictionary.
            bool ok = resultset.ReadFirst();
            while (ok)
            {
                EmployeeLocation entity = new EmployeeLocation();
                ReadResultset(entity, connection, resultset);
                // Dictionary.Add throws if two rows share an ID, so a duplicate ID aborts the
                // load.
                dictionary.Add(entity.ID, entity);
                ok = resultset.ReadNext();
            }

            // Return the dictionary.
            return dictionary;
        }

        /// <summary>
        ///     This method populates the given dictionary from a complete table
        ///     of EmployeeLocation entities.
        /// </summary>
        /// <param name="dictionary">
        ///     The dictionary to be populated.
        /// </param>
        /// <param name="connection">
        ///     The connection to the database.
        /// </param>
        /// <param name="table">
        ///     The table of data.
        /// </param>
        internal void PopulateDictionary(Dictionary<int, EmployeeLocation> dictionary,
            ConnectionWrapper connection, DataTable table)
        {
            // This fills the caller's dictionary, not this instance's cache. When rows repeat an
            // ID, the first row is kept and later ones are skipped.
            EmployeeLocation e = null;
            foreach (DataRow row in table.Rows)
            {
                e = new EmployeeLocation();

                    e.ID = Sql.ReadInt(row, Schema.EmployeeLocation.ID);
                    e.EmployeeID = Sql.ReadInt(row, Schema.EmployeeLocation.EmployeeID);
                    e.Location = new Location(Sql.ReadInt(row,
                        Schema.EmployeeLocation.LocationID));
                    e.IsHome = Sql.ReadBoolean(row, Schema.EmployeeLocation.IsHome);
                    e.DateCreated = Sql.ReadDateTime(row, Schema.EmployeeLocation.DateCreated);
                    e.LastUpdated = Sql.ReadDateTime(row, Schema.EmployeeLocation.LastUpdated);
            
                // Cleared after the fields are set so that a freshly loaded entity does not count
                // as changed when it is saved.
                e.IsDirty = false;
                if (!dictionary.ContainsKey(e.ID))
                {
                    dictionary.Add(e.ID, e);
                }
            }
        }

        /// <summary>
        ///     This method reads the given resultset into the given entity.
        /// </summary>
        /// <param name="entity">
        ///     The entity to be populated.
        /// </param>
        /// <param name="connection">
        ///     The connection to the database.
        /// </param>
        /// <param name="resultset">
        ///     A resultset containing the entity.
        /// </param>
        private void ReadResultset(EmployeeLocation entity, ConnectionWrapper connection,
            ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            // The cursor must already be positioned on a record. This method does not move it.
            entity.ID = Sql.ReadInt(resultset, Schema.EmployeeLocation.ID);
            entity.EmployeeID = Sql.ReadInt(resultset, Schema.EmployeeLocation.EmployeeID);
            entity.Location = new Location(Sql.ReadInt(resultset,
                Schema.EmployeeLocation.LocationID));
            entity.IsHome = Sql.ReadBoolean(resultset, Schema.EmployeeLocation.IsHome);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.EmployeeLocation.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.EmployeeLocation.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        ///     This method writes the entity to the resultset.
        /// </summary>
        /// <param name="resultset">
        ///     The resultset.
        /// </param>
        /// <param name="entity">
        ///     The entity.
        /// </param>
        private void WriteResultset(ResultsetWrapper resultset, EmployeeLocation entity)
        {
            // ID is not written. Create receives it from SaveNewRecord, and Update finds the
            // record by seeking its ID first. LastUpdated gets the local clock time of this write;
            // DateCreated is written only for a new record.
            Sql.Write(resultset, Schema.EmployeeLocation.EmployeeID, entity.EmployeeID);
            Sql.Write(resultset, Schema.EmployeeLocation.LocationID, entity.Location.ID);
            Sql.Write(resultset, Schema.EmployeeLocation.IsHome, entity.IsHome);
            if (entity.ID == 0)
                Sql.Write(resultset, Schema.EmployeeLocation.DateCreated, DateTime.Now);
            Sql.Write(resultset, Schema.EmployeeLocation.LastUpdated, DateTime.Now);
        }

        #region Read

        /// <summary>
        ///     This method reads an EmployeeLocation entity from the database.
        /// </summary>
        /// <param name="connection">
        ///     Connection object used to connect to the database.
        /// </param>
        /// <param name="id">
        ///     The ID of the entity to read.
        /// </param>
        /// <returns>
        ///     The populated entity.
        /// </returns>
        public EmployeeLocation Read(ConnectionWrapper connection, int id)
        {
            EmployeeLocation entity = null;
            if (UseDictionary)
            {
                Dictionary<int, EmployeeLocation> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // A clone is returned so that the caller's edits do not reach the cache until
                    // Save succeeds.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    // An unknown ID yields a blank entity rather than null. Its ID stays at the
                    // default 0, which Save treats as a new record to create.
                    entity = new EmployeeLocation();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                entity = new EmployeeLocation();
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        #endregion Read

        #region ReadAll

        /// <summary>
        ///     This method reads all of EmployeeLocation entities into a list.
        /// </summary>
        /// <param name="connection">
        ///     Connection object used to connect to the database.
        /// </param>
        /// <returns>
        ///     A list of all the EmployeeLocation entities.
        /// </returns><remarks>
        ///     <para>
        ///         Care should be taken not to use this method if there
        ///         is a large number of entities. 
        ///     </para>
        /// </remarks>
        internal List<EmployeeLocation> ReadAll(ConnectionWrapper connection)
        {
            // Create a new List.
            List<EmployeeLocation> returnlist = new List<EmployeeLocation>();

            // Retrieve data.
            if (UseDictionary)
            {
                // Every entity is cloned, so the returned list can be modified without touching
                // the cache. The order follows the dictionary, not the table.
                Dictionary<int, EmployeeLocation> dictionary = GetDictionary(connection);
                foreach (EmployeeLocation e in dictionary.Values)
                {
                    EmployeeLocation clone = e.Clone();
                    clone.IsDirty = false;
                    returnlist.Add(clone);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                bool ok = resultset.ReadFirst();
                while (ok)
                {
                    EmployeeLocation entity = new EmployeeLocation();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    returnlist.Add(entity);
                    ok = resultset.ReadNext();
                }
            }
            return returnlist;
        }

        /// <summary>
        ///     This method reads all of EmployeeLocation entities.
        /// </summary>
        /// <param name="connection">
        ///     Connection object used to connect to the database.
        /// </param>
        /// <param name="parents">
        ///     List of parents whose children should be retrieved.
        /// </param>
        /// <returns>
        ///     A list of all the EmployeeLocation entities.
        /// </returns>
        internal List<EmployeeLocation> ReadAll(ConnectionWrapper connection, List<Employee> parents)
        {
            // The parents list is not used. All EmployeeLocation rows are returned, whatever
            // employees are passed.
            return ReadAll(connection);
        }

        #endregion ReadAll

        #region Update

        /// <summary>
        ///     This method saves the entity to the database.
        /// </summary>
        /// <param name="connection">
        ///     Connection object used to connect to the database.
        /// </param>
        /// <param name="entity">
        ///     The entity to save.
        /// </param>
        /// <returns>
        ///     True if save is successful, false if not.
        /// </returns>
        public bool Save(ConnectionWrapper connection, EmployeeLocation entity)
        {
            bool ok = true;
            if (ok)
            {
                // Deletion is checked first, so a marked entity is deleted even if it is also
                // dirty or new. An ID of 0 means the entity is not yet stored. An existing entity
                // that is not dirty is skipped and still counts as success.
                if (entity.MarkedForDeletion)
                {
                    ok &= Delete(connection, entity);
                }
                else
                {
                    if (entity.ID == 0)
                    {
                        ok &= Create(connection, entity);
                    }
                    else
                    {
                        if (entity.IsDirty)
                        {
                            ok &= Update(connection, entity);
                        }
                    }
                }
            }
            return ok;
        }

        /// <summary>
        ///     This method saves multiple entities to the database.
        /// </summary>
        /// <param name="connection">
        ///     Connection object used to connect to the database.
        /// </param>
        /// <param name="entities">
        ///     The entities to save.
        /// </param>
        /// <returns>
        ///     True if save is successful, false if not.
        /// </returns>
        public bool BulkSave(ConnectionWrapper connection, List<EmployeeLocation> entities)
        {
            bool ok = true;
            // Stops at the first entity that fails to save. Entities saved before it stay saved,
            // and entities after it are not attempted.
            foreach (EmployeeLocation entity in entities)
            {
                ok &= Save(connection, entity);
                if (!ok)
                {
                    break;
                }
            }
            return ok;
        }
        #endregion Update

        #region Populate
        /// <summary>
        ///     This method populates the given EmployeeLocation with the given values.
        /// </summary>
        /// <param name="entity">
        ///     The entity to populate.
        /// </param>
        /// <param name="connection">
        ///     Connection object used to connect to the database.
        /// </param>
        /// <param name="row">
        ///     DataRow of the entity
        /// </param>
        public void Populate(EmployeeLocation entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.EmployeeLocation.ID);
            entity.EmployeeID = Sql.ReadInt(row, Schema.EmployeeLocation.EmployeeID);
            entity.Location = new Location(Sql.ReadInt(row, Schema.EmployeeLocation.LocationID));
            entity.IsHome = Sql.ReadBoolean(row, Schema.EmployeeLocation.IsHome);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.EmployeeLocation.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.EmployeeLocation.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Unlike Populate, this method leaves Location unset, so the entity keeps whatever
        /// Location it already had.
        /// </summary>
        internal void PopulateNoChildren(EmployeeLocation entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.EmployeeLocation.ID);
            entity.EmployeeID = Sql.ReadInt(row, Schema.EmployeeLocation.EmployeeID);
            entity.IsHome = Sql.ReadBoolean(row, Schema.EmployeeLocation.IsHome);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.EmployeeLocation.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.EmployeeLocation.LastUpdated);
            entity.IsDirty = false;
        }
        #endregion

        /// <summary>
        ///     This method deletes the entity.
        /// </summary>
        /// <param name="connection">
        ///     Connection object used to connect to the database.
        /// </param>
        /// <param name="entity">
        ///     The entity.
        /// </param>
        /// <returns>
        ///     True if deletion is successful, false if not.
        /// </returns>
        private bool Delete(ConnectionWrapper connection, EmployeeLocation entity)
        {
            bool ok = true;

            ResultsetWrapper resultset = GetResultset(connection);
            // If no record has this ID, nothing is removed and the method still returns true.
            if (resultset.SeekRecord(entity.ID))
            {
                ok &= resultset.Delete();
                if (ok)
                {
                    if (UseDictionary)
                    {
                        // The entry is dropped from the cache only after the database delete
                        // succeeds, so a failed delete leaves the cache unchanged.
                        Dictionary<int, EmployeeLocation> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            dictionary.Remove(entity.ID);
                        }
                    }
                }
            }
            return ok;
        }

        /// <summary>
        ///     This method creates a new EmployeeLocation record from the entity.
        /// </summary>
        /// <param name="connection">
        ///     Connection object used to connect to the database.
        /// </param>
        /// <param name="entity"> 
        ///     The entity.
        /// </param>
        /// <returns>
        ///     True if creation is successful, false if not.
        /// </returns>
        private bool Create(ConnectionWrapper connection, EmployeeLocation entity)
        {
            bool ok = true;

            // Create a new record in the result set.
            ResultsetWrapper resultset = GetResultset(connection);
            ok &= resultset.CreateNewRecord();
            if (ok)
            {
                // Write data onto that record.
                WriteResultset(resultset, entity);

                // Save that record.
                int newId = 0;
                // The new ID is known only after SaveNewRecord. Until then the entity keeps ID 0.
                ok &= resultset.SaveNewRecord(out newId);

                if (ok)
                {
                    // Update ID on entity to match ID on table.
                    entity.ID = newId;
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        // If the cache had not been built yet, GetDictionary builds it from the
                        // resultset, which may already include this new row. The ContainsKey check
                        // prevents Add from throwing in that case.
                        Dictionary<int, EmployeeLocation> dictionary = GetDictionary(connection);
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // A clone is stored, not the caller's own object. Later changes the
                            // caller makes to it are not visible through the cache until they are
                            // saved.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }

                }
            }

            return ok;
        }

        /// <summary>
        ///     This method updates the given EmployeeLocation with the given values.
        /// </summary>
        /// <param name="connection">
        ///     Connection object used to connect to the database.
        /// </param>
        /// <param name="entity">
        ///     The entity.
        /// </param>
        /// <returns>
        ///     True if update is successful, false if not.
        /// </returns>
        private bool Update(ConnectionWrapper connection, EmployeeLocation entity)
        {
            bool ok = true;

            // Read the record in the result set.
            ResultsetWrapper resultset = GetResultset(connection);
            // A missing record makes the update fail instead of creating a new row.
            ok &= resultset.SeekRecord(entity.ID);
            if (ok)
            {
                // Write data onto that record.
                WriteResultset(resultset, entity);

                // Save that record.
                ok &= resultset.Update();

                if (ok)
                {
                    // Mark that we've saved the updates.
                    entity.IsDirty = false;

                    // Update dictionary.
                    if (UseDictionary)
                    {
                        Dictionary<int, EmployeeLocation> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // As in Create, a clone of the caller's instance replaces the cached
                            // one, so the two do not share state.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // A record that exists in the table but not in the cache indicates
                            // that the cache and the resultset are out of step.
                            ArgumentValidation.Fail("Could not update EmployeeLocation with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return ok;
        }

        #endregion
    }
}
