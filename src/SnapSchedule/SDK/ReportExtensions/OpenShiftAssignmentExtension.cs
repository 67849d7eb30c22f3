/*
 * Builds the two-table DataSet a report reads for open shift assignments in a date range: one
 * parent row per assignment and one child row per bid on it. GenerateReportDataSet calls
 * GenerateReportData, which loads the employee and shift master dictionaries, asks PayData for the
 * assignments in the range, and pairs a ParentRecord from CreateParentRecord with the ChildRecord
 * list from CreateChildRecords for each one in a shared dictionary. The two nested
 * GenerateDataTable methods then turn that dictionary into tables. A relation links the tables
 * through a running integer ID that exists only within one report run.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessRules;


namespace TORSATRA.SnapSchedule.SDK.ReportExtensions
{
    /// <summary>
    /// This extension class is used for Reporting.
    /// The Report runs this class to extract information into a DataSet
    /// </summary>
    public class OpenShiftAssignmentExtension
    {
        /// <summary>
        /// Parent Data Record
        /// </summary>
        public class ParentRecord
        {
            /// <summary>
            /// ID is the key for this report run only, set by CreateParentRecord and matched by
            /// ChildRecord.ParentID. OpenShiftAssignmentID keeps the stored assignment's own ID.
            /// </summary>
            public int ID = 0;
            public int OpenShiftAssignmentID = 0;
            public int ShiftLocationID = 0;
            public string ShiftLocationCode = string.Empty;
            public string ShiftLocation = string.Empty;
            public bool ShiftLocationActiveStatus = false;
            public string ShiftLocationNotes = string.Empty;
            public int ShiftID = 0;
            public string ShiftCode = string.Empty;
            public string ShiftDescription = string.Empty;
            public int ShiftColor = 0;
            public bool IsOnCall = false;
            public DateTime Date = DateTime.MinValue;
            /// <summary>
            /// Both times default to TimeSpan.MinValue. GenerateDataTable adds them to
            /// DateTime.MinValue, which throws for a negative span, so a record needs real times
            /// before it becomes a row, as CreateParentRecord gives it.
            /// </summary>
            public TimeSpan ShiftStartTime = TimeSpan.MinValue;
            public TimeSpan ShiftEndTime = TimeSpan.MinValue;
            public double PaidHours = 0.0;
            public string PositionCode = string.Empty;
            public string Position = string.Empty;
            public string SkillCode = string.Empty;
            public string Skill = string.Empty;
            public string ReasonCode = string.Empty;
            public string Reason = string.Empty;
            public int RequiredCount = 0;
            public int TotalBidCount = 0;
            public int ApprovedBidCount = 0;
            public int PendingBidCount = 0;
            public int RejectedBidCount = 0;
            public int StillNeededCount = 0;
            public string Notes = string.Empty;

            /// <summary>
            /// Column names and types match the public fields one to one. Only the dictionary keys
            /// are read, one row per key, and the child lists are ignored. An empty dictionary
            /// gives a table with all columns and no rows.
            /// </summary>
            public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                // Create the Parent Data Table
                DataTable dataTSheet = new DataTable();
                dataTSheet.Columns.Add("ID", typeof(int));
                dataTSheet.Columns.Add("OpenShiftAssignmentID", typeof(int));
                dataTSheet.Columns.Add("ShiftLocationID", typeof(int));
                dataTSheet.Columns.Add("ShiftLocationCode", typeof(string));
                dataTSheet.Columns.Add("ShiftLocation", typeof(string));
                dataTSheet.Columns.Add("ShiftLocationActiveStatus", typeof(bool));
                dataTSheet.Columns.Add("ShiftLocationNotes", typeof(string));
                dataTSheet.Columns.Add("ShiftID", typeof(int));
                dataTSheet.Columns.Add("ShiftCode", typeof(string));
                dataTSheet.Columns.Add("ShiftDescription", typeof(string));
                dataTSheet.Columns.Add("ShiftColor", typeof(int));
                dataTSheet.Columns.Add("IsOnCall", typeof(bool));
                dataTSheet.Columns.Add("Date", typeof(DateTime));
                // The shift times are held as DateTime columns, so each TimeSpan is turned into a
                // DateTime further down.
                dataTSheet.Columns.Add("ShiftStartTime", typeof(DateTime));
                dataTSheet.Columns.Add("ShiftEndTime", typeof(DateTime));
                dataTSheet.Columns.Add("PaidHours", typeof(double));
                dataTSheet.Columns.Add("PositionCode", typeof(string));
                dataTSheet.Columns.Add("Position", typeof(string));
                dataTSheet.Columns.Add("SkillCode", typeof(string));
                dataTSheet.Columns.Add("Skill", typeof(string));
                dataTSheet.Columns.Add("ReasonCode", typeof(string));
                dataTSheet.Columns.Add("Reason", typeof(string));
                dataTSheet.Columns.Add("RequiredCount", typeof(int));
                dataTSheet.Columns.Add("TotalBidCount", typeof(int));
                dataTSheet.Columns.Add("ApprovedBidCount", typeof(int));
                dataTSheet.Columns.Add("PendingBidCount", typeof(int));
                dataTSheet.Columns.Add("RejectedBidCount", typeof(int));
                dataTSheet.Columns.Add("StillNeededCount", typeof(int));
                dataTSheet.Columns.Add("Notes", typeof(string));

                foreach(ParentRecord parentRecord in records.Keys)
                {
                    DataRow row = dataTSheet.NewRow();
                    row["ID"] = parentRecord.ID;
                    row["OpenShiftAssignmentID"] = parentRecord.OpenShiftAssignmentID;
                    row["ShiftLocationID"] = parentRecord.ShiftLocationID;
                    row["ShiftLocationCode"] = parentRecord.ShiftLocationCode;
                    row["ShiftLocation"] = parentRecord.ShiftLocation;
                    row["ShiftLocationActiveStatus"] = parentRecord.ShiftLocationActiveStatus;
                    row["ShiftLocationNotes"] = parentRecord.ShiftLocationNotes;
                    row["ShiftID"] = parentRecord.ShiftID;
                    row["ShiftCode"] = parentRecord.ShiftCode;
                    row["ShiftDescription"] = parentRecord.ShiftDescription;
                    row["ShiftColor"] = parentRecord.ShiftColor;
                    row["IsOnCall"] = parentRecord.IsOnCall;
                    row["Date"] = parentRecord.Date;
                    // DateTime.MinValue plus the span keeps only the time part meaningful. A 07:30
                    // start becomes the earliest date at 07:30, and a span of a day or more, such
                    // as 26:00, spills onto the next day at 02:00.
                    row["ShiftStartTime"] = DateTime.MinValue.Add(parentRecord.ShiftStartTime);
                    row["ShiftEndTime"] = DateTime.MinValue.Add(parentRecord.ShiftEndTime);
                    row["PaidHours"] = parentRecord.PaidHours;
                    row["PositionCode"] = parentRecord.PositionCode;
                    row["Position"] = parentRecord.Position;
                    row["SkillCode"] = parentRecord.SkillCode;
                    row["Skill"] = parentRecord.Skill;
                    row["ReasonCode"] = parentRecord.ReasonCode;
                    row["Reason"] = parentRecord.Reason;
                    row["RequiredCount"] = parentRecord.RequiredCount;
                    row["TotalBidCount"] = parentRecord.TotalBidCount;
                    row["ApprovedBidCount"] = parentRecord.ApprovedBidCount;
                    row["PendingBidCount"] = parentRecord.PendingBidCount;
                    row["RejectedBidCount"] = parentRecord.RejectedBidCount;
                    row["StillNeededCount"] = parentRecord.StillNeededCount;
                    row["Notes"] = parentRecord.Notes;
                    dataTSheet.Rows.Add(row);
                }

                return dataTSheet;
            }

            public ParentRecord()
            {
            }
        }

        /// <summary>
        /// Child Data Record
        /// </summary>
        public class ChildRecord
        {
            public int ParentID = 0;
            public int EmployeeID = 0;
            public bool EmployeeIsActive = false;
            public string EmployeeCode = string.Empty;
            public string EmployeeName = string.Empty;
            public string EmployeeHomeLocation = string.Empty;
            public string TeamCode = string.Empty;
            public string Team = string.Empty;
            public OpenShiftAssignmentBid.StatusEnum BidStatus = OpenShiftAssignmentBid.StatusEnum.Pending;
            public DateTime BidDateTime = DateTime.MinValue;
            public string BidNotes = string.Empty;

            /// <summary>
            /// Walks every list in the dictionary's Values and writes all children into one flat
            /// table. A row is tied to its parent only through ParentID, so the order of these rows
            /// does not need to match the parent table.
            /// </summary>
            public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                // Create the Needs Data Table
                DataTable dataTSheet = new DataTable();
                dataTSheet.Columns.Add("ParentID", typeof(int));
                dataTSheet.Columns.Add("EmployeeID", typeof(int));
                dataTSheet.Columns.Add("EmployeeIsActive", typeof(bool));
                dataTSheet.Columns.Add("EmployeeCode", typeof(string));
                dataTSheet.Columns.Add("EmployeeName", typeof(string));
                dataTSheet.Columns.Add("EmployeeHomeLocation", typeof(string));
                dataTSheet.Columns.Add("TeamCode", typeof(string));
                dataTSheet.Columns.Add("Team", typeof(string));
                // BidStatus is a string column. It holds localized text rather than the enum
                // value.
                dataTSheet.Columns.Add("BidStatus", typeof(string));
                dataTSheet.Columns.Add("BidDateTime", typeof(DateTime));
                dataTSheet.Columns.Add("BidNotes", typeof(string));

                foreach(List<ChildRecord> childRecords in records.Values)
                {
                    foreach(ChildRecord childRecord in childRecords)
                    {
                        DataRow row = dataTSheet.NewRow();
                        row["ParentID"] = childRecord.ParentID;
                        row["EmployeeID"] = childRecord.EmployeeID;
                        row["EmployeeIsActive"] = childRecord.EmployeeIsActive;
                        row["EmployeeCode"] = childRecord.EmployeeCode;
                        row["EmployeeName"] = childRecord.EmployeeName;
                        row["EmployeeHomeLocation"] = childRecord.EmployeeHomeLocation;
                        row["TeamCode"] = childRecord.TeamCode;
                        row["Team"] = childRecord.Team;

                        // Only Approved, Pending and Rejected are mapped. Any other status leaves
                        // the cell at its DataRow default of DBNull.
                        switch(childRecord.BidStatus)
                        {
                            case OpenShiftAssignmentBid.StatusEnum.Approved:
                                row["BidStatus"] = Localizer.Localize("Approved");
                                break;
                            case OpenShiftAssignmentBid.StatusEnum.Pending:
                                row["BidStatus"] = Localizer.Localize("Pending");
                                break;
                            case OpenShiftAssignmentBid.StatusEnum.Rejected:
                                row["BidStatus"] = Localizer.Localize("Rejected");
                                break;
                        }

                        row["BidDateTime"] = childRecord.BidDateTime;
                        row["BidNotes"] = childRecord.BidNotes;
                        dataTSheet.Rows.Add(row);
                    }
                }

                return dataTSheet;
            }

            public ChildRecord()
            {
            }
        }

        /// <summary>
        /// Pre-increments the caller's counter through ref, so a counter at 0 gives this record ID
        /// 1 and leaves the caller holding 1. The shift argument is the master-data copy, which
        /// supplies the location, code, description and colour.
        /// </summary>
        private ParentRecord CreateParentRecord(OpenShiftAssignment openShiftAssignment, Shift shift, ref int currentID)
        {
            ParentRecord parentRecord = new ParentRecord();
            parentRecord.ID = ++currentID;
            parentRecord.OpenShiftAssignmentID = openShiftAssignment.ID;
            parentRecord.ShiftLocationID = shift.Location.ID;
            parentRecord.ShiftLocationCode = shift.Location.Code;
            parentRecord.ShiftLocation = shift.Location.Description;
            parentRecord.ShiftLocationActiveStatus = shift.Location.IsActive;
            parentRecord.ShiftLocationNotes = shift.Location.Notes;
            parentRecord.ShiftID = shift.ID;
            parentRecord.ShiftCode = shift.Code;
            parentRecord.ShiftDescription = shift.Description;
            parentRecord.ShiftColor = shift.BackgroundColorValue;
            parentRecord.IsOnCall = openShiftAssignment.IsOnCall;
            parentRecord.Date = openShiftAssignment.Date;
            parentRecord.ShiftStartTime = openShiftAssignment.StartTime;
            parentRecord.ShiftEndTime = openShiftAssignment.EndTime;
            // On-call assignments report their paid on-call duration, others their paid duration,
            // and either is converted to hours by Formatter.DurationToHours.
            parentRecord.PaidHours = Formatter.DurationToHours(openShiftAssignment.IsOnCall ? openShiftAssignment.PaidOnCallDuration : openShiftAssignment.PaidDuration);
            parentRecord.PositionCode = openShiftAssignment.Position.ShortDescription;
            parentRecord.Position = openShiftAssignment.Position.Description;
            parentRecord.SkillCode = openShiftAssignment.Skill.ShortDescription;
            parentRecord.Skill = openShiftAssignment.Skill.Description;
            parentRecord.ReasonCode = openShiftAssignment.AssignmentReason.ShortDescription; ;
            parentRecord.Reason = openShiftAssignment.AssignmentReason.Description;
            parentRecord.RequiredCount = (int)openShiftAssignment.RequiredCount;
            // The call without an argument gives the total bid count. The next three calls count
            // only bids with the given status.
            parentRecord.TotalBidCount = openShiftAssignment.CalculateBidCount();
            parentRecord.ApprovedBidCount = openShiftAssignment.CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Approved);
            parentRecord.PendingBidCount = openShiftAssignment.CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Pending);
            parentRecord.RejectedBidCount = openShiftAssignment.CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Rejected);
            parentRecord.StillNeededCount = openShiftAssignment.CalculateStillNeededCount();
            parentRecord.Notes = openShiftAssignment.Notes;

            return parentRecord;
        }

        /// <summary>
        /// parentID must be the ID just given to the matching ParentRecord. Otherwise the rows will
        /// not join under the relation built in GenerateReportDataSet.
        /// </summary>
        private List<ChildRecord> CreateChildRecords(int parentID, OpenShiftAssignment openShiftAssignment, Dictionary<int, Employee> employees)
        {
            List<ChildRecord> childRecords = new List<ChildRecord>();

            foreach(OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignment.OpenShiftAssignmentBids)
            {
                ChildRecord childRecord = new ChildRecord();
                // Employee details come from the master dictionary, keyed by the bid's employee
                // ID. An ID missing from that dictionary raises KeyNotFoundException and ends the
                // whole report run.
                Employee employee = employees[openShiftAssignmentBid.Employee.ID];
                childRecord.ParentID = parentID;
                childRecord.EmployeeID = employee.ID;
                childRecord.EmployeeIsActive = employee.IsActive;
                childRecord.EmployeeCode = employee.Code;
                childRecord.EmployeeName = employee.Name;
                childRecord.EmployeeHomeLocation = employee.HomeLocationDescription;
                childRecord.TeamCode = employee.Team.ShortDescription;
                childRecord.Team = employee.Team.Description;
                childRecord.BidStatus = openShiftAssignmentBid.Status;
                childRecord.BidDateTime = openShiftAssignmentBid.DateCreated;
                childRecord.BidNotes = openShiftAssignmentBid.Notes;
                childRecords.Add(childRecord);
            }

            // Sort the Child Records by Date Submitted, Oldest to Newest
            childRecords.Sort(delegate(ChildRecord record1, ChildRecord record2) { return record1.BidDateTime.CompareTo(record2.BidDateTime); });

            // The list comes back oldest bid first. List.Sort is not stable, so bids with the same
            // DateCreated may come out in either order.
            return childRecords;
        }

        /// <summary>
        /// Fills the dictionary first and then builds both tables from it. The parent table is
        /// added before the child table, and the relation is added last, once both tables hold
        /// their rows.
        /// </summary>
        public DataSet GenerateReportDataSet(Session session, DateTime startDate, DateTime endDate)
        {
            Dictionary<ParentRecord, List<ChildRecord>> records = new Dictionary<ParentRecord, List<ChildRecord>>();
            GenerateReportData(session, startDate, endDate, ref records);

            DataTable parentTable = ParentRecord.GenerateDataTable(records);
            DataTable childTable = ChildRecord.GenerateDataTable(records);

            DataSet dataSet = new DataSet();
            dataSet.Tables.AddRange(new DataTable[] { parentTable, childTable });
            // Adding the relation this way also creates constraints. Parent IDs must be unique,
            // and every child ParentID must appear among them, or Add throws. The counter in
            // GenerateReportData keeps both rules for a fresh dictionary.
            dataSet.Relations.Add("ParentToChild", parentTable.Columns["ID"], childTable.Columns["ParentID"]);

            return dataSet;
        }

        /// <summary>
        /// The dictionary must not be null. The method only adds to it and never clears it. IDs
        /// restart at 1 on each call, so a dictionary that already holds records from an earlier
        /// call would end up with duplicate parent IDs.
        /// </summary>
        public void GenerateReportData(Session session, DateTime startDate, DateTime endDate, ref Dictionary<ParentRecord, List<ChildRecord>> records)
        {
            int currentRecordID = 0;

            // Load Master Data
            Dictionary<int, Employee> employees = session.EmployeeDataManager.ReadEmployeeDictionary();
            // Both master dictionaries are loaded once per run. The loops below look up shifts and
            // employees by ID here instead of using the objects attached to each assignment or
            // bid.
            Dictionary<int, Shift> shifts = session.ShiftDataManager.ReadShiftDictionary();

            // Create the DateRange
            DateRange dateRange = new DateRange(startDate, endDate);

            // Create the PayData helper
            PayData payDataHelper = new PayData(session, dateRange);

            // Obtain all the OpenShiftAssignments
            List<OpenShiftAssignment> openShiftAssignments = payDataHelper.GetOpenShiftAssignments(dateRange);
            foreach(OpenShiftAssignment openShiftAssignment in openShiftAssignments)
            {
                // The indexer throws KeyNotFoundException if the assignment's shift ID is not in
                // the master dictionary.
                Shift shift = shifts[openShiftAssignment.Shift.ID];

                // C# evaluates arguments left to right, so CreateParentRecord raises
                // currentRecordID before CreateChildRecords reads it. The first assignment's
                // parent and children both get 1, and the second's get 2.
                records.Add(
                    CreateParentRecord(openShiftAssignment, shift, ref currentRecordID),
                    CreateChildRecords(currentRecordID, openShiftAssignment, employees)
                );
            }
        }
    }
}
