/*
 * Loads shift assignments for a date range with their task assignments attached, and saves a shift
 * assignment and its task assignments in one transaction. The range read first gathers every task
 * assignment whose day offset falls in the range, grouped by shift assignment ID. It then reads
 * the shift assignment rows, hands each one its group, and swaps in caller-supplied shared Shift,
 * Employee and Task instances where their IDs match. The single-record read instead loads task
 * assignments by shift assignment ID with a separate query. On save, each task assignment is
 * stamped with its parent's ID, day offset and deletion flag.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;

using Employee = TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee;
using TaskAssignmentTable = TORSATRA.SnapSchedule.SDK.Schema.TaskAssignment;
using ShiftAssignmentTable = TORSATRA.SnapSchedule.SDK.Schema.ShiftAssignment;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    public class ShiftAssignmentDataManager : BaseDataManager
    {
        /// <summary>
        /// The constructor is internal, so instances can only be created inside this assembly.
        /// </summary>
        internal ShiftAssignmentDataManager()
        {
        }

        /// <summary>
        /// Retrieves task assignments in tandem with shift assignments in a dictionary
        /// keyed by shift assignment ID.  Optionally accepts a task dictionary keyed by
        /// task ID.
        /// </summary>
        private Dictionary<int, List<TaskAssignment>> ReadTaskAssignmentListDictionary(
            DateTime startDate, DateTime endDate,
            Dictionary<int, Task> taskDictionary)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                Dictionary<int, List<TaskAssignment>> taskAssignmentListDictionary =
                    new Dictionary<int, List<TaskAssignment>>();

                // Retrieves task assignment data.
                string sql = "";

                // Task assignments are matched on DateOffset, the day count from
                // DateRange.DateToDaysOffset, and both bounds are inclusive. SaveShiftAssignment
                // writes that same offset from the shift assignment's date, which is what lets
                // this query find them.
                sql += "SELECT * FROM TaskAssignment " +
                       " WHERE TaskAssignment.DateOffset >= @startDateOffset" +
                       " AND TaskAssignment.DateOffset <= @endDateOffset" +
                       " ORDER BY TaskAssignment.DateOffset";

                CommandWrapper command = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(command, "@startDateOffset",
                    TaskAssignmentTable.DateOffset, DateRange.DateToDaysOffset(startDate));
                Sql.SetParameter(command, "@endDateOffset",
                    TaskAssignmentTable.DateOffset, DateRange.DateToDaysOffset(endDate));

                DataTable dataTable = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                foreach (DataRow row in dataTable.Rows)
                {
                    TaskAssignment taskAssignment = new TaskAssignment();
                    TaskAssignmentPersistence.Instance.Populate(taskAssignment, connection, row);

                    // With a task dictionary that holds the ID, the populated Task is replaced by
                    // the shared instance, so all assignments of one task reference one object.
                    // IDs missing from the dictionary keep the populated Task.
                    if (taskDictionary != null && taskDictionary.ContainsKey(taskAssignment.Task.ID))
                    {
                        taskAssignment.Task = taskDictionary[taskAssignment.Task.ID];
                    }

                    // Rows are grouped by ShiftAssignmentID, and a list is created the first time
                    // an ID appears. For example, rows for IDs 7, 7 and 9 give {7: [first,
                    // second], 9: [third]}, each list in DateOffset order from the query.
                    if (!taskAssignmentListDictionary.ContainsKey(taskAssignment.ShiftAssignmentID))
                    {
                        taskAssignmentListDictionary.Add(taskAssignment.ShiftAssignmentID, 
                            new List<TaskAssignment>());
                    }

                    taskAssignmentListDictionary[taskAssignment.ShiftAssignmentID].Add(taskAssignment);
                }


                return taskAssignmentListDictionary;
            }
        }

        public List<ShiftAssignment> ReadShiftAssignments(DateTime startDate, DateTime endDate)
        {
            // Zero employee and shift IDs add no extra filter, and null dictionaries leave the
            // populated Shift, Employee and Task objects in place.
            return this.ReadShiftAssignments(startDate, endDate, 0, 0, null, null, null);
        }

        public List<ShiftAssignment> ReadShiftAssignments(DateTime startDate, DateTime endDate,
            Dictionary<int, Shift> shiftDictionary,
            Dictionary<int, Employee> employeeDictionary,
            Dictionary<int, Task> taskDictionary)
        {
            return this.ReadShiftAssignments(startDate, endDate, 0, 0,
                shiftDictionary, employeeDictionary, taskDictionary);
        }

        public List<ShiftAssignment> ReadShiftAssignments(DateTime startDate, DateTime endDate,
             int employeeID, int shiftID,
            Dictionary<int, Shift> shiftDictionary,
            Dictionary<int, Employee> employeeDictionary,
            Dictionary<int, Task> taskDictionary)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // Read task assignments ahead of time and localize them.
                Dictionary<int, List<TaskAssignment>> taskAssignmentDictionary =
                    this.ReadTaskAssignmentListDictionary(startDate, endDate, taskDictionary);

                List<ShiftAssignment> shiftAssignmentList = new List<ShiftAssignment>();

                string sql = "";

                sql += "SELECT * FROM ShiftAssignment " +
                       " WHERE ShiftAssignment.Date >= @startDate" +
                       " AND ShiftAssignment.Date <= @endDate ";

                // A filter clause is appended only for an ID above zero. The parameters below are
                // set under the same conditions, so every placeholder in the SQL has a matching
                // parameter.
                if (employeeID > 0)
                    sql += "AND ShiftAssignment.EmployeeID = @employeeID ";

                if (shiftID > 0)
                    sql += "AND ShiftAssignment.ShiftID = @shiftID ";

                sql += "ORDER BY ShiftAssignment.Date";

                CommandWrapper command = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(command, "@startDate",
                    ShiftAssignmentTable.Date, startDate);
                Sql.SetParameter(command, "@endDate",
                    ShiftAssignmentTable.Date, endDate);

                if (employeeID > 0)
                    Sql.SetParameter(command, "@employeeID",
                        ShiftAssignmentTable.EmployeeID, employeeID);

                if (shiftID > 0)
                    Sql.SetParameter(command, "@shiftID",
                        ShiftAssignmentTable.ShiftID, shiftID);

                DataTable dataTable = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                foreach (DataRow row in dataTable.Rows)
                {
                    ShiftAssignment shiftAssignment = new ShiftAssignment();
                    ShiftAssignmentPersistence.Instance.Populate(shiftAssignment, connection, row);

                    // Same substitution as for tasks: a shared Shift or Employee instance replaces
                    // the populated one only when the dictionary holds its ID.
                    if (shiftDictionary != null && shiftDictionary.ContainsKey(shiftAssignment.Shift.ID))
                    {
                        shiftAssignment.Shift = shiftDictionary[shiftAssignment.Shift.ID];
                    }
                    if (employeeDictionary != null && employeeDictionary.ContainsKey(shiftAssignment.Employee.ID))
                    {
                        shiftAssignment.Employee = employeeDictionary[shiftAssignment.Employee.ID];
                    }

                    // Shift assignments with no task assignments in the range get nothing added
                    // here.
                    if (taskAssignmentDictionary.ContainsKey(shiftAssignment.ID))
                        shiftAssignment.TaskAssignments.AddRange(taskAssignmentDictionary[shiftAssignment.ID]);

                    // Reset after the substitutions and task additions above, so a freshly read
                    // assignment does not report itself as changed.
                    shiftAssignment.IsDirty = false;
                    shiftAssignmentList.Add(shiftAssignment);
                }

                return shiftAssignmentList;
            }
        }


        /// <summary>
        /// PopulateTaskAssignments opens its own connection and runs CheckNull on the result of
        /// Read before using it.
        /// </summary>
        public ShiftAssignment ReadShiftAssignment(int shiftAssignmentID)
        {
            ShiftAssignment shiftAssignment = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                shiftAssignment = ShiftAssignmentPersistence.Instance.Read(connection, shiftAssignmentID);
                this.PopulateTaskAssignments(shiftAssignment);
            }

            return shiftAssignment;
        }


        /// <summary>
        /// Clearing first means repeated calls do not duplicate entries. Rows are selected only by
        /// shift assignment ID, with no date range. Unlike the range read, Task objects are not
        /// swapped for shared instances.
        /// </summary>
        private void PopulateTaskAssignments(ShiftAssignment shiftAssignment)
        {
            ArgumentValidation.CheckNull(shiftAssignment, "shiftAssignment");
            ArgumentValidation.CheckNull(shiftAssignment.TaskAssignments, "shiftAssignment.TaskAssignments");

            // Clear the working list.
            shiftAssignment.TaskAssignments.Clear();

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // Retrieve the task assignments of the shift assignment.
                string sql = "SELECT * FROM TaskAssignment WHERE ShiftAssignmentID = @shiftAssignmentID ";

                CommandWrapper command = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(command, "@shiftAssignmentID", 
                    TaskAssignmentTable.ShiftAssignmentID, shiftAssignment.ID);

                DataTable dataTable = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                // A null table is skipped, which leaves the list empty.
                if (dataTable != null)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        TaskAssignment taskAssignment = new TaskAssignment();
                        TaskAssignmentPersistence.Instance.Populate(taskAssignment, connection, row);
                        shiftAssignment.TaskAssignments.Add(taskAssignment);
                    }
                }
            }
        }

        /// <summary>
        /// Every save runs on one connection inside one transaction. The transaction is completed
        /// only when every save returned true.
        /// </summary>
        public bool SaveShiftAssignment(ShiftAssignment shiftAssignment)
        {
            bool result = true;
            ArgumentValidation.CheckNull(shiftAssignment, "ShiftAssignment");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // A new shift assignment is saved first so its task assignments receive its ID.
                    if (shiftAssignment.ID == 0)
                    {
                        // The new record is saved first. The ShiftAssignmentID loop below then
                        // reads shiftAssignment.ID after this save.
                        result &= ShiftAssignmentPersistence.Instance.Save(connection, shiftAssignment);

                        foreach (TaskAssignment taskAssignment in shiftAssignment.TaskAssignments)
                        {
                            // Deleting a shift assignment also marks its task assignments for
                            // deletion. The |= keeps a task that is already marked marked even
                            // when the parent is not.
                            taskAssignment.MarkedForDeletion |= shiftAssignment.MarkedForDeletion;
                            // The offset is recomputed from the parent's date on every save, so
                            // moving a shift assignment to another day moves its tasks into the
                            // matching range query.
                            taskAssignment.DateOffset = DateRange.DateToDaysOffset(shiftAssignment.Date);
                            taskAssignment.ShiftAssignmentID = shiftAssignment.ID;
                            result &= TaskAssignmentPersistence.Instance.Save(connection, taskAssignment);
                        }
                    }
                    else
                    {
                        // For an existing record the ID is already known, so the task assignments
                        // are saved first and the shift assignment after them.
                        foreach (TaskAssignment taskAssignment in shiftAssignment.TaskAssignments)
                        {
                            taskAssignment.MarkedForDeletion |= shiftAssignment.MarkedForDeletion;
                            taskAssignment.DateOffset = DateRange.DateToDaysOffset(shiftAssignment.Date);
                            taskAssignment.ShiftAssignmentID = shiftAssignment.ID;
                            result &= TaskAssignmentPersistence.Instance.Save(connection, taskAssignment);
                        }

                        result &= ShiftAssignmentPersistence.Instance.Save(connection, shiftAssignment);
                    }
                }

                // &= does not short-circuit, so every save is attempted even after one returns
                // false. Any false leaves the transaction uncompleted.
                if (result)
                {
                    transaction.Complete();
                }
            }

            // The return value is true only if every save returned true.
            return result;
        }
    }
}
