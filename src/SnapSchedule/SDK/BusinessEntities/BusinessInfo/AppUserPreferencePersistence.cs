/*
 * Keeps a per-thread cache of every AppUserPreference row and writes changes back through one
 * updatable resultset. Each thread gets its own instance, which holds that resultset and a
 * dictionary keyed by ID. GetDictionary builds the dictionary by walking the resultset once, and
 * keeps it until the resultset is found null or closed. Reads hand out clones, so a caller's edits
 * reach the cache only through Save. Save sends an entity to Delete, Create or Update based on its
 * state, and each of those changes the database row first and then brings the cache in line.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.Schema;
using AppUserPreferenceSchema = TORSATRA.SnapSchedule.SDK.Schema.AppUserPreference;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
	/// <summary>  	
 	/// AppUserPreferencePersistence acts as a bridge, or interface, between the AppUserPreference class object and the database.
    /// This class contains all database logic required to acomplish tasks, as instructed to do so by the AppUserPreference class object.
    /// It opens and closes connections, creates Transaction as required, and performs queries.
    /// <para>
    /// SetExpression and WhereExpression should appear only in this file. All other SQL transactions go through AppUserPreferencePersistence which inturn 
    /// passes the messages through the ConnectionWrapper object so we have one central place for all SQL transactions.
    /// </para>
    /// 
	/// </summary>	
    internal class AppUserPreferencePersistence : BaseEntityPersistence
    {
        /// <summary>
        /// Updatable resultset over the table's columns, shared by every read and write on this
        /// thread. The dictionary is tied to it: when it is null or closed, the cache is rebuilt.
        /// </summary>
        private ResultsetWrapper resultset;
        /// <summary>
        /// Cache of rows keyed by ID, filled by GetDictionary and kept current by Create, Update
        /// and Delete.
        /// </summary>
        private Dictionary<int, AppUserPreference> dictionary;
        
        /// <summary>
        /// ThreadStatic gives each thread its own instance, so a cache and resultset are never
        /// shared between threads, and the null check in Instance runs separately on each one.
        /// </summary>
        [ThreadStatic]
        private static AppUserPreferencePersistence instance;
        
        public static AppUserPreferencePersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    // The first access from each thread builds an instance with no resultset and
                    // no cache; both are created lazily on first use.
                    instance = new AppUserPreferencePersistence();
                }
                return instance;
            }
        }
        
        // Kill the instance - this should be done after close of the connection
        public static void KillInstance()
        {
            if (instance != null)
            {
                // The next Instance call on this thread builds a new object, so the cache and
                // resultset are rebuilt from the database.
                instance = null;
            }
        }

        /// <summary>
        /// Returns the held resultset, or disposes a closed one and opens a new one on the given
        /// connection. The connection is used only when a new resultset is made; while one is open,
        /// later calls reuse it whatever connection they pass.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }
                resultset = Sql.CreateUpdateableResultset(connection, AppUserPreferenceSchema.ID, AppUserPreferenceSchema.AppUserPreferenceCategoryID, AppUserPreferenceSchema.Description, AppUserPreferenceSchema.ShortDescription, AppUserPreferenceSchema.Value1, AppUserPreferenceSchema.Value2, AppUserPreferenceSchema.Value3, AppUserPreferenceSchema.Value4, AppUserPreferenceSchema.AppUserID, AppUserPreferenceSchema.DateCreated, AppUserPreferenceSchema.LastUpdated);
            }
            return this.resultset;
        }
        
        /// <summary>
        /// Flag this to false when this table reading functionality is not needed anymore (probably should always be kept true);
        /// </summary>
        private bool UseDictionary
        {
            get { return true; }
        }
        
        /// <summary>
        /// GetDictionary will either populate in dictionary if not already, OR not requery if only the resultset 
        /// is closed in order to reopen it, queries the dictionary rather that the resultset (to save connection time) 
        /// This is used if relatively static. Only called within this class.
        /// </summary>
        private Dictionary<int, AppUserPreference> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary) {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // Checked before GetResultset is called. If the resultset was closed after the cache
            // was filled, the old dictionary is dropped and every row is read again through a
            // newly opened resultset.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, AppUserPreference>();
                ResultsetWrapper rs = GetResultset(connection);
                bool more = rs.ReadFirst();
                while (more)
                {
                    AppUserPreference entity = new AppUserPreference();
                    ReadResultset(entity, connection, rs);  //populate all the fields
                    // Dictionary.Add throws on a duplicate key, so two rows with the same ID would
                    // stop the rebuild partway.
                    dictionary.Add(entity.ID, entity);  //add to the dictionary.
                    more = rs.ReadNext();
                }                           
            }
            return this.dictionary;
        }
        
        /// <summary>
        /// A public method that can be called by other persistence layers to help consolidate the code somewhat
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, AppUserPreference> dictionary, ConnectionWrapper connection, DataTable table)
        {
            // Fills the caller's dictionary, not the cached field of the same name. For a row
            // whose ID is already a key, the existing entry is kept and the new entity is
            // discarded, so the first occurrence wins.
            foreach (DataRow row in table.Rows)
            {
                AppUserPreference entity = new AppUserPreference();
                entity.ID = Sql.ReadInt(row, AppUserPreferenceSchema.ID);
                entity.AppUserPreferenceCategoryID = Sql.ReadInt(row, AppUserPreferenceSchema.AppUserPreferenceCategoryID);
                entity.Description = Sql.ReadString(row, AppUserPreferenceSchema.Description);
                entity.ShortDescription = Sql.ReadString(row, AppUserPreferenceSchema.ShortDescription);
                entity.Value1 = Sql.ReadString(row, AppUserPreferenceSchema.Value1);
                entity.Value2 = Sql.ReadString(row, AppUserPreferenceSchema.Value2);
                entity.Value3 = Sql.ReadString(row, AppUserPreferenceSchema.Value3);
                entity.Value4 = Sql.ReadString(row, AppUserPreferenceSchema.Value4);
                entity.AppUserID = Sql.ReadInt(row, AppUserPreferenceSchema.AppUserID);
                entity.DateCreated = Sql.ReadDateTime(row, AppUserPreferenceSchema.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, AppUserPreferenceSchema.LastUpdated);
                // Cleared after all fields are assigned, so the freshly read entity counts as
                // unchanged and Save leaves it alone unless it is edited later.
                entity.IsDirty = false;
                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);  //add to the dictionary.
                }
            }
        }
        
        /// <summary>
        /// Reads the provied recordset as an AppUserPreference entity.
        /// </summary>
        private void ReadResultset(AppUserPreference entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            // Reads the row at the resultset's current position, so the caller must have placed it
            // there with ReadFirst, ReadNext or SeekRecord.
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, AppUserPreferenceSchema.ID);
            entity.AppUserPreferenceCategoryID = Sql.ReadInt(resultset, AppUserPreferenceSchema.AppUserPreferenceCategoryID);
            entity.Description = Sql.ReadString(resultset, AppUserPreferenceSchema.Description);
            entity.ShortDescription = Sql.ReadString(resultset, AppUserPreferenceSchema.ShortDescription);
            entity.Value1 = Sql.ReadString(resultset, AppUserPreferenceSchema.Value1);
            entity.Value2 = Sql.ReadString(resultset, AppUserPreferenceSchema.Value2);
            entity.Value3 = Sql.ReadString(resultset, AppUserPreferenceSchema.Value3);
            entity.Value4 = Sql.ReadString(resultset, AppUserPreferenceSchema.Value4);
            entity.AppUserID = Sql.ReadInt(resultset, AppUserPreferenceSchema.AppUserID);
            entity.DateCreated = Sql.ReadDateTime(resultset, AppUserPreferenceSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, AppUserPreferenceSchema.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// ID is never written because the database assigns it when SaveNewRecord runs in Create.
        /// DateCreated is set only for a new entity (ID 0). LastUpdated is set on every write. Both
        /// take the local clock time, not a database time.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, AppUserPreference entity)
        {
            Sql.Write(resultset, AppUserPreferenceSchema.AppUserPreferenceCategoryID, entity.AppUserPreferenceCategoryID);
            Sql.Write(resultset, AppUserPreferenceSchema.Description, entity.Description);
            Sql.Write(resultset, AppUserPreferenceSchema.ShortDescription, entity.ShortDescription);
            Sql.Write(resultset, AppUserPreferenceSchema.Value1, entity.Value1);
            Sql.Write(resultset, AppUserPreferenceSchema.Value2, entity.Value2);
            Sql.Write(resultset, AppUserPreferenceSchema.Value3, entity.Value3);
            Sql.Write(resultset, AppUserPreferenceSchema.Value4, entity.Value4);
            Sql.Write(resultset, AppUserPreferenceSchema.AppUserID, entity.AppUserID);
            if (entity.ID == 0)
            {
                Sql.Write(resultset, AppUserPreferenceSchema.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, AppUserPreferenceSchema.LastUpdated, DateTime.Now);
        }
        
        /// <summary>
        /// Read an AppUserPreference entity from an open ConnectionWrapper connection.
        /// </summary>
        public AppUserPreference Read(ConnectionWrapper connection, int id)
        {
            AppUserPreference entity = null;
            if (this.UseDictionary)
            {
                // May rebuild the whole cache from the table if the resultset has closed since the
                // last call.
                Dictionary<int, AppUserPreference> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // A copy is returned so edits the caller makes stay out of the cache until
                    // they are saved.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    // An ID that is not found gives a new blank entity, not null, so callers
                    // cannot detect a missing row by a null check.
                    entity = new AppUserPreference();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                entity = new AppUserPreference();
                // SeekRecord positions the resultset on the row with this ID; if it fails, the
                // blank entity is returned as in the cached path.
                if (resultset.SeekRecord(id)) //because it is an integer
                {
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }
        
        internal List<AppUserPreference> ReadAll(ConnectionWrapper connection)
        {
            List<AppUserPreference> appUserPreferenceList = new List<AppUserPreference>();
            if (this.UseDictionary)
            {
                Dictionary<int, AppUserPreference> dictionary = GetDictionary(connection);
                // Every cached entry is cloned, so the caller gets one independent copy per row;
                // the list's order follows the dictionary's enumeration.
                foreach (AppUserPreference entity in dictionary.Values)
                {
                    AppUserPreference clone = entity.Clone();
                    clone.IsDirty = false;
                    appUserPreferenceList.Add(clone);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                bool more = resultset.ReadFirst();

                while (more)
                {
                    AppUserPreference entity = new AppUserPreference();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    appUserPreferenceList.Add(entity);
                    more = resultset.ReadNext();
                }
            }
            return appUserPreferenceList;
        }
        
        /// <summary>
        /// Returns every preference; the parents list is not used to filter the result.
        /// </summary>
        internal List<AppUserPreference> ReadAll(ConnectionWrapper connection, List<AppUserPreferenceCategory> parents)
        {
            return this.ReadAll(connection);
        }

        /// <summary>
        /// Same as the overload above: returns all rows whatever AppUser list is passed.
        /// </summary>
        internal List<AppUserPreference> ReadAll(ConnectionWrapper connection, List<AppUser> parents)
        {
            return this.ReadAll(connection);
        }
        
        /// <summary>
        /// Deletion is checked first, so an entity marked for deletion is deleted even if it is
        /// also new or dirty. An existing entity that is neither marked nor dirty is skipped and
        /// counts as a success.
        /// </summary>
        public bool Save(ConnectionWrapper connection, AppUserPreference entity)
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
        /// Saves in list order and stops at the first failure. Entities saved before that point are
        /// not undone here, and an empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<AppUserPreference> entities)
        {
            bool success = true;
            foreach(AppUserPreference entity in entities)
            {
                success &= this.Save(connection, entity);
                if (!success) {
                    break;
                }
            }
            return success;
        }

        /// <summary>
        /// Same column mapping as PopulateDictionary, but for a single row into an entity the
        /// caller supplies, and the cache is not touched.
        /// </summary>
        public void Populate(AppUserPreference entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, AppUserPreferenceSchema.ID);
            entity.AppUserPreferenceCategoryID = Sql.ReadInt(row, AppUserPreferenceSchema.AppUserPreferenceCategoryID);
            entity.Description = Sql.ReadString(row, AppUserPreferenceSchema.Description);
            entity.ShortDescription = Sql.ReadString(row, AppUserPreferenceSchema.ShortDescription);
            entity.Value1 = Sql.ReadString(row, AppUserPreferenceSchema.Value1);
            entity.Value2 = Sql.ReadString(row, AppUserPreferenceSchema.Value2);
            entity.Value3 = Sql.ReadString(row, AppUserPreferenceSchema.Value3);
            entity.Value4 = Sql.ReadString(row, AppUserPreferenceSchema.Value4);
            entity.AppUserID = Sql.ReadInt(row, AppUserPreferenceSchema.AppUserID);
            entity.DateCreated = Sql.ReadDateTime(row, AppUserPreferenceSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, AppUserPreferenceSchema.LastUpdated);
            entity.IsDirty = false;
        }
        
        private bool Delete(ConnectionWrapper connection, AppUserPreference entity)
        {
            bool success = true;

            ResultsetWrapper resultset = GetResultset(connection);
            // If no row has this ID, nothing is deleted and the method still returns true.
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();
                // The cache entry is removed only after the database delete succeeds, so a failed
                // delete leaves the cache and the table in step.
                if (success && this.UseDictionary)
                {
                    Dictionary<int, AppUserPreference> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return success;
        }
        
        /// <summary>
        /// CreateNewRecord opens an insert row, WriteResultset fills it, and SaveNewRecord commits
        /// it and returns the key the database assigned. The caller's entity takes that key as its
        /// ID, so a later Save of the same object goes to Update rather than inserting again.
        /// </summary>
        private bool Create(ConnectionWrapper connection, AppUserPreference entity)
        {
            bool success = true;

            ResultsetWrapper resultset = GetResultset(connection);
            success &= resultset.CreateNewRecord();
            if (success)
            {
                WriteResultset(resultset, entity);
                int newAutomaticKey = 0;
                success &= resultset.SaveNewRecord(out newAutomaticKey);   
                if (success)
                {
                    entity.ID = newAutomaticKey;
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, AppUserPreference> dictionary = GetDictionary(connection);
                        // Skips the add when the ID is already a key, so Dictionary.Add cannot
                        // throw on a duplicate.
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // A clone of the caller's object is cached, so later edits to it do not
                            // change the cached entry until saved.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return success;
        }
        
        private bool Update(ConnectionWrapper connection, AppUserPreference entity)
        {
            bool success = true;

            ResultsetWrapper resultset = GetResultset(connection);
            // A missing row makes the update fail and return false without writing anything.
            success &= resultset.SeekRecord(entity.ID);
            if (success)
            {
                WriteResultset(resultset, entity);
                // The row is rewritten from every field of the entity, not just the changed ones,
                // and LastUpdated is refreshed.
                success &= resultset.Update();
                if (success)
                {
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, AppUserPreference> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // The cached entry is replaced by a copy of the caller's object, so
                            // later edits to it do not change the cached entry until saved.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reached when the database row was updated but the cache has no entry
                            // for that ID. The table change has already been made at this point.
                            ArgumentValidation.Fail("Could not update AppUserPreference with ID={0} in dictionary.", entity.ID);                    
                        }
                    }                    
                }
            }
            return success;
        }
    }
}
