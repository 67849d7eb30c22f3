/*
 * Loads, caches and writes ShiftPremiumPolicy rows through one updateable resultset, kept in a
 * per-thread singleton. Reads go through a dictionary keyed by ID, which is filled from that
 * resultset on first use and rebuilt whenever the resultset is missing or closed; callers get
 * Clone() results of the cached entries. Save routes an entity to Delete, Create or Update. Each
 * of these moves the shared resultset to the target record, writes through it and then brings the
 * dictionary in line. PopulateDictionary and Populate fill entities from DataTable rows instead of
 * the resultset and leave the cache alone.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    [Serializable()]
    internal class ShiftPremiumPolicyPersistence : TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.BaseEntityPersistence
    {
        /// <summary>
        /// Open updateable resultset shared by every read and write of this instance; ReadFirst,
        /// ReadNext, SeekRecord and CreateNewRecord all move its position, so no method can rely on
        /// where another left it. Being NonSerialized, a deserialized copy starts with null here,
        /// and GetResultset opens a new one on demand.
        /// </summary>
        [NonSerialized()]
        private TORSATRA.SqlDriver.SDK.ResultsetWrapper resultset;

        /// <summary>
        /// ID-keyed cache built by GetDictionary and patched by Create, Update and Delete; Read and
        /// ReadAll return Clone() results of its values rather than the stored references.
        /// </summary>
        [NonSerialized()]
        private Dictionary<int, ShiftPremiumPolicy> dictionary;    
        
        public ShiftPremiumPolicyPersistence()
        {
        }        

        /// <summary>
        /// ThreadStatic gives each thread its own instance, so the resultset and the cache are per
        /// thread, and a write on one thread does not change another thread's dictionary.
        /// </summary>
        [System.ThreadStatic()]
        private static ShiftPremiumPolicyPersistence instance;

        /// <summary>
        /// Created lazily on the first access from the current thread; after KillInstance, the next
        /// access builds a fresh instance with no cache and no open resultset.
        /// </summary>
        public static ShiftPremiumPolicyPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShiftPremiumPolicyPersistence();
                }                
                return instance;
            }
        }

        /// <summary>
        /// Drops only the calling thread's reference; other threads keep their own instances.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Reuses the open resultset; when there is none or it has closed, it disposes the old one
        /// and opens a new one over every column, ID first. ReadResultset reads all these columns
        /// and WriteResultset writes all but ID, so a new column has to be added in all three
        /// places.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }
                resultset = Sql.CreateUpdateableResultset(connection, Schema.ShiftPremiumPolicy.ID, Schema.ShiftPremiumPolicy.Code, Schema.ShiftPremiumPolicy.Description, Schema.ShiftPremiumPolicy.IsShiftRate, Schema.ShiftPremiumPolicy.ShiftRate, Schema.ShiftPremiumPolicy.IsHourlyRate, Schema.ShiftPremiumPolicy.HourlyRate, Schema.ShiftPremiumPolicy.IsRateMulitiplier, Schema.ShiftPremiumPolicy.RateMultiplier, Schema.ShiftPremiumPolicy.ApplicableDayMask, Schema.ShiftPremiumPolicy.ApplicableStartTime, Schema.ShiftPremiumPolicy.ApplicableDuration, Schema.ShiftPremiumPolicy.IncludeOvertimeExempt, Schema.ShiftPremiumPolicy.IncludeInOvertimeCalculation, Schema.ShiftPremiumPolicy.IsOnCallShiftRate, Schema.ShiftPremiumPolicy.OnCallShiftRate, Schema.ShiftPremiumPolicy.IsOnCallHourlyRate, Schema.ShiftPremiumPolicy.OnCallHourlyRate, Schema.ShiftPremiumPolicy.IsOnCallRateMulitiplier, Schema.ShiftPremiumPolicy.OnCallRateMultiplier, Schema.ShiftPremiumPolicy.IncludeOnCallInOvertimeCalculation, Schema.ShiftPremiumPolicy.DateCreated, Schema.ShiftPremiumPolicy.LastUpdated);
            }
            return resultset;
        }
        
        /// <summary>
        /// Returns true, so Read, ReadAll, Create, Update and Delete take their dictionary branches
        /// and the guard in GetDictionary does not fire.
        /// </summary>
        private bool UseDictionary
        {
            get {
                return true;
            }
        }
        
        /// <summary>
        /// Builds the cache on the first call, and again whenever the resultset is null or closed
        /// or the dictionary is null, by reading every row from the start.
        /// </summary>
        private Dictionary<int, ShiftPremiumPolicy> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // This test runs before GetResultset reopens the cursor, so a closed or missing
            // resultset triggers a full reload, and cache entries patched since the last build are
            // replaced by what the table now holds.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, ShiftPremiumPolicy>();
                ResultsetWrapper rs = GetResultset(connection);
                // An empty table leaves an empty, non-null dictionary, which later calls reuse as
                // long as the resultset stays open.
                bool success = rs.ReadFirst();
                while (success)
                {
                    ShiftPremiumPolicy shiftpremiumpolicy = new ShiftPremiumPolicy();
                    ReadResultset(shiftpremiumpolicy, connection, rs);
                    // Dictionary.Add throws on a duplicate key, so two rows with the same ID stop
                    // the load; PopulateDictionary skips repeats instead.
                    dictionary.Add(shiftpremiumpolicy.ID, shiftpremiumpolicy);
                    success = rs.ReadNext();
                }
            }

            return dictionary;
        }
        
        /// <summary>
        /// The dictionary parameter hides the cache field, so only the dictionary passed in is
        /// filled, never this instance's cache. Rows whose ID is already present are skipped, so
        /// the first occurrence wins, and an empty table leaves the dictionary unchanged.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, ShiftPremiumPolicy> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                ShiftPremiumPolicy entity = new ShiftPremiumPolicy();            
                entity.ID = Sql.ReadInt(row, Schema.ShiftPremiumPolicy.ID);
                entity.Code = Sql.ReadString(row, Schema.ShiftPremiumPolicy.Code);
                entity.Description = Sql.ReadString(row, Schema.ShiftPremiumPolicy.Description);
                entity.IsShiftRate = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsShiftRate);
                entity.ShiftRate = Sql.ReadDecimal(row, Schema.ShiftPremiumPolicy.ShiftRate);
                entity.IsHourlyRate = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsHourlyRate);
                entity.HourlyRate = Sql.ReadDecimal(row, Schema.ShiftPremiumPolicy.HourlyRate);
                entity.IsRateMulitiplier = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsRateMulitiplier);
                entity.RateMultiplier = Sql.ReadDouble(row, Schema.ShiftPremiumPolicy.RateMultiplier);
                entity.ApplicableDayMask = Sql.ReadInt(row, Schema.ShiftPremiumPolicy.ApplicableDayMask);
                entity.ApplicableStartTime = Sql.ReadTime(row, Schema.ShiftPremiumPolicy.ApplicableStartTime);
                entity.ApplicableDuration = Sql.ReadInt(row, Schema.ShiftPremiumPolicy.ApplicableDuration);
                entity.IncludeOvertimeExempt = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IncludeOvertimeExempt);
                entity.IncludeInOvertimeCalculation = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IncludeInOvertimeCalculation);
                entity.IsOnCallShiftRate = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsOnCallShiftRate);
                entity.OnCallShiftRate = Sql.ReadDecimal(row, Schema.ShiftPremiumPolicy.OnCallShiftRate);
                entity.IsOnCallHourlyRate = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsOnCallHourlyRate);
                entity.OnCallHourlyRate = Sql.ReadDecimal(row, Schema.ShiftPremiumPolicy.OnCallHourlyRate);
                entity.IsOnCallRateMulitiplier = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsOnCallRateMulitiplier);
                entity.OnCallRateMultiplier = Sql.ReadDouble(row, Schema.ShiftPremiumPolicy.OnCallRateMultiplier);
                entity.IncludeOnCallInOvertimeCalculation = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IncludeOnCallInOvertimeCalculation);
                entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicy.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicy.LastUpdated);
                // Cleared after all assignments, so the entity counts as unmodified for Save
                // whatever the setters above did to the flag.
                entity.IsDirty = false;
                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }
        
        /// <summary>
        /// Copies the row under the current cursor into entity, so the caller must first position
        /// the resultset with ReadFirst, ReadNext or SeekRecord. The field mapping is the same as
        /// in Populate and PopulateDictionary, so a column change needs all three updated.
        /// </summary>
        private void ReadResultset(ShiftPremiumPolicy entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
    
            entity.ID = Sql.ReadInt(resultset, Schema.ShiftPremiumPolicy.ID);
            entity.Code = Sql.ReadString(resultset, Schema.ShiftPremiumPolicy.Code);
            entity.Description = Sql.ReadString(resultset, Schema.ShiftPremiumPolicy.Description);
            entity.IsShiftRate = Sql.ReadBoolean(resultset, Schema.ShiftPremiumPolicy.IsShiftRate);
            entity.ShiftRate = Sql.ReadDecimal(resultset, Schema.ShiftPremiumPolicy.ShiftRate);
            entity.IsHourlyRate = Sql.ReadBoolean(resultset, Schema.ShiftPremiumPolicy.IsHourlyRate);
            entity.HourlyRate = Sql.ReadDecimal(resultset, Schema.ShiftPremiumPolicy.HourlyRate);
            entity.IsRateMulitiplier = Sql.ReadBoolean(resultset, Schema.ShiftPremiumPolicy.IsRateMulitiplier);
            entity.RateMultiplier = Sql.ReadDouble(resultset, Schema.ShiftPremiumPolicy.RateMultiplier);
            entity.ApplicableDayMask = Sql.ReadInt(resultset, Schema.ShiftPremiumPolicy.ApplicableDayMask);
            entity.ApplicableStartTime = Sql.ReadTime(resultset, Schema.ShiftPremiumPolicy.ApplicableStartTime);
            entity.ApplicableDuration = Sql.ReadInt(resultset, Schema.ShiftPremiumPolicy.ApplicableDuration);
            entity.IncludeOvertimeExempt = Sql.ReadBoolean(resultset, Schema.ShiftPremiumPolicy.IncludeOvertimeExempt);
            entity.IncludeInOvertimeCalculation = Sql.ReadBoolean(resultset, Schema.ShiftPremiumPolicy.IncludeInOvertimeCalculation);
            entity.IsOnCallShiftRate = Sql.ReadBoolean(resultset, Schema.ShiftPremiumPolicy.IsOnCallShiftRate);
            entity.OnCallShiftRate = Sql.ReadDecimal(resultset, Schema.ShiftPremiumPolicy.OnCallShiftRate);
            entity.IsOnCallHourlyRate = Sql.ReadBoolean(resultset, Schema.ShiftPremiumPolicy.IsOnCallHourlyRate);
            entity.OnCallHourlyRate = Sql.ReadDecimal(resultset, Schema.ShiftPremiumPolicy.OnCallHourlyRate);
            entity.IsOnCallRateMulitiplier = Sql.ReadBoolean(resultset, Schema.ShiftPremiumPolicy.IsOnCallRateMulitiplier);
            entity.OnCallRateMultiplier = Sql.ReadDouble(resultset, Schema.ShiftPremiumPolicy.OnCallRateMultiplier);
            entity.IncludeOnCallInOvertimeCalculation = Sql.ReadBoolean(resultset, Schema.ShiftPremiumPolicy.IncludeOnCallInOvertimeCalculation);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.ShiftPremiumPolicy.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.ShiftPremiumPolicy.LastUpdated);

            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes every column except ID, and DateCreated only on create. LastUpdated is set to
        /// the current local time on every call.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, ShiftPremiumPolicy entity)
        {            
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.Code, entity.Code);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.Description, entity.Description);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.IsShiftRate, entity.IsShiftRate);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.ShiftRate, entity.ShiftRate);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.IsHourlyRate, entity.IsHourlyRate);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.HourlyRate, entity.HourlyRate);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.IsRateMulitiplier, entity.IsRateMulitiplier);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.RateMultiplier, entity.RateMultiplier);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.ApplicableDayMask, entity.ApplicableDayMask);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.ApplicableStartTime, entity.ApplicableStartTime);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.ApplicableDuration, entity.ApplicableDuration);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.IncludeOvertimeExempt, entity.IncludeOvertimeExempt);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.IncludeInOvertimeCalculation, entity.IncludeInOvertimeCalculation);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.IsOnCallShiftRate, entity.IsOnCallShiftRate);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.OnCallShiftRate, entity.OnCallShiftRate);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.IsOnCallHourlyRate, entity.IsOnCallHourlyRate);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.OnCallHourlyRate, entity.OnCallHourlyRate);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.IsOnCallRateMulitiplier, entity.IsOnCallRateMulitiplier);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.OnCallRateMultiplier, entity.OnCallRateMultiplier);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.IncludeOnCallInOvertimeCalculation, entity.IncludeOnCallInOvertimeCalculation);
            // Save reaches Create only with ID 0, and Create calls this before SaveNewRecord
            // assigns the new ID, so new rows get DateCreated while Update keeps the stored value.
            // Both timestamps go only to the resultset; the entity's own DateCreated and
            // LastUpdated keep their old values, and so do the clones cached by Create and Update.
            if (entity.ID == 0)
                Sql.Write(resultset, Schema.ShiftPremiumPolicy.DateCreated, DateTime.Now);
            Sql.Write(resultset, Schema.ShiftPremiumPolicy.LastUpdated, DateTime.Now);
        }




        /// <summary>
        /// Never returns null: an unknown ID yields a new ShiftPremiumPolicy, so a miss is told
        /// apart by its contents, not by a null check.
        /// </summary>
        public ShiftPremiumPolicy Read(ConnectionWrapper connection, int id)
        {            
            ShiftPremiumPolicy entity = null;

            if (UseDictionary)
            {
                Dictionary<int, ShiftPremiumPolicy> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // IsDirty is cleared on the returned copy whatever state Clone carried over
                    // from the cached entry.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new ShiftPremiumPolicy();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                entity = new ShiftPremiumPolicy();
                // When the seek fails, the new entity is returned as constructed.
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
    
            return entity;
        }
        
        /// <summary>
        /// Returns a clone of every cached entry, each with IsDirty false, in the dictionary's
        /// enumeration order, which is not sorted by ID; an empty table gives an empty list.
        /// </summary>
        internal List<ShiftPremiumPolicy> ReadAll(ConnectionWrapper connection)
        {
            List<ShiftPremiumPolicy> entities = new List<ShiftPremiumPolicy>();

            if (UseDictionary)
            {
                Dictionary<int, ShiftPremiumPolicy> dictionary = GetDictionary(connection);
                foreach (ShiftPremiumPolicy value in dictionary.Values)
                {
                    ShiftPremiumPolicy entity = value.Clone();
                    entity.IsDirty = false;
                    entities.Add(entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                bool success = resultset.ReadFirst();
                while (success)
                {
                    ShiftPremiumPolicy entity = new ShiftPremiumPolicy();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    entities.Add(entity);
                    success = resultset.ReadNext();
                }
            }

            return entities;
        }

        /// <summary>
        /// Deletion is checked first, so a marked entity is deleted even if it is also dirty or has
        /// ID 0. Otherwise ID 0 means insert and a dirty entity with an ID means update. For
        /// example, an entity read with ID 7 and then edited goes to Update, while the same entity
        /// left untouched returns true with no database work.
        /// </summary>
        public bool Save(ConnectionWrapper connection, ShiftPremiumPolicy entity)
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
        /// Saves in list order and stops at the first false, returning false; entities saved before
        /// it stay saved and later ones are not attempted. An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<ShiftPremiumPolicy> entities)
        {
            bool success = true;

            foreach (ShiftPremiumPolicy entity in entities)
            {
                success &= Save(connection, entity);
                if (!success)
                {
                    break;
                }
            }
            return success;
        }

        /// <summary>
        /// Fills the given entity from a DataRow with the same mapping as ReadResultset. The result
        /// is not added to the cache, so Read and ReadAll do not see it.
        /// </summary>
        public void Populate(ShiftPremiumPolicy entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.ShiftPremiumPolicy.ID);
            entity.Code = Sql.ReadString(row, Schema.ShiftPremiumPolicy.Code);
            entity.Description = Sql.ReadString(row, Schema.ShiftPremiumPolicy.Description);
            entity.IsShiftRate = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsShiftRate);
            entity.ShiftRate = Sql.ReadDecimal(row, Schema.ShiftPremiumPolicy.ShiftRate);
            entity.IsHourlyRate = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsHourlyRate);
            entity.HourlyRate = Sql.ReadDecimal(row, Schema.ShiftPremiumPolicy.HourlyRate);
            entity.IsRateMulitiplier = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsRateMulitiplier);
            entity.RateMultiplier = Sql.ReadDouble(row, Schema.ShiftPremiumPolicy.RateMultiplier);
            entity.ApplicableDayMask = Sql.ReadInt(row, Schema.ShiftPremiumPolicy.ApplicableDayMask);
            entity.ApplicableStartTime = Sql.ReadTime(row, Schema.ShiftPremiumPolicy.ApplicableStartTime);
            entity.ApplicableDuration = Sql.ReadInt(row, Schema.ShiftPremiumPolicy.ApplicableDuration);
            entity.IncludeOvertimeExempt = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IncludeOvertimeExempt);
            entity.IncludeInOvertimeCalculation = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IncludeInOvertimeCalculation);
            entity.IsOnCallShiftRate = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsOnCallShiftRate);
            entity.OnCallShiftRate = Sql.ReadDecimal(row, Schema.ShiftPremiumPolicy.OnCallShiftRate);
            entity.IsOnCallHourlyRate = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsOnCallHourlyRate);
            entity.OnCallHourlyRate = Sql.ReadDecimal(row, Schema.ShiftPremiumPolicy.OnCallHourlyRate);
            entity.IsOnCallRateMulitiplier = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IsOnCallRateMulitiplier);
            entity.OnCallRateMultiplier = Sql.ReadDouble(row, Schema.ShiftPremiumPolicy.OnCallRateMultiplier);
            entity.IncludeOnCallInOvertimeCalculation = Sql.ReadBoolean(row, Schema.ShiftPremiumPolicy.IncludeOnCallInOvertimeCalculation);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicy.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicy.LastUpdated);

            entity.IsDirty = false;
        }

        /// <summary>
        /// Returns true without deleting anything when no record with the entity's ID is found. The
        /// entity's MarkedForDeletion and IsDirty are left as they are, whatever the outcome.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, ShiftPremiumPolicy entity)
        {
            bool success = true;

            ResultsetWrapper result = GetResultset(connection);
            if (result.SeekRecord(entity.ID))
            {
                success &= result.Delete();

                // The cache entry is removed only after the database delete succeeds, so a failed
                // delete leaves the cache unchanged.
                if (success && UseDictionary)
                {
                    Dictionary<int, ShiftPremiumPolicy> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Inserts through the shared resultset: CreateNewRecord, write the fields, then
        /// SaveNewRecord, which supplies the new ID. If CreateNewRecord fails, nothing is written
        /// and false is returned.
        /// </summary>
        private bool Create(ConnectionWrapper connection, ShiftPremiumPolicy entity)
        {
            bool success = true;

            ResultsetWrapper result = GetResultset(connection);
            success &= result.CreateNewRecord();
            if (success)
            {
                WriteResultset(result, entity);

                int id = 0;
                success &= result.SaveNewRecord(out id);

                if (success)
                {
                    // The entity gets its ID and loses its dirty flag only after the save
                    // succeeds, so after a failed insert it still has ID 0 and a later Save tries
                    // to create it again.
                    entity.ID = id;
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, ShiftPremiumPolicy> dictionary = GetDictionary(connection);
                        // Skips the add when the ID is already cached, since Dictionary.Add would
                        // throw on a duplicate key.
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // A clone of the caller's instance goes into the cache.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Seeks the record by ID and returns false without writing when it is not found, leaving
        /// the entity dirty. On success the row is rewritten, the entity is marked clean and its
        /// cache entry is replaced.
        /// </summary>
        private bool Update(ConnectionWrapper connection, ShiftPremiumPolicy entity)
        {
            bool success = true;

            ResultsetWrapper result = GetResultset(connection);
            success &= result.SeekRecord(entity.ID);

            if (success)
            {
                WriteResultset(result, entity);
                success &= result.Update();

                if (success)
                {
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, ShiftPremiumPolicy> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // Replaces the cached entity with a clone of the caller's instance.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // A database update that succeeded for an ID missing from this
                            // thread's cache is reported through ArgumentValidation.Fail after the
                            // row has already been written.
                            ArgumentValidation.Fail("Could not update ShiftPremiumPolicy with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return success;
        }

    }
}
