/*
 * Reads, caches and saves Shift records through an updateable resultset over the Shift columns,
 * using one lazily built instance per thread. The resultset and an ID-keyed dictionary of shifts
 * are kept in fields and shared by every read and write on that instance; the dictionary is
 * rebuilt from the resultset whenever the resultset is missing or closed. Read and ReadAll hand
 * out clones of cached shifts, with category and custom info fetched again through their own
 * persistence classes. Save writes custom info first, then deletes, creates or updates the shift
 * row, and keeps the cache in step after each successful write. Populate methods fill shifts from
 * DataRows that callers supply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	internal class ShiftPersistence : BaseEntityPersistence
	{
        /// <summary>
        /// Shared cursor for all operations on this instance, so each method positions it with
        /// SeekRecord, ReadFirst or CreateNewRecord before reading or writing a row.
        /// </summary>
        ResultsetWrapper resultset;
        /// <summary>
        /// Cache keyed by shift ID; callers of Read and ReadAll only ever get clones, and Create
        /// and Update store clones, so no caller holds a reference to a cached entry.
        /// </summary>
        Dictionary<int, Shift> dictionary;

		/// <summary>
		/// Because the field is ThreadStatic, each thread gets its own instance with its own
		/// resultset and cache, and KillInstance clears only the calling thread's instance.
		/// </summary>
		[ThreadStatic]
		private static ShiftPersistence instance;
		public static ShiftPersistence Instance
		{
			get
			{
				if (instance == null)
					instance = new ShiftPersistence();

				return instance;
			}
		}

        /// <summary>
        /// After this, the next Instance access on the same thread builds a new object whose
        /// resultset and cache are created again on first use.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Creates resultset. Closes it first if it was already open.
        /// Using should be cautious when there is many operations
        /// using the same resultset.
        /// </summary>
        ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // A closed resultset is disposed and replaced, so a caller may get a different
            // resultset object from one call to the next.
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                    resultset.Dispose();

                // ID is selected but never written back by WriteResultset; the other columns match
                // the fields read in ReadResultset and written in WriteResultset.
                resultset = Sql.CreateUpdateableResultset(connection,
                    new Field[]{
						Schema.Shift.ID, 
						Schema.Shift.Code, 
						Schema.Shift.Description, 
						Schema.Shift.LocationID, 
						Schema.Shift.ShiftCategory_DefID, 
						Schema.Shift.StartTime, 
						Schema.Shift.Duration, 
						Schema.Shift.ApplicableDayMask, 
						Schema.Shift.UnpaidDuration, 
						Schema.Shift.ShortcutKey, 
						Schema.Shift.ForegroundColorValue, 
						Schema.Shift.BackgroundColorValue, 
						Schema.Shift.Notes, 
						Schema.Shift.AssociationDateOffset, 
						Schema.Shift.IsActive, 
						Schema.Shift.CustomInfoID, 
						Schema.Shift.DateCreated, 
						Schema.Shift.LastUpdated 
					});
            }
            return resultset;
        }

        /// <summary>
        /// Decides whether Read, ReadAll, Delete, Create and Update go through the cache or read
        /// the resultset directly.
        /// </summary>
        bool UseDictionary
        {
            get { return true; }
        }
        Dictionary<int, Shift> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the "
                    + "GetDictionary method was called.");
            }

            // The cache is rebuilt on the first call and again whenever the resultset is null or
            // closed; GetResultset then reopens it and every row is read once more.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, Shift>();

                ResultsetWrapper table = GetResultset(connection);
                bool found = table.ReadFirst();
                while (found)
                {
                    Shift shift = new Shift();
                    ReadResultset(shift, connection, table);
                    // Dictionary.Add throws on a repeated key, so two rows with the same ID stop
                    // the rebuild with an exception.
                    dictionary.Add(shift.ID, shift);

                    found = table.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Populates provided dictionary with all data read from provided
        /// table. Existing data is not ovewritten.
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="connection"></param>
        /// <param name="table"></param>
        internal void PopulateDictionary(Dictionary<int, Shift> dictionary, 
            ConnectionWrapper connection, DataTable table, 
            Dictionary<int, CustomInfo> dictionaryCustomInfo)
        {
            // Unlike GetDictionary, this reads caller-supplied rows and looks custom info up in
            // the given dictionary rather than reading it from the database.
            foreach (DataRow row in table.Rows)
            {
                Shift entity = new Shift();

				entity.ID = Sql.ReadInt(row, Schema.Shift.ID);
				entity.Code = Sql.ReadString(row, Schema.Shift.Code);
				entity.Description = Sql.ReadString(row, Schema.Shift.Description);
				// Only the location ID is carried; the Location is built from that ID alone.
				entity.Location = new Location(Sql.ReadInt(row, Schema.Shift.LocationID));
				entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Shift.ShiftCategory_DefID));
				entity.StartTime = Sql.ReadTime(row, Schema.Shift.StartTime);
				entity.Duration = Sql.ReadInt(row, Schema.Shift.Duration);
				entity.ApplicableDayMask = Sql.ReadInt(row, Schema.Shift.ApplicableDayMask);
				entity.UnpaidDuration = Sql.ReadInt(row, Schema.Shift.UnpaidDuration);
				entity.ShortcutKey = Sql.ReadString(row, Schema.Shift.ShortcutKey);
				entity.ForegroundColorValue = Sql.ReadInt(row, Schema.Shift.ForegroundColorValue);
				entity.BackgroundColorValue = Sql.ReadInt(row, Schema.Shift.BackgroundColorValue);
				entity.Notes = Sql.ReadString(row, Schema.Shift.Notes);
				entity.AssociationDateOffset = Sql.ReadInt(row, Schema.Shift.AssociationDateOffset);
				entity.IsActive = Sql.ReadBoolean(row, Schema.Shift.IsActive);
                // A custom info ID missing from the lookup gets a new empty CustomInfo instead of
                // a database read.
                entity.CustomInfo = dictionaryCustomInfo.ContainsKey(Sql.ReadInt(row, Schema.Shift.CustomInfoID))
                    ? dictionaryCustomInfo[Sql.ReadInt(row, Schema.Shift.CustomInfoID)] : new CustomInfo();
                entity.DateCreated = Sql.ReadDateTime(row, Schema.Shift.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.Shift.LastUpdated);
                entity.IsDirty = false;

                // The first shift seen for an ID wins; later rows with the same ID and entries
                // already in the dictionary are left as they were.
                if (!dictionary.ContainsKey(entity.ID))
                    dictionary.Add(entity.ID, entity);
            }
        }

        /// <summary>
        /// Populates provided shift with data contained in provided resultset.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="connection"></param>
        /// <param name="resultset"></param>
		void ReadResultset(Shift entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			// Reads whatever row the resultset is currently on, so the caller must have moved it
			// there with ReadFirst, ReadNext or SeekRecord.
			ArgumentValidation.CheckNull(resultset, "resultset");

			entity.ID = Sql.ReadInt(resultset, Schema.Shift.ID);
			entity.Code = Sql.ReadString(resultset, Schema.Shift.Code);
			entity.Description = Sql.ReadString(resultset, Schema.Shift.Description);
			entity.Location = new Location(Sql.ReadInt(resultset, Schema.Shift.LocationID));
			entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Shift.ShiftCategory_DefID));
			entity.StartTime = Sql.ReadTime(resultset, Schema.Shift.StartTime);
			entity.Duration = Sql.ReadInt(resultset, Schema.Shift.Duration);
			entity.ApplicableDayMask = Sql.ReadInt(resultset, Schema.Shift.ApplicableDayMask);
			entity.UnpaidDuration = Sql.ReadInt(resultset, Schema.Shift.UnpaidDuration);
			entity.ShortcutKey = Sql.ReadString(resultset, Schema.Shift.ShortcutKey);
			entity.ForegroundColorValue = Sql.ReadInt(resultset, Schema.Shift.ForegroundColorValue);
			entity.BackgroundColorValue = Sql.ReadInt(resultset, Schema.Shift.BackgroundColorValue);
			entity.Notes = Sql.ReadString(resultset, Schema.Shift.Notes);
			entity.AssociationDateOffset = Sql.ReadInt(resultset, Schema.Shift.AssociationDateOffset);
			entity.IsActive = Sql.ReadBoolean(resultset, Schema.Shift.IsActive);
            // Custom info is read from the database for each row, unlike PopulateDictionary's
            // lookup.
            entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Shift.CustomInfoID));
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.Shift.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.Shift.LastUpdated);
            entity.IsDirty = false;
		}

        /// <summary>
        /// Saves basic information about Shift to resultset.
        /// </summary>
        /// <param name="resultset"></param>
        /// <param name="entity"></param>
        void WriteResultset(ResultsetWrapper resultset, Shift entity)
        {
			Sql.Write(resultset, Schema.Shift.Code, entity.Code);
			Sql.Write(resultset, Schema.Shift.Description, entity.Description);
			// Location, ShiftCategory and CustomInfo are dereferenced here, so each must be
			// non-null before a save.
			Sql.Write(resultset, Schema.Shift.LocationID, entity.Location.ID);
			Sql.Write(resultset, Schema.Shift.ShiftCategory_DefID, entity.ShiftCategory.ID);
			Sql.Write(resultset, Schema.Shift.StartTime, entity.StartTime);
			Sql.Write(resultset, Schema.Shift.Duration, entity.Duration);
			Sql.Write(resultset, Schema.Shift.ApplicableDayMask, entity.ApplicableDayMask);
			Sql.Write(resultset, Schema.Shift.UnpaidDuration, entity.UnpaidDuration);
			Sql.Write(resultset, Schema.Shift.ShortcutKey, entity.ShortcutKey);
			Sql.Write(resultset, Schema.Shift.ForegroundColorValue, entity.ForegroundColorValue);
			Sql.Write(resultset, Schema.Shift.BackgroundColorValue, entity.BackgroundColorValue);
			Sql.Write(resultset, Schema.Shift.Notes, entity.Notes);
			Sql.Write(resultset, Schema.Shift.AssociationDateOffset, entity.AssociationDateOffset);
			Sql.Write(resultset, Schema.Shift.IsActive, entity.IsActive);
			Sql.Write(resultset, Schema.Shift.CustomInfoID, entity.CustomInfo.ID);
            // The creation time is written only for a new shift; the update time on every write.
            if (entity.ID == 0)
                Sql.Write(resultset, Schema.Shift.DateCreated, DateTime.Now);
            Sql.Write(resultset, Schema.Shift.LastUpdated, DateTime.Now);
        }

        /// <summary>
        /// Reads shift from database.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public Shift Read(ConnectionWrapper connection, int id)
        {
            Shift shift;
			if (UseDictionary)
			{
                Dictionary<int, Shift> dict = GetDictionary(connection);
                // An unknown ID yields a new Shift rather than null, so callers must check the
                // returned ID to tell a miss from a hit.
                if (dict.ContainsKey(id))
                {
                    // The clone's category and custom info are replaced by what their persistence
                    // classes return for the same IDs, and IsDirty is reset afterwards so the
                    // returned shift starts clean.
                    shift = dict[id].Clone();
                    shift.ShiftCategory = DefinitionPersistence.Instance.Read(connection, shift.ShiftCategory.ID);
                    shift.CustomInfo = CustomInfoPersistence.Instance.Read(connection, shift.CustomInfo.ID);
                    shift.IsDirty = false;
                }
                else
                    shift = new Shift();
			}
			else
			{
                ResultsetWrapper table = GetResultset(connection);
                shift = new Shift();
			    // On a failed seek the new, empty Shift is returned.
			    if (table.SeekRecord(id))
                {
            		ReadResultset(shift, connection, table);
                    shift.ShiftCategory = DefinitionPersistence.Instance.Read(connection, shift.ShiftCategory.ID);
                    shift.CustomInfo = CustomInfoPersistence.Instance.Read(connection, shift.CustomInfo.ID);
                	shift.IsDirty = false;
                }
			}
            return shift;
        }

        internal List<Shift> ReadAll(ConnectionWrapper connection)
        {
            List<Shift> shifts = new List<Shift>();

            // The order of the returned list follows the dictionary's enumeration, not any column.
            if (UseDictionary)
            {
                Dictionary<int, Shift> dict = GetDictionary(connection);
                foreach (Shift shift in dict.Values)
                {
                    // Each cached shift is cloned and its category and custom info read again, as
                    // in Read.
                    Shift cloned = shift.Clone();
                    cloned.ShiftCategory = DefinitionPersistence.Instance.Read(connection, cloned.ShiftCategory.ID);
                    cloned.CustomInfo = CustomInfoPersistence.Instance.Read(connection, cloned.CustomInfo.ID);
                    cloned.IsDirty = false;
                    shifts.Add(cloned);
                }
            }
            else
            {
                ResultsetWrapper table = GetResultset(connection);
                bool found = table.ReadFirst();
                while (found)
                {
                    Shift shift = new Shift();
                    ReadResultset(shift, connection, table);
                    shift.ShiftCategory = DefinitionPersistence.Instance.Read(connection, shift.ShiftCategory.ID);
                    shift.CustomInfo = CustomInfoPersistence.Instance.Read(connection, shift.CustomInfo.ID);
                    shift.IsDirty = false;
                    shifts.Add(shift);

                    found = table.ReadNext();
                }
            }

            return shifts;
        }

        /// <summary>
        /// Saves Shift to DB. Will save all child objects.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
		public bool Save(ConnectionWrapper connection, Shift entity)
		{
			// Any failed step turns success false and skips the later steps.
			bool success = true;

			// in case this was nested for save from another entity, the caller does
			// not know if this entity was dirty, and did not mark it for deletion.
			// next time we read this instance from persistence it will think it is
			// is not dirty any longer and not save the custom info
			if (!entity.MarkedForDeletion)
				success &= CustomInfoPersistence.Instance.Save(connection, entity.CustomInfo);

			// If saving the custom info fails, the shift row is not touched at all.
			if (success)
			{
				// Deletion wins over the other flags, and a shift with ID 0 is created even when
				// not dirty; an existing clean shift writes nothing and returns true. For example,
				// ID 0 with MarkedForDeletion set goes to Delete, never Create.
				if (entity.MarkedForDeletion)
					success &= Delete(connection, entity);
				else if (entity.ID == 0)
					success &= Create(connection, entity);
				else if (entity.IsDirty)
					success &= Update(connection, entity);
			}

			// having the record deleted is not reason enough to remove the children.
			// if they were saved for another entity they should not be deleted
			if (success && entity.MarkedForDeletion)
			{
				// Custom info is marked and saved for deletion only after the shift row was
				// deleted successfully.
				entity.CustomInfo.MarkedForDeletion = true;
				success &= CustomInfoPersistence.Instance.Save(connection, entity.CustomInfo);
			}
			
			return success;
		}

		/// <summary>
		/// Saves in list order and stops at the first failure; shifts saved before it stay saved,
		/// and the rest are not tried. An empty list returns true.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<Shift> entities)
		{
			bool success = true;
			foreach (Shift entity in entities)
			{
				success &= Save(connection, entity);
				if (!success)
					break;
			}
			return success;
		}

        /// <summary>
        /// Populates provided shift with data contained in provided DataRow 
        /// Will also populate child objects.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="connection"></param>
        /// <param name="row"></param>
		public void Populate(Shift entity, ConnectionWrapper connection, DataRow row)
		{
			// Reads the category and custom info from their persistence classes, and ends with
			// IsDirty false.
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.Shift.ID);
			entity.Code = Sql.ReadString(row, Schema.Shift.Code);
			entity.Description = Sql.ReadString(row, Schema.Shift.Description);
			entity.Location = new Location(Sql.ReadInt(row, Schema.Shift.LocationID));
			entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Shift.ShiftCategory_DefID));
			entity.StartTime = Sql.ReadTime(row, Schema.Shift.StartTime);
			entity.Duration = Sql.ReadInt(row, Schema.Shift.Duration);
			entity.ApplicableDayMask = Sql.ReadInt(row, Schema.Shift.ApplicableDayMask);
			entity.UnpaidDuration = Sql.ReadInt(row, Schema.Shift.UnpaidDuration);
			entity.ShortcutKey = Sql.ReadString(row, Schema.Shift.ShortcutKey);
			entity.ForegroundColorValue = Sql.ReadInt(row, Schema.Shift.ForegroundColorValue);
			entity.BackgroundColorValue = Sql.ReadInt(row, Schema.Shift.BackgroundColorValue);
			entity.Notes = Sql.ReadString(row, Schema.Shift.Notes);
			entity.AssociationDateOffset = Sql.ReadInt(row, Schema.Shift.AssociationDateOffset);
			entity.IsActive = Sql.ReadBoolean(row, Schema.Shift.IsActive);
            entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Shift.CustomInfoID));
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Shift.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Shift.LastUpdated);

			entity.IsDirty = false;
		}

        /// <summary>
        /// Location, ShiftCategory and CustomInfo are not assigned, so they keep whatever values
        /// the entity already had.
        /// </summary>
        internal void PopulateNoChildren(Shift entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.Shift.ID);
            entity.Code = Sql.ReadString(row, Schema.Shift.Code);
            entity.Description = Sql.ReadString(row, Schema.Shift.Description);
            entity.StartTime = Sql.ReadTime(row, Schema.Shift.StartTime);
            entity.Duration = Sql.ReadInt(row, Schema.Shift.Duration);
            entity.ApplicableDayMask = Sql.ReadInt(row, Schema.Shift.ApplicableDayMask);
            entity.UnpaidDuration = Sql.ReadInt(row, Schema.Shift.UnpaidDuration);
            entity.ShortcutKey = Sql.ReadString(row, Schema.Shift.ShortcutKey);
            entity.ForegroundColorValue = Sql.ReadInt(row, Schema.Shift.ForegroundColorValue);
            entity.BackgroundColorValue = Sql.ReadInt(row, Schema.Shift.BackgroundColorValue);
            entity.Notes = Sql.ReadString(row, Schema.Shift.Notes);
            entity.AssociationDateOffset = Sql.ReadInt(row, Schema.Shift.AssociationDateOffset);
            entity.IsActive = Sql.ReadBoolean(row, Schema.Shift.IsActive);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Shift.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Shift.LastUpdated);

            entity.IsDirty = false;
        }

        bool Delete(ConnectionWrapper connection, Shift entity)
        {
            // Starts true, so a shift whose ID is not found in the resultset counts as deleted and
            // the method returns true.
            bool success = true;
            ResultsetWrapper table = GetResultset(connection);
            if (table.SeekRecord(entity.ID))
            {
                success &= table.Delete();
                if (success && this.UseDictionary)
                {
                    // GetDictionary may rebuild the cache from the resultset here if it was
                    // closed; the entry is then removed from the rebuilt cache.
                    Dictionary<int, Shift> dict = GetDictionary(connection);
                    if (dict.ContainsKey(entity.ID))
                        dict.Remove(entity.ID);
                }
            }
            return success;
        }

        bool Create(ConnectionWrapper connection, Shift entity)
        {
            bool success = true;
            ResultsetWrapper table = GetResultset(connection);
            // A failed CreateNewRecord returns false before anything is written.
            success &= table.CreateNewRecord();
            if (success)
            {
                // Must run while entity.ID is still 0 so that WriteResultset also writes
                // DateCreated.
                WriteResultset(table, entity);
                // Overwritten by SaveNewRecord; the entity's ID changes only if that save
                // succeeds.
                int newID = 0;
                success &= table.SaveNewRecord(out newID);
                if (success)
                {
                    // A copy goes into the cache, so later edits by the caller do not change the
                    // cached shift.
                    entity.ID = newID;
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, Shift> dict = GetDictionary(connection);
                        // The guard keeps Add from throwing when a rebuild of the cache already
                        // picked up the new row.
                        if (!dict.ContainsKey(entity.ID))
                            dict.Add(entity.ID, entity.Clone());
                    }
                }
            }
            return success;
        }

        bool Update(ConnectionWrapper connection, Shift entity)
        {
            bool success = true;
            ResultsetWrapper table = GetResultset(connection);
            // If no row has this ID, nothing is written and false is returned.
            success &= table.SeekRecord(entity.ID);
            if (success)
            {
                WriteResultset(table, entity);
                // The entity stays dirty when the update fails, so a later Save tries again.
                success &= table.Update();
                if (success)
                {
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, Shift> dict = GetDictionary(connection);
                        if (dict.ContainsKey(entity.ID))
                            dict[entity.ID] = entity.Clone();
                        else
                        {
                            // Reached only after the database row was updated, when the cache has
                            // no entry for this ID.
                            ArgumentValidation.Fail(String.Format("Could not update Shift with ID={0} in dictionary.", entity.ID));
                        }
                    }
                }
            }
            return success;
        }

	}
}
