/*
 * Builds labor cost report data by walking every employee from the session's employee dictionary
 * over each day from the start date to the end date, pulling that day's pay data from one PayData
 * built for the whole range and adding it into Record objects. With periodSummaryDataOnly each
 * employee gets one record summing all days; otherwise each employee gets one record per day.
 * GenerateReportData fills the list, Record.GenerateDataTable turns it into a DataTable, and
 * GenerateReportDataSet wraps that table in a DataSet. PayDataType picks planned or recorded
 * values for work hours, shifts and pay, while on-call and time-off values always come from
 * planned data.
 */
namespace TORSATRA.SnapSchedule.SDK.ReportExtensions
{
	using System;
	using System.Collections.Generic;
	using System.Data;

	using TORSATRA.Framework.SDK;
	using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
	using TORSATRA.SnapSchedule.SDK.BusinessRules;
	using PayDataType = TORSATRA.SnapSchedule.SDK.BusinessRules.PayData.PayDataType;
	using PayDataDaily = TORSATRA.SnapSchedule.SDK.BusinessRules.PayData.PayDataDaily;

	public class LaborCostExtension
	{
		/// <summary>
		/// One report row; every field is copied into a DataTable column of the same name by
		/// GenerateDataTable.
		/// </summary>
		public class Record
		{
			public int ID = 0;
			public bool EmployeeIsActive = false;
			public string EmployeeCode = string.Empty;
			public string EmployeeName = string.Empty;
			public int EmployeeHomeLocationID = 0;
			public string EmployeeHomeLocation = string.Empty;
			public decimal HourlyCost = 0;
			public bool IsOvertimeExempt = false;
			public int PositionID = 0;
			public string PositionDescription = string.Empty;
			public int PositionDisplayOrder = 0;
			public int TeamID = 0;
			public string TeamDescription = string.Empty;
			public int TeamDisplayOrder = 0;
			public string EmployeeNotes = string.Empty;
			public bool HasActivities = false;
			/// <summary>
			/// Defaults to today but is overwritten on every UpdateRecord call, so a summary record
			/// holds the last day processed; that column is left out in summary mode.
			/// </summary>
			public DateTime Date = DateTime.Today;
			public bool IsOffDay = false;
			public int AssignedShifts = 0;
			public int OnCallShifts = 0;
			public double RegularWorkHours = 0;
			public double DailyLimitOvertimeHours = 0;
			public double PeriodLimitOvertimeHours = 0;
			public double TotalOvertimeHours = 0;
			public double TotalWorkHours = 0;
			public double OnCallHours = 0;
			public double PaidTimeOffHours = 0;
			public double UnpaidTimeOffHours = 0;
			public decimal RegularWorkAtRegularRateCost = 0;
			public decimal RegularWorkShiftPremiumCost = 0;
			public decimal RegularWorkLaborCost = 0;
			public decimal OvertimeWorkLaborCost = 0;
			public decimal TotalWorkLaborCost = 0;
			public decimal OnCallCost = 0;
			public decimal PaidTimeOffCost = 0;
			public decimal TotalCost = 0;
			public bool PunchOutPending = false;

			/// <summary>
			/// Builds a table whose columns depend on periodSummaryDataOnly and adds one row per
			/// record in list order; an empty list gives a table with columns and no rows.
			/// </summary>
			public static DataTable GenerateDataTable(List<Record> records, bool periodSummaryDataOnly)
			{
				var table = new DataTable();

				table.Columns.Add("ID", typeof(int));
				table.Columns.Add("EmployeeIsActive", typeof(bool));
				table.Columns.Add("EmployeeCode", typeof(String));
				table.Columns.Add("EmployeeName", typeof(String));
				table.Columns.Add("EmployeeHomeLocationID", typeof(int));
				table.Columns.Add("EmployeeHomeLocation", typeof(String));
				table.Columns.Add("HourlyCost", typeof(decimal));
				table.Columns.Add("IsOvertimeExempt", typeof(bool));
				table.Columns.Add("PositionID", typeof(int));
				table.Columns.Add("PositionDescription", typeof(String));
				table.Columns.Add("PositionDisplayOrder", typeof(int));
				table.Columns.Add("TeamID", typeof(int));
				table.Columns.Add("TeamDescription", typeof(String));
				table.Columns.Add("TeamDisplayOrder", typeof(int));
				table.Columns.Add("EmployeeNotes", typeof(String));
				table.Columns.Add("HasActivities", typeof(bool));

				//
				// These columns are only needed when they are not summarized.
				//
				if (!periodSummaryDataOnly)
				{
					// Date and IsOffDay only make sense for one day, so a summary table leaves
					// them out; the row code below must test the same flag, because setting a
					// DataRow value for a column the table lacks throws an ArgumentException.
					table.Columns.Add("Date", typeof(DateTime));
					table.Columns.Add("IsOffDay", typeof(bool));
				}

				table.Columns.Add("AssignedShifts", typeof(int));
				table.Columns.Add("OnCallShifts", typeof(int));
				table.Columns.Add("RegularWorkHours", typeof(double));
				table.Columns.Add("DailyLimitOvertimeHours", typeof(double));
				table.Columns.Add("PeriodLimitOvertimeHours", typeof(double));
				table.Columns.Add("TotalOvertimeHours", typeof(double));
				table.Columns.Add("TotalWorkHours", typeof(double));
				table.Columns.Add("OnCallHours", typeof(double));
				table.Columns.Add("PaidTimeOffHours", typeof(double));
				table.Columns.Add("UnpaidTimeOffHours", typeof(double));
				table.Columns.Add("RegularWorkAtRegularRateCost", typeof(decimal));
				table.Columns.Add("RegularWorkShiftPremiumCost", typeof(decimal));
				table.Columns.Add("RegularWorkLaborCost", typeof(decimal));
				table.Columns.Add("OvertimeWorkLaborCost", typeof(decimal));
				table.Columns.Add("TotalWorkLaborCost", typeof(decimal));
				table.Columns.Add("OnCallCost", typeof(decimal));
				table.Columns.Add("PaidTimeOffCost", typeof(decimal));
				table.Columns.Add("TotalCost", typeof(decimal));
				table.Columns.Add("PunchOutPending", typeof(bool));

				foreach (var record in records)
				{
					var row = table.NewRow();

					row["ID"] = record.ID;
					row["EmployeeIsActive"] = record.EmployeeIsActive;
					row["EmployeeCode"] = record.EmployeeCode;
					row["EmployeeName"] = record.EmployeeName;
					row["EmployeeHomeLocationID"] = record.EmployeeHomeLocationID;
					row["EmployeeHomeLocation"] = record.EmployeeHomeLocation;
					row["HourlyCost"] = record.HourlyCost;
					row["IsOvertimeExempt"] = record.IsOvertimeExempt;
					row["PositionID"] = record.PositionID;
					row["PositionDescription"] = record.PositionDescription;
					row["PositionDisplayOrder"] = record.PositionDisplayOrder;
					row["TeamID"] = record.TeamID;
					row["TeamDescription"] = record.TeamDescription;
					row["TeamDisplayOrder"] = record.TeamDisplayOrder;
					row["EmployeeNotes"] = record.EmployeeNotes;
					row["HasActivities"] = record.HasActivities;

					//
					// These columns are only needed when they are not summarized.
					//
					if (!periodSummaryDataOnly)
					{
						row["Date"] = record.Date;
						row["IsOffDay"] = record.IsOffDay;
					}

					row["AssignedShifts"] = record.AssignedShifts;
					row["OnCallShifts"] = record.OnCallShifts;
					row["RegularWorkHours"] = record.RegularWorkHours;
					row["DailyLimitOvertimeHours"] = record.DailyLimitOvertimeHours;
					row["PeriodLimitOvertimeHours"] = record.PeriodLimitOvertimeHours;
					row["TotalOvertimeHours"] = record.TotalOvertimeHours;
					row["TotalWorkHours"] = record.TotalWorkHours;
					row["OnCallHours"] = record.OnCallHours;
					row["PaidTimeOffHours"] = record.PaidTimeOffHours;
					row["UnpaidTimeOffHours"] = record.UnpaidTimeOffHours;
					row["RegularWorkAtRegularRateCost"] = record.RegularWorkAtRegularRateCost;
					row["RegularWorkShiftPremiumCost"] = record.RegularWorkShiftPremiumCost;
					row["RegularWorkLaborCost"] = record.RegularWorkLaborCost;
					row["OvertimeWorkLaborCost"] = record.OvertimeWorkLaborCost;
					row["TotalWorkLaborCost"] = record.TotalWorkLaborCost;
					row["OnCallCost"] = record.OnCallCost;
					row["PaidTimeOffCost"] = record.PaidTimeOffCost;
					row["TotalCost"] = record.TotalCost;
					row["PunchOutPending"] = record.PunchOutPending;

					table.Rows.Add(row);
				}

				return table;
			}
		}
		
		/// <summary>
		/// Merges one day of pay data into the record: counts, hours and costs are added and the
		/// two flags are ORed, so repeated calls for one employee build period totals.
		/// </summary>
		private void UpdateRecord(ref Record record, Employee employee, DateTime date, PayDataType payDataType, PayDataDaily dailyPayData)
		{
			// An ID of 0 marks a fresh Record, so employee details are copied only on the first
			// day merged into it.
			if (record.ID == 0)
			{
				record.ID = employee.ID;
				record.EmployeeIsActive = employee.IsActive;
				record.EmployeeCode = employee.Code;
				record.EmployeeName = employee.Name;
				// A null home location is stored as ID 0.
				record.EmployeeHomeLocationID = (employee.HomeLocation == null) ? 0 : employee.HomeLocation.ID;
				record.EmployeeHomeLocation = employee.HomeLocationDescription;
				record.HourlyCost = employee.HourlyCost;
				record.IsOvertimeExempt = employee.IsOvertimeExempt;
				record.PositionID = employee.Position.ID;
				record.PositionDescription = employee.Position.Description;
				record.PositionDisplayOrder = employee.Position.DisplayOrder;
				record.TeamID = employee.Team.ID;
				record.TeamDescription = employee.Team.Description;
				record.TeamDisplayOrder = employee.Team.DisplayOrder;
				record.EmployeeNotes = employee.Notes;
			}

			var plannedPayData = dailyPayData.Planned;
			var recordedPayData = dailyPayData.Recorded;

			record.Date = date;
			// A day counts as off when the employee has no availability date ranges on that date.
			record.IsOffDay = employee.FindAvailabilityDateRanges(date).Count == 0;
			// In recorded mode a day also has activities when the planned data holds time off or
			// on-call assignments, because those two kinds are read from planned data in both
			// modes.
			record.HasActivities |= (payDataType == PayDataType.Planned) ? plannedPayData.HasActivities : (recordedPayData.HasActivities || plannedPayData.TimeOffSchedules.Count > 0 || plannedPayData.OnCallShiftAssignments.Count > 0);
			// Planned mode counts work shift assignments; recorded mode counts punches instead.
			record.AssignedShifts += (payDataType == PayDataType.Planned) ? plannedPayData.AssociatedWorkShiftAssignments.Count : (recordedPayData.AssociatedPunches.Count);
			record.OnCallShifts += plannedPayData.AssociatedOnCallShiftAssignments.Count;
			record.RegularWorkHours += (payDataType == PayDataType.Planned) ? plannedPayData.RegularWorkHours : recordedPayData.RegularWorkHours;
			var overtimePayData = (payDataType == PayDataType.Planned) ? dailyPayData.Planned.OvertimePayData : dailyPayData.Recorded.OvertimePayData;
			int dailyLimitOvertimeDuration = 0;
			// Each array's entries are summed as raw durations and converted to hours once, e.g.
			// entries 30 and 45 give a total of 75 before Formatter.DurationToHours is applied.
			for (int i = 0; i < overtimePayData.DailyLimitOvertimeDuration.Length; ++i)
			{
				dailyLimitOvertimeDuration += overtimePayData.DailyLimitOvertimeDuration[i];
			}
			int periodLimitOvertimeDuration = 0;
			for (int i = 0; i < overtimePayData.PeriodLimitOvertimeDuration.Length; ++i)
			{
				periodLimitOvertimeDuration += overtimePayData.PeriodLimitOvertimeDuration[i];
			}
			record.DailyLimitOvertimeHours += Formatter.DurationToHours(dailyLimitOvertimeDuration);
			record.PeriodLimitOvertimeHours += Formatter.DurationToHours(periodLimitOvertimeDuration);
			// TotalOvertimeHours is taken from OvertimeWorkHours, not from the sum of the daily
			// limit and period limit hours computed above.
			record.TotalOvertimeHours += overtimePayData.OvertimeWorkHours;
			record.TotalWorkHours += (payDataType == PayDataType.Planned) ? plannedPayData.TotalWorkHours : recordedPayData.TotalWorkHours;
			// On-call and time-off hours and their costs come from planned data whatever the pay
			// data type.
			record.OnCallHours += plannedPayData.TotalOnCallHours;
			record.PaidTimeOffHours += plannedPayData.TotalPaidTimeOffHours;
			record.UnpaidTimeOffHours += plannedPayData.TotalUnpaidTimeOffHours;
			// Regular work cost is also kept split into the pay at the regular rate and the shift
			// premium part.
			var regularPayData = (payDataType == PayDataType.Planned) ? plannedPayData.RegularPayData : recordedPayData.RegularPayData;
			record.RegularWorkAtRegularRateCost += regularPayData.PayAtRegularRate;
			record.RegularWorkShiftPremiumCost += regularPayData.ShiftPremiumPay;
			record.RegularWorkLaborCost += (payDataType == PayDataType.Planned) ? plannedPayData.RegularPay : recordedPayData.RegularPay;
			record.OvertimeWorkLaborCost += (payDataType == PayDataType.Planned) ? plannedPayData.OvertimePay : recordedPayData.OvertimePay;
			record.TotalWorkLaborCost += (payDataType == PayDataType.Planned) ? plannedPayData.TotalWorkPay : recordedPayData.TotalWorkPay;
			record.OnCallCost += plannedPayData.OnCallPay;
			record.PaidTimeOffCost += plannedPayData.TimeOffPay;
			record.TotalCost += (payDataType == PayDataType.Planned) ? plannedPayData.TotalPay : recordedPayData.TotalPay;
			// Can only become true for recorded data, and once true for any day it stays true for
			// the rest of a summary record.
			record.PunchOutPending |= (payDataType != PayDataType.Planned) && recordedPayData.PunchOutPending;
		}

		/// <summary>
		/// Runs GenerateReportData into a new list and returns a DataSet holding just the one table
		/// built from it.
		/// </summary>
		public DataSet GenerateReportDataSet(Session session, PayDataType payDataType, DateTime startDate, DateTime endDate, bool periodSummaryDataOnly)
		{
			var records = new List<Record>();

			this.GenerateReportData(session, payDataType, startDate, endDate, periodSummaryDataOnly, ref records);
			var table = Record.GenerateDataTable(records, periodSummaryDataOnly);

			//
			// that's all we need
			//
			var dataSet = new DataSet();
			dataSet.Tables.AddRange(new DataTable[] { table });

			return dataSet;
		}

		/// <summary>
		/// Appends to the caller's list without clearing it, so a list reused across calls collects
		/// the records of every call.
		/// </summary>
		public void GenerateReportData(Session session, PayDataType payDataType, DateTime startDate, DateTime endDate, bool periodSummaryDataOnly, ref List<Record> records)
		{
			Dictionary<int, Employee> dictionary = session.EmployeeDataManager.ReadEmployeeDictionary();
			var payData = new PayData(session, new DateRange(startDate, endDate));

			foreach (Employee employee in dictionary.Values)
			{
				var record = new Record();
				// Both dates are inclusive and their times of day are dropped; a 3-day range gives
				// 3 records per employee in detail mode and 1 in summary mode. If the end date
				// comes before the start date no day runs, and summary mode then still adds an
				// empty record with ID 0 for each employee.
				for (DateTime date = startDate.Date; date <= endDate.Date.Date; date = date.AddDays(1))
				{
					UpdateRecord(ref record, employee, date, payDataType, payData.GetPayDataDaily(employee.ID, date));
					if (!periodSummaryDataOnly)
					{
						// A new Record starts after each day is added, so each detail row holds
						// only that day's values and its own copy of the employee details.
						records.Add(record);
						record = new Record();
					}
				}
				if (periodSummaryDataOnly)
				{
					// The summary record is added once, after all days have been merged into it.
					records.Add(record);
				}
			}
		}
	}
}
