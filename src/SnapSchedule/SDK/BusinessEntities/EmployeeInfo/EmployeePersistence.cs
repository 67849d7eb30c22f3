/*
 * Loads, caches and saves employee rows through a per-thread singleton that keeps one updateable
 * resultset over the employee columns and an in-memory dictionary of employees keyed by ID, filled
 * from that resultset. Read and ReadAll hand out clones of cached entries, then reload position,
 * contact info, custom info, gender and team through the other persistence singletons. Save runs
 * child and parent work in a fixed order: contact and custom info are saved before the employee is
 * created or updated, and are deleted after the employee row is deleted. Create, Update and Delete
 * change the cache only after the resultset write succeeds. Helpers that take a DataRow or
 * DataTable fill entities from query results the caller already holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Exceptions;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    /// <summary>
    /// Per-thread persistence for Employee; the resultset and dictionary fields below belong to one
    /// instance, so each thread keeps its own connection-backed resultset and its own employee
    /// cache.
    /// </summary>
    internal class EmployeePersistence : BaseEntityPersistence
    {
        #region Instance part

        /// <summary>
        /// ThreadStatic gives every thread its own copy of this field, starting as null, so
        /// Instance builds one object per thread on first access.
        /// </summary>
        [ThreadStatic]
        private static EmployeePersistence instance;

        /// <summary>
        /// Obtains a valid instance of the current class.
        /// </summary>
        /// <returns>An instance of the current class; if the instance was already
        /// set in the code, then that one is returned.</returns>
        public static EmployeePersistence Instance
        {
            get
            {
                // Lazy creation happens without locking, which is enough here because the field is
                // already private to the calling thread.
                if (instance == null)
                {
                    instance = new EmployeePersistence();
                }
                return instance;
            }
        }

        /// <summary>
        /// Used in situations where certain initializations should
        /// happen for fresh instances.
        /// </summary>
        public static void KillInstance()
        {
            // Only the calling thread's instance is dropped; the next Instance call on this thread
            // builds a new object whose resultset and dictionary are both null, so the next read
            // reloads everything.
            if (instance != null)
            {
                instance = null;
            }
        }

        #endregion

        #region Updateable resultset

        /// <summary>
        /// Shared by every read and write in this class; GetDictionary also checks it, so a closed
        /// resultset forces the cache to be rebuilt as well.
        /// </summary>
        private ResultsetWrapper resultset;

        /// <summary>
        /// Opens the resultset on first use, and again whenever the previous one has been closed;
        /// otherwise the open one is returned and its current position is kept.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                // A closed but non-null resultset is disposed before being replaced, so the old
                // wrapper is not left alive alongside the new one.
                if (resultset != null)
                {
                    resultset.Dispose();
                }
                // The column list matches what ReadResultset reads and WriteResultset writes; ID
                // is included for reading and seeking, but WriteResultset never writes it, because
                // a new record's ID comes back from SaveNewRecord.
                resultset = Sql.CreateUpdateableResultset(connection, new Field[]
                    {
                        Schema.Employee.ID,
                        Schema.Employee.Code,
                        Schema.Employee.Name,
                        Schema.Employee.IsActive,
                        Schema.Employee.IsPortalAllowed,
                        Schema.Employee.IsInPortalDirectory,
                        Schema.Employee.PortalPassword,
                        Schema.Employee.Position_DefID,
                        Schema.Employee.HourlyCost,
                        Schema.Employee.ContactInfoID,
                        Schema.Employee.CustomInfoID,
                        Schema.Employee.DesiredWorkWeekDuration,
                        Schema.Employee.MaxWorkDurationPerDay,
                        Schema.Employee.MinWorkDurationPerDay,
                        Schema.Employee.MaxWorkDurationPerWeek,
                        Schema.Employee.MinWorkDurationPerWeek,
                        Schema.Employee.MaxOvertimeDurationPerDay,
                        Schema.Employee.MaxOvertimeDurationPerWeek,
                        Schema.Employee.MaxConsecutiveWorkDays,
                        Schema.Employee.IsOvertimeExempt,
                        Schema.Employee.DateStarted,
                        Schema.Employee.DateTerminated,
                        Schema.Employee.Gender_DefID,
                        Schema.Employee.Team_DefID,
                        Schema.Employee.PictureInfoID,
                        Schema.Employee.Notes,
                        Schema.Employee.DateCreated,
                        Schema.Employee.LastUpdated
                    });
            }
            return resultset;
        }

        #endregion

        #region Dictionary to store all employees

        /// <summary>
        /// Cache of every employee row, keyed by ID; it holds private copies, and callers only ever
        /// receive clones of its entries.
        /// </summary>
        private Dictionary<int, Employee> dictionary;

        /// <summary>
        /// Returns the constant true; Read, ReadAll, Create, Update, Delete and GetDictionary all
        /// check it to decide whether the cache is used.
        /// </summary>
        private bool UseDictionary
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds the cache by walking the whole resultset, but only when there is no cache yet or
        /// the resultset field is null or closed; otherwise the existing dictionary is returned
        /// untouched.
        /// </summary>
        private Dictionary<int, Employee> GetDictionary(ConnectionWrapper connection)
        {
            if (UseDictionary == false)
            {
                // Reports misuse through ArgumentValidation.Fail when the cache is requested while
                // the flag is off.
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
            }
            // This test reads the field before the local below shadows it, so a closed resultset
            // means the whole table is read again.
            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, Employee>();
                // This local hides the field of the same name; GetResultset stores the reopened
                // resultset in the field, so both refer to the same object.
                ResultsetWrapper resultset = GetResultset(connection);

                // On an empty table ReadFirst is false, the loop never runs, and an empty
                // dictionary is cached.
                bool there = resultset.ReadFirst();
                while (there)
                {
                    Employee entity = new Employee();
                    // Each row's contact and custom info are fetched through their own persistence
                    // classes while the cache is filled, so building the cache issues those reads
                    // once per employee.
                    ReadResultset(entity, connection, resultset);
                    // Dictionary.Add throws ArgumentException if two rows carry the same ID.
                    dictionary.Add(entity.ID, entity);
                    there = resultset.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Fills a dictionary supplied by the caller from a DataTable; contact and custom info come
        /// from the two lookup dictionaries passed in rather than from the database, while
        /// position, gender and team are still read through DefinitionPersistence.
        /// </summary>
        internal void PopulateDictionary(
            Dictionary<int, Employee> dictionary,
            ConnectionWrapper connection,
            DataTable table,
            Dictionary<int, ContactInfo> dictionaryContactInfo,
            Dictionary<int, CustomInfo> dictionaryCustomInfo
            )
        {
            // An empty table leaves the caller's dictionary unchanged.
            foreach (DataRow row in table.Rows)
            {
                Employee entity = new Employee();

                entity.ID = Sql.ReadInt(row, Schema.Employee.ID);

                entity.Code = Sql.ReadString(row, Schema.Employee.Code);
                entity.Name = Sql.ReadString(row, Schema.Employee.Name);
                entity.IsActive = Sql.ReadBoolean(row, Schema.Employee.IsActive);
                entity.IsPortalAllowed = Sql.ReadBoolean(row, Schema.Employee.IsPortalAllowed);
                entity.IsInPortalDirectory = Sql.ReadBoolean(row, Schema.Employee.IsInPortalDirectory);
                entity.PortalPassword = Sql.ReadString(row, Schema.Employee.PortalPassword);

                entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Position_DefID));

                entity.HourlyCost = Sql.ReadDecimal(row, Schema.Employee.HourlyCost);

                // When the contact info ID is not in the lookup, the employee gets a new, empty
                // ContactInfo instead of null, so later code that reads ContactInfo.ID does not
                // fail.
                entity.ContactInfo = dictionaryContactInfo.ContainsKey(Sql.ReadInt(row, Schema.Employee.ContactInfoID)) ?
                    dictionaryContactInfo[Sql.ReadInt(row, Schema.Employee.ContactInfoID)] : new ContactInfo();

                // Same fallback as for contact info: a missing ID produces a new CustomInfo.
                entity.CustomInfo = dictionaryCustomInfo.ContainsKey(Sql.ReadInt(row, Schema.Employee.CustomInfoID)) ?
                    dictionaryCustomInfo[Sql.ReadInt(row, Schema.Employee.CustomInfoID)] : new CustomInfo();

                entity.DesiredWorkWeekDuration = Sql.ReadInt(row, Schema.Employee.DesiredWorkWeekDuration);
                entity.MaxWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerDay);
                entity.MinWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerDay);
                entity.MaxWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerWeek);
                entity.MinWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerWeek);
                entity.MaxOvertimeDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerDay);
                entity.MaxOvertimeDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerWeek);
                entity.MaxConsecutiveWorkDays = Sql.ReadInt(row, Schema.Employee.MaxConsecutiveWorkDays);
                entity.IsOvertimeExempt = Sql.ReadBoolean(row, Schema.Employee.IsOvertimeExempt);
                entity.DateStarted = Sql.ReadDateTime(row, Schema.Employee.DateStarted);
                entity.DateTerminated = Sql.ReadDateTime(row, Schema.Employee.DateTerminated);

                entity.Gender = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Gender_DefID));

                entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Team_DefID));

                // Only the picture ID is carried over; no picture data is loaded here.
                entity.PictureInfo = new PictureInfo(Sql.ReadInt(row, Schema.Employee.PictureInfoID));

                entity.Notes = Sql.ReadString(row, Schema.Employee.Notes);
                entity.DateCreated = Sql.ReadDateTime(row, Schema.Employee.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.Employee.LastUpdated);

                // Cleared after all the setters have run, so the freshly loaded entity does not
                // count as modified.
                entity.IsDirty = false;

                // Duplicate IDs in the table are skipped, so the first row with a given ID wins;
                // for rows with IDs 5, 7 and 5, only the first row with ID 5 is kept, along with
                // the row for 7.
                if (!dictionary.ContainsKey(entity.ID))
                {
                    dictionary.Add(entity.ID, entity);
                }
            }
        }

        #endregion

        #region Utility methods

        /// <summary>
        /// Copies the current row of the resultset into the entity, so the caller must first place
        /// the cursor with ReadFirst, ReadNext or SeekRecord; linked definitions, contact info and
        /// custom info are loaded by ID through their persistence singletons.
        /// </summary>
        private void ReadResultset(Employee entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");

            entity.ID = Sql.ReadInt(resultset, Schema.Employee.ID);

            entity.Code = Sql.ReadString(resultset, Schema.Employee.Code);
            entity.Name = Sql.ReadString(resultset, Schema.Employee.Name);
            entity.IsActive = Sql.ReadBoolean(resultset, Schema.Employee.IsActive);
            entity.IsPortalAllowed = Sql.ReadBoolean(resultset, Schema.Employee.IsPortalAllowed);
            entity.IsInPortalDirectory = Sql.ReadBoolean(resultset, Schema.Employee.IsInPortalDirectory);
            entity.PortalPassword = Sql.ReadString(resultset, Schema.Employee.PortalPassword);

            entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Employee.Position_DefID));

            entity.HourlyCost = Sql.ReadDecimal(resultset, Schema.Employee.HourlyCost);

            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Employee.ContactInfoID));

            entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Employee.CustomInfoID));

            entity.DesiredWorkWeekDuration = Sql.ReadInt(resultset, Schema.Employee.DesiredWorkWeekDuration);
            entity.MaxWorkDurationPerDay = Sql.ReadInt(resultset, Schema.Employee.MaxWorkDurationPerDay);
            entity.MinWorkDurationPerDay = Sql.ReadInt(resultset, Schema.Employee.MinWorkDurationPerDay);
            entity.MaxWorkDurationPerWeek = Sql.ReadInt(resultset, Schema.Employee.MaxWorkDurationPerWeek);
            entity.MinWorkDurationPerWeek = Sql.ReadInt(resultset, Schema.Employee.MinWorkDurationPerWeek);
            entity.MaxOvertimeDurationPerDay = Sql.ReadInt(resultset, Schema.Employee.MaxOvertimeDurationPerDay);
            entity.MaxOvertimeDurationPerWeek = Sql.ReadInt(resultset, Schema.Employee.MaxOvertimeDurationPerWeek);
            entity.MaxConsecutiveWorkDays = Sql.ReadInt(resultset, Schema.Employee.MaxConsecutiveWorkDays);
            entity.IsOvertimeExempt = Sql.ReadBoolean(resultset, Schema.Employee.IsOvertimeExempt);
            entity.DateStarted = Sql.ReadDateTime(resultset, Schema.Employee.DateStarted);
            entity.DateTerminated = Sql.ReadDateTime(resultset, Schema.Employee.DateTerminated);

            entity.Gender = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Employee.Gender_DefID));

            entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.Employee.Team_DefID));

            entity.PictureInfo = new PictureInfo(Sql.ReadInt(resultset, Schema.Employee.PictureInfoID));

            entity.Notes = Sql.ReadString(resultset, Schema.Employee.Notes);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.Employee.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.Employee.LastUpdated);

            // Reset last so the entity counts as unchanged after loading.
            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes every column except ID into the current resultset row; linked objects are stored
        /// by their ID, so Position, ContactInfo, CustomInfo, Gender, Team and PictureInfo must not
        /// be null or the .ID access throws.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, Employee entity)
        {
            Sql.Write(resultset, Schema.Employee.Code, entity.Code);
            Sql.Write(resultset, Schema.Employee.Name, entity.Name);
            Sql.Write(resultset, Schema.Employee.IsActive, entity.IsActive);
            Sql.Write(resultset, Schema.Employee.IsPortalAllowed, entity.IsPortalAllowed);
            Sql.Write(resultset, Schema.Employee.IsInPortalDirectory, entity.IsInPortalDirectory);
            Sql.Write(resultset, Schema.Employee.PortalPassword, entity.PortalPassword);
            Sql.Write(resultset, Schema.Employee.Position_DefID, entity.Position.ID);
            Sql.Write(resultset, Schema.Employee.HourlyCost, entity.HourlyCost);
            Sql.Write(resultset, Schema.Employee.ContactInfoID, entity.ContactInfo.ID);
            Sql.Write(resultset, Schema.Employee.CustomInfoID, entity.CustomInfo.ID);
            Sql.Write(resultset, Schema.Employee.DesiredWorkWeekDuration, entity.DesiredWorkWeekDuration);
            Sql.Write(resultset, Schema.Employee.MaxWorkDurationPerDay, entity.MaxWorkDurationPerDay);
            Sql.Write(resultset, Schema.Employee.MinWorkDurationPerDay, entity.MinWorkDurationPerDay);
            Sql.Write(resultset, Schema.Employee.MaxWorkDurationPerWeek, entity.MaxWorkDurationPerWeek);
            Sql.Write(resultset, Schema.Employee.MinWorkDurationPerWeek, entity.MinWorkDurationPerWeek);
            Sql.Write(resultset, Schema.Employee.MaxOvertimeDurationPerDay, entity.MaxOvertimeDurationPerDay);
            Sql.Write(resultset, Schema.Employee.MaxOvertimeDurationPerWeek, entity.MaxOvertimeDurationPerWeek);
            Sql.Write(resultset, Schema.Employee.MaxConsecutiveWorkDays, entity.MaxConsecutiveWorkDays);
            Sql.Write(resultset, Schema.Employee.IsOvertimeExempt, entity.IsOvertimeExempt);
            Sql.Write(resultset, Schema.Employee.DateStarted, entity.DateStarted);
            Sql.Write(resultset, Schema.Employee.DateTerminated, entity.DateTerminated);
            Sql.Write(resultset, Schema.Employee.Gender_DefID, entity.Gender.ID);
            Sql.Write(resultset, Schema.Employee.Team_DefID, entity.Team.ID);
            Sql.Write(resultset, Schema.Employee.PictureInfoID, entity.PictureInfo.ID);
            Sql.Write(resultset, Schema.Employee.Notes, entity.Notes);
            // An ID of 0 marks an entity that has not been inserted yet, so DateCreated is set
            // only on creation and is left as it is on updates.
            if (entity.ID == 0)
                Sql.Write(resultset, Schema.Employee.DateCreated, DateTime.Now);
            // LastUpdated gets local time on every write, both for creates and updates.
            Sql.Write(resultset, Schema.Employee.LastUpdated, DateTime.Now);
        }
        #endregion

        #region Base class override methods

        /// <summary>
        /// Returns a detached copy of the cached employee with its linked objects reloaded; an
        /// unknown ID yields a new, unpopulated Employee rather than null, so callers must check
        /// the result's ID or contents.
        /// </summary>
        public Employee Read(ConnectionWrapper connection, int id)
        {
            Employee entity = null;
            if (UseDictionary)
            {
                Dictionary<int, Employee> dictionary = GetDictionary(connection);

                if (dictionary.ContainsKey(id))
                {
                    // A clone is returned so that changes made by the caller do not reach the
                    // cached entry before Save runs.
                    entity = dictionary[id].Clone();

                    // The linked objects are reloaded by ID through their own persistence classes,
                    // so the copy reflects their current stored state rather than whatever Clone
                    // carried over.
                    entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);
                    entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, entity.CustomInfo.ID);
                    entity.Gender = DefinitionPersistence.Instance.Read(connection, entity.Gender.ID);
                    entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);

                    // Set again because assigning the linked objects above may have marked the
                    // copy as changed.
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new Employee();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                entity = new Employee();
                // When SeekRecord finds no row, the new, unpopulated Employee is returned.
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);

                    entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);
                    entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, entity.CustomInfo.ID);
                    entity.Gender = DefinitionPersistence.Instance.Read(connection, entity.Gender.ID);
                    entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);

                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        /// <summary>
        /// Returns one independent copy per cached employee, in the dictionary's enumeration order,
        /// each with its linked objects reloaded; an empty table gives an empty list.
        /// </summary>
        internal List<Employee> ReadAll(ConnectionWrapper connection)
        {
            List<Employee> list = new List<Employee>();
            if (UseDictionary)
            {
                Dictionary<int, Employee> dictionary = GetDictionary(connection);

                foreach (Employee entity in dictionary.Values)
                {
                    // Cloning keeps the list's entries separate from the cache, just as in Read.
                    Employee entityCopy = entity.Clone();

                    entityCopy.Position = DefinitionPersistence.Instance.Read(connection, entityCopy.Position.ID);
                    entityCopy.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entityCopy.ContactInfo.ID);
                    entityCopy.CustomInfo = CustomInfoPersistence.Instance.Read(connection, entityCopy.CustomInfo.ID);
                    entityCopy.Gender = DefinitionPersistence.Instance.Read(connection, entityCopy.Gender.ID);
                    entityCopy.Team = DefinitionPersistence.Instance.Read(connection, entityCopy.Team.ID);

                    entityCopy.IsDirty = false;

                    list.Add(entityCopy);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);

                // Walks the resultset from its first row; this moves the shared cursor, so any
                // earlier position is lost.
                bool there = resultset.ReadFirst();
                while (there)
                {
                    Employee entity = new Employee();
                    ReadResultset(entity, connection, resultset);

                    entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
                    entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, entity.ContactInfo.ID);
                    entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, entity.CustomInfo.ID);
                    entity.Gender = DefinitionPersistence.Instance.Read(connection, entity.Gender.ID);
                    entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);

                    entity.IsDirty = false;

                    list.Add(entity);

                    there = resultset.ReadNext();
                }
            }
            return list;
        }

        /// <summary>
        /// Saves or deletes one employee together with its contact info and custom info, and
        /// returns false as soon as any step fails; a clean entity with a non-zero ID that is not
        /// marked for deletion writes no employee row and returns the children's results.
        /// </summary>
        public bool Save(ConnectionWrapper connection, Employee entity)
        {
            bool success = true;

            // If entity is meant to be saved, then also save its child (if
            // savings were successful at all).
            if (!entity.MarkedForDeletion)
            {
                // The children are saved first, so a new employee can be written with the IDs they
                // hold once saved.
                success &= ContactInfoPersistence.Instance.Save(connection, entity.ContactInfo);
            }

            // If entity is meant to be saved, then also save its child (if
            // savings were successful at all).
            if (!entity.MarkedForDeletion)
            {
                // Because &= on bool always evaluates its right side, custom info is still saved
                // even when the contact info save has already failed.
                success &= CustomInfoPersistence.Instance.Save(connection, entity.CustomInfo);
            }


            // Process the save or delete action on the current entity, 
            // (unless any of the child entities where not successfully saved).
            if (success)
            {
                // Exactly one action is chosen: deletion takes precedence, then ID 0 means insert,
                // then IsDirty means update.
                if (entity.MarkedForDeletion)
                {
                    success &= Delete(connection, entity);
                }
                else if (entity.ID == 0)
                {
                    // For example, a new employee with ID 0 goes through this branch, and Create
                    // gives it the ID returned by SaveNewRecord.
                    success &= Create(connection, entity);
                }
                else if (entity.IsDirty)
                {
                    success &= Update(connection, entity);
                }
            }


            // Check if the parent entity was deleted and we still haven't
            // deleted its child. We must delete it, because the child can't
            // exist without the parent.
            if (success && entity.MarkedForDeletion)
            {
                // Marking the child here makes its own Save choose deletion.
                entity.ContactInfo.MarkedForDeletion = true;
                success &= ContactInfoPersistence.Instance.Save(connection, entity.ContactInfo);
            }

            // Check if the parent entity was deleted and we still haven't
            // deleted its child. We must delete it, because the child can't
            // exist without the parent.
            if (success && entity.MarkedForDeletion)
            {
                entity.CustomInfo.MarkedForDeletion = true;
                success &= CustomInfoPersistence.Instance.Save(connection, entity.CustomInfo);
            }
            return success;
        }

        /// <summary>
        /// Saves the list in order and stops at the first failure; entities saved before that point
        /// stay saved, later ones are not attempted, and an empty list returns true.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<Employee> entities)
        {
            bool success = true;
            foreach (Employee entity in entities)
            {
                success &= Save(connection, entity);
                if (!success)
                {
                    break;
                }
            }
            return success;
        }

        #endregion

        #region Operations on rows

        /// <summary>
        /// Fills the entity from a DataRow, loading position, contact info, custom info, gender and
        /// team from the database by the IDs in the row.
        /// </summary>
        public void Populate(Employee entity, ConnectionWrapper connection, DataRow row)
        {
            // Only the row is checked; a null entity fails on the first assignment.
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.Employee.ID);

            entity.Code = Sql.ReadString(row, Schema.Employee.Code);
            entity.Name = Sql.ReadString(row, Schema.Employee.Name);
            entity.IsActive = Sql.ReadBoolean(row, Schema.Employee.IsActive);
            entity.IsPortalAllowed = Sql.ReadBoolean(row, Schema.Employee.IsPortalAllowed);
            entity.IsInPortalDirectory = Sql.ReadBoolean(row, Schema.Employee.IsInPortalDirectory);
            entity.PortalPassword = Sql.ReadString(row, Schema.Employee.PortalPassword);

            entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Position_DefID));

            entity.HourlyCost = Sql.ReadDecimal(row, Schema.Employee.HourlyCost);

            // Unlike PopulateDictionary, this reads contact and custom info through their
            // persistence classes instead of looking them up in a dictionary.
            entity.ContactInfo = ContactInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.ContactInfoID));

            entity.CustomInfo = CustomInfoPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.CustomInfoID));

            entity.DesiredWorkWeekDuration = Sql.ReadInt(row, Schema.Employee.DesiredWorkWeekDuration);
            entity.MaxWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerDay);
            entity.MinWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerDay);
            entity.MaxWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerWeek);
            entity.MinWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerWeek);
            entity.MaxOvertimeDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerDay);
            entity.MaxOvertimeDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerWeek);
            entity.MaxConsecutiveWorkDays = Sql.ReadInt(row, Schema.Employee.MaxConsecutiveWorkDays);
            entity.IsOvertimeExempt = Sql.ReadBoolean(row, Schema.Employee.IsOvertimeExempt);
            entity.DateStarted = Sql.ReadDateTime(row, Schema.Employee.DateStarted);
            entity.DateTerminated = Sql.ReadDateTime(row, Schema.Employee.DateTerminated);

            entity.Gender = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Gender_DefID));

            entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.Employee.Team_DefID));

            entity.PictureInfo = new PictureInfo(Sql.ReadInt(row, Schema.Employee.PictureInfoID));

            entity.Notes = Sql.ReadString(row, Schema.Employee.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Employee.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Employee.LastUpdated);

            entity.IsDirty = false;
        }

        /// <summary>
        /// Fills only the employee's own columns; Position, ContactInfo, CustomInfo, Gender, Team
        /// and PictureInfo keep whatever the entity already held, so a new Employee filled this way
        /// may still have those unset when WriteResultset reads their IDs.
        /// </summary>
        internal void PopulateNoChildren(Employee entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");

            entity.ID = Sql.ReadInt(row, Schema.Employee.ID);

            entity.Code = Sql.ReadString(row, Schema.Employee.Code);
            entity.Name = Sql.ReadString(row, Schema.Employee.Name);
            entity.IsActive = Sql.ReadBoolean(row, Schema.Employee.IsActive);
            entity.IsPortalAllowed = Sql.ReadBoolean(row, Schema.Employee.IsPortalAllowed);
            entity.IsInPortalDirectory = Sql.ReadBoolean(row, Schema.Employee.IsInPortalDirectory);
            entity.PortalPassword = Sql.ReadString(row, Schema.Employee.PortalPassword);

            entity.HourlyCost = Sql.ReadDecimal(row, Schema.Employee.HourlyCost);

            entity.DesiredWorkWeekDuration = Sql.ReadInt(row, Schema.Employee.DesiredWorkWeekDuration);
            entity.MaxWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerDay);
            entity.MinWorkDurationPerDay = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerDay);
            entity.MaxWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxWorkDurationPerWeek);
            entity.MinWorkDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MinWorkDurationPerWeek);
            entity.MaxOvertimeDurationPerDay = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerDay);
            entity.MaxOvertimeDurationPerWeek = Sql.ReadInt(row, Schema.Employee.MaxOvertimeDurationPerWeek);
            entity.MaxConsecutiveWorkDays = Sql.ReadInt(row, Schema.Employee.MaxConsecutiveWorkDays);
            entity.IsOvertimeExempt = Sql.ReadBoolean(row, Schema.Employee.IsOvertimeExempt);
            entity.DateStarted = Sql.ReadDateTime(row, Schema.Employee.DateStarted);
            entity.DateTerminated = Sql.ReadDateTime(row, Schema.Employee.DateTerminated);

            entity.Notes = Sql.ReadString(row, Schema.Employee.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.Employee.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.Employee.LastUpdated);

            // Cleared so that an entity filled from a row is not treated as modified by Save.
            entity.IsDirty = false;
        }

        #endregion

        #region Private methods that save/delete

        /// <summary>
        /// Deletes the row with the entity's ID; if no row has that ID, nothing is done and true is
        /// returned, so Save goes on to delete the children.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, Employee entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            if (resultset.SeekRecord(entity.ID))
            {
                success &= resultset.Delete();
                // The cache entry is removed only after the database delete succeeds, so a failed
                // delete leaves the cache as it was.
                if (success && UseDictionary)
                {
                    // If this call has to rebuild the cache, the deleted row is already absent, so
                    // the ContainsKey check guards the Remove.
                    Dictionary<int, Employee> dictionary = GetDictionary(connection);
                    if (dictionary.ContainsKey(entity.ID))
                    {
                        dictionary.Remove(entity.ID);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Inserts a new row from the entity and, on success, writes the database-assigned ID back
        /// into the entity and adds a copy to the cache.
        /// </summary>
        private bool Create(ConnectionWrapper connection, Employee entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            // If a new record cannot be started, nothing is written and false is returned.
            success &= resultset.CreateNewRecord();
            if (success)
            {
                WriteResultset(resultset, entity);

                int id = 0;
                // The new ID comes back through the out parameter; it is used only when the save
                // reports success, so on failure the entity keeps ID 0.
                success &= resultset.SaveNewRecord(out id);

                if (success)
                {
                    entity.ID = id;
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, Employee> dictionary = GetDictionary(connection);
                        // If GetDictionary rebuilt the cache here from the resultset, the new row
                        // may already be present, and this check keeps Add from throwing on the
                        // duplicate key.
                        if (!dictionary.ContainsKey(entity.ID))
                        {
                            // A clone is cached so that later edits to the caller's object stay
                            // out of the cache until the next Save.
                            dictionary.Add(entity.ID, entity.Clone());
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Writes the entity over its existing row; if no row has that ID, SeekRecord fails and
        /// false is returned without writing anything.
        /// </summary>
        private bool Update(ConnectionWrapper connection, Employee entity)
        {
            bool success = true;
            ResultsetWrapper resultset = GetResultset(connection);
            success &= resultset.SeekRecord(entity.ID);
            if (success)
            {
                WriteResultset(resultset, entity);
                success &= resultset.Update();

                if (success)
                {
                    // Cleared only after the database update succeeds, so a failed update leaves
                    // the entity marked as changed.
                    entity.IsDirty = false;

                    if (UseDictionary)
                    {
                        Dictionary<int, Employee> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                        {
                            // The cached entry is replaced with a fresh clone, so the next Read
                            // returns the saved values.
                            dictionary[entity.ID] = entity.Clone();
                        }
                        else
                        {
                            // An employee that was updated in the database but has no cache entry
                            // is reported through ArgumentValidation.Fail.
                            ArgumentValidation.Fail("Could not update Employee with ID={0} in dictionary.", entity.ID);
                        }
                    }
                }
            }
            return success;
        }
        #endregion
    }
}
