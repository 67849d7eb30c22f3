/*
 * Loads, caches and saves Location rows, each linked by ID to a ContactInfo and a CustomInfo that
 * have their own persistence classes. Each thread gets its own instance, holding one updateable
 * resultset over the location columns and an ID-keyed dictionary filled from it on first use.
 * Reads hand out clones of cached entries whose two children are re-read through their persistence
 * classes, so callers never hold the cached objects. Save writes the children before the location
 * row when creating or updating, and deletes them after the row when the location is marked for
 * deletion. Create, Update and Delete change the row first and then bring the cache in line.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

using System.Runtime.CompilerServices;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    internal class LocationPersistence : BaseEntityPersistence
    {
		#region class variables		
		/// <summary>
		/// Shared by every read and write of this instance. GetResultset reopens it when it is null
		/// or closed, and a closed one also makes GetDictionary rebuild the cache.
		/// </summary>
		private ResultsetWrapper resultset;
        /// <summary>
        /// Cache of Location rows keyed by ID, built by GetDictionary; Read and ReadAll hand out
        /// clones of its entries, and Create and Update store clones in it.
        /// </summary>
        private Dictionary<int, Location> dictionary;
        /// <summary>
        /// ThreadStatic gives each thread its own instance, and with it its own resultset and
        /// cache, so a change saved on one thread updates only that thread's cache.
        /// </summary>
        [ThreadStatic]
        private static LocationPersistence instance;

        #endregion	
	
		#region LocationPersistence properties
        public static LocationPersistence Instance
		{
			get
			{
                // Created lazily on first access from the current thread; because the field is per
                // thread, this check and assignment involve only the calling thread.
                if (instance == null)
                {
                    instance = new LocationPersistence();
                }
                return instance;
			}
		}
		/// <summary>
		/// Drops only the calling thread's instance. The next Instance access on this thread starts
		/// with no resultset and no cache, so all rows are reloaded on first use.
		/// </summary>
		public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }
        /// <summary>
        /// Returns the shared resultset, creating a new one over the nine location columns when
        /// there is none or the current one is closed; a closed one is disposed before it is
        /// replaced.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }
                resultset = Sql.CreateUpdateableResultset(connection, new Field[] { Schema.Location.ID, Schema.Location.IsActive, Schema.Location.Code, Schema.Location.Description, Schema.Location.ContactInfoID, Schema.Location.CustomInfoID, Schema.Location.Notes, Schema.Location.DateCreated, Schema.Location.LastUpdated });
            }
            return resultset;
        }
        private bool UseDictionary { get { return true; } }
        private Dictionary<int, Location> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // The cache is rebuilt from every row when the resultset is null or closed or no cache
            // exists yet, so a closed resultset discards all cached locations and reloads them,
            // with one ContactInfo and one CustomInfo read per row through ReadResultset.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, Location>();
                ResultsetWrapper rs = this.GetResultset(connection);
                bool isMoreRows = rs.ReadFirst();
                while (isMoreRows)
                {
                    Location location = new Location();
                    this.ReadResultset(location, connection, rs);
                    // Dictionary.Add throws on a repeated key, so two rows with the same ID stop
                    // the load.
                    dictionary.Add(location.ID, location);
                    isMoreRows = rs.ReadNext();
                }
            }
            return dictionary;
        }

        #endregion
		
        #region Persistence Methods
        /// <summary>
        /// Fills the caller's dictionary from a DataTable without using the resultset, resolving
        /// each row's ContactInfoID and CustomInfoID against the two lookups passed in; an ID
        /// missing from a lookup gives a fresh ContactInfo or CustomInfo instead.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, Location> dictionary, ConnectionWrapper connection, DataTable table, Dictionary<int, ContactInfo> dictionaryContactInfo, Dictionary<int, CustomInfo> dictionaryCustomInfo)
        {
            foreach (DataRow row in table.Rows)
            {
                Location location = new Location();
                location.ID = Sql.ReadInt(row, Schema.Location.ID);
                location.IsActive = Sql.ReadBoolean(row, Schema.Location.IsActive);
                location.Code = Sql.ReadString(row, Schema.Location.Code);
                location.Description = Sql.ReadString(row, Schema.Location.Description);
                // Example: a row with ContactInfoID 7 gets dictionaryContactInfo[7] when that key
                // exists, otherwise a new ContactInfo().
                location.ContactInfo = dictionaryContactInfo.ContainsKey(Sql.ReadInt(row, Schema.Location.ContactInfoID)) ? dictionaryContactInfo[Sql.ReadInt(row, Schema.Location.ContactInfoID)] : new ContactInfo();
                location.CustomInfo = dictionaryCustomInfo.ContainsKey(Sql.ReadInt(row, Schema.Location.CustomInfoID)) ? dictionaryCustomInfo[Sql.ReadInt(row, Schema.Location.CustomInfoID)] : new CustomInfo();
                location.Notes = Sql.ReadString(row, Schema.Location.Notes);
                location.DateCreated = Sql.ReadDateTime(row, Schema.Location.DateCreated);
                location.LastUpdated = Sql.ReadDateTime(row, Schema.Location.LastUpdated);
                location.IsDirty = false;
                // Only the first row seen for an ID is kept; later rows with the same ID are
                // skipped rather than throwing.
                if (!dictionary.ContainsKey(location.ID))
                {
                    dictionary.Add(location.ID, location);
                }
            }
            return;
        }
        
        /// <summary>
        /// Copies the resultset's current row into entity, so the caller must position it first
        /// with ReadFirst, ReadNext or SeekRecord. Each child is loaded by its ID through its own
        /// persistence class's Read.
        /// </summary>
        private void ReadResultset(Location entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            entity.ID = Sql.ReadInt(resultset, Schema.Location.ID);
            entity.IsActive = Sql.ReadBoolean(resultset, Schema.Location.IsActive);
            entity.Code = Sql.ReadString(resultset, Schema.Location.Code);
            entity.Description = Sql.ReadString(resultset, Schema.Location.Description);
            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Location.ContactInfoID));
            entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Location.CustomInfoID));
            entity.Notes = Sql.ReadString(resultset, Schema.Location.Notes);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.Location.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.Location.LastUpdated);
            // Cleared last so the loaded entity does not count as changed; Save calls Update for a
            // non-zero ID only when IsDirty is set.
            entity.IsDirty = false;
        }
        
        /// <summary>
        /// Writes every column but ID, which Create receives from SaveNewRecord. The child columns
        /// take ContactInfo.ID and CustomInfo.ID, and Save saves both children before any Create or
        /// Update reaches this method.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, Location entity)
        {
            Sql.Write(resultset, Schema.Location.IsActive, entity.IsActive);
            Sql.Write(resultset, Schema.Location.Code, entity.Code);
            Sql.Write(resultset, Schema.Location.Description, entity.Description);
            Sql.Write(resultset, Schema.Location.ContactInfoID, entity.ContactInfo.ID);
            Sql.Write(resultset, Schema.Location.CustomInfoID, entity.CustomInfo.ID);
            Sql.Write(resultset, Schema.Location.Notes, entity.Notes);
            // ID 0 marks an entity not yet inserted, so DateCreated is stamped only on insert
            // while LastUpdated is stamped on every write; both take local time from DateTime.Now.
            if (entity.ID == 0)
            {
                Sql.Write(resultset, Schema.Location.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, Schema.Location.LastUpdated, DateTime.Now);
        }
        
        /// <summary>
        /// Returns a clone of the cached location rather than the cached object, so the caller's
        /// changes reach the cache only through Save. An unknown ID gives a new Location rather
        /// than null.
        /// </summary>
        public Location Read(ConnectionWrapper connection, int id)
        {
            Location location = null;
            if (this.UseDictionary)
            {
                Dictionary<int, Location> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    location = dictionary[id].Clone();
                    // The clone's children are replaced by fresh reads of their IDs, so the caller
                    // gets child objects from ContactInfoPersistence and CustomInfoPersistence
                    // rather than the ones held by the cached entry.
                    location.ContactInfo = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.ContactInfoPersistence.Instance.Read(connection, location.ContactInfo.ID);
                    location.CustomInfo = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.CustomInfoPersistence.Instance.Read(connection, location.CustomInfo.ID);
                    location.IsDirty = false;
                }
                else
                {
                    location = new Location();
                }
            }
            else
            {
                ResultsetWrapper rs = this.GetResultset(connection);
                location = new Location();
                if (rs.SeekRecord(id))
                {
                    this.ReadResultset(location, connection, rs);
                    location.ContactInfo = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.ContactInfoPersistence.Instance.Read(connection, location.ContactInfo.ID);
                    location.CustomInfo = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.CustomInfoPersistence.Instance.Read(connection, location.CustomInfo.ID);
                    location.IsDirty = false;
                }
            }
            return location;
        }
        
        /// <summary>
        /// Returns one clone per cached location, each with re-read children, in the order
        /// Dictionary.Values enumerates them; an empty table gives an empty list.
        /// </summary>
        internal List<Location> ReadAll(ConnectionWrapper connection)
        {
            List<Location> entityList = new List<Location>();
            if (this.UseDictionary)
            {
                Dictionary<int, Location> dictionary = GetDictionary(connection);
                foreach (Location location in dictionary.Values)
                {
                    Location item = location.Clone();
                    item.ContactInfo = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.ContactInfoPersistence.Instance.Read(connection, item.ContactInfo.ID);
                    item.CustomInfo = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.CustomInfoPersistence.Instance.Read(connection, item.CustomInfo.ID);
                    item.IsDirty = false;
                    entityList.Add(item);
                }
            }
            else
            {
                ResultsetWrapper rs = this.GetResultset(connection);
                bool isMoreRows = rs.ReadFirst();
                while (isMoreRows)
                {
                    Location location = new Location();
                    this.ReadResultset(location, connection, rs);
                    location.ContactInfo = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.ContactInfoPersistence.Instance.Read(connection, location.ContactInfo.ID);
                    location.CustomInfo = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.CustomInfoPersistence.Instance.Read(connection, location.CustomInfo.ID);
                    location.IsDirty = false;
                    entityList.Add(location);
                    isMoreRows = rs.ReadNext();
                }
            }
            return entityList;
        }
        
        /// <summary>
        /// Saves a location and its two children; because success is combined with &amp;=, one
        /// false stays false for the rest of the method. Example: for a new location (ID 0),
        /// ContactInfo is saved, then CustomInfo, then Create inserts the row; if the ContactInfo
        /// save returns false, CustomInfo is still saved (non-short-circuit &amp;=) but the
        /// location row is left untouched.
        /// </summary>
        public bool Save(ConnectionWrapper connection, Location entity)
        {
            bool success = true;
			if (!entity.MarkedForDeletion)
            {
                success &= ContactInfoPersistence.Instance.Save(connection, entity.ContactInfo);
            }
			if (!entity.MarkedForDeletion)
            {
                success &= CustomInfoPersistence.Instance.Save(connection, entity.CustomInfo);
            }
            // Precedence is deletion first, then insert for ID 0, then update if dirty; a saved,
            // unchanged location does nothing here and returns true.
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
            // Children are deleted only after the location row's delete succeeded; each is flagged
            // MarkedForDeletion before being passed to its own Save.
            if (success && entity.MarkedForDeletion)
            {
                entity.ContactInfo.MarkedForDeletion = true;
                success &= ContactInfoPersistence.Instance.Save(connection, entity.ContactInfo);
            }
            if (success && entity.MarkedForDeletion)
            {
                entity.CustomInfo.MarkedForDeletion = true;
                success &= CustomInfoPersistence.Instance.Save(connection, entity.CustomInfo);
            }
            return success;
        }
        
        /// <summary>
        /// Saves entities in list order and stops at the first failure, returning false; entities
        /// before the failing one are not undone here and later ones are not attempted. An empty
        /// list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<Location> entities)
        {
            bool success = true;
            foreach (Location location in entities)
            {
                success &= this.Save(connection, location);
                if (!success)
                {
                    break;
                }
            }
            return success;
        }
        
        /// <summary>
        /// Fills entity from a DataRow the way ReadResultset does from the resultset, loading both
        /// children through their persistence classes; the cache is not touched.
        /// </summary>
        public void Populate(Location entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.Location.ID);
            entity.IsActive = Sql.ReadBoolean(row, Schema.Location.IsActive);
            entity.Code = Sql.ReadString(row, Schema.Location.Code);
            entity.Description = Sql.ReadString(row, Schema.Location.Description);
            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Location.ContactInfoID));
            entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Location.CustomInfoID));
            entity.Notes = Sql.ReadString(row, Schema.Location.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Location.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Location.LastUpdated);
            entity.IsDirty = false;
        }
        /// <summary>
        /// Like Populate but leaves ContactInfo and CustomInfo as they already are on entity, so no
        /// child reads happen.
        /// </summary>
        internal void PopulateNoChildren(Location entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.Location.ID);
            entity.IsActive = Sql.ReadBoolean(row, Schema.Location.IsActive);
            entity.Code = Sql.ReadString(row, Schema.Location.Code);
            entity.Description = Sql.ReadString(row, Schema.Location.Description);
            entity.Notes = Sql.ReadString(row, Schema.Location.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Location.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Location.LastUpdated);
            entity.IsDirty = false;
        }
        #endregion
        #region Private Database Methods

        #region Delete
		/// <summary>
		/// Deletes the row with the entity's ID and then drops it from the cache. When no record
		/// has that ID nothing is deleted and true is returned; the cache entry is removed only
		/// after the database delete succeeds.
		/// </summary>
		private bool Delete(ConnectionWrapper connection, Location entity)
        {
            bool success = true;
            ResultsetWrapper rs = this.GetResultset(connection);
            if (rs.SeekRecord(entity.ID))
            {
                success &= rs.Delete();
                if (success && this.UseDictionary)
                {
                    Dictionary<int, Location> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return success;
        }
        #endregion
        
        #region Create
		/// <summary>
		/// Inserts the entity as a new row: CreateNewRecord opens it, WriteResultset fills the
		/// columns, and SaveNewRecord commits it and yields the assigned ID. On any failure the
		/// entity keeps ID 0 and nothing is cached.
		/// </summary>
		private bool Create(ConnectionWrapper connection, Location entity)
        {
            bool success = true;
            
            ResultsetWrapper rs = this.GetResultset(connection);
            success &= rs.CreateNewRecord();
            if (success)
            {
                this.WriteResultset(rs, entity);
                int newId = 0;
                success &= rs.SaveNewRecord(out newId);
                if (success)
                {
                    // The new ID is set before caching, so the entry is keyed by the database ID.
                    // The cache holds a copy of this instance.
                    entity.ID = newId;
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, Location> dictionary = GetDictionary(connection);
                        // The check avoids a duplicate-key exception when GetDictionary rebuilt
                        // the cache at this point and so may already hold the inserted row.
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                          dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return success;
        }
        #endregion
        
        #region Update
		/// <summary>
		/// Writes the changed entity over its existing row; a failed seek returns false without
		/// writing, and the cache is refreshed only after the update succeeds.
		/// </summary>
		private bool Update(ConnectionWrapper connection, Location entity)
        {
            bool success = true;
            ResultsetWrapper rs = this.GetResultset(connection);
            success &= rs.SeekRecord(entity.ID);
            if (success)
            {
                this.WriteResultset(rs, entity);
                success &= rs.Update();
                if (success)
                {
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, Location> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // Stores a clone of the caller's instance, children included.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // A row updated in the database but absent from the cache is reported
                            // through ArgumentValidation.Fail.
                            ArgumentValidation.Fail("Could not update Location with ID={0} in dictionary.", entity.ID);	
                        }
                    }
                }
            }

            return success;
        }
        #endregion
        #endregion

    }
}
