using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// Keeps one updateable resultset and a cache of roles keyed by ID. Both belong to the
    /// instance, and there is one instance per thread, so a role saved on one thread is not seen in
    /// another thread's cache until that cache is rebuilt.
    /// </summary>
    internal class AppUserRolePersistence : BaseEntityPersistence
    {
		# region Private variables
        private ResultsetWrapper resultset;
        private Dictionary<int, AppUserRole> dictionary;
         
		/// <summary>
		/// [ThreadStatic] gives each thread its own field, which starts out null. That is why the
		/// instance is created lazily in the getter and not by an initializer, and why no locking
		/// is needed.
		/// </summary>
		[System.ThreadStatic] 
		private static AppUserRolePersistence instance;
		# endregion Private variables 
		# region Properties
		public static AppUserRolePersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AppUserRolePersistence();
				}
				return instance;
			}
		}
		# endregion Properties
		# region Public Static Methods 
		/// <summary>
		/// Clears the instance for the calling thread only. The next Instance access builds a new
		/// object, with a new resultset and an empty cache.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}
		# endregion Public Static Methods 
		# region Private Methods
        /// <summary>
        /// Gets the resultset.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>
        /// The resultset.
        /// </returns>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // The resultset is reopened only when it is missing or closed. A closed one is
            // disposed before it is replaced.
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }

                // IMPORTANT: do not call connection.Flush() here, or it will prevent result access.

                resultset = Sql.CreateUpdateableResultset(
                    connection, 
                    Schema.AppUserRole.ID,
					Schema.AppUserRole.Description,
					Schema.AppUserRole.Privileges1,
					Schema.AppUserRole.Privileges2,
					Schema.AppUserRole.Privileges3,
					Schema.AppUserRole.Privileges4,
					Schema.AppUserRole.Privileges5,
					Schema.AppUserRole.Notes,
					Schema.AppUserRole.DateCreated,
					Schema.AppUserRole.LastUpdated
					);
            }

            return resultset;
        }

        /// <summary>
        /// The dictionary is a performance enhancement to optimize data reads so the database does not have to be hit each time data
        /// is needed. The dictionary only has to be refreshed (re-read from the database) in the case where another application (other than
        /// the same executing application) updated the same data.
        /// </summary>
        /// <returns>
        /// True if the dictionary is to be used; else false.
        /// </returns>
        private bool UseDictionary 
        {
            get
            {
				return true;
            }
        }

        /// <summary>
        /// Gets the dictionary.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>
        /// Dictionary.
        /// </returns>
        private Dictionary<int, AppUserRole> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // if the resultset is closed or the dictionary does not exist then repopulate it
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                // The null and closed check runs before GetResultset reopens the resultset, so
                // closing the resultset forces a full rebuild of the cache. An empty table gives
                // an empty dictionary, never null.
                dictionary = new Dictionary<int, AppUserRole>();

                ResultsetWrapper localResultset = GetResultset(connection);

                bool notEndOfFile = localResultset.ReadFirst();
                while (notEndOfFile)
                {
                    AppUserRole localAppUserRole = new AppUserRole();

                    ReadResultset(localAppUserRole, connection, localResultset);

                    // Add throws on a duplicate ID. This differs from PopulateDictionary, which
                    // keeps the first row and skips later duplicates.
                    dictionary.Add(localAppUserRole.ID, localAppUserRole);

                    notEndOfFile = localResultset.ReadNext();
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Called internally only to populate the dictionary with values.
        /// Requires that no other read from the dictionary field has happened (a select all from the table).
        /// </summary>
        /// <param name="dictionary">The destination dictionary.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="table">The source table.</param>
        internal void PopulateDictionary(Dictionary<int, AppUserRole> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                AppUserRole appUserRole = new AppUserRole();

				Populate(appUserRole, connection, row);

                // If the table holds the same ID twice, the first row wins and later rows are
                // dropped silently.
                if (!dictionary.ContainsKey(appUserRole.ID))
                {
                    dictionary.Add(appUserRole.ID, appUserRole);
                }
            }
        }

        /// <summary>
        /// Reads the resultset.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="resultset">(optional) The resultset to read from; can be taken from this persistence object or table persisation dictionary or table.</param>
        private void ReadResultset(AppUserRole entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            // note that this method is BUSINESS FIELD SPECIFIC
            entity.ID = Sql.ReadInt(resultset, Schema.AppUserRole.ID);
			entity.Description = Sql.ReadString(resultset, Schema.AppUserRole.Description);
			entity.Privileges1 = Sql.ReadInt(resultset, Schema.AppUserRole.Privileges1);
			entity.Privileges2 = Sql.ReadInt(resultset, Schema.AppUserRole.Privileges2);
			entity.Privileges3 = Sql.ReadInt(resultset, Schema.AppUserRole.Privileges3);
			entity.Privileges4 = Sql.ReadInt(resultset, Schema.AppUserRole.Privileges4);
			entity.Privileges5 = Sql.ReadInt(resultset, Schema.AppUserRole.Privileges5);
			entity.Notes = Sql.ReadString(resultset, Schema.AppUserRole.Notes);
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.AppUserRole.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.AppUserRole.LastUpdated);

			// it is critical to set this to false after the object has been populated from the database or it will
			// immediately get written back to the databse!
            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes the resultset.
        /// </summary>
        /// <param name="resultset">The resultset.</param>
        /// <param name="entity">The entity</param>
        private void WriteResultset(ResultsetWrapper resultset, AppUserRole entity)
        {
			// ID is not written. On create it comes back from SaveNewRecord, and on update it is
			// the seek key. DateCreated is set to the current local time on create only, and
			// LastUpdated on every write. The entity takes the same dates, so that its cached copy matches.
			Sql.Write(resultset, Schema.AppUserRole.Description, entity.Description);
			Sql.Write(resultset, Schema.AppUserRole.Privileges1, entity.Privileges1);
			Sql.Write(resultset, Schema.AppUserRole.Privileges2, entity.Privileges2);
			Sql.Write(resultset, Schema.AppUserRole.Privileges3, entity.Privileges3);
			Sql.Write(resultset, Schema.AppUserRole.Privileges4, entity.Privileges4);
			Sql.Write(resultset, Schema.AppUserRole.Privileges5, entity.Privileges5);
			Sql.Write(resultset, Schema.AppUserRole.Notes, entity.Notes);
			System.DateTime now = System.DateTime.Now;
			if (entity.ID == 0)
			{
				entity.DateCreated = now;
				Sql.Write(resultset, Schema.AppUserRole.DateCreated, now);
			}
			entity.LastUpdated = now;
			Sql.Write(resultset, Schema.AppUserRole.LastUpdated, now);
        }
		# endregion Private Methods

		# region Public Methods
        /// <summary>
        /// Read this instance.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="id">The AppUserRole ID.</param>
        /// <returns>The AppUserRole.</returns>
        public AppUserRole Read(ConnectionWrapper connection, int id)
        {
            // Never returns null. An unknown ID yields a new, empty AppUserRole.
            AppUserRole appUserRole = null;

            if (UseDictionary)
            {
                Dictionary<int, AppUserRole> columnDictionary = GetDictionary(connection);

                if (columnDictionary.ContainsKey(id))
                {
                    // objects should be clones when being sent to the middle tier since we
                    // have no safe guard that the middle tier will know that its an object
                    // shared by a collection
                    appUserRole = columnDictionary[id].Clone();
                    appUserRole.IsDirty = false;
                }
                else
                {
                    appUserRole = new AppUserRole();
                }
            }
            else
            {
                ResultsetWrapper localResultset = GetResultset(connection);

                appUserRole = new AppUserRole();

                // If no record matches the ID, the empty entity created above is returned.
                if (localResultset.SeekRecord(id))
                {
                    ReadResultset(appUserRole, connection, localResultset);
                    appUserRole.IsDirty = false;
                }
            }

            return appUserRole;
        }

        /// <summary>
        /// Reads everything in the table (use with caution).
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>
        /// Collection of all AppUserRole objects.
        /// </returns>
        internal List<AppUserRole> ReadAll(ConnectionWrapper connection)
        {
            // With the cache in use, the order of the result follows the dictionary's enumeration,
            // not the table order.
            List<AppUserRole> entities = new List<AppUserRole>();

            // use the dictionary if possible
            if (UseDictionary)
            {
                // this will cause the dictionary to refresh itself if refocusing or refreshing is required
                Dictionary<int, AppUserRole> columnDictionary = GetDictionary(connection);

                // iterate through the returned collection and load the return collection
                foreach (KeyValuePair<int, AppUserRole> localAppUserRoleKvp in columnDictionary)
                {
                    AppUserRole localAppUserRole = localAppUserRoleKvp.Value;

                    // objects should be clones when being sent to the middle tier since we
                    // have no safe guard that the middle tier will know that its an object
                    // shared by a collection
                    AppUserRole localAppUserRoleClone = localAppUserRole.Clone();
                    localAppUserRoleClone.IsDirty = false;

                    entities.Add(localAppUserRoleClone);
                }
            }
            else
            {
                // read directly from the dynamic table resultset (not so good, but dictionary can be turned off)
                ResultsetWrapper localResultset = GetResultset(connection);

                bool notEndOfFile = localResultset.ReadFirst();
                while (notEndOfFile)
                {
                    AppUserRole localAppUserRole = new AppUserRole();
                    ReadResultset(localAppUserRole, connection, localResultset);
                    localAppUserRole.IsDirty = false;

                    entities.Add(localAppUserRole);

                    notEndOfFile = localResultset.ReadNext();
                }
            }

            return entities;
        }

        /// <summary>
        /// Saves the specified entity.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// True if the save was successful; else false.
        /// </returns>
        public bool Save(ConnectionWrapper connection, AppUserRole entity)
        {
            // The checks run in a fixed order: deletion first, then ID 0 meaning a new record,
            // then dirty meaning an update. An entity marked for deletion with ID 0 finds no
            // record in Delete and reports success. A clean entity with an existing ID writes
            // nothing and returns true.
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
                else
                {
                    // no error, nothing to do
                }
            }

            return success;
        }

        /// <summary>
        /// Bulks the save.
        /// A feature of this type of bulk save is that the connection remains open during the entire save
        /// operation. Currently the middle tier transaction handling requires this design.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="entities">The entities.</param>
        /// <returns>
        /// True if the save was successful; else false.
        /// </returns>
        public bool BulkSave(ConnectionWrapper connection, List<AppUserRole> entities)
        {
            // Stops at the first failure. Entities saved before it are not undone here, and an
            // empty list returns true.
            bool success = true;

            foreach (AppUserRole entity in entities)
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
        /// Populate the object from a data row.
        /// </summary>
        /// <param name="row">The row.</param>
        public void Populate(AppUserRole entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            // note that this method is BUSINESS FIELD SPECIFIC
            entity.ID = Sql.ReadInt(row, Schema.AppUserRole.ID);
			entity.Description = Sql.ReadString(row, Schema.AppUserRole.Description);
			entity.Privileges1 = Sql.ReadInt(row, Schema.AppUserRole.Privileges1);
			entity.Privileges2 = Sql.ReadInt(row, Schema.AppUserRole.Privileges2);
			entity.Privileges3 = Sql.ReadInt(row, Schema.AppUserRole.Privileges3);
			entity.Privileges4 = Sql.ReadInt(row, Schema.AppUserRole.Privileges4);
			entity.Privileges5 = Sql.ReadInt(row, Schema.AppUserRole.Privileges5);
			entity.Notes = Sql.ReadString(row, Schema.AppUserRole.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUserRole.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUserRole.LastUpdated);

			// it is critical to set this to false after the object has been populated from the database or it will
			// immediately get written back to the databse!
            entity.IsDirty = false;
        }
		# endregion Public Methods

		# region Private Persistence Methods
        /// <summary>
        /// Deletes the specified entity.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// True if the save was successful; else false.
        /// </returns>
        private bool Delete(ConnectionWrapper connection, AppUserRole entity)
        {
            bool success = true;

            ResultsetWrapper localResultset = GetResultset(connection);

            // A record that is not found is treated as success. Nothing is deleted and the cache
            // is left as it is.
            if (localResultset.SeekRecord(entity.ID))
            {
                success &= localResultset.Delete();

                if (success && UseDictionary)
                {
                    Dictionary<int, AppUserRole> columnDictionary = GetDictionary(connection);

                    if (columnDictionary.ContainsKey(entity.ID))
                    {
                        columnDictionary.Remove(entity.ID);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Creates the specified entity.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// True if the save was successful; else false.
        /// </returns>
        private bool Create(ConnectionWrapper connection, AppUserRole entity)
        {
            bool success = true;

            ResultsetWrapper localResultset = GetResultset(connection);

            success &= localResultset.CreateNewRecord();

            if (success)
            {
                WriteResultset(localResultset, entity);

                int id = 0;

                // id receives the key assigned by the database. The entity gets it only when the
                // save succeeds.
                success &= localResultset.SaveNewRecord(out id);

                if (success)
                {
                    entity.ID = id;
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, AppUserRole> columnDictionary = GetDictionary(connection);

                        if (!columnDictionary.ContainsKey(entity.ID))
                        {
                            // A clone of the caller's object is cached. Later changes the caller
                            // makes to it do not show up in the cache until they are saved.
                            columnDictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// True if the save was successful; else false.
        /// </returns>
        private bool Update(ConnectionWrapper connection, AppUserRole entity)
        {
            bool success = true;

            ResultsetWrapper localResultset = GetResultset(connection);

            // An ID that is not found makes the update return false without writing anything.
            success &= localResultset.SeekRecord(entity.ID);
            if (success)
            {
                WriteResultset(localResultset, entity);

                success &= localResultset.Update();

                if (success)
                {
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, AppUserRole> columnDictionary = GetDictionary(connection);

                        if (columnDictionary.ContainsKey(entity.ID))
                        {
                            // A copy of the caller's object replaces the cached one, so edits the
                            // caller makes later do not reach the cache until saved.
                            columnDictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reached only after the database row has already been updated, when
                            // the cache has no entry for that ID.
                            ArgumentValidation.Fail("Could not update AppUserRole with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return success;
        }
		# endregion Private Persistence Methods
    }
}
