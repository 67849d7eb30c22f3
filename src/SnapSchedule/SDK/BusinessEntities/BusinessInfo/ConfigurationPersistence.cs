/*
 * Loads and saves Configuration rows through one updateable resultset and keeps a cache of every
 * row keyed by ID, filled by walking that resultset once and rebuilt whenever the resultset is
 * found null or closed. Read and ReadAll hand out clones from that cache and reload each clone's
 * EmailScheduleTemplate from DefinitionPersistence by its ID. Save chooses Delete, Create or
 * Update; each of these changes the database through the resultset first and changes the cache
 * only after that call succeeds. Populate, PopulateNoChildren and PopulateDictionary build
 * entities from DataRow objects instead of the resultset. Because the singleton field is
 * ThreadStatic, each thread gets its own instance, resultset and cache.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

using ConfigurationTable = TORSATRA.SnapSchedule.SDK.Schema.Configuration;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// This class handles all interaction with the database for the Configuration object.
    /// </summary>
    internal class ConfigurationPersistence : BaseEntityPersistence
    {
        /// <summary>
        /// This holds the resultset object used with all database transactions
        /// </summary>
        TORSATRA.SqlDriver.SDK.ResultsetWrapper resultset;

        /// <summary>
        /// Cache of every row keyed by ID. Read and ReadAll hand out clones, so edits to a returned
        /// object leave the cached entry unchanged, and Create and Update store a clone of the
        /// caller's object here.
        /// </summary>
        Dictionary<int, Configuration> dictionary;

        #region Instance Members

        /// <summary>
        /// Holds the single instance of this class
        /// </summary>
        [ThreadStatic]
        static ConfigurationPersistence instance = null;

        /// <summary>
        /// Readonly Access to the single instance of this class
        /// </summary>
        public static ConfigurationPersistence Instance
        {
            get
            {
                // The instance is created on first access, and ThreadStatic gives each thread its
                // own field, so two threads calling Instance get two separate objects that share
                // no resultset or cache.
                if (instance == null)
                {
                    instance = new ConfigurationPersistence();
                }

                return instance;
            }
        }

        /// <summary>
        /// Resets the instance of this class. Only called after the closure of a database.
        /// </summary>
        public static void KillInstance()
        {
            // Only the calling thread's instance is cleared, because the field is ThreadStatic.
            // The next Instance call on that thread builds a new object whose resultset and cache
            // start empty and are loaded again from the database.
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion

        #region Table level functions

        /// <summary>
        /// If the table resultset has not been initialised, then do so.
        /// Return a reference to the class resultset object reference;
        /// </summary>
        ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            // A closed resultset is replaced rather than reused. The old wrapper is disposed
            // before the new one is assigned so its resources are released.
            if(resultset == null || resultset.IsClosed)
            {
                if(resultset != null)
                {
                    resultset.Dispose();
                }

                // The list holds ID plus twelve data and timestamp columns. ReadResultset reads
                // all thirteen and WriteResultset writes every one except ID.
                resultset = Sql.CreateUpdateableResultset(connection, new Field[]
                {
                    ConfigurationTable.ID,
                    ConfigurationTable.LastEmployeeCode,
                    ConfigurationTable.FromName,
                    ConfigurationTable.FromEmailAddress,
                    ConfigurationTable.SmtpHost,
                    ConfigurationTable.SmtpPort,
                    ConfigurationTable.SmtpUseCredentials,
                    ConfigurationTable.SmtpUseSsl,
                    ConfigurationTable.SmtpUserName,
                    ConfigurationTable.SmtpPassword,
                    ConfigurationTable.EmailScheduleTemplate_DefID,
                    ConfigurationTable.DateCreated,
                    ConfigurationTable.LastUpdated
                });
            }

            return resultset;
        }

        /// <summary>
        /// Fixed at true, so Read, ReadAll, Delete, Create and Update all go through the cache.
        /// </summary>
        bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the cache and builds it from every row of the resultset when needed.
        /// </summary>
        Dictionary<int, Configuration> GetDictionary(ConnectionWrapper connection)
        {
            if(!this.UseDictionary)
            {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }

            // The cache is tied to the resultset. The first call, or any call after the resultset
            // closes, throws away all cached entries and reads the whole table again. The closed
            // state is tested here, before GetResultset replaces the resultset, so that a closed
            // resultset is what triggers the reload.
            if(resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, Configuration>();

                // This local hides the field of the same name, but GetResultset also assigns the
                // field, so both point to the same wrapper afterwards.
                ResultsetWrapper resultset = GetResultset(connection);

                // On an empty table ReadFirst returns false, which leaves an empty but non-null
                // cache, so later calls do not reload while the resultset stays open.
                bool recordExists = resultset.ReadFirst();

                while(recordExists)
                {
                    Configuration configuration = new Configuration();
                    ReadResultset(configuration, connection, resultset);
                    // Dictionary.Add throws on a duplicate key, so two rows with the same ID end
                    // the load with an exception.
                    dictionary.Add(configuration.ID, configuration);
                    recordExists = resultset.ReadNext();
                }
            }

            return this.dictionary;
        }

        /// <summary>
        /// Fills a dictionary supplied by the caller from a DataTable instead of the resultset, and
        /// does not touch this class's own cache. Each row costs one DefinitionPersistence read for
        /// its template.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, Configuration> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach(DataRow row in table.Rows)
            {
                Configuration configuration = new Configuration();
                configuration.ID = Sql.ReadInt(row, ConfigurationTable.ID);
                configuration.LastEmployeeCode = Sql.ReadString(row, ConfigurationTable.LastEmployeeCode);
                configuration.FromName = Sql.ReadString(row, ConfigurationTable.FromName);
                configuration.FromEmailAddress = Sql.ReadString(row, ConfigurationTable.FromEmailAddress);
                configuration.SmtpHost = Sql.ReadString(row, ConfigurationTable.SmtpHost);
                configuration.SmtpPort = Sql.ReadInt(row, ConfigurationTable.SmtpPort);
                configuration.SmtpUseCredentials = Sql.ReadBoolean(row, ConfigurationTable.SmtpUseCredentials);
                configuration.SmtpUseSsl = Sql.ReadBoolean(row, ConfigurationTable.SmtpUseSsl);
                configuration.SmtpUserName = Sql.ReadString(row, ConfigurationTable.SmtpUserName);
                configuration.SmtpPassword = Sql.ReadString(row, ConfigurationTable.SmtpPassword);
                configuration.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ConfigurationTable.EmailScheduleTemplate_DefID));
                configuration.DateCreated = Sql.ReadDateTime(row, ConfigurationTable.DateCreated);
                configuration.LastUpdated = Sql.ReadDateTime(row, ConfigurationTable.LastUpdated);
                configuration.IsDirty = false;
                
                // Rows with an ID already present are skipped. The first row with a given ID is
                // kept, and entries the caller put in beforehand are never overwritten.
                if(!dictionary.ContainsKey(configuration.ID))
                {
                    dictionary.Add(configuration.ID, configuration);
                }
            }
        }

        /// <summary>
        /// Copies the current row of the resultset into the given entity. The caller must position
        /// the resultset first with ReadFirst, ReadNext or SeekRecord.
        /// </summary>
        void ReadResultset(Configuration entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            
            entity.ID = Sql.ReadInt(resultset, ConfigurationTable.ID);
            entity.LastEmployeeCode = Sql.ReadString(resultset, ConfigurationTable.LastEmployeeCode);
            entity.FromName = Sql.ReadString(resultset, ConfigurationTable.FromName);
            entity.FromEmailAddress = Sql.ReadString(resultset, ConfigurationTable.FromEmailAddress);
            entity.SmtpHost = Sql.ReadString(resultset, ConfigurationTable.SmtpHost);
            entity.SmtpPort = Sql.ReadInt(resultset, ConfigurationTable.SmtpPort);
            entity.SmtpUseCredentials = Sql.ReadBoolean(resultset, ConfigurationTable.SmtpUseCredentials);
            entity.SmtpUseSsl = Sql.ReadBoolean(resultset, ConfigurationTable.SmtpUseSsl);
            entity.SmtpUserName = Sql.ReadString(resultset, ConfigurationTable.SmtpUserName);
            entity.SmtpPassword = Sql.ReadString(resultset, ConfigurationTable.SmtpPassword);
            // The template is looked up through DefinitionPersistence using the stored definition
            // ID, so reading one row also runs one Definition read.
            entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, ConfigurationTable.EmailScheduleTemplate_DefID));
            entity.DateCreated = Sql.ReadDateTime(resultset, ConfigurationTable.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, ConfigurationTable.LastUpdated);
            // Cleared last so a freshly loaded entity counts as unchanged, and Save will not write
            // it back until it is modified.
            entity.IsDirty = false;
        }
    
        /// <summary>
        /// Writes every column except ID to the current row of the resultset. The caller must first
        /// position it with CreateNewRecord or SeekRecord. EmailScheduleTemplate must not be null,
        /// because its ID is read.
        /// </summary>
        void WriteResultset(ResultsetWrapper resultset, Configuration entity)
        {
            Sql.Write(resultset, ConfigurationTable.LastEmployeeCode, entity.LastEmployeeCode);
            Sql.Write(resultset, ConfigurationTable.FromName, entity.FromName);
            Sql.Write(resultset, ConfigurationTable.FromEmailAddress, entity.FromEmailAddress);
            Sql.Write(resultset, ConfigurationTable.SmtpHost, entity.SmtpHost);
            Sql.Write(resultset, ConfigurationTable.SmtpPort, entity.SmtpPort);
            Sql.Write(resultset, ConfigurationTable.SmtpUseCredentials, entity.SmtpUseCredentials);
            Sql.Write(resultset, ConfigurationTable.SmtpUseSsl, entity.SmtpUseSsl);
            Sql.Write(resultset, ConfigurationTable.SmtpUserName, entity.SmtpUserName);
            Sql.Write(resultset, ConfigurationTable.SmtpPassword, entity.SmtpPassword);
            Sql.Write(resultset, ConfigurationTable.EmailScheduleTemplate_DefID, entity.EmailScheduleTemplate.ID);
            // An ID of 0 marks an entity that has not been saved yet, so DateCreated is set only
            // when the row is created and an update keeps the original value. LastUpdated is set
            // on every write. Both use local time from DateTime.Now.
            if (entity.ID == 0)
                Sql.Write(resultset, ConfigurationTable.DateCreated, DateTime.Now);
            Sql.Write(resultset, ConfigurationTable.LastUpdated, DateTime.Now);    
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Read a Configuration from the database and return an instance of Configuration.
        /// </summary>
        /// <param name="connection">DatabaseConnection to be used in this transaction</param>
        /// <param name="id">Primary Key of the entity to retrieve from the database</param>
        /// <returns>Configuration retrieved from the database</returns>
        public Configuration Read(ConnectionWrapper connection,int id)
        {
            Configuration retval = null;

            if(this.UseDictionary)
            {
                Dictionary<int, Configuration> dict = GetDictionary(connection);

                // An unknown ID returns a new empty Configuration rather than null, so callers
                // cannot detect a missing row by testing for null.
                if(dict.ContainsKey(id))
                {
                    // The cached entry is cloned so the caller can edit the result without
                    // changing the cache.
                    retval = (Configuration)dict[id].Clone();
                    // The template is fetched again through DefinitionPersistence by its ID rather
                    // than taken from the clone. The returned object therefore carries whatever
                    // DefinitionPersistence currently returns for that ID.
                    retval.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, retval.EmailScheduleTemplate.ID);
                    // Cleared after the template is assigned so the returned object starts out
                    // unchanged.
                    retval.IsDirty = false;
                }
                else
                {
                    retval = new Configuration();
                }                
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
     
                retval = new Configuration();

                if(resultset.SeekRecord(id))
                {
                    ReadResultset(retval, connection, resultset);
                    retval.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, retval.EmailScheduleTemplate.ID);
                    retval.IsDirty = false;
                }
            }

            return retval;
        }

        /// <summary>
        /// Read all the Configurations from the database and return an list of Configuration.
        /// </summary>
        /// <param name="connection">DatabaseConnection to be used in this transaction</param>
        /// <returns>List of Configuration retrieved from the database</returns>
        internal List<Configuration> ReadAll(ConnectionWrapper connection)
        {            
            List<Configuration> retval = new List<Configuration>();

            if(UseDictionary)
            {
                Dictionary<int, Configuration> dict = GetDictionary(connection);

                // The order follows Dictionary enumeration, which is not a defined sort order, so
                // callers should not expect the rows sorted by ID. An empty table gives an empty
                // list.
                foreach(Configuration configuration in dict.Values)
                {
                    Configuration newConfiguration = configuration.Clone();
                    // As in Read, each clone's template is reloaded, so returning N rows costs N
                    // Definition reads.
                    newConfiguration.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, newConfiguration.EmailScheduleTemplate.ID);
                    newConfiguration.IsDirty = false;
                    retval.Add(newConfiguration);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                bool recordExists = resultset.ReadFirst();

                while(recordExists)
                {
                    Configuration configuration = new Configuration();
                    ReadResultset(configuration, connection, resultset);
                    configuration.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, configuration.EmailScheduleTemplate.ID);
                    configuration.IsDirty = false;
                    retval.Add(configuration);
                    recordExists = resultset.ReadNext();                 
                }
            }

            return retval;
        }
      
        /// <summary>
        /// Save a new or modified Configuration to the database.
        /// Deletion is only allowed if this Configuration is marked for deletion
        /// </summary>
        /// <param name="connection">DatabaseConnection to be used in this transaction</param>
        /// <param name="entity">The Configuration instance to be saved to the database.</param>
        /// <returns>True on Success, False on Failure;</returns>
        public bool Save(ConnectionWrapper connection,Configuration entity)
        {        
            bool retval = true;
                     
            if(retval)
            {      	
                // Deletion is checked first, so a marked entity is deleted even if it is also
                // dirty or has ID 0. Otherwise ID 0 means create, and only an existing dirty
                // entity is updated. For example, an entity with ID 5 that is neither marked nor
                // dirty matches no branch, and Save returns true without touching the database.
                if(entity.MarkedForDeletion)
                {
                    retval &= Delete(connection, entity);
                }
                else if(entity.ID == 0)
                {
                    retval &= Create(connection, entity);
                }
                else if(entity.IsDirty)
                {
                    retval &= Update(connection, entity);
                }
            }
     
            return retval;
        }

        /// <summary>
        /// Saves the entities in list order and stops at the first failure. Entities saved before
        /// that point are not undone here. For example, with three entities where the second
        /// returns false, the third is never tried and the result is false. An empty list returns
        /// true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<Configuration> entities)
        {
            bool retval = true;

            foreach(Configuration entity in entities)
            {
                retval &= Save(connection, entity);

                if(!retval)
                {
                    break;
                }
            }

            return retval;
        }
        
        /// <summary>
        /// Maps a DataRow into the caller's entity, field for field as ReadResultset does, so the
        /// row must contain every one of those columns. The connection is needed only to load the
        /// template through DefinitionPersistence.
        /// </summary>
        public void Populate(Configuration entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, ConfigurationTable.ID);
            entity.LastEmployeeCode = Sql.ReadString(row, ConfigurationTable.LastEmployeeCode);
            entity.FromName = Sql.ReadString(row, ConfigurationTable.FromName);
            entity.FromEmailAddress = Sql.ReadString(row, ConfigurationTable.FromEmailAddress);
            entity.SmtpHost = Sql.ReadString(row, ConfigurationTable.SmtpHost);
            entity.SmtpPort = Sql.ReadInt(row, ConfigurationTable.SmtpPort);
            entity.SmtpUseCredentials = Sql.ReadBoolean(row, ConfigurationTable.SmtpUseCredentials);
            entity.SmtpUseSsl = Sql.ReadBoolean(row, ConfigurationTable.SmtpUseSsl);
            entity.SmtpUserName = Sql.ReadString(row, ConfigurationTable.SmtpUserName);
            entity.SmtpPassword = Sql.ReadString(row, ConfigurationTable.SmtpPassword);
            entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ConfigurationTable.EmailScheduleTemplate_DefID));
            entity.DateCreated = Sql.ReadDateTime(row, ConfigurationTable.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, ConfigurationTable.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Works like Populate but skips the template and needs no connection.
        /// EmailScheduleTemplate keeps whatever value the entity already held, and no
        /// DefinitionPersistence read is made.
        /// </summary>
        internal void PopulateNoChildren(Configuration entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, ConfigurationTable.ID);
            entity.LastEmployeeCode = Sql.ReadString(row, ConfigurationTable.LastEmployeeCode);
            entity.FromName = Sql.ReadString(row, ConfigurationTable.FromName);
            entity.FromEmailAddress = Sql.ReadString(row, ConfigurationTable.FromEmailAddress);
            entity.SmtpHost = Sql.ReadString(row, ConfigurationTable.SmtpHost);
            entity.SmtpPort = Sql.ReadInt(row, ConfigurationTable.SmtpPort);
            entity.SmtpUseCredentials = Sql.ReadBoolean(row, ConfigurationTable.SmtpUseCredentials);
            entity.SmtpUseSsl = Sql.ReadBoolean(row, ConfigurationTable.SmtpUseSsl);
            entity.SmtpUserName = Sql.ReadString(row, ConfigurationTable.SmtpUserName);
            entity.SmtpPassword = Sql.ReadString(row, ConfigurationTable.SmtpPassword);
            entity.DateCreated = Sql.ReadDateTime(row, ConfigurationTable.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, ConfigurationTable.LastUpdated);
            entity.IsDirty = false;
        }

        #endregion

        #region Private Members       
    
        private bool Delete(ConnectionWrapper connection, Configuration entity)
        {
            bool retval = true;

            ResultsetWrapper resultset = GetResultset(connection);

            // If no row has this ID, nothing is deleted and the method still returns true, so Save
            // reports success for an entity that was never stored.
            if(resultset.SeekRecord(entity.ID))
            {
                retval &= resultset.Delete();

                // The cache entry is removed only after the database delete succeeds, so a failed
                // delete leaves the cache in step with the table.
                if(retval && this.UseDictionary)
                {
                    Dictionary<int, Configuration> dict = GetDictionary(connection);

                    if(dict.ContainsKey(entity.ID))
                    {
                        dict.Remove(entity.ID);
                    }
                }
            }

            return retval;
        }

        private bool Create(ConnectionWrapper connection, Configuration entity)
        {
            bool retval = true;
    
            ResultsetWrapper resultset = GetResultset(connection); ;

            // If CreateNewRecord fails, nothing is written, false is returned and entity.ID stays
            // at 0.
            retval &= resultset.CreateNewRecord();

            if(retval)
            {
                WriteResultset(resultset, entity);
                
                int newID = 0;

                // The database assigns the key. SaveNewRecord returns it, and it is copied into
                // the caller's entity so that a later Save takes the update path instead of
                // creating the row again.
                retval &= resultset.SaveNewRecord(out newID);

                if(retval)
                {
                    entity.ID = newID;
                    entity.IsDirty = false;

                    if(this.UseDictionary)
                    {
                        // If the cache had been dropped, GetDictionary rebuilds it here, and that
                        // reload may already contain the new row. The ContainsKey check then stops
                        // Add from throwing on the duplicate key.
                        Dictionary<int, Configuration> dict = GetDictionary(connection);

                        if(!dict.ContainsKey(entity.ID))
                        {
                            // A clone of the caller's object goes into the cache.
                            dict.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }

            return retval;
        }

        private bool Update(ConnectionWrapper connection, Configuration entity)
        {
            bool retval = true;

            ResultsetWrapper resultset = GetResultset(connection);

            // If no row has this ID, Update returns false without writing anything.
            retval &= resultset.SeekRecord(entity.ID);

            if(retval)
            {
                WriteResultset(resultset, entity);
                retval &= resultset.Update();

                if(retval)
                {
                    // Cleared only after the database update succeeds, so after a failed save the
                    // entity stays dirty and a later Save will try again.
                    entity.IsDirty = false;
                    if(this.UseDictionary)
                    {
                        Dictionary<int, Configuration> dict = GetDictionary(connection);

                        if(dict.ContainsKey(entity.ID))
                        {
                            // The cached entry is replaced by a clone of the caller's object, so
                            // later changes to that object do not show up in the cache until saved.
                            dict[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // Reached when the row exists in the table but not in the cache. By
                            // this point the database update has already been made.
                            ArgumentValidation.Fail("Could not update Configuration with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }

            return retval;
        }
		
        #endregion                                            
    }
}
