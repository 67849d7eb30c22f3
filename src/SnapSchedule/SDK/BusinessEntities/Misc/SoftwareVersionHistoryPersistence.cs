using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc
{
    /// <summary>
    /// Persistence for SoftwareVersionHistory rows. Each thread gets one instance through Instance,
    /// which holds one updateable resultset over six columns. Caching is off.
    /// </summary>
    internal class SoftwareVersionHistoryPersistence : BaseEntityPersistence
    {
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
            // A closed resultset is disposed and reopened. The column list must cover every column
            // read and written below.
            if (resultset == null || resultset.IsClosed)
            {
                if (resultset != null)
                    resultset.Dispose();
                resultset = Sql.CreateUpdateableResultset
                    (
                        connection,
                            Schema.SoftwareVersionHistory.ID,
                            Schema.SoftwareVersionHistory.Version,
                            Schema.SoftwareVersionHistory.Description,
                            Schema.SoftwareVersionHistory.ReleaseDate,
                            Schema.SoftwareVersionHistory.DateCreated,
                            Schema.SoftwareVersionHistory.LastUpdated
                    );
            }
            
            return resultset;
        }

        /// <summary>
        /// Whether or not this class should cache its entries
        /// </summary>
        private bool UseDictionary
        {
            // Always false, so this table is never cached. Read seeks the resultset and ReadAll
            // scans it on every call. Calling GetDictionary ends in ArgumentValidation.Fail.
            get { return false; }
        }

        /// <summary>
        /// This is a in-memory cache of SoftwareVersionHistory instances
        /// This is used to grab data seperate from the resultsets.
        /// </summary>
        /// <param name="connection">The connection so populate the dictionary with</param>
        /// <returns>The resultset cache</returns>
        Dictionary<int, SoftwareVersionHistory> dictionary;
        private Dictionary<int, SoftwareVersionHistory> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, SoftwareVersionHistory>();
                ResultsetWrapper resultset = GetResultset(connection);
                bool not_eof = resultset.ReadFirst();
                while (not_eof)
                {
                    SoftwareVersionHistory e = new SoftwareVersionHistory();
                    ReadResultset(e, connection, resultset);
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
        internal void PopulateDictionary(Dictionary<int, SoftwareVersionHistory> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                SoftwareVersionHistory e = new SoftwareVersionHistory();
                
                e.ID = Sql.ReadInt(row, Schema.SoftwareVersionHistory.ID);
                e.Version = Sql.ReadString(row, Schema.SoftwareVersionHistory.Version);
                e.Description = Sql.ReadString(row, Schema.SoftwareVersionHistory.Description);
                e.ReleaseDate = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.ReleaseDate);
                e.DateCreated = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.DateCreated);
                e.LastUpdated = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.LastUpdated);
                
                e.IsDirty = false;

                // Fills only the dictionary passed in and works regardless of UseDictionary. For a
                // repeated ID, the existing entry or the first row wins.
                if (!dictionary.ContainsKey(e.ID))
                    dictionary.Add(e.ID, e);
            }
        }

        /// <summary>
        /// This is called to read data straight from its resultset seperate from a search.
        /// </summary>
        /// <param name="resultset">The resultset wrapper to grab the data from</param>
        private void ReadResultset(SoftwareVersionHistory entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            
                entity.ID = Sql.ReadInt(resultset, Schema.SoftwareVersionHistory.ID);
            entity.Version = Sql.ReadString(resultset, Schema.SoftwareVersionHistory.Version);
            entity.Description = Sql.ReadString(resultset, Schema.SoftwareVersionHistory.Description);
            entity.ReleaseDate = Sql.ReadDateTime(resultset, Schema.SoftwareVersionHistory.ReleaseDate);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.SoftwareVersionHistory.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.SoftwareVersionHistory.LastUpdated);
                
            // Cleared last so the entity starts out unchanged; otherwise Save would send it back
            // as an Update.
            entity.IsDirty = false;
        }

        /// <summary>
        /// This is called with the resultset of when creating or updating.
        /// </summary>
        /// <param name="resultset">The resultset wrapper to write the data to</param>
        private void WriteResultset(ResultsetWrapper resultset, SoftwareVersionHistory entity)
        {
            Sql.Write(resultset, Schema.SoftwareVersionHistory.Version, entity.Version);
            Sql.Write(resultset, Schema.SoftwareVersionHistory.Description, entity.Description);
            Sql.Write(resultset, Schema.SoftwareVersionHistory.ReleaseDate, entity.ReleaseDate);
            // DateCreated gets the current local time only on Create (ID still 0); LastUpdated gets
            // it on every Create and Update. The entity's own timestamps and ID are not written.
            if (entity.ID == 0)
                Sql.Write(resultset, Schema.SoftwareVersionHistory.DateCreated, DateTime.Now);
            Sql.Write(resultset, Schema.SoftwareVersionHistory.LastUpdated, DateTime.Now);
        }

        /// <summary>
        /// Reads the SoftwareVersionHistory with the given id. If none is found an empty
        /// entity is returned.
        /// </summary>
        /// <param name="connection">The connection to make the query over</param>
        /// <param name="id">The id of the entity to read</param>
        /// <returns>The matching entity, or an empty one</returns>
        public SoftwareVersionHistory Read(ConnectionWrapper connection, int id)
        {
            SoftwareVersionHistory entity = null;

            //FIRST: see if the SoftwareVersionHistory exists, if it doesnt, create a new one and return that
            if (UseDictionary)
            {
                //Grab the dictionary containing the SoftwareVersionHistory. This dictionary could be empty
                Dictionary<int, SoftwareVersionHistory> dictionary = GetDictionary(connection);

                if (dictionary.ContainsKey(id))
                {
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                    entity = new SoftwareVersionHistory();
            }
            else
            {
                //Create the SoftwareVersionHistory resultset and attempt to seek for a record with a 
                //id that matched the that in the database.
                ResultsetWrapper resultset = GetResultset(connection);

                //Create a new SoftwareVersionHistory entity, nothing has been read
                entity = new SoftwareVersionHistory();

                //If the SoftwareVersionHistory was found, fill it, otherwise return the empty one
                if (resultset.SeekRecord(id))
                {                    
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }            

            return entity;
        }

        /// <summary>
        /// Reads all the SoftwareVersionHistory entities.
        /// </summary>
        /// <param name="connection">The connection to make the query over</param>
        /// <returns>All the entities of this table</returns>
        internal List<SoftwareVersionHistory> ReadAll(ConnectionWrapper connection)
        {
            List<SoftwareVersionHistory> list = new List<SoftwareVersionHistory>();

            if (UseDictionary)
            {
                Dictionary<int, SoftwareVersionHistory> dictionary = GetDictionary(connection);
                foreach (SoftwareVersionHistory entity in dictionary.Values)
                {
                    SoftwareVersionHistory _entity = entity.Clone();
                    _entity.IsDirty = false;
                    list.Add(_entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                // Each call restarts from the first row and builds new entities, so nothing is
                // reused from an earlier call.
                bool not_eof = resultset.ReadFirst();
                while (not_eof)
                {
                    SoftwareVersionHistory entity = new SoftwareVersionHistory();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    list.Add(entity);
                    not_eof = resultset.ReadNext();
                }
            }

            return list;
        }

        /// <summary>
        /// Saves the SoftwareVersionHistory entity, will perform a create/update/delete
        /// this depends on the IsDirty and MarkForDelete switches.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entity">The SoftwareVersionHistory entity</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        public bool Save(ConnectionWrapper connection, SoftwareVersionHistory entity)
        {
            bool success = true;
            if (success)
            {
                // Deletion is tested first, then ID 0 means Create. Only a dirty entity with an ID
                // is updated; anything else reports true without touching the table.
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
        /// Saves a list of SoftwareVersionHistory entity, will perform a create/update/delete
        /// this depends on the IsDirty and MarkForDelete switches.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entities">The list of SoftwareVersionHistory entities</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        public bool BulkSave(ConnectionWrapper connection, List<SoftwareVersionHistory> entities)
        {
            bool success = true;
            // Stops at the first failure, leaving earlier saves in place. An empty list returns
            // true.
            foreach (SoftwareVersionHistory e in entities)
            {
                success &= Save(connection, e);
                if (!success)
                    break;
            }

            return success;
        }

        public void Populate(SoftwareVersionHistory entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            
            entity.ID = Sql.ReadInt(row, Schema.SoftwareVersionHistory.ID);
            entity.Version = Sql.ReadString(row, Schema.SoftwareVersionHistory.Version);
            entity.Description = Sql.ReadString(row, Schema.SoftwareVersionHistory.Description);
            entity.ReleaseDate = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.ReleaseDate);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.SoftwareVersionHistory.LastUpdated);
                    
            entity.IsDirty = false;
        }

        /// <summary>
        /// Deletes the SoftwareVersionHistory entity.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entity">The SoftwareVersionHistory entity</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        private bool Delete(ConnectionWrapper connection, SoftwareVersionHistory entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // A missing record deletes nothing and still returns true.
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();

                if (success && UseDictionary)
                {
                    Dictionary<int, SoftwareVersionHistory> dictionary = GetDictionary(connection);
                    //DO NOT THROW AN EXCEPTION IF THIS DOES NOT CONTAIN DICTIONARY
                    if (dictionary.ContainsKey(entity.ID))
                        dictionary.Remove(entity.ID);
                }
                
            }

            return success;
        }

        /// <summary>
        /// Creates the SoftwareVersionHistory entity.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entity">The SoftwareVersionHistory entity</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        private bool Create(ConnectionWrapper connection, SoftwareVersionHistory entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);

            success &= resultset.CreateNewRecord();
            if (success)
            {
                WriteResultset(resultset, entity);
                int id = 0;
                // On failure entity.ID stays 0, so saving it again attempts another Create.
                success &= resultset.SaveNewRecord(out id);
                if (success)
                {
                    entity.ID = id;
                    entity.IsDirty = false;
                    
                    if (UseDictionary)
                    {
                        Dictionary<int, SoftwareVersionHistory> dictionary = GetDictionary(connection);

                        if (!dictionary.ContainsKey(entity.ID))
                            dictionary.Add(entity.ID, entity.Clone());
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Updates the SoftwareVersionHistory entity.
        /// </summary>
        /// <param name="connection">The connection object being used</param>
        /// <param name="entity">The SoftwareVersionHistory entity</param>
        /// <returns>Whether or not the save attempt was successfull</returns>
        private bool Update(ConnectionWrapper connection, SoftwareVersionHistory entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);

            // A record that cannot be found makes Update return false.
            success &= resultset.SeekRecord(entity.ID);
            if (success)
            {
                WriteResultset(resultset, entity);
                success &= resultset.Update();
                if (success)
                {
                    entity.IsDirty = false;

                    // Never taken here, because UseDictionary is false.
                    if (UseDictionary)
                    {
                        Dictionary<int, SoftwareVersionHistory> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                            dictionary[entity.ID] = entity.Clone();
                        else
                            ArgumentValidation.Fail("Could not update SoftwareVersionHistory with ID={0} in dictionary.", entity.ID);
                    }                   
                }                
            }

            return success;
        }

        /// <summary>
        /// Internal singleton of this persistence class
        /// </summary>
        [ThreadStatic]
        private static SoftwareVersionHistoryPersistence instance;

        /// <summary>
        /// Singleton of this persistence class
        /// </summary>
        public static SoftwareVersionHistoryPersistence Instance
        {
            get
            {
                // ThreadStatic: each thread lazily builds its own instance and resultset.
                if (instance == null)
                    instance = new SoftwareVersionHistoryPersistence();

                return instance;
            }
        }


        /// <summary>
        /// Public, so instances made directly get their own resultset, separate from the thread's
        /// Instance.
        /// </summary>
        public SoftwareVersionHistoryPersistence() { }

        /// <summary>
        /// Clears the singleton of the current thread.
        /// </summary>
        public static void KillInstance()
        {
            // Only the calling thread's instance is dropped; the next Instance call on this thread
            // opens a new resultset.
            if (instance != null)
                instance = null;
        }
    }
}
