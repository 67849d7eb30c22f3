/*
 * Moves TaskAssignment entities between their table and memory. It works through one updatable
 * resultset over the ID, ShiftAssignmentID, TaskID, StartTime, Duration, DateOffset and Notes
 * columns, held by a lazily created instance for each thread. Reads copy the columns into a new
 * entity and clear its dirty flag. Save picks delete, create or update from the entity's state,
 * and BulkSave calls Save for each item in a list until the first failure. A dictionary cache
 * keyed by ID is wired into every read and write path, but UseDictionary returns false, so only
 * the direct resultset branches run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using SchemaColumn = TORSATRA.SnapSchedule.SDK.Schema.TaskAssignment;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    internal class TaskAssignmentPersistence : BaseEntityPersistence
    {
        #region Variables
        /// <summary>
        /// Opened lazily by GetResultset and reused by every CRUD method. Its IsClosed state also
        /// decides when the dictionary cache is rebuilt.
        /// </summary>
        private ResultsetWrapper resultset = null;
        private Dictionary<int, TaskAssignment> dictionary = null;
        #endregion
    
        #region Properties
        /// <summary>
        /// Each thread sees its own copy of this field. Each thread therefore builds its own
        /// persistence object, resultset and cache the first time it uses Instance.
        /// </summary>
        [ThreadStatic]
        private static TaskAssignmentPersistence instance;
    
        /// <summary>
        /// The singleton instance
        /// </summary>
        public static TaskAssignmentPersistence Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TaskAssignmentPersistence();
                }
                return instance;
            }
        }
    
        /// <summary>
        /// Release references to any static fields and the singleton instance.
        /// </summary>
        public static void KillInstance()
        {
            // Clears only the calling thread's instance. The next Instance call on that thread
            // creates a new object with a new resultset.
            if (instance != null)
            {
                instance = null;
            }
        }
    
        #region Resultset
        /// <summary>
        /// Creates the resultset on first use or after it has been closed, disposing the closed one
        /// first. While the resultset stays open, later calls do not use their connection argument,
        /// so every operation runs on the connection given when it was opened.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (this.resultset == null || this.resultset.IsClosed)
            {
                if (this.resultset != null) { this.resultset.Dispose(); }
                this.resultset = Sql.CreateUpdateableResultset(connection, new TORSATRA.Framework.SDK.Schema.Field[]
                {
                    SchemaColumn.ID,
                    SchemaColumn.ShiftAssignmentID,
                    SchemaColumn.TaskID,
                    SchemaColumn.StartTime,
                    SchemaColumn.Duration,
                    SchemaColumn.DateOffset,
                    				SchemaColumn.Notes,
});
            }
            return this.resultset;
        }
        #endregion
    
        /// <summary>
        /// Fixed at false. The dictionary branches in Read, ReadAll, Delete, Create and Update are
        /// skipped, and GetDictionary refuses to run.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Builds the cache by reading every row through ReadResultset. It rebuilds the cache
        /// whenever the resultset has been closed or the cache is missing. Dictionary.Add throws on
        /// a repeated ID, so the table's IDs must be unique. The loop variable done is true while a
        /// row is available.
        /// </summary>
        private Dictionary<int, TaskAssignment> GetDictionary(ConnectionWrapper connection)
        {
            if (!this.UseDictionary) { ArgumentValidation.Fail("Flag {0}.{1} is set to false yet the {2} method was called.", "this", "UseDictionary", "GetDictionary"); }
            if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null)
            {
                this.dictionary = new Dictionary<int, TaskAssignment>();
                ResultsetWrapper resultset = this.GetResultset(connection);
                bool done = resultset.ReadFirst();
                while (done)
                {
                    TaskAssignment entity = new TaskAssignment();
                    this.ReadResultset(entity, connection, resultset);
                    this.dictionary.Add(entity.ID, entity);
                    done = resultset.ReadNext();
                }
            }
            return this.dictionary;
        }
        /// <summary>
        /// Fills a dictionary owned by the caller from a DataTable; the connection parameter is not
        /// read. A row whose ID is already present is skipped, so the first row for an ID wins and
        /// existing entries are never replaced.
        /// </summary>
        internal void PopulateDictionary(
			Dictionary<int, TaskAssignment> dictionary, 
			ConnectionWrapper connection, 
			DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                TaskAssignment entity = new TaskAssignment();
                entity.ID = Sql.ReadInt(row, SchemaColumn.ID);
                entity.ShiftAssignmentID = Sql.ReadInt(row, SchemaColumn.ShiftAssignmentID);
                entity.Task = new Task(Sql.ReadInt(row, SchemaColumn.TaskID)); // creation without saving to the database
                entity.StartTime = Sql.ReadTime(row, SchemaColumn.StartTime);
                entity.Duration = Sql.ReadInt(row, SchemaColumn.Duration);
                entity.DateOffset = Sql.ReadInt(row, SchemaColumn.DateOffset);
                entity.Notes = Sql.ReadString(row, SchemaColumn.Notes);

                entity.IsDirty = false;

                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }
        /// <summary>
        /// Copies the current row into the entity through its setters. The flag is cleared last
        /// because each assignment may raise it. Only resultset is checked for null, and the entity
        /// must not be null.
        /// </summary>
        private void ReadResultset(
            TaskAssignment entity,
            ConnectionWrapper connection, 
            ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, SchemaColumn.ID);
            entity.ShiftAssignmentID = Sql.ReadInt(resultset, SchemaColumn.ShiftAssignmentID);
            entity.Task = new Task(Sql.ReadInt(resultset, SchemaColumn.TaskID)); // creation without saving to the database
            entity.StartTime = Sql.ReadTime(resultset, SchemaColumn.StartTime);
            entity.Duration = Sql.ReadInt(resultset, SchemaColumn.Duration);
            entity.DateOffset = Sql.ReadInt(resultset, SchemaColumn.DateOffset);
            entity.Notes = Sql.ReadString(resultset, SchemaColumn.Notes);

            entity.IsDirty = false;
        }
        /// <summary>
        /// ID is not written here. A new record gets its ID from SaveNewRecord, and an existing
        /// record is found by SeekRecord before this call. entity.Task must not be null because its
        /// ID is read.
        /// </summary>
        private void WriteResultset(
            ResultsetWrapper resultset, 
            TaskAssignment entity)
        {
            Sql.Write(resultset, SchemaColumn.ShiftAssignmentID, entity.ShiftAssignmentID);
            Sql.Write(resultset, SchemaColumn.TaskID, entity.Task.ID);
            Sql.Write(resultset, SchemaColumn.StartTime, entity.StartTime);
            Sql.Write(resultset, SchemaColumn.Duration, entity.Duration);
            Sql.Write(resultset, SchemaColumn.DateOffset, entity.DateOffset);
            Sql.Write(resultset, SchemaColumn.Notes, entity.Notes);
        }
        #endregion
    
        #region CRUD Methods
        /// <summary>
        /// If the ID is not found, a new, unread TaskAssignment is returned instead of null, so a
        /// caller cannot detect a miss by testing for null.
        /// </summary>
        public TaskAssignment Read(ConnectionWrapper connection, int id)
        {
            TaskAssignment entity = null;
            if (this.UseDictionary)
            {
                Dictionary<int, TaskAssignment> dictionary = this.GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // A clone is handed out so that edits made by the caller cannot alter the
                    // cached copy.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new TaskAssignment();
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                entity = new TaskAssignment();
                if (resultset.SeekRecord(id))
                {
                    this.ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }
        internal List<TaskAssignment> ReadAll(ConnectionWrapper connection)
        {
            List<TaskAssignment> list = new List<TaskAssignment>();
            if (this.UseDictionary)
            {
                Dictionary<int, TaskAssignment> dictionary = this.GetDictionary(connection);
                foreach (TaskAssignment original in dictionary.Values)
                {
                    TaskAssignment clone = original.Clone();
                    clone.IsDirty = false;
                    list.Add(clone);
                }
            }
            else
            {
                ResultsetWrapper resultset = this.GetResultset(connection);
                bool done = resultset.ReadFirst();
                while (done)
                {
                    TaskAssignment entity = new TaskAssignment();
                    this.ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    list.Add(entity);
                    done = resultset.ReadNext();
                }
            }
            return list;
        }
        /// <summary>
        /// The parents list is ignored: every row in the table is returned, whatever shift
        /// assignments are passed.
        /// </summary>
        internal List<TaskAssignment> ReadAll(ConnectionWrapper connection, List<ShiftAssignment> parents)
        {
        	return this.ReadAll(connection);
        }
        /// <summary>
        /// Checks in this order: deletion first, even for an unsaved entity; then ID 0 means
        /// create; then a dirty entity is updated. An entity that is clean and already has an ID is
        /// left alone and counts as success. Example: an entity with ID 0 and MarkedForDeletion
        /// true goes to Delete, not Create, so it is never inserted.
        /// </summary>
        public bool Save(ConnectionWrapper connection, TaskAssignment entity)
        {
            bool success = true;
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
        /// Stops at the first failing entity. Entities before it have already been written, and
        /// those after it are not attempted. An empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<TaskAssignment> entities)
        {
            bool success = true;
            foreach (TaskAssignment entity in entities)
            {
                success &= this.Save(connection, entity);
                if (!success) { break; }
            }
            return success;
        }
        /// <summary>
        /// The connection parameter is not read. Task becomes a stub that holds only the stored
        /// task ID.
        /// </summary>
        public void Populate(TaskAssignment entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, SchemaColumn.ID);
            entity.ShiftAssignmentID = Sql.ReadInt(row, SchemaColumn.ShiftAssignmentID);
            entity.Task = new Task(Sql.ReadInt(row, SchemaColumn.TaskID)); // creation without saving to the database
            entity.StartTime = Sql.ReadTime(row, SchemaColumn.StartTime);
            entity.Duration = Sql.ReadInt(row, SchemaColumn.Duration);
            entity.DateOffset = Sql.ReadInt(row, SchemaColumn.DateOffset);
            entity.Notes = Sql.ReadString(row, SchemaColumn.Notes);

            entity.IsDirty = false;
        }
        /// <summary>
        /// Same as Populate, but Task is left as it was, so no Task stub is created for the row.
        /// </summary>
        internal void PopulateNoChildren(TaskAssignment entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, SchemaColumn.ID);
            entity.ShiftAssignmentID = Sql.ReadInt(row, SchemaColumn.ShiftAssignmentID);
            entity.StartTime = Sql.ReadTime(row, SchemaColumn.StartTime);
            entity.Duration = Sql.ReadInt(row, SchemaColumn.Duration);
            entity.DateOffset = Sql.ReadInt(row, SchemaColumn.DateOffset);
            entity.Notes = Sql.ReadString(row, SchemaColumn.Notes);

            entity.IsDirty = false;
        }
        /// <summary>
        /// A record that cannot be found is not an error: success stays true and nothing is
        /// removed.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, TaskAssignment entity)
        {
            bool success = true;
            ResultsetWrapper resultset = this.GetResultset(connection);
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();
                if (success && this.UseDictionary)
                {
                    Dictionary<int, TaskAssignment> dictionary = this.GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return success;
        }
        /// <summary>
        /// Adds the row in steps. CreateNewRecord opens a new record, WriteResultset fills its
        /// columns, and SaveNewRecord commits it and returns the new ID. That ID is copied to the
        /// entity, and the entity's flag is then cleared.
        /// </summary>
        private bool Create(ConnectionWrapper connection, TaskAssignment entity)
        {
            bool success = true;
            ResultsetWrapper resultset = this.GetResultset(connection);
            success &= resultset.CreateNewRecord();
            if (success)
            {
                this.WriteResultset(resultset, entity);
                int newID = 0;
                success &= resultset.SaveNewRecord(out newID);
                if (success)
                {
                    entity.ID = newID;
                    entity.IsDirty = false;
                    if (this.UseDictionary)
                    {
                        Dictionary<int, TaskAssignment> dictionary = this.GetDictionary(connection);
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // The cache keeps a clone, so later edits to the caller's entity do
                            // not reach the cached copy.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return success;
        }
        /// <summary>
        /// Returns false without writing anything if the ID is not found. After a successful write,
        /// the cached copy must already exist; a missing one is reported through
        /// ArgumentValidation.Fail rather than added.
        /// </summary>
        private bool Update(ConnectionWrapper connection, TaskAssignment entity)
        {
            bool success = true;
            ResultsetWrapper resultset = this.GetResultset(connection);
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
                        Dictionary<int, TaskAssignment> dictionary = this.GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            ArgumentValidation.Fail("Could not update TaskAssignment with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }
            return success;
        }
        #endregion
    }
}
