/*
 * Maps PunchEntry objects to and from one database table through an updateable resultset that each
 * thread's singleton opens lazily and reuses. Reads either seek one record by id or walk every
 * row, copying the thirteen columns into the entity and loading its punch reason through
 * DefinitionPersistence. Save chooses Delete, Create or Update from the entity's deletion mark,
 * zero ID and dirty flag, and BulkSave applies Save to a list. DataRow overloads fill entities
 * from tables that were already queried, with or without loading the reason.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedule.SDK;

using TORSATRA.SnapSchedule.SDK.BusinessEntities;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.Exceptions;
using TORSATRA.SnapSchedule.SDK.Schema;

#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// Persistence helper for PunchEntry, used through Instance so that each thread works with its
	/// own cursor and cache.
	/// </summary>
	internal class PunchEntryPersistence : BaseEntityPersistence
	{
		#region Constructors

		public PunchEntryPersistence()
		{ }

		#endregion

		#region Persistence members declarations

		/// <summary>
		/// Single cursor shared by every read and write on this instance, so a seek, delete or
		/// update moves the position the next call starts from.
		/// </summary>
		private ResultsetWrapper resultset = null;

		/// <summary>
		/// ThreadStatic gives each thread its own instance, and with it its own resultset and
		/// dictionary, created on that thread's first use of Instance.
		/// </summary>
		[ThreadStatic]
		private static PunchEntryPersistence instance;
		public static PunchEntryPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PunchEntryPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance, so that thread's next Instance call builds a
		/// new object with no resultset open.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		private Dictionary<int, PunchEntry> dictionary = null;

		#endregion

		#region Private members

		/// <summary>
		/// Opens the resultset on first use, or again once it has closed, and disposes the closed
		/// one before replacing it.
		/// </summary>
		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			if ((resultset == null) || (resultset.IsClosed))
			{
				if (resultset != null) resultset.Dispose();

				resultset = Sql.CreateUpdateableResultset(
					connection,
					new Field[]
					{
						Schema.PunchEntry.ID,
						Schema.PunchEntry.PunchID,
						Schema.PunchEntry.PunchTypeValue,
						Schema.PunchEntry.PunchDate,
						Schema.PunchEntry.DeviceIdentifier,
						Schema.PunchEntry.DeviceLatitude,
						Schema.PunchEntry.DeviceLongitude,
						Schema.PunchEntry.PunchReason_DefID,
						Schema.PunchEntry.Notes,
						Schema.PunchEntry.IsAdjusted,
						Schema.PunchEntry.DateOffset,
						Schema.PunchEntry.DateCreated,
						Schema.PunchEntry.LastUpdated
					});
			}
			return resultset;
		}

		/// <summary>
		/// Always false, so Read, ReadAll, Delete, Create and Update all take their resultset
		/// branches.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Fails at once while the flag is off; otherwise it rebuilds the cache from every row
		/// whenever the resultset is missing or closed or no cache exists yet.
		/// </summary>
		private Dictionary<int, PunchEntry> GetDictionary(ConnectionWrapper connection)
		{
			if (!UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			if ((resultset == null) || (resultset.IsClosed) || (dictionary == null))
			{
				dictionary = new Dictionary<int, PunchEntry>();

				ResultsetWrapper rs = GetResultset(connection);

				bool hasRows = rs.ReadFirst();
				while (hasRows)
				{
					PunchEntry entity = new PunchEntry();
					ReadResultset(entity, connection, rs);
					dictionary.Add(entity.ID, entity);

					hasRows = rs.ReadNext();
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Fills a dictionary the caller owns from an already queried table, making one
		/// DefinitionPersistence read per row for the reason. If two rows share an ID, the first
		/// one kept wins and later rows with that ID are skipped.
		/// </summary>
		internal void PopulateDictionary(
			Dictionary<int, PunchEntry> dictionary,
			ConnectionWrapper connection,
			DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				PunchEntry entity = new PunchEntry();
				entity.ID = Sql.ReadInt(row, Schema.PunchEntry.ID);
				entity.PunchID = Sql.ReadInt(row, Schema.PunchEntry.PunchID);
				entity.PunchTypeValue = Sql.ReadInt(row, Schema.PunchEntry.PunchTypeValue);
				entity.PunchDate = Sql.ReadDateTime(row, Schema.PunchEntry.PunchDate);
				entity.DeviceIdentifier = Sql.ReadString(row, Schema.PunchEntry.DeviceIdentifier);
				entity.DeviceLatitude = Sql.ReadDouble(row, Schema.PunchEntry.DeviceLatitude);
				entity.DeviceLongitude = Sql.ReadDouble(row, Schema.PunchEntry.DeviceLongitude);
				entity.PunchReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.PunchEntry.PunchReason_DefID));
				entity.Notes = Sql.ReadString(row, Schema.PunchEntry.Notes);
				entity.IsAdjusted = Sql.ReadBoolean(row, Schema.PunchEntry.IsAdjusted);
				entity.DateOffset = Sql.ReadInt(row, Schema.PunchEntry.DateOffset);
				entity.DateCreated = Sql.ReadDateTime(row, Schema.PunchEntry.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(row, Schema.PunchEntry.LastUpdated);

				entity.IsDirty = false;

				if (!dictionary.ContainsKey(entity.ID))
				{
					dictionary.Add(entity.ID, entity);
				}
			}
		}

		/// <summary>
		/// Copies whatever row the cursor is on, so the caller must position it first with
		/// SeekRecord, ReadFirst or ReadNext.
		/// </summary>
		private void ReadResultset(PunchEntry entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");

			entity.ID = Sql.ReadInt(resultset, Schema.PunchEntry.ID);
			entity.PunchID = Sql.ReadInt(resultset, Schema.PunchEntry.PunchID);
			entity.PunchTypeValue = Sql.ReadInt(resultset, Schema.PunchEntry.PunchTypeValue);
			entity.PunchDate = Sql.ReadDateTime(resultset, Schema.PunchEntry.PunchDate);
			entity.DeviceIdentifier = Sql.ReadString(resultset, Schema.PunchEntry.DeviceIdentifier);
			entity.DeviceLatitude = Sql.ReadDouble(resultset, Schema.PunchEntry.DeviceLatitude);
			entity.DeviceLongitude = Sql.ReadDouble(resultset, Schema.PunchEntry.DeviceLongitude);
			entity.PunchReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.PunchEntry.PunchReason_DefID));
			entity.Notes = Sql.ReadString(resultset, Schema.PunchEntry.Notes);
			entity.IsAdjusted = Sql.ReadBoolean(resultset, Schema.PunchEntry.IsAdjusted);
			entity.DateOffset = Sql.ReadInt(resultset, Schema.PunchEntry.DateOffset);
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.PunchEntry.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.PunchEntry.LastUpdated);

			entity.IsDirty = false;
		}

		/// <summary>
		/// The ID column is never written, because the database assigns it and Create reads it back
		/// from SaveNewRecord.
		/// </summary>
		private void WriteResultset(ResultsetWrapper resultset, PunchEntry entity)
		{
			Sql.Write(resultset, Schema.PunchEntry.PunchID, entity.PunchID);
			Sql.Write(resultset, Schema.PunchEntry.PunchTypeValue, entity.PunchTypeValue);
			Sql.Write(resultset, Schema.PunchEntry.PunchDate, entity.PunchDate);
			Sql.Write(resultset, Schema.PunchEntry.DeviceIdentifier, entity.DeviceIdentifier);
			Sql.Write(resultset, Schema.PunchEntry.DeviceLatitude, entity.DeviceLatitude);
			Sql.Write(resultset, Schema.PunchEntry.DeviceLongitude, entity.DeviceLongitude);
			// Needs a non-null PunchReason, since its ID is dereferenced here.
			Sql.Write(resultset, Schema.PunchEntry.PunchReason_DefID, entity.PunchReason.ID);
			Sql.Write(resultset, Schema.PunchEntry.Notes, entity.Notes);
			Sql.Write(resultset, Schema.PunchEntry.IsAdjusted, entity.IsAdjusted);
			Sql.Write(resultset, Schema.PunchEntry.DateOffset, entity.DateOffset);
			// DateCreated is stamped only for new entities (ID 0), so an update keeps the original
			// creation time, while LastUpdated is restamped on every write.
			if (entity.ID == 0)
			{
				Sql.Write(resultset, Schema.PunchEntry.DateCreated, DateTime.Now);
			}
			Sql.Write(resultset, Schema.PunchEntry.LastUpdated, DateTime.Now);
		}

		#endregion

		#region Public members

		/// <summary>
		/// When no record matches the id, this returns a fresh PunchEntry with ID 0 rather than
		/// null, so callers must test the ID to detect a miss.
		/// </summary>
		public PunchEntry Read(ConnectionWrapper connection, int id)
		{
			PunchEntry entity = null;

			if (UseDictionary)
			{
				Dictionary<int, PunchEntry> dictionary = GetDictionary(connection);

				if (dictionary.ContainsKey(id))
				{
					entity = dictionary[id].Clone();
					entity.PunchReason = DefinitionPersistence.Instance.Read(connection, entity.PunchReason.ID);
					entity.IsDirty = false;
				}
				else
				{
					entity = new PunchEntry();
				}
			}
			else
			{
				ResultsetWrapper rs = GetResultset(connection);
				entity = new PunchEntry();
				// SeekRecord both looks for the id and leaves the cursor on that row for
				// ReadResultset.
				if (rs.SeekRecord(id))
				{
					ReadResultset(entity, connection, rs);
					// Loads the reason a second time from the id just read, then clears the dirty
					// flag that this assignment may have set.
					entity.PunchReason = DefinitionPersistence.Instance.Read(connection, entity.PunchReason.ID);
					entity.IsDirty = false;
				}
			}
			return entity;
		}

		/// <summary>
		/// Builds new entities row by row from the first record, so the returned list is
		/// independent of the cursor.
		/// </summary>
		internal List<PunchEntry> ReadAll(ConnectionWrapper connection)
		{
			List<PunchEntry> collection = new List<PunchEntry>();

			if (UseDictionary)
			{
				Dictionary<int, PunchEntry> dictionary = GetDictionary(connection);

				foreach (PunchEntry entity in dictionary.Values)
				{
					PunchEntry clone = entity.Clone();
					clone.PunchReason = DefinitionPersistence.Instance.Read(connection, clone.PunchReason.ID);
					clone.IsDirty = false;

					collection.Add(clone);
				}
			}
			else
			{
				ResultsetWrapper rs = GetResultset(connection);
				bool hasRows = rs.ReadFirst();
				while (hasRows)
				{
					PunchEntry entity = new PunchEntry();
					ReadResultset(entity, connection, rs);
					entity.PunchReason = DefinitionPersistence.Instance.Read(connection, entity.PunchReason.ID);
					entity.IsDirty = false;

					collection.Add(entity);

					hasRows = rs.ReadNext();
				}
			}
			return collection;
		}

		/// <summary>
		/// Hands the call to the one-argument overload without consulting parents.
		/// </summary>
		internal List<PunchEntry> ReadAll(ConnectionWrapper connection, List<Punch> parents)
		{
			return ReadAll(connection);
		}

		/// <summary>
		/// Checks run in a fixed order: a deletion mark wins even when ID is 0, then ID 0 means
		/// insert, then only dirty entities are updated. For example, a clean entity with ID 7
		/// reaches none of the branches and returns true without touching the database.
		/// </summary>
		public bool Save(ConnectionWrapper connection, PunchEntry entity)
		{
			bool ok = true;
			if (ok)
			{
				if (entity.MarkedForDeletion)
				{
					ok &= Delete(connection, entity);
				}
				else if (entity.ID == 0)
				{
					ok &= Create(connection, entity);
				}
				else if (entity.IsDirty)
				{
					ok &= Update(connection, entity);
				}
			}
			return ok;
		}

		/// <summary>
		/// Stops at the first failed save. With three entities where the second fails, the third is
		/// never attempted and the result is false, and the first entity's write is not undone
		/// here.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<PunchEntry> entities)
		{
			bool ok = true;
			foreach (PunchEntry entity in entities)
			{
				ok &= Save(connection, entity);
				if (!ok)
				{
					break;
				}
			}
			return ok;
		}

		/// <summary>
		/// Unlike PopulateNoChildren, this calls DefinitionPersistence for the reason, so it needs
		/// a usable connection.
		/// </summary>
		public void Populate(PunchEntry entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.PunchEntry.ID);
			entity.PunchID = Sql.ReadInt(row, Schema.PunchEntry.PunchID);
			entity.PunchTypeValue = Sql.ReadInt(row, Schema.PunchEntry.PunchTypeValue);
			entity.PunchDate = Sql.ReadDateTime(row, Schema.PunchEntry.PunchDate);
			entity.DeviceIdentifier = Sql.ReadString(row, Schema.PunchEntry.DeviceIdentifier);
			entity.DeviceLatitude = Sql.ReadDouble(row, Schema.PunchEntry.DeviceLatitude);
			entity.DeviceLongitude = Sql.ReadDouble(row, Schema.PunchEntry.DeviceLongitude);
			entity.PunchReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.PunchEntry.PunchReason_DefID));
			entity.Notes = Sql.ReadString(row, Schema.PunchEntry.Notes);
			entity.IsAdjusted = Sql.ReadBoolean(row, Schema.PunchEntry.IsAdjusted);
			entity.DateOffset = Sql.ReadInt(row, Schema.PunchEntry.DateOffset);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.PunchEntry.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.PunchEntry.LastUpdated);

			entity.IsDirty = false;
		}

		/// <summary>
		/// Leaves PunchReason as it was and performs no database access, which is why no connection
		/// is taken.
		/// </summary>
		internal void PopulateNoChildren(PunchEntry entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.PunchEntry.ID);
			entity.PunchID = Sql.ReadInt(row, Schema.PunchEntry.PunchID);
			entity.PunchTypeValue = Sql.ReadInt(row, Schema.PunchEntry.PunchTypeValue);
			entity.PunchDate = Sql.ReadDateTime(row, Schema.PunchEntry.PunchDate);
			entity.DeviceIdentifier = Sql.ReadString(row, Schema.PunchEntry.DeviceIdentifier);
			entity.DeviceLatitude = Sql.ReadDouble(row, Schema.PunchEntry.DeviceLatitude);
			entity.DeviceLongitude = Sql.ReadDouble(row, Schema.PunchEntry.DeviceLongitude);
			entity.Notes = Sql.ReadString(row, Schema.PunchEntry.Notes);
			entity.IsAdjusted = Sql.ReadBoolean(row, Schema.PunchEntry.IsAdjusted);
			entity.DateOffset = Sql.ReadInt(row, Schema.PunchEntry.DateOffset);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.PunchEntry.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.PunchEntry.LastUpdated);

			entity.IsDirty = false;
		}

		#endregion

		#region Private members

		/// <summary>
		/// Returns true when no record has the entity's ID, because ok is changed only by an actual
		/// delete.
		/// </summary>
		private bool Delete(ConnectionWrapper connection, PunchEntry entity)
		{
			bool ok = true;
			ResultsetWrapper rs = GetResultset(connection);
			// With the flag off this is the only step before the row delete, so the entity object
			// itself keeps its ID and deletion mark.
			if (rs.SeekRecord(entity.ID))
			{
				ok &= rs.Delete();
				if (ok && UseDictionary)
				{
					Dictionary<int, PunchEntry> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(entity.ID))
					{
						dictionary.Remove(entity.ID);
					}
				}
			}
			return ok;
		}

		/// <summary>
		/// On success the entity receives the database-generated ID and is marked clean, so a
		/// second Save on it becomes a no-op until it changes.
		/// </summary>
		private bool Create(ConnectionWrapper connection, PunchEntry entity)
		{
			bool ok = true;
			ResultsetWrapper rs = GetResultset(connection);
			// CreateNewRecord must come before WriteResultset so the column writes land on the new
			// row and not the current one.
			ok &= rs.CreateNewRecord();
			if (ok)
			{
				WriteResultset(rs, entity);
				Int32 ID = 0;
				// SaveNewRecord yields the generated key through the out parameter, and the
				// entity's ID is changed only if the save reports success.
				ok &= rs.SaveNewRecord(out ID);
				if (ok)
				{
					entity.ID = ID;
					entity.IsDirty = false;

					if (UseDictionary)
					{
						Dictionary<int, PunchEntry> dictionary = GetDictionary(connection);
						if (!dictionary.ContainsKey(entity.ID))
						{
							dictionary.Add(entity.ID, entity.Clone());
						}
					}
				}
			}
			return ok;
		}

		/// <summary>
		/// Returns false without writing when the seek finds no row for the ID, which covers an
		/// entity whose record was deleted elsewhere.
		/// </summary>
		private bool Update(ConnectionWrapper connection, PunchEntry entity)
		{
			bool ok = true;
			ResultsetWrapper rs = GetResultset(connection);
			ok &= rs.SeekRecord(entity.ID);
			if (ok)
			{
				WriteResultset(rs, entity);
				// The dirty flag is cleared only after the row update succeeds, so a failed update
				// leaves the entity marked for another attempt.
				ok &= rs.Update();
				if (ok)
				{
					entity.IsDirty = false;

					if (UseDictionary)
					{
						Dictionary<int, PunchEntry> dictionary = GetDictionary(connection);
						if (dictionary.ContainsKey(entity.ID))
						{
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							// Reaching this branch means the cache has no entry for a row the
							// database just updated, so the call fails instead of adding one.
							ArgumentValidation.Fail(
								"Could not update PunchEntry with ID={0} in dictionary.",
								entity.ID);
						}
					}
				}
			}
			return ok;
		}


		#endregion
	}
}
