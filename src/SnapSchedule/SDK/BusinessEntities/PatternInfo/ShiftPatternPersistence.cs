/*
 * Caches the ShiftPattern table per thread and runs its reads and writes through one updateable
 * resultset. GetResultset opens that resultset lazily and reopens it once it has been closed.
 * GetDictionary loads every row into a dictionary keyed by ID and rebuilds it whenever the
 * resultset has been closed or replaced. Read and ReadAll answer from that dictionary and hand out
 * clones, so callers can change their copies without touching the cache. Save routes an entity to
 * Delete, Create or Update, and each of those writes through the resultset first and then mirrors
 * the change into the dictionary.
 */
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using System;
using System.Data;
using System.Data.Common;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.PatternInfo
{
	/// <summary>
	/// This is the Persistence class for ShiftPattern.
	/// It contains internal methods that are called in the course
	/// of normal transactions against the ShiftPattern.
	/// </summary>
	internal class ShiftPatternPersistence : BaseEntityPersistence
	{
		#region Private and protected variables

		/// <summary>
		/// Very useful item to hold the results of repeated persistence operations
		/// and dramatically reduce database access.
		/// </summary>
		private ResultsetWrapper resultset = null;

		/// <summary>
		/// Conditional optimization via dictionary.
		/// </summary>
		private Dictionary<int, ShiftPattern> dictionary = null;

		#endregion

		#region Singleton properties and methods

		/// <summary>
		/// Singleton control.
		/// </summary>
		[ThreadStatic]
		private static ShiftPatternPersistence instance;

		/// <summary>
		/// Return the singleton instance of this class.
		/// </summary>
		public static ShiftPatternPersistence Instance
		{
			get
			{
				// The backing field is ThreadStatic, so each thread builds its own instance here
				// and gets its own resultset and dictionary.
				if (instance == null)
				{
					instance = new ShiftPatternPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Kill the singleton instance of this class.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				// Only the reference is dropped; the cached resultset is not disposed here, and
				// the next Instance access on this thread starts with an empty cache.
				instance = null;
			}
		}

		#endregion

		#region Resultset handling

		/// <summary>
		/// Returns the resultset for this class.
		/// </summary>
		/// <param name="connection">The current database connection.</param>
		/// <returns>An updateable resultset object.</returns>
		private ResultsetWrapper GetResultset(ConnectionWrapper connection) 
		{
			// A closed resultset is replaced rather than reused, and GetDictionary takes that
			// replacement as its cue to reload the whole cache.
			if (resultset == null ||
				resultset.IsClosed)
			{
				if (resultset != null)
				{
					resultset.Dispose();
				}

				// This column list fixes which fields ReadResultset and WriteResultset can reach,
				// so a new ShiftPattern column has to be added here as well as in both of those
				// methods.
				resultset = Sql.CreateUpdateableResultset(
					connection,
					Schema.ShiftPattern.ID,
					Schema.ShiftPattern.Description,
					Schema.ShiftPattern.DayCount,
					Schema.ShiftPattern.PatternCount,
					Schema.ShiftPattern.Notes,
					Schema.ShiftPattern.DateCreated,
					Schema.ShiftPattern.LastUpdated);
			}

			return resultset;
		}

		#endregion

		#region Dictionary handling

		/// <summary>
		/// Indicate whether to use fast, but memory-intensive dictionary-caching strategy.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				// Because this is fixed at true, every read and save below goes through the
				// dictionary branch.
				return true;
			}
		}

		/// <summary>
		/// Returns the dictionary for this class.
		/// </summary>
		/// <param name="connection">The current database connection.</param>
		/// <returns>A strongly-typed dictionary object.</returns>
		private Dictionary<int, ShiftPattern> GetDictionary(ConnectionWrapper connection)
		{
			if (UseDictionary == false)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// This condition reads the field, before the local of the same name below shadows it.
			// The cache lives only as long as the resultset it was loaded from, so reopening the
			// resultset forces a full reload.
			if (resultset == null ||
				resultset.IsClosed ||
				dictionary == null)
			{
				dictionary = new Dictionary<int, ShiftPattern>();

				ResultsetWrapper resultset =
					GetResultset(connection);

				// ReadFirst returns false on an empty table, which leaves an empty dictionary that
				// is not null, and later calls reuse it while the resultset stays open.
				bool result = resultset.ReadFirst();
				while (result)
				{
					ShiftPattern entity = new ShiftPattern();
					ReadResultset(entity, connection, resultset);
					// Dictionary.Add throws on a repeated key, so two rows with the same ID stop
					// the load.
					dictionary.Add(
						entity.ID,
						entity);
					result = resultset.ReadNext();
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Fills a dictionary supplied by the caller from a DataTable and leaves this instance's
		/// own cache alone. The table must carry all seven ShiftPattern columns.
		/// </summary>
		internal void PopulateDictionary(
			Dictionary<int, ShiftPattern> dictionary,
			ConnectionWrapper connection,
			DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				ShiftPattern entity = new ShiftPattern();
				entity.ID = Sql.ReadInt(
					row,
					Schema.ShiftPattern.ID);
				entity.Description = Sql.ReadString(
					row,
					Schema.ShiftPattern.Description);
				entity.DayCount = Sql.ReadInt(
					row,
					Schema.ShiftPattern.DayCount);
				entity.PatternCount = Sql.ReadInt(
					row,
					Schema.ShiftPattern.PatternCount);
				entity.Notes = Sql.ReadString(
					row,
					Schema.ShiftPattern.Notes);
				entity.DateCreated = Sql.ReadDateTime(
					row,
					Schema.ShiftPattern.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(
					row,
					Schema.ShiftPattern.LastUpdated);

				entity.IsDirty = false;

				// When the table holds two rows with the same ID, the first row wins. For example,
				// rows with IDs 4, 7, 4 give two entries, and the entry for 4 comes from the first
				// of those rows.
				if (dictionary.ContainsKey(entity.ID) == false)
				{
					dictionary.Add(
						entity.ID,
						entity);
				}
			}
		}

		#endregion

		#region Persistence methods

		/// <summary>
		/// Copies the resultset's current row into the entity, so the caller must position the
		/// resultset first with ReadFirst, ReadNext or SeekRecord.
		/// </summary>
		private void ReadResultset(
			ShiftPattern entity,
			ConnectionWrapper connection,
			ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");

			entity.ID = Sql.ReadInt(
				resultset,
				Schema.ShiftPattern.ID);
			entity.Description = Sql.ReadString(
				resultset,
				Schema.ShiftPattern.Description);
			entity.DayCount = Sql.ReadInt(
				resultset,
				Schema.ShiftPattern.DayCount);
			entity.PatternCount = Sql.ReadInt(
				resultset,
				Schema.ShiftPattern.PatternCount);
			entity.Notes = Sql.ReadString(
				resultset,
				Schema.ShiftPattern.Notes);
			entity.DateCreated = Sql.ReadDateTime(
				resultset,
				Schema.ShiftPattern.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(
				resultset,
				Schema.ShiftPattern.LastUpdated);

			entity.IsDirty = false;
		}

		/// <summary>
		/// ID is never written here; for a new record it comes back from SaveNewRecord in Create.
		/// </summary>
		private void WriteResultset(
			ResultsetWrapper resultset,
			ShiftPattern entity)
		{
			Sql.Write(
				resultset,
				Schema.ShiftPattern.Description,
				entity.Description);
			Sql.Write(
				resultset,
				Schema.ShiftPattern.DayCount,
				entity.DayCount);
			Sql.Write(
				resultset,
				Schema.ShiftPattern.PatternCount,
				entity.PatternCount);
			Sql.Write(
				resultset,
				Schema.ShiftPattern.Notes,
				entity.Notes);
			// An ID of 0 marks an entity that has not been stored yet. DateCreated is therefore
			// stamped once, on insert, and kept as stored on later updates, while LastUpdated is
			// stamped on every write. Both use local time.
			if (entity.ID == 0)
				Sql.Write(
					resultset,
					Schema.ShiftPattern.DateCreated,
					DateTime.Now);
			Sql.Write(
				resultset,
				Schema.ShiftPattern.LastUpdated,
				DateTime.Now);
		}

		public ShiftPattern Read(
			ConnectionWrapper connection,
			int id)
		{
			ShiftPattern entity = null;

			if (UseDictionary)
			{
				Dictionary<int, ShiftPattern> dictionary =
					GetDictionary(connection);

				if (dictionary.ContainsKey(id))
				{
					// The clone stops the caller from editing the cached object in place, so a
					// change reaches the cache only through Save.
					entity = dictionary[id].Clone();
					entity.IsDirty = false;
				}
				else
				{
					// An unknown ID gives a freshly constructed ShiftPattern rather than null, so
					// callers have to inspect its fields to notice the miss.
					entity = new ShiftPattern();
				}
			}
			else
			{
				ResultsetWrapper resultset =
					GetResultset(connection);

				entity = new ShiftPattern();
				if (resultset.SeekRecord(id))
				{					
					ReadResultset(entity, connection, resultset);
					entity.IsDirty = false;
				}
			}

			return entity;
		}

		internal List<ShiftPattern> ReadAll(
			ConnectionWrapper connection)
		{
			List<ShiftPattern> entities = new List<ShiftPattern>();

			if (UseDictionary)
			{
				Dictionary<int, ShiftPattern> dictionary =
					GetDictionary(connection);

				// The list follows the dictionary's enumeration order, which is not guaranteed to
				// match ID order.
				foreach (ShiftPattern entity in dictionary.Values)
				{
					ShiftPattern newEntity = entity.Clone();
					newEntity.IsDirty = false;
					entities.Add(newEntity);
				}
			}
			else
			{
				ResultsetWrapper resultset =
					GetResultset(connection);

				bool result = resultset.ReadFirst();
				while (result)
				{
					ShiftPattern entity = new ShiftPattern();
					ReadResultset(entity, connection, resultset);
					entity.IsDirty = false;
					entities.Add(entity);
					result = resultset.ReadNext();
				}
			}

			return entities;
		}

		public bool Save(
			ConnectionWrapper connection,
			ShiftPattern entity)
		{
			bool success = true;

			if (success)
			{
				// Deletion is checked before create and update, so it takes precedence. An entity
				// that is neither new nor dirty falls through every branch and counts as saved
				// without any database work.
				if (entity.MarkedForDeletion)
				{
					success &= this.Delete(
						connection,
						entity);
				}
				else if (entity.ID == 0)
				{
					success &= this.Create(
						connection,
						entity);
				}
				else if (entity.IsDirty)
				{
					success &= Update(
						connection,
						entity);
				}
			}

			return success;
		}

		/// <summary>
		/// An empty list returns true.
		/// </summary>
		public bool BulkSave(
			ConnectionWrapper connection,
			List<ShiftPattern> entities)
		{
			bool success = true;

			foreach (ShiftPattern entity in entities)
			{
				success &= Save(
					connection,
					entity);
				// Saving stops at the first failure: later entities are not attempted, and
				// entities saved before it are not undone here.
				if (success == false)
				{
					break;
				}
			}

			return success;
		}

		/// <summary>
		/// Uses the same column mapping as PopulateDictionary but fills an existing entity, and the
		/// cache is not updated.
		/// </summary>
		public void Populate(
			ShiftPattern entity,
			ConnectionWrapper connection,
			DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(
				row,
				Schema.ShiftPattern.ID);
			entity.Description = Sql.ReadString(
				row,
				Schema.ShiftPattern.Description);
			entity.DayCount = Sql.ReadInt(
				row,
				Schema.ShiftPattern.DayCount);
			entity.PatternCount = Sql.ReadInt(
				row,
				Schema.ShiftPattern.PatternCount);
			entity.Notes = Sql.ReadString(
				row,
				Schema.ShiftPattern.Notes);
			entity.DateCreated = Sql.ReadDateTime(
				row,
				Schema.ShiftPattern.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(
				row,
				Schema.ShiftPattern.LastUpdated);

			entity.IsDirty = false;
		}
		
		private bool Delete(
			ConnectionWrapper connection,
			ShiftPattern entity)
		{
			bool success = true;

			ResultsetWrapper resultset =
				GetResultset(connection);

			// If no record has this ID, nothing is deleted and success stays true.
			if (resultset.SeekRecord(entity.ID))
			{
				success &= resultset.Delete();
				if (success)
				{
					// Update the dictionary
					if (UseDictionary)
					{
						Dictionary<int, ShiftPattern> dictionary =
							GetDictionary(connection);

						// The cache entry is removed only after the database delete has succeeded,
						// so the dictionary never drops a row that still exists.
						if (dictionary.ContainsKey(entity.ID))
						{
							dictionary.Remove(entity.ID);
						}
					}
				}
			}

			return success;
		}

		private bool Create(
			ConnectionWrapper connection,
			ShiftPattern entity)
		{
			bool success = true;

			ResultsetWrapper resultset =
				GetResultset(connection);

			// CreateNewRecord opens a pending row, WriteResultset fills it and SaveNewRecord
			// commits it; the steps must run in that order.
			success &= resultset.CreateNewRecord();

			if (success)
			{
				WriteResultset(
					resultset,
					entity);

				int id = 0;
				success &= resultset.SaveNewRecord(out id);
				if (success)
				{
					// The generated ID is copied back into the caller's entity, so a later Save on
					// the same object goes to Update instead of Create.
					entity.ID = id;
					entity.IsDirty = false;

					// Update the dictionary
					if (UseDictionary)
					{
						Dictionary<int, ShiftPattern> dictionary =
							GetDictionary(connection);

						// GetDictionary may have just reloaded from the resultset, in which case
						// the new row is already cached; this guard keeps Add from throwing on
						// that key.
						if (dictionary.ContainsKey(entity.ID) == false)
						{
							// The cache holds a clone of the caller's object here.
							dictionary.Add(
								entity.ID,
								entity.Clone());
						}
					}
				}
			}

			return success;
		}

		private bool Update(
			ConnectionWrapper connection,
			ShiftPattern entity)
		{
			bool success = true;

			ResultsetWrapper resultset =
				GetResultset(connection);					

			// A failed seek means no record has this ID, and Update returns false without writing
			// anything.
			success &= resultset.SeekRecord(entity.ID);

			if (success)
			{
				WriteResultset(
					resultset,
					entity);

				success &= resultset.Update();
				if (success)
				{
					entity.IsDirty = false;

					// Update the dictionary
					if (UseDictionary)
					{
						Dictionary<int, ShiftPattern> dictionary =
							GetDictionary(connection);

						if (dictionary.ContainsKey(entity.ID))
						{
							// The cache gets a clone, not the caller's object, so later edits by
							// the caller do not leak into it.
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							// A row that updated in the table but is missing from the cache counts
							// as an inconsistent cache and is reported through
							// ArgumentValidation.Fail.
							ArgumentValidation.Fail("Could not update ShiftPattern with ID={0} in dictionary.", entity.ID);
						}
					}
				}
			}

			return success;
		}

		#endregion

	}
}
