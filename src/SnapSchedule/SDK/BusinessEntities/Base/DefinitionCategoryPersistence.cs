/*
 * Loads DefinitionCategory records through an updateable resultset over six schema columns and
 * keeps a per-thread cache of them keyed by ID. Instance gives each thread its own object, so each
 * thread has its own resultset and cache; the cache is built on first use and rebuilt whenever the
 * resultset has been closed. Read and ReadAll return clones of cached entries. Save sends an
 * entity to Delete, Create or Update, each of which writes through the resultset first and only
 * then updates the cache.
 */
namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
	using System;
	using System.Collections.Generic;
	using System.Data;

	using TORSATRA.Framework.SDK;
	using TORSATRA.SqlDriver.SDK;
	using Schema = TORSATRA.SnapSchedule.SDK.Schema;

	/// <summary>
	/// Persistence class for DefinitionCategory entities.
	/// Reads and writes DefinitionCategory records to and from the database and keeps them cached.
	/// Note: This is an internal class - you should never call this directly.
	/// </summary>	
	internal class DefinitionCategoryPersistence : BaseEntityPersistence
	{
		private ResultsetWrapper resultset = null;
		private Dictionary<int, DefinitionCategory> dictionary;

		/// <summary>
		/// Each thread sees its own value of this field, so threads never share a resultset or a
		/// cache.
		/// </summary>
		[ThreadStatic]
		static DefinitionCategoryPersistence instance = null;

		public static DefinitionCategoryPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DefinitionCategoryPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Drops only the calling thread's reference; the next Instance call on that thread builds
		/// a new object, whose cache is loaded again on first use.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			// A closed resultset is disposed and replaced by a newly created one over the same
			// columns.
			if ((resultset == null) || (resultset.IsClosed == true))
			{
				if (resultset != null)
				{
					resultset.Dispose();
				}
				resultset = Sql.CreateUpdateableResultset(
					connection, Schema.DefinitionCategory.ID, 
					Schema.DefinitionCategory.Category, 
					Schema.DefinitionCategory.CategoryType, 
					Schema.DefinitionCategory.Description, 
					Schema.DefinitionCategory.DateCreated, 
					Schema.DefinitionCategory.LastUpdated);
			}
			return resultset;
		}

		bool UseDictionary
		{
			get 
			{ 
				return true; 
			}
		}

		private Dictionary<int, DefinitionCategory> GetDictionary(ConnectionWrapper connection)
		{
			if (UseDictionary == false)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// Checked before GetResultset is called, so a closed resultset causes both a reopen
			// and a full reload of the cache; Dictionary.Add throws if two rows share an ID.
			if ((resultset == null) || (resultset.IsClosed == true) || (dictionary == null))
			{
				dictionary = new Dictionary<int, DefinitionCategory>();			
				// This local hides the field but holds the same object that GetResultset has just
				// stored there.
				ResultsetWrapper resultset = GetResultset(connection);
				bool success = resultset.ReadFirst();
				while (success)
				{
					DefinitionCategory entity = new DefinitionCategory();
					ReadResultset(entity, connection, resultset);
					dictionary.Add(entity.ID, entity);
					success = resultset.ReadNext();
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Used by the FW to poulate its cache with records in the table.
		/// You should never have to call this function.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, DefinitionCategory> dictionary, ConnectionWrapper connection, DataTable table)
		{
			// Fills the caller's dictionary, not this object's cache; when an ID is already
			// present, the existing entry is kept and the row is skipped.
			foreach (DataRow row in table.Rows)
			{
				DefinitionCategory entity = new DefinitionCategory();
				entity.ID = Sql.ReadInt(row, Schema.DefinitionCategory.ID);
				entity.Category = Sql.ReadString(row, Schema.DefinitionCategory.Category);
				entity.CategoryType = Sql.ReadString(row, Schema.DefinitionCategory.CategoryType);
				entity.Description = Sql.ReadString(row, Schema.DefinitionCategory.Description);
				entity.DateCreated = Sql.ReadDateTime(row, Schema.DefinitionCategory.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(row, Schema.DefinitionCategory.LastUpdated);
				entity.IsDirty = false;
				if (!dictionary.ContainsKey(entity.ID))
				{
					dictionary.Add(entity.ID, entity);
				}
			}
		}

		/// <summary>
		/// Loads the database fields into the DefinitionCategory object.
		/// </summary>
		private void ReadResultset(DefinitionCategory entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");

			// Build the object from the record that was found.
			entity.ID = Sql.ReadInt(resultset, Schema.DefinitionCategory.ID);
			entity.Category = Sql.ReadString(resultset, Schema.DefinitionCategory.Category);
			entity.CategoryType = Sql.ReadString(resultset, Schema.DefinitionCategory.CategoryType);
			entity.Description = Sql.ReadString(resultset, Schema.DefinitionCategory.Description);
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.DefinitionCategory.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.DefinitionCategory.LastUpdated);
			entity.IsDirty = false;
		}
		
		/// <summary>
		/// Loads the DefinitionCategory object into the resultset!
		/// </summary>
		private void WriteResultset(ResultsetWrapper resultset, DefinitionCategory entity)
		{
			Sql.Write(resultset, Schema.DefinitionCategory.Category, entity.Category);
			Sql.Write(resultset, Schema.DefinitionCategory.CategoryType, entity.CategoryType);
			Sql.Write(resultset, Schema.DefinitionCategory.Description, entity.Description);
			// LastUpdated gets the current local time on every write; DateCreated only on create.
			// ID is never written: Create takes it from SaveNewRecord and Update finds
			// the row by ID.
			if (entity.ID == 0)
			{
				Sql.Write(resultset, Schema.DefinitionCategory.DateCreated, DateTime.Now);
			}
			Sql.Write(resultset, Schema.DefinitionCategory.LastUpdated, DateTime.Now);
		}

		public DefinitionCategory Read(ConnectionWrapper connection, int id)
		{
			DefinitionCategory entity = null;

			if (UseDictionary)
			{
				Dictionary<int, DefinitionCategory> dictionary = GetDictionary(connection);
				if (dictionary.ContainsKey(id))
				{
					// A clone is returned so the caller's edits cannot change the cached entry
					// before Save; an unknown ID gives a new, empty entity, never null.
					entity = dictionary[id].Clone();
					entity.IsDirty = false;
				}
				else
				{
					entity = new DefinitionCategory();
				}
			}
			else
			{
				ResultsetWrapper resultset = GetResultset(connection);
				entity = new DefinitionCategory();
				// On this path a failed seek likewise returns the new, unpopulated entity.
				if (resultset.SeekRecord(id))
				{
					ReadResultset(entity, connection, resultset);
					entity.IsDirty = false;
				}
			}
			return entity;
		}
		
		internal List<DefinitionCategory> ReadAll(ConnectionWrapper connection)
		{
			List<DefinitionCategory> entities = new List<DefinitionCategory>();
			
			if (UseDictionary)
			{
				Dictionary<int, DefinitionCategory> dictionary = GetDictionary(connection);
				// Each entry is cloned for the same reason as in Read; an empty table gives an
				// empty list.
				foreach (DefinitionCategory value in dictionary.Values)
				{
					DefinitionCategory entity = value.Clone();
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
					DefinitionCategory entity = new DefinitionCategory();
					ReadResultset(entity, connection, resultset);
					entity.IsDirty = false;
					entities.Add(entity);
					success = resultset.ReadNext();
				}
			}
			return entities;
		}

		public bool Save(ConnectionWrapper connection, DefinitionCategory entity)
		{
			bool success = true;
			if (success)
			{
				// Deletion is checked first, so a marked entity is deleted even if it is new or
				// dirty; an entity with a nonzero ID that is not dirty is skipped and counts as
				// success.
				if (entity.MarkedForDeletion)
				{
					success &= Delete(connection, entity);
				}
				else if (entity.ID == 0)
				{
					success &= Create(connection, entity);
				}
				else if (entity.IsDirty == true)
				{
					success &= Update(connection, entity);
				}
			}
			return success;
		}

		public bool BulkSave(ConnectionWrapper connection, List<DefinitionCategory> entities)
		{
			bool success = true;

			// Stops at the first failure; entities saved before it stay saved, and an empty list
			// returns true.
			foreach (DefinitionCategory entity in entities)
			{
				success &= Save(connection, entity);
				if (success == false)
				{
					break;
				}
			}
			return success;
		}

		/// <summary>
		/// Fills one given entity from a data row in the same way as PopulateDictionary, and leaves
		/// the cache alone.
		/// </summary>
		public void Populate(DefinitionCategory entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.DefinitionCategory.ID);
			entity.Category = Sql.ReadString(row, Schema.DefinitionCategory.Category);
			entity.CategoryType = Sql.ReadString(row, Schema.DefinitionCategory.CategoryType);
			entity.Description = Sql.ReadString(row, Schema.DefinitionCategory.Description);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.DefinitionCategory.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.DefinitionCategory.LastUpdated);
			entity.IsDirty = false;
		}

		bool Delete(ConnectionWrapper connection, DefinitionCategory entity)
		{
			bool success = true;
			ResultsetWrapper resultset = GetResultset(connection);
			// A record that is not found counts as success and leaves the cache untouched.
			if (resultset.SeekRecord(entity.ID))
			{
				success &= resultset.Delete();
				if (success && UseDictionary)
				{
					Dictionary<int, DefinitionCategory> dictionary = GetDictionary(connection);
					if (dictionary.ContainsKey(entity.ID))
					{
						dictionary.Remove(entity.ID);
					}
				}
			}
			return success; 
		}

		bool Create(ConnectionWrapper connection, DefinitionCategory entity)
		{
			bool success = true;
			ResultsetWrapper resultset = GetResultset(connection);
			// WriteResultset must run while entity.ID is still 0 so that DateCreated is written;
			// the entity's own DateCreated and LastUpdated are not updated with the times written
			// to the row.
			success &= resultset.CreateNewRecord();
			if (success)
			{
				WriteResultset(resultset, entity);
				int newid = 0;
				success &= resultset.SaveNewRecord(out newid);
				if (success)
				{
					entity.ID = newid;
					entity.IsDirty = false;
					if (UseDictionary)
					{
						Dictionary<int, DefinitionCategory> dictionary = GetDictionary(connection);
						// If no cache existed before this call, GetDictionary loads it now from
						// the resultset, which may already hold the new row, so the key check
						// prevents a duplicate Add.
						if (!dictionary.ContainsKey(entity.ID))
						{
							// A copy of the caller's object is cached. Later edits to it do not
							// show in the cache before they are saved.
							dictionary.Add(entity.ID, entity.Clone());
						}
					}				
				}
			}
			return success; 
		}         
		
		bool Update(ConnectionWrapper connection, DefinitionCategory entity)
		{
			bool success = true;
			ResultsetWrapper resultset = GetResultset(connection);
			// A missing record makes Update return false without writing anything.
			success &= resultset.SeekRecord(entity.ID);
			if (success)
			{
				WriteResultset(resultset, entity);
				success &= resultset.Update();
				if (success)
				{
					entity.IsDirty = false;
					if (UseDictionary)
					{
						Dictionary<int, DefinitionCategory> dictionary = GetDictionary(connection);
						if (dictionary.ContainsKey(entity.ID))
						{
							// The cached entry is replaced by a copy of the caller's object, in the
							// same way as in Create.
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							// Reached when the row was found and updated in the table but is
							// absent from this thread's cache.
							ArgumentValidation.Fail("Could not update DefinitionCategory with ID={0} in dictionary.", entity.ID);
						}							
					}				
				}				
			}
			return success; 
		}
	}

} // End namespace
