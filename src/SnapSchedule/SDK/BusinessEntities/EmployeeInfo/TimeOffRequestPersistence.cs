/*
 * Loads and saves time-off request rows through one updateable resultset held by a per-thread
 * singleton. UseDictionary returns false, so every dictionary branch is skipped. Read seeks the
 * resultset by ID, ReadAll walks every row, and Create, Update and Delete write straight through
 * the resultset. Save chooses delete, create or update from MarkedForDeletion, ID and IsDirty, and
 * BulkSave runs Save in order until one fails. The DataRow and DataTable helpers fill entities
 * from a query result without touching the resultset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
	internal class TimeOffRequestPersistence : BaseEntityPersistence
	{
		private ResultsetWrapper resultset;
		private Dictionary<int, TimeOffRequest> dictionary;

		#region Singleton implementation
		/// <summary>
		/// Each thread gets its own instance and resultset. ThreadStatic fields are not initialised
		/// per thread, so the getter creates the instance on first access in each thread.
		/// </summary>
		[ThreadStatic]
		private static TimeOffRequestPersistence instance;

		public static TimeOffRequestPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TimeOffRequestPersistence();
				}
				return instance;
			}
		}

		/// <summary>
		/// Clears only the current thread's instance. The next Instance call starts with no
		/// resultset.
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
		/// Opens the resultset once and reuses it, disposing and reopening it after it closes.
		/// Every column that ReadResultset and WriteResultset touch must appear in this list.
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
					Schema.TimeOffRequest.ID,
					Schema.TimeOffRequest.EmployeeID,
					Schema.TimeOffRequest.StatusValue,
					Schema.TimeOffRequest.Date,
					Schema.TimeOffRequest.StartTime,
					Schema.TimeOffRequest.TimeOffReasonID,
					Schema.TimeOffRequest.Duration,
					Schema.TimeOffRequest.Notes,
					Schema.TimeOffRequest.DateCreated,
					Schema.TimeOffRequest.LastUpdated,
				});
			}

			return this.resultset;
		}

		/// <summary>
		/// Returning false sends Read and ReadAll to the resultset and skips all cache upkeep.
		/// Flipping it to true makes GetDictionary load every row into memory on first use.
		/// </summary>
		private bool UseDictionary
		{
			get { return false; }
		}

		/// <summary>
		/// Fails at once while UseDictionary is false. Otherwise it rebuilds the cache whenever the
		/// resultset is missing or closed, and throws on duplicate IDs.
		/// </summary>
		private Dictionary<int, TimeOffRequest> GetDictionary(ConnectionWrapper connection)
		{
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			if ((this.resultset == null) || this.resultset.IsClosed || (this.dictionary == null))
			{
				this.dictionary = new Dictionary<int, TimeOffRequest>();
				ResultsetWrapper resultset = this.GetResultset(connection);
				bool success = resultset.ReadFirst();
				while (success)
				{
					TimeOffRequest entity = new TimeOffRequest();
					this.ReadResultset(entity, connection, resultset);
					this.dictionary.Add(entity.ID, entity);
					success = resultset.ReadNext();
				}
			}

			return this.dictionary;
		}

		/// <summary>
		/// Fills a dictionary supplied by the caller. A row whose ID is already present is skipped,
		/// so the first row with a given ID wins.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, TimeOffRequest> dictionary, ConnectionWrapper connection, DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				TimeOffRequest entity = new TimeOffRequest();
				entity.ID = Sql.ReadInt(row, Schema.TimeOffRequest.ID);
				// Employee and TimeOffReason are built from their IDs alone; no other employee or
				// reason data is loaded here.
				entity.Employee = new Employee(Sql.ReadInt(row, Schema.TimeOffRequest.EmployeeID));
				entity.StatusValue = Sql.ReadInt(row, Schema.TimeOffRequest.StatusValue);
				entity.Date = Sql.ReadDateTime(row, Schema.TimeOffRequest.Date);
				entity.StartTime = Sql.ReadTime(row, Schema.TimeOffRequest.StartTime);
				entity.TimeOffReason = new TimeOffReason(Sql.ReadInt(row, Schema.TimeOffRequest.TimeOffReasonID));
				entity.Duration = Sql.ReadInt(row, Schema.TimeOffRequest.Duration);
				entity.Notes = Sql.ReadString(row, Schema.TimeOffRequest.Notes);
				entity.DateCreated = Sql.ReadDateTime(row, Schema.TimeOffRequest.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(row, Schema.TimeOffRequest.LastUpdated);
				entity.IsDirty = false;
				if (!dictionary.ContainsKey(entity.ID))
				{
					dictionary.Add(entity.ID, entity);
				}
			}
		}

		/// <summary>
		/// Reads the row the resultset is currently on, so the caller must first position it with
		/// SeekRecord, ReadFirst or ReadNext.
		/// </summary>
		private void ReadResultset(TimeOffRequest entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");
			entity.ID = Sql.ReadInt(resultset, Schema.TimeOffRequest.ID);
			entity.Employee = new Employee(Sql.ReadInt(resultset, Schema.TimeOffRequest.EmployeeID));
			entity.StatusValue = Sql.ReadInt(resultset, Schema.TimeOffRequest.StatusValue);
			entity.Date = Sql.ReadDateTime(resultset, Schema.TimeOffRequest.Date);
			entity.StartTime = Sql.ReadTime(resultset, Schema.TimeOffRequest.StartTime);
			entity.TimeOffReason = new TimeOffReason(Sql.ReadInt(resultset, Schema.TimeOffRequest.TimeOffReasonID));
			entity.Duration = Sql.ReadInt(resultset, Schema.TimeOffRequest.Duration);
			entity.Notes = Sql.ReadString(resultset, Schema.TimeOffRequest.Notes);
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.TimeOffRequest.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.TimeOffRequest.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Employee and TimeOffReason must be set, because their IDs are written. ID is not
		/// written; DateCreated is set only when ID is 0, and LastUpdated is set on every write
		/// using local time.
		/// </summary>
		private void WriteResultset(ResultsetWrapper resultset, TimeOffRequest entity)
		{
			Sql.Write(resultset, Schema.TimeOffRequest.EmployeeID, entity.Employee.ID);
			Sql.Write(resultset, Schema.TimeOffRequest.StatusValue, entity.StatusValue);
			Sql.Write(resultset, Schema.TimeOffRequest.Date, entity.Date);
			Sql.Write(resultset, Schema.TimeOffRequest.StartTime, entity.StartTime);
			Sql.Write(resultset, Schema.TimeOffRequest.TimeOffReasonID, entity.TimeOffReason.ID);
			Sql.Write(resultset, Schema.TimeOffRequest.Duration, entity.Duration);
			Sql.Write(resultset, Schema.TimeOffRequest.Notes, entity.Notes);
			if (entity.ID == 0)
			{
				Sql.Write(resultset, Schema.TimeOffRequest.DateCreated, DateTime.Now);
			}
			Sql.Write(resultset, Schema.TimeOffRequest.LastUpdated, DateTime.Now);
		}

		/// <summary>
		/// Uses the else branch: SeekRecord positions the resultset and ReadResultset copies that
		/// row. An unknown ID returns a new TimeOffRequest with default values rather than null.
		/// </summary>
		public TimeOffRequest Read(ConnectionWrapper connection, int id)
		{
			TimeOffRequest entity = null;
			if (this.UseDictionary)
			{
				Dictionary<int, TimeOffRequest> dictionary = this.GetDictionary(connection);
				if (dictionary.ContainsKey(id))
				{
					entity = dictionary[id].Clone();
					entity.IsDirty = false;
				}
				else
				{
					entity = new TimeOffRequest();
				}
			}
			else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
				entity = new TimeOffRequest();
				if (resultset.SeekRecord(id))
				{
					this.ReadResultset(entity, connection, resultset);
					entity.IsDirty = false;
				}
			}

			return entity;
		}

		/// <summary>
		/// Reads every row in resultset order, starting from ReadFirst and stopping when ReadNext
		/// returns false. An empty table gives an empty list.
		/// </summary>
		internal List<TimeOffRequest> ReadAll(ConnectionWrapper connection)
		{
			List<TimeOffRequest> list = new List<TimeOffRequest>();
			if (this.UseDictionary)
			{
				Dictionary<int, TimeOffRequest> dictionary = this.GetDictionary(connection);
				foreach (TimeOffRequest entity in dictionary.Values)
				{
					TimeOffRequest clone = entity.Clone();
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
					TimeOffRequest entity = new TimeOffRequest();
					this.ReadResultset(entity, connection, resultset);
					entity.IsDirty = false;
					list.Add(entity);
					success = resultset.ReadNext();
				}
			}
			return list;
		}

		/// <summary>
		/// Deletion wins over the other checks. ID 0 means create, and a non-zero ID updates only
		/// when IsDirty is set, so an unchanged saved request writes nothing and returns true.
		/// </summary>
		public bool Save(ConnectionWrapper connection, TimeOffRequest entity)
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
		/// Saves in list order and stops at the first failure. Earlier writes are not undone, and
		/// an empty list returns true.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<TimeOffRequest> entities)
		{
			bool success = true;
			foreach (TimeOffRequest entity in entities)
			{
				success &= this.Save(connection, entity);

				if (!success)
				{
					break;
				}
			}
			return success;
		}

		/// <summary>
		/// Loads every column, including the Employee and TimeOffReason references, and marks the
		/// entity clean.
		/// </summary>
		public void Populate(TimeOffRequest entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.TimeOffRequest.ID);
			entity.Employee = new Employee(Sql.ReadInt(row, Schema.TimeOffRequest.EmployeeID));
			entity.StatusValue = Sql.ReadInt(row, Schema.TimeOffRequest.StatusValue);
			entity.Date = Sql.ReadDateTime(row, Schema.TimeOffRequest.Date);
			entity.StartTime = Sql.ReadTime(row, Schema.TimeOffRequest.StartTime);
			entity.TimeOffReason = new TimeOffReason(Sql.ReadInt(row, Schema.TimeOffRequest.TimeOffReasonID));
			entity.Duration = Sql.ReadInt(row, Schema.TimeOffRequest.Duration);
			entity.Notes = Sql.ReadString(row, Schema.TimeOffRequest.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.TimeOffRequest.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.TimeOffRequest.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Unlike Populate, it leaves Employee and TimeOffReason as they were and sets only the
		/// scalar columns.
		/// </summary>
		internal void PopulateNoChildren(TimeOffRequest entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.TimeOffRequest.ID);
			entity.StatusValue = Sql.ReadInt(row, Schema.TimeOffRequest.StatusValue);
			entity.Date = Sql.ReadDateTime(row, Schema.TimeOffRequest.Date);
			entity.StartTime = Sql.ReadTime(row, Schema.TimeOffRequest.StartTime);
			entity.Duration = Sql.ReadInt(row, Schema.TimeOffRequest.Duration);
			entity.Notes = Sql.ReadString(row, Schema.TimeOffRequest.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.TimeOffRequest.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.TimeOffRequest.LastUpdated);
			entity.IsDirty = false;
		}

		private bool Delete(ConnectionWrapper connection, TimeOffRequest entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			// With no matching record, nothing is deleted and true is returned.
			if (resultset.SeekRecord(entity.ID))
			{
				success &= resultset.Delete();
				if (success && this.UseDictionary)
				{
					Dictionary<int, TimeOffRequest> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(entity.ID))
					{
						dictionary.Remove(entity.ID);
					}
				}
			}
			return success;
		}

		private bool Create(ConnectionWrapper connection, TimeOffRequest entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			success &= resultset.CreateNewRecord();

			if (success)
			{
				this.WriteResultset(resultset, entity);
				int id = 0;
				// The new ID comes from SaveNewRecord. Only on success does the entity take that
				// ID and become clean, so after a failure its ID stays 0.
				success &= resultset.SaveNewRecord(out id);
				if (success)
				{
					entity.ID = id;
					entity.IsDirty = false;
					if (this.UseDictionary)
					{
						Dictionary<int, TimeOffRequest> dictionary = this.GetDictionary(connection);
						if (!dictionary.ContainsKey(entity.ID))
						{
							// The cache keeps a clone of the caller's object.
							dictionary.Add(entity.ID, entity.Clone());
						}
					}
				}
			}
			return success;
		}

		private bool Update(ConnectionWrapper connection, TimeOffRequest entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			// Update needs an existing record; if the seek fails, nothing is written and false is
			// returned.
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
						Dictionary<int, TimeOffRequest> dictionary = this.GetDictionary(connection);
						if (dictionary.ContainsKey(entity.ID))
						{
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							// Reached only when caching is on and the updated record has no cached
							// entry, which marks the cache as out of step.
							ArgumentValidation.Fail("Could not update TimeOffRequest with ID={0} in dictionary.", entity.ID);
						}
					}
				}
			}
			return success;
		}

	}
}
