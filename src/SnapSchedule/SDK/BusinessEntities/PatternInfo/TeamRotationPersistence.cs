/*
 * Caches the TeamRotation table per thread and runs its reads and writes through one updateable
 * resultset, in the same shape as ShiftPatternPersistence. GetResultset opens the resultset lazily
 * and reopens it once it has been closed. GetDictionary loads every row into a dictionary keyed by
 * ID that is rebuilt whenever the resultset is replaced, and Read and ReadAll return clones of
 * those cached entries. Save picks Delete, Create or Update, each of which changes the database
 * first and then mirrors the result into the dictionary. A rotation refers to its shift pattern
 * only through the stored ShiftPatternID, wrapped in a new ShiftPattern object rather than one
 * read through ShiftPatternPersistence.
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
	/// This is the Persistence class for TeamRotation.
	/// It contains internal methods that are called in the course
	/// of normal transactions against the TeamRotation.
	/// </summary>
	internal class TeamRotationPersistence : BaseEntityPersistence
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
		private Dictionary<int, TeamRotation> dictionary = null;

		#endregion

		#region Singleton properties and methods

		/// <summary>
		/// Singleton control.
		/// </summary>
		[ThreadStatic]
		private static TeamRotationPersistence instance;

		/// <summary>
		/// Return the singleton instance of this class.
		/// </summary>
		public static TeamRotationPersistence Instance
		{
			get
			{
				// The backing field is ThreadStatic, so each thread creates its own instance here,
				// with its own resultset and dictionary.
				if (instance == null)
				{
					instance = new TeamRotationPersistence();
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
				// Clearing the reference does not dispose the cached resultset; the next Instance
				// access on this thread builds a fresh cache.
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
			// A closed resultset is disposed and replaced, and that replacement makes
			// GetDictionary reload on its next call.
			if (resultset == null ||
				resultset.IsClosed)
			{
				if (resultset != null)
				{
					resultset.Dispose();
				}

				// These eight columns bound what ReadResultset and WriteResultset can touch, so
				// adding a TeamRotation column means changing all three places.
				resultset = Sql.CreateUpdateableResultset(
					connection,
					Schema.TeamRotation.ID,
					Schema.TeamRotation.Description,
					Schema.TeamRotation.ShiftPatternID,
					Schema.TeamRotation.WeekStartDay,
					Schema.TeamRotation.RotationCount,
					Schema.TeamRotation.Notes,
					Schema.TeamRotation.DateCreated,
					Schema.TeamRotation.LastUpdated);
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
				// Because this always returns true, Read, ReadAll and the three save paths all
				// take the dictionary branch.
				return true;
			}
		}

		/// <summary>
		/// Returns the dictionary for this class.
		/// </summary>
		/// <param name="connection">The current database connection.</param>
		/// <returns>A strongly-typed dictionary object.</returns>
		private Dictionary<int, TeamRotation> GetDictionary(ConnectionWrapper connection)
		{
			if (UseDictionary == false)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// This condition tests the field, before the local below shadows it. A closed or
			// missing resultset discards the cache, so it is never served from a resultset that
			// has since been reopened.
			if (resultset == null ||
				resultset.IsClosed ||
				dictionary == null)
			{
				dictionary = new Dictionary<int, TeamRotation>();

				ResultsetWrapper resultset =
					GetResultset(connection);

				// For an empty table, ReadFirst returns false and the cache stays empty but not
				// null.
				bool result = resultset.ReadFirst();
				while (result)
				{
					TeamRotation entity = new TeamRotation();
					ReadResultset(entity, connection, resultset);
					// Add throws if two rows share an ID, which aborts the load.
					dictionary.Add(
						entity.ID,
						entity);
					result = resultset.ReadNext();
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Fills a caller-supplied dictionary from a DataTable without touching this instance's
		/// cache; the table needs every TeamRotation column, ShiftPatternID included.
		/// </summary>
		internal void PopulateDictionary(
			Dictionary<int, TeamRotation> dictionary,
			ConnectionWrapper connection,
			DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				TeamRotation entity = new TeamRotation();
				entity.ID = Sql.ReadInt(
					row,
					Schema.TeamRotation.ID);
				entity.Description = Sql.ReadString(
					row,
					Schema.TeamRotation.Description);
				// The shift pattern is built from its ID alone; none of its other fields are
				// loaded here.
				entity.ShiftPattern = new ShiftPattern(Sql.ReadInt(
					row,
					Schema.TeamRotation.ShiftPatternID));
				entity.WeekStartDay = Sql.ReadInt(
					row,
					Schema.TeamRotation.WeekStartDay);
				entity.RotationCount = Sql.ReadInt(
					row,
					Schema.TeamRotation.RotationCount);
				entity.Notes = Sql.ReadString(
					row,
					Schema.TeamRotation.Notes);
				entity.DateCreated = Sql.ReadDateTime(
					row,
					Schema.TeamRotation.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(
					row,
					Schema.TeamRotation.LastUpdated);

				entity.IsDirty = false;

				// On a repeated ID the first row is kept. For example, rows with IDs 2, 5, 2 give
				// two entries, and the entry for 2 comes from the first of those rows.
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
		/// Reads whichever row the resultset is positioned on, so the caller must call ReadFirst,
		/// ReadNext or SeekRecord first.
		/// </summary>
		private void ReadResultset(
			TeamRotation entity,
			ConnectionWrapper connection,
			ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");

			entity.ID = Sql.ReadInt(
				resultset,
				Schema.TeamRotation.ID);
			entity.Description = Sql.ReadString(
				resultset,
				Schema.TeamRotation.Description);
			// As in PopulateDictionary, the shift pattern is a new object built from
			// ShiftPatternID, so two rotations with the same pattern ID hold separate ShiftPattern
			// objects.
			entity.ShiftPattern = new ShiftPattern(Sql.ReadInt(
				resultset,
				Schema.TeamRotation.ShiftPatternID));
			entity.WeekStartDay = Sql.ReadInt(
				resultset,
				Schema.TeamRotation.WeekStartDay);
			entity.RotationCount = Sql.ReadInt(
				resultset,
				Schema.TeamRotation.RotationCount);
			entity.Notes = Sql.ReadString(
				resultset,
				Schema.TeamRotation.Notes);
			entity.DateCreated = Sql.ReadDateTime(
				resultset,
				Schema.TeamRotation.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(
				resultset,
				Schema.TeamRotation.LastUpdated);

			entity.IsDirty = false;
		}

		/// <summary>
		/// ID is not written here; for a new row, Create receives it from SaveNewRecord.
		/// </summary>
		private void WriteResultset(
			ResultsetWrapper resultset,
			TeamRotation entity)
		{
			Sql.Write(
				resultset,
				Schema.TeamRotation.Description,
				entity.Description);
			// Only the shift pattern's ID is stored, so entity.ShiftPattern must be set before
			// saving, or this line fails.
			Sql.Write(
				resultset,
				Schema.TeamRotation.ShiftPatternID,
				entity.ShiftPattern.ID);
			Sql.Write(
				resultset,
				Schema.TeamRotation.WeekStartDay,
				entity.WeekStartDay);
			Sql.Write(
				resultset,
				Schema.TeamRotation.RotationCount,
				entity.RotationCount);
			Sql.Write(
				resultset,
				Schema.TeamRotation.Notes,
				entity.Notes);
			// An ID of 0 means an insert, so DateCreated is stamped only then, while LastUpdated
			// is stamped on every write; both use local time.
			if (entity.ID == 0)
				Sql.Write(
					resultset,
					Schema.TeamRotation.DateCreated,
					DateTime.Now);
			Sql.Write(
				resultset,
				Schema.TeamRotation.LastUpdated,
				DateTime.Now);
		}

		public TeamRotation Read(
			ConnectionWrapper connection,
			int id)
		{
			TeamRotation entity = null;

			if (UseDictionary)
			{
				Dictionary<int, TeamRotation> dictionary =
					GetDictionary(connection);

				if (dictionary.ContainsKey(id))
				{
					// Handing out a clone keeps caller edits out of the cache until they go
					// through Save.
					entity = dictionary[id].Clone();
					entity.IsDirty = false;
				}
				else
				{
					// A missing ID gives a newly constructed TeamRotation rather than null.
					entity = new TeamRotation();
				}
			}
			else
			{
				ResultsetWrapper resultset =
					GetResultset(connection);

				entity = new TeamRotation();
				if (resultset.SeekRecord(id))
				{					
					ReadResultset(entity, connection, resultset);
					entity.IsDirty = false;
				}
			}

			return entity;
		}

		internal List<TeamRotation> ReadAll(
			ConnectionWrapper connection)
		{
			List<TeamRotation> entities = new List<TeamRotation>();

			if (UseDictionary)
			{
				Dictionary<int, TeamRotation> dictionary =
					GetDictionary(connection);

				// The order follows dictionary enumeration, which is not guaranteed to be sorted
				// by ID.
				foreach (TeamRotation entity in dictionary.Values)
				{
					TeamRotation newEntity = entity.Clone();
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
					TeamRotation entity = new TeamRotation();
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
			TeamRotation entity)
		{
			bool success = true;

			if (success)
			{
				// Deletion is checked first and wins over create and update. An entity that is
				// clean and already stored passes through unchanged, and Save returns true.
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

		public bool BulkSave(
			ConnectionWrapper connection,
			List<TeamRotation> entities)
		{
			bool success = true;

			foreach (TeamRotation entity in entities)
			{
				success &= Save(
					connection,
					entity);
				// The loop stops at the first failed save; earlier saves are not undone here, and
				// an empty list returns true.
				if (success == false)
				{
					break;
				}
			}

			return success;
		}

		/// <summary>
		/// Uses the same mapping as PopulateDictionary but fills an existing entity, and the cache
		/// is left as it was.
		/// </summary>
		public void Populate(
			TeamRotation entity,
			ConnectionWrapper connection,
			DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(
				row,
				Schema.TeamRotation.ID);
			entity.Description = Sql.ReadString(
				row,
				Schema.TeamRotation.Description);
			entity.ShiftPattern = new ShiftPattern(Sql.ReadInt(
				row,
				Schema.TeamRotation.ShiftPatternID));
			entity.WeekStartDay = Sql.ReadInt(
				row,
				Schema.TeamRotation.WeekStartDay);
			entity.RotationCount = Sql.ReadInt(
				row,
				Schema.TeamRotation.RotationCount);
			entity.Notes = Sql.ReadString(
				row,
				Schema.TeamRotation.Notes);
			entity.DateCreated = Sql.ReadDateTime(
				row,
				Schema.TeamRotation.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(
				row,
				Schema.TeamRotation.LastUpdated);

			entity.IsDirty = false;
		}

		/// <summary>
		/// Like Populate, but it never assigns ShiftPattern, so the entity keeps whatever
		/// ShiftPattern it already had. It also takes no connection.
		/// </summary>
		internal void PopulateNoChildren(
			TeamRotation entity,
			DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(
			row,
				Schema.TeamRotation.ID);
			entity.Description = Sql.ReadString(
			row,
				Schema.TeamRotation.Description);
			entity.WeekStartDay = Sql.ReadInt(
			row,
				Schema.TeamRotation.WeekStartDay);
			entity.RotationCount = Sql.ReadInt(
			row,
				Schema.TeamRotation.RotationCount);
			entity.Notes = Sql.ReadString(
			row,
				Schema.TeamRotation.Notes);
			entity.DateCreated = Sql.ReadDateTime(
			row,
				Schema.TeamRotation.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(
			row,
				Schema.TeamRotation.LastUpdated);
			entity.IsDirty = false;
		}
		
		private bool Delete(
			ConnectionWrapper connection,
			TeamRotation entity)
		{
			bool success = true;

			ResultsetWrapper resultset =
				GetResultset(connection);

			// When the seek fails, nothing is deleted and the method still returns true.
			if (resultset.SeekRecord(entity.ID))
			{
				success &= resultset.Delete();
				if (success)
				{
					// Update the dictionary
					if (UseDictionary)
					{
						Dictionary<int, TeamRotation> dictionary =
							GetDictionary(connection);

						// The cache is updated only after the database delete has succeeded.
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
			TeamRotation entity)
		{
			bool success = true;

			ResultsetWrapper resultset =
				GetResultset(connection);

			// CreateNewRecord, WriteResultset and SaveNewRecord must run in that order: open a
			// pending row, fill it, then commit it and receive its ID.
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
					// Storing the new ID on the caller's entity means the next Save of this object
					// goes to Update rather than inserting a second row.
					entity.ID = id;
					entity.IsDirty = false;

					// Update the dictionary
					if (UseDictionary)
					{
						Dictionary<int, TeamRotation> dictionary =
							GetDictionary(connection);

						// If GetDictionary has just reloaded, the new row is already present; this
						// check stops Add from throwing on the duplicate key.
						if (dictionary.ContainsKey(entity.ID) == false)
						{
							// The cache stores a clone of the caller's object here.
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
			TeamRotation entity)
		{
			bool success = true;

			ResultsetWrapper resultset =
				GetResultset(connection);					

			// If no row has this ID, the seek fails and Update returns false without writing.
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
						Dictionary<int, TeamRotation> dictionary =
							GetDictionary(connection);

						if (dictionary.ContainsKey(entity.ID))
						{
							// The cache holds a clone, so the caller's later changes to its own
							// object do not reach the cached entry.
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							// A row that updated in the table but is absent from the cache is
							// reported through ArgumentValidation.Fail as an inconsistent cache.
							ArgumentValidation.Fail("Could not update TeamRotation with ID={0} in dictionary.", entity.ID);
						}
					}
				}
			}

			return success;
		}

		#endregion

	}
}
