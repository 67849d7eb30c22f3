/*
 * Loads, caches and saves time-off reason records for the calling thread through one updateable
 * resultset kept open on the given connection. Reads are answered from a dictionary keyed by ID,
 * which is built by walking the resultset the first time it is needed and again whenever the
 * resultset has closed. Callers receive clones, so their edits stay out of the cache until saved.
 * Save sends each entity to delete, create or update according to its flags. Each of those writes
 * through the resultset first and then brings the cached copy in line.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

using SE = TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    /// <summary>
    /// Each thread gets its own instance through Instance, so the resultset and the dictionary
    /// below are never shared between threads.
    /// </summary>
    internal class TimeOffReasonPersistence : BaseEntityPersistence
    {
        #region Variables
        /// <summary>
        /// Stays open between calls and is reopened by GetResultset once closed. A closed resultset
        /// also makes GetDictionary rebuild the cache.
        /// </summary>
        private ResultsetWrapper resultset;
        /// <summary>
        /// Holds the cache's own copies by ID, never objects handed to or from callers.
        /// </summary>
        private Dictionary<int, TimeOffReason> dictionary;

        #region Thread Safe Singleton Pattern

        // Store the instance of this class in Thread Local Storage (a "Thread Static Field")
        [ThreadStatic] private static TimeOffReasonPersistence instance;

        // Method to retrieve the instance from thread local storage.
        // If no instance of this class exists on this thread, create one.
        // This method is thread safe.
        public static TimeOffReasonPersistence Instance
        {
            get
            {
                // Created lazily, once per thread, on first access.
                if (instance == null)
                {
                    instance = new TimeOffReasonPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// After this, the next Instance call on the same thread builds a fresh instance, which
        /// opens a new resultset and reloads the cache on first use.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion

        #endregion

        #region Methods
        #region Resultset/Dictionary
        /// <summary>
        /// Reuses the current resultset while it is open. The connection argument matters only when
        /// a new one has to be created.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }

                // This column list must cover every column that ReadResultset and WriteResultset
                // read or write.
                resultset = Sql.CreateUpdateableResultset(connection,
                    SE.TimeOffReason.ID,
                    SE.TimeOffReason.Code,
                    SE.TimeOffReason.Description,
                    SE.TimeOffReason.IsPaid,
                    SE.TimeOffReason.AllDayDuration,
                    SE.TimeOffReason.ForegroundColorValue,
                    SE.TimeOffReason.BackgroundColorValue,
                    SE.TimeOffReason.DateCreated,
                    SE.TimeOffReason.LastUpdated);
            }

            return resultset;
        }

        /// <summary>
        /// Fixed at true, so every read and save in this class goes through the cache.
        /// </summary>
        private bool UseDictionary
        {
            get { return true; }
        }

        private Dictionary<int, TimeOffReason> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The rebuild test checks the field, not the local variable declared below. For
            // example, if the resultset closes after a connection drop, the next call reopens it
            // and reloads every row into a new dictionary.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, TimeOffReason>();

                // GetResultset also assigns the field, so this local and the field refer to the
                // same object.
                ResultsetWrapper resultset = GetResultset(connection);
                bool success = resultset.ReadFirst();
                while (success)
                {
                    TimeOffReason entity = new TimeOffReason();
                    ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws if two rows share an ID, so the loop relies on IDs
                    // being unique in the table.
                    dictionary.Add(entity.ID, entity);

                    success = resultset.ReadNext();
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Fills a dictionary supplied by the caller, not this instance's cache, from DataTable
        /// rows. When several rows share an ID, the first one read is kept and later ones are
        /// skipped.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, TimeOffReason> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                TimeOffReason entity = new TimeOffReason();
                entity.ID = Sql.ReadInt(row, SE.TimeOffReason.ID);
                entity.Code = Sql.ReadString(row, SE.TimeOffReason.Code);
                entity.Description = Sql.ReadString(row, SE.TimeOffReason.Description);
                entity.IsPaid = Sql.ReadBoolean(row, SE.TimeOffReason.IsPaid);
                entity.AllDayDuration = Sql.ReadInt(row, SE.TimeOffReason.AllDayDuration);
                entity.ForegroundColorValue = Sql.ReadInt(row, SE.TimeOffReason.ForegroundColorValue);
                entity.BackgroundColorValue = Sql.ReadInt(row, SE.TimeOffReason.BackgroundColorValue);
                entity.DateCreated = Sql.ReadDateTime(row, SE.TimeOffReason.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, SE.TimeOffReason.LastUpdated);
                // Values just read from the store count as unchanged.
                entity.IsDirty = false;

                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        /// <summary>
        /// Reads whatever row the resultset is positioned on, so callers must move to a row first
        /// with ReadFirst, ReadNext or SeekRecord.
        /// </summary>
        private void ReadResultset(TimeOffReason entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, SE.TimeOffReason.ID);
            entity.Code = Sql.ReadString(resultset, SE.TimeOffReason.Code);
            entity.Description = Sql.ReadString(resultset, SE.TimeOffReason.Description);
            entity.IsPaid = Sql.ReadBoolean(resultset, SE.TimeOffReason.IsPaid);
            entity.AllDayDuration = Sql.ReadInt(resultset, SE.TimeOffReason.AllDayDuration);
            entity.ForegroundColorValue = Sql.ReadInt(resultset, SE.TimeOffReason.ForegroundColorValue);
            entity.BackgroundColorValue = Sql.ReadInt(resultset, SE.TimeOffReason.BackgroundColorValue);
            entity.DateCreated = Sql.ReadDateTime(resultset, SE.TimeOffReason.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, SE.TimeOffReason.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// ID is not written because the database assigns it. Both timestamps use DateTime.Now,
        /// which is local time. DateCreated is written on create only, LastUpdated on every create
        /// and update.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, TimeOffReason entity)
        {
            Sql.Write(resultset, SE.TimeOffReason.Code, entity.Code);
            Sql.Write(resultset, SE.TimeOffReason.Description, entity.Description);
            Sql.Write(resultset, SE.TimeOffReason.IsPaid, entity.IsPaid);
            Sql.Write(resultset, SE.TimeOffReason.AllDayDuration, entity.AllDayDuration);
            Sql.Write(resultset, SE.TimeOffReason.ForegroundColorValue, entity.ForegroundColorValue);
            Sql.Write(resultset, SE.TimeOffReason.BackgroundColorValue, entity.BackgroundColorValue);
            // An ID of zero marks a record not yet saved, the same test Save uses to choose
            // Create.
            if (entity.ID == 0)
            {
                Sql.Write(resultset, SE.TimeOffReason.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, SE.TimeOffReason.LastUpdated, DateTime.Now);
        }
        #endregion
        #region CRUD

        #region Read

        /// <summary>
        /// For an ID that is not cached, this returns a new, unpopulated TimeOffReason rather than
        /// null. Callers must check the result instead of testing for null.
        /// </summary>
        public TimeOffReason Read(ConnectionWrapper connection, int id)
        {
            TimeOffReason entity = null;

            if (UseDictionary)
            {
                Dictionary<int, TimeOffReason> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // Returns a clone so that changes the caller makes do not reach the cache
                    // until Save succeeds.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new TimeOffReason();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                entity = new TimeOffReason();

                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }

            return entity;
        }

        internal List<TimeOffReason> ReadAll(ConnectionWrapper connection)
        {
            List<TimeOffReason> entities = new List<TimeOffReason>();

            if (UseDictionary)
            {
                Dictionary<int, TimeOffReason> dictionary = GetDictionary(connection);
                foreach (TimeOffReason entity in dictionary.Values)
                {
                    TimeOffReason clone = entity.Clone();
                    clone.IsDirty = false;
                    entities.Add(clone);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                bool success = resultset.ReadFirst();
                while (success)
                {
                    TimeOffReason entity = new TimeOffReason();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    entities.Add(entity);

                    success = resultset.ReadNext();
                }
            }

            return entities;
        }

        #endregion
        #region Save

        /// <summary>
        /// The order of the tests matters. Deletion is checked first, so an entity marked for
        /// deletion goes to Delete even if its ID is zero. An existing entity that is neither dirty
        /// nor marked is left alone and reported as success.
        /// </summary>
        public bool Save(ConnectionWrapper connection, TimeOffReason entity)
        {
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
            }

            return success;
        }

        /// <summary>
        /// Stops at the first failed save. Entities before it stay saved and later ones are not
        /// tried. For example, with three entities, if the second fails the third is skipped and
        /// false is returned. An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<TimeOffReason> entities)
        {
            bool success = true;

            foreach (TimeOffReason entity in entities)
            {
                success &= Save(connection, entity);
                if (!success)
                {
                    break;
                }
            }

            return success;
        }
        #endregion
        #region Populate

        /// <summary>
        /// Fills the caller's entity from a DataRow with the same columns PopulateDictionary uses,
        /// and leaves the cache untouched.
        /// </summary>
        public void Populate(TimeOffReason entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, SE.TimeOffReason.ID);
            entity.Code = Sql.ReadString(row, SE.TimeOffReason.Code);
            entity.Description = Sql.ReadString(row, SE.TimeOffReason.Description);
            entity.IsPaid = Sql.ReadBoolean(row, SE.TimeOffReason.IsPaid);
            entity.AllDayDuration = Sql.ReadInt(row, SE.TimeOffReason.AllDayDuration);
            entity.ForegroundColorValue = Sql.ReadInt(row, SE.TimeOffReason.ForegroundColorValue);
            entity.BackgroundColorValue = Sql.ReadInt(row, SE.TimeOffReason.BackgroundColorValue);
            entity.DateCreated = Sql.ReadDateTime(row, SE.TimeOffReason.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, SE.TimeOffReason.LastUpdated);
            entity.IsDirty = false;
        }

        #endregion
        #region Delete/Create/Update

        /// <summary>
        /// If no record with the entity's ID is found, nothing is deleted and true is still
        /// returned.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, TimeOffReason entity)
        {
            bool success = true;

            ResultsetWrapper resultset = GetResultset(connection);
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();

                // The cache entry is removed only after the database delete has succeeded, so a
                // failed delete leaves the cache matching the table.
                if (success && UseDictionary)
                {
                    Dictionary<int, TimeOffReason> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Adds a row, writes the entity's fields into it, and copies the database-assigned ID back
        /// onto the caller's entity.
        /// </summary>
        private bool Create(ConnectionWrapper connection, TimeOffReason entity)
        {
            bool success = true;

            ResultsetWrapper resultset = GetResultset(connection);

            success &= resultset.CreateNewRecord();
            if (success)
            {
                WriteResultset(resultset, entity);

                // SaveNewRecord supplies the new ID through this out parameter.
                int newID = 0;
                success &= resultset.SaveNewRecord(out newID);

                if (success)
                {
                    entity.ID = newID;
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, TimeOffReason> dictionary = GetDictionary(connection);
                        // If the new ID is already cached, the older cached entry is kept.
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // The cache keeps a copy of the caller's object.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// If no record with the entity's ID is found, false is returned and nothing is written.
        /// </summary>
        private bool Update(ConnectionWrapper connection, TimeOffReason entity)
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
                    // The caller's entity is marked clean only after the database update succeeds,
                    // so a failed update leaves it dirty and a later Save will try again.
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, TimeOffReason> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // Replaces the cached entry with a copy of the caller's object.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // This is reached after the database row has already been updated,
                            // when the cache has no entry for the ID.
                            ArgumentValidation.Fail("Could not update TimeOffReason with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return success;
        }
        #endregion
        #endregion
        #endregion
    }
}
