/*
 * Loads and stores ShiftRequirement rows through one updatable resultset over the ShiftRequirement
 * table, held by a per-thread persistence object. Read and ReadAll either seek one ID or walk
 * every row, map the columns with ReadResultset, then reload Position, Skill and AssignmentReason
 * through DefinitionPersistence. Save sends an entity to Delete, Create or Update, and all three
 * share the same cached resultset and fill columns with WriteResultset. Populate,
 * PopulateNoChildren and PopulateDictionary map DataRow values instead of resultset rows. Every
 * dictionary branch is gated by UseDictionary, which returns false, so reads and writes go
 * straight to the resultset.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;
using ShiftRequirementTable = TORSATRA.SnapSchedule.SDK.Schema.ShiftRequirement;

#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Each instance owns one cached resultset and one optional dictionary, and every read, write
    /// and delete on it moves the same resultset cursor.
    /// </summary>
    internal class ShiftRequirementPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// ThreadStatic gives each thread its own field, so a thread never sees another thread's
        /// resultset or dictionary and starts with null here.
        /// </summary>
        [ThreadStatic] private static ShiftRequirementPersistence instance;
        private ResultsetWrapper resultset;
        private Dictionary<int, ShiftRequirement> dictionary;

        #region IEntityPersistence Members

        /// <summary>
        /// Creates the instance lazily on the first access from a thread and returns that same
        /// object on every later access from that thread.
        /// </summary>
        public static ShiftRequirementPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShiftRequirementPersistence();
                }

                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's reference, so the next Instance call on this thread
        /// builds a new object with no resultset; other threads keep theirs.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Reuses the cached resultset while it is open; once it is null or closed, the old one is
        /// disposed and a new one is opened on the given connection. The connection argument is
        /// only used when a new resultset is opened.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                {
                    resultset.Dispose();
                }

                // Create an updatable resultset.
                resultset = Sql.CreateUpdateableResultset(
                    connection,
                    ShiftRequirementTable.ID,
                    ShiftRequirementTable.ShiftID,
                    ShiftRequirementTable.Position_DefID,
                    ShiftRequirementTable.Skill_DefID,
                    ShiftRequirementTable.AssignmentReason_DefID,
                    ShiftRequirementTable.Date,
                    ShiftRequirementTable.RequiredCount,
                    ShiftRequirementTable.Notes,
                    ShiftRequirementTable.DateCreated,
                    ShiftRequirementTable.LastUpdated);
            }

            return resultset;
        }

        /// <summary>
        /// Gates every dictionary branch in Read, ReadAll, Create, Update and Delete; GetDictionary
        /// refuses to run unless this returns true.
        /// </summary>
        private bool UseDictionary
        {
            get { return false; }
        }

        /// <summary>
        /// Rebuilds the cache by reading every row whenever the field resultset is missing or
        /// closed or no dictionary exists yet, so a reopened resultset also discards the old cache.
        /// </summary>
        private Dictionary<int, ShiftRequirement> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, ShiftRequirement>();

                // This local shadows the resultset field, but GetResultset stores what it returns
                // in that field, so both refer to the same object after this line.
                ResultsetWrapper resultset = this.GetResultset(connection);

                bool result = resultset.ReadFirst();
                while (result)
                {
                    ShiftRequirement entity = new ShiftRequirement();
                    ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws on a duplicate key, so two rows with the same ID would
                    // stop the rebuild here.
                    dictionary.Add(entity.ID, entity);

                    result = resultset.ReadNext();
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Adds one entity per table row to the caller's dictionary; when an ID is already present,
        /// whether from earlier rows or from before the call, the existing entry is kept and the
        /// new row is dropped. Shift is built from its ID alone, while each definition costs one
        /// DefinitionPersistence read per row.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, ShiftRequirement> dictionary, ConnectionWrapper connection, DataTable table)
        {
            ShiftRequirement entity;
            foreach (DataRow row in table.Rows)
            {
                entity = new ShiftRequirement();
                entity.ID = Sql.ReadInt(row, ShiftRequirementTable.ID);
                entity.Shift = new Shift(Sql.ReadInt(row, ShiftRequirementTable.ShiftID));
                entity.Position = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftRequirementTable.Position_DefID));
                entity.Skill = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftRequirementTable.Skill_DefID));
                entity.AssignmentReason = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftRequirementTable.AssignmentReason_DefID));
                entity.Date = Sql.ReadDateTime(row, ShiftRequirementTable.Date);
                entity.RequiredCount = Sql.ReadDouble(row, ShiftRequirementTable.RequiredCount);
                entity.Notes = Sql.ReadString(row, ShiftRequirementTable.Notes);
                entity.DateCreated = Sql.ReadDateTime(row, ShiftRequirementTable.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, ShiftRequirementTable.LastUpdated);
                // Cleared after all assignments so the freshly mapped entity reads as unchanged.
                entity.IsDirty = false;

                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        /// <summary>
        /// Maps the row the resultset is currently on; the caller must position it first with
        /// ReadFirst, ReadNext or SeekRecord. Only the resultset is null-checked, not the entity.
        /// </summary>
        private void ReadResultset(ShiftRequirement entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, ShiftRequirementTable.ID);
            entity.Shift = new Shift(Sql.ReadInt(resultset, ShiftRequirementTable.ShiftID));
            entity.Position = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, ShiftRequirementTable.Position_DefID));
            entity.Skill = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, ShiftRequirementTable.Skill_DefID));
            entity.AssignmentReason = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, ShiftRequirementTable.AssignmentReason_DefID));
            entity.Date = Sql.ReadDateTime(resultset, ShiftRequirementTable.Date);
            entity.RequiredCount = Sql.ReadDouble(resultset, ShiftRequirementTable.RequiredCount);
            entity.Notes = Sql.ReadString(resultset, ShiftRequirementTable.Notes);
            entity.DateCreated = Sql.ReadDateTime(resultset, ShiftRequirementTable.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, ShiftRequirementTable.LastUpdated);
            // Cleared last so the loaded values count as the saved state.
            entity.IsDirty = false;
        }

        /// <summary>
        /// The ID column is not written. Shift, Position, Skill and AssignmentReason must be
        /// non-null. DateCreated receives the current local time only for a new entity (ID 0), and
        /// LastUpdated on every write, not the entity's own values.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, ShiftRequirement entity)
        {
            Sql.Write(resultset, ShiftRequirementTable.ShiftID, entity.Shift.ID);
            Sql.Write(resultset, ShiftRequirementTable.Position_DefID, entity.Position.ID);
            Sql.Write(resultset, ShiftRequirementTable.Skill_DefID, entity.Skill.ID);
            Sql.Write(resultset, ShiftRequirementTable.AssignmentReason_DefID, entity.AssignmentReason.ID);
            Sql.Write(resultset, ShiftRequirementTable.Date, entity.Date);
            Sql.Write(resultset, ShiftRequirementTable.RequiredCount, entity.RequiredCount);
            Sql.Write(resultset, ShiftRequirementTable.Notes, entity.Notes);
            if (entity.ID == 0)
            {
                Sql.Write(resultset, ShiftRequirementTable.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, ShiftRequirementTable.LastUpdated, DateTime.Now);
        }

        /// <summary>
        /// Never returns null: when the ID is not found, on either branch, the result is a freshly
        /// constructed ShiftRequirement, so callers must inspect the returned entity to tell a miss
        /// from a hit.
        /// </summary>
        public ShiftRequirement Read(ConnectionWrapper connection, int id)
        {
            ShiftRequirement entity = null;

            if (UseDictionary)
            {
                Dictionary<int, ShiftRequirement> dictionary = this.GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // The cached entry is cloned so a caller editing the result cannot alter the
                    // cache.
                    entity = dictionary[id].Clone();
                    entity.Position = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
                    entity.Skill = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
                    entity.AssignmentReason = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new ShiftRequirement();
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                entity = new ShiftRequirement();
        
                // SeekRecord also moves the shared cursor, so later calls on this instance must
                // position it again before reading.
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.Position = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
                    entity.Skill = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
                    entity.AssignmentReason = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                    // Cleared again because the three definition assignments above come after
                    // ReadResultset cleared the flag.
                    entity.IsDirty = false;
                }
            }

            return entity;
        }

        /// <summary>
        /// Returns the rows in resultset order; an empty table gives an empty list because
        /// ReadFirst returns false and the loop never runs.
        /// </summary>
        internal List<ShiftRequirement> ReadAll(ConnectionWrapper connection)
        {
            List<ShiftRequirement> entities = new List<ShiftRequirement>();

            if (UseDictionary)
            {
                Dictionary<int, ShiftRequirement> dictionary = this.GetDictionary(connection);
                foreach (ShiftRequirement item in dictionary.Values)
                {
                    // As in Read, each cached entry is cloned before its definitions are replaced.
                    ShiftRequirement entity = item.Clone();
                    entity.Position = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
                    entity.Skill = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
                    entity.AssignmentReason = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                    entity.IsDirty = false;
                    entities.Add(entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);

                bool result = resultset.ReadFirst();
                while (result)
                {
                    ShiftRequirement entity = new ShiftRequirement();
                    ReadResultset(entity, connection, resultset);
                    entity.Position = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
                    entity.Skill = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
                    entity.AssignmentReason = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);
                    entity.IsDirty = false;
                    entities.Add(entity);

                    result = resultset.ReadNext();
                }
            }

            return entities;
        }

        /// <summary>
        /// Checks in a fixed order: a deletion mark wins even when the ID is 0, then ID 0 means
        /// create, then a dirty flag means update. An entity with a nonzero ID that is neither
        /// marked nor dirty is skipped and Save returns true.
        /// </summary>
        public bool Save(ConnectionWrapper connection, ShiftRequirement entity)
        {
            bool result = true;

            if (result)
            {
                if (entity.MarkedForDeletion)
                {
                    result &= Delete(connection, entity);
                }
                else if (entity.ID == 0)
                {
                    result &= Create(connection, entity);
                }
                else if (entity.IsDirty)
                {
                    result &= Update(connection, entity);
                }
            }

            return result;
        }

        /// <summary>
        /// Saves in list order and stops at the first false result, so later items are not
        /// attempted and earlier saves stay written. An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<ShiftRequirement> entities)
        {
            bool result = true;

            foreach (ShiftRequirement item in entities)
            {
                result &= Save(connection, item);
                if (!result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Same column mapping as ReadResultset but from a DataRow, with one DefinitionPersistence
        /// read per reference column; only the row is null-checked.
        /// </summary>
        public void Populate(ShiftRequirement entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, ShiftRequirementTable.ID);
            entity.Shift = new Shift(Sql.ReadInt(row, ShiftRequirementTable.ShiftID));
            entity.Position = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftRequirementTable.Position_DefID));
            entity.Skill = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftRequirementTable.Skill_DefID));
            entity.AssignmentReason = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ShiftRequirementTable.AssignmentReason_DefID));
            entity.Date = Sql.ReadDateTime(row, ShiftRequirementTable.Date);
            entity.RequiredCount = Sql.ReadDouble(row, ShiftRequirementTable.RequiredCount);
            entity.Notes = Sql.ReadString(row, ShiftRequirementTable.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, ShiftRequirementTable.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, ShiftRequirementTable.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Reads only the scalar columns and needs no connection; Shift, Position, Skill and
        /// AssignmentReason keep whatever the entity already held.
        /// </summary>
        internal void PopulateNoChildren(ShiftRequirement entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, ShiftRequirementTable.ID);
            entity.Date = Sql.ReadDateTime(row, ShiftRequirementTable.Date);
            entity.RequiredCount = Sql.ReadDouble(row, ShiftRequirementTable.RequiredCount);
            entity.Notes = Sql.ReadString(row, ShiftRequirementTable.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, ShiftRequirementTable.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, ShiftRequirementTable.LastUpdated);
            entity.IsDirty = false;
        }

        #endregion IEntityPersistence Members

        #region CRUD Methods

        /// <summary>
        /// If no record has the entity's ID, nothing is deleted and the method still returns true,
        /// so saving an entity marked for deletion with ID 0 reports success.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, ShiftRequirement entity)
        {
            bool result = true;
            ResultsetWrapper resultset = this.GetResultset(connection);

            // Seek the resultset to the ID of the Entity you wish to delete.
            if (resultset.SeekRecord(entity.ID))
            {
                result &= resultset.Delete();

                // The cached copy is removed only after the row delete succeeded, keeping cache
                // and table in step.
                if (result && this.UseDictionary)
                {
                    Dictionary<int, ShiftRequirement> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs CreateNewRecord, WriteResultset and SaveNewRecord in that order. The entity still
        /// has ID 0 while WriteResultset runs, which is what makes it write DateCreated; assigning
        /// the ID first would skip that column.
        /// </summary>
        private bool Create(ConnectionWrapper connection, ShiftRequirement entity)
        {
            bool result = true;
            ResultsetWrapper resultset = this.GetResultset(connection);

            result &= resultset.CreateNewRecord();

            if (result)
            {
                WriteResultset(resultset, entity);

                int id = 0;
                result &= resultset.SaveNewRecord(out id);

                if (result)
                {
                    // The ID comes from the saved record, so after success the entity carries its
                    // new key; for example, an entity saved with ID 0 returns holding the ID that
                    // SaveNewRecord reports.
                    entity.ID = id;
                    entity.IsDirty = false;

                    if (this.UseDictionary)
                    {
                        Dictionary<int, ShiftRequirement> dictionary = this.GetDictionary(connection);
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // A clone is cached so later edits by the caller do not change the
                            // cached copy.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Seeks the row first and returns false without writing anything when no record has the
        /// entity's ID.
        /// </summary>
        private bool Update(ConnectionWrapper connection, ShiftRequirement entity)
        {
            bool result = true;
            ResultsetWrapper resultset = this.GetResultset(connection);

            result &= resultset.SeekRecord(entity.ID);
            
            if (result)
            {
                WriteResultset(resultset, entity);

                result &= resultset.Update();

                if (result)
                {
                    // The dirty flag is cleared only after a successful write, so a failed update
                    // leaves the entity dirty and a later Save tries it again.
                    entity.IsDirty = false;

                    if (this.UseDictionary)
                    {
                        Dictionary<int, ShiftRequirement> dictionary = this.GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reaching here means the row was updated but the cache had no entry
                            // for it, so the cache no longer matches the table.
                            ArgumentValidation.Fail("Could not update ShiftRequirement with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return result;
        }

        #endregion CRUD Methods
    }
}
