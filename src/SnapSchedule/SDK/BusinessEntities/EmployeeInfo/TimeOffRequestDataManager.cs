/*
 * Reads time-off requests from the TimeOffRequest table and saves single requests, each call using
 * its own connection that is disposed before it returns. The date-range and by-employee reads run
 * a query and turn each row into a TimeOffRequest through TimeOffRequestPersistence. They can then
 * swap the reason and employee built from the row for instances taken from caller-supplied
 * dictionaries keyed by ID. The shorter date-range overloads pass zeros and nulls to the full one,
 * meaning no employee filter, no reason filter and no substitution.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.Schema;
#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
	public class TimeOffRequestDataManager : BaseDataManager
	{
		#region Constructors
		internal TimeOffRequestDataManager()
		{
		}
		#endregion

		#region TimeOffRequest Entity Methods
		public List<TimeOffRequest> ReadTimeOffRequests(DateTime startDate, DateTime endDate)
		{
			return this.ReadTimeOffRequests(
				startDate, 
				endDate, 
				0, 
				0,
				null,
				null);
		}

		public List<TimeOffRequest> ReadTimeOffRequests(
			DateTime startDate,
			DateTime endDate,
			Dictionary<int, TimeOffReason> timeOffReasonDictionary,
			Dictionary<int, Employee> employeeDictionary)
		{
			return this.ReadTimeOffRequests(
				startDate,
				endDate,
				0,
				0,
				timeOffReasonDictionary,
				employeeDictionary);
		}

		public List<TimeOffRequest> ReadTimeOffRequests(
			DateTime startDate, 
			DateTime endDate,
			int employeeID,
			int timeOffReasonID,
			Dictionary<int, TimeOffReason> timeOffReasonDictionary,
			Dictionary<int, Employee> employeeDictionary)
		{
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				List<TimeOffRequest> timeOffRequestList = new List<TimeOffRequest>();

				string commandText =
					"SELECT * FROM TimeOffRequest " + 
					" WHERE TimeOffRequest.Date >= @startDate" +
					" AND TimeOffRequest.Date <= @endDate ";

				// Each added clause ends with a space so the next clause or the ORDER BY joins
				// cleanly. The parameter checks below use the same conditions as these clause
				// checks, so every parameter named in the text is bound and no extra one is.
				if (employeeID > 0)
				{
					commandText += "AND TimeOffRequest.EmployeeID = @employeeID ";
				}

				if (timeOffReasonID > 0)
				{
					commandText += "AND TimeOffRequest.TimeOffReasonID = @timeOffReasonID ";
				}

				commandText +=
					"ORDER BY TimeOffRequest.Date";

				CommandWrapper selectCommand = Sql.CreateCommand(commandText, connection);
				Sql.SetParameter(selectCommand, "@startDate", Schema.TimeOffRequest.Date, startDate);
				Sql.SetParameter(selectCommand, "@endDate", Schema.TimeOffRequest.Date, endDate);

				if (employeeID > 0)
				{
					Sql.SetParameter(selectCommand, "@employeeID", Schema.TimeOffRequest.EmployeeID, employeeID);
				}

				if (timeOffReasonID > 0)
				{
					Sql.SetParameter(selectCommand, "@timeOffReasonID", Schema.TimeOffRequest.TimeOffReasonID, timeOffReasonID);
				}

				DataSet dataSet = Sql.ExecuteDataSet(selectCommand);
				
				DataTable dataTable = Sql.GetSingleTable(dataSet);

				foreach (DataRow row in dataTable.Rows)
				{
					TimeOffRequest timeOffRequest = new TimeOffRequest();

					TimeOffRequestPersistence.Instance.Populate(timeOffRequest, connection, row);

					// Replaces the reason object built from the row with the dictionary's instance
					// of the same ID, so requests read together share one reason object. An ID
					// missing from the dictionary keeps the populated object.
					if (timeOffReasonDictionary != null &&
						timeOffReasonDictionary.ContainsKey(timeOffRequest.TimeOffReason.ID))
					{
						timeOffRequest.TimeOffReason = timeOffReasonDictionary[timeOffRequest.TimeOffReason.ID];
					}

					if (employeeDictionary != null &&
						employeeDictionary.ContainsKey(timeOffRequest.Employee.ID))
					{
						timeOffRequest.Employee = employeeDictionary[timeOffRequest.Employee.ID];
					}

					// Clears the dirty flag that the reason and employee setters may have raised,
					// so a request fresh from the database reads as unchanged.
					timeOffRequest.IsDirty = false;

					timeOffRequestList.Add(timeOffRequest);
				}

				return timeOffRequestList;
			}
		}

		/// <summary>
		/// Returns every request for one employee regardless of date, in date order, with the same
		/// dictionary substitution as the date-range read.
		/// </summary>
		public List<TimeOffRequest> ReadTimeOffRequests(
			int employeeID,
			Dictionary<int, TimeOffReason> timeOffReasonDictionary,
			Dictionary<int, Employee> employeeDictionary)
		{
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				List<TimeOffRequest> timeOffRequestList = new List<TimeOffRequest>();

				string commandText =
					"SELECT * FROM TimeOffRequest " +
					"WHERE TimeOffRequest.EmployeeID = @employeeID " +
					"ORDER BY TimeOffRequest.Date";

				CommandWrapper selectCommand = Sql.CreateCommand(commandText, connection);
				Sql.SetParameter(selectCommand, "@employeeID", Schema.TimeOffRequest.EmployeeID, employeeID);

				DataSet dataSet = Sql.ExecuteDataSet(selectCommand);

				DataTable dataTable = Sql.GetSingleTable(dataSet);

				foreach (DataRow row in dataTable.Rows)
				{
					TimeOffRequest timeOffRequest = new TimeOffRequest();

					TimeOffRequestPersistence.Instance.Populate(timeOffRequest, connection, row);

					if (timeOffReasonDictionary != null &&
						timeOffReasonDictionary.ContainsKey(timeOffRequest.TimeOffReason.ID))
					{
						timeOffRequest.TimeOffReason = timeOffReasonDictionary[timeOffRequest.TimeOffReason.ID];
					}

					if (employeeDictionary != null &&
						employeeDictionary.ContainsKey(timeOffRequest.Employee.ID))
					{
						timeOffRequest.Employee = employeeDictionary[timeOffRequest.Employee.ID];
					}

					timeOffRequest.IsDirty = false;

					timeOffRequestList.Add(timeOffRequest);
				}

				return timeOffRequestList;
			}
		}

		public TimeOffRequest ReadTimeOffRequest(int timeOffRequestID)
		{
			TimeOffRequest timeOffRequest = null;

			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				timeOffRequest = TimeOffRequestPersistence.Instance.Read(connection, timeOffRequestID);
				// Swaps the reason the request came back with for one read in full by its ID, on
				// the same connection.
				timeOffRequest.TimeOffReason = TimeOffReasonPersistence.Instance.Read(connection, timeOffRequest.TimeOffReason.ID);
			}

			return timeOffRequest;
		}

		public bool SaveTimeOffRequest(TimeOffRequest timeOffRequest)
		{
			bool saved = true;

			ArgumentValidation.CheckNull(timeOffRequest, "timeOffRequest");

			using (TransactionWrapper transaction = Sql.GetTransaction())
			{
				using (ConnectionWrapper connection = Sql.GetConnection())
				{
					// Starting from true and and-ing the result makes the return value exactly the
					// persistence layer's answer. Complete is called only when that answer is
					// true; otherwise the transaction is disposed without it.
					saved &= TimeOffRequestPersistence.Instance.Save(connection, timeOffRequest);
				}

				if (saved)
				{
					transaction.Complete();
				}
			}

			return saved;
		}
		#endregion
	}
}
