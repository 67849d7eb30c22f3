using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.Schema;
using OpenShiftAssignmentSchema = TORSATRA.SnapSchedule.SDK.Schema.OpenShiftAssignment;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo {
    /// <summary>
    /// Persistence handler used for persisting instances of class OpenShiftAssignment.
    /// </summary>
    internal class OpenShiftAssignmentPersistence : BaseEntityPersistence {

        // Private data member used for storing a dictionary view of the database.  Use of the dictionary is
        // governed by the value of the UseDictionary property and is part of an effort to squeeze faster 
        // performance out of Snap$chedule on its smaller modules.  I do not make use of it in reports because
        // it would not be practical.

        #region Private Data Members

        private ResultsetWrapper resultset;
        private Dictionary<Int32, OpenShiftAssignment> dictionary;

        #endregion

        // Singleton instance member        

        #region Singleton

        [ThreadStatic]
        private static OpenShiftAssignmentPersistence instance;

        /// <summary>
        /// Retrieves the singleton instance for the OpenShiftAssignmentPersistence class.
        /// </summary>
        public static OpenShiftAssignmentPersistence Instance {

            get {

                // The field is thread-static, so each thread gets its own instance with its own
                // cached resultset and dictionary. Nothing here is shared across threads, and a
                // connection used on one thread never meets another thread's resultset.
                if (instance == null) {
                    instance = new OpenShiftAssignmentPersistence();
                }

                return instance;
            }
        }

        /// <summary>
        /// Can be called to kill the singleton instance if it is no longer needed.
        /// </summary>
        public static void KillInstance() {

            if (instance != null) {
                // Only the calling thread's instance is cleared, because the field is
                // thread-static. The next Instance call on this thread builds a fresh object with
                // no cached resultset.
                instance = null;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// An explicit static constructor, even an empty one, stops the compiler marking the type
        /// beforefieldinit.
        /// </summary>
        static OpenShiftAssignmentPersistence() {
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Retrieves the resultset handler used for modifications to this class.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection) {

            // Create the resultset if it doesn't exist or needs to be recreated

            if (resultset == null || resultset.IsClosed) {

                // Make sure we close the old resultset before opening a new one

                if (resultset != null) {
                    // A closed resultset is disposed before a new one replaces it, so only one is
                    // held per instance.
                    resultset.Dispose();
                }

                // The field list must cover every column read by ReadResultset and written by
                // WriteResultset. A new column has to be added here too, or reading and writing it
                // through this resultset will not work.
                resultset = Sql.CreateUpdateableResultset(connection, new Field[] { OpenShiftAssignmentSchema.ID, 
                    OpenShiftAssignmentSchema.IsActive, OpenShiftAssignmentSchema.ShiftID, 
                    OpenShiftAssignmentSchema.Position_DefID, OpenShiftAssignmentSchema.Skill_DefID, 
                    OpenShiftAssignmentSchema.AssignmentReason_DefID, OpenShiftAssignmentSchema.RequiredCount, 
                    OpenShiftAssignmentSchema.Date, OpenShiftAssignmentSchema.IsOnCall, 
                    OpenShiftAssignmentSchema.IsShiftAdjusted, OpenShiftAssignmentSchema.AdjustedStartTime, 
                    OpenShiftAssignmentSchema.AdjustedDuration, OpenShiftAssignmentSchema.AdjustedUnpaidDuration, 
                    OpenShiftAssignmentSchema.Notes, OpenShiftAssignmentSchema.DateCreated, 
                    OpenShiftAssignmentSchema.LastUpdated });
            }

            // Read, ReadAll, Create, Update, Delete and GetDictionary all reuse this one
            // resultset, and each call repositions it. Callers must not rely on where it points
            // between calls.
            return resultset;
        }

        /// <summary>
        /// Retrieves a boolean flag indicating whether or not this class will use a dictionary to lookup results.
        /// </summary>
        private bool UseDictionary {

            get {
                // While this returns false, Read, ReadAll and the persistence methods take their
                // resultset paths and the dictionary field stays null.
                return false;  // The queries are fast enough as is
            }
        }

        /// <summary>
        /// Retrieves the dictionary of entities keyed by their IDs.  The dictionary will be populated on a
        /// first-come-first-serve basis.
        /// </summary>
        private Dictionary<Int32, OpenShiftAssignment> GetDictionary(ConnectionWrapper connection) {

            if (! UseDictionary) {
                // GetDictionary is only valid while UseDictionary is true. Every caller checks the
                // flag before calling it.
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The dictionary is rebuilt from the whole table whenever the resultset is missing or
            // closed, because GetResultset will replace it with a new one.
            if (resultset == null || resultset.IsClosed || dictionary == null) {

                // Create the new dictionary

                dictionary = new Dictionary<Int32, OpenShiftAssignment>();

                // Populate the dictionary with the entire table contents. 

                ResultsetWrapper resultset = GetResultset(connection);
                // This local hides the field of the same name for the rest of the block; both
                // refer to the same cached resultset. ReadFirst returns false on an empty table,
                // which leaves the dictionary empty.
                Boolean moreRow = resultset.ReadFirst();

                while (moreRow) {
                    OpenShiftAssignment obj = new OpenShiftAssignment();
                    ReadResultset(obj, connection, resultset);
                    // Dictionary.Add throws on a duplicate key, so unlike PopulateDictionary this
                    // load fails if two rows share an ID.
                    dictionary.Add(obj.ID, obj);
                    moreRow = resultset.ReadNext();
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Takes a dataset row and converts its values into a dictionary object.  This method is called by
        /// various other methods in the application that issue queries and wish to interpret the results.
        /// </summary>
        internal void PopulateDictionary(Dictionary<Int32, OpenShiftAssignment> dictionary, ConnectionWrapper connection, DataTable table) {
            
            OpenShiftAssignment obj;

            foreach (DataRow row in table.Rows) {
                obj = new OpenShiftAssignment();
                obj.ID = Sql.ReadInt(row, OpenShiftAssignmentSchema.ID);
                obj.IsActive = Sql.ReadBoolean(row, OpenShiftAssignmentSchema.IsActive);
                obj.Shift = new Shift(Sql.ReadInt(row, OpenShiftAssignmentSchema.ShiftID));
                obj.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, OpenShiftAssignmentSchema.Position_DefID));
                obj.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, OpenShiftAssignmentSchema.Skill_DefID));
                obj.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, OpenShiftAssignmentSchema.AssignmentReason_DefID));
                obj.RequiredCount = Sql.ReadDouble(row, OpenShiftAssignmentSchema.RequiredCount);
                obj.Date = Sql.ReadDateTime(row, OpenShiftAssignmentSchema.Date);
                obj.IsOnCall = Sql.ReadBoolean(row, OpenShiftAssignmentSchema.IsOnCall);
                obj.IsShiftAdjusted = Sql.ReadBoolean(row, OpenShiftAssignmentSchema.IsShiftAdjusted);
                obj.AdjustedStartTime = Sql.ReadTime(row, OpenShiftAssignmentSchema.AdjustedStartTime);
                obj.AdjustedDuration = Sql.ReadInt(row, OpenShiftAssignmentSchema.AdjustedDuration);
                obj.AdjustedUnpaidDuration = Sql.ReadInt(row, OpenShiftAssignmentSchema.AdjustedUnpaidDuration);
                obj.Notes = Sql.ReadString(row, OpenShiftAssignmentSchema.Notes);
                obj.DateCreated = Sql.ReadDateTime(row, OpenShiftAssignmentSchema.DateCreated);
                obj.LastUpdated = Sql.ReadDateTime(row, OpenShiftAssignmentSchema.LastUpdated);
                // Cleared after every field is assigned, so Save does not send a freshly loaded
                // row to Update.
                obj.IsDirty = false;

                // Duplicate IDs in the table are skipped, so the first row with a given ID wins
                // and any entry already in the passed dictionary is kept.
                if (! dictionary.ContainsKey(obj.ID)) {
                    dictionary.Add(obj.ID, obj);
                }
            }
        }

        /// <summary>
        /// Reads the field values from the information viewer that should already be positioned.
        /// </summary>
        private void ReadResultset(OpenShiftAssignment entity, ConnectionWrapper connection, ResultsetWrapper resultset) {
            
            // The resultset must be non-null and already positioned on a row, by SeekRecord,
            // ReadFirst or ReadNext.
            ArgumentValidation.CheckNull(resultset, "resultset");
            
            entity.ID = Sql.ReadInt(resultset, OpenShiftAssignmentSchema.ID);
            entity.IsActive = Sql.ReadBoolean(resultset, OpenShiftAssignmentSchema.IsActive);
            entity.Shift = new Shift(Sql.ReadInt(resultset, OpenShiftAssignmentSchema.ShiftID));
            entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, OpenShiftAssignmentSchema.Position_DefID));
            entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, OpenShiftAssignmentSchema.Skill_DefID));
            entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, OpenShiftAssignmentSchema.AssignmentReason_DefID));
            entity.RequiredCount = Sql.ReadDouble(resultset, OpenShiftAssignmentSchema.RequiredCount);
            entity.Date = Sql.ReadDateTime(resultset, OpenShiftAssignmentSchema.Date);
            entity.IsOnCall = Sql.ReadBoolean(resultset, OpenShiftAssignmentSchema.IsOnCall);
            entity.IsShiftAdjusted = Sql.ReadBoolean(resultset, OpenShiftAssignmentSchema.IsShiftAdjusted);
            entity.AdjustedStartTime = Sql.ReadTime(resultset, OpenShiftAssignmentSchema.AdjustedStartTime);
            entity.AdjustedDuration = Sql.ReadInt(resultset, OpenShiftAssignmentSchema.AdjustedDuration);
            entity.AdjustedUnpaidDuration = Sql.ReadInt(resultset, OpenShiftAssignmentSchema.AdjustedUnpaidDuration);
            entity.Notes = Sql.ReadString(resultset, OpenShiftAssignmentSchema.Notes);
            entity.DateCreated = Sql.ReadDateTime(resultset, OpenShiftAssignmentSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, OpenShiftAssignmentSchema.LastUpdated);
            // Cleared last for the same reason as in PopulateDictionary: a row just read from the
            // table is not treated as changed.
            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes the field values into the information viewer.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, OpenShiftAssignment entity) {
            
            // ID is never written. On create it comes back from SaveNewRecord, and on update the
            // preceding SeekRecord has already placed the resultset on the row.
            Sql.Write(resultset, OpenShiftAssignmentSchema.IsActive, entity.IsActive);
            // Shift, Position, Skill and AssignmentReason are dereferenced for their IDs, so all
            // four must be non-null before Create or Update, or a NullReferenceException is
            // thrown.
            Sql.Write(resultset, OpenShiftAssignmentSchema.ShiftID, entity.Shift.ID);
            Sql.Write(resultset, OpenShiftAssignmentSchema.Position_DefID, entity.Position.ID);
            Sql.Write(resultset, OpenShiftAssignmentSchema.Skill_DefID, entity.Skill.ID);
            Sql.Write(resultset, OpenShiftAssignmentSchema.AssignmentReason_DefID, entity.AssignmentReason.ID);
            Sql.Write(resultset, OpenShiftAssignmentSchema.RequiredCount, entity.RequiredCount);
            Sql.Write(resultset, OpenShiftAssignmentSchema.Date, entity.Date);
            Sql.Write(resultset, OpenShiftAssignmentSchema.IsOnCall, entity.IsOnCall);
            Sql.Write(resultset, OpenShiftAssignmentSchema.IsShiftAdjusted, entity.IsShiftAdjusted);
            Sql.Write(resultset, OpenShiftAssignmentSchema.AdjustedStartTime, entity.AdjustedStartTime);
            Sql.Write(resultset, OpenShiftAssignmentSchema.AdjustedDuration, entity.AdjustedDuration);
            Sql.Write(resultset, OpenShiftAssignmentSchema.AdjustedUnpaidDuration, entity.AdjustedUnpaidDuration);
            Sql.Write(resultset, OpenShiftAssignmentSchema.Notes, entity.Notes);
            // WriteResultset serves both Create and Update. DateCreated takes the local time only
            // on create (ID still 0), and LastUpdated takes it on every save. The entity's own
            // DateCreated and LastUpdated in memory are not changed here.
            if (entity.ID == 0) {
                Sql.Write(resultset, OpenShiftAssignmentSchema.DateCreated, DateTime.Now);
            }
            Sql.Write(resultset, OpenShiftAssignmentSchema.LastUpdated, DateTime.Now);
        }
        #endregion

        #region Public Methods
        public OpenShiftAssignment Read(ConnectionWrapper connection, Int32 id) {
            
            OpenShiftAssignment obj = null;

            if (UseDictionary) {

                // Open the dictionary/cache that holds all instances of this class

                Dictionary<Int32, OpenShiftAssignment> dictionary = GetDictionary(connection);

                // Check to see if the specified entity is in it

                if (dictionary.ContainsKey(id)) {
                    // Callers get a copy, so their edits do not change the cached entity until a
                    // save replaces it.
                    obj = dictionary[id].Clone();  // Clone the object to prevent transaction leakage
                    obj.Position = DefinitionPersistence.Instance.Read(connection, obj.Position.ID);
                    obj.Skill = DefinitionPersistence.Instance.Read(connection, obj.Skill.ID);
                    obj.AssignmentReason = DefinitionPersistence.Instance.Read(connection, obj.AssignmentReason.ID);
                    obj.IsDirty = false;
                }
                else {
                    // A missing ID yields a new, empty entity rather than null, which matches the
                    // resultset path below.
                    obj = new OpenShiftAssignment();  // Prevent returning null in-sync with non-dictionary read
                }
            }
            else {

                // Seek the record and read the data from the resultset

                ResultsetWrapper resultset = GetResultset(connection);
                obj = new OpenShiftAssignment();

                // When the seek fails, obj stays a new, unfilled entity rather than null.
                if (resultset.SeekRecord(id)) {
                    ReadResultset(obj, connection, resultset);
                    obj.Position = DefinitionPersistence.Instance.Read(connection, obj.Position.ID);
                    obj.Skill = DefinitionPersistence.Instance.Read(connection, obj.Skill.ID);
                    obj.AssignmentReason = DefinitionPersistence.Instance.Read(connection, obj.AssignmentReason.ID);
                    obj.IsDirty = false;
                }
            }

            return obj;
        }

        internal List<OpenShiftAssignment> ReadAll(ConnectionWrapper connection) {

            List<OpenShiftAssignment> list = new List<OpenShiftAssignment>();

            if (UseDictionary) {

                // Open the dictionary/cache that holds all instances of this class

                Dictionary<Int32, OpenShiftAssignment> dictionary = GetDictionary(connection);

                foreach (OpenShiftAssignment obj in dictionary.Values) {
                    OpenShiftAssignment clone = obj.Clone();
                    clone.Position = DefinitionPersistence.Instance.Read(connection, clone.Position.ID);
                    clone.Skill = DefinitionPersistence.Instance.Read(connection, clone.Skill.ID);
                    clone.AssignmentReason = DefinitionPersistence.Instance.Read(connection, clone.AssignmentReason.ID);
                    clone.IsDirty = false;
                    list.Add(clone);
                }
            }
            else {

                // Read every row one by one and add it to the list

                ResultsetWrapper resultset = GetResultset(connection);
                // ReadFirst returns false on an empty table, so an empty list is returned.
                Boolean moreRow = resultset.ReadFirst();

                while (moreRow) {
                    OpenShiftAssignment obj = new OpenShiftAssignment();
                    ReadResultset(obj, connection, resultset);
                    obj.Position = DefinitionPersistence.Instance.Read(connection, obj.Position.ID);
                    obj.Skill = DefinitionPersistence.Instance.Read(connection, obj.Skill.ID);
                    obj.AssignmentReason = DefinitionPersistence.Instance.Read(connection, obj.AssignmentReason.ID);
                    obj.IsDirty = false;
                    list.Add(obj);
                    moreRow = resultset.ReadNext();
                }
            }

            return list;
        }

        public Boolean Save(ConnectionWrapper connection, OpenShiftAssignment entity) {
            
            Boolean success = true;

            if (success) {

                // If the item is dirty or new then save it, otherwise skip it

                if (entity.MarkedForDeletion) {
                    success &= Delete(connection, entity);
                }
                else if (entity.ID == 0) {
                    // An ID of 0 means the row has not been stored yet. An entity with a non-zero
                    // ID that is neither dirty nor marked for deletion is skipped, and true is
                    // returned.
                    success &= Create(connection, entity);
                }
                else if (entity.IsDirty) {
                    success &= Update(connection, entity);
                }
            }

            return success;
        }   

        public Boolean BulkSave(ConnectionWrapper connection, List<OpenShiftAssignment> entities) {

            Boolean success = true;

            foreach (OpenShiftAssignment entity in entities) {

                success &= Save(connection, entity);

                // Stops at the first failure and leaves later entities unsaved. Rows already saved
                // earlier in the list are not undone here. An empty list returns true.
                if (! success) {
                    break;
                }
            }

            return success;
        }

        public void Populate(OpenShiftAssignment entity, ConnectionWrapper connection, DataRow row) {

            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, OpenShiftAssignmentSchema.ID);
            entity.IsActive = Sql.ReadBoolean(row, OpenShiftAssignmentSchema.IsActive);
            entity.Shift = new Shift(Sql.ReadInt(row, OpenShiftAssignmentSchema.ShiftID));
            entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, OpenShiftAssignmentSchema.Position_DefID));
            entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, OpenShiftAssignmentSchema.Skill_DefID));
            entity.AssignmentReason = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, OpenShiftAssignmentSchema.AssignmentReason_DefID));
            entity.RequiredCount = Sql.ReadDouble(row, OpenShiftAssignmentSchema.RequiredCount);
            entity.Date = Sql.ReadDateTime(row, OpenShiftAssignmentSchema.Date);
            entity.IsOnCall = Sql.ReadBoolean(row, OpenShiftAssignmentSchema.IsOnCall);
            entity.IsShiftAdjusted = Sql.ReadBoolean(row, OpenShiftAssignmentSchema.IsShiftAdjusted);
            entity.AdjustedStartTime = Sql.ReadTime(row, OpenShiftAssignmentSchema.AdjustedStartTime);
            entity.AdjustedDuration = Sql.ReadInt(row, OpenShiftAssignmentSchema.AdjustedDuration);
            entity.AdjustedUnpaidDuration = Sql.ReadInt(row, OpenShiftAssignmentSchema.AdjustedUnpaidDuration);
            entity.Notes = Sql.ReadString(row, OpenShiftAssignmentSchema.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, OpenShiftAssignmentSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, OpenShiftAssignmentSchema.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Unlike Populate, this leaves Shift, Position, Skill and AssignmentReason as they already
        /// are on the entity and needs no connection.
        /// </summary>
        internal void PopulateNoChildren(OpenShiftAssignment entity, DataRow row) {

            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, OpenShiftAssignmentSchema.ID);
            entity.IsActive = Sql.ReadBoolean(row, OpenShiftAssignmentSchema.IsActive);
            entity.RequiredCount = Sql.ReadDouble(row, OpenShiftAssignmentSchema.RequiredCount);
            entity.Date = Sql.ReadDateTime(row, OpenShiftAssignmentSchema.Date);
            entity.IsOnCall = Sql.ReadBoolean(row, OpenShiftAssignmentSchema.IsOnCall);
            entity.IsShiftAdjusted = Sql.ReadBoolean(row, OpenShiftAssignmentSchema.IsShiftAdjusted);
            entity.AdjustedStartTime = Sql.ReadTime(row, OpenShiftAssignmentSchema.AdjustedStartTime);
            entity.AdjustedDuration = Sql.ReadInt(row, OpenShiftAssignmentSchema.AdjustedDuration);
            entity.AdjustedUnpaidDuration = Sql.ReadInt(row, OpenShiftAssignmentSchema.AdjustedUnpaidDuration);
            entity.Notes = Sql.ReadString(row, OpenShiftAssignmentSchema.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, OpenShiftAssignmentSchema.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, OpenShiftAssignmentSchema.LastUpdated);
            entity.IsDirty = false;
        }

        #endregion

        #region Persistence

        private Boolean Delete(ConnectionWrapper connection, OpenShiftAssignment entity) {
            
            Boolean success = true;

            // Seek to the specified record

            ResultsetWrapper resultset = GetResultset(connection);

            // A failed seek leaves success true, so deleting a row that is not in the table counts
            // as success.
            if (resultset.SeekRecord(entity.ID)) {
                
                // Delete the record

                success &= resultset.Delete();

                if (success && UseDictionary) {
                    
                    // Remove the the object from the dictionary

                    Dictionary<Int32, OpenShiftAssignment> dictionary = GetDictionary(connection);

                    if (dictionary.ContainsKey(entity.ID)) {
                        dictionary.Remove(entity.ID);
                    }
                }
            }

            return success;
        }

        private Boolean Create(ConnectionWrapper connection, OpenShiftAssignment entity) {
            
            Boolean success = true;

            // Create the new record

            ResultsetWrapper resultset = GetResultset(connection);
            // The remaining steps run only if a new record could be opened. Otherwise Create
            // returns false and the entity is left unchanged.
            success &= resultset.CreateNewRecord();

            if (success) {

                // Write the data

                WriteResultset(resultset, entity);

                // Save the new record

                Int32 newID = 0;
                // The entity's ID is assigned only when the save succeeds. On failure the ID stays
                // as it was, so a later Save with ID 0 tries Create again.
                success &= resultset.SaveNewRecord(out newID);

                if (success) {

                    // Update the entity

                    entity.ID = newID;
                    entity.IsDirty = false;

                    if (UseDictionary) {
                            
                            // Add the new object to the dictionary

                            Dictionary<Int32, OpenShiftAssignment> dictionary = GetDictionary(connection);
                            
                            if (! dictionary.ContainsKey(entity.ID)) {
                                // A clone of the caller's instance goes into the dictionary.
                                // Later edits to it reach the cache only when saved, and reads
                                // hand out clones too.
                                dictionary.Add(entity.ID, entity.Clone());
                            }
                    }
                }
            }

            return success;
        }

        private Boolean Update(ConnectionWrapper connection, OpenShiftAssignment entity) {
            
            Boolean success = true;
            
            // Lock the specified record for editing

            ResultsetWrapper resultset = GetResultset(connection);
            // When the row cannot be found, nothing is written and Update returns false.
            success &= resultset.SeekRecord(entity.ID);

            if (success) {

                // Write the data

                WriteResultset(resultset, entity);

                // Update the record

                success &= resultset.Update();

                if (success) {
                    entity.IsDirty = false;

                    if (UseDictionary) {
                        
                        // Update the entity in the dictionary

                        Dictionary<Int32, OpenShiftAssignment> dictionary = GetDictionary(connection);
                        
                        if (dictionary.ContainsKey(entity.ID)) {
                            // Replaces the cached entry with a copy of the caller's instance. An ID
                            // missing from the dictionary is treated as an error.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else {
                            ArgumentValidation.Fail("Could not update OpenShiftAssignment with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return success;
        }

        #endregion
    }
}
