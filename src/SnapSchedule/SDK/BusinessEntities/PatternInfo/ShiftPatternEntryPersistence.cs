using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.PatternInfo
{
    /// <summary>
    /// Shift Pattern Entry Persistence Class.
    /// </summary>
    internal class ShiftPatternEntryPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// Internal singleton of this persistence class
        /// </summary>
        [ThreadStatic]
        private static ShiftPatternEntryPersistence instance;

        /// <summary>
        /// Singleton of this persistence class
        /// </summary>
        public static ShiftPatternEntryPersistence Instance
        {
            // The field is ThreadStatic, so it starts null on every thread. Each thread builds its
            // own instance with its own resultset and cache, and none of these are shared between
            // threads.
            get
            {
                if (instance == null)
                    instance = new ShiftPatternEntryPersistence();

                return instance;
            }
        }

        /// <summary>
        /// Clears the singleton of the current thread.
        /// </summary>
        public static void KillInstance()
        {
            // Only the calling thread's instance is dropped. The next Instance call on this thread
            // starts with a fresh resultset and an empty cache.
            if (instance != null)
                instance = null;
        }

        /// <summary>
        /// The Resultset to this entity's table. This resultset can be used
        /// to manipulate data 1 row at a time. All the information will be in the resultset
        /// and will not need to be re-queryed. This also means that you are going to have to
        /// be very careful when you use this resultset because you have to manage it very closely.
        /// </summary>
        /// <param name="connection">The connection to make the query over</param>
        /// <returns>The opened ResultsetWrapper to this entity's table</returns>
        private ResultsetWrapper resultset;
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // A closed resultset is disposed and reopened rather than reused. The column list must
            // cover every column that ReadResultset and WriteResultset touch.
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                    resultset.Dispose();
                resultset = Sql.CreateUpdateableResultset(connection, Schema.ShiftPatternEntry.ID, Schema.ShiftPatternEntry.ShiftPatternID, Schema.ShiftPatternEntry.PatternNumber, Schema.ShiftPatternEntry.DayNumber, Schema.ShiftPatternEntry.ShiftID, Schema.ShiftPatternEntry.DateCreated, Schema.ShiftPatternEntry.LastUpdated);
            }
            
            return resultset;
        }

        /// <summary>
        /// Whether or not this class should cache its entries
        /// </summary>
        private bool UseDictionary
        {
            // Always true, so the resultset branches in Read and ReadAll are never taken for this
            // class.
            get { return true; }
        }

        /// <summary>
        /// This is a in-memory cache of ShiftPatternEntry instances
        /// This is used to grab data seperate from the resultsets.
        /// </summary>
        /// <param name="connection">The connection so populate the dictionary with</param>
        /// <returns>The resultset cache</returns>
        Dictionary<int, ShiftPatternEntry> dictionary;
        private Dictionary<int, ShiftPatternEntry> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

            // The cache is rebuilt from the table whenever the shared resultset is missing or
            // closed. Entries added by Create or replaced by Update are then dropped and read back
            // from the table. This check runs before GetResultset, which reopens the resultset.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, ShiftPatternEntry>();
                // This local hides the field. GetResultset also stores the opened resultset in the
                // field, so the check above passes on the next call.
                ResultsetWrapper resultset = GetResultset(connection);
                bool not_eof = resultset.ReadFirst();
                while (not_eof)
                {
                    ShiftPatternEntry e = new ShiftPatternEntry();
                    ReadResultset(e, connection, resultset);
                    // Add throws on a repeated ID, so each row in the table must have a unique ID.
                    dictionary.Add(e.ID, e);
                    not_eof = resultset.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// This is used to populate the dictionary with data coming back from a query to the database
        /// instead of directly from its resultset.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, ShiftPatternEntry> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                ShiftPatternEntry e = new ShiftPatternEntry();

                                    e.ID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ID);
                    e.ShiftPatternID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftPatternID);
                    e.PatternNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.PatternNumber);
                    e.DayNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.DayNumber);
                            
                // This table holds only the shift's ID.
                e.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftID));
            
                            e.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.DateCreated);
                    e.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.LastUpdated);
                        
                // Cleared last so the entity starts out unchanged; otherwise Save would send it
                // back as an Update.
                e.IsDirty = false;

                // Rows whose ID is already in the passed dictionary are skipped, so an existing
                // entry or the first row for an ID wins.
                if (!dictionary.ContainsKey(e.ID))
                    dictionary.Add(e.ID, e);
            }
        }

        /// <summary>
        /// This is called to read data straight from its resultset seperate from a search.
        /// </summary>
        /// <param name="resultset">The resultset wrapper to grab the data from</param>
        private void ReadResultset(ShiftPatternEntry entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            
                    entity.ID = Sql.ReadInt(resultset, Schema.ShiftPatternEntry.ID);
                entity.ShiftPatternID = Sql.ReadInt(resultset, Schema.ShiftPatternEntry.ShiftPatternID);
                entity.PatternNumber = Sql.ReadInt(resultset, Schema.ShiftPatternEntry.PatternNumber);
                entity.DayNumber = Sql.ReadInt(resultset, Schema.ShiftPatternEntry.DayNumber);
                        
            entity.Shift = new Shift(Sql.ReadInt(resultset, Schema.ShiftPatternEntry.ShiftID));
        
                    entity.DateCreated = Sql.ReadDateTime(resultset, Schema.ShiftPatternEntry.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.ShiftPatternEntry.LastUpdated);
                    
            entity.IsDirty = false;
        }

        /// <summary>
        /// This is called with the resultset of when creating or updating.
        /// </summary>
        /// <param name="resultset">The resultset wrapper to write the data to</param>
        private void WriteResultset(ResultsetWrapper resultset, ShiftPatternEntry entity)
        {
                    Sql.Write(resultset, Schema.ShiftPatternEntry.ShiftPatternID, entity.ShiftPatternID);
                Sql.Write(resultset, Schema.ShiftPatternEntry.PatternNumber, entity.PatternNumber);
                Sql.Write(resultset, Schema.ShiftPatternEntry.DayNumber, entity.DayNumber);
                        
            // Shift must be set before Create or Update; a null Shift throws a
            // NullReferenceException here.
            Sql.Write(resultset, Schema.ShiftPatternEntry.ShiftID, entity.Shift.ID);
        
                    // DateCreated takes the current local time only when a new record is written
                    // (ID still 0); LastUpdated takes it on every write. The entity's own
                    // DateCreated and LastUpdated are never written. Neither is ID, which
                    // SaveNewRecord assigns.
                    if (entity.ID == 0)
                        Sql.Write(resultset, Schema.ShiftPatternEntry.DateCreated, DateTime.Now);
                Sql.Write(resultset, Schema.ShiftPatternEntry.LastUpdated, DateTime.Now);
                    }

        /// <summary>
        /// Reads the ShiftPatternEntry with the given id. If none is found an empty
        /// entity is returned.
        /// </summary>
        /// <param name="connection">The connection to make the query over</param>
        /// <param name="id">The id of the entity to read</param>
        /// <returns>The matching entity, or an empty one</returns>
        public ShiftPatternEntry Read(ConnectionWrapper connection, int id)
        {
            ShiftPatternEntry entity = null;

            //FIRST: see if the shiftpatternentry exists, if it doesnt, create a new one and return that
            if (UseDictionary)
            {
                //Grab the dictionary containing the shiftpatternentry. This dictionary could be empty
                Dictionary<int, ShiftPatternEntry> dictionary = GetDictionary(connection);

                if (dictionary.ContainsKey(id))
                {
                    // Callers get a clone and the cache keeps its own object, so their edits reach
                    // the cache only through Save.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                    entity = new ShiftPatternEntry();
            }
            else
            {
                //Create the shiftpatternentry resultset and attempt to seek for a record with a 
                //id that matched the that in the database.
                ResultsetWrapper resultset = GetResultset(connection);

                //Create a new shiftpatternentry entity, nothing has been read
                entity = new ShiftPatternEntry();

                //If the shiftpatternentry was found, fill it, otherwise return the empty one
                if (resultset.SeekRecord(id))
                {                    
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }            

            return entity;
        }

        /// <summary>
        /// Reads all the ShiftPatternEntry entities.
        /// </summary>
        /// <param name="connection">The connection to make the query over</param>
        /// <returns>All the entities of this table</returns>
        internal List<ShiftPatternEntry> ReadAll(ConnectionWrapper connection)
        {
            List<ShiftPatternEntry> list = new List<ShiftPatternEntry>();

            if (UseDictionary)
            {
                Dictionary<int, ShiftPatternEntry> dictionary = GetDictionary(connection);
                foreach (ShiftPatternEntry entity in dictionary.Values)
                {
                    ShiftPatternEntry _entity = entity.Clone();
                    _entity.IsDirty = false;
                    list.Add(_entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                bool not_eof = resultset.ReadFirst();
                while (not_eof)
                {
                    ShiftPatternEntry entity = new ShiftPatternEntry();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    list.Add(entity);
                    not_eof = resultset.ReadNext();
                }
            }

            return list;
        }

        /// <summary>
        /// Do not use this method, it is a backdoor for the Shift entitiy.
        /// </summary>
        /// <param name="connection">The connection to make the query over</param>
        /// <param name="parents">Not used, all entries are returned</param>
        /// <returns>All the entities of this table</returns>
        internal List<ShiftPatternEntry> ReadAll(ConnectionWrapper connection, List<ShiftPattern> parents)
        {
            // The parents list is ignored; every entry in the table is returned.
            return ReadAll(connection);
        }

        /// <summary>
        /// Saves the ShiftPatternEntry entity, will perform a create/update/delete
        /// this depends on the IsDirty and MarkForDelete switches.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entity">The ShiftPatternEntry entity</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        public bool Save(ConnectionWrapper connection, ShiftPatternEntry entity)
        {
            // success is still true here, so the branch below always runs.
            bool success = true;
            if (success)
            {
                // Deletion is tested first, so a marked entity is deleted even if it is dirty or
                // has ID 0. ID 0 means Create whether or not IsDirty is set. A clean entity with
                // an ID is a no-op that reports true.
                if (entity.MarkedForDeletion)
                    success &= Delete(connection, entity);
                else if (entity.ID == 0)
                    success &= Create(connection, entity);
                else if (entity.IsDirty)
                    success &= Update(connection, entity);
            }

            return success;

        }

        /// <summary>
        /// Saves a list of ShiftPatternEntry entity, will perform a create/update/delete
        /// this depends on the IsDirty and MarkForDelete switches.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entities">The list of ShiftPatternEntry entities</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        public bool BulkSave(ConnectionWrapper connection, List<ShiftPatternEntry> entities)
        {
            bool success = true;
            // Stops at the first failure. Entries saved before it stay saved, and later ones are
            // not tried. An empty list returns true.
            foreach (ShiftPatternEntry e in entities)
            {
                success &= Save(connection, e);
                if (!success)
                    break;
            }

            return success;
        }

        /// <summary>
        /// Deletes the ShiftPatternEntry entity.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entity">The ShiftPatternEntry entity</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        private bool Delete(ConnectionWrapper connection, ShiftPatternEntry entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // A missing record is not an error: nothing is deleted, the cache is left as is, and
            // true is returned.
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();

                if (success && UseDictionary)
                {
                    Dictionary<int, ShiftPatternEntry> dictionary = GetDictionary(connection);
                    //DO NOT THROW AN EXCEPTION IF THIS DOES NOT CONTAIN DICTIONARY
                    if (dictionary.ContainsKey(entity.ID))
                        dictionary.Remove(entity.ID);
                }
                
            }

            return success;
        }

        /// <summary>
        /// Creates the ShiftPatternEntry entity.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entity">The ShiftPatternEntry entity</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        private bool Create(ConnectionWrapper connection, ShiftPatternEntry entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);

            success &= resultset.CreateNewRecord();
            if (success)
            {
                WriteResultset(resultset, entity);
                int id = 0;
                // On failure entity.ID stays 0, so saving the same entity again attempts another
                // Create.
                success &= resultset.SaveNewRecord(out id);
                if (success)
                {
                    entity.ID = id;
                    entity.IsDirty = false;
                    
                    if (UseDictionary)
                    {
                        Dictionary<int, ShiftPatternEntry> dictionary = GetDictionary(connection);

                        // A clone of the caller's object goes into the cache. Changes the caller
                        // makes afterwards therefore do not show up in the cache until saved.
                        if (!dictionary.ContainsKey(entity.ID))
                            dictionary.Add(entity.ID, entity.Clone());
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Updates the ShiftPatternEntry entity.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entity">The ShiftPatternEntry entity</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        private bool Update(ConnectionWrapper connection, ShiftPatternEntry entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);

            // A record that cannot be found makes Update return false, which also stops BulkSave.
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
                        Dictionary<int, ShiftPatternEntry> dictionary = GetDictionary(connection);
                        // The cache now holds a copy of the caller's instance. A missing key after
                        // a successful database update means the cache and the table disagree.
                        if (dictionary.ContainsKey(entity.ID))
                            dictionary[entity.ID] = entity.Clone();
                        else
                            ArgumentValidation.Fail("Could not update ShiftPatternEntry with ID={0} in dictionary.", entity.ID);
                    }                   
                }                
            }

            return success;
        }

        /// <summary>
        /// Public, so instances can also be made outside Instance. Each one opens its own resultset
        /// and keeps its own cache.
        /// </summary>
        public ShiftPatternEntryPersistence() { }

        public void Populate(ShiftPatternEntry entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            
                    entity.ID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ID);
                entity.ShiftPatternID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftPatternID);
                entity.PatternNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.PatternNumber);
                entity.DayNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.DayNumber);
                        
            entity.Shift = new Shift(Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftID));
        
                    entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.LastUpdated);
                    
            entity.IsDirty = false;
        }

        /// <summary>
        /// Same as Populate, but Shift is left untouched.
        /// </summary>
        internal void PopulateNoChildren(ShiftPatternEntry entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            
                    entity.ID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ID);
                entity.ShiftPatternID = Sql.ReadInt(row, Schema.ShiftPatternEntry.ShiftPatternID);
                entity.PatternNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.PatternNumber);
                entity.DayNumber = Sql.ReadInt(row, Schema.ShiftPatternEntry.DayNumber);
                            
                    entity.DateCreated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.ShiftPatternEntry.LastUpdated);
                    
            entity.IsDirty = false;
        }
    }
}
