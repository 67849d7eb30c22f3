/*
 * Loads and stores Punch rows through one updatable resultset, which each thread's singleton opens
 * lazily and then reuses. Read seeks one row by ID and ReadAll walks every row, and both copy the
 * columns into Punch objects through ReadResultset. Save sends an entity to Delete, Create or
 * Update based on its deletion flag, ID and dirty flag, and all three write to the same cached
 * resultset. Populate, PopulateNoChildren and PopulateDictionary fill Punch objects from DataRow
 * data fetched by other queries, and a dictionary cache path is taken only when UseDictionary is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{

	#region Class: PunchPersistence

	/// <summary>
	/// Entity persistence class for the Punch entity.
	/// IMPORTANT: This is a singleton class
	/// </summary>
	internal class PunchPersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Cached resultset shared by every read and write of this instance; it stays open between
		/// calls and is replaced only when it is missing or closed.
		/// </summary>
		TORSATRA.SqlDriver.SDK.ResultsetWrapper resultset;
		
		/// <summary>
		/// Cache of Punch objects keyed by ID, filled by GetDictionary and kept in step by Create,
		/// Update and Delete when UseDictionary is true.
		/// </summary>
		private Dictionary<int, Punch> dictionary;
		
		#region Singleton Code

		/// <summary>
		/// Because of ThreadStatic each thread sees its own field, so Instance builds one
		/// PunchPersistence per thread and the cached resultset is not shared between threads.
		/// </summary>
		[ThreadStatic]
		private static PunchPersistence instance;
		
		public static PunchPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PunchPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Clears only the calling thread's instance; the next Instance call on that thread builds
		/// a new object with no cached resultset.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		#endregion

		/// <summary>
		/// The connection argument is used only when a new resultset has to be opened; while the
		/// cached one is open, later calls reuse it whatever connection they pass. A closed
		/// resultset is disposed before its replacement is created.
		/// </summary>
		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			if (this.resultset == null || this.resultset.IsClosed)
			{
				if (this.resultset != null)
				{
					this.resultset.Dispose();
				}

				this.resultset = Sql.CreateUpdateableResultset(connection,
				Schema.Punch.ID,
				Schema.Punch.ShiftID,
				Schema.Punch.EmployeeID,
				Schema.Punch.SnapshotAssignmentDate,
				Schema.Punch.SnapshotAssignmentStartTime,
				Schema.Punch.SnapshotAssignmentDuration,
				Schema.Punch.DateCreated,
				Schema.Punch.LastUpdated
				);
			}

			return this.resultset;
		}
	
		#region Dictionary approach using Entity objects

		/// <summary>
		/// Returns false, so Read, ReadAll, Create, Update and Delete all take their resultset
		/// branches and never reach GetDictionary.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Builds the ID-keyed cache by walking the whole resultset from its first row, and
		/// rebuilds it whenever the resultset is missing or closed so the cache matches what was
		/// read; two rows with the same ID would make Dictionary.Add throw.
		/// </summary>
		private Dictionary<int, Punch> GetDictionary(ConnectionWrapper connection)
		{
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null)
			{
				this.dictionary = new Dictionary<int, Punch>();
	
				ResultsetWrapper resultset = this.GetResultset(connection);
			
				bool read = resultset.ReadFirst();
				while (read)
				{
					Punch entity = new Punch();
					ReadResultset(
						entity, 
						connection, 
						resultset);

					this.dictionary.Add(entity.ID, entity);
					read = resultset.ReadNext();
				}
			}

			return this.dictionary;
		}


		/// <summary>
		/// Fills a dictionary the caller supplies from a DataTable; when two rows share an ID the
		/// first one is kept and the later ones are skipped. Shift and Employee are constructed
		/// from their ID columns only, and each entity is left with IsDirty false.
		/// </summary>
		internal void PopulateDictionary(
			Dictionary<int, Punch> dictionary, 
			ConnectionWrapper connection, 
			DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Punch entity = new Punch();

				entity.ID = Sql.ReadInt(row, Schema.Punch.ID);
				
				entity.Shift = new Shift(Sql.ReadInt(row, Schema.Punch.ShiftID));
				
				entity.Employee = new TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee(Sql.ReadInt(row, Schema.Punch.EmployeeID));
				
				entity.SnapshotAssignmentDate = Sql.ReadDateTime(row, Schema.Punch.SnapshotAssignmentDate);
				
				entity.SnapshotAssignmentStartTime = Sql.ReadTime(row, Schema.Punch.SnapshotAssignmentStartTime);
				
				entity.SnapshotAssignmentDuration = Sql.ReadInt(row, Schema.Punch.SnapshotAssignmentDuration);
				
				entity.DateCreated = Sql.ReadDateTime(row, Schema.Punch.DateCreated);
				
				entity.LastUpdated = Sql.ReadDateTime(row, Schema.Punch.LastUpdated);
				

				entity.IsDirty = false;
				if (!dictionary.ContainsKey(entity.ID))
				{
					dictionary.Add(entity.ID, entity);
				}
			}

		}
	

		#endregion

		#region Low Level Persistence API

		
		/// <summary>
		/// Copies the row the resultset is currently positioned on, so the caller must first move
		/// to a row with SeekRecord, ReadFirst or ReadNext.
		/// </summary>
		private void ReadResultset(Punch entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");
			
			entity.ID = Sql.ReadInt(resultset, Schema.Punch.ID);
			
			entity.Shift = new Shift(Sql.ReadInt(resultset, Schema.Punch.ShiftID));
			
			entity.Employee = new TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee(Sql.ReadInt(resultset, Schema.Punch.EmployeeID));
			
			entity.SnapshotAssignmentDate = Sql.ReadDateTime(resultset, Schema.Punch.SnapshotAssignmentDate);
			
			entity.SnapshotAssignmentStartTime = Sql.ReadTime(resultset, Schema.Punch.SnapshotAssignmentStartTime);
			
			entity.SnapshotAssignmentDuration = Sql.ReadInt(resultset, Schema.Punch.SnapshotAssignmentDuration);
			
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.Punch.DateCreated);
			
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.Punch.LastUpdated);
			

			entity.IsDirty = false;
		}


		/// <summary>
		/// ID is not written because SaveNewRecord assigns it on insert. The entity's DateCreated
		/// and LastUpdated are ignored. DateCreated gets the local DateTime.Now only on insert, and
		/// LastUpdated gets it at every write.
		/// Shift and Employee must be non-null.
		/// </summary>
		private void WriteResultset(ResultsetWrapper resultset, Punch entity)
		{
			Sql.Write(resultset, Schema.Punch.ShiftID, entity.Shift.ID);
			
			Sql.Write(resultset, Schema.Punch.EmployeeID, entity.Employee.ID);
			
			Sql.Write(resultset, Schema.Punch.SnapshotAssignmentDate, entity.SnapshotAssignmentDate);
			
			Sql.Write(resultset, Schema.Punch.SnapshotAssignmentStartTime, entity.SnapshotAssignmentStartTime);
			
			Sql.Write(resultset, Schema.Punch.SnapshotAssignmentDuration, entity.SnapshotAssignmentDuration);
			
			// Create calls this before SaveNewRecord assigns the ID, so its entity still has ID 0;
			// Update passes a saved entity, so the stored DateCreated is not overwritten.
			if (entity.ID == 0)
			{
				Sql.Write(resultset, Schema.Punch.DateCreated, DateTime.Now);
			}
			
			Sql.Write(resultset, Schema.Punch.LastUpdated, DateTime.Now);
			
		}

		/// <summary>
		/// Data Agile: Reads Punch from the database.
		/// If the object cannot be read from the database an empty instance is returned.
		/// </summary>
		
		public Punch Read(ConnectionWrapper connection, int id)
		{
			Punch entity = null;

			#region UseDictionary Code

			if (this.UseDictionary)
			{
				Dictionary<int, Punch> dictionary = this.GetDictionary(connection);

				if (dictionary.ContainsKey(id))
				{
					entity = dictionary[id].Clone();
					
					entity.IsDirty = false;
				}
				else
				{
					entity = new Punch();
				}
			}

			#endregion

			else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
					
				entity = new Punch();

				if (resultset.SeekRecord(id))
				{
					this.ReadResultset(
						entity, 
						connection, 
						resultset);

					entity.IsDirty = false;
				}
			}

			return entity;
		}
		internal List<Punch> ReadAll(ConnectionWrapper connection)
		{
			List<Punch> entities = new List<Punch>();
			
			#region UseDictionary Code
			
			if (this.UseDictionary)
			{
				Dictionary<int, Punch> dictionary = this.GetDictionary(connection);

				foreach (Punch e in dictionary.Values)
				{
					Punch entity = e.Clone();
					entity.IsDirty = false;
					entities.Add(entity);
				}	
			}

			#endregion

			else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
					
			
				// On an empty table ReadFirst returns false and an empty list is returned;
				// otherwise ReadNext moves forward until it reports no more rows.
				bool read = resultset.ReadFirst();
				while (read)
				{
					Punch entity = new Punch();
					this.ReadResultset(
						entity, 
						connection, 
						resultset);

					entity.IsDirty = false;
					entities.Add(entity);
					read = resultset.ReadNext();
		
				}

			}

			return entities;
		}

		/// <summary>
		/// Deletion is checked first, so an entity marked for deletion goes to Delete even when its
		/// ID is 0. Otherwise ID 0 means insert, and a saved entity is updated only when IsDirty is
		/// set; a clean saved entity is left alone and the method returns true.
		/// </summary>
		public bool Save(ConnectionWrapper connection, Punch entity)
		{
			bool success = true;

			if (success)
			{
				if (entity.MarkedForDeletion)
				{
					success &= Delete(connection, entity);
				}
				else if (entity.ID == 0)
				{
					success &= Create(connection, entity);
				}
				else if (entity.IsDirty)
				{
					success &= Update(connection, entity);
				}
			}

			return success;
		}

		/// <summary>
		/// Saves the entities in list order and stops at the first failure, returning false; later
		/// entities are not attempted and earlier ones are not undone here. An empty list returns
		/// true.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<Punch> entities)
		{
			bool success = true;
			foreach (Punch entity in entities)
			{
				success &= Save(connection, entity);
				if (!success)
				{
					break;
				}
			}

			return success;
		}

		/// <summary>
		/// Uses the same column mapping as ReadResultset but reads from a DataRow, which must not
		/// be null.
		/// </summary>
		public void Populate(Punch entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.Punch.ID);
			
			entity.Shift = new Shift(Sql.ReadInt(row, Schema.Punch.ShiftID));
			
			entity.Employee = new TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee(Sql.ReadInt(row, Schema.Punch.EmployeeID));
			
			entity.SnapshotAssignmentDate = Sql.ReadDateTime(row, Schema.Punch.SnapshotAssignmentDate);
			
			entity.SnapshotAssignmentStartTime = Sql.ReadTime(row, Schema.Punch.SnapshotAssignmentStartTime);
			
			entity.SnapshotAssignmentDuration = Sql.ReadInt(row, Schema.Punch.SnapshotAssignmentDuration);
			
			entity.DateCreated = Sql.ReadDateTime(row, Schema.Punch.DateCreated);
			
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.Punch.LastUpdated);
			

			entity.IsDirty = false;

		}
		/// <summary>
		/// Like Populate, but Shift and Employee are left as they already are on the entity, so
		/// only the ID and scalar columns are set.
		/// </summary>
		internal void PopulateNoChildren(Punch entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");

			entity.ID = Sql.ReadInt(row, Schema.Punch.ID);
			
			entity.SnapshotAssignmentDate = Sql.ReadDateTime(row, Schema.Punch.SnapshotAssignmentDate);
			
			entity.SnapshotAssignmentStartTime = Sql.ReadTime(row, Schema.Punch.SnapshotAssignmentStartTime);
			
			entity.SnapshotAssignmentDuration = Sql.ReadInt(row, Schema.Punch.SnapshotAssignmentDuration);
			
			entity.DateCreated = Sql.ReadDateTime(row, Schema.Punch.DateCreated);
			
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.Punch.LastUpdated);
			

			entity.IsDirty = false;

		}
		private bool Delete(ConnectionWrapper connection, Punch entity)
		{
			bool success = true;

			ResultsetWrapper resultset = GetResultset(connection); 
			
			// A record that is not found counts as already gone: nothing is deleted and the method
			// still returns true.
			if (resultset.SeekRecord(entity.ID))
			{
				success &= resultset.Delete();

				#region UseDictionary Code

				if (success && this.UseDictionary)
				{
					Dictionary<int, Punch> dictionary = this.GetDictionary(connection);

					if (dictionary.ContainsKey(entity.ID))
					{
						dictionary.Remove(entity.ID);
					}
				}

				#endregion
			}

			return success;

		
		}

		private bool Create(ConnectionWrapper connection, Punch entity)
		{
			bool success = true;

			ResultsetWrapper resultset = GetResultset(connection); 
			
			// CreateNewRecord starts a pending row, WriteResultset fills it, and SaveNewRecord
			// stores it and hands back the ID the database assigned.
			success &= resultset.CreateNewRecord();

			if (success)
			{
				WriteResultset(resultset, entity);

				int newIndex = 0;
				success &= resultset.SaveNewRecord(out newIndex);

				if (success)
				{
					entity.ID = newIndex;

					entity.IsDirty = false;

					#region UseDictionary Code

				if (this.UseDictionary)
				{
						Dictionary<int, Punch> dictionary = this.GetDictionary(connection);
						if (!dictionary.ContainsKey(entity.ID))
						{
							dictionary.Add(entity.ID, entity.Clone());
						}
					}

					#endregion
				}
			}

			return success;
		}


		private bool Update(ConnectionWrapper connection, Punch entity)
		{
			bool success = true;

			ResultsetWrapper resultset = GetResultset(connection); 

			// If no row has the entity's ID, nothing is written and false is returned, and Save
			// and BulkSave pass that result on.
			success &= resultset.SeekRecord(entity.ID);

			if (success)
			{
				WriteResultset(resultset, entity);

				success &= resultset.Update();
				if (success)
				{

					entity.IsDirty = false;

					#region UseDictionary Code

					if (this.UseDictionary)
					{
						Dictionary<int, Punch> dictionary = this.GetDictionary(connection);

						if (dictionary.ContainsKey(entity.ID))
						{
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							ArgumentValidation.Fail("Could not update Punch with ID={0} in dictionary.", entity.ID);
						}
					}

					#endregion
					
				}
			}

			return success;
		}
		#endregion

	} 
	 
	#endregion

}
