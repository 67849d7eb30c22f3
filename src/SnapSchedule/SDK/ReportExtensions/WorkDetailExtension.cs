/*
 * Builds the rows of a work detail report for a date range, either from planned shift assignments
 * or from recorded punches, and returns them as a DataSet with one table. GenerateReportDataSet
 * calls GenerateReportData to fill a list of Record objects. CreateRecord makes each Record from
 * an employee, a shift and per-row values, and Record.GenerateDataTable then turns the list into
 * columns named after Record's fields. Employees and shifts are looked up by ID in dictionaries
 * read once per call, so each row uses the dictionary entries rather than the objects held by the
 * assignment or punch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessRules;

namespace TORSATRA.SnapSchedule.SDK.ReportExtensions {
	public class WorkDetailExtension {
		/// <summary>
		/// One flat report row: location, shift, employee, position and team details copied out of
		/// the entities, plus the times, hours and notes of a single assignment or punch.
		/// </summary>
		public class Record {
			// PK of ShiftLocation record
			public int ShiftLocationID = default;
			// Location code of ShiftLocation record
			public string ShiftLocationCode = string.Empty;
			// Location description of ShiftLocation record
			public string ShiftLocation = string.Empty;
			// Active status of work shift Location
			public bool ShiftLocationActiveStatus = default;
			public string ShiftLocationNotes = string.Empty;


			// PK of Shift record
			public int ShiftID = default;
			// shift code of Shift record
			public string ShiftCode = string.Empty;
			// shift description of Shift record
			public string ShiftDescription = string.Empty;

			/// <summary>
			/// Calendar date of the row; in punch mode it is the date part of the punch's snapshot
			/// assignment date.
			/// </summary>
			public DateTime Date = DateTime.MinValue;

			// PK of Employee record
			public int EmployeeID = default;
			public bool EmployeeIsActive = default;
			// employee code of Employee record
			public string EmployeeCode = string.Empty;
			public string EmployeeName = string.Empty;
			public string EmployeeHomeLocation = string.Empty;

			public int PositionID = default;
			public string PositionCode = string.Empty;
			public string Position = string.Empty;
			public int PositionDisplayOrder = default;
			public int TeamID = default;
			public string TeamCode = string.Empty;
			public string Team = string.Empty;
			public int TeamDisplayOrder = default;
			/// <summary>
			/// In planned mode this is the assignment reason's description; in punch mode it holds
			/// the built list of punch entries instead.
			/// </summary>
			public string Reason = string.Empty;
			/// <summary>
			/// Times of day; GenerateDataTable stores them as DateTime values by adding them to
			/// DateTime.MinValue.
			/// </summary>
			public TimeSpan StartTime = TimeSpan.MinValue;
			public TimeSpan EndTime = TimeSpan.MinValue;
			/// <summary>
			/// Hours, computed by the callers as a duration divided by 60, so 450 becomes 7.5; in
			/// punch mode PaidHours gets the same figure as WorkLength.
			/// </summary>
			public double WorkLength = default;
			public double PaidHours = default;
			public string AssignmentNotes = string.Empty;
			/// <summary>
			/// Always false for planned rows; for punch rows it is true when the punch is not yet
			/// punched out.
			/// </summary>
			public bool PunchOutPending = default;

			/// <summary>
			/// Produces a table whose columns have the same names as the fields; an empty list
			/// gives a table with all columns and no rows. Values are written by column name, so
			/// the Columns.Add order only sets the column order.
			/// </summary>
			public static DataTable GenerateDataTable(List<Record> records) {
				DataTable dataTable = new DataTable();

				dataTable.Columns.Add("ShiftLocationID", typeof(int));
				dataTable.Columns.Add("ShiftLocationCode", typeof(string));
				dataTable.Columns.Add("ShiftLocation", typeof(string));
				dataTable.Columns.Add("ShiftLocationActiveStatus", typeof(bool));
				dataTable.Columns.Add("ShiftLocationNotes", typeof(string));
				dataTable.Columns.Add("ShiftID", typeof(int));
				dataTable.Columns.Add("ShiftCode", typeof(string));
				dataTable.Columns.Add("ShiftDescription", typeof(string));
				dataTable.Columns.Add("Date", typeof(DateTime));
				dataTable.Columns.Add("EmployeeID", typeof(int));
				dataTable.Columns.Add("EmployeeIsActive", typeof(bool));
				dataTable.Columns.Add("EmployeeCode", typeof(string));
				dataTable.Columns.Add("EmployeeName", typeof(string));
				dataTable.Columns.Add("EmployeeHomeLocation", typeof(string));
				dataTable.Columns.Add("PositionID", typeof(int));
				dataTable.Columns.Add("PositionCode", typeof(string));
				dataTable.Columns.Add("Position", typeof(string));
				dataTable.Columns.Add("PositionDisplayOrder", typeof(int));
				dataTable.Columns.Add("TeamID", typeof(int));
				dataTable.Columns.Add("TeamCode", typeof(string));
				dataTable.Columns.Add("Team", typeof(string));
				dataTable.Columns.Add("TeamDisplayOrder", typeof(int));
				dataTable.Columns.Add("Reason", typeof(string));
				dataTable.Columns.Add("StartTime", typeof(DateTime));
				dataTable.Columns.Add("EndTime", typeof(DateTime));
				dataTable.Columns.Add("WorkLength", typeof(double));
				dataTable.Columns.Add("PaidHours", typeof(double));
				dataTable.Columns.Add("AssignmentNotes", typeof(string));
				dataTable.Columns.Add("PunchOutPending", typeof(bool));

				foreach (Record record in records) {
					DataRow row = dataTable.NewRow();
					row["ShiftLocationID"] = record.ShiftLocationID;
					row["ShiftLocationCode"] = record.ShiftLocationCode;
					row["ShiftLocation"] = record.ShiftLocation;
					row["ShiftLocationActiveStatus"] = record.ShiftLocationActiveStatus;
					row["ShiftLocationNotes"] = record.ShiftLocationNotes;
					row["ShiftID"] = record.ShiftID;
					row["ShiftCode"] = record.ShiftCode;
					row["ShiftDescription"] = record.ShiftDescription;
					row["Date"] = record.Date;
					row["EmployeeID"] = record.EmployeeID;
					row["EmployeeIsActive"] = record.EmployeeIsActive;
					row["EmployeeCode"] = record.EmployeeCode;
					row["EmployeeName"] = record.EmployeeName;
					row["EmployeeHomeLocation"] = record.EmployeeHomeLocation;
					row["PositionID"] = record.PositionID;
					row["PositionCode"] = record.PositionCode;
					row["Position"] = record.Position;
					row["PositionDisplayOrder"] = record.PositionDisplayOrder;
					row["TeamID"] = record.TeamID;
					row["TeamCode"] = record.TeamCode;
					row["Team"] = record.Team;
					row["TeamDisplayOrder"] = record.TeamDisplayOrder;
					row["Reason"] = record.Reason;
					// The column type is DateTime, so each TimeSpan becomes a time on the first
					// day of DateTime's range: 08:30 becomes 0001-01-01 08:30.
					row["StartTime"] = (DateTime.MinValue).Add(record.StartTime);
					row["EndTime"] = (DateTime.MinValue).Add(record.EndTime);
					row["WorkLength"] = record.WorkLength;
					row["PaidHours"] = record.PaidHours;
					row["AssignmentNotes"] = record.AssignmentNotes;
					row["PunchOutPending"] = record.PunchOutPending;
					dataTable.Rows.Add(row);
				}

				return dataTable;
			}
		}

		/// <summary>
		/// Flattens the entities into a Record. It reads shift.Location, employee.Position and
		/// employee.Team without null checks, so those must be loaded for every employee and shift
		/// passed in.
		/// </summary>
		Record CreateRecord(Employee employee, Shift shift, string reason, DateTime date, TimeSpan startTime, TimeSpan endTime, double workLength, double paidHours, string assingmnetNotes, bool punchOutPending) {
			Record record = new Record {
				ShiftLocationID = shift.Location.ID,
				ShiftLocationCode = shift.Location.Code,
				ShiftLocation = shift.Location.Description,
				ShiftLocationActiveStatus = shift.Location.IsActive,
				ShiftLocationNotes = shift.Location.Notes,
				ShiftID = shift.ID,
				ShiftCode = shift.Code,
				ShiftDescription = shift.Description,
				Date = date,
				EmployeeID = employee.ID,
				EmployeeIsActive = employee.IsActive,
				EmployeeCode = employee.Code,
				EmployeeName = employee.Name,
				EmployeeHomeLocation = employee.HomeLocationDescription,
				PositionID = employee.Position.ID,
				PositionCode = employee.Position.ShortDescription,
				Position = employee.Position.Description,
				PositionDisplayOrder = employee.Position.DisplayOrder,
				TeamID = employee.Team.ID,
				TeamCode = employee.Team.ShortDescription,
				Team = employee.Team.Description,
				TeamDisplayOrder = employee.Team.DisplayOrder,
				Reason = reason,
				StartTime = startTime,
				EndTime = endTime,
				WorkLength = workLength,
				PaidHours = paidHours,
				AssignmentNotes = assingmnetNotes,
				PunchOutPending = punchOutPending,
			};
			return record;
		}

		/// <summary>
		/// Wraps the rows in a new DataSet whose only table is the one from GenerateDataTable.
		/// </summary>
		public DataSet GenerateReportDataSet(Session session, PayData.PayDataType payDataType, DateTime startDate, DateTime endDate) {
			List<Record> records = new List<Record>();
			GenerateReportData(session, payDataType, startDate, endDate, ref records);
			DataTable dataTable = Record.GenerateDataTable(records);
			DataSet dataSet = new DataSet {
				Tables = { dataTable }
			};
			return dataSet;
		}

		/// <summary>
		/// Appends to records without clearing it, so rows from an earlier call stay in the list.
		/// An employee or shift ID missing from its dictionary throws KeyNotFoundException.
		/// </summary>
		public void GenerateReportData(Session session, PayData.PayDataType payDataType, DateTime startDate, DateTime endDate, ref List<Record> records) {
			Dictionary<int, Employee> employeeDictionary = session.EmployeeDataManager.ReadEmployeeDictionary();
			Dictionary<int, Shift> shiftDictionary = session.ShiftDataManager.ReadShiftDictionary();

			PayData payData = new PayData(session, new DateRange(startDate, endDate));
			// Planned reads shift assignments; any other PayDataType falls to the default branch
			// and reads punches.
			switch (payDataType) {
				case PayData.PayDataType.Planned:
					foreach (ShiftAssignment shiftAssignment in payData.GetShiftAssignments(new DateRange(startDate, endDate))) {
						// On-call assignments produce no row.
						if (shiftAssignment.IsOnCall) {
							continue;
						}
						records.Add(CreateRecord(employeeDictionary[shiftAssignment.Employee.ID], shiftDictionary[shiftAssignment.Shift.ID], shiftAssignment.AssignmentReason.Description, shiftAssignment.Date, shiftAssignment.StartTime, shiftAssignment.EndTime, shiftAssignment.Duration / 60D, shiftAssignment.PaidDuration / 60D, shiftAssignment.Notes, false));
					}
					break;
				default:
					foreach (Punch punch in payData.GetPunches(new DateRange(startDate, endDate))) {
						string notes = string.Empty;
						// Sorts the punch's own entry list in place by punch time, so the new
						// order is also seen by any other code holding this punch.
						punch.PunchEntries.Sort(PunchEntry.ComparePunchDateTime);
						// Each entry adds one line: its short time, a localized In or Out, the
						// reason when its description is not empty, and then a line break.
						foreach (PunchEntry punchEntry in punch.PunchEntries) {
							notes += Formatter.FormatShortTime(punchEntry.PunchDate);
							notes += (punchEntry.PunchType == PunchEntry.Type.PunchIn) ? Localizer.Localize(" In ") : Localizer.Localize(" Out ");
							notes += (punchEntry.PunchReason.Description != string.Empty) ? Localizer.Localize(": {0}", punchEntry.PunchReason.Description) : string.Empty;
							notes += Environment.NewLine;
						}

						// The same hours fill both WorkLength and PaidHours; the notes go into
						// Reason, and AssignmentNotes is left empty.
						double workHours = punch.CalculateWorkDuration() / 60D;
						// Start and end are the times of day of the earliest and latest punch, so
						// a punch that crosses midnight can end earlier in the day than it starts.
						records.Add(CreateRecord(employeeDictionary[punch.Employee.ID], shiftDictionary[punch.Shift.ID], notes, punch.SnapshotAssignmentDate.Date, punch.EarliestPunchDateTime.TimeOfDay, punch.LatestPunchDateTime.TimeOfDay, workHours, workHours, string.Empty, !punch.IsPunchedOut));
					}
					break;
			}
		}
	}
}
