/*
 * Loads, caches and saves employee-task rows through one updateable resultset held by a per-thread
 * singleton. Because UseDictionary returns true, reads go through an in-memory dictionary keyed by
 * ID. That dictionary is filled from the resultset on first use and rebuilt once the resultset is
 * missing or closed. Callers always receive clones, and Create, Update and Delete bring the cached
 * entry in line with each successful write. Save chooses delete, create or update from
 * MarkedForDeletion, ID and IsDirty, and BulkSave runs Save in order until one fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
	internal class EmployeeTaskPersistence : BaseEntityPersistence
	{
		private ResultsetWrapper resultset;
		private Dictionary<int, EmployeeTask> dictionary;

		#region Singleton implementation
		/// <summary>
		/// Each thread gets its own instance, so its resultset and cache are never shared across
		/// threads. ThreadStatic fields are not initialised per thread, which is why the getter
		/// creates the instance lazily.
		/// </summary>
		[ThreadStatic]
		private static EmployeeTaskPersistence instance;

		public static EmployeeTaskPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new EmployeeTaskPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Drops only the current thread's instance. The next Instance call builds a new object
		/// with no resultset and an empty cache.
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
		/// Reuses the open resultset and reopens it only when none exists or it has closed,
		/// disposing the old one first. The field list must cover every column that ReadResultset
		/// and WriteResultset touch.
		/// </summary>
		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			if ((this.resultset == null) || this.resultset.IsClosed)
			{
				if (this.resultset != null)
				{
					this.resultset.Dispose();
				}
				this.resultset = Sql.CreateUpdateableResultset(connection, new Field[] {
					Schema.EmployeeTask.ID,
					Schema.EmployeeTask.EmployeeID,
					Schema.EmployeeTask.TaskID,
					Schema.EmployeeTask.DateCreated,
					Schema.EmployeeTask.LastUpdated,
				});
			}

			return this.resultset;
		}

		private bool UseDictionary
		{
			get { return true; }
		}

		private Dictionary<int, EmployeeTask> GetDictionary(ConnectionWrapper connection)
		{
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// The resultset state is checked before GetResultset reopens it, so a closed resultset
			// throws away the old cache and all rows are read again. Add throws if two rows share
			// an ID.
			if ((this.resultset == null) || this.resultset.IsClosed || (this.dictionary == null))
			{
				this.dictionary = new Dictionary<int, EmployeeTask>();
				ResultsetWrapper resultset = this.GetResultset(connection);
				bool success = resultset.ReadFirst();
				while (success)
				{
					EmployeeTask entity = new EmployeeTask();
					this.ReadResultset(entity, connection, resultset);
					this.dictionary.Add(entity.ID, entity);
					success = resultset.ReadNext();
				}
			}

			return this.dictionary;
		}

		/// <summary>
		/// Fills the caller's dictionary, not this object's cache. A row whose ID is already
		/// present is skipped, so for two rows with ID 7 only the first is kept.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, EmployeeTask> dictionary, ConnectionWrapper connection, DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				EmployeeTask entity = new EmployeeTask();
				entity.ID = Sql.ReadInt(row, Schema.EmployeeTask.ID);
				entity.EmployeeID = Sql.ReadInt(row, Schema.EmployeeTask.EmployeeID);
				// Only the task ID is loaded; the Task object carries no other data from this row.
				entity.Task = new Task(Sql.ReadInt(row, Schema.EmployeeTask.TaskID));
				entity.DateCreated = Sql.ReadDateTime(row, Schema.EmployeeTask.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(row, Schema.EmployeeTask.LastUpdated);
				entity.IsDirty = false;
				if (!dictionary.ContainsKey(entity.ID))
				{
					dictionary.Add(entity.ID, entity);
				}
			}
		}

		private void ReadResultset(EmployeeTask entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");
			entity.ID = Sql.ReadInt(resultset, Schema.EmployeeTask.ID);
			entity.EmployeeID = Sql.ReadInt(resultset, Schema.EmployeeTask.EmployeeID);
			entity.Task = new Task(Sql.ReadInt(resultset, Schema.EmployeeTask.TaskID));
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.EmployeeTask.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.EmployeeTask.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// The entity ID is never written, because SaveNewRecord assigns it. DateCreated is stamped
		/// only for a new record (ID 0), while LastUpdated is stamped with local time on every
		/// write.
		/// </summary>
		private void WriteResultset(ResultsetWrapper resultset, EmployeeTask entity)
		{
			Sql.Write(resultset, Schema.EmployeeTask.EmployeeID, entity.EmployeeID);
			Sql.Write(resultset, Schema.EmployeeTask.TaskID, entity.Task.ID);
			if (entity.ID == 0)
			{
				Sql.Write(resultset, Schema.EmployeeTask.DateCreated, DateTime.Now);
			}
			Sql.Write(resultset, Schema.EmployeeTask.LastUpdated, DateTime.Now);
		}

		/// <summary>
		/// Returns a clone, so edits by the caller do not reach the cache until Save. An unknown ID
		/// yields a new EmployeeTask rather than null.
		/// </summary>
		public EmployeeTask Read(ConnectionWrapper connection, int id)
		{
			EmployeeTask entity = null;
			if (this.UseDictionary)
			{
				Dictionary<int, EmployeeTask> dictionary = this.GetDictionary(connection);
				if (dictionary.ContainsKey(id))
				{
					entity = dictionary[id].Clone();
					entity.IsDirty = false;
				}
				else
				{
					entity = new EmployeeTask();
				}
			}
			else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
				entity = new EmployeeTask();
				if (resultset.SeekRecord(id))
				{
					this.ReadResultset(entity, connection, resultset);
					entity.IsDirty = false;
				}
			}

			return entity;
		}

		/// <summary>
		/// Each element is a clone. The order follows the dictionary's enumeration.
		/// </summary>
		internal List<EmployeeTask> ReadAll(ConnectionWrapper connection)
		{
			List<EmployeeTask> list = new List<EmployeeTask>();
			if (this.UseDictionary)
			{
				Dictionary<int, EmployeeTask> dictionary = this.GetDictionary(connection);
				foreach (EmployeeTask entity in dictionary.Values)
				{
					EmployeeTask clone = entity.Clone();
					clone.IsDirty = false;
					list.Add(clone);
				}
			}
			else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
				bool success = resultset.ReadFirst();
				while (success)
				{
					EmployeeTask entity = new EmployeeTask();
					this.ReadResultset(entity, connection, resultset);
					entity.IsDirty = false;
					list.Add(entity);
					success = resultset.ReadNext();
				}
			}
			return list;
		}

		/// <summary>
		/// The parents list does not filter the result; every row is returned.
		/// </summary>
		internal List<EmployeeTask> ReadAll(ConnectionWrapper connection, List<Employee> parents)
		{
			return this.ReadAll(connection);
		}

		/// <summary>
		/// Marked for deletion goes to Delete whatever the ID is. ID 0 goes to Create, and a
		/// non-zero ID goes to Update only when dirty. A clean entity with ID 5 therefore writes
		/// nothing and returns true.
		/// </summary>
		public bool Save(ConnectionWrapper connection, EmployeeTask entity)
		{
			bool success = true;
			if (success)
			{
				if (entity.MarkedForDeletion)
				{
					success &= this.Delete(connection, entity);
				}
				else
				{
					if (entity.ID == 0)
					{
						success &= this.Create(connection, entity);
					}
					else
					{
						if (entity.IsDirty)
						{
							success &= this.Update(connection, entity);
						}
					}
				}
			}
			return success;
		}

		/// <summary>
		/// Stops at the first failed Save. Saves already done stay written, and an empty list
		/// returns true.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<EmployeeTask> entities)
		{
			bool success = true;
			foreach (EmployeeTask entity in entities)
			{
				success &= this.Save(connection, entity);

				if (!success)
				{
					break;
				}
			}
			return success;
		}

		public void Populate(EmployeeTask entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.EmployeeTask.ID);
			entity.EmployeeID = Sql.ReadInt(row, Schema.EmployeeTask.EmployeeID);
			entity.Task = new Task(Sql.ReadInt(row, Schema.EmployeeTask.TaskID));
			entity.DateCreated = Sql.ReadDateTime(row, Schema.EmployeeTask.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.EmployeeTask.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Same as Populate except that Task is left untouched.
		/// </summary>
		internal void PopulateNoChildren(EmployeeTask entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.EmployeeTask.ID);
			entity.EmployeeID = Sql.ReadInt(row, Schema.EmployeeTask.EmployeeID);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.EmployeeTask.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.EmployeeTask.LastUpdated);
			entity.IsDirty = false;
		}

		private bool Delete(ConnectionWrapper connection, EmployeeTask entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			// If no record has this ID, nothing is deleted, the cache is unchanged and true is
			// returned.
			if (resultset.SeekRecord(entity.ID))
			{
				success &= resultset.Delete();
				if (success && this.UseDictionary)
				{
					Dictionary<int, EmployeeTask> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(entity.ID))
					{
						dictionary.Remove(entity.ID);
					}
				}
			}
			return success;
		}

		private bool Create(ConnectionWrapper connection, EmployeeTask entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			success &= resultset.CreateNewRecord();

			if (success)
			{
				this.WriteResultset(resultset, entity);
				int id = 0;
				// The entity receives the new ID and a clean flag only after SaveNewRecord
				// succeeds, so a failure leaves ID at 0 and the next Save tries Create again.
				success &= resultset.SaveNewRecord(out id);
				if (success)
				{
					entity.ID = id;
					entity.IsDirty = false;
					if (this.UseDictionary)
					{
						Dictionary<int, EmployeeTask> dictionary = this.GetDictionary(connection);
						// The cache keeps a clone of the caller's object, so later edits to it by
						// the caller do not change the cached entry until saved.
						if (!dictionary.ContainsKey(entity.ID))
						{
							dictionary.Add(entity.ID, entity.Clone());
						}
					}
				}
			}
			return success;
		}

		private bool Update(ConnectionWrapper connection, EmployeeTask entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			// A missing record makes Update return false without writing anything.
			success &= resultset.SeekRecord(entity.ID);

			if (success)
			{
				this.WriteResultset(resultset, entity);
				success &= resultset.Update();

				if (success)
				{
					entity.IsDirty = false;
					if (this.UseDictionary)
					{
						Dictionary<int, EmployeeTask> dictionary = this.GetDictionary(connection);
						if (dictionary.ContainsKey(entity.ID))
						{
							// The cached entry is replaced by a clone of the caller's instance.
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							// A row that was found in the resultset but has no cached entry means
							// the cache is out of step, and this call fails.
							ArgumentValidation.Fail("Could not update EmployeeTask with ID={0} in dictionary.", entity.ID);
						}
					}
				}
			}
			return success;
		}

	}
}
