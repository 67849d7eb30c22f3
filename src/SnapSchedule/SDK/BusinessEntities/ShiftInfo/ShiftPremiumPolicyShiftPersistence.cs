/*
 * Loads and saves the link rows between a shift premium policy and a shift through one updatable
 * resultset per thread, and keeps a per-thread cache of all rows keyed by ID. Reads return clones
 * from the cache. Save sends an entity to Delete, Create or Update, and each of these writes
 * through the resultset and then mirrors the change in the cache. The cache is rebuilt from the
 * whole table whenever the resultset is missing or closed, so the two fields must be changed
 * together.
 */
namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	//----------------------BEGIN CUSTOMER ACCESSIBLE CODE--------------------------
	using TORSATRA.Framework.SDK;
	using TORSATRA.Framework.SDK.Schema;
	using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
	using TORSATRA.SnapSchedule.SDK.Schema;
	using TORSATRA.SqlDriver.SDK;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Runtime.CompilerServices;

	//-----------------------END CUSTOMER ACCESSIBLE CODE---------------------------
	
	internal class ShiftPremiumPolicyShiftPersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Opened lazily by GetResultset and reused until it is found closed.
		/// </summary>
		ResultsetWrapper resultset;
		/// <summary>
		/// Holds this class's own copies; callers only ever receive clones.
		/// </summary>
		Dictionary<int, ShiftPremiumPolicyShift> dictionary;  // CACHE; ID/Entity

		/// <summary>
		/// Each thread gets its own instance, resultset and cache, so a row saved on one thread
		/// reaches another thread's cache only when that cache is rebuilt.
		/// </summary>
		[ThreadStatic]
		private static ShiftPremiumPolicyShiftPersistence instance;
		public static ShiftPremiumPolicyShiftPersistence Instance
		{
			get
			{
				// Because the field is per thread, creating the instance here needs no locking.
				if (instance == null)
				{
					instance = new ShiftPremiumPolicyShiftPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// This is to fix memory leaks in instances (DAL.NoConnection) where a connection is never passed.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null; // kill the instance; garbage collector will come along later and clean this instance up and free up memory
			}
		}

		ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			// A closed resultset is disposed and replaced. The connection is used only when a new
			// resultset is created, so an open one stays on the connection it was first made with.
			if (	(resultset == null) || (resultset.IsClosed)	)
			{
				if (resultset != null)
				{
					resultset.Dispose();
				}

				resultset = Sql.CreateUpdateableResultset(connection, new Field[] {Schema.ShiftPremiumPolicyShift.ID,
				Schema.ShiftPremiumPolicyShift.ShiftPremiumPolicyID,
				Schema.ShiftPremiumPolicyShift.ShiftID,
				Schema.ShiftPremiumPolicyShift.DateCreated,
				Schema.ShiftPremiumPolicyShift.LastUpdated});
			}
			return resultset;
		}

		/// <summary>
		/// Always true, so Read, ReadAll, Delete, Create and Update all go through the cache.
		/// </summary>
		bool UseDictionary
		{
			get
			{
				return true;
			}
		}

		Dictionary<int, ShiftPremiumPolicyShift> GetDictionary(ConnectionWrapper connection)
		{
			if (UseDictionary == false)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// if dictionary is null or resultset is closed, then we need to re-create the Dictionary
			if (
			(resultset == null)
			|| (resultset.IsClosed)
			|| (dictionary == null)
			)
			{
				// This is tested before GetResultset replaces a closed resultset, so a reopened
				// resultset always comes with a freshly loaded cache. A duplicate ID during the
				// load makes dictionary.Add throw ArgumentException.
				dictionary = new Dictionary<int, ShiftPremiumPolicyShift>();

				// create a new resultset because the dictionary needs to have all loaded records in memory
				ResultsetWrapper rs = GetResultset(connection);
				bool next = rs.ReadFirst();
				while (next)
				{
					ShiftPremiumPolicyShift cs = new ShiftPremiumPolicyShift();
					ReadResultset(cs, connection, rs);
					dictionary.Add(cs.ID, cs);
					next = rs.ReadNext();
				}
			}
			return dictionary;
		}

		// has a few cheats to do a faster row polling method instead of ReadResultset
		internal void PopulateDictionary(Dictionary<int, ShiftPremiumPolicyShift> dictionary, ConnectionWrapper connection, DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				ShiftPremiumPolicyShift cs = new ShiftPremiumPolicyShift();
				cs.ID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyShift.ID);
				cs.ShiftPremiumPolicyID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyShift.ShiftPremiumPolicyID);
				cs.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftPremiumPolicyShift.ShiftID));
				cs.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyShift.DateCreated);
				cs.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyShift.LastUpdated);
				cs.IsDirty = false;
				if (dictionary.ContainsKey(cs.ID) == false)
				{
					dictionary.Add(cs.ID, cs);
				}
			}
		}

		/// <summary>
		/// CheckNull only logs, so a null resultset still throws at the first read below.
		/// </summary>
		void ReadResultset(ShiftPremiumPolicyShift entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");

			entity.ID = Sql.ReadInt(resultset, Schema.ShiftPremiumPolicyShift.ID);
			entity.ShiftPremiumPolicyID = Sql.ReadInt(resultset, Schema.ShiftPremiumPolicyShift.ShiftPremiumPolicyID);
			entity.Shift = new Shift(Sql.ReadInt(resultset, Schema.ShiftPremiumPolicyShift.ShiftID));
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.ShiftPremiumPolicyShift.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.ShiftPremiumPolicyShift.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// ID is not written here; Create takes the new ID from SaveNewRecord instead.
		/// </summary>
		void WriteResultset(ResultsetWrapper resultset, ShiftPremiumPolicyShift entity)
		{
			Sql.Write(resultset, Schema.ShiftPremiumPolicyShift.ShiftPremiumPolicyID, entity.ShiftPremiumPolicyID);
			Sql.Write(resultset, Schema.ShiftPremiumPolicyShift.ShiftID, entity.Shift.ID);
			// DateCreated gets the current time on create only, LastUpdated on every write.
			if (entity.ID == 0)
				Sql.Write(resultset, Schema.ShiftPremiumPolicyShift.DateCreated, DateTime.Now);
			Sql.Write(resultset, Schema.ShiftPremiumPolicyShift.LastUpdated, DateTime.Now);
		}

		public ShiftPremiumPolicyShift Read(ConnectionWrapper connection, int id)
		{
			ShiftPremiumPolicyShift entity = null;

			if (UseDictionary)
			{
				Dictionary<int, ShiftPremiumPolicyShift> d = GetDictionary(connection);
				if (d.ContainsKey(id))
				{
					// The entity is cloned so that the caller's edits cannot change the cached
					// copy before a save.
					entity = d[id].Clone();
					entity.IsDirty = false;
				}
				else
				{
					entity = new ShiftPremiumPolicyShift(); // no error if we can't find it
				}
			}
			else
			{
				ResultsetWrapper rs = GetResultset(connection);
				entity = new ShiftPremiumPolicyShift();

				bool found = rs.SeekRecord(id);
				if (found)
				{
					ReadResultset(entity, connection, rs);
					// no need to put into dictionary, because we did a similar operation as the dictionary version:- ReadResultset
					entity.IsDirty = false;
				}
			}
			return entity;
		}

		internal List<ShiftPremiumPolicyShift> ReadAll(ConnectionWrapper connection)
		{
			List<ShiftPremiumPolicyShift> retVal = new List<ShiftPremiumPolicyShift>();

			if (UseDictionary)
			{
				Dictionary<int, ShiftPremiumPolicyShift> d = GetDictionary(connection);
				foreach (ShiftPremiumPolicyShift cs in d.Values)
				{
					// The list follows dictionary enumeration order, which is not guaranteed to be
					// ID order.
					ShiftPremiumPolicyShift c = cs.Clone();
					c.IsDirty = false;
					retVal.Add(c);
				}
			}
			else
			{
				ResultsetWrapper rs = GetResultset(connection);

				bool next = rs.ReadFirst();
				while (next)
				{
					ShiftPremiumPolicyShift entity = new ShiftPremiumPolicyShift();
					ReadResultset(entity, connection, rs);
					entity.IsDirty = false;
					retVal.Add(entity);
					next = rs.ReadNext();
				}
			}
			return retVal;
		}

		internal List<ShiftPremiumPolicyShift> ReadAll(ConnectionWrapper connection, List<ShiftPremiumPolicy> parents)
		{
			// Gives the same result as ReadAll(connection); the parents list is not read.
			return ReadAll(connection);
		}

		/// <summary>
		/// Deletion is checked first, so an entity with ID 0 that is marked for deletion goes to
		/// Delete rather than Create. An entity that is neither new nor dirty is left untouched and
		/// counts as success.
		/// </summary>
		public bool Save(ConnectionWrapper connection, ShiftPremiumPolicyShift entity)
		{
			bool result = true;
			if (result)
			{
				if (entity.MarkedForDeletion)
				{
					result &= this.Delete(connection, entity);
				}
				else if (entity.ID == 0)
				{
					result &= this.Create(connection, entity);                 
				}
				else if (entity.IsDirty)
				{
					result &= this.Update(connection, entity);
				}
			}
			return result;
		}

		public bool BulkSave(ConnectionWrapper connection, List<ShiftPremiumPolicyShift> entities)
		{
			bool success = true;
			foreach (ShiftPremiumPolicyShift entity in entities)
			{
				success &= this.Save(connection, entity);
				// Stops at the first failure; entities saved before it are not undone here, and
				// later ones are not attempted.
				if ( ! success ) break;
			}
			return success;
		}

		/// <summary>
		/// Mirrors ReadResultset but reads from a DataRow; the connection parameter is not read.
		/// </summary>
		public void Populate(ShiftPremiumPolicyShift entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyShift.ID);
			entity.ShiftPremiumPolicyID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyShift.ShiftPremiumPolicyID);
			entity.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftPremiumPolicyShift.ShiftID));
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyShift.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyShift.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Unlike Populate, this leaves entity.Shift as it already was.
		/// </summary>
		internal void PopulateNoChildren(ShiftPremiumPolicyShift entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyShift.ID);
			entity.ShiftPremiumPolicyID = Sql.ReadInt(row, Schema.ShiftPremiumPolicyShift.ShiftPremiumPolicyID);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyShift.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPremiumPolicyShift.LastUpdated);
			entity.IsDirty = false;
		}

		bool Delete(ConnectionWrapper connection, ShiftPremiumPolicyShift entity)
		{
			bool success = true;
			ResultsetWrapper rs = GetResultset(connection);
			bool found = rs.SeekRecord(entity.ID);
			// An ID with no record counts as success. The cache entry is removed only after the
			// database delete succeeds.
			if (found)
			{
				success &= rs.Delete();
				if (success && UseDictionary)
				{
					Dictionary<int, ShiftPremiumPolicyShift> d = GetDictionary(connection);
					if (d.ContainsKey(entity.ID))
					{
						d.Remove(entity.ID);
					}
				}
			}
			return success;
		}

		/// <summary>
		/// Example: a new entity with ID 0 gets a new record, WriteResultset stamps DateCreated
		/// because the ID is still 0, SaveNewRecord returns, say, 42, and a clone is cached under
		/// 42.
		/// </summary>
		bool Create(ConnectionWrapper connection, ShiftPremiumPolicyShift entity)
		{
			bool success = true;
			ResultsetWrapper rs = GetResultset(connection);

			// create a new record
			success &= rs.CreateNewRecord();
			if (success)
			{
				WriteResultset(rs, entity);

				int newid = 0;
				success &= rs.SaveNewRecord(out newid);
				// If the save fails, the entity keeps ID 0, so a later Save tries Create again.
				if (success)
				{
					entity.ID = newid;
					entity.IsDirty = false;

					if (UseDictionary)
					{
						Dictionary<int, ShiftPremiumPolicyShift> d = GetDictionary(connection);
						if (d.ContainsKey(entity.ID) == false)
						{
							// The cache keeps a clone of the caller's instance, so later edits to
							// it do not show up in Read results until it is saved.
							d.Add(entity.ID, entity.Clone());
						}
					}
				}
			}
			return success;
		}

		bool Update(ConnectionWrapper connection, ShiftPremiumPolicyShift entity)
		{
			bool success = true;

			ResultsetWrapper rs = GetResultset(connection);

			// An ID that cannot be found returns false without writing anything.
			success &= rs.SeekRecord(entity.ID);
			if (success)
			{
				WriteResultset(rs, entity);
				success &= rs.Update();

				if (success)
				{
					entity.IsDirty = false;

					if (UseDictionary)
					{
						Dictionary<int, ShiftPremiumPolicyShift> d = GetDictionary(connection);
						if (d.ContainsKey(entity.ID))
						{
							// A clone of the caller's instance replaces the cached one, as in
							// Create.
							d[entity.ID] = entity.Clone();
						}
						else
						{
							// Fail only logs the problem, so Update still returns true after a
							// successful database write.
							ArgumentValidation.Fail("Could not update ShiftPremiumPolicyShift with ID={0} in dictionary.",
							entity.ID);
						}
					}
				}
			}
			return success;
		}


	}
}
