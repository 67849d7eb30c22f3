/*
 * Reads and saves Task records, each call opening its own connection that is disposed before the
 * method returns. Listing and single reads go through TaskPersistence, and the dictionary read
 * indexes the full list by ID. The read by code first looks up the ID with a direct query and then
 * reuses the read by ID.
 */
#region Using Directives
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;
#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	public class TaskDataManager : BaseDataManager
	{
		#region Constructors
		internal TaskDataManager()
		{
		}
		#endregion

        public List<Task> ReadTasks()
		{
			List<Task> tasks = null;

			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				tasks = TaskPersistence.Instance.ReadAll(connection);
			}

			return tasks;
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if two tasks share an ID, so the list is
		/// expected to hold each ID once.
		/// </summary>
		public Dictionary<int, Task> ReadTaskDictionary()
		{
			Dictionary<int, Task> taskDictionary = new Dictionary<int, Task>();

			List<Task> taskList = this.ReadTasks();

			foreach (Task task in taskList)
			{
				taskDictionary.Add(task.ID, task);
			}

			return taskDictionary;
		}

        public Task ReadTask(int taskID)
        {
            Task task = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                task = TaskPersistence.Instance.Read(connection, taskID);
            }

            return task;
        }

        public Task ReadTask(string code)
        {
            int taskID = 0;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // Get the id
                string commandText = "SELECT ID FROM Task WHERE Code = @code";

                CommandWrapper selectCommand = Sql.CreateCommand(commandText, connection);
                Sql.SetParameter(selectCommand, "@code", Schema.Task.Code, code);

                DataTable dataTable = Sql.GetSingleTable(Sql.ExecuteDataSet(selectCommand));

                // Only the first matching row is used. With no match the ID stays 0 and is still
                // passed to the read by ID below, so the result is whatever a read of ID 0
                // returns.
                if (dataTable.Rows.Count > 0)
                {
                    taskID = Sql.ReadInt(dataTable.Rows[0], Schema.Task.ID);
                }
            }

            return this.ReadTask(taskID);
        }

        public bool SaveTask(Task task)
        {
            bool saved = true;

            ArgumentValidation.CheckNull(task, "Task");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // The result equals the persistence layer's answer, and the transaction gets
                    // Complete only when that answer is true.
                    saved &= TaskPersistence.Instance.Save(connection, task);
                }

                if (saved)
                {
                    transaction.Complete();
                }
            }

            return saved;
        }
    }
}
