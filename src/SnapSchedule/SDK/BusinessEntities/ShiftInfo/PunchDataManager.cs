/*
 * Reads punches together with their punch entries, either for a date range or by a single ID, and
 * saves one punch with its entries inside one transaction. ReadPunches first loads every entry in
 * the range, grouped by punch ID, then loads the punches and attaches each punch's group. Optional
 * shift and employee dictionaries let callers swap in their own Shift and Employee objects.
 * SavePunch orders its writes so that a new punch gets its ID before its entries copy it, while an
 * existing punch's entries are saved before the punch itself.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// The internal constructor means only code inside this SDK can create instances.
    /// </summary>
    public class PunchDataManager : BaseDataManager
    {
        #region Constructors

        internal PunchDataManager() { }

        #endregion

        #region Reading Methods

        /// <summary>
        /// Filters entries by DateOffset, the day offset that DateRange.DateToDaysOffset computes
        /// from each date, with both bounds inclusive. Entries are grouped by PunchID, and each
        /// list keeps the DateOffset order of the query. The method opens its own connection.
        /// </summary>
        Dictionary<int, List<PunchEntry>> ReadPunchEntryListDictionary(DateTime startDate, DateTime endDate)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                Dictionary<int, List<PunchEntry>> dictionary = new Dictionary<int, List<PunchEntry>>();

                // Only schema constants are joined into the SQL; the dates reach the database as
                // bound parameters.
                string safeSql = "SELECT * FROM " +  Schema.PunchEntry.DatabaseTableName +
                    " WHERE " + Schema.PunchEntry.DatabaseTableName + "." + Schema.PunchEntry.DateOffset.Name + " >= @startDateOffset " +
                    " AND " + Schema.PunchEntry.DatabaseTableName + "." + Schema.PunchEntry.DateOffset.Name + " <= @endDateOffset " +
                    " ORDER BY " + Schema.PunchEntry.DatabaseTableName + "." + Schema.PunchEntry.DateOffset.Name;
                CommandWrapper command = Sql.CreateCommand(safeSql, connection);
                Sql.SetParameter(command, "@startDateOffset", Schema.PunchEntry.DateOffset, DateRange.DateToDaysOffset(startDate));
                Sql.SetParameter(command, "@endDateOffset", Schema.PunchEntry.DateOffset, DateRange.DateToDaysOffset(endDate));

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                foreach (DataRow row in table.Rows)
                {
                    PunchEntry entry = new PunchEntry();
                    PunchEntryPersistence.Instance.Populate(entry, connection, row);
                    // The first entry seen for a punch creates that punch's list.
                    if (!dictionary.ContainsKey(entry.PunchID))
                    {
                        dictionary.Add(entry.PunchID, new List<PunchEntry>());
                    }
                    dictionary[entry.PunchID].Add(entry);
                }

                return dictionary;
            }
        }

        public List<Punch> ReadPunches(DateTime startDate, DateTime endDate)
        {
            return this.ReadPunches(startDate, endDate, 0, 0, null, null);
        }

        public List<Punch> ReadPunches(DateTime startDate, DateTime endDate, Dictionary<int, Shift> shiftDictionary, Dictionary<int, TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee> employeeDictionary)
        {
            return this.ReadPunches(startDate, endDate, 0, 0, shiftDictionary, employeeDictionary);
        }

        public List<Punch> ReadPunches(DateTime startDate, DateTime endDate, int employeeID, int shiftID, Dictionary<int, Shift> shiftDictionary, Dictionary<int, TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee> employeeDictionary)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // The entries are matched on their DateOffset rather than the punch's
                // SnapshotAssignmentDate. SavePunch sets each entry's DateOffset from its punch's
                // SnapshotAssignmentDate, so entries saved by SavePunch fall in the same range as
                // their punch.
                Dictionary<int, List<PunchEntry>> punchEntryDictionary = this.ReadPunchEntryListDictionary(startDate, endDate);

                List<Punch> list = new List<Punch>();

                string safeSql = "SELECT * FROM " + Schema.Punch.DatabaseTableName +
                    " WHERE " + Schema.Punch.DatabaseTableName + "." + Schema.Punch.SnapshotAssignmentDate.Name + " >= @startDate " +
                    " AND " + Schema.Punch.DatabaseTableName + "." + Schema.Punch.SnapshotAssignmentDate.Name + " <= @endDate ";
                if (employeeID > 0)
                {
                    safeSql += " AND " + Schema.Punch.DatabaseTableName + "." + Schema.Punch.EmployeeID.Name + " = @employeeID ";
                }
                if (shiftID > 0)
                {
                    safeSql += " AND " + Schema.Punch.DatabaseTableName + "." + Schema.Punch.ShiftID.Name + " = @shiftID ";
                }
                safeSql += " ORDER BY " + Schema.Punch.DatabaseTableName + "." + Schema.Punch.SnapshotAssignmentDate.Name;
                CommandWrapper command = Sql.CreateCommand(safeSql, connection);
                Sql.SetParameter(command, "@startDate", Schema.Punch.SnapshotAssignmentDate, startDate);
                Sql.SetParameter(command, "@endDate", Schema.Punch.SnapshotAssignmentDate, endDate);
                if (employeeID > 0)
                {
                    Sql.SetParameter(command, "@employeeID", Schema.Punch.EmployeeID, employeeID);
                }
                if (shiftID > 0)
                {
                    Sql.SetParameter(command, "@shiftID", Schema.Punch.ShiftID, shiftID);
                }

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                foreach (DataRow row in table.Rows)
                {
                    Punch item = new Punch();
                    PunchPersistence.Instance.Populate(item, connection, row);
                    // item.Shift must be non-null after Populate because its ID is read here. The
                    // replacement is the caller's object, so several punches can end up sharing
                    // one Shift instance.
                    if (shiftDictionary != null && shiftDictionary.ContainsKey(item.Shift.ID))
                    {
                        item.Shift = shiftDictionary[item.Shift.ID];
                    }
                    if (employeeDictionary != null && employeeDictionary.ContainsKey(item.Employee.ID))
                    {
                        item.Employee = employeeDictionary[item.Employee.ID];
                    }
                    if (punchEntryDictionary.ContainsKey(item.ID))
                    {
                        // Entries are appended to the punch's existing PunchEntries rather than
                        // replacing them.
                        item.PunchEntries.AddRange(punchEntryDictionary[item.ID]);
                    }
                    // Cleared after the shift, employee and entries are attached, so every punch
                    // in the list comes back clean.
                    item.IsDirty = false;
                    list.Add(item);
                }

                return list;
            }
        }

        /// <summary>
        /// Loads the punch through PunchPersistence and then reloads its entries;
        /// PopulatePunchEntries checks the loaded punch and its PunchEntries for null.
        /// </summary>
        public Punch ReadPunch(int punchID)
        {
            Punch punch = null;
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                punch = PunchPersistence.Instance.Read(connection, punchID);
                this.PopulatePunchEntries(punch);
            }
            return punch;
        }

        /// <summary>
        /// Empties PunchEntries first, so the result holds exactly the stored entries for this
        /// punch ID. The query has no ORDER BY, so entry order is whatever the database returns.
        /// This runs on a second connection, separate from ReadPunch's.
        /// </summary>
        private void PopulatePunchEntries(Punch punch)
        {
            ArgumentValidation.CheckNull(punch, "punch");
            ArgumentValidation.CheckNull(punch.PunchEntries, "punch.PunchEntries");

            punch.PunchEntries.Clear();

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                string safeSql = "SELECT * FROM " + Schema.PunchEntry.DatabaseTableName + " WHERE " + Schema.PunchEntry.PunchID.Name + " = @punchID ";
                CommandWrapper command = Sql.CreateCommand(safeSql, connection);
                Sql.SetParameter(command, "@punchID", Schema.PunchEntry.PunchID, punch.ID);

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        PunchEntry entry = new PunchEntry();
                        PunchEntryPersistence.Instance.Populate(entry, connection, row);
                        punch.PunchEntries.Add(entry);
                    }
                }
            }//end: using(ConnectionWrapper connection...
        }//end: private void PopulatePunchEntries...


        #endregion

        #region Insertion Methods

        /// <summary>
        /// Every save still runs even after an earlier one fails; success only records whether all
        /// of them succeeded.
        /// </summary>
        public bool SavePunch(Punch punch)
        {
            bool success = true;

            ArgumentValidation.CheckNull(punch, "Punch");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // A new punch is saved first so that punch.ID holds its assigned key before
                    // each entry copies it into PunchID.
                    if (punch.ID == 0)
                    {
                        // CREATE Punch
                        success &= PunchPersistence.Instance.Save(connection, punch);
                        // CREATE PunchEntry
                        foreach (PunchEntry entry in punch.PunchEntries)
                        {
                            // Or-ing keeps an entry that was marked for deletion on its own, and a
                            // punch marked for deletion marks all of its entries. DateOffset and
                            // PunchID are overwritten from the punch on every save.
                            entry.MarkedForDeletion |= punch.MarkedForDeletion;
                            entry.DateOffset = DateRange.DateToDaysOffset(punch.SnapshotAssignmentDate);
                            entry.PunchID = punch.ID;
                            success &= PunchEntryPersistence.Instance.Save(connection, entry);
                        }
                    }
                    else
                    {
                        // UPDATE/DELETE PunchEntry
                        foreach (PunchEntry entry in punch.PunchEntries)
                        {
                            // For an existing punch the entries are written before the punch, so
                            // when the punch is being deleted its entries are removed first.
                            entry.MarkedForDeletion |= punch.MarkedForDeletion;
                            entry.DateOffset = DateRange.DateToDaysOffset(punch.SnapshotAssignmentDate);
                            entry.PunchID = punch.ID;
                            success &= PunchEntryPersistence.Instance.Save(connection, entry);
                        }
                        // UPDATE/DELETE Punch
                        success &= PunchPersistence.Instance.Save(connection, punch);
                    }
                }
                // Complete is called only when every save reported success; otherwise the
                // transaction is disposed without it.
                if (success) 
                {
                    transaction.Complete();
                }
            }//end: using(TransactionWrapper transaction...
            return success;

        }//end: public bool SavePunch...

        #endregion


    }//end: public class PunchDataManager...
}//end: namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo...
