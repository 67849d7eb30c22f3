/*
 * Maps shift assignment records between an updateable database resultset (or DataRow sources) and
 * ShiftAssignment entities, and saves changes back through the same resultset. Each thread gets
 * its own lazily created instance, which keeps one open resultset that is reopened whenever it has
 * closed. Reads either seek a single ID or walk every row; saves choose between delete, create and
 * update from the entity's flags. The related assignment reason is loaded by ID through
 * DefinitionPersistence. An ID-keyed dictionary cache exists, but it is used only when
 * UseDictionary returns true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	internal class ShiftAssignmentPersistence : BaseEntityPersistence
	{
  #region Static members
		/// <summary>
		/// ThreadStatic gives each thread its own instance, so a thread never shares the cached
		/// resultset or dictionary held by another thread.
		/// </summary>
		[ThreadStatic]
		private static ShiftAssignmentPersistence instance;
		public static ShiftAssignmentPersistence Instance
		{
			get
			{
				if (instance == null)
					instance = new ShiftAssignmentPersistence();
				return instance;
			}
		}
		/// <summary>
		/// Clears only the calling thread's instance; the next Instance access on that thread
		/// builds a new one with no resultset open yet.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}
  #endregion
  #region Private Members
		/// <summary>
		/// Shared by every read and write in this class, so seeks and inserts move the same cursor.
		/// </summary>
		private ResultsetWrapper resultset;
		/// <summary>
		/// The connection is used only when the resultset is first opened or reopened after
		/// closing; later calls reuse the open resultset whatever connection they pass. The ID
		/// column is selected so SeekRecord can locate rows, and the column list must cover every
		/// field read or written below.
		/// </summary>
		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			if (resultset == null || resultset.IsClosed)
			{
				if (resultset != null)
					resultset.Dispose();

				resultset = Sql.CreateUpdateableResultset(connection,
					new Field[] {
						Schema.ShiftAssignment.ID,
						Schema.ShiftAssignment.ShiftID,
						Schema.ShiftAssignment.EmployeeID,
						Schema.ShiftAssignment.Date,
						Schema.ShiftAssignment.IsOnCall,
						Schema.ShiftAssignment.AssignmentReason_DefID,
						Schema.ShiftAssignment.IsShiftAdjusted,
						Schema.ShiftAssignment.AdjustedStartTime,
						Schema.ShiftAssignment.AdjustedDuration,
						Schema.ShiftAssignment.AdjustedUnpaidDuration,
						Schema.ShiftAssignment.Notes,
						Schema.ShiftAssignment.DateCreated,
						Schema.ShiftAssignment.LastUpdated
						});
			}

			return resultset;
		}
		/// <summary>
		/// Because this returns false, Read, ReadAll and the save methods take their resultset
		/// paths, and every dictionary branch is skipped.
		/// </summary>
		private bool UseDictionary { get { return false;} }
		private Dictionary<int, ShiftAssignment> dictionary;
		/// <summary>
		/// The cache is rebuilt whenever the resultset has closed, so it is refreshed in step with
		/// the underlying cursor. Dictionary.Add throws if two rows share an ID.
		/// </summary>
		private Dictionary<int, ShiftAssignment> GetDictionary(ConnectionWrapper connection)
		{
			if(!this.UseDictionary)
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

			if (resultset == null || resultset.IsClosed || dictionary == null)
			{
				dictionary = new Dictionary<int, ShiftAssignment>();
				ResultsetWrapper rs = GetResultset(connection);
				bool next = rs.ReadFirst();
				while (next)
				{
					ShiftAssignment entity = new ShiftAssignment();
					this.ReadResultset(entity, connection, rs);
					dictionary.Add(entity.ID, entity);
					next = rs.ReadNext();
				}
			}
			return dictionary;
		}
		/// <summary>
		/// Takes rows from a DataTable instead of the resultset and adds them to the caller's
		/// dictionary; when an ID is already present the row is skipped, so the first entry for an
		/// ID is kept.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, ShiftAssignment> dictionary, ConnectionWrapper connection, DataTable table)
		{
			ShiftAssignment entity;
			foreach (DataRow row in table.Rows)
			{
				entity = new ShiftAssignment();
				entity.ID = Sql.ReadInt(row, Schema.ShiftAssignment.ID);
				// Shift and Employee are built from their IDs alone, not loaded from their own
				// tables.
				entity.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftAssignment.ShiftID));
				entity.Employee = new Employee(Sql.ReadInt(row, Schema.ShiftAssignment.EmployeeID));
				entity.Date = Sql.ReadDateTime(row, Schema.ShiftAssignment.Date);
				entity.IsOnCall = Sql.ReadBoolean(row, Schema.ShiftAssignment.IsOnCall);
				// Runs a DefinitionPersistence lookup for each row, so a table of N rows performs
				// N definition reads.
				entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ShiftAssignment.AssignmentReason_DefID));
				entity.IsShiftAdjusted = Sql.ReadBoolean(row, Schema.ShiftAssignment.IsShiftAdjusted);
				entity.AdjustedStartTime = Sql.ReadTime(row, Schema.ShiftAssignment.AdjustedStartTime);
				entity.AdjustedDuration = Sql.ReadInt(row, Schema.ShiftAssignment.AdjustedDuration);
				entity.AdjustedUnpaidDuration = Sql.ReadInt(row, Schema.ShiftAssignment.AdjustedUnpaidDuration);
				entity.Notes = Sql.ReadString(row, Schema.ShiftAssignment.Notes);
				entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftAssignment.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftAssignment.LastUpdated);
				entity.IsDirty = false;

				if (!dictionary.ContainsKey(entity.ID))
				{
					dictionary.Add(entity.ID, entity);
				}
			}
		}

		/// <summary>
		/// Reads whatever row the resultset cursor is on, so the caller must first position it with
		/// ReadFirst, ReadNext or SeekRecord.
		/// </summary>
		private void ReadResultset(ShiftAssignment entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");
			entity.ID = Sql.ReadInt(resultset, Schema.ShiftAssignment.ID);
			entity.Shift = new Shift(Sql.ReadInt(resultset, Schema.ShiftAssignment.ShiftID));
			entity.Employee = new Employee(Sql.ReadInt(resultset, Schema.ShiftAssignment.EmployeeID));
			entity.Date = Sql.ReadDateTime(resultset, Schema.ShiftAssignment.Date);
			entity.IsOnCall = Sql.ReadBoolean(resultset, Schema.ShiftAssignment.IsOnCall);
			entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.ShiftAssignment.AssignmentReason_DefID));
			entity.IsShiftAdjusted = Sql.ReadBoolean(resultset, Schema.ShiftAssignment.IsShiftAdjusted);
			entity.AdjustedStartTime = Sql.ReadTime(resultset, Schema.ShiftAssignment.AdjustedStartTime);
			entity.AdjustedDuration = Sql.ReadInt(resultset, Schema.ShiftAssignment.AdjustedDuration);
			entity.AdjustedUnpaidDuration = Sql.ReadInt(resultset, Schema.ShiftAssignment.AdjustedUnpaidDuration);
			entity.Notes = Sql.ReadString(resultset, Schema.ShiftAssignment.Notes);
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.ShiftAssignment.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.ShiftAssignment.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// The ID column is not written because the database assigns it. Shift, Employee and
		/// AssignmentReason must all be non-null, since their IDs are read here.
		/// </summary>
		private void WriteResultset(ResultsetWrapper resultset, ShiftAssignment entity)
		{
			Sql.Write(resultset, Schema.ShiftAssignment.ShiftID, entity.Shift.ID);
			Sql.Write(resultset, Schema.ShiftAssignment.EmployeeID, entity.Employee.ID);
			Sql.Write(resultset, Schema.ShiftAssignment.Date, entity.Date);
			Sql.Write(resultset, Schema.ShiftAssignment.IsOnCall, entity.IsOnCall);
			Sql.Write(resultset, Schema.ShiftAssignment.AssignmentReason_DefID, entity.AssignmentReason.ID);
			Sql.Write(resultset, Schema.ShiftAssignment.IsShiftAdjusted, entity.IsShiftAdjusted);
			Sql.Write(resultset, Schema.ShiftAssignment.AdjustedStartTime, entity.AdjustedStartTime);
			Sql.Write(resultset, Schema.ShiftAssignment.AdjustedDuration, entity.AdjustedDuration);
			Sql.Write(resultset, Schema.ShiftAssignment.AdjustedUnpaidDuration, entity.AdjustedUnpaidDuration);
			Sql.Write(resultset, Schema.ShiftAssignment.Notes, entity.Notes);
			// An ID of 0 means the entity is being created, so DateCreated is stamped only on
			// insert, while LastUpdated is stamped on every write. Both use local time from
			// DateTime.Now.
			if (entity.ID == 0)
				Sql.Write(resultset, Schema.ShiftAssignment.DateCreated, DateTime.Now);
			Sql.Write(resultset, Schema.ShiftAssignment.LastUpdated, DateTime.Now);
		}
  #endregion
  #region Public Methods
		/// <summary>
		/// An unknown ID does not return null; it returns a new ShiftAssignment that has default
		/// values, which callers can recognise by its ID of 0.
		/// </summary>
		public ShiftAssignment Read(ConnectionWrapper connection, int id)
		{
			ShiftAssignment entity = null;
			if (this.UseDictionary)
			{
				Dictionary<int, ShiftAssignment> dictionary = this.GetDictionary(connection);
				if (dictionary.ContainsKey(id))
				{
					entity = dictionary[id].Clone();
					entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);

					entity.IsDirty = false;
				}
				else
				{
					entity = new ShiftAssignment();
				}
			}
			else
			{
				ResultsetWrapper rs = this.GetResultset(connection);
				entity = new ShiftAssignment();
				if (rs.SeekRecord(id))
				{
					this.ReadResultset(entity, connection, rs);

					// Replaces the assignment reason set by ReadResultset with a fresh read for
					// the same definition ID.
					entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);

					entity.IsDirty = false;
				}
			}
			return entity;
		}

		/// <summary>
		/// Walks the resultset from its first row to its last; an empty table gives an empty list.
		/// </summary>
		internal List<ShiftAssignment> ReadAll(ConnectionWrapper connection)
		{
			List<ShiftAssignment> entities = new List<ShiftAssignment>();
			if (this.UseDictionary)
			{
				Dictionary<int, ShiftAssignment> dictionary = this.GetDictionary(connection);
				
				ShiftAssignment clone;
				foreach (ShiftAssignment entity in dictionary.Values)
				{
					clone = entity.Clone();
					clone.AssignmentReason = DefinitionPersistence.Instance.Read(connection, clone.AssignmentReason.ID);

					clone.IsDirty = false;
					entities.Add(clone);
				}
			}
			else
			{
				ResultsetWrapper rs = this.GetResultset(connection);
				bool next = rs.ReadFirst();
				while (next)
				{
					ShiftAssignment entity = new ShiftAssignment();
					this.ReadResultset(entity, connection, rs);

					entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, entity.AssignmentReason.ID);

					entity.IsDirty = false;
					entities.Add(entity);
					
					next = rs.ReadNext();
				}
			}
			return entities;
		}
		/// <summary>
		/// Deletes, creates or updates entities that are flagged as such.
		/// Populates autoincremented Ids.
		/// </summary>
		public bool Save(ConnectionWrapper connection, ShiftAssignment entity)
		{
			bool success = true;

			// The order of the checks matters: deletion takes priority over everything else, any
			// entity with ID 0 is inserted even if it is not dirty, and an existing entity that is
			// not dirty is skipped and still counts as success.
			if (success)
			{
				if (entity.MarkedForDeletion)
				{
					success &= this.Delete(connection, entity);
				}
				else if (entity.ID == 0)
				{
					success &= this.Create(connection, entity);
				}
				else if (entity.IsDirty)
				{
					success &= this.Update(connection, entity);
				}
			}

			return success;
		}
		/// <summary>
		/// Stops at the first failed save and returns false; entities saved before it stay saved,
		/// because nothing here rolls them back. An empty list returns true.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<ShiftAssignment> entities)
		{
			bool success = true;
			foreach (ShiftAssignment entity in entities)
			{
				success &= this.Save(connection, entity);
				if (!success)
					break;
			}
			return success;
		}

		/// <summary>
		/// Loads every column from the DataRow, including a definition lookup for the assignment
		/// reason, and leaves the entity clean.
		/// </summary>
		public void Populate(ShiftAssignment entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.ShiftAssignment.ID);
			entity.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftAssignment.ShiftID));
			entity.Employee = new Employee(Sql.ReadInt(row, Schema.ShiftAssignment.EmployeeID));
			entity.Date = Sql.ReadDateTime(row, Schema.ShiftAssignment.Date);
			entity.IsOnCall = Sql.ReadBoolean(row, Schema.ShiftAssignment.IsOnCall);
			entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ShiftAssignment.AssignmentReason_DefID));
			entity.IsShiftAdjusted = Sql.ReadBoolean(row, Schema.ShiftAssignment.IsShiftAdjusted);
			entity.AdjustedStartTime = Sql.ReadTime(row, Schema.ShiftAssignment.AdjustedStartTime);
			entity.AdjustedDuration = Sql.ReadInt(row, Schema.ShiftAssignment.AdjustedDuration);
			entity.AdjustedUnpaidDuration = Sql.ReadInt(row, Schema.ShiftAssignment.AdjustedUnpaidDuration);
			entity.Notes = Sql.ReadString(row, Schema.ShiftAssignment.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftAssignment.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftAssignment.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Reads only scalar columns and needs no connection; Shift, Employee and AssignmentReason
		/// are left as they were on the entity.
		/// </summary>
		internal void PopulateNoChildren(ShiftAssignment entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.ShiftAssignment.ID);
			entity.Date = Sql.ReadDateTime(row, Schema.ShiftAssignment.Date);
			entity.IsOnCall = Sql.ReadBoolean(row, Schema.ShiftAssignment.IsOnCall);
			entity.IsShiftAdjusted = Sql.ReadBoolean(row, Schema.ShiftAssignment.IsShiftAdjusted);
			entity.AdjustedStartTime = Sql.ReadTime(row, Schema.ShiftAssignment.AdjustedStartTime);
			entity.AdjustedDuration = Sql.ReadInt(row, Schema.ShiftAssignment.AdjustedDuration);
			entity.AdjustedUnpaidDuration = Sql.ReadInt(row, Schema.ShiftAssignment.AdjustedUnpaidDuration);
			entity.Notes = Sql.ReadString(row, Schema.ShiftAssignment.Notes);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftAssignment.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftAssignment.LastUpdated);
			entity.IsDirty = false;
		}
		#endregion
  #region Private Methods
		private bool Delete(ConnectionWrapper connection, ShiftAssignment entity)
		{
			bool success = true;
			ResultsetWrapper rs = this.GetResultset(connection);
			// If the ID is not found, nothing is deleted and the method still returns true.
			if (rs.SeekRecord(entity.ID))
			{
				success &= rs.Delete();
				if (success && this.UseDictionary)
				{
					Dictionary<int, ShiftAssignment> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(entity.ID))
					{
						dictionary.Remove(entity.ID);
					}
				}
			}
			return success;
		}
		/// <summary>
		/// Inserts through the shared resultset: CreateNewRecord starts a row, WriteResultset fills
		/// it while the entity's ID is still 0 (so DateCreated is stamped), and SaveNewRecord
		/// returns the generated ID. That ID is then copied onto the caller's entity. The in-memory
		/// DateCreated and LastUpdated values are not changed here.
		/// </summary>
		private bool Create(ConnectionWrapper connection, ShiftAssignment entity)
		{
			bool success = true;
			ResultsetWrapper rs = this.GetResultset(connection);
			success &= rs.CreateNewRecord();
			if (success)
			{
				this.WriteResultset(rs, entity);
				int id = 0;
				// The ID is written back to the entity only after a successful save, so on failure
				// the entity keeps ID 0 and a later Save will try to create it again.
				success &= rs.SaveNewRecord(out id);
				if (success)
				{
					entity.ID = id;
					entity.IsDirty = false;

					if (this.UseDictionary)
					{
						Dictionary<int, ShiftAssignment> dictionary = this.GetDictionary(connection);
						if (!dictionary.ContainsKey(entity.ID))
						{
							// The cache keeps a clone of the caller's instance.
							dictionary.Add(entity.ID, entity.Clone());
						}
					}
				}
			}
			return success;
		}
		/// <summary>
		/// A missing record makes SeekRecord fail, so the method returns false without writing
		/// anything. Every column is rewritten, not only the ones that changed.
		/// </summary>
		private bool Update(ConnectionWrapper connection, ShiftAssignment entity)
		{
			bool success = true;
			ResultsetWrapper rs = this.GetResultset(connection);
			success &= rs.SeekRecord(entity.ID);
			if (success)
			{
				this.WriteResultset(rs, entity);
				success &= rs.Update();
				if (success)
				{
					entity.IsDirty = false;
					if (this.UseDictionary)
					{
						Dictionary<int, ShiftAssignment> dictionary = this.GetDictionary(connection);
						if (dictionary.ContainsKey(entity.ID))
						{
							// Stores a clone, so later changes to the caller's entity do not reach
							// the cached copy.
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							ArgumentValidation.Fail("Could not update ShiftAssignment with ID={0} in dictionary.", entity.ID);
						}
					}
				}
			}
			return success;
		}
  #endregion
	}
}
