/*
 * Reads open shift assignments and their bids from SQL, and saves an assignment with its bids in
 * one transaction. Each list-reading method first builds a dictionary of bids keyed by
 * OpenShiftAssignmentID, either by date offset range or across the whole bid table. It then
 * queries OpenShiftAssignment rows and swaps in caller-supplied Shift and Employee objects where
 * their IDs are dictionary keys. Finally it attaches the grouped bids and clears IsDirty.
 * ReadOpenShiftAssignment instead reads one row and queries its bids directly, and saving orders
 * the parent and bid writes so a new assignment has its ID before its bids take it.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Has only an internal constructor, so instances can be created only inside this assembly;
    /// every method opens its own connection through Sql.
    /// </summary>
    public class OpenShiftAssignmentDataManager : BaseDataManager
    {
        #region Private Methods

        /// <summary>
        /// Groups the bids whose DateOffset lies between the two dates, both ends inclusive, by
        /// OpenShiftAssignmentID. Both bounds go through DateRange.DateToDaysOffset because bids
        /// store day offsets rather than dates. A range with no bids gives an empty dictionary,
        /// never null.
        /// </summary>
        private Dictionary<int, List<OpenShiftAssignmentBid>> ReadOpenShiftAssignmentBidListDictionary(DateTime startDate, DateTime endDate, Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
                Dictionary<int, List<OpenShiftAssignmentBid>> result = new Dictionary<int, List<OpenShiftAssignmentBid>>();

                const string commandText = "SELECT * FROM OpenShiftAssignmentBid "
                    + " WHERE OpenShiftAssignmentBid.DateOffset >= @startDateOffset AND OpenShiftAssignmentBid.DateOffset <= @endDateOffset ORDER BY OpenShiftAssignmentBid.DateOffset";

                CommandWrapper command = Sql.CreateCommand(commandText, connectionWrapper);
                Sql.SetParameter(command, "@startDateOffset", Schema.OpenShiftAssignmentBid.DateOffset, DateRange.DateToDaysOffset(startDate));
                Sql.SetParameter(command, "@endDateOffset", Schema.OpenShiftAssignmentBid.DateOffset, DateRange.DateToDaysOffset(endDate));

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                foreach (DataRow row in table.Rows)
                {
                    OpenShiftAssignmentBid openShiftAssignmentBid = new OpenShiftAssignmentBid();
                    OpenShiftAssignmentBidPersistence.Instance.Populate(openShiftAssignmentBid, connectionWrapper, row);

                    // The swap runs only when the dictionary is non-null and holds the ID, so
                    // every bid by one employee then shares the caller's Employee instance;
                    // otherwise the employee set by Populate is kept.
                    if (employeeDictionary != null && employeeDictionary.ContainsKey(openShiftAssignmentBid.Employee.ID))
                    {
                        openShiftAssignmentBid.Employee = employeeDictionary[openShiftAssignmentBid.Employee.ID];
                    }

                    // The first bid seen for an assignment creates its list and later ones append,
                    // e.g. bids b1, b2 and b3 for assignments 5, 5 and 7 give {5: [b1, b2], 7:
                    // [b3]}.
                    if (!result.ContainsKey(openShiftAssignmentBid.OpenShiftAssignmentID))
                    {
                        result.Add(openShiftAssignmentBid.OpenShiftAssignmentID, new List<OpenShiftAssignmentBid>());
                    }

                    result[openShiftAssignmentBid.OpenShiftAssignmentID].Add(openShiftAssignmentBid);
                }

                return result;
            }
        }

        /// <summary>
        /// Same grouping and employee swap as the date-range overload, but over every bid from
        /// ReadAll with no date filter.
        /// </summary>
        private Dictionary<int, List<OpenShiftAssignmentBid>> ReadOpenShiftAssignmentBidListDictionary(Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
                Dictionary<int, List<OpenShiftAssignmentBid>> result = new Dictionary<int, List<OpenShiftAssignmentBid>>();

                List<OpenShiftAssignmentBid> openShiftAssignmentBids = OpenShiftAssignmentBidPersistence.Instance.ReadAll(connectionWrapper);

                foreach (OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignmentBids)
                {
                    if (employeeDictionary != null && employeeDictionary.ContainsKey(openShiftAssignmentBid.Employee.ID))
                    {
                        openShiftAssignmentBid.Employee = employeeDictionary[openShiftAssignmentBid.Employee.ID];
                    }

                    if (!result.ContainsKey(openShiftAssignmentBid.OpenShiftAssignmentID))
                    {
                        result.Add(openShiftAssignmentBid.OpenShiftAssignmentID, new List<OpenShiftAssignmentBid>());
                    }

                    result[openShiftAssignmentBid.OpenShiftAssignmentID].Add(openShiftAssignmentBid);
                }

                return result;
            }
        }
        
        #endregion

        #region Constructor

        internal OpenShiftAssignmentDataManager()
        {
        }

        #endregion       

        #region OpenShiftAssignment Methods 

        /// <summary>
        /// Get the open shift assignments for the date range with their bids, without populating shifts or bid employees
        /// </summary>
        public List<OpenShiftAssignment> ReadOpenShiftAssignments(DateTime startDate, DateTime endDate)
        {
            // Passing shiftID 0 turns off the shift filter, and null dictionaries leave each Shift
            // and bid Employee exactly as Populate set them.
            return ReadOpenShiftAssignments(startDate, endDate, 0, null, null);
        }

        /// <summary>
        /// Also add in bids for the open shift assignment and populate the shifts
        /// </summary>
        public List<OpenShiftAssignment> ReadOpenShiftAssignments(DateTime startDate, DateTime endDate, Dictionary<int, Shift> shiftDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            // Same as the full overload with shiftID 0, so assignments of every shift in the range
            // are returned.
            return ReadOpenShiftAssignments(startDate, endDate, 0, shiftDictionary, employeeDictionary);
        }

        /// <summary>
        /// Read Open Shift Assignments for a specified shift (shiftID), also add in bids for the open shift assignment
        /// </summary>
        public List<OpenShiftAssignment> ReadOpenShiftAssignments(DateTime startDate, DateTime endDate, int shiftID, Dictionary<int, Shift> shiftDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
                // The bids come from a separate query and connection, filtered by DateOffset over
                // the same dates that filter assignments by Date below.
                Dictionary<int, List<OpenShiftAssignmentBid>> bidDictionary = ReadOpenShiftAssignmentBidListDictionary(startDate, endDate, employeeDictionary);

                List<OpenShiftAssignment> result = new List<OpenShiftAssignment>();

                string commandText = "SELECT * FROM OpenShiftAssignment "
                    + " WHERE OpenShiftAssignment.Date >= @startDate AND OpenShiftAssignment.Date <= @endDate ";

                // Only a positive shiftID adds the filter, so 0 or a negative value returns all
                // shifts in the range. The clause and its parameter below test the same condition,
                // keeping the SQL and its parameters in step.
                if (shiftID > 0)
                {
                    commandText = commandText + "AND OpenShiftAssignment.ShiftID = @shiftID ";
                }

                commandText = commandText + "ORDER BY OpenShiftAssignment.Date";

                CommandWrapper command = Sql.CreateCommand(commandText, connectionWrapper);
                Sql.SetParameter(command, "@startDate", Schema.OpenShiftAssignment.Date, startDate);
                Sql.SetParameter(command, "@endDate", Schema.OpenShiftAssignment.Date, endDate);

                if (shiftID > 0)
                {
                    Sql.SetParameter(command, "@shiftID", Schema.OpenShiftAssignment.ShiftID, shiftID);
                }

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                foreach (DataRow row in table.Rows)
                {
                    OpenShiftAssignment openShiftAssignment = new OpenShiftAssignment();
                    OpenShiftAssignmentPersistence.Instance.Populate(openShiftAssignment, connectionWrapper, row);

                    // Replaces the Shift only when a dictionary is given and has the ID, so
                    // callers can share one Shift instance across many assignments.
                    if (shiftDictionary != null && shiftDictionary.ContainsKey(openShiftAssignment.Shift.ID))
                    {
                        openShiftAssignment.Shift = shiftDictionary[openShiftAssignment.Shift.ID];
                    }

                    // Bids are appended with AddRange to whatever list Populate left; an
                    // assignment that no bid refers to gets nothing added.
                    if (bidDictionary.ContainsKey(openShiftAssignment.ID))
                    {
                        openShiftAssignment.OpenShiftAssignmentBids.AddRange(bidDictionary[openShiftAssignment.ID]);
                    }

                    // Comes after the Shift swap and bid attach, so those loading steps do not
                    // leave the returned object flagged as changed.
                    openShiftAssignment.IsDirty = false; // set cache state

                    result.Add(openShiftAssignment);
                }

                return result;
            }
        }
        /// <summary>
        /// Read Open Shift Assignments for a specified Employee (employeeID) for which the employee has placed a bid
        /// </summary>		
        public List<OpenShiftAssignment> ReadOpenShiftAssignments(int employeeID, Dictionary<int, Shift> shiftDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
                // Loads every bid in the table, not only this employee's, so each returned
                // assignment carries all bids placed on it by anyone.
                Dictionary<int, List<OpenShiftAssignmentBid>> bidDictionary = ReadOpenShiftAssignmentBidListDictionary(employeeDictionary);

                List<OpenShiftAssignment> result = new List<OpenShiftAssignment>();

                // The subquery keeps only assignments with at least one bid by employeeID, so an
                // employee with no bids gets an empty list.
                const string commandText = "SELECT * FROM OpenShiftAssignment " 
                    + " WHERE OpenShiftAssignment.ID IN "
                    + "   (SELECT OpenShiftAssignmentID "
                    + "     FROM OpenShiftAssignmentBid "
                    + "    WHERE EmployeeID = @employeeID) ORDER BY Date ";

                CommandWrapper command = Sql.CreateCommand(commandText, connectionWrapper);
                Sql.SetParameter(command, "@employeeID", Schema.OpenShiftAssignmentBid.EmployeeID, employeeID);

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                foreach (DataRow row in table.Rows)
                {
                    OpenShiftAssignment openShiftAssignment = new OpenShiftAssignment();
                    OpenShiftAssignmentPersistence.Instance.Populate(openShiftAssignment, connectionWrapper, row);

                    if (shiftDictionary != null && shiftDictionary.ContainsKey(openShiftAssignment.Shift.ID))
                    {
                        openShiftAssignment.Shift = shiftDictionary[openShiftAssignment.Shift.ID];
                    }

                    if (bidDictionary.ContainsKey(openShiftAssignment.ID))
                    {
                        openShiftAssignment.OpenShiftAssignmentBids.AddRange(bidDictionary[openShiftAssignment.ID]);
                    }

                    openShiftAssignment.IsDirty = false; // set cache state

                    result.Add(openShiftAssignment);
                }

                return result;
            }
        }

        /// <summary>
        /// Reads one assignment by ID and reloads its bids; unlike the list readers, it swaps in no
        /// shared Shift or Employee and does not reset IsDirty.
        /// </summary>
        public OpenShiftAssignment ReadOpenShiftAssignment(int openShiftAssignmentID)
        {
            OpenShiftAssignment openShiftAssignment = null;

            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
                openShiftAssignment = OpenShiftAssignmentPersistence.Instance.Read(connectionWrapper, openShiftAssignmentID);

                // PopulateOpenShiftAssignmentBids opens its own connection rather than using the
                // one above.
                PopulateOpenShiftAssignmentBids(openShiftAssignment);
            }

            return openShiftAssignment;
        }

		/// <summary>
		/// Both null checks run before Clear, and Clear runs before the reload, so calling this
		/// twice replaces the bids rather than duplicating them.
		/// </summary>
		private void PopulateOpenShiftAssignmentBids(OpenShiftAssignment openShiftAssignment)
		{
			ArgumentValidation.CheckNull(openShiftAssignment, "openShiftAssignment");
			ArgumentValidation.CheckNull(openShiftAssignment.OpenShiftAssignmentBids, "openShiftAssignment.OpenShiftAssignmentBids");

			openShiftAssignment.OpenShiftAssignmentBids.Clear();

			using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
				// Selects by the assignment's current ID, so it must run after the assignment has
				// been read or saved.
				string SQL = "SELECT * FROM OpenShiftAssignmentBid WHERE OpenShiftAssignmentID = @openShiftAssignmentID "; 
				CommandWrapper command = Sql.CreateCommand(SQL, connectionWrapper);
                Sql.SetParameter(command, "@openShiftAssignmentID", Schema.OpenShiftAssignmentBid.OpenShiftAssignmentID, openShiftAssignment.ID);

				DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
				if (table != null)
				{
					foreach (DataRow row in table.Rows)
					{
						OpenShiftAssignmentBid openShiftAssignmentBid = new OpenShiftAssignmentBid();
						OpenShiftAssignmentBidPersistence.Instance.Populate(openShiftAssignmentBid, connectionWrapper, row);
						openShiftAssignment.OpenShiftAssignmentBids.Add(openShiftAssignmentBid);
					}
				}
			}
		}
        #endregion

        #region Save Methods

        /// <summary>
        /// Every Save result is AND-ed into result, so one failed save makes the method return
        /// false. Because &amp;= always evaluates its right side, later saves still run after a
        /// failure. The transaction is completed only when all succeeded.
        /// </summary>
        public bool SaveOpenShiftAssignment(OpenShiftAssignment openShiftAssignment)
        {
            bool result = true;
            ArgumentValidation.CheckNull(openShiftAssignment, "OpenShiftAssignment");

            using (TransactionWrapper transactionWrapper = Sql.GetTransaction())
            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
                // Must save the OpenShiftAssignment before saving the bids because the ID does not exist
                // for new records and this is a "foreign key", hence the special check
                if (openShiftAssignment.ID == 0) // new
                {
                    // After this save the assignment's ID is copied onto each bid below, so bids
                    // of a new assignment point at the row just written.
                    result &= OpenShiftAssignmentPersistence.Instance.Save(connectionWrapper, openShiftAssignment);

                    foreach (OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignment.OpenShiftAssignmentBids)
                    {
                        // With |=, a parent marked for deletion marks every bid, while a bid
                        // already marked stays marked even if the parent is not.
                        openShiftAssignmentBid.MarkedForDeletion |= openShiftAssignment.MarkedForDeletion;
                        // Keeps each bid's DateOffset equal to its assignment's date, which is
                        // what lets the date-range bid query find the bids alongside their
                        // assignment.
                        openShiftAssignmentBid.DateOffset = DateRange.DateToDaysOffset(openShiftAssignment.Date);
                        openShiftAssignmentBid.OpenShiftAssignmentID = openShiftAssignment.ID;
                        result &= OpenShiftAssignmentBidPersistence.Instance.Save(connectionWrapper, openShiftAssignmentBid);
                    }
                }
                else // existing
                {
                    // For an existing assignment the bids are saved first and the parent last, the
                    // reverse of the new-record order.
                    foreach (OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignment.OpenShiftAssignmentBids)
                    {
                        openShiftAssignmentBid.MarkedForDeletion |= openShiftAssignment.MarkedForDeletion;
                        openShiftAssignmentBid.DateOffset = DateRange.DateToDaysOffset(openShiftAssignment.Date);
                        openShiftAssignmentBid.OpenShiftAssignmentID = openShiftAssignment.ID;
                        result &= OpenShiftAssignmentBidPersistence.Instance.Save(connectionWrapper, openShiftAssignmentBid);
                    }

                    result &= OpenShiftAssignmentPersistence.Instance.Save(connectionWrapper, openShiftAssignment);
                }

                // Completion is skipped when any save returned false, e.g. parent true and one bid
                // false gives false and no Complete.
                if (result) transactionWrapper.Complete();
            }

            return result;
        }

        #endregion
    }
}
