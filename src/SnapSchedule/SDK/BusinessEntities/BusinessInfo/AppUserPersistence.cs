/*
 * Loads, caches and writes AppUser records through an updateable resultset over the AppUser table,
 * with one persistence object per thread. Reads go through an in-memory dictionary keyed by ID.
 * The dictionary is filled from the resultset on first use and rebuilt whenever the resultset is
 * found closed. Callers receive clones, each with its ContactInfo read again through
 * ContactInfoPersistence. Save routes an entity to Delete, Create or Update, and those write
 * methods keep the dictionary in step with the table; PopulateDictionary, Populate and
 * PopulateNoChildren instead map rows of a DataTable the caller already holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// Holds per-thread state: the open resultset and the ID cache built from it. Both are reused
    /// across calls until the resultset closes or the instance is discarded.
    /// </summary>
    internal class AppUserPersistence : BaseEntityPersistence
    {
        #region Class Members

        /// <summary>
        /// Shared by every read and write on this thread; GetResultset replaces it once it is
        /// closed.
        /// </summary>
        ResultsetWrapper resultset;
        
        /// <summary>
        /// Cache of the AppUser table keyed by ID. Entries are not handed out directly: Read and
        /// ReadAll clone them, and Create and Update store clones.
        /// </summary>
        Dictionary<Int32, AppUser> dictionary;

        /// <summary>
        /// ThreadStatic gives each thread its own instance, so the cache and resultset are not
        /// shared between threads. The field starts as null on every thread, which is why Instance
        /// creates it lazily.
        /// </summary>
        [ThreadStatic]
        static AppUserPersistence instance;
        public static AppUserPersistence Instance
        { get { if (instance == null) { instance = new AppUserPersistence(); } return instance; } }
        /// <summary>
        /// Dropping the instance discards its cache and resultset reference. The next Instance call
        /// on this thread builds a fresh object, which reloads the table on its first read.
        /// </summary>
        public static void KillInstance() { if (instance != null) { instance = null; } }

        #endregion

        #region Class Public Methods
        #endregion

        #region Class Private Methods

        /// <summary>
        /// Returns the held updateable resultset, creating it over the listed AppUser columns when
        /// there is none yet or the old one is closed.
        /// </summary>
        ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                // A closed resultset is disposed before its reference is replaced.
                if (resultset != null) { resultset.Dispose(); }
                // The column list covers every field that ReadResultset reads and WriteResultset
                // writes, so a column added to either method has to be added here as well.
                resultset = Sql.CreateUpdateableResultset(connection, Schema.AppUser.ID, Schema.AppUser.IsActive, Schema.AppUser.UseWindowsAuthentication, Schema.AppUser.AppUserRoleID, Schema.AppUser.EmployeeID, Schema.AppUser.Name, Schema.AppUser.Password, Schema.AppUser.ContactInfoID, Schema.AppUser.Notes, Schema.AppUser.DateCreated, Schema.AppUser.LastUpdated);
            }
            return resultset;
        }


        // 5.0.3 - Added flag for eventual read only scenario (server side?)
        bool UseDictionary { get { return true; } }

        /// <summary>
        /// Returns the live cache itself, not a copy; the methods below clone entries before giving
        /// them to callers.
        /// </summary>
        Dictionary<int, AppUser> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary) { ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called."); }
            // The field is tested here, not the local declared below. A closed resultset causes a
            // full rebuild: after it closes, the next Read reloads every row and reopens the
            // resultset.
            if (resultset == null || resultset.IsClosed || this.dictionary == null)
            {
                this.dictionary = new Dictionary<int, AppUser>();
                // This local shadows the field, but GetResultset also stores the new resultset in
                // the field, so the check above sees it open on later calls.
                ResultsetWrapper resultset = GetResultset(connection);
                bool found = resultset.ReadFirst();
                while (found)
                {
                    AppUser appUser = new AppUser();
                    // Each row also triggers a ContactInfoPersistence read, so every cached
                    // AppUser holds a ContactInfo object.
                    ReadResultset(appUser, connection, resultset);
                    // Dictionary.Add throws if an ID repeats while the table is walked.
                    this.dictionary.Add(appUser.ID, appUser);
                    found = resultset.ReadNext();
                }
            }
            return this.dictionary;
        }

        /// <summary>
        /// 5.0.4 - This is used in OfflineSynchController to be able to get 
        /// dictionaries one time across all types for performance
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, AppUser> dictionary, ConnectionWrapper connection,
            DataTable table, Dictionary<int, ContactInfo> dictionaryContactInfo)
        {
            // Fills the dictionary passed in, not this instance's cache, from rows already
            // fetched. Contact info comes from the supplied map rather than from the database.
            foreach (DataRow row in table.Rows)
            {
                AppUser appUser = new AppUser();
                appUser.ID = Sql.ReadInt(row, Schema.AppUser.ID);
                appUser.IsActive = Sql.ReadBoolean(row, Schema.AppUser.IsActive);
                appUser.UseWindowsAuthentication = Sql.ReadBoolean(row, Schema.AppUser.UseWindowsAuthentication);
                appUser.AppUserRole = new AppUserRole(Sql.ReadInt(row, Schema.AppUser.AppUserRoleID));
                appUser.Employee = new Employee(Sql.ReadInt(row, Schema.AppUser.EmployeeID)); // no primary cache needed for these
                appUser.Name = Sql.ReadString(row, Schema.AppUser.Name);
                appUser.Password = Sql.ReadString(row, Schema.AppUser.Password);
                // When the row's ContactInfoID is not in the supplied map, the user gets a new
                // ContactInfo instead.
                appUser.ContactInfo = dictionaryContactInfo.ContainsKey(Sql.ReadInt(row, Schema.AppUser.ContactInfoID)) ?
                dictionaryContactInfo[Sql.ReadInt(row, Schema.AppUser.ContactInfoID)] : new ContactInfo();
                appUser.Notes = Sql.ReadString(row, Schema.AppUser.Notes);
                appUser.DateCreated = Sql.ReadDateTime(row, Schema.AppUser.DateCreated);
                appUser.LastUpdated = Sql.ReadDateTime(row, Schema.AppUser.LastUpdated);

                appUser.IsDirty = false;

                // Entries already in the dictionary are not overwritten, so if two rows share an
                // ID the first one kept wins.
                if (!dictionary.ContainsKey(appUser.ID)) { dictionary.Add(appUser.ID, appUser); }
            }
        }

        // 5.0.3 - Handles using the dictionary for reads
        void ReadResultset(AppUser entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            // Reads the current row of the resultset; the caller positions it first with
            // ReadFirst, ReadNext or SeekRecord.
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, Schema.AppUser.ID);
            entity.IsActive = Sql.ReadBoolean(resultset, Schema.AppUser.IsActive);
            entity.UseWindowsAuthentication = Sql.ReadBoolean(resultset, Schema.AppUser.UseWindowsAuthentication);
            // Role and employee are built from their IDs only, without loading their data.
            entity.AppUserRole = new AppUserRole(Sql.ReadInt(resultset, Schema.AppUser.AppUserRoleID));
            entity.Employee = new Employee(Sql.ReadInt(resultset, Schema.AppUser.EmployeeID)); // no primary cache needed for these
            entity.Name = Sql.ReadString(resultset, Schema.AppUser.Name);
            entity.Password = Sql.ReadString(resultset, Schema.AppUser.Password);
            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.AppUser.ContactInfoID));
            entity.Notes = Sql.ReadString(resultset, Schema.AppUser.Notes);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.AppUser.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.AppUser.LastUpdated);

            // Set last so that, whatever the assignments above did to the flag, the entity is
            // reported as unchanged.
            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes every column except ID into the current row, which the caller must have created
        /// or positioned. AppUserRole, Employee and ContactInfo are dereferenced, so all three must
        /// be non-null.
        /// </summary>
        void WriteResultset(ResultsetWrapper resultset, AppUser entity)
        {
            Sql.Write(resultset, Schema.AppUser.IsActive, entity.IsActive);
            Sql.Write(resultset, Schema.AppUser.UseWindowsAuthentication, entity.UseWindowsAuthentication);
            Sql.Write(resultset, Schema.AppUser.AppUserRoleID, entity.AppUserRole.ID);
            Sql.Write(resultset, Schema.AppUser.EmployeeID, entity.Employee.ID);
            Sql.Write(resultset, Schema.AppUser.Name, entity.Name);
            Sql.Write(resultset, Schema.AppUser.Password, entity.Password);
            Sql.Write(resultset, Schema.AppUser.ContactInfoID, entity.ContactInfo.ID);
            Sql.Write(resultset, Schema.AppUser.Notes, entity.Notes);
            // DateCreated is written only for a new entity (ID 0), so updates leave the stored
            // value alone; LastUpdated gets the local time on every write.
            if (entity.ID == 0) { Sql.Write(resultset, Schema.AppUser.DateCreated, DateTime.Now); }
            Sql.Write(resultset, Schema.AppUser.LastUpdated, DateTime.Now);
        }

        #endregion

        #region Interface Public Methods

        /// <summary>
        /// A cache hit is cloned, so changes to the returned object do not reach the cache. An
        /// unknown ID yields a new, unpopulated AppUser rather than null, so callers cannot test
        /// for null to detect a miss.
        /// </summary>
        public AppUser Read(ConnectionWrapper connection, int id)
        {
            AppUser entity = null;

            if (UseDictionary)
            {
                Dictionary<int, AppUser> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    entity = dictionary[id].Clone();
                    // Replaces the ContactInfo carried over from the cached entry with one read
                    // now through ContactInfoPersistence.
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);

                    entity.IsDirty = false;
                }
                else
                {
                    entity = new AppUser();
                }
            }
            else
            {
                // This branch looks the row up with SeekRecord by ID; a miss also yields an
                // unpopulated AppUser.
                ResultsetWrapper resultset = GetResultset(connection);

                entity = new AppUser();
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);

                    entity.IsDirty = false;
                }
            }
            return entity;
        }


        /// <summary>
        /// Returns clones of every cached user in the dictionary's enumeration order. Each clone
        /// gets a freshly read ContactInfo, so there is one ContactInfo read per user. An empty
        /// table gives an empty list.
        /// </summary>
        internal List<AppUser> ReadAll(ConnectionWrapper connection)
        {
            List<AppUser> vector = new List<AppUser>();

            if (UseDictionary)
            {
                Dictionary<int, AppUser> dictionary = GetDictionary(connection);
                foreach (AppUser found in dictionary.Values)
                {
                    AppUser entity = found.Clone();
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);

                    entity.IsDirty = false;
                    vector.Add(entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                bool found = resultset.ReadFirst();
                while (found)
                {
                    AppUser entity = new AppUser();
                    ReadResultset(entity, connection, resultset);
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);

                    entity.IsDirty = false;
                    vector.Add(entity);
                    found = resultset.ReadNext();
                }
            }
            return vector;
        }

        /// <summary>
        /// For a new or changed entity, its ContactInfo is saved first so that ContactInfo.ID is
        /// set before WriteResultset stores it. On deletion, the user row goes first and its
        /// ContactInfo is marked and deleted afterwards. For example, an entity with ID 0 that is
        /// not marked for deletion saves its ContactInfo, then takes the Create branch.
        /// </summary>
        public bool Save(ConnectionWrapper connection, AppUser entity)
        {
            bool success = true;

            if (!entity.MarkedForDeletion) { success &= ContactInfoPersistence.Instance.Save(connection, entity.ContactInfo); }

            if (success) // Check to make sure saving the dirty kids all was successful
            {
                // Deletion takes precedence over create and update. An existing entity that is not
                // dirty is not written at all, though its ContactInfo was still saved above.
                if (entity.MarkedForDeletion) { success &= Delete(connection, entity); }
                else if (entity.ID == 0) { success &= Create(connection, entity); }
                else if (entity.IsDirty) { success &= Update(connection, entity); }
            }

            // Runs only after the user row was deleted successfully; if that failed, the
            // ContactInfo is left untouched.
            if (success && entity.MarkedForDeletion) // 5.0.2
            {
                entity.ContactInfo.MarkedForDeletion = true;
                success &= ContactInfoPersistence.Instance.Save(connection, entity.ContactInfo);
            }

            return success;
        }

        /// <summary>
        /// Saves in list order and stops at the first failure, so later entities are not attempted.
        /// This method opens no transaction, so undoing earlier saves is up to the caller.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<AppUser> entities)
        {
            bool success = true;
            foreach(AppUser entity in entities)
            {
                success &= Save(connection, entity);
                if (!success) { break; }
            }
            return success;
        }

        /// <summary>
        /// Maps a DataRow the same way ReadResultset maps a resultset row, including a
        /// ContactInfoPersistence read for the contact info.
        /// </summary>
        public void Populate(AppUser entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.AppUser.ID);
            entity.IsActive = Sql.ReadBoolean(row, Schema.AppUser.IsActive);
            entity.UseWindowsAuthentication = Sql.ReadBoolean(row, Schema.AppUser.UseWindowsAuthentication);
            entity.AppUserRole = new AppUserRole(Sql.ReadInt(row, Schema.AppUser.AppUserRoleID));
            entity.Employee = new Employee(Sql.ReadInt(row, Schema.AppUser.EmployeeID)); // no primary cache needed for these
            entity.Name = Sql.ReadString(row, Schema.AppUser.Name);
            entity.Password = Sql.ReadString(row, Schema.AppUser.Password);
            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.AppUser.ContactInfoID));
            entity.Notes = Sql.ReadString(row, Schema.AppUser.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUser.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUser.LastUpdated);

            entity.IsDirty = false;
        }

        /// <summary>
        /// Maps only the scalar columns; AppUserRole, Employee and ContactInfo keep whatever the
        /// entity already held.
        /// </summary>
        internal void PopulateNoChildren(AppUser entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.AppUser.ID);
            entity.IsActive = Sql.ReadBoolean(row, Schema.AppUser.IsActive);
            entity.UseWindowsAuthentication = Sql.ReadBoolean(row, Schema.AppUser.UseWindowsAuthentication);
            entity.Name = Sql.ReadString(row, Schema.AppUser.Name);
            entity.Password = Sql.ReadString(row, Schema.AppUser.Password);
            entity.Notes = Sql.ReadString(row, Schema.AppUser.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.AppUser.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.AppUser.LastUpdated);

            entity.IsDirty = false;
        }

        #endregion

        #region Private Write Methods

        /// <summary>
        /// Returns true without deleting anything when no row has the entity's ID. After a
        /// successful delete, the cached entry is removed so later reads stop returning it.
        /// </summary>
        bool Delete(ConnectionWrapper connection, AppUser entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();
                if (success && UseDictionary)
                {
                    Dictionary<int, AppUser> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// The new row's ID comes from SaveNewRecord and is copied back onto the caller's entity,
        /// which is then marked clean.
        /// </summary>
        bool Create(ConnectionWrapper connection, AppUser entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            success &= resultset.CreateNewRecord();
            if (success)
            {
                WriteResultset(resultset, entity);
                int newId = 0;
                success &= resultset.SaveNewRecord(out newId);
                if (success)
                {
                    entity.ID = newId;
                    entity.IsDirty = false;
                    if (UseDictionary)
                    {
                        Dictionary<int, AppUser> dictionary = GetDictionary(connection);
                        // The cache may already hold the new row if GetDictionary had to build it
                        // just now, so the check avoids a duplicate key.
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // Caches a clone, so later changes to the caller's object do not
                            // reach the cache.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Returns false and writes nothing when no row has the entity's ID.
        /// </summary>
        bool Update(ConnectionWrapper connection, AppUser entity)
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
                        Dictionary<int, AppUser> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // Replaces the cached entry with a clone of the caller's instance.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // A row that was updated in the table but has no cache entry is
                            // reported through ArgumentValidation.Fail with its ID.
                            ArgumentValidation.Fail("Could not update {0} with ID={1} in dictionary.", "AppUser", entity.ID);
                        }
                    }
                }
            }
            return success;
        }

        #endregion
    }
}
