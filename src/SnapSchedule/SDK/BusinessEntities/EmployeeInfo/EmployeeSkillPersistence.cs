/*
 * Loads, caches and saves EmployeeSkill records through one updatable resultset over the
 * EmployeeSkill table, with one persistence object per thread. GetResultset opens or reopens that
 * resultset. GetDictionary fills a cache keyed by ID with a full scan whenever the resultset is
 * missing or closed or no cache exists. Read and ReadAll hand out clones with Skill re-read
 * through DefinitionPersistence, so cached objects never reach callers. Save picks Delete, Create
 * or Update from the entity's state, and each of these updates the cache only after the database
 * change succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using EmployeeSkillTable = TORSATRA.SnapSchedule.SDK.Schema.EmployeeSkill;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
	// ========================================================================
	//   CLASS: EmployeeSkillPersistence
	// ========================================================================
	internal class EmployeeSkillPersistence : BaseEntityPersistence
	{
		/// <summary>
		/// ThreadStatic gives each thread its own instance, and with it its own resultset and
		/// cache. The null initializer runs only once, so every thread must go through the lazy
		/// getter below.
		/// </summary>
		[System.ThreadStatic()]
		private static EmployeeSkillPersistence instance = null;

		/// <summary>
		/// Forces the single instance of the class to be created and then returns it.
		/// </summary>
		public static EmployeeSkillPersistence Instance
		{
			get
			{
				// If the single instance of the class has not yet been created...
				if (null == instance)
				{
					instance = new EmployeeSkillPersistence();
				}

				// Return the single instance of the class.
				return instance;
			}
		}

		/// <summary>
		/// Forces the single instance of the class to be destroyed.
		/// </summary>
		public static void KillInstance()
		{
			// Clears only the calling thread's instance. The next Instance access starts over with
			// no resultset and no cache.
			if (null != instance)
			{
				instance = null;
			}
		}

		
		/// <summary>
		/// Shared by every read and write here. GetDictionary rebuilds the cache whenever it finds
		/// this null or closed.
		/// </summary>
		private ResultsetWrapper resultset = null;
		
		/// <summary>
		/// Returns the current resultset while it is open. Otherwise it disposes any closed one and
		/// opens a new updatable resultset over the six listed EmployeeSkill columns.
		/// </summary>
		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			if (this.resultset == null || this.resultset.IsClosed)
			{
				// Dispose of resultset object if it exists, regardless 
				// if it is open or closed.
				if (this.resultset != null)
				{
					this.resultset.Dispose();
				}

				// Create a new instance and return the resultset.
				this.resultset =
					Sql.CreateUpdateableResultset(
					connection,
					new Field[]{
									EmployeeSkillTable.ID,
									EmployeeSkillTable.EmployeeID,
									EmployeeSkillTable.Skill_DefID,
									EmployeeSkillTable.ExpirationDate,
									EmployeeSkillTable.DateCreated,
									EmployeeSkillTable.LastUpdated});
			}
			
			// Return the opened resultset.
			return this.resultset;
		}

		/// <summary>
		/// Cache keyed by ID that holds its own copies; Read and ReadAll clone out of it rather
		/// than returning its entries.
		/// </summary>
		private Dictionary<int, EmployeeSkill> dictionary = null;

		private bool UseDictionary
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the existing cache unless the resultset is null or closed or no cache exists. In
		/// that case it scans every row into a new dictionary, dropping all earlier entries.
		/// </summary>
		private Dictionary<int, EmployeeSkill> GetDictionary(ConnectionWrapper connection)
		{
			/*
			 * Contract:
			 * This function should only be called if this.UseDictionary is true.
			 */
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}
			
			if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null)
			{
				this.dictionary = new Dictionary<int, EmployeeSkill>();

				ResultsetWrapper resultset = this.GetResultset(connection);
				bool found = resultset.ReadFirst();

				while (found == true)
				{
					EmployeeSkill entity = new EmployeeSkill();
					this.ReadResultset(entity, connection, resultset);
					// Dictionary.Add throws ArgumentException on a repeated key, so the scan
					// relies on each ID appearing once in the table.
					this.dictionary.Add(entity.ID, entity);
					found = resultset.ReadNext();
				}
			}
			
			return this.dictionary;
		}


		/// <summary>
		/// Fills a caller-owned dictionary from DataTable rows and leaves the instance cache alone.
		/// Each Skill is loaded through DefinitionPersistence. A row whose ID is already present is
		/// skipped, so the first row wins: rows with IDs 5, 7, 5 leave two entries, and the entry
		/// for 5 comes from the first row.
		/// </summary>
		internal void PopulateDictionary(
			Dictionary<int, EmployeeSkill> dictionary,
			ConnectionWrapper connection,
			DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				EmployeeSkill entity = new EmployeeSkill();
				entity.ID = (int)Sql.ReadInt(row, EmployeeSkillTable.ID);
				entity.EmployeeID = (int)Sql.ReadInt(row, EmployeeSkillTable.EmployeeID);
				entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, EmployeeSkillTable.Skill_DefID));
				entity.ExpirationDate = (DateTime)Sql.ReadDateTime(row, EmployeeSkillTable.ExpirationDate);
				entity.DateCreated = (DateTime)Sql.ReadDateTime(row, EmployeeSkillTable.DateCreated);
				entity.LastUpdated = (DateTime)Sql.ReadDateTime(row, EmployeeSkillTable.LastUpdated);
				entity.IsDirty = false;
			
				if (!dictionary.ContainsKey(entity.ID))
				{
					dictionary.Add(entity.ID, entity);
				}
			}
		}


		/// <summary>
		/// Copies the row the resultset is currently on, loading Skill by its Skill_DefID. The
		/// caller must first position the resultset with ReadFirst, ReadNext or SeekRecord.
		/// </summary>
		private void ReadResultset(
			EmployeeSkill entity, 
			ConnectionWrapper connection,
			ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");
			entity.ID =(int)Sql.ReadInt(resultset, EmployeeSkillTable.ID);
			entity.EmployeeID =(int)Sql.ReadInt(resultset, EmployeeSkillTable.EmployeeID);
			entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, EmployeeSkillTable.Skill_DefID));
			entity.ExpirationDate =(DateTime)Sql.ReadDateTime(resultset, EmployeeSkillTable.ExpirationDate);
			entity.DateCreated =(DateTime)Sql.ReadDateTime(resultset, EmployeeSkillTable.DateCreated);
			entity.LastUpdated =(DateTime)Sql.ReadDateTime(resultset, EmployeeSkillTable.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// ID is never written because the database assigns it on insert. DateCreated is set to
		/// now only for a new entity, LastUpdated is set to now on every write, and the entity's own
		/// dates are not changed. Skill must not be null.
		/// </summary>
		private void WriteResultset(ResultsetWrapper resultset, EmployeeSkill entity)
		{
			Sql.Write(resultset, (EmployeeSkillTable.EmployeeID), entity.EmployeeID);
			Sql.Write(resultset, (EmployeeSkillTable.Skill_DefID), entity.Skill.ID);
			Sql.Write(resultset, (EmployeeSkillTable.ExpirationDate), entity.ExpirationDate);
			if (entity.ID == 0)
			{
				Sql.Write(resultset, (EmployeeSkillTable.DateCreated), DateTime.Now);
			}
			Sql.Write(resultset, (EmployeeSkillTable.LastUpdated), DateTime.Now);
		}
		
		/// <summary>
		/// Returns a clone of the cached entity, or a fresh EmployeeSkill when the ID is not found,
		/// never null. Without the cache it seeks the record directly and returns the unfilled new
		/// entity on a miss.
		/// </summary>
		public EmployeeSkill Read(
			ConnectionWrapper connection, 
			int id)
		{
			EmployeeSkill entity = null;

			if (this.UseDictionary)
			{
				Dictionary<int, EmployeeSkill> dictionary = this.GetDictionary(connection);
				
				if (dictionary.ContainsKey(id))
				{
					entity = dictionary[id].Clone();
					// Skill is re-read so the clone gets the Definition as DefinitionPersistence
					// returns it now, rather than the one stored with the cached entry.
					entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
					entity.IsDirty = false;
				}
				else
				{
					entity = new EmployeeSkill();
				}
			}
			else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
				entity = new EmployeeSkill();

				if (resultset.SeekRecord(id) == true)
				{
					this.ReadResultset(entity, connection, resultset);
					entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
					entity.IsDirty = false;
				}
			}
			
			return entity;
		}
		
		/// <summary>
		/// Builds a new list with one clone per cached entity, each with Skill re-read. An empty
		/// table yields an empty list.
		/// </summary>
		internal List<EmployeeSkill> ReadAll(ConnectionWrapper connection)
		{
			List<EmployeeSkill> list = new List<EmployeeSkill>();

			if (this.UseDictionary)
			{
				Dictionary<int, EmployeeSkill> dictionary = this.GetDictionary(connection);

				foreach (EmployeeSkill item in dictionary.Values)
				{
					EmployeeSkill entity = item.Clone();
					entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
					entity.IsDirty = false;
					list.Add(entity);
				}
			}
			else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
				bool found = resultset.ReadFirst();

				while (found == true)
				{
					EmployeeSkill entity = new EmployeeSkill();
					this.ReadResultset(entity, connection, resultset);
					entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
					entity.IsDirty = false;
					list.Add(entity);
					found = resultset.ReadNext();
				}
			}
			
			return list;
		}
		

		internal  List<EmployeeSkill> ReadAll(
			ConnectionWrapper connection,
			List<Employee> parents)
		{
			return this.ReadAll(connection);
		}
		
		/// <summary>
		/// Deletion is checked first, so an entity marked for deletion is deleted even when it is
		/// new or dirty. Otherwise ID 0 means create and a dirty entity is updated. A clean, saved
		/// entity is left alone and reports true.
		/// </summary>
		public bool Save(ConnectionWrapper connection, EmployeeSkill entity)
		{
			bool success = true;
			
			if (success == true)
			{
				if (entity.MarkedForDeletion == true)
				{
					success &= this.Delete(connection, entity);
				}
				else if (entity.ID == 0)
				{
					success &= this.Create(connection, entity);
				}
				else if (entity.IsDirty == true)
				{
					success &= this.Update(connection, entity);
				}
			}

			return success;
		}
		
		/// <summary>
		/// Saves in list order and stops at the first failure; earlier saves are not undone here.
		/// With three entities where the second fails, the third is never tried and false is
		/// returned. An empty list returns true.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<EmployeeSkill> entities)
		{
			bool success = true;

			foreach (EmployeeSkill entity in entities)
			{
				success &= this.Save(connection, entity);
				
				if (success == false)
				{
					break;
				}
			}
			
			return success;
		}

		public void Populate(
			EmployeeSkill entity,
			ConnectionWrapper connection,
			DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = (int)Sql.ReadInt(row, EmployeeSkillTable.ID);
			entity.EmployeeID = (int)Sql.ReadInt(row, EmployeeSkillTable.EmployeeID);
			entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, EmployeeSkillTable.Skill_DefID));
			entity.ExpirationDate = (DateTime)Sql.ReadDateTime(row, EmployeeSkillTable.ExpirationDate);
			entity.DateCreated = (DateTime)Sql.ReadDateTime(row, EmployeeSkillTable.DateCreated);
			entity.LastUpdated = (DateTime)Sql.ReadDateTime(row, EmployeeSkillTable.LastUpdated);
			entity.IsDirty = false;
		}


		internal void PopulateNoChildren(
			EmployeeSkill entity,
			DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = (int)Sql.ReadInt(row, EmployeeSkillTable.ID);
			entity.EmployeeID = (int)Sql.ReadInt(row, EmployeeSkillTable.EmployeeID);
			entity.ExpirationDate = (DateTime)Sql.ReadDateTime(row, EmployeeSkillTable.ExpirationDate);
			entity.DateCreated = (DateTime)Sql.ReadDateTime(row, EmployeeSkillTable.DateCreated);
			entity.LastUpdated = (DateTime)Sql.ReadDateTime(row, EmployeeSkillTable.LastUpdated);
			entity.IsDirty = false;
		}
		

		/// <summary>
		/// When no record has the entity's ID, nothing is deleted and true is returned. The cache
		/// entry is removed only after the database delete succeeds.
		/// </summary>
		private bool Delete(ConnectionWrapper connection, EmployeeSkill entity)
		{
			bool success = true;

			ResultsetWrapper resultset = this.GetResultset(connection);
			
			if (resultset.SeekRecord(entity.ID) == true)
			{
				success &= resultset.Delete();
				
				if (success == true && this.UseDictionary)
				{
					Dictionary<int, EmployeeSkill> dictionary = this.GetDictionary(connection);
				
					if (dictionary.ContainsKey(entity.ID))
					{
						dictionary.Remove(entity.ID);
					}
				}
			}
			return success;
		}
		
		/// <summary>
		/// WriteResultset runs while the entity's ID is still 0, which is what makes it stamp
		/// DateCreated. The database-assigned ID is then copied back before the entity is cached
		/// under it.
		/// </summary>
		private bool Create(ConnectionWrapper connection, EmployeeSkill entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			success &= resultset.CreateNewRecord();

			if (success == true)
			{
				this.WriteResultset(resultset, entity);
				int insertID;
				success &= resultset.SaveNewRecord(out insertID);

				if (success == true)
				{
					entity.ID = insertID;
					entity.IsDirty = false;

					if (this.UseDictionary)
					{
						Dictionary<int, EmployeeSkill> dictionary = this.GetDictionary(connection);
				
						if (!dictionary.ContainsKey(entity.ID))
						{
							// A clone of the caller's instance goes into the cache. Later changes
							// the caller makes to it do not show up in the cache until saved.
							dictionary.Add(entity.ID, entity.Clone());
						}
					}
				}
			}

			return success;
		}
		
		/// <summary>
		/// Seeking the ID first means an entity not in the table makes Update return false without
		/// writing. After a successful write the cached entry must already exist; if it does not,
		/// ArgumentValidation.Fail is called.
		/// </summary>
		private bool Update(ConnectionWrapper connection, EmployeeSkill entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			success &= resultset.SeekRecord(entity.ID);

			if (success == true)
			{
				this.WriteResultset(resultset, entity);
				success &= resultset.Update();

				if (success == true)
				{
					entity.IsDirty = false;

					if (this.UseDictionary)
					{
						Dictionary<int, EmployeeSkill> dictionary = this.GetDictionary(connection);
				
						if (dictionary.ContainsKey(entity.ID))
						{
							// The cached object is replaced by a clone of the caller's instance,
							// which shares no state with the caller.
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							ArgumentValidation.Fail("Could not update EmployeeSkill with ID={0} in dictionary.", entity.ID);
						}
					}
				}
			}

			return success;
		}
	}
}
