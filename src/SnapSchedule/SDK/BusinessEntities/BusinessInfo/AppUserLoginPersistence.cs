using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// Keeps every AppUserLogin row in memory as a dictionary keyed by ID. Reads hand out clones,
    /// so callers' edits reach the cache only through Save.
    /// </summary>
    internal class AppUserLoginPersistence : BaseEntityPersistence
    {

        #region Instance
        /// <summary>
        /// The resultset serves as the communication point bewteen the database server and the client.  It has seek/scan functionality.
        /// </summary>
        private ResultsetWrapper resultset;

        /// <summary>
        /// If desired, dictionary of entities can be used to hold all of the data.  Then we only talk to the server for creation and update operations.
        /// </summary>
        private Dictionary<int, AppUserLogin> dictionary;

        /// <summary>
        /// Singleton instance.
        /// </summary>
        [ThreadStatic]
        private static AppUserLoginPersistence instance;

        /// <summary>
        /// Get one instance for the whole application.
        /// </summary>
        public static AppUserLoginPersistence Instance
        {
            // The backing field is ThreadStatic, so each thread gets its own instance, with its
            // own resultset and cache.
            get
            {
                if (instance == null)
                {
                    instance = new AppUserLoginPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Kills the existing instance of the persistence class so since this class holds the local dictionary, 
        /// memory will be released.
        /// </summary>
        public static void KillInstance()
        {
            // Clears only the calling thread's instance. The next access to Instance reloads
            // everything from the database.
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Creates a cached client-side resultset of all records, or returns the existing resultset.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // A closed wrapper is disposed before a new resultset is opened over the same columns.
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }
                resultset = Sql.CreateUpdateableResultset(connection,
                    Schema.AppUserLogin.ID,
                    Schema.AppUserLogin.IsLoggedIn,
                    Schema.AppUserLogin.AppUserID,
                    Schema.AppUserLogin.MachineName,
                    Schema.AppUserLogin.MachineHash,
                    Schema.AppUserLogin.DateCreated,
                    Schema.AppUserLogin.LastUpdated);
            }
            return resultset;
        }

        /// <summary>
        /// Indicates whether or not to use a locally-stored dictionary.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Creates a client-side dictionary of all records, or returns the existing dictionary
        /// </summary>
        private Dictionary<int, AppUserLogin> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The cache is rebuilt whenever the resultset has been closed. Entries held in the old
            // dictionary are dropped at that point.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {

                this.dictionary = new Dictionary<int, AppUserLogin>();

                ResultsetWrapper resultset = this.GetResultset(connection);

                bool valid = resultset.ReadFirst();
                while (valid)
                {
                    AppUserLogin entity = new AppUserLogin();
                    this.ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws if two records share an ID.
                    dictionary.Add(entity.ID, entity);
                    valid = resultset.ReadNext();
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Populates an existing dictionary with information from a SQL table
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, AppUserLogin> dictionary, ConnectionWrapper connection, DataTable table)
        {
            // Rows whose ID is already present are skipped, so existing entries are never
            // overwritten.
            foreach (DataRow row in table.Rows)
            {
                AppUserLogin entity = new AppUserLogin();

                entity.ID = Sql.ReadInt(row, Schema.AppUserLogin.ID);
                entity.IsLoggedIn = Sql.ReadBoolean(row, Schema.AppUserLogin.IsLoggedIn);
                entity.AppUser = new AppUser(Sql.ReadInt(row, Schema.AppUserLogin.AppUserID));
                entity.MachineName = Sql.ReadString(row, Schema.AppUserLogin.MachineName);
                entity.MachineHash = Sql.ReadString(row, Schema.AppUserLogin.MachineHash);
                entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserLogin.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserLogin.LastUpdated);

                // The setters above mark the entity dirty, so the flag is cleared once all fields
                // are loaded.
                entity.IsDirty = false;

                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        /// <summary>
        /// Populates an AppUserLogin from the current record of a resultset, reading the fields one at a time.
        /// </summary>
        private void ReadResultset(AppUserLogin entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, Schema.AppUserLogin.ID);
            entity.IsLoggedIn = Sql.ReadBoolean(resultset, Schema.AppUserLogin.IsLoggedIn);
            entity.AppUser = new AppUser(Sql.ReadInt(resultset, Schema.AppUserLogin.AppUserID));
            entity.MachineName = Sql.ReadString(resultset, Schema.AppUserLogin.MachineName);
            entity.MachineHash = Sql.ReadString(resultset, Schema.AppUserLogin.MachineHash);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.AppUserLogin.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.AppUserLogin.LastUpdated);

            entity.IsDirty = false;
        }

        /// <summary>
        /// Puts the current values in the AppUserLogin object into the resultset.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, AppUserLogin entity)
        {
            // ID is not written, because the database assigns it in SaveNewRecord. entity.AppUser
            // must not be null. DateCreated gets the current time on create only, and LastUpdated on
            // every create and update, so the entity's own date values are never stored.
            Sql.Write(resultset, Schema.AppUserLogin.IsLoggedIn, entity.IsLoggedIn);
            Sql.Write(resultset, Schema.AppUserLogin.AppUserID, entity.AppUser.ID);
            Sql.Write(resultset, Schema.AppUserLogin.MachineName, entity.MachineName);
            Sql.Write(resultset, Schema.AppUserLogin.MachineHash, entity.MachineHash);
            if (entity.ID == 0)
            {
                Sql.Write(resultset, Schema.AppUserLogin.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, Schema.AppUserLogin.LastUpdated, DateTime.Now);

        }
        #endregion

        #region DatabasePersistentBaseione Methods
        /// <summary>
        /// Seeks a AppUserLogin from the database based on the primary key.  Returns an empty AppUserLogin if the seek fails.
        /// </summary>
        public AppUserLogin Read(ConnectionWrapper connection, int id)
        {
            // Never returns null. A missing id yields a new AppUserLogin with ID 0.
            AppUserLogin entity = null;

            if (this.UseDictionary)
            {
                Dictionary<int, AppUserLogin> dictionary = this.GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new AppUserLogin();
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                entity = new AppUserLogin();
                if (resultset.SeekRecord(id))
                {
                    this.ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }

            return entity;

        }

        /// <summary>
        /// Creates a list of entities from all of the records
        /// </summary>
        internal List<AppUserLogin> ReadAll(ConnectionWrapper connection)
        {
            List<AppUserLogin> list = new List<AppUserLogin>();

            if (this.UseDictionary)
            {
                Dictionary<int, AppUserLogin> dictionary = this.GetDictionary(connection);

                foreach (AppUserLogin iteration in dictionary.Values)
                {
                    AppUserLogin entity = iteration.Clone();
                    entity.IsDirty = false;
                    list.Add(entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                bool valid = resultset.ReadFirst();
                while (valid)
                {
                    AppUserLogin entity = new AppUserLogin();
                    this.ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    list.Add(entity);
                    valid = resultset.ReadNext();
                }
            }

            return list;
        }

        /// <summary>
        /// Persists an AppUserLogin into the database.  Will execute an update if the id exists, otherwise an insert.
        /// </summary>
        public bool Save(ConnectionWrapper connection, AppUserLogin entity)
        {
            // Deletion is checked first, so an entity marked for deletion is never inserted or
            // updated. ID 0 means insert. An entity that is stored and clean returns true without
            // touching the database.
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
        /// Bulk persists a list of entities into the database.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<AppUserLogin> entities)
        {
            // Stops at the first failure. Entities after it are not attempted, and saves already
            // made are not undone here.
            bool success = true;
            foreach (AppUserLogin entity in entities)
            {
                success &= this.Save(connection, entity);

                if (!success)
                {
                    break;
                }
            }
            return success;
        }
        #endregion
        #region RelationshipDatabasePersistentBaseione Methods
        /// <summary>
        /// Populates an entity from a row in the database
        /// </summary>
        public void Populate(AppUserLogin entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.AppUserLogin.ID);
            entity.IsLoggedIn = Sql.ReadBoolean(row, Schema.AppUserLogin.IsLoggedIn);
            entity.AppUser = new AppUser(Sql.ReadInt(row, Schema.AppUserLogin.AppUserID));
            entity.MachineName = Sql.ReadString(row, Schema.AppUserLogin.MachineName);
            entity.MachineHash = Sql.ReadString(row, Schema.AppUserLogin.MachineHash);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserLogin.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserLogin.LastUpdated);

            entity.IsDirty = false;
        }
        /// <summary>
        /// Populates an entity from a row in the database
        /// </summary>
        internal void PopulateNoChildren(AppUserLogin entity, DataRow row)
        {
            // Unlike Populate, AppUser is left unset.
            ArgumentValidation.CheckNull(row, "row");


			entity.ID = Sql.ReadInt(row, Schema.AppUserLogin.ID);
			entity.IsLoggedIn = Sql.ReadBoolean(row, Schema.AppUserLogin.IsLoggedIn);
			entity.MachineName = Sql.ReadString(row, Schema.AppUserLogin.MachineName);
			entity.MachineHash = Sql.ReadString(row, Schema.AppUserLogin.MachineHash);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserLogin.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserLogin.LastUpdated);

            entity.IsDirty = false;
        }
        #endregion

        #region Databaseone Methods
        /// <summary>
        /// Deletes the specified entity from the database.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, AppUserLogin entity)
        {
            bool success = true;

            ResultsetWrapper resultset = this.GetResultset(connection);
            // A record that cannot be found counts as a successful delete.
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();

                if (success && UseDictionary)
                {
                    Dictionary<int, AppUserLogin> dictionary = this.GetDictionary(connection);
                    if( dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }

            }

            return success;
        }

        /// <summary>
        /// Creates the specified entity in the database
        /// </summary>
        private bool Create(ConnectionWrapper connection, AppUserLogin entity)
        {
            bool success = true;

            ResultsetWrapper resultset = this.GetResultset(connection);
            success &= resultset.CreateNewRecord();

            if (success)
            {
                this.WriteResultset(resultset, entity);

                int ID;
                success &= resultset.SaveNewRecord(out ID);

                if (success)
                {
                    entity.ID = ID;
                    entity.IsDirty = false;

                    // GetDictionary may rebuild the cache from the resultset, which already holds
                    // the new row, so the key is checked before adding. A clone of the caller's
                    // object is cached.
                    if (UseDictionary)
                    {
                        Dictionary<int, AppUserLogin> dictionary = this.GetDictionary(connection);
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Updates the specified entity in the database
        /// </summary>
        private bool Update(ConnectionWrapper connection, AppUserLogin entity)
        {
            bool success = true;

            ResultsetWrapper resultset = this.GetResultset(connection);
            // Fails when no record has this ID.
            success &= resultset.SeekRecord(entity.ID);

            if (success)
            {
                this.WriteResultset(resultset, entity);

                success &= resultset.Update();
                if (success)
                {
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, AppUserLogin> dictionary = this.GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // Stores a clone, so later changes to the caller's instance reach the
                            // cache only when they are saved.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reached when the database row was updated but the cache has no entry
                            // for it.
                            ArgumentValidation.Fail("Could not update AppUserLogin with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }
            return success;
        }
        #endregion

    }
}
