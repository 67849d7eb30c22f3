/*
 * Loads, caches and saves NonWorkingDay rows, each a dated, described entry carrying a
 * BusinessInformationID and no child entities. A per-thread instance owns an updateable resultset
 * over six columns and fills its ID-keyed cache from it the first time the cache is needed or
 * whenever the resultset is found closed. Read and ReadAll build their results from that cache,
 * Save picks delete, insert or update for one entity, and the private database methods change the
 * row first and the cache second.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;

using System.Runtime.CompilerServices;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// Persists NonWorkingDay rows through one updateable resultset per instance and keeps an
    /// ID-keyed cache of them. Reads hand out clones, and Create and Update put a clone of the
    /// saved instance into the cache.
    /// </summary>
    internal class NonWorkingDayPersistence : BaseEntityPersistence
    {
		#region class variables		
		/// <summary>
		/// Shared by every database call of this instance; GetResultset replaces it when it is null
		/// or closed, and GetDictionary reloads the cache in that case.
		/// </summary>
		private ResultsetWrapper resultset;
        /// <summary>
        /// Cache keyed by NonWorkingDay ID; null until GetDictionary first builds it.
        /// </summary>
        private Dictionary<int, NonWorkingDay> dictionary;
        /// <summary>
        /// One instance per thread, so each thread keeps its own resultset and cache and sees only
        /// the cache changes made on that thread.
        /// </summary>
        [ThreadStatic]
        private static NonWorkingDayPersistence instance;

        #endregion	
	
		#region NonWorkingDayPersistence properties
        public static NonWorkingDayPersistence Instance
		{
			get
			{
                // Lazy creation on first access from the current thread; the field is per thread,
                // so no other thread sees this assignment.
                if (instance == null)
                {
                    instance = new NonWorkingDayPersistence();
                }
                return instance;
			}
		}
		/// <summary>
		/// Clears only this thread's instance; the next Instance call starts over with no resultset
		/// or cache and reloads all rows on first use.
		/// </summary>
		public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }
        /// <summary>
        /// Reopens the resultset over ID, BusinessInformationID, Description, Date, DateCreated and
        /// LastUpdated when it is missing or closed, disposing a closed one first.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }
                resultset = Sql.CreateUpdateableResultset(connection, new Field[] { Schema.NonWorkingDay.ID, Schema.NonWorkingDay.BusinessInformationID, Schema.NonWorkingDay.Description, Schema.NonWorkingDay.Date, Schema.NonWorkingDay.DateCreated, Schema.NonWorkingDay.LastUpdated });
            }
            return resultset;
        }
        private bool UseDictionary { get { return true; } }
        private Dictionary<int, NonWorkingDay> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // Rebuilds the cache from every row when the resultset is null or closed or the cache
            // does not exist; otherwise the existing cache is returned unchanged until the next
            // rebuild.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, NonWorkingDay>();
                ResultsetWrapper rs = this.GetResultset(connection);
                bool isMoreRows = rs.ReadFirst();
                while (isMoreRows)
                {
                    NonWorkingDay NonWorkingDay = new NonWorkingDay();
                    this.ReadResultset(NonWorkingDay, connection, rs);
                    // Add throws if two rows share an ID, ending the load.
                    dictionary.Add(NonWorkingDay.ID, NonWorkingDay);
                    isMoreRows = rs.ReadNext();
                }
            }
            return dictionary;
        }

        #endregion
		
        #region Persistence Methods
        /// <summary>
        /// Copies each DataTable row into a new NonWorkingDay and adds it to the caller's
        /// dictionary without using the resultset. A row whose ID is already a key is skipped, so
        /// the first one wins.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, NonWorkingDay> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                NonWorkingDay nonWorkingDay = new NonWorkingDay();
                nonWorkingDay.ID = Sql.ReadInt(row, Schema.NonWorkingDay.ID);
                nonWorkingDay.BusinessInformationID = Sql.ReadInt(row, Schema.NonWorkingDay.BusinessInformationID);
                nonWorkingDay.Description = Sql.ReadString(row, Schema.NonWorkingDay.Description);
                nonWorkingDay.Date = Sql.ReadDateTime(row, Schema.NonWorkingDay.Date);
                nonWorkingDay.DateCreated = Sql.ReadDateTime(row, Schema.NonWorkingDay.DateCreated);
                nonWorkingDay.LastUpdated = Sql.ReadDateTime(row, Schema.NonWorkingDay.LastUpdated);
                nonWorkingDay.IsDirty = false;
                if (!dictionary.ContainsKey(nonWorkingDay.ID))
                {
                    dictionary.Add(nonWorkingDay.ID, nonWorkingDay);
                }
            }
            return;
        }
        
        /// <summary>
        /// Reads the row the resultset is positioned on, which the caller sets with ReadFirst,
        /// ReadNext or SeekRecord. IsDirty is cleared last so Save does not treat a freshly read
        /// entity as changed.
        /// </summary>
        private void ReadResultset(NonWorkingDay entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            entity.ID = Sql.ReadInt(resultset, Schema.NonWorkingDay.ID);
            entity.BusinessInformationID = Sql.ReadInt(resultset, Schema.NonWorkingDay.BusinessInformationID);
            entity.Description = Sql.ReadString(resultset, Schema.NonWorkingDay.Description);
            entity.Date = Sql.ReadDateTime(resultset, Schema.NonWorkingDay.Date);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.NonWorkingDay.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.NonWorkingDay.LastUpdated);
            entity.IsDirty = false;
        }
        
        /// <summary>
        /// Writes all columns except ID, which Create receives from SaveNewRecord.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, NonWorkingDay entity)
        {
            Sql.Write(resultset, Schema.NonWorkingDay.BusinessInformationID, entity.BusinessInformationID);
            Sql.Write(resultset, Schema.NonWorkingDay.Description, entity.Description);
            Sql.Write(resultset, Schema.NonWorkingDay.Date, entity.Date);
            // ID 0 means the row is being inserted, so DateCreated is set only then, while
            // LastUpdated takes DateTime.Now on every insert and update.
            if (entity.ID == 0)
            {
                Sql.Write(resultset, Schema.NonWorkingDay.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, Schema.NonWorkingDay.LastUpdated, DateTime.Now);
        }
        
        /// <summary>
        /// Hands back a clone of the cached day, so caller edits stay out of the cache until saved;
        /// an ID that is not cached yields a new NonWorkingDay rather than null.
        /// </summary>
        public NonWorkingDay Read(ConnectionWrapper connection, int id)
        {
            NonWorkingDay nonWorkingDay = null;
            if (this.UseDictionary)
            {
                Dictionary<int, NonWorkingDay> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    nonWorkingDay = dictionary[id].Clone();
                    nonWorkingDay.IsDirty = false;
                }
                else
                {
                    nonWorkingDay = new NonWorkingDay();
                }
            }
            else
            {
                ResultsetWrapper rs = this.GetResultset(connection);
                nonWorkingDay = new NonWorkingDay();
                if (rs.SeekRecord(id))
                {
                    this.ReadResultset(nonWorkingDay, connection, rs);
                    nonWorkingDay.IsDirty = false;
                }
            }
            return nonWorkingDay;
        }
        
        /// <summary>
        /// Clones every cached day into a new list in Dictionary.Values enumeration order; no rows
        /// gives an empty list.
        /// </summary>
        internal List<NonWorkingDay> ReadAll(ConnectionWrapper connection)
        {
            List<NonWorkingDay> entityList = new List<NonWorkingDay>();
            if (this.UseDictionary)
            {
                Dictionary<int, NonWorkingDay> dictionary = GetDictionary(connection);
                foreach (NonWorkingDay nonWorkingDay in dictionary.Values)
                {
                    NonWorkingDay item = nonWorkingDay.Clone();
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
                    NonWorkingDay nonWorkingDay = new NonWorkingDay();
                    this.ReadResultset(nonWorkingDay, connection, rs);
                    nonWorkingDay.IsDirty = false;
                    entityList.Add(nonWorkingDay);
                    isMoreRows = rs.ReadNext();
                }
            }
            return entityList;
        }
		
        internal List<NonWorkingDay> ReadAll(ConnectionWrapper connection, List<BusinessInformation> parents)
        {
            return ReadAll(connection);
        }
        
        /// <summary>
        /// Chooses one action: delete if MarkedForDeletion, otherwise insert when ID is 0,
        /// otherwise update when IsDirty. Example: an entity with ID 12 and IsDirty false does
        /// nothing and returns true; with IsDirty true it goes through Update.
        /// </summary>
        public bool Save(ConnectionWrapper connection, NonWorkingDay entity)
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
        /// Saves in list order and returns false at the first failed Save without trying the rest;
        /// saves already made are left in place. An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<NonWorkingDay> entities)
        {
            bool success = true;
            foreach (NonWorkingDay nonWorkingDay in entities)
            {
                success &= this.Save(connection, nonWorkingDay);
                if (!success)
                {
                    break;
                }
            }
            return success;
        }
        
        /// <summary>
        /// Fills an existing entity from a DataRow without touching the resultset or the cache.
        /// </summary>
        public void Populate(NonWorkingDay entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.NonWorkingDay.ID);
            entity.BusinessInformationID = Sql.ReadInt(row, Schema.NonWorkingDay.BusinessInformationID);
            entity.Description = Sql.ReadString(row, Schema.NonWorkingDay.Description);
            entity.Date = Sql.ReadDateTime(row, Schema.NonWorkingDay.Date);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.NonWorkingDay.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.NonWorkingDay.LastUpdated);
            entity.IsDirty = false;
        }
        #endregion
        #region Private Database Methods

        #region Delete
		/// <summary>
		/// Removes the row and then its cache entry. If SeekRecord finds no row with that ID,
		/// nothing is deleted and the method still returns true.
		/// </summary>
		private bool Delete(ConnectionWrapper connection, NonWorkingDay entity)
        {
            bool success = true;
            ResultsetWrapper rs = this.GetResultset(connection);
            if (rs.SeekRecord(entity.ID))
            {
                success &= rs.Delete();
                if (success && this.UseDictionary)
                {
                    Dictionary<int, NonWorkingDay> dictionary = GetDictionary(connection);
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
		/// Inserts a new row in three steps: CreateNewRecord, WriteResultset, SaveNewRecord. If any
		/// step fails, the entity keeps ID 0 and nothing is cached.
		/// </summary>
		private bool Create(ConnectionWrapper connection, NonWorkingDay entity)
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
                    // The new ID is set before the cache entry, so the entity is keyed by its
                    // database ID. The cache then holds a clone of this instance.
                    entity.ID = newId;
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, NonWorkingDay> dictionary = GetDictionary(connection);
                        // Guards against a duplicate key when GetDictionary rebuilt the cache
                        // during this call and so may already contain the inserted row.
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
		/// Seeks the entity's row by ID, writes its fields and updates it; a failed seek returns
		/// false with nothing written. The cache is refreshed only after a successful update.
		/// </summary>
		private bool Update(ConnectionWrapper connection, NonWorkingDay entity)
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
                        Dictionary<int, NonWorkingDay> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // Stores a clone of the caller's instance in place of the cached
                            // one.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // A row the database updated but the cache lacks is reported through
                            // ArgumentValidation.Fail.
                            ArgumentValidation.Fail("Could not update NonWorkingDay with ID={0} in dictionary.", entity.ID);	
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
