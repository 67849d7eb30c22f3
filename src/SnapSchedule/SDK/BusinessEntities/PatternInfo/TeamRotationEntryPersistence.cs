/*
 * Moves TeamRotationEntry objects between the TeamRotationEntry table and memory through one
 * updateable resultset per thread, and keeps a per-thread dictionary of every row keyed by ID. The
 * first read loads the whole table into that dictionary. Read and ReadAll then hand out clones,
 * each with its Team read again through DefinitionPersistence, so callers never hold the cached
 * objects. Save chooses Delete, Create or Update from the entity's deletion mark, ID and dirty
 * flag, and each of those writes through the resultset and then brings the cache in line.
 * PopulateDictionary, Populate and PopulateNoChildren build entities from DataTable rows instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.PatternInfo
{
	internal class TeamRotationEntryPersistence: BaseEntityPersistence
	{
		#region Private Instance Fields

		private ResultsetWrapper resultset = null;
		private Dictionary<int, TeamRotationEntry> dictionary = null;

		#endregion

		#region TheInstance

		/// <summary>
		/// ThreadStatic gives each thread its own instance, and with it its own resultset and
		/// cache. A field initializer would run only once, so the getter below does the lazy
		/// creation per thread.
		/// </summary>
		[ThreadStatic]
		private static TeamRotationEntryPersistence instance;
		public static TeamRotationEntryPersistence Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new TeamRotationEntryPersistence();
				}
				return instance;
			}
		}
		/// <summary>
		/// Drops only the calling thread's instance; the resultset it held is not disposed here.
		/// </summary>
		public static void KillInstance()
		{
			if(instance != null)
			{
				instance = null;
			}
		}

		#endregion

		#region ResultSet

		/// <summary>
		/// A closed resultset is disposed and replaced. The column list fixes which columns the
		/// reads and writes below can use.
		/// </summary>
		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			if(resultset == null || resultset.IsClosed)
			{
				if(resultset != null)
				{
					resultset.Dispose();
				}
				resultset = Sql.CreateUpdateableResultset(connection, Schema.TeamRotationEntry.ID
, Schema.TeamRotationEntry.TeamRotationID
, Schema.TeamRotationEntry.Team_DefID
, Schema.TeamRotationEntry.RotationNumber
, Schema.TeamRotationEntry.PatternNumber
, Schema.TeamRotationEntry.DateCreated
, Schema.TeamRotationEntry.LastUpdated
);
			}
			return resultset;
		}

		#endregion

		#region Dictionary

		/// <summary>
		/// Always true, so every read and write below goes through the cache.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return true;
			}
		}
		private Dictionary<int, TeamRotationEntry> GetDictionary(ConnectionWrapper connection)
		{
			if(!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// The cache is rebuilt from scratch whenever it is missing or the resultset field is
			// null or closed. Reopening the resultset therefore also discards all cached entries
			// and reloads every row.
			if(resultset == null || resultset.IsClosed || dictionary == null)
			{
				dictionary = new Dictionary<int, TeamRotationEntry>();

				// This local shadows the field. GetResultset also stores the reopened resultset in
				// the field, so the next call finds it open and reuses the cache.
				ResultsetWrapper resultset = this.GetResultset(connection);
				bool result = resultset.ReadFirst();
				while(result)
				{
					TeamRotationEntry entity = new TeamRotationEntry();
					this.ReadResultset(entity, connection, resultset);
					// Dictionary.Add throws if two rows carry the same ID.
					dictionary.Add(entity.ID, entity);
					result = resultset.ReadNext();
				}
			}
			return dictionary;
		}
		/// <summary>
		/// Fills the caller's dictionary from a DataTable rather than the resultset. A row whose ID
		/// is already present is skipped, so the first occurrence wins, and each row costs one
		/// DefinitionPersistence lookup for its Team.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, TeamRotationEntry> dictionary, ConnectionWrapper connection, DataTable table)
		{
			TeamRotationEntry entity;

			foreach (DataRow dataRow in table.Rows)
			{
				entity = new TeamRotationEntry();
				entity.ID = Sql.ReadInt(dataRow, Schema.TeamRotationEntry.ID);
				entity.TeamRotationID = Sql.ReadInt(dataRow, Schema.TeamRotationEntry.TeamRotationID);
				entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(dataRow, Schema.TeamRotationEntry.Team_DefID));
				entity.RotationNumber = Sql.ReadInt(dataRow, Schema.TeamRotationEntry.RotationNumber);
				entity.PatternNumber = Sql.ReadInt(dataRow, Schema.TeamRotationEntry.PatternNumber);
				entity.DateCreated = Sql.ReadDateTime(dataRow, Schema.TeamRotationEntry.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(dataRow, Schema.TeamRotationEntry.LastUpdated);
				// The setters above may have marked the entity dirty; clearing the flag makes a
				// freshly read entity look unchanged.
				entity.IsDirty = false;

				if(!dictionary.ContainsKey(entity.ID))
				{
					dictionary.Add(entity.ID, entity);
				}
			}
		}

		#endregion

		#region Resultset Read/Write

		private void ReadResultset(TeamRotationEntry entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");

			entity.ID = Sql.ReadInt(resultset, Schema.TeamRotationEntry.ID);
			entity.TeamRotationID = Sql.ReadInt(resultset, Schema.TeamRotationEntry.TeamRotationID);
			// The Team is resolved from its stored definition ID on every row read.
			entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.TeamRotationEntry.Team_DefID));
			entity.RotationNumber = Sql.ReadInt(resultset, Schema.TeamRotationEntry.RotationNumber);
			entity.PatternNumber = Sql.ReadInt(resultset, Schema.TeamRotationEntry.PatternNumber);
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.TeamRotationEntry.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.TeamRotationEntry.LastUpdated);

			entity.IsDirty = false;
		}

		/// <summary>
		/// ID is never written, because for a new row it comes back from SaveNewRecord. The
		/// entity's own timestamps are overwritten as a side effect of writing.
		/// </summary>
		private void WriteResultset(ResultsetWrapper resultset, TeamRotationEntry entity)
		{
			Sql.Write(resultset, Schema.TeamRotationEntry.TeamRotationID, entity.TeamRotationID);
			Sql.Write(resultset, Schema.TeamRotationEntry.Team_DefID, entity.Team.ID);
			Sql.Write(resultset, Schema.TeamRotationEntry.RotationNumber, entity.RotationNumber);
			Sql.Write(resultset, Schema.TeamRotationEntry.PatternNumber, entity.PatternNumber);
			DateTime now = DateTime.Now;
			// A new entity gets DateCreated and LastUpdated from the same now, so both are equal.
			// An existing one takes the DateCreated already on the current row, so any DateCreated
			// the caller set is ignored.
			if(entity.ID == 0)
			{
				entity.DateCreated = now;
				Sql.Write(resultset, Schema.TeamRotationEntry.DateCreated, now);
			}
			else
			{
				entity.DateCreated = Sql.ReadDateTime(resultset, Schema.TeamRotationEntry.DateCreated);
			}
			entity.LastUpdated = now;
			Sql.Write(resultset, Schema.TeamRotationEntry.LastUpdated, now);
		}
		#endregion

		#region Interface Support
		/// <summary>
		/// On a cache hit the caller gets a clone whose Team is read again, so edits to it do not
		/// reach the cache. On a miss the caller gets a new default TeamRotationEntry, never null;
		/// for example, Read(connection, 42) with no row 42 returns an empty entity.
		/// </summary>
		public TeamRotationEntry Read(ConnectionWrapper connection, int id)
		{
			TeamRotationEntry entity = null;
			if(this.UseDictionary)
			{
				Dictionary<int, TeamRotationEntry> dictionary = this.GetDictionary(connection);
				if(dictionary.ContainsKey(id))
				{
					entity = dictionary[id].Clone();
					entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
					entity.IsDirty = false;
				}
				else
				{
					entity = new TeamRotationEntry();
				}
			}
			else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
				entity = new TeamRotationEntry();
				if(resultset.SeekRecord(id))
				{
					this.ReadResultset(entity, connection, resultset);
					entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
					entity.IsDirty = false;
				}
			}
			return entity;
		}
		internal List<TeamRotationEntry> ReadAll(ConnectionWrapper connection)
		{
			List<TeamRotationEntry> list = new List<TeamRotationEntry>();
			// Same cloning as Read, once per cached entry; the list follows the dictionary's
			// enumeration order.
			if(this.UseDictionary)
			{
				Dictionary<int, TeamRotationEntry> dictionary = this.GetDictionary(connection);
				foreach(TeamRotationEntry entity in dictionary.Values)
				{
					TeamRotationEntry entityLocal = entity.Clone();
					entityLocal.Team = DefinitionPersistence.Instance.Read(connection, entityLocal.Team.ID);
					entityLocal.IsDirty = false;
					list.Add(entityLocal);
				}
			}
			else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
				bool result = resultset.ReadFirst();
				while(result)
				{
					TeamRotationEntry entity = new TeamRotationEntry();
					this.ReadResultset(entity, connection, resultset);
					entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
					entity.IsDirty = false;
					list.Add(entity);
					result = resultset.ReadNext();
				}
			}
			return list;
		}

		/// <summary>
		/// The parents list is not used; every entry is returned, whatever TeamRotation it belongs
		/// to.
		/// </summary>
		internal List<TeamRotationEntry> ReadAll(ConnectionWrapper connection, List<TeamRotation> parents)
		{
			return this.ReadAll(connection);
		}
		/// <summary>
		/// The deletion mark is checked first, so an entity with ID 0 that is marked for deletion
		/// goes to Delete, not Create. An existing entity that is not dirty is skipped and counts
		/// as success.
		/// </summary>
		public bool Save(ConnectionWrapper connection, TeamRotationEntry entity)
		{
			bool success = true;
			if(success)
			{
				if(entity.MarkedForDeletion)
				{
					success &= this.Delete(connection, entity);
				}
				else if(entity.ID == 0)
				{
					success &= this.Create(connection, entity);
				}
				else if(entity.IsDirty)
				{
					success &= this.Update(connection, entity);
				}
			}
			return success;
		}
		/// <summary>
		/// Stops at the first failed save and returns false. Entities saved before it stay saved,
		/// and an empty list returns true.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<TeamRotationEntry> entities)
		{
			bool success = true;
			foreach(TeamRotationEntry entity in entities)
			{
				success &= Save(connection, entity);
				if(!success)
				{
					break;
				}
			}
			return success;
		}
		public void Populate(TeamRotationEntry entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.TeamRotationEntry.ID);
			entity.TeamRotationID = Sql.ReadInt(row, Schema.TeamRotationEntry.TeamRotationID);
			entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.TeamRotationEntry.Team_DefID));
			entity.RotationNumber = Sql.ReadInt(row, Schema.TeamRotationEntry.RotationNumber);
			entity.PatternNumber = Sql.ReadInt(row, Schema.TeamRotationEntry.PatternNumber);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.TeamRotationEntry.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.TeamRotationEntry.LastUpdated);

			entity.IsDirty = false;
		}

		/// <summary>
		/// Same as Populate but leaves Team untouched and needs no connection.
		/// </summary>
		internal void PopulateNoChildren(TeamRotationEntry entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.TeamRotationEntry.ID);
			entity.TeamRotationID = Sql.ReadInt(row, Schema.TeamRotationEntry.TeamRotationID);
			entity.RotationNumber = Sql.ReadInt(row, Schema.TeamRotationEntry.RotationNumber);
			entity.PatternNumber = Sql.ReadInt(row, Schema.TeamRotationEntry.PatternNumber);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.TeamRotationEntry.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.TeamRotationEntry.LastUpdated);

			entity.IsDirty = false;
		}
		#endregion

		#region Private Methods
		private bool Delete(ConnectionWrapper connection, TeamRotationEntry entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			// If no row has this ID, the method still returns true and the cache is left as it is.
			if(resultset.SeekRecord(entity.ID))
			{
				success &= resultset.Delete();
				if(success)
				{
					if(this.UseDictionary)
					{
						Dictionary<int, TeamRotationEntry> dictionary = this.GetDictionary(connection);
						if(dictionary.ContainsKey(entity.ID))
						{
							dictionary.Remove(entity.ID);
						}
					}
				}
			}
			return success;
		}
		/// <summary>
		/// The order matters: CreateNewRecord, then write the columns, then SaveNewRecord, which
		/// yields the new ID. A clone of the caller's object goes into the cache, so later edits
		/// to it do not show in the cache until saved.
		/// </summary>
		private bool Create(ConnectionWrapper connection, TeamRotationEntry entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			success &= resultset.CreateNewRecord();
			if(success)
			{
				this.WriteResultset(resultset, entity);
				int newID;
				success &= resultset.SaveNewRecord(out newID);
				if(success)
				{
					entity.ID = newID;
					entity.IsDirty = false;
					if(this.UseDictionary)
					{
						Dictionary<int, TeamRotationEntry> dictionary = this.GetDictionary(connection);
						if(!dictionary.ContainsKey(entity.ID))
						{
							// The ContainsKey guard keeps Add from throwing if the new ID is
							// already cached.
							dictionary.Add(entity.ID, entity.Clone());
						}
					}
				}
			}
			return success;
		}
		/// <summary>
		/// If the seek fails, this returns false and writes nothing. On success the cached entry is
		/// replaced by a clone of the caller's object. A missing cache entry is reported through
		/// ArgumentValidation.Fail.
		/// </summary>
		private bool Update(ConnectionWrapper connection, TeamRotationEntry entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			success &= resultset.SeekRecord(entity.ID);
			if(success)
			{
				// The seek has positioned the resultset on this row, and WriteResultset relies on
				// that when it reads DateCreated back.
				this.WriteResultset(resultset, entity);
				success &= resultset.Update();
				if(success)
				{
					entity.IsDirty = false;
					if(this.UseDictionary)
					{
						Dictionary<int, TeamRotationEntry> dictionary = this.GetDictionary(connection);
						if(dictionary.ContainsKey(entity.ID))
						{
							dictionary[entity.ID]=entity.Clone();
						}
						else
						{
							ArgumentValidation.Fail("Could not update TeamRotationEntry with ID={0} in dictionary.", entity.ID);
						}
					}
				}
			}
			return success;
		}
		#endregion
	}
}
