/*
 * Stores OpenShiftAssignmentBid rows through one updatable resultset per thread, keyed by ID, and
 * maps each row to and from an entity. The thread-static instance opens that resultset lazily, and
 * Read, ReadAll and Save all go through it. An optional dictionary cache would mirror the rows,
 * but UseDictionary returns false, so reads always seek or scan the resultset directly. Save picks
 * Delete, Create or Update from MarkedForDeletion, ID and IsDirty, and Create stores the
 * auto-incremented ID back on the entity. The DataRow methods fill entities from already-queried
 * tables without touching the resultset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    internal class OpenShiftAssignmentBidPersistence : BaseEntityPersistence
    {
        #region State

        /// <summary>
        /// Shared cursor reused by every call on this thread. Seeks and scans move its current
        /// record, so calls must not interleave on one thread while a row is being read or written.
        /// </summary>
        private ResultsetWrapper resultset;

        /// <summary>
        /// Cache keyed by ID and built by GetDictionary. It is rebuilt whenever the resultset is
        /// null or closed, so it never outlives the rows it was read from.
        /// </summary>
        private Dictionary<int, OpenShiftAssignmentBid> dictionary;

        /// <summary>
        /// Each thread sees its own field, starting null, so each thread gets its own instance,
        /// resultset and cache.
        /// </summary>
        [ThreadStatic]
        private static OpenShiftAssignmentBidPersistence instance;

        #endregion

        #region Construction

        /// <summary>
        /// Creates the instance on the first access from each thread. Because the field is per
        /// thread, no locking is involved.
        /// </summary>
        public static OpenShiftAssignmentBidPersistence Instance
        {
            get
            {
                if (instance == null)
                    instance = new OpenShiftAssignmentBidPersistence();
                return instance;
            }
        }

        /// <summary>
        /// Clears only the calling thread's instance. The next Instance access builds a new object
        /// whose first call opens a new resultset.
        /// </summary>
        public static void KillInstance()
        {
            if (instance != null)
                instance = null;
        }

        #endregion

        #region Resultsets

        /// <summary>
        /// The connection argument is only used when a new resultset has to be created. Otherwise
        /// the existing open resultset is returned, whichever connection is passed.
        /// </summary>
        private ResultsetWrapper GetResultset(ConnectionWrapper connection)
        {
            if (resultset == null || resultset.IsClosed)
            {
                // A closed resultset is disposed before it is replaced, so the stale wrapper is
                // not kept alongside the new one.
                if (resultset != null)
                    resultset.Dispose();

                // ID comes first because SeekRecord looks rows up by ID. WriteResultset writes
                // every column except ID, which the table assigns on insert, and writes
                // DateCreated only on insert.
                resultset = Sql.CreateUpdateableResultset(connection, Schema.OpenShiftAssignmentBid.ID, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID, Schema.OpenShiftAssignmentBid.StatusValue, Schema.OpenShiftAssignmentBid.EmployeeID, Schema.OpenShiftAssignmentBid.DateOffset, Schema.OpenShiftAssignmentBid.Notes, Schema.OpenShiftAssignmentBid.DateCreated, Schema.OpenShiftAssignmentBid.LastUpdated);
            }
            return resultset;
        }

        #endregion

        #region Dictionary

        /// <summary>
        /// Always false, so every cache branch below is skipped, and GetDictionary fails if it is
        /// reached.
        /// </summary>
        private Boolean UseDictionary
        {
            get { return false; }
        }

        /// <summary>
        /// Builds the cache by walking every row with ReadFirst and ReadNext. Dictionary.Add throws
        /// if two rows share an ID. The scan leaves the shared cursor past the last row.
        /// </summary>
        private Dictionary<int, OpenShiftAssignmentBid> GetDictionary(ConnectionWrapper connection)
        {
            if (!UseDictionary)
                ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

            if (resultset == null || resultset.IsClosed || dictionary == null)
            {
                dictionary = new Dictionary<int, OpenShiftAssignmentBid>();
                ResultsetWrapper set = GetResultset(connection);
                bool ok = set.ReadFirst();
                while (ok)
                {
                    OpenShiftAssignmentBid entity = new OpenShiftAssignmentBid();
                    ReadResultset(entity, connection, set);
                    dictionary.Add(entity.ID, entity);
                    ok = set.ReadNext();
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Fills a caller-supplied dictionary from table rows. Each Employee is built from its ID
        /// alone, and none of the other employee data is loaded.
        /// </summary>
        internal void PopulateDictionary(Dictionary<int, OpenShiftAssignmentBid> dictionary, ConnectionWrapper connection, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                OpenShiftAssignmentBid entity = new OpenShiftAssignmentBid();
                entity.ID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.ID);
                entity.OpenShiftAssignmentID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
                entity.StatusValue = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.StatusValue);
 entity.Employee = new Employee(Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.EmployeeID));                entity.DateOffset = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.DateOffset);
                entity.Notes = Sql.ReadString(row, Schema.OpenShiftAssignmentBid.Notes);
                entity.DateCreated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.DateCreated);
                entity.LastUpdated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.LastUpdated);
                entity.IsDirty = false;
                // An existing key keeps its entry, so for duplicate IDs the first row in the table
                // wins.
                if (!dictionary.ContainsKey(entity.ID))
                    dictionary.Add(entity.ID, entity);
            }
        }

        #endregion

        #region Write Methods

        /// <summary>
        /// Copies the resultset's current record, so the caller must have positioned it with
        /// SeekRecord or ReadFirst/ReadNext first. IsDirty is cleared last so that a freshly read
        /// entity counts as unchanged.
        /// </summary>
        private void ReadResultset(OpenShiftAssignmentBid entity, ConnectionWrapper connection, ResultsetWrapper resultset)
        {
            ArgumentValidation.CheckNull(resultset, "resultset");
            entity.ID = Sql.ReadInt(resultset, Schema.OpenShiftAssignmentBid.ID);
            entity.OpenShiftAssignmentID = Sql.ReadInt(resultset, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
            entity.StatusValue = Sql.ReadInt(resultset, Schema.OpenShiftAssignmentBid.StatusValue);
            entity.Employee = new Employee(Sql.ReadInt(resultset, Schema.OpenShiftAssignmentBid.EmployeeID));            entity.DateOffset = Sql.ReadInt(resultset, Schema.OpenShiftAssignmentBid.DateOffset);
            entity.Notes = Sql.ReadString(resultset, Schema.OpenShiftAssignmentBid.Notes);
            entity.DateCreated = Sql.ReadDateTime(resultset, Schema.OpenShiftAssignmentBid.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.OpenShiftAssignmentBid.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Writes into the current record, which Create positions with CreateNewRecord and Update
        /// positions with SeekRecord. entity.Employee must be non-null, because its ID is read
        /// here.
        /// </summary>
        private void WriteResultset(ResultsetWrapper resultset, OpenShiftAssignmentBid entity)
        {
            Sql.Write(resultset, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID, entity.OpenShiftAssignmentID);
            Sql.Write(resultset, Schema.OpenShiftAssignmentBid.StatusValue, entity.StatusValue);
            Sql.Write(resultset, Schema.OpenShiftAssignmentBid.EmployeeID, entity.Employee.ID);            Sql.Write(resultset, Schema.OpenShiftAssignmentBid.DateOffset, entity.DateOffset);
            Sql.Write(resultset, Schema.OpenShiftAssignmentBid.Notes, entity.Notes);
            // ID 0 marks an entity that has not been inserted. A new bid gets DateCreated and
            // LastUpdated both set to the same local time, while an update refreshes only
            // LastUpdated.
            if (entity.ID == 0)
                Sql.Write(resultset, Schema.OpenShiftAssignmentBid.DateCreated, DateTime.Now);
            Sql.Write(resultset, Schema.OpenShiftAssignmentBid.LastUpdated, DateTime.Now);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// When the ID is not found, this returns a blank new entity rather than null. Callers must
        /// check the result instead of testing for null.
        /// </summary>
        public OpenShiftAssignmentBid Read(ConnectionWrapper connection, int id)
        {
            OpenShiftAssignmentBid entity = null;
            if (UseDictionary)
            {
                Dictionary<int, OpenShiftAssignmentBid> dictionary = GetDictionary(connection);
                if (dictionary.ContainsKey(id))
                {
                    // Callers get a clone, so edits to the returned entity cannot change the
                    // cached copy.
                    entity = dictionary[id].Clone();
                    entity.IsDirty = false;
                }
                else
                {
                    entity = new OpenShiftAssignmentBid();
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                entity = new OpenShiftAssignmentBid();
                // SeekRecord positions the shared cursor on the matching row, which ReadResultset
                // then copies.
                if (resultset.SeekRecord(id))
                {
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                }
            }
            return entity;
        }

        /// <summary>
        /// With the cache off, this scans every row of the resultset from the first, giving one new
        /// entity per row in cursor order.
        /// </summary>
        internal List<OpenShiftAssignmentBid> ReadAll(ConnectionWrapper connection)
        {
            List<OpenShiftAssignmentBid> list = new List<OpenShiftAssignmentBid>();
            if (UseDictionary)
            {
                Dictionary<int, OpenShiftAssignmentBid> dictionary = GetDictionary(connection);
                foreach (OpenShiftAssignmentBid original in dictionary.Values)
                {
                    OpenShiftAssignmentBid entity = original.Clone();
                    entity.IsDirty = false;
                    list.Add(entity);
                }
            }
            else
            {
                ResultsetWrapper resultset = GetResultset(connection);
                bool ok = resultset.ReadFirst();
                while (ok)
                {
                    OpenShiftAssignmentBid entity = new OpenShiftAssignmentBid();
                    ReadResultset(entity, connection, resultset);
                    entity.IsDirty = false;
                    list.Add(entity);
                    ok = resultset.ReadNext();
                }
            }
            return list;
        }

        internal List<OpenShiftAssignmentBid> ReadAll(ConnectionWrapper connection, List<OpenShiftAssignment> parents)
        {
            return ReadAll(connection);
        }

        /// <summary>
        /// A bid marked for deletion is deleted even when it is also dirty. An existing bid that is
        /// not dirty is skipped: for example, ID 7 with IsDirty false writes nothing and returns
        /// true.
        /// </summary>
        public bool Save(ConnectionWrapper connection, OpenShiftAssignmentBid entity)
        {
            bool ok = true;
            if (ok)
            {
                if (entity.MarkedForDeletion)
                {
                    ok &= Delete(connection, entity);
                }
                else
                {
                    // ID 0 always leads to an insert, even if IsDirty is false.
                    if (entity.ID == 0)
                        ok &= Create(connection, entity);
                    else if (entity.IsDirty)
                        ok &= Update(connection, entity);
                }
            }
            return ok;
        }

        /// <summary>
        /// Stops at the first failed save. For example, with three bids where the second fails, the
        /// third is never attempted and false is returned, while the first stays saved unless the
        /// caller's transaction rolls back.
        /// </summary>
        public bool BulkSave(ConnectionWrapper connection, List<OpenShiftAssignmentBid> entities)
        {
            bool ok = true;
            foreach (OpenShiftAssignmentBid entity in entities)
            {
                ok &= Save(connection, entity);
                if (!ok)
                    break;
            }
            return ok;
        }

        /// <summary>
        /// Fills an entity from a DataRow in the same way ReadResultset does from the cursor, and
        /// leaves it marked unchanged.
        /// </summary>
        public void Populate(OpenShiftAssignmentBid entity, ConnectionWrapper connection, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.ID);
            entity.OpenShiftAssignmentID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
            entity.StatusValue = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.StatusValue);
            entity.Employee = new Employee(Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.EmployeeID));            entity.DateOffset = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.DateOffset);
            entity.Notes = Sql.ReadString(row, Schema.OpenShiftAssignmentBid.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.LastUpdated);
            entity.IsDirty = false;
        }

        /// <summary>
        /// Same mapping as Populate, except that Employee is left as it was on the entity.
        /// </summary>
        internal void PopulateNoChildren(OpenShiftAssignmentBid entity, DataRow row)
        {
            ArgumentValidation.CheckNull(row, "row");
            entity.ID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.ID);
            entity.OpenShiftAssignmentID = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID);
            entity.StatusValue = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.StatusValue);
            entity.DateOffset = Sql.ReadInt(row, Schema.OpenShiftAssignmentBid.DateOffset);
            entity.Notes = Sql.ReadString(row, Schema.OpenShiftAssignmentBid.Notes);
            entity.DateCreated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.DateCreated);
            entity.LastUpdated = Sql.ReadDateTime(row, Schema.OpenShiftAssignmentBid.LastUpdated);
            entity.IsDirty = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// When no row with the entity's ID exists, nothing is deleted and true is still returned.
        /// The cache entry is removed only after the database delete succeeds.
        /// </summary>
        private bool Delete(ConnectionWrapper connection, OpenShiftAssignmentBid entity)
        {
            bool ok = true;
            ResultsetWrapper resultset = GetResultset(connection);
            if (resultset.SeekRecord(entity.ID))
            {
                ok &= resultset.Delete();
                if (ok)
                {
                    if (UseDictionary)
                    {
                        Dictionary<int, OpenShiftAssignmentBid> dictionary = GetDictionary(connection);
                        if (dictionary.ContainsKey(entity.ID))
                            dictionary.Remove(entity.ID);
                    }
                }
            }
            return ok;
        }

        /// <summary>
        /// The entity's ID is still 0 while WriteResultset runs, which is what makes it stamp
        /// DateCreated. The ID is replaced only after SaveNewRecord succeeds.
        /// </summary>
        private bool Create(ConnectionWrapper connection, OpenShiftAssignmentBid entity)
        {
            bool ok = true;
            ResultsetWrapper resultset = GetResultset(connection);
            ok &= resultset.CreateNewRecord();
            if (ok)
            {
                WriteResultset(resultset, entity);
                int autoIncremented;
                // If this fails, ID stays 0 and IsDirty is unchanged, so a later Save tries the
                // insert again.
                ok &= resultset.SaveNewRecord(out autoIncremented);
                if (ok)
                {
                    entity.ID = autoIncremented;
                    entity.IsDirty = false;
                    if (UseDictionary)
                    {
                        Dictionary<int, OpenShiftAssignmentBid> dictionary = GetDictionary(connection);
                        // The cache holds a clone of the caller's instance.
                        if (!dictionary.ContainsKey(entity.ID))
                            dictionary.Add(entity.ID, entity.Clone());
                    }
                }
            }
            return ok;
        }

        /// <summary>
        /// A failed seek returns false without writing anything, so an ID with no row cannot be
        /// updated into existence.
        /// </summary>
        private bool Update(ConnectionWrapper connection, OpenShiftAssignmentBid entity)
        {
            bool ok = true;
            ResultsetWrapper resultset = GetResultset(connection);
            ok &= resultset.SeekRecord(entity.ID);
            if (ok)
            {
                WriteResultset(resultset, entity);
                ok &= resultset.Update();
                if (ok)
                {
                    entity.IsDirty = false;
                    if (UseDictionary)
                    {
                        Dictionary<int, OpenShiftAssignmentBid> dictionary = GetDictionary(connection);
                        // An updated bid missing from the cache means the cache and the table have
                        // drifted apart, so the mismatch is raised instead of silently adding the
                        // bid.
                        if (dictionary.ContainsKey(entity.ID))
                            dictionary[entity.ID] = entity.Clone();
                        else
                            ArgumentValidation.Fail("Could not update OpenShiftAssignmentBid with ID={0} in dictionary.", entity.ID);
                    }
                }
            }
            return ok;
        }

        #endregion
    }
}
