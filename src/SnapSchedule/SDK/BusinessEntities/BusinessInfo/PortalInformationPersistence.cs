/*
 * Loads, caches and saves PortalInformation records through one updateable resultset per
 * persistence object, with one such object per thread. Read and ReadAll serve clones from an
 * in-memory dictionary keyed by ID. GetDictionary fills that dictionary by scanning the whole
 * resultset on first use or whenever the resultset is closed. Save picks Delete, Create or Update
 * from the entity's flags; each places the shared resultset on a row, changes it, then mirrors the
 * change into the dictionary. Populate and PopulateDictionary read the same nineteen columns from
 * a DataRow or DataTable instead, without touching the shared cache.
 */
namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    using TORSATRA.Framework.SDK;
    using TORSATRA.Framework.SDK.Schema;
    using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
    using TORSATRA.SnapSchedule.SDK.Schema;
    using TORSATRA.SqlDriver.SDK;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Derives from BaseEntityPersistence. All of its working state lives in instance fields, and
    /// Instance hands out one object per thread, so each thread works with its own cache and
    /// resultset.
    /// </summary>
    internal class PortalInformationPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// Cache of every row keyed by ID, built by GetDictionary. Read and ReadAll hand out clones
        /// of its entries, and Create and Update store clones, so no caller holds a reference into
        /// it.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, PortalInformation> dictionary;
        /// <summary>
        /// ThreadStatic gives each thread its own instance, and with it its own cache and
        /// resultset. A save made on one thread does not update a cache that another thread has
        /// already built.
        /// </summary>
        [ThreadStatic]
        private static PortalInformationPersistence instance;
        /// <summary>
        /// One updateable resultset over every column, opened on demand by GetResultset and reused
        /// by every read and write. Its cursor is shared, so each operation seeks or reads to a row
        /// before using it.
        /// </summary>
        private TORSATRA.SqlDriver.SDK.ResultsetWrapper resultset;

        /// <summary>
        /// Clears only the calling thread's instance; other threads keep theirs. The next Instance
        /// call on this thread builds a new object with an empty cache, so the rows are reloaded on
        /// first use. The dropped object's resultset is not disposed by this method.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Saves the entities in list order and stops at the first Save that returns false. Later
        /// entities are not attempted, and earlier ones stay saved. For example, with three
        /// entities where the second fails, the first is written, the third is untouched and the
        /// result is false. An empty list returns true.
        /// </summary>
        public bool BulkSave(TORSATRA.SqlDriver.SDK.ConnectionWrapper connection, List<PortalInformation> entities)
        {
            bool flag = true;
            foreach (PortalInformation information in entities)
            {
                flag &= this.Save(connection, information);
                if (!flag)
                {
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Inserts a new row. WriteResultset runs while entity.ID is still 0, which is what makes
        /// it write DateCreated; the new ID comes back from SaveNewRecord and is stored only
        /// afterwards. If CreateNewRecord or SaveNewRecord fails, the entity keeps ID 0 and its
        /// IsDirty value, and nothing is cached.
        /// </summary>
        private bool Create(TORSATRA.SqlDriver.SDK.ConnectionWrapper connection, PortalInformation entity)
        {
            bool success = true;
            ResultsetWrapper wrapper = this.GetResultset(connection);
            success &= wrapper.CreateNewRecord();
            if (success)
            {
                this.WriteResultset(wrapper, entity);
                int recordId = 0;
                success &= wrapper.SaveNewRecord(out recordId);
                if (success)
                {
                    // Once the ID is set, a later Save on the same object goes to Update rather
                    // than inserting a second row.
                    entity.ID = recordId;
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        System.Collections.Generic.Dictionary<int, PortalInformation> dictionary = this.GetDictionary(connection);
                        // The ContainsKey check guards Add, which throws ArgumentException on an
                        // existing key. If the ID is already cached, the existing entry is kept.
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // The cache holds a clone, not the caller's own object. Later
                            // edits the caller makes do not show up in the cache until they are
                            // saved.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Removes the row with entity.ID. If no row has that ID, SeekRecord fails, nothing is
        /// removed, and the method still returns true. The cache entry is dropped only after the
        /// row delete succeeds. The entity object itself is left unchanged, including its ID and
        /// flags.
        /// </summary>
        private bool Delete(TORSATRA.SqlDriver.SDK.ConnectionWrapper connection, PortalInformation entity)
        {
            bool success = true;
            ResultsetWrapper wrapper = this.GetResultset(connection);
            if (wrapper.SeekRecord(entity.ID))
            {
                success &= wrapper.Delete();
                if (success && this.UseDictionary)
                {
                    System.Collections.Generic.Dictionary<int, PortalInformation> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Returns the shared resultset, opening a new one when none exists or the current one is
        /// closed; a closed one is disposed first. The field list limits the columns that
        /// ReadResultset and WriteResultset can touch, so a column added to those methods must also
        /// be added here.
        /// </summary>
        private TORSATRA.SqlDriver.SDK.ResultsetWrapper GetResultset(TORSATRA.SqlDriver.SDK.ConnectionWrapper connection)
        {
            if ((this.resultset == null) || this.resultset.IsClosed)
            {
                if (this.resultset != null)
                {
                    this.resultset.Dispose();
                }
                this.resultset = Sql.CreateUpdateableResultset(connection, new Field[] { TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.ID, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyCode, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyResource, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyPassword, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowScheduleView, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowEmployeeDirectoryView, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowOpenShiftRequest, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowTimeOffRequest, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowPunchRequest, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowUpdateEmployee, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.ScheduleViewPeriodLookAhead, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.OpenShiftRequestPeriodLookAhead, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.TimeOffRequestPeriodLookAhead, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchInDuration, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchInDuration, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchOutDuration, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchOutDuration, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.DateCreated, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.LastUpdated });
            }
            return this.resultset;
        }

        /// <summary>
        /// Returns the cache, rebuilding it with a full scan when it is null or when the resultset
        /// is missing or closed. The resultset test runs before GetResultset is called, so a closed
        /// resultset both reopens and forces a reload, replacing every entry the old cache held.
        /// When UseDictionary is false, ArgumentValidation.Fail is called first.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, PortalInformation> GetDictionary(TORSATRA.SqlDriver.SDK.ConnectionWrapper connection)
        {
            if (!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.", new object[0]);
            }
            if (((this.resultset == null) || this.resultset.IsClosed) || (this.dictionary == null))
            {
                this.dictionary = new System.Collections.Generic.Dictionary<int, PortalInformation>();
                ResultsetWrapper result = this.GetResultset(connection);
                // ReadFirst returns false on an empty table. That leaves an empty but non-null
                // cache, so later calls do not rescan while the resultset stays open.
                for (bool recordFound = result.ReadFirst(); recordFound; recordFound = result.ReadNext())
                {
                    PortalInformation item = new PortalInformation();
                    this.ReadResultset(item, connection, result);
                    // Dictionary.Add throws if two rows share an ID, whereas PopulateDictionary
                    // skips repeats.
                    this.dictionary.Add(item.ID, item);
                }
            }
            return this.dictionary;
        }

        /// <summary>
        /// Fills a dictionary the caller supplies, not this object's cache, from every row of a
        /// DataTable, reading the same columns as ReadResultset. A row whose ID is already a key is
        /// skipped, so the first row with a given ID wins. For rows with IDs 5, 7 and 5, the
        /// dictionary ends with two entries and holds the first 5. An empty table leaves the
        /// dictionary as it was.
        /// </summary>
        internal void PopulateDictionary(System.Collections.Generic.Dictionary<int, PortalInformation> dictionary, TORSATRA.SqlDriver.SDK.ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                PortalInformation information = new PortalInformation();
                information.ID = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.ID);
                information.CompanyCode = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyCode);
                information.CompanyResource = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyResource);
                information.CompanyPassword = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyPassword);
                information.AllowScheduleView = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowScheduleView);
                information.AllowEmployeeDirectoryView = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowEmployeeDirectoryView);
                information.AllowOpenShiftRequest = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowOpenShiftRequest);
                information.AllowTimeOffRequest = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowTimeOffRequest);
                information.AllowPunchRequest = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowPunchRequest);
                information.AllowUpdateEmployee = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowUpdateEmployee);
                information.ScheduleViewPeriodLookAhead = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.ScheduleViewPeriodLookAhead);
                information.OpenShiftRequestPeriodLookAhead = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.OpenShiftRequestPeriodLookAhead);
                information.TimeOffRequestPeriodLookAhead = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.TimeOffRequestPeriodLookAhead);
                information.MaxEarlyPunchInDuration = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchInDuration);
                information.MaxLatePunchInDuration = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchInDuration);
                information.MaxEarlyPunchOutDuration = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchOutDuration);
                information.MaxLatePunchOutDuration = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchOutDuration);
                information.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.DateCreated);
                information.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.LastUpdated);
                information.IsDirty = false;
                if (!dictionary.ContainsKey(information.ID))
                {
                    dictionary.Add(information.ID, information);
                }
            }
        }

        /// <summary>
        /// Copies the resultset's current row into the entity, overwriting every field, ID
        /// included, and clears IsDirty. The caller must first place the cursor with ReadFirst,
        /// ReadNext or SeekRecord.
        /// </summary>
        private void ReadResultset(PortalInformation entity, TORSATRA.SqlDriver.SDK.ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            entity.ID = Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.ID);
            entity.CompanyCode = Sql.ReadString(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyCode);
            entity.CompanyResource = Sql.ReadString(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyResource);
            entity.CompanyPassword = Sql.ReadString(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyPassword);
            entity.AllowScheduleView = Sql.ReadBoolean(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowScheduleView);
            entity.AllowEmployeeDirectoryView = Sql.ReadBoolean(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowEmployeeDirectoryView);
            entity.AllowOpenShiftRequest = Sql.ReadBoolean(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowOpenShiftRequest);
            entity.AllowTimeOffRequest = Sql.ReadBoolean(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowTimeOffRequest);
            entity.AllowPunchRequest = Sql.ReadBoolean(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowPunchRequest);
            entity.AllowUpdateEmployee = Sql.ReadBoolean(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowUpdateEmployee);
            entity.ScheduleViewPeriodLookAhead = Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.ScheduleViewPeriodLookAhead);
            entity.OpenShiftRequestPeriodLookAhead = Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.OpenShiftRequestPeriodLookAhead);
            entity.TimeOffRequestPeriodLookAhead = Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.TimeOffRequestPeriodLookAhead);
            entity.MaxEarlyPunchInDuration = Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchInDuration);
            entity.MaxLatePunchInDuration = Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchInDuration);
            entity.MaxEarlyPunchOutDuration = Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchOutDuration);
            entity.MaxLatePunchOutDuration = Sql.ReadInt(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchOutDuration);
            entity.DateCreated = Sql.ReadDateTime(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes the entity's fields into the current row of the resultset. ID is not written: for
        /// a new row it comes from SaveNewRecord, and for an existing row SeekRecord has already
        /// placed the cursor on it.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, PortalInformation entity)
        {
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyCode, entity.CompanyCode);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyResource, entity.CompanyResource);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyPassword, entity.CompanyPassword);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowScheduleView, entity.AllowScheduleView);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowEmployeeDirectoryView, entity.AllowEmployeeDirectoryView);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowOpenShiftRequest, entity.AllowOpenShiftRequest);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowTimeOffRequest, entity.AllowTimeOffRequest);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowPunchRequest, entity.AllowPunchRequest);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowUpdateEmployee, entity.AllowUpdateEmployee);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.ScheduleViewPeriodLookAhead, entity.ScheduleViewPeriodLookAhead);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.OpenShiftRequestPeriodLookAhead, entity.OpenShiftRequestPeriodLookAhead);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.TimeOffRequestPeriodLookAhead, entity.TimeOffRequestPeriodLookAhead);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchInDuration, entity.MaxEarlyPunchInDuration);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchInDuration, entity.MaxLatePunchInDuration);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchOutDuration, entity.MaxEarlyPunchOutDuration);
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchOutDuration, entity.MaxLatePunchOutDuration);
            // LastUpdated is set to local time on every write, and DateCreated only when a new
            // row is written. The entity's own DateCreated and
            // LastUpdated are never written, and the entity in memory keeps its old values after
            // the save.
            if (entity.ID == 0)
            {
                Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.LastUpdated, DateTime.Now);
        }

        /// <summary>
        /// Returns a copy of the row with the given ID. A cache hit gives a clone, so edits to the
        /// result reach the cache only through Save. A miss returns a newly constructed entity
        /// rather than null, so callers cannot test for null to detect a missing ID.
        /// </summary>
        public PortalInformation Read(TORSATRA.SqlDriver.SDK.ConnectionWrapper connection, int id)
        {
            PortalInformation information;
            if (this.UseDictionary)
            {
                System.Collections.Generic.Dictionary<int, PortalInformation> dictionary = this.GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // IsDirty is forced to false on the copy, whatever value Clone carried over.
                    information = dictionary[id].Clone();
                    information.IsDirty = false;
                }
                else
                {
                    information = new PortalInformation();
                }
            }
            else
            {
                // Without the cache, the row is found with SeekRecord on the shared resultset. If
                // no row matches, the new entity is returned unfilled.
                ResultsetWrapper resultset = this.GetResultset(connection);
                information = new PortalInformation();
                if (resultset.SeekRecord(id))
                {
                    this.ReadResultset(information, connection, resultset);
                    information.IsDirty = false;
                }
            }
            return information;
        }

        /// <summary>
        /// Returns one fresh object per row, and neither path sorts by ID. On the cache path each
        /// entry is cloned, and the list follows the dictionary's enumeration order, which
        /// Dictionary does not specify. An empty table gives an empty list.
        /// </summary>
        internal System.Collections.Generic.List<PortalInformation> ReadAll(TORSATRA.SqlDriver.SDK.ConnectionWrapper connection)
        {
            System.Collections.Generic.List<PortalInformation> list = new System.Collections.Generic.List<PortalInformation>();
            if (this.UseDictionary)
            {
                System.Collections.Generic.Dictionary<int, PortalInformation> dictionary = this.GetDictionary(connection);
                foreach (PortalInformation information in dictionary.Values)
                {
                    PortalInformation item = information.Clone();
                    item.IsDirty = false;
                    list.Add(item);
                }
            }
            else
            {
                ResultsetWrapper wrapper = this.GetResultset(connection);
                for (bool recordFound = wrapper.ReadFirst(); recordFound; recordFound = wrapper.ReadNext())
                {
                    PortalInformation entity = new PortalInformation();
                    this.ReadResultset(entity, connection, wrapper);
                    entity.IsDirty = false;
                    list.Add(entity);
                }
            }
            return list;
        }

        /// <summary>
        /// Chooses one action by checking the flags in a fixed order. MarkedForDeletion comes
        /// before everything else, then ID 0 means insert, then IsDirty means update. An entity
        /// with a nonzero ID that is neither marked nor dirty writes nothing and returns true. A
        /// new entity with ID 0 that is marked for deletion goes to Delete, which seeks ID 0 and
        /// returns true when no row has it.
        /// </summary>
        public bool Save(TORSATRA.SqlDriver.SDK.ConnectionWrapper connection, PortalInformation entity)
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
        /// Fills an existing entity from a DataRow, reading the same columns as ReadResultset, then
        /// clears IsDirty. The entity is not added to the cache.
        /// </summary>
        public void Populate(PortalInformation entity, TORSATRA.SqlDriver.SDK.ConnectionWrapper connection, System.Data.DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.ID);
            entity.CompanyCode = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyCode);
            entity.CompanyResource = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyResource);
            entity.CompanyPassword = Sql.ReadString(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.CompanyPassword);
            entity.AllowScheduleView = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowScheduleView);
            entity.AllowEmployeeDirectoryView = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowEmployeeDirectoryView);
            entity.AllowOpenShiftRequest = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowOpenShiftRequest);
            entity.AllowTimeOffRequest = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowTimeOffRequest);
            entity.AllowPunchRequest = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowPunchRequest);
            entity.AllowUpdateEmployee = Sql.ReadBoolean(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.AllowUpdateEmployee);
            entity.ScheduleViewPeriodLookAhead = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.ScheduleViewPeriodLookAhead);
            entity.OpenShiftRequestPeriodLookAhead = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.OpenShiftRequestPeriodLookAhead);
            entity.TimeOffRequestPeriodLookAhead = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.TimeOffRequestPeriodLookAhead);
            entity.MaxEarlyPunchInDuration = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchInDuration);
            entity.MaxLatePunchInDuration = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchInDuration);
            entity.MaxEarlyPunchOutDuration = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxEarlyPunchOutDuration);
            entity.MaxLatePunchOutDuration = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.MaxLatePunchOutDuration);
            entity.DateCreated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.PortalInformation.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Rewrites an existing row. If SeekRecord finds no row with entity.ID, the method returns
        /// false and neither the entity nor the cache changes. Because the ID is nonzero here,
        /// WriteResultset leaves the stored DateCreated alone and refreshes only LastUpdated.
        /// </summary>
        private bool Update(TORSATRA.SqlDriver.SDK.ConnectionWrapper connection, PortalInformation entity)
        {
            bool success = true;
            ResultsetWrapper wrapper = this.GetResultset(connection);
            success &= wrapper.SeekRecord(entity.ID);
            if (success)
            {
                this.WriteResultset(wrapper, entity);
                success &= wrapper.Update();
                if (success)
                {
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        System.Collections.Generic.Dictionary<int, PortalInformation> dictionary = this.GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // As in Create, the cached entry becomes a clone of the caller's
                            // object, replacing the earlier one.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // A row that was saved but has no cache entry is reported through
                            // ArgumentValidation.Fail, with entity.ID filling the {0} placeholder.
                            ArgumentValidation.Fail("Could not update PortalInformation with ID={0} in dictionary.", new object[] { entity.ID });
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Returns true, so Read, ReadAll, Create, Update and Delete all take the cache path.
        /// GetDictionary checks this property and calls Fail when it is false.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Creates the calling thread's instance on first access. Because the field is
        /// ThreadStatic, the null check and the assignment involve only this thread, so two threads
        /// get two separate objects, each with its own cache.
        /// </summary>
        public static PortalInformationPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PortalInformationPersistence();
                }
                return instance;
            }
        }
    }
}
