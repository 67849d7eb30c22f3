/*
 * Loads, caches and writes OvertimePayPolicy records. Each thread gets its own instance, which
 * holds one updatable resultset over the policy columns and a dictionary of policies keyed by ID,
 * built by walking that resultset. Read and ReadAll hand out clones from the dictionary. Save
 * picks Delete, Create or Update; each writes through the resultset and, once that succeeds,
 * applies the same change to the dictionary so the cache matches what was written.
 * PopulateDictionary and Populate map DataRow data into entities without touching the cache.
 */
using System;
using System.Collections.Generic;

using System.Data;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    internal class OvertimePayPolicyPersistence : BaseEntityPersistence
    {

        /// <summary>
        /// [ThreadStatic] gives each thread its own instance, and with it its own resultset and
        /// dictionary, so a policy saved on one thread is not seen in another thread's cache until
        /// that cache is rebuilt. The getter creates the object lazily on each thread's first
        /// access.
        /// </summary>
        [ThreadStatic()]
        private static OvertimePayPolicyPersistence instance;
        public static OvertimePayPolicyPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OvertimePayPolicyPersistence();
                }

                return instance;
            }
        }
        /// <summary>
        /// Clears only the calling thread's instance; the next Instance access builds a new object
        /// whose resultset and dictionary start out null, so the cache is reloaded from the
        /// database on the next read.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        #region RESULTSET AND DICTIONARY
        /// <summary>
        /// Shared by every read and write on this instance; whether the dictionary is still valid
        /// is judged partly by whether this resultset is open.
        /// </summary>
        private ResultsetWrapper resultset;
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // A resultset that exists but has closed is disposed before a new one is opened on the
            // given connection.
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null) resultset.Dispose();
                // ReadResultset and WriteResultset read and write exactly these columns, so a new
                // policy column must be added here as well as in those methods, Populate and
                // PopulateDictionary.
                resultset = Sql.CreateUpdateableResultset(connection, new Field[]
                        {
                              Schema.OvertimePayPolicy.ID,
                              Schema.OvertimePayPolicy.Code,
                              Schema.OvertimePayPolicy.Description,
                              Schema.OvertimePayPolicy.DailyDurationBeforeOvertime1,
                              Schema.OvertimePayPolicy.DailyDurationBeforeOvertime2,
                              Schema.OvertimePayPolicy.DailyDurationBeforeOvertime3,
                              Schema.OvertimePayPolicy.DailyOvertimePayMultiplier1,
                              Schema.OvertimePayPolicy.DailyOvertimePayMultiplier2,
                              Schema.OvertimePayPolicy.DailyOvertimePayMultiplier3,
                              Schema.OvertimePayPolicy.OvertimeResetFrequency,
                              Schema.OvertimePayPolicy.ReferenceOvertimePeriodStartDate,
                              Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime1,
                              Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime2,
                              Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime3,
                              Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier1,
                              Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier2,
                              Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier3,
                              Schema.OvertimePayPolicy.DateCreated,
                              Schema.OvertimePayPolicy.LastUpdated
                        });
            }
            return resultset;
        }

        /// <summary>
        /// Constant true, so Read, ReadAll, Delete, Create and Update all go through the dictionary
        /// cache.
        /// </summary>
        private bool UseDictionary { get { return true; } }
        private Dictionary<int, OvertimePayPolicy> dictionary;
        private Dictionary<int, OvertimePayPolicy> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The field is checked before GetResultset is called, so a closed resultset causes
            // both a reopen and a full reload of every row. For example, if the resultset closed
            // after its connection ended, the next Read rebuilds the whole cache rather than
            // reusing the old dictionary.
            if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null)
            {
                this.dictionary = new Dictionary<int, OvertimePayPolicy>();

                ResultsetWrapper rs = GetResultset(connection);
                bool canRead = rs.ReadFirst();
                while (canRead)
                {
                    OvertimePayPolicy entity = new OvertimePayPolicy();
                    ReadResultset(entity, connection, rs);

                    // Dictionary.Add throws on a duplicate key, so two rows with the same ID would
                    // abort the load.
                    dictionary.Add(entity.ID, entity);

                    canRead = rs.ReadNext();
                }
            }

            return this.dictionary;
        }

        /// <summary>
        /// Fills a dictionary supplied by the caller, not the cache. Rows whose ID is already a key
        /// are skipped, so for duplicate IDs the first row or an existing entry wins, and every
        /// added entity is marked not dirty.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, OvertimePayPolicy> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                OvertimePayPolicy entity = new OvertimePayPolicy();
                entity.ID = Sql.ReadInt(row, Schema.OvertimePayPolicy.ID);
                entity.Code = Sql.ReadString(row, Schema.OvertimePayPolicy.Code);
                entity.Description = Sql.ReadString(row, Schema.OvertimePayPolicy.Description);
                entity.DailyDurationBeforeOvertime1 = Sql.ReadInt(row, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime1);
                entity.DailyDurationBeforeOvertime2 = Sql.ReadInt(row, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime2);
                entity.DailyDurationBeforeOvertime3 = Sql.ReadInt(row, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime3);
                entity.DailyOvertimePayMultiplier1 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier1);
                entity.DailyOvertimePayMultiplier2 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier2);
                entity.DailyOvertimePayMultiplier3 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier3);
                entity.OvertimeResetFrequency = Sql.ReadInt(row, Schema.OvertimePayPolicy.OvertimeResetFrequency);
                entity.ReferenceOvertimePeriodStartDate = Sql.ReadDateTime(row, Schema.OvertimePayPolicy.ReferenceOvertimePeriodStartDate);
                entity.PeriodDurationBeforeOvertime1 = Sql.ReadInt(row, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime1);
                entity.PeriodDurationBeforeOvertime2 = Sql.ReadInt(row, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime2);
                entity.PeriodDurationBeforeOvertime3 = Sql.ReadInt(row, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime3);
                entity.PeriodOvertimePayMultiplier1 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier1);
                entity.PeriodOvertimePayMultiplier2 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier2);
                entity.PeriodOvertimePayMultiplier3 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier3);
                entity.DateCreated = Sql.ReadDateTime(row, Schema.OvertimePayPolicy.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.OvertimePayPolicy.LastUpdated);
                entity.IsDirty = false;

                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        /// <summary>
        /// Copies whatever row the resultset is positioned on, so callers must first move it with
        /// ReadFirst, ReadNext or SeekRecord. IsDirty is cleared because the entity now matches
        /// stored data.
        /// </summary>
        private void ReadResultset(OvertimePayPolicy entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, Schema.OvertimePayPolicy.ID);
            entity.Code = Sql.ReadString(resultset, Schema.OvertimePayPolicy.Code);
            entity.Description = Sql.ReadString(resultset, Schema.OvertimePayPolicy.Description);
            entity.DailyDurationBeforeOvertime1 = Sql.ReadInt(resultset, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime1);
            entity.DailyDurationBeforeOvertime2 = Sql.ReadInt(resultset, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime2);
            entity.DailyDurationBeforeOvertime3 = Sql.ReadInt(resultset, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime3);
            entity.DailyOvertimePayMultiplier1 = Sql.ReadDouble(resultset, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier1);
            entity.DailyOvertimePayMultiplier2 = Sql.ReadDouble(resultset, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier2);
            entity.DailyOvertimePayMultiplier3 = Sql.ReadDouble(resultset, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier3);
            entity.OvertimeResetFrequency = Sql.ReadInt(resultset, Schema.OvertimePayPolicy.OvertimeResetFrequency);
            entity.ReferenceOvertimePeriodStartDate = Sql.ReadDateTime(resultset, Schema.OvertimePayPolicy.ReferenceOvertimePeriodStartDate);
            entity.PeriodDurationBeforeOvertime1 = Sql.ReadInt(resultset, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime1);
            entity.PeriodDurationBeforeOvertime2 = Sql.ReadInt(resultset, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime2);
            entity.PeriodDurationBeforeOvertime3 = Sql.ReadInt(resultset, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime3);
            entity.PeriodOvertimePayMultiplier1 = Sql.ReadDouble(resultset, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier1);
            entity.PeriodOvertimePayMultiplier2 = Sql.ReadDouble(resultset, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier2);
            entity.PeriodOvertimePayMultiplier3 = Sql.ReadDouble(resultset, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier3);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.OvertimePayPolicy.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.OvertimePayPolicy.LastUpdated);

            entity.IsDirty = false;
        }

        /// <summary>
        /// ID is not written because SaveNewRecord supplies it on create. DateCreated is set to
        /// local DateTime.Now on create only, and LastUpdated on every write.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, OvertimePayPolicy entity)
        {
            // Writes into the row the resultset is currently on, either the new row from
            // CreateNewRecord or the row found by SeekRecord; Create and Update follow it with
            // SaveNewRecord or Update.
            Sql.Write(resultset, Schema.OvertimePayPolicy.Code, entity.Code);
            Sql.Write(resultset, Schema.OvertimePayPolicy.Description, entity.Description);
            Sql.Write(resultset, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime1, entity.DailyDurationBeforeOvertime1);
            Sql.Write(resultset, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime2, entity.DailyDurationBeforeOvertime2);
            Sql.Write(resultset, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime3, entity.DailyDurationBeforeOvertime3);
            Sql.Write(resultset, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier1, entity.DailyOvertimePayMultiplier1);
            Sql.Write(resultset, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier2, entity.DailyOvertimePayMultiplier2);
            Sql.Write(resultset, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier3, entity.DailyOvertimePayMultiplier3);
            Sql.Write(resultset, Schema.OvertimePayPolicy.OvertimeResetFrequency, entity.OvertimeResetFrequency);
            Sql.Write(resultset, Schema.OvertimePayPolicy.ReferenceOvertimePeriodStartDate, entity.ReferenceOvertimePeriodStartDate);
            Sql.Write(resultset, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime1, entity.PeriodDurationBeforeOvertime1);
            Sql.Write(resultset, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime2, entity.PeriodDurationBeforeOvertime2);
            Sql.Write(resultset, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime3, entity.PeriodDurationBeforeOvertime3);
            Sql.Write(resultset, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier1, entity.PeriodOvertimePayMultiplier1);
            Sql.Write(resultset, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier2, entity.PeriodOvertimePayMultiplier2);
            Sql.Write(resultset, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier3, entity.PeriodOvertimePayMultiplier3);
            // ID 0 is the same test Save uses to route an entity to Create, so DateCreated is
            // stamped only on the insert path.
            if (entity.ID == 0) Sql.Write(resultset, Schema.OvertimePayPolicy.DateCreated, DateTime.Now);
            Sql.Write(resultset, Schema.OvertimePayPolicy.LastUpdated, DateTime.Now);
        }
        #endregion RESULTSET AND DICTIONARY

        #region INTERFACE
        /// <summary>
        /// Returns a copy, so changes made by the caller never reach the cache until Save succeeds.
        /// For example, Read(connection, 5) with policy 5 cached returns a clone of it, while
        /// Read(connection, 99) with no such key returns a new, unfilled OvertimePayPolicy rather
        /// than null.
        /// </summary>
        public OvertimePayPolicy Read(ConnectionWrapper connection, int id)
        {
            OvertimePayPolicy entity = null;

            if (UseDictionary)
            {
                Dictionary<int, OvertimePayPolicy> dictionary = GetDictionary(connection);

                if (dictionary.ContainsKey(id))
                {
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new OvertimePayPolicy();
                }
            }
            else
            {
                // Without the cache, the resultset is positioned on the record by ID; if the seek
                // fails, the blank entity created here is returned.
                ResultsetWrapper resultset = GetResultset(connection);
                entity = new OvertimePayPolicy();
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }

            return entity;
        }

        /// <summary>
        /// Every returned entity is a clone, so the list can be edited freely; its order follows
        /// dictionary enumeration, which .NET does not guarantee.
        /// </summary>
        internal List<OvertimePayPolicy> ReadAll(ConnectionWrapper connection)
        {
            List<OvertimePayPolicy> entities = new List<OvertimePayPolicy>();
            if (UseDictionary)
            {
                Dictionary<int, OvertimePayPolicy> dictionary = GetDictionary(connection);
                foreach (OvertimePayPolicy entity in dictionary.Values)
                {
                    OvertimePayPolicy clone = entity.Clone();
                    clone.IsDirty = false;
                    entities.Add(clone);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                bool canRead = resultset.ReadFirst();
                while (canRead)
                {
                    OvertimePayPolicy entity = new OvertimePayPolicy();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    entities.Add(entity);
                    canRead = resultset.ReadNext();
                }
            }

            return entities;
        }

        /// <summary>
        /// The checks run in this order: the deletion flag wins over everything, ID 0 means a new
        /// record, and otherwise only dirty entities are written. An existing entity that is not
        /// dirty and not marked for deletion does nothing and returns true.
        /// </summary>
        public bool Save(ConnectionWrapper connection, OvertimePayPolicy entity)
        {
            bool ret = true;

            if (ret)
            {
                if (entity.MarkedForDeletion)
                {
                    ret &= this.Delete(connection, entity);
                }
                else if (entity.ID == 0)
                {
                    ret &= Create(connection, entity);
                }
                else if (entity.IsDirty)
                {
                    ret &= Update(connection, entity);
                }
            }

            return ret;
        }

        /// <summary>
        /// Stops at the first failed save and returns false. Saves that already succeeded are not
        /// undone here, and later entities are not attempted. For example, with three entities
        /// where the second fails, the first is written, the third is skipped, and the result is
        /// false.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<OvertimePayPolicy> entities)
        {
            bool ret = true;
            foreach (OvertimePayPolicy entity in entities)
            {
                ret &= Save(connection, entity);
                if (!ret) break;
            }

            return ret;
        }

        /// <summary>
        /// Same column mapping as ReadResultset, but from a DataRow and into the caller's entity;
        /// the cache is not read or changed.
        /// </summary>
        public void Populate(OvertimePayPolicy entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.OvertimePayPolicy.ID);
            entity.Code = Sql.ReadString(row, Schema.OvertimePayPolicy.Code);
            entity.Description = Sql.ReadString(row, Schema.OvertimePayPolicy.Description);
            entity.DailyDurationBeforeOvertime1 = Sql.ReadInt(row, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime1);
            entity.DailyDurationBeforeOvertime2 = Sql.ReadInt(row, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime2);
            entity.DailyDurationBeforeOvertime3 = Sql.ReadInt(row, Schema.OvertimePayPolicy.DailyDurationBeforeOvertime3);
            entity.DailyOvertimePayMultiplier1 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier1);
            entity.DailyOvertimePayMultiplier2 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier2);
            entity.DailyOvertimePayMultiplier3 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.DailyOvertimePayMultiplier3);
            entity.OvertimeResetFrequency = Sql.ReadInt(row, Schema.OvertimePayPolicy.OvertimeResetFrequency);
            entity.ReferenceOvertimePeriodStartDate = Sql.ReadDateTime(row, Schema.OvertimePayPolicy.ReferenceOvertimePeriodStartDate);
            entity.PeriodDurationBeforeOvertime1 = Sql.ReadInt(row, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime1);
            entity.PeriodDurationBeforeOvertime2 = Sql.ReadInt(row, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime2);
            entity.PeriodDurationBeforeOvertime3 = Sql.ReadInt(row, Schema.OvertimePayPolicy.PeriodDurationBeforeOvertime3);
            entity.PeriodOvertimePayMultiplier1 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier1);
            entity.PeriodOvertimePayMultiplier2 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier2);
            entity.PeriodOvertimePayMultiplier3 = Sql.ReadDouble(row, Schema.OvertimePayPolicy.PeriodOvertimePayMultiplier3);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.OvertimePayPolicy.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.OvertimePayPolicy.LastUpdated);

            entity.IsDirty = false;
        }

        #region OPERATIONS
        /// <summary>
        /// A record that the seek cannot find leaves ret true, so deleting something absent counts
        /// as success. The cache entry is removed only after the resultset delete succeeds, so a
        /// failed delete leaves the cache unchanged.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, OvertimePayPolicy entity)
        {
            bool ret = true;
            ResultsetWrapper resultset = GetResultset(connection);
            if (resultset.SeekRecord(entity.ID))
            {
                ret &= resultset.Delete();

                if (ret && UseDictionary)
                {
                    Dictionary<int, OvertimePayPolicy> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID)) dictionary.Remove(entity.ID);
                }
            }
            return ret;
        }

        /// <summary>
        /// Inserts through the resultset and copies the ID that SaveNewRecord returns onto the
        /// caller's entity. Only after that is a clone cached under that key.
        /// </summary>
        private bool Create(ConnectionWrapper connection, OvertimePayPolicy entity)
        {
            bool ret = true;
            ResultsetWrapper resultset = GetResultset(connection);
            ret &= resultset.CreateNewRecord();
            if (ret)
            {
                WriteResultset(resultset, entity);
                int newid = 0;
                // If this fails, the entity keeps ID 0 and nothing is cached, so a later Save will
                // try to create it again.
                ret &= resultset.SaveNewRecord(out newid);
                if (ret)
                {
                    entity.ID = newid;
                    entity.IsDirty = false;

                    // If the cache had not been built yet, GetDictionary loads it from the
                    // resultset, which may already contain the new row; the ContainsKey check
                    // stops Add from throwing on that duplicate.
                    if (UseDictionary)
                    {
                        Dictionary<int, OvertimePayPolicy> dictionary = GetDictionary(connection);
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // A copy of the caller's instance goes into the cache.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns false without writing when no record with the entity's ID is found. On success
        /// the caller's entity is marked clean, and the cache entry is replaced with a clone so
        /// that later edits to the caller's object stay out of the cache.
        /// </summary>
        private bool Update(ConnectionWrapper connection, OvertimePayPolicy entity)
        {
            bool ret = true;
            ResultsetWrapper resultset = GetResultset(connection);
            ret &= resultset.SeekRecord(entity.ID);
            if (ret)
            {
                WriteResultset(resultset, entity);
                ret &= resultset.Update();
                // if success, reset isDirty. 
                if (ret)
                {
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, OvertimePayPolicy> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // Replaces the cached policy with a copy of the caller's instance.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reached when the row was found and updated in the resultset but the
                            // cache has no entry for its ID.
                            ArgumentValidation.Fail("Could not update OvertimePayPolicy with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }
            return ret;
        }
        #endregion OPERATIONS
        #endregion INTERFACE
    }
}
