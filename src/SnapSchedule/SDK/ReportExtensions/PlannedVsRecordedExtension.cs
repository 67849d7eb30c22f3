/*
 * Builds a report that sets planned shift assignments beside recorded punches for a date range, as
 * a DataSet of two related tables. GenerateReportData reads employees, shifts and business
 * information from the session, asks PunchBusinessRule to pair shift assignments with punches, and
 * for each pairing creates one ParentRecord plus a list of ChildRecords for its punch entries.
 * GenerateReportDataSet flattens that dictionary into a parent table and a child table and relates
 * parent ID to child ParentID. A running ID counter passed by ref links the two record kinds:
 * CreateParentRecord increments it before CreateChildRecords reads it.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TORSATRA.Framework.SDK;

using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessRules;

namespace TORSATRA.SnapSchedule.SDK.ReportExtensions
{
	public class PlannedVsRecordedExtension
	{
		/// <summary>
		/// One row per assignment/punch pairing. The fields start at zero, empty or MinValue, so a
		/// pairing with no assignment or no punch keeps those defaults on the missing side.
		/// </summary>
		public class ParentRecord
		{
			public int ID = 0;
			public int ShiftLocationID = 0;
			public string ShiftLocationCode = string.Empty;
			public string ShiftLocation = string.Empty;
			public bool ShiftLocationActiveStatus = false;
			public string ShiftLocationNotes = string.Empty;
			public int ShiftID = 0;
			public string ShiftCode = string.Empty;
			public string ShiftDescription = string.Empty;
			public int ShiftColor = 0;
			public TimeSpan ShiftDefaultStartTime = TimeSpan.MinValue;
			public TimeSpan ShiftDefaultEndTime = TimeSpan.MinValue;
			public DateTime AssociationDate = DateTime.MinValue;
			public int EmployeeID = 0;
			public bool EmployeeIsActive = false;
			public string EmployeeCode = string.Empty;
			public string EmployeeName = string.Empty;
			public string EmployeeHomeLocation = string.Empty;
			public int PositionID = 0;
			public string PositionCode = string.Empty;
			public string Position = string.Empty;
			public int PositionDisplayOrder = 0;
			public int TeamID = 0;
			public string TeamCode = string.Empty;
			public string Team = string.Empty;
			public int TeamDisplayOrder = 0;
			public DateTime EarliestStartDateTime = DateTime.MinValue;
			public int ShiftAssignmentID = 0;
			public DateTime ShiftAssignmentStartDateTime = DateTime.MinValue;
			public DateTime ShiftAssignmentEndDateTime = DateTime.MinValue;
			public string ShiftAssignmentReason = string.Empty;
			public string ShiftAssignmentNotes = string.Empty;
			public double PaidHoursPlanned = 0;
			public int PunchID = 0;
			public DateTime FirstPunchInDateTime = DateTime.MinValue;
			public DateTime LastPunchOutDateTime = DateTime.MinValue;
			public bool IsPunchedIn = false;
			public bool PunchOutPending = false;
			public double PaidHoursRecorded = 0;
			public double PlannedMinusRecordedHours = 0;

			/// <summary>
			/// Columns are added in the same order as the fields and rows come only from the
			/// dictionary keys, so row order follows the dictionary's enumeration order.
			/// </summary>
			public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
			{
				DataTable table = new DataTable();
				table.Columns.Add("ID", typeof(int));
				table.Columns.Add("ShiftLocationID", typeof(int));
				table.Columns.Add("ShiftLocationCode", typeof(string));
				table.Columns.Add("ShiftLocation", typeof(string));
				table.Columns.Add("ShiftLocationActiveStatus", typeof(bool));
				table.Columns.Add("ShiftLocationNotes", typeof(string));
				table.Columns.Add("ShiftID", typeof(int));
				table.Columns.Add("ShiftCode", typeof(string));
				table.Columns.Add("ShiftDescription", typeof(string));
				table.Columns.Add("ShiftColor", typeof(int));

				// The shift's default start and end are TimeSpans, but they are stored in DateTime
				// columns.
				table.Columns.Add("ShiftDefaultStartTime", typeof(DateTime));

				table.Columns.Add("ShiftDefaultEndTime", typeof(DateTime));

				table.Columns.Add("AssociationDate", typeof(DateTime));
				table.Columns.Add("EmployeeID", typeof(int));
				table.Columns.Add("EmployeeIsActive", typeof(bool));
				table.Columns.Add("EmployeeCode", typeof(string));
				table.Columns.Add("EmployeeName", typeof(string));
				table.Columns.Add("EmployeeHomeLocation", typeof(string));
				table.Columns.Add("PositionID", typeof(int));
				table.Columns.Add("PositionCode", typeof(string));
				table.Columns.Add("Position", typeof(string));
				table.Columns.Add("PositionDisplayOrder", typeof(int));
				table.Columns.Add("TeamID", typeof(int));
				table.Columns.Add("TeamCode", typeof(string));
				table.Columns.Add("Team", typeof(string));
				table.Columns.Add("TeamDisplayOrder", typeof(int));
				table.Columns.Add("EarliestStartDateTime", typeof(DateTime));
				table.Columns.Add("ShiftAssignmentID", typeof(int));
				table.Columns.Add("ShiftAssignmentStartDateTime", typeof(DateTime));
				table.Columns.Add("ShiftAssignmentEndDateTime", typeof(DateTime));
				table.Columns.Add("ShiftAssignmentReason", typeof(string));
				table.Columns.Add("ShiftAssignmentNotes", typeof(string));
				table.Columns.Add("PaidHoursPlanned", typeof(double));
				table.Columns.Add("PunchID", typeof(int));
				table.Columns.Add("FirstPunchInDateTime", typeof(DateTime));
				table.Columns.Add("LastPunchOutDateTime", typeof(DateTime));
				table.Columns.Add("IsPunchedIn", typeof(bool));
				table.Columns.Add("PunchOutPending", typeof(bool));
				table.Columns.Add("PaidHoursRecorded", typeof(double));
				table.Columns.Add("PlannedMinusRecordedHours", typeof(double));

				foreach (ParentRecord record in records.Keys)
				{
					DataRow row = table.NewRow();
					row["ID"] = record.ID;
					row["ShiftLocationID"] = record.ShiftLocationID;
					row["ShiftLocationCode"] = record.ShiftLocationCode;
					row["ShiftLocation"] = record.ShiftLocation;
					row["ShiftLocationActiveStatus"] = record.ShiftLocationActiveStatus;
					row["ShiftLocationNotes"] = record.ShiftLocationNotes;
					row["ShiftID"] = record.ShiftID;
					row["ShiftCode"] = record.ShiftCode;
					row["ShiftDescription"] = record.ShiftDescription;
					row["ShiftColor"] = record.ShiftColor;

					// The time of day is turned into a DateTime on the first day of
					// DateTime.MinValue, so 07:30 becomes 07:30 on that day. The span must not be
					// negative, or the addition falls out of DateTime range.
					row["ShiftDefaultStartTime"] = DateTime.MinValue.Add(record.ShiftDefaultStartTime);

					row["ShiftDefaultEndTime"] = DateTime.MinValue.Add(record.ShiftDefaultEndTime);

					row["AssociationDate"] = record.AssociationDate;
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
					row["EarliestStartDateTime"] = record.EarliestStartDateTime;
					row["ShiftAssignmentID"] = record.ShiftAssignmentID;
					row["ShiftAssignmentStartDateTime"] = record.ShiftAssignmentStartDateTime;
					row["ShiftAssignmentEndDateTime"] = record.ShiftAssignmentEndDateTime;
					row["ShiftAssignmentReason"] = record.ShiftAssignmentReason;
					row["ShiftAssignmentNotes"] = record.ShiftAssignmentNotes;
					row["PaidHoursPlanned"] = record.PaidHoursPlanned;
					row["PunchID"] = record.PunchID;
					row["FirstPunchInDateTime"] = record.FirstPunchInDateTime;
					row["LastPunchOutDateTime"] = record.LastPunchOutDateTime;
					row["IsPunchedIn"] = record.IsPunchedIn;
					row["PunchOutPending"] = record.PunchOutPending;
					row["PaidHoursRecorded"] = record.PaidHoursRecorded;
					row["PlannedMinusRecordedHours"] = record.PlannedMinusRecordedHours;
					table.Rows.Add(row);
				}
				return table;
			}
		}

		/// <summary>
		/// One row per punch entry. ParentID holds the ID of the ParentRecord it belongs to.
		/// </summary>
		public class ChildRecord
		{
			public int ParentID = 0;
			public DateTime PunchDateTime = DateTime.MinValue;
			public bool IsPunchIn = false;
			public bool IsPunchOut = false;
			public string PunchReasonCode = string.Empty;
			public string PunchReason = string.Empty;
			public string DeviceIdentifier = string.Empty;
			public double DeviceLatitude = 0;
			public double DeviceLongitude = 0;
			public bool IsAdjusted = false;
			public string Notes = string.Empty;

			public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
			{
				DataTable table = new DataTable();
				table.Columns.Add("ParentID", typeof(int));
				table.Columns.Add("PunchDateTime", typeof(DateTime));
				table.Columns.Add("IsPunchIn", typeof(bool));
				table.Columns.Add("IsPunchOut", typeof(bool));
				table.Columns.Add("PunchReasonCode", typeof(string));
				table.Columns.Add("PunchReason", typeof(string));
				table.Columns.Add("DeviceIdentifier", typeof(string));
				table.Columns.Add("DeviceLatitude", typeof(string));
				table.Columns.Add("DeviceLongitude", typeof(string));
				table.Columns.Add("IsAdjusted", typeof(bool));
				table.Columns.Add("Notes", typeof(string));

				// Rows are grouped by parent in dictionary enumeration order, and each group is
				// already in time order from CreateChildRecords.
				foreach (List<ChildRecord> chilrecords in records.Values)
				{
					foreach (ChildRecord record in chilrecords)
					{
						DataRow row = table.NewRow();
						row["ParentID"] = record.ParentID;
						row["PunchDateTime"] = record.PunchDateTime;
						row["IsPunchIn"] = record.IsPunchIn;
						row["IsPunchOut"] = record.IsPunchOut;
						row["PunchReasonCode"] = record.PunchReasonCode;
						row["PunchReason"] = record.PunchReason;
						row["DeviceIdentifier"] = record.DeviceIdentifier;
						row["DeviceLatitude"] = record.DeviceLatitude;
						row["DeviceLongitude"] = record.DeviceLongitude;
						row["IsAdjusted"] = record.IsAdjusted;
						row["Notes"] = record.Notes;
						table.Rows.Add(row);
					}
				}
				return table;
			}
		}

		/// <summary>
		/// currentID is pre-incremented, so the first record gets ID 1 and the caller's counter
		/// then holds this record's ID. The shift's Location and the employee's Position and Team
		/// are dereferenced without checks, so they must be set.
		/// </summary>
		private ParentRecord CreateParentRecord(Employee employee, Shift shift, PunchShiftAssignment punchShiftAssignment, ref int currentID)
		{
			ParentRecord record = new ParentRecord();
			record.ID = ++currentID;

			// Shift Template
			record.ShiftLocationID = shift.Location.ID;
			record.ShiftLocationCode = shift.Location.Code;
			record.ShiftLocation = shift.Location.Description;
			record.ShiftLocationActiveStatus = shift.Location.IsActive;
			record.ShiftLocationNotes = shift.Location.Notes;
			record.ShiftID = shift.ID;
			record.ShiftCode = shift.Code;
			record.ShiftDescription = shift.Description;
			record.ShiftColor = shift.BackgroundColorValue;
			record.ShiftDefaultStartTime = shift.StartTime;
			record.ShiftDefaultEndTime = shift.EndTime;

			// Employee
			record.EmployeeID = employee.ID;
			record.EmployeeIsActive = employee.IsActive;
			record.EmployeeCode = employee.Code;
			record.EmployeeName = employee.Name;
			record.EmployeeHomeLocation = employee.HomeLocationDescription;
			record.PositionID = employee.Position.ID;
			record.PositionCode = employee.Position.ShortDescription;
			record.Position = employee.Position.Description;
			record.PositionDisplayOrder = employee.Position.DisplayOrder;
			record.TeamID = employee.Team.ID;
			record.TeamCode = employee.Team.ShortDescription;
			record.Team = employee.Team.Description;
			record.TeamDisplayOrder = employee.Team.DisplayOrder;

			// Punch Shift Assignment
			record.EarliestStartDateTime = punchShiftAssignment.EarliestStartDateTime;

			// Shift Assignment
			if (punchShiftAssignment.ShiftAssignment != null)
			{
				// Planned fields are filled only when an assignment exists. Without one,
				// PaidHoursPlanned stays 0 and the assignment dates stay MinValue.
				ShiftAssignment shiftAssignment = punchShiftAssignment.ShiftAssignment;
				record.AssociationDate = shiftAssignment.AssociationDate;
				record.ShiftAssignmentID = shiftAssignment.ID;
				// Start and end both add a time to the same Date, so 09:00 and 17:00 give those
				// times on the assignment's date.
				record.ShiftAssignmentStartDateTime = shiftAssignment.Date.Add(shiftAssignment.StartTime);
				record.ShiftAssignmentEndDateTime = shiftAssignment.Date.Add(shiftAssignment.EndTime);
				record.ShiftAssignmentReason = shiftAssignment.AssignmentReason.Description;
				record.ShiftAssignmentNotes = shiftAssignment.Notes;
				record.PaidHoursPlanned = Formatter.DurationToHours(shiftAssignment.PaidDuration);
			}

			// Punch
			if (punchShiftAssignment.Punch != null)
			{
				// This block runs after the assignment block, so when both exist the punch's
				// AssociationDate replaces the assignment's.
				Punch punch = punchShiftAssignment.Punch;
				record.AssociationDate = punch.AssociationDate;
				record.PunchID = punch.ID;
				record.FirstPunchInDateTime = punch.EarliestPunchDateTime;
				record.LastPunchOutDateTime = punch.LatestPunchDateTime;
				// Any punch entry at all marks the record as punched in. A punch with zero entries
				// leaves it false.
				record.IsPunchedIn = (punch.PunchEntries.Count > 0);
				record.PunchOutPending = !punch.IsPunchedOut;
				record.PaidHoursRecorded = Formatter.DurationToHours(punch.CalculateWorkDuration());
			}

			// With 8.0 hours planned and 7.5 recorded, this gives 0.5. With no punch it equals the
			// planned hours, and with no assignment it is the recorded hours negated.
			record.PlannedMinusRecordedHours = record.PaidHoursPlanned - record.PaidHoursRecorded;

			return record;
		}

		/// <summary>
		/// Without a punch this returns an empty list, so every parent still gets a dictionary
		/// entry, just with no child rows.
		/// </summary>
		private List<ChildRecord> CreateChildRecords(int parentID, PunchShiftAssignment punchShiftAssignment)
		{
			List<ChildRecord> records = new List<ChildRecord>();

			if (punchShiftAssignment.Punch != null)
			{
				foreach (PunchEntry punchEntry in punchShiftAssignment.Punch.PunchEntries)
				{
					ChildRecord record = new ChildRecord();
					record.ParentID = parentID;
					record.PunchDateTime = punchEntry.PunchDate;
					record.IsPunchIn = (punchEntry.PunchType == PunchEntry.Type.PunchIn);
					record.IsPunchOut = (punchEntry.PunchType == PunchEntry.Type.PunchOut);
					record.PunchReasonCode = punchEntry.PunchReason.ShortDescription;
					record.PunchReason = punchEntry.PunchReason.Description;
					record.DeviceIdentifier = punchEntry.DeviceIdentifier;
					record.DeviceLatitude = punchEntry.DeviceLatitude;
					record.DeviceLongitude = punchEntry.DeviceLongitude;
					record.IsAdjusted = punchEntry.IsAdjusted;
					record.Notes = punchEntry.Notes;
					records.Add(record);
				}
			}

			// The entries are sorted by punch time, ascending. List.Sort is not stable, so entries
			// with equal times may come out in any order.
			records.Sort((ChildRecord record1, ChildRecord record2) => { return record1.PunchDateTime.CompareTo(record2.PunchDateTime); });
			return records;
		}

		/// <summary>
		/// Both tables must be in the DataSet before the relation is added. By default the relation
		/// also adds a unique constraint on parent ID and a foreign key on child ParentID, so every
		/// ParentID must match an existing ID.
		/// </summary>
		public DataSet GenerateReportDataSet(Session session, DateTime startDate, DateTime endDate)
		{
			Dictionary<ParentRecord, List<ChildRecord>> records = new Dictionary<ParentRecord, List<ChildRecord>>();
			GenerateReportData(session, startDate, endDate, ref records);

			DataTable parentTable = ParentRecord.GenerateDataTable(records);
			DataTable childTable = ChildRecord.GenerateDataTable(records);
			DataSet dataSet = new DataSet();
			dataSet.Tables.AddRange(new DataTable[] { parentTable, childTable });
			dataSet.Relations.Add("ParentToChild", parentTable.Columns["ID"], childTable.Columns["ParentID"]);

			return dataSet;
		}

		/// <summary>
		/// The caller's dictionary is only added to. currentID restarts at 0 on every call, so IDs
		/// are unique only among the records one call adds.
		/// </summary>
		public void GenerateReportData(Session session, DateTime startDate, DateTime endDate, ref Dictionary<ParentRecord, List<ChildRecord>> records)
		{
			int currentID = 0;
			// Employees and shifts are read as ID-keyed dictionaries so each pairing can be
			// resolved to its full record by lookup.
			Dictionary<int, Employee> employeeDictionary = session.EmployeeDataManager.ReadEmployeeDictionary();
			Dictionary<int, Shift> shiftDictionary = session.ShiftDataManager.ReadShiftDictionary();
			BusinessInformation businessInformation = session.BusinessInformationDataManager.ReadBusinessInformation();
			DateRange dateRange = new DateRange(startDate, endDate);
			// PayData is built over the same date range that is then used to fetch its assignments
			// and punches.
			PayData payData = new PayData(session, dateRange);
			PunchBusinessRule punchBusinessRule = new PunchBusinessRule(businessInformation);

			// PunchBusinessRule pairs the range's shift assignments with its punches, and each
			// resulting pairing becomes one parent record.
			List<PunchShiftAssignment> allEmployeeShiftsAndPunches = punchBusinessRule.GeneratePunchShiftAssignmentList(
				payData.GetAssociatedShiftAssignments(dateRange), payData.GetAssociatedPunches(dateRange));
			foreach (PunchShiftAssignment punchShiftAssignment in allEmployeeShiftsAndPunches)
			{
				// Indexing the dictionaries throws KeyNotFoundException if a pairing's employee or
				// shift ID is not among those read above.
				ParentRecord parentRecord = CreateParentRecord(employeeDictionary[punchShiftAssignment.Employee.ID],
					shiftDictionary[punchShiftAssignment.Shift.ID], punchShiftAssignment, ref currentID);
				// currentID now holds the ID just given to parentRecord, which ties the child rows
				// to it.
				List<ChildRecord> childRecords = CreateChildRecords(currentID, punchShiftAssignment);
				// Each key is a new ParentRecord object and ParentRecord does not override
				// equality, so Add never hits a duplicate key.
				records.Add(parentRecord, childRecords);
			}
		}
	}
}
