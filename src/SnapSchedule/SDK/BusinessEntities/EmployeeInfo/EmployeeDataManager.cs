using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    /// <summary>
    /// Reads and saves employees fully loaded: contact and custom info, picture, skills,
    /// locations (with their Location records), assignment reasons, tasks and availability.
    /// </summary>
    public class EmployeeDataManager : BaseDataManager
    {
        /// <summary>
        /// Only code inside this assembly can create managers.
        /// </summary>
        internal EmployeeDataManager()
        {
        }

        #region Public Methods

        /// <summary>
        /// Read all employees.
        /// </summary>
        public List<Employee> ReadEmployees()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<Employee> employees = EmployeePersistence.Instance.ReadAll(connection);
                this.PopulateChildren(connection, employees);
                return employees;
            }
        }

        /// <summary>
        /// Read all employees into a dictionary keyed by ID. Dictionary.Add throws if two
        /// employees share an ID.
        /// </summary>
        public Dictionary<int, Employee> ReadEmployeeDictionary()
        {
            Dictionary<int, Employee> result = new Dictionary<int, Employee>();

            foreach (Employee employee in this.ReadEmployees())
            {
                result.Add(employee.ID, employee);
            }

            return result;
        }

        /// <summary>
        /// Read an employee given its ID. An unknown ID gives a new employee with ID 0.
        /// </summary>
        public Employee ReadEmployee(int employeeID)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                Employee employee = EmployeePersistence.Instance.Read(connection, employeeID);
                this.PopulateChildren(connection, new List<Employee>() { employee });
                return employee;
            }
        }

        /// <summary>
        /// Read an employee given its code. An unknown code reads ID 0; if several employees
        /// share the code, the first row returned wins.
        /// </summary>
        public Employee ReadEmployee(string code)
        {
            int employeeID = 0;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                string sql = "SELECT ID FROM Employee WHERE Code = @code";
                CommandWrapper command = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(command, "@code", Schema.Employee.Code, code);

                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                if (table.Rows.Count > 0)
                {
                    employeeID = Sql.ReadInt(table.Rows[0], Schema.Employee.ID);
                }
            }

            return this.ReadEmployee(employeeID);
        }

        /// <summary>
        /// Saves the employee with its picture and child lists in one transaction. A kept
        /// employee is saved first, so a new one has its ID before the children are stamped with
        /// it; a deleted employee is removed last, after its children, and its picture with it.
        /// Children marked for deletion are deleted and then dropped from the lists.
        /// </summary>
        public bool SaveEmployee(Employee employee)
        {
            bool success = true;

            ArgumentValidation.CheckNull(employee, "employee");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    if (!employee.MarkedForDeletion)
                    {
                        success &= this.SavePicture(connection, employee);
                        success &= EmployeePersistence.Instance.Save(connection, employee);
                    }

                    foreach (EmployeeLocation child in employee.EmployeeLocations)
                    {
                        child.MarkedForDeletion |= employee.MarkedForDeletion;
                        child.EmployeeID = employee.ID;
                    }
                    success &= EmployeeLocationPersistence.Instance.BulkSave(connection, employee.EmployeeLocations);

                    foreach (EmployeeAssignmentReason child in employee.EmployeeAssignmentReasons)
                    {
                        child.MarkedForDeletion |= employee.MarkedForDeletion;
                        child.EmployeeID = employee.ID;
                    }
                    success &= EmployeeAssignmentReasonPersistence.Instance.BulkSave(connection, employee.EmployeeAssignmentReasons);

                    foreach (EmployeeSkill child in employee.EmployeeSkills)
                    {
                        child.MarkedForDeletion |= employee.MarkedForDeletion;
                        child.EmployeeID = employee.ID;
                    }
                    success &= EmployeeSkillPersistence.Instance.BulkSave(connection, employee.EmployeeSkills);

                    foreach (EmployeeTask child in employee.EmployeeTasks)
                    {
                        child.MarkedForDeletion |= employee.MarkedForDeletion;
                        child.EmployeeID = employee.ID;
                    }
                    success &= EmployeeTaskPersistence.Instance.BulkSave(connection, employee.EmployeeTasks);

                    foreach (AvailabilitySchedule child in employee.AvailabilitySchedules)
                    {
                        child.MarkedForDeletion |= employee.MarkedForDeletion;
                        child.EmployeeID = employee.ID;
                    }
                    success &= AvailabilitySchedulePersistence.Instance.BulkSave(connection, employee.AvailabilitySchedules);

                    if (employee.MarkedForDeletion)
                    {
                        // Also deletes the ContactInfo and CustomInfo rows.
                        success &= EmployeePersistence.Instance.Save(connection, employee);
                        if (success && employee.PictureInfo.ID != 0)
                        {
                            employee.PictureInfo.MarkedForDeletion = true;
                            success &= PictureInfoPersistence.Instance.Save(connection, employee.PictureInfo);
                        }
                    }
                }

                if (success)
                {
                    transaction.Complete();

                    // The deleted rows are gone, so they no longer count for availability, tasks
                    // and the other rules.
                    employee.EmployeeLocations.RemoveAll(delegate(EmployeeLocation child) { return child.MarkedForDeletion; });
                    employee.EmployeeAssignmentReasons.RemoveAll(delegate(EmployeeAssignmentReason child) { return child.MarkedForDeletion; });
                    employee.EmployeeSkills.RemoveAll(delegate(EmployeeSkill child) { return child.MarkedForDeletion; });
                    employee.EmployeeTasks.RemoveAll(delegate(EmployeeTask child) { return child.MarkedForDeletion; });
                    employee.AvailabilitySchedules.RemoveAll(delegate(AvailabilitySchedule child) { return child.MarkedForDeletion; });
                }
            }

            return success;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every employee gets its picture and its child rows. Each persistence returns all of its
        /// rows, so they are read once and grouped by EmployeeID; lists are cleared first, so a
        /// repeat call does not duplicate entries.
        /// </summary>
        private void PopulateChildren(ConnectionWrapper connection, List<Employee> employees)
        {
            Dictionary<int, List<EmployeeLocation>> locations = GroupByEmployee(
                EmployeeLocationPersistence.Instance.ReadAll(connection, employees), delegate(EmployeeLocation child) { return child.EmployeeID; });
            Dictionary<int, List<EmployeeAssignmentReason>> assignmentReasons = GroupByEmployee(
                EmployeeAssignmentReasonPersistence.Instance.ReadAll(connection, employees), delegate(EmployeeAssignmentReason child) { return child.EmployeeID; });
            Dictionary<int, List<EmployeeSkill>> skills = GroupByEmployee(
                EmployeeSkillPersistence.Instance.ReadAll(connection, employees), delegate(EmployeeSkill child) { return child.EmployeeID; });
            Dictionary<int, List<EmployeeTask>> tasks = GroupByEmployee(
                EmployeeTaskPersistence.Instance.ReadAll(connection, employees), delegate(EmployeeTask child) { return child.EmployeeID; });
            Dictionary<int, List<AvailabilitySchedule>> availabilitySchedules = GroupByEmployee(
                AvailabilitySchedulePersistence.Instance.ReadAll(connection, employees), delegate(AvailabilitySchedule child) { return child.EmployeeID; });

            foreach (Employee employee in employees)
            {
                // The employee row holds only the picture's ID.
                if (employee.PictureInfo.ID != 0)
                {
                    employee.PictureInfo = PictureInfoPersistence.Instance.Read(connection, employee.PictureInfo.ID);
                }

                // The link rows hold only the location and task IDs; the full records are needed
                // for HomeLocationDescription and descriptions.
                Fill(employee.EmployeeLocations, locations, employee.ID);
                foreach (EmployeeLocation employeeLocation in employee.EmployeeLocations)
                {
                    employeeLocation.Location = LocationPersistence.Instance.Read(connection, employeeLocation.Location.ID);
                    employeeLocation.IsDirty = false;
                }

                Fill(employee.EmployeeTasks, tasks, employee.ID);
                foreach (EmployeeTask employeeTask in employee.EmployeeTasks)
                {
                    employeeTask.Task = TaskPersistence.Instance.Read(connection, employeeTask.Task.ID);
                    employeeTask.IsDirty = false;
                }

                Fill(employee.EmployeeAssignmentReasons, assignmentReasons, employee.ID);
                Fill(employee.EmployeeSkills, skills, employee.ID);
                Fill(employee.AvailabilitySchedules, availabilitySchedules, employee.ID);

                employee.IsDirty = false;
            }
        }

        private static Dictionary<int, List<T>> GroupByEmployee<T>(List<T> children, Converter<T, int> getEmployeeID)
        {
            Dictionary<int, List<T>> table = new Dictionary<int, List<T>>();
            foreach (T child in children)
            {
                List<T> subTable;
                if (!table.TryGetValue(getEmployeeID(child), out subTable))
                {
                    subTable = new List<T>();
                    table.Add(getEmployeeID(child), subTable);
                }
                subTable.Add(child);
            }
            return table;
        }

        private static void Fill<T>(List<T> list, Dictionary<int, List<T>> table, int employeeID)
        {
            list.Clear();
            if (table.ContainsKey(employeeID))
            {
                list.AddRange(table[employeeID]);
            }
        }

        /// <summary>
        /// The picture is saved only when it has content or already has a row, so an employee
        /// without a picture never gets an empty row. A new row's ID must reach the employee row,
        /// so the employee is then marked dirty.
        /// </summary>
        private bool SavePicture(ConnectionWrapper connection, Employee employee)
        {
            bool success = true;
            PictureInfo pictureInfo = employee.PictureInfo;

            if (pictureInfo.Picture != null || pictureInfo.ID != 0)
            {
                int pictureInfoID = pictureInfo.ID;
                success &= PictureInfoPersistence.Instance.Save(connection, pictureInfo);
                if (pictureInfo.ID != pictureInfoID)
                {
                    employee.IsDirty = true;
                }
            }

            return success;
        }

        #endregion
    }
}
