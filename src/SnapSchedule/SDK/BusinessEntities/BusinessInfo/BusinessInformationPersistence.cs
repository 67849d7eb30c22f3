/*
 * Loads, caches and saves business-information rows through one updateable resultset, with each
 * row's contact info and overtime-pay-policy reference. Instance gives each thread its own object,
 * so the resultset and the ID-keyed dictionary cache built from it belong to one thread, and
 * KillInstance drops both. Read and ReadAll return clones from the cache with ContactInfo read
 * again by its ID. Save saves the child contact and then routes to Create, Update or Delete, each
 * of which brings the cache into line after a successful write. The cache is rebuilt from the
 * resultset whenever that resultset is missing or closed, while PopulateDictionary and the
 * Populate methods fill entities from DataRows instead.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo {
    class BusinessInformationPersistence : BaseEntityPersistence {
        #region Data Members
        /// <summary>
        /// Updateable resultset over the columns listed in GetResultset. It is reused across calls
        /// until it is found closed, and its state also decides when the dictionary cache is
        /// rebuilt.
        /// </summary>
        private ResultsetWrapper resultset = null;
        /// <summary>
        /// Cache of entities keyed by ID. It is null until first needed and is replaced by a fresh
        /// load whenever the resultset is null or closed.
        /// </summary>
        private Dictionary<int, BusinessInformation> dictionary = null;
        /// <summary>
        /// [ThreadStatic] gives each thread its own copy of this field, so every thread lazily
        /// builds a separate instance with its own resultset and cache.
        /// </summary>
        [ThreadStatic]
        private static BusinessInformationPersistence instance = null;
        #endregion

        // Constructor is not used.  Instance property below should be used to acces this object
        public BusinessInformationPersistence() {
        }

        /// <summary>
        /// The null check and assignment touch only the current thread's field, so each thread
        /// creates its object on first use and keeps it until KillInstance.
        /// </summary>
        public static BusinessInformationPersistence Instance {
            get {
                if (instance == null) {
                    instance = new BusinessInformationPersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Sets the thread specific reference of the instance field to null. 
        /// These static objects should be cleared when a thread returns to the thread pool.
        /// </summary>
        public static void KillInstance() {
            // After this, the next Instance call on this thread builds a new object, whose
            // resultset and cache start out empty.
            if (instance != null) {
                instance = null;
            }
        }

        /// <summary>
        /// Returns the shared resultset and creates it on the given connection only when none
        /// exists or the current one is closed. While it stays open, later calls reuse it whatever
        /// connection they pass.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection) {
            // If resultset is null or was closed, then use the new connection.
            if (resultset == null || resultset.IsClosed) {
                if (resultset != null) {
                    // A closed resultset is disposed before the field is overwritten with its
                    // replacement.
                    resultset.Dispose();
                }
                // The listed fields are the ones ReadResultset reads and WriteResultset writes,
                // plus ID, which is read and used by SeekRecord but never written.
                resultset = SqlDriver.SDK.Sql.CreateUpdateableResultset(connection, new Field[] { Schema.BusinessInformation.ID, Schema.BusinessInformation.Name, Schema.BusinessInformation.ContactInfoID, Schema.BusinessInformation.OvertimePayPolicyID, Schema.BusinessInformation.FederalTaxIDNumber, Schema.BusinessInformation.WorkWeekStartDay, Schema.BusinessInformation.CalendarWeekStartDay, Schema.BusinessInformation.VisibleDayMask, Schema.BusinessInformation.MinimumRestDuration, Schema.BusinessInformation.NotesColorValue, Schema.BusinessInformation.ScheduleValidationOptionsXML, Schema.BusinessInformation.DateCreated, Schema.BusinessInformation.LastUpdated });
            }
            return this.resultset;
        }

        #region Dictionary Methods
        /// <summary>
        /// If this value is true then the lazy initialization of the dictionary will be used; otherwise the dictionary will not be referenced..
        /// </summary>
        private bool UseDictionary {
            get { return true; }
        }

        /// <summary>
        /// Lazily loads every row into the cache. Because it rebuilds from scratch when the
        /// resultset is null or closed, a closed resultset also discards entries added or replaced
        /// by Create and Update.
        /// </summary>
        private Dictionary<int, BusinessInformation> GetDictionary(ConnectionWrapper connection) {
            if (this.UseDictionary == false) {
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // This tests the field before GetResultset may replace it. The local named resultset
            // inside the block shadows the field.
            if (resultset == null || resultset.IsClosed || dictionary == null) {
                // Populate the dictionary.
                dictionary = new Dictionary<int, BusinessInformation>();
                ResultsetWrapper resultset = GetResultset(connection);
                bool ok = resultset.ReadFirst();
                while (ok) {
                    BusinessInformation entity = new BusinessInformation();
                    // ReadResultset also reads each row's ContactInfo through
                    // ContactInfoPersistence, so a load makes one contact read per row.
                    ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws ArgumentException if two rows share an ID. An empty
                    // table gives an empty dictionary, which is kept until the resultset closes.
                    dictionary.Add(entity.ID, entity);
                    ok = resultset.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Fills a dictionary owned by the caller from a DataTable, without touching this object's
        /// resultset or cache. Contact info comes from the preloaded dictionaryContactInfo rather
        /// than from a read per row.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, BusinessInformation> dictionary, ConnectionWrapper connection, DataTable table, Dictionary<int, ContactInfo> dictionaryContactInfo) {
            BusinessInformation entity;
            foreach (DataRow row in table.Rows) {
                entity = new BusinessInformation();
                entity.ID = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.ID);
                entity.Name = SqlDriver.SDK.Sql.ReadString(row, Schema.BusinessInformation.Name);
                // A ContactInfoID missing from dictionaryContactInfo gets a new ContactInfo. For
                // example, with contacts keyed {5} and a row whose ContactInfoID is 7, the entity
                // gets an empty contact instead of failing.
                entity.ContactInfo = dictionaryContactInfo.ContainsKey(SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.ContactInfoID)) ? dictionaryContactInfo[SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.ContactInfoID)] : new ContactInfo();
                // Only the policy ID comes from the row, and the OvertimePayPolicy is constructed
                // from that ID alone.
                entity.OvertimePayPolicy = new OvertimePayPolicy(SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.OvertimePayPolicyID));
                entity.FederalTaxIDNumber = SqlDriver.SDK.Sql.ReadString(row, Schema.BusinessInformation.FederalTaxIDNumber);
                entity.WorkWeekStartDay = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.WorkWeekStartDay);
                entity.CalendarWeekStartDay = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.CalendarWeekStartDay);
                entity.VisibleDayMask = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.VisibleDayMask);
                entity.MinimumRestDuration = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.MinimumRestDuration);
                entity.NotesColorValue = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.NotesColorValue);
                // The XML text of the column is turned back into a ScheduleValidationOptions
                // object.
                entity.ScheduleValidationOptions = ScheduleValidationOptions.Deserialize(SqlDriver.SDK.Sql.ReadString(row, Schema.BusinessInformation.ScheduleValidationOptionsXML));
                entity.DateCreated = SqlDriver.SDK.Sql.ReadDateTime(row, Schema.BusinessInformation.DateCreated);
                entity.LastUpdated = SqlDriver.SDK.Sql.ReadDateTime(row, Schema.BusinessInformation.LastUpdated);
                // The values have just been loaded from the row, so the entity starts out not
                // dirty.
                entity.IsDirty = false;
                // Rows whose ID is already in the dictionary are skipped, so the first entry for
                // an ID wins and no duplicate-key exception is raised.
                if (!dictionary.ContainsKey(entity.ID)) {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }
        #endregion

        /// <summary>
        /// Read from the database and build 'entity' from the data
        /// </summary>
        private void ReadResultset(BusinessInformation entity, ConnectionWrapper connection, ResultsetWrapper resultset) {
            // Reads the current row, so the caller must first position the resultset with
            // ReadFirst, ReadNext or SeekRecord.
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = SqlDriver.SDK.Sql.ReadInt(resultset, Schema.BusinessInformation.ID);
            entity.Name = SqlDriver.SDK.Sql.ReadString(resultset, Schema.BusinessInformation.Name);
            // Contact info is read by its ID through ContactInfoPersistence for every row handled
            // here.
            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, SqlDriver.SDK.Sql.ReadInt(resultset, Schema.BusinessInformation.ContactInfoID));
            entity.OvertimePayPolicy = new OvertimePayPolicy(SqlDriver.SDK.Sql.ReadInt(resultset, Schema.BusinessInformation.OvertimePayPolicyID));
            entity.FederalTaxIDNumber = SqlDriver.SDK.Sql.ReadString(resultset, Schema.BusinessInformation.FederalTaxIDNumber);
            entity.WorkWeekStartDay = SqlDriver.SDK.Sql.ReadInt(resultset, Schema.BusinessInformation.WorkWeekStartDay);
            entity.CalendarWeekStartDay = SqlDriver.SDK.Sql.ReadInt(resultset, Schema.BusinessInformation.CalendarWeekStartDay);
            entity.VisibleDayMask = SqlDriver.SDK.Sql.ReadInt(resultset, Schema.BusinessInformation.VisibleDayMask);
            entity.MinimumRestDuration = SqlDriver.SDK.Sql.ReadInt(resultset, Schema.BusinessInformation.MinimumRestDuration);
            entity.NotesColorValue = SqlDriver.SDK.Sql.ReadInt(resultset, Schema.BusinessInformation.NotesColorValue);
            entity.ScheduleValidationOptions = ScheduleValidationOptions.Deserialize(SqlDriver.SDK.Sql.ReadString(resultset, Schema.BusinessInformation.ScheduleValidationOptionsXML));
            entity.DateCreated = SqlDriver.SDK.Sql.ReadDateTime(resultset, Schema.BusinessInformation.DateCreated);
            entity.LastUpdated = SqlDriver.SDK.Sql.ReadDateTime(resultset, Schema.BusinessInformation.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Copies the entity's values into the current row of the resultset. ID is not written:
        /// Create gets it from SaveNewRecord, and Update has already located the row by it.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, BusinessInformation entity) {
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.Name, entity.Name);
            // ContactInfo and OvertimePayPolicy must be non-null here, since their IDs are
            // dereferenced.
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.ContactInfoID, entity.ContactInfo.ID);
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.OvertimePayPolicyID, entity.OvertimePayPolicy.ID);
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.FederalTaxIDNumber, entity.FederalTaxIDNumber);
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.WorkWeekStartDay, entity.WorkWeekStartDay);
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.CalendarWeekStartDay, entity.CalendarWeekStartDay);
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.VisibleDayMask, entity.VisibleDayMask);
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.MinimumRestDuration, entity.MinimumRestDuration);
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.NotesColorValue, entity.NotesColorValue);
            // The options are serialized back to XML text for the ScheduleValidationOptionsXML
            // column.
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.ScheduleValidationOptionsXML, ScheduleValidationOptions.Serialize(entity.ScheduleValidationOptions));
            // ID 0 marks a row not yet created, so DateCreated is set only on insert and updates
            // leave it unchanged. LastUpdated is set on every write, and both take local time from
            // DateTime.Now.
            if (entity.ID == 0)
                SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.DateCreated, DateTime.Now);
            SqlDriver.SDK.Sql.Write(resultset, Schema.BusinessInformation.LastUpdated, DateTime.Now);
        }

        /// <summary>
        /// Reads a row from the database and populates an instance of entity with the data found.
        /// </summary> 
        public BusinessInformation Read(ConnectionWrapper connection, int id) {
            BusinessInformation entity = null;
            // Returns a clone rather than the cached object itself and replaces its ContactInfo
            // with one read by ID through ContactInfoPersistence.
            if (UseDictionary) {
                Dictionary<int, BusinessInformation> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id)) {
                    entity = dictionary[id].Clone();
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);
                    // IsDirty is cleared after the ContactInfo assignment, so the returned entity
                    // reads as unchanged.
                    entity.IsDirty = false;
                } else {
                    // An unknown ID gives a new BusinessInformation instead of null. Saving it
                    // goes to Create if its ID is 0.
                    entity = new BusinessInformation(); // Return an empty business information.
                }
            } else {
                ResultsetWrapper resultset = GetResultset(connection);
                entity = new BusinessInformation();
                bool ok = resultset.SeekRecord(id);
                if (ok) {
                    ReadResultset(entity, connection, resultset);
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        /// <summary>
        /// Reads a row from the database and populates a list of this entity with one item per record found.
        /// </summary> 
        internal List<BusinessInformation> ReadAll(ConnectionWrapper connection) {
            List<BusinessInformation> entities = new List<BusinessInformation>();
            if (UseDictionary) {
                Dictionary<int, BusinessInformation> dictionary = GetDictionary(connection);
                // The result order follows dictionary enumeration, which Dictionary does not
                // guarantee. Each item is cloned and its contact read again, one contact read per
                // entity.
                foreach (BusinessInformation item in dictionary.Values) {
                    BusinessInformation entity = item.Clone();
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);
                    entity.IsDirty = false;
                    entities.Add(entity);
                }
            } else {
                ResultsetWrapper resultset = GetResultset(connection);
                bool ok = resultset.ReadFirst();
                while (ok) {
                    BusinessInformation entity = new BusinessInformation();
                    ReadResultset(entity, connection, resultset);
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);
                    entity.IsDirty = false;
                    entities.Add(entity);
                    ok = resultset.ReadNext();
                }
            }
            return entities;
        }

        /// <summary>
        /// Save the entity to the database
        /// </summary>
        public bool Save(ConnectionWrapper connection, BusinessInformation entity) {
            // Dispatch order is deletion first, then ID 0 means insert, then dirty means update. A
            // clean entity with a non-zero ID writes no business row and returns the result of the
            // contact save.
            bool ok = true;

            // If this entity is not being deleted, then save the child ContactInfo first.
            if (entity.MarkedForDeletion == false) {
                // The contact is saved before the business row because WriteResultset writes
                // entity.ContactInfo.ID into that row.
                ok &= ContactInfoPersistence.Instance.Save(connection, entity.ContactInfo);
            }

            // If the child ContactInfo was saved successfully then continue.
            if (ok) {
                // MarkedForDeletion is checked before ID 0, so an unsaved entity marked for
                // deletion goes to Delete, which returns true when SeekRecord finds no row.
                if (entity.MarkedForDeletion) {
                    ok &= this.Delete(connection, entity);
                } else if (entity.ID == 0) {
                    ok &= this.Create(connection, entity);
                } else if (entity.IsDirty) {
                    ok &= this.Update(connection, entity);
                }
            }

            // Check if this entity is being deleted
            if (ok && entity.MarkedForDeletion) {
                // Delete the associated ContactInfo.
                entity.ContactInfo.MarkedForDeletion = true;
                // On delete, the business row is removed before its contact, and the contact is
                // marked and saved for deletion only if that removal succeeded.
                ok &= ContactInfoPersistence.Instance.Save(connection, entity.ContactInfo);
            }

            return ok;
        }

        /// <summary>
        /// Save a collection of entities to the database.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<BusinessInformation> entities) {
            // Entities are saved in list order, and the loop stops at the first failure, so later
            // entities are not attempted. An empty list returns true.
            bool ok = true;
            foreach (BusinessInformation entity in entities) {
                ok &= this.Save(connection, entity);
                if (!ok) {
                    break;
                }
            }
            return ok;
        }

        /// <summary>
        /// Populate the 'entity' parameter from the data found in the DataRow.
        /// </summary>
        public void Populate(BusinessInformation entity, ConnectionWrapper connection, DataRow row) {
            // Uses the same mapping as ReadResultset but reads from a DataRow and leaves the
            // resultset and cache alone. ContactInfo is still read through ContactInfoPersistence.
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.ID);
            entity.Name = SqlDriver.SDK.Sql.ReadString(row, Schema.BusinessInformation.Name);
            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.ContactInfoID));
            entity.OvertimePayPolicy = new OvertimePayPolicy(SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.OvertimePayPolicyID));
            entity.FederalTaxIDNumber = SqlDriver.SDK.Sql.ReadString(row, Schema.BusinessInformation.FederalTaxIDNumber);
            entity.WorkWeekStartDay = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.WorkWeekStartDay);
            entity.CalendarWeekStartDay = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.CalendarWeekStartDay);
            entity.VisibleDayMask = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.VisibleDayMask);
            entity.MinimumRestDuration = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.MinimumRestDuration);
            entity.NotesColorValue = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.NotesColorValue);
            entity.ScheduleValidationOptions = ScheduleValidationOptions.Deserialize(SqlDriver.SDK.Sql.ReadString(row, Schema.BusinessInformation.ScheduleValidationOptionsXML));
            entity.DateCreated = SqlDriver.SDK.Sql.ReadDateTime(row, Schema.BusinessInformation.DateCreated);
            entity.LastUpdated = SqlDriver.SDK.Sql.ReadDateTime(row, Schema.BusinessInformation.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Fills only the entity's own columns. ContactInfo and OvertimePayPolicy keep whatever
        /// values the entity already had, so no contact read is made.
        /// </summary>
        internal void PopulateNoChildren(BusinessInformation entity, DataRow row) {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.ID);
            entity.Name = SqlDriver.SDK.Sql.ReadString(row, Schema.BusinessInformation.Name);
            entity.FederalTaxIDNumber = SqlDriver.SDK.Sql.ReadString(row, Schema.BusinessInformation.FederalTaxIDNumber);
            entity.WorkWeekStartDay = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.WorkWeekStartDay);
            entity.CalendarWeekStartDay = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.CalendarWeekStartDay);
            entity.VisibleDayMask = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.VisibleDayMask);
            entity.MinimumRestDuration = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.MinimumRestDuration);
            entity.NotesColorValue = SqlDriver.SDK.Sql.ReadInt(row, Schema.BusinessInformation.NotesColorValue);
            entity.ScheduleValidationOptions = ScheduleValidationOptions.Deserialize(SqlDriver.SDK.Sql.ReadString(row, Schema.BusinessInformation.ScheduleValidationOptionsXML));
            entity.DateCreated = SqlDriver.SDK.Sql.ReadDateTime(row, Schema.BusinessInformation.DateCreated);
            entity.LastUpdated = SqlDriver.SDK.Sql.ReadDateTime(row, Schema.BusinessInformation.LastUpdated);
            entity.IsDirty = false;
        }

        #region Private Methods
        private bool Delete(ConnectionWrapper connection, BusinessInformation entity) {
            bool ok = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // If SeekRecord finds no row, nothing is deleted and ok stays true, so deleting a
            // missing row counts as success.
            bool found = resultset.SeekRecord(entity.ID);
            if (found) {
                ok &= resultset.Delete();

                // The cache entry is removed only after the database delete has succeeded.
                if (ok && UseDictionary) {
                    // Remove the item from the dictionary
                    Dictionary<int, BusinessInformation> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID)) {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return ok;
        }

        private bool Create(ConnectionWrapper connection, BusinessInformation entity) {
            bool ok = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // Insert sequence: CreateNewRecord opens a new row, WriteResultset fills it, and
            // SaveNewRecord saves it and returns the generated ID, which is then copied to the
            // entity.
            ok &= resultset.CreateNewRecord();
            if (ok) {
                WriteResultset(resultset, entity);
                int id = 0;
                ok &= resultset.SaveNewRecord(out id);
                if (ok) {
                    entity.ID = id;
                    entity.IsDirty = false;
                    if (UseDictionary) {
                        // Add the new item instace to the dictionary
                        Dictionary<int, BusinessInformation> dictionary = GetDictionary(connection);
                        // The ContainsKey guard keeps Dictionary.Add from throwing if this ID is
                        // already cached.
                        if (!dictionary.ContainsKey(entity.ID)) {
                            // Caches a clone, not the caller's own instance.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return ok;
        }

        private bool Update(ConnectionWrapper connection, BusinessInformation entity) {
            bool ok = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // If SeekRecord fails, nothing is written and false is returned.
            ok &= resultset.SeekRecord(entity.ID);
            if (ok) {
                this.WriteResultset(resultset, entity);
                ok &= resultset.Update();
                if (ok) {
                    entity.IsDirty = false;
                    if (UseDictionary) {
                        Dictionary<int, BusinessInformation> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID)) {
                            // Replaces the cached entry with a clone of the caller's instance.
                            dictionary[entity.ID] = entity.Clone();
                        } else {
                            // A cache that lacks the updated ID is reported through
                            // ArgumentValidation.Fail after the database update has already
                            // succeeded.
                            ArgumentValidation.Fail("Could not update BusinessInformation with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }
            return ok;
        }
        #endregion
    }
}
