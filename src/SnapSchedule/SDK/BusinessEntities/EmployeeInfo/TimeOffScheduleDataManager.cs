/*
 * Reads and saves time-off schedule records, and each public call opens its own connection and
 * disposes it before returning. The range query builds its SQL text from a date range plus
 * optional employee and reason filters, fills one entity per row through the persistence
 * singleton, and can swap in reason and employee objects the caller already holds. Saving runs the
 * persistence Save inside a transaction that is completed only when Save reports success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    public class TimeOffScheduleDataManager : BaseDataManager
    {
        internal TimeOffScheduleDataManager() { }

        public List<TimeOffSchedule> ReadTimeOffSchedules(DateTime startDate, DateTime endDate)
        {
            // Passing 0 for both IDs turns those filters off, because only values above zero add a
            // condition.
            return this.ReadTimeOffSchedules(startDate, endDate, 0, 0, null, null);
        }

        public List<TimeOffSchedule> ReadTimeOffSchedules(DateTime startDate, DateTime endDate, Dictionary<int, TimeOffReason> timeOffReasonDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            return this.ReadTimeOffSchedules(startDate, endDate, 0, 0, timeOffReasonDictionary, employeeDictionary);
        }
     
        /// <summary>
        /// Both date bounds are inclusive. For example, employeeID 5 with timeOffReasonID 0 adds
        /// only the employee condition, so the query returns all of that employee's rows in the
        /// range.
        /// </summary>
        public List<TimeOffSchedule> ReadTimeOffSchedules(DateTime startDate, DateTime endDate, int employeeID, int timeOffReasonID, Dictionary<int, TimeOffReason> timeOffReasonDictionary, Dictionary<int, Employee> employeeDictionary)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<TimeOffSchedule> timeOffSchedules = new List<TimeOffSchedule>();

                // Each added fragment ends with a space, so the next fragment and the final ORDER
                // BY can be appended without joining words together.
                string sqlString = "SELECT * FROM TimeOffSchedule " +
                             " WHERE TimeOffSchedule.Date >= @startDate" +
                               " AND TimeOffSchedule.Date <= @endDate ";
                if (employeeID > 0)
                {
                    sqlString += "AND TimeOffSchedule.EmployeeID = @employeeID ";
                }

                if (timeOffReasonID > 0)
                {
                    sqlString += "AND TimeOffSchedule.TimeOffReasonID = @timeOffReasonID ";
                }

                sqlString += "ORDER BY TimeOffSchedule.Date";

                CommandWrapper command = Sql.CreateCommand(sqlString, connection);
                Sql.SetParameter(command, "@startDate", Schema.TimeOffSchedule.Date, startDate);
                Sql.SetParameter(command, "@endDate", Schema.TimeOffSchedule.Date, endDate);
                // These checks must match the ones that build the SQL text. If they differ, a
                // placeholder is left without a value or a parameter is set that the text never
                // uses.
                if (employeeID > 0)
                {
                    Sql.SetParameter(command, "@employeeID", Schema.TimeOffSchedule.EmployeeID, employeeID);
                }

                if (timeOffReasonID > 0)
                {
                    Sql.SetParameter(command, "@timeOffReasonID", Schema.TimeOffSchedule.TimeOffReasonID, timeOffReasonID);
                }

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                foreach (DataRow row in table.Rows)
                {
                    TimeOffSchedule timeOffSchedule = new TimeOffSchedule();
                    TimeOffSchedulePersistence.Instance.Populate(timeOffSchedule, connection, row);

                    // A reason ID that is missing from the dictionary, or a null dictionary, keeps
                    // the reason object that Populate loaded.
                    if (timeOffReasonDictionary != null && timeOffReasonDictionary.ContainsKey(timeOffSchedule.TimeOffReason.ID))
                    {
                        timeOffSchedule.TimeOffReason = timeOffReasonDictionary[timeOffSchedule.TimeOffReason.ID];
                    }

                    if (employeeDictionary != null && employeeDictionary.ContainsKey(timeOffSchedule.Employee.ID))
                    {
                        timeOffSchedule.Employee = employeeDictionary[timeOffSchedule.Employee.ID];
                    }

                    // This is cleared after the reference swaps, so the returned entity starts out
                    // unchanged whatever those setters do.
                    timeOffSchedule.IsDirty = false;
                    timeOffSchedules.Add(timeOffSchedule);
                }

                return timeOffSchedules;

            }
        }

        public TimeOffSchedule ReadTimeOffSchedule(int timeOffScheduleID)
        {
            TimeOffSchedule timeOffSchedule = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                timeOffSchedule = TimeOffSchedulePersistence.Instance.Read(connection, timeOffScheduleID);
                // The reason is replaced with the one TimeOffReasonPersistence returns for the
                // same ID.
                timeOffSchedule.TimeOffReason = TimeOffReasonPersistence.Instance.Read(connection, timeOffSchedule.TimeOffReason.ID);
            }

            return timeOffSchedule;
        }

        public bool SaveTimeOffSchedule(TimeOffSchedule timeOffSchedule)
        {
            bool success = true;

            ArgumentValidation.CheckNull(timeOffSchedule, "timeOffSchedule");

            // The transaction is opened before the connection, so the save runs while the
            // transaction is active. Complete is reached only on success.
            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    success &= TimeOffSchedulePersistence.Instance.Save(connection, timeOffSchedule);
                }

                if (success)
                {
                    transaction.Complete();
                }
            }

            return success;
        }
    }
}
