/*
 * Builds a time-sheet report for a date range, with parent records per employee and per shift or
 * time-off reason, and one child record per parent per day. GenerateReportData reads pay data for
 * every employee and day. The three GetTotal methods turn that data into maps of employee → shift
 * or reason ID → day → hours. CreateParentRecord and CreateChildRecords then turn each map entry
 * into records linked by a running ID that all calls share. Hour totals and pending punch-outs are
 * filled in only after every record exists, and GenerateReportDataSet flattens the records into
 * two DataTables related by that ID.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Data.Common;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.Exceptions;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessRules;
using PayDataDaily = TORSATRA.SnapSchedule.SDK.BusinessRules.PayData.PayDataDaily;
using PayDataType = TORSATRA.SnapSchedule.SDK.BusinessRules.PayData.PayDataType;

namespace TORSATRA.SnapSchedule.SDK.ReportExtensions
{
    /// <summary>
    /// Has no fields; each call works only on its own locals and arguments, so one instance can
    /// serve several reports in turn.
    /// </summary>
    public class TimeSheetExtension
    {
        #region Inner Classes

        /// <summary>
        /// A pair of hour values; they are hours as produced by Formatter.DurationToHours or, for
        /// time off, a duration divided by 60.
        /// </summary>
        public class HoursType
        {
            public double Planned = 0;
            public double Recorded = 0;
        }

        public class ParentRecord
        {
            /// <summary>
            /// Values start at 1 and run in declaration order; GenerateReportData walks them with
            /// Enum.GetValues, which yields them in that order.
            /// </summary>
            public enum RecordTypeEnum
            {
                ShiftWorkHours = 1,
                OnCallHours,
                PaidTimeOffHours,
                UnpaidTimeOffHours
            }
            /// <summary>
            /// Unique within one GenerateReportData run, taken from the shared counter;
            /// ChildRecord.ParentID points back to it and the DataSet relation is keyed on it.
            /// </summary>
            public int ID = 0;

            #region Employee Fields
            public int EmployeeID = 0;
            public bool EmployeeIsActive = false;
            public string EmployeeName = string.Empty;
            public string EmployeeCode = string.Empty;
            public string PositionDescription = string.Empty;
            public string TeamDescription = string.Empty;
            public string EmployeeHomeLocation = string.Empty;
            #endregion

            #region Record Fields

            public ParentRecord.RecordTypeEnum RecordType = ParentRecord.RecordTypeEnum.ShiftWorkHours;
            public string Code = string.Empty;
            public string Description = string.Empty;
            /// <summary>
            /// Sum of this record's child hours, added in the last loop of GenerateReportData;
            /// stays 0 until that loop runs.
            /// </summary>
            public HoursType TotalHours = new HoursType();

            #endregion

            #region Exception Handling
            /// <summary>
            /// True when any day of this record has a punch not yet punched out; only
            /// ShiftWorkHours records get it set.
            /// </summary>
            public bool PunchOutPending = false;
            #endregion

            /// <summary>
            /// Writes one row per dictionary key and ignores the child lists; RecordType is stored
            /// as the enum name, e.g. "OnCallHours" rather than 2.
            /// </summary>
            public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                DataTable table = new DataTable();

                table.Columns.Add("ID", typeof(int));
                table.Columns.Add("EmployeeID", typeof(int));
                table.Columns.Add("EmployeeIsActive", typeof(bool));
                table.Columns.Add("EmployeeName", typeof(string));
                table.Columns.Add("EmployeeCode", typeof(string));
                table.Columns.Add("PositionDescription", typeof(string));
                table.Columns.Add("TeamDescription", typeof(string));
                table.Columns.Add("EmployeeHomeLocation", typeof(string));
                table.Columns.Add("RecordType", typeof(string));
                table.Columns.Add("Code", typeof(string));
                table.Columns.Add("Description", typeof(string));
                table.Columns.Add("TotalHoursPlanned", typeof(double));
                table.Columns.Add("TotalHoursRecorded", typeof(double));
                table.Columns.Add("PunchOutPending", typeof(bool));

                foreach (ParentRecord record in records.Keys)
                {
                    DataRow row = table.NewRow();
                    row["ID"] = record.ID;
                    row["EmployeeID"] = record.EmployeeID;
                    row["EmployeeIsActive"] = record.EmployeeIsActive;
                    row["EmployeeName"] = record.EmployeeName;
                    row["EmployeeCode"] = record.EmployeeCode;
                    row["PositionDescription"] = record.PositionDescription;
                    row["TeamDescription"] = record.TeamDescription;
                    row["EmployeeHomeLocation"] = record.EmployeeHomeLocation; ;
                    row["RecordType"] = Enum.GetName(typeof(ParentRecord.RecordTypeEnum), record.RecordType);
                    row["Code"] = record.Code;
                    row["Description"] = record.Description;
                    row["TotalHoursPlanned"] = record.TotalHours.Planned;
                    row["TotalHoursRecorded"] = record.TotalHours.Recorded;
                    row["PunchOutPending"] = record.PunchOutPending;
                    table.Rows.Add(row);
                }

                return table;
            }
        }

        /// <summary>
        /// One day of one parent record; every parent gets one for each day of the range, even with
        /// zero hours.
        /// </summary>
        public class ChildRecord
        {
            #region Record Info

            /// <summary>
            /// Equals the ID of the parent it was created with.
            /// </summary>
            public int ParentID;
            public DateTime Date = DateTime.MinValue;
            public HoursType Hours = new HoursType();
            #endregion

            #region Exception Handling
            public bool PunchOutPending = false;
            #endregion

            /// <summary>
            /// Flattens every child list of the dictionary into one table, so 10 parents over a
            /// 7-day range give 70 rows.
            /// </summary>
            public static DataTable GenerateDataTable(Dictionary<ParentRecord, List<ChildRecord>> records)
            {
                DataTable table = new DataTable();

                table.Columns.Add("ParentID", typeof(int));
                table.Columns.Add("Date", typeof(DateTime));
                table.Columns.Add("HoursPlanned", typeof(double));
                table.Columns.Add("HoursRecorded", typeof(double));
                table.Columns.Add("PunchOutPending", typeof(bool));

                foreach (List<ChildRecord> childRecords in records.Values)
                {
                    foreach (ChildRecord record in childRecords)
                    {
                        DataRow row = table.NewRow();
                        row["ParentID"] = record.ParentID;
                        row["Date"] = record.Date;
                        row["HoursPlanned"] = record.Hours.Planned;
                        row["HoursRecorded"] = record.Hours.Recorded;
                        row["PunchOutPending"] = record.PunchOutPending;
                        table.Rows.Add(row);
                    }
                }

                return table;
            }
        }

        /// <summary>
        /// One planned assignment or one punch on one day, gathered into a single list so both
        /// kinds can be summed by shift in one loop.
        /// </summary>
        private class ShiftWorkInfo
        {
            public int ShiftID;
            public DateTime Date = DateTime.MinValue;
            public double Hours;
            public bool PunchOutPending;
            public PayDataType payDataType;

            public ShiftWorkInfo(int shiftID, DateTime date, PayDataType payDataType, double hours, bool punchOutPending)
            {
                this.ShiftID = shiftID;
                this.Date = date;
                this.payDataType = payDataType;
                this.Hours = hours;
                this.PunchOutPending = punchOutPending;
            }
        }

        #endregion

        #region Private Methods

        #region Record Generation

        /// <summary>
        /// currentID is pre-incremented by reference, so the first record of a run gets 1 and the
        /// caller sees the new value as soon as this returns.
        /// </summary>
        private ParentRecord CreateParentRecord(Employee employee, Shift shift, TimeOffReason timeOffReason, ParentRecord.RecordTypeEnum recordType, ref int currentID)
        {
            ParentRecord record = new ParentRecord();
            record.ID = ++currentID;
            record.EmployeeID = employee.ID;
            record.EmployeeIsActive = employee.IsActive;
            record.EmployeeCode = employee.Code;
            record.EmployeeName = employee.Name;
            record.PositionDescription = employee.Position.Description;
            record.TeamDescription = employee.Team.Description;
            record.EmployeeHomeLocation = employee.HomeLocationDescription;

            record.RecordType = recordType;
            record.TotalHours.Planned = 0;
            record.TotalHours.Recorded = 0;

            record.PunchOutPending = false;

            // Only one of shift and timeOffReason is read, chosen by recordType, so the other may
            // be null; the employee's Position and Team are read in every case.
            if (recordType == ParentRecord.RecordTypeEnum.PaidTimeOffHours || recordType == ParentRecord.RecordTypeEnum.UnpaidTimeOffHours)
            {
                record.Code = timeOffReason.Code;
                record.Description = timeOffReason.Description;
            }
            else
            {
                record.Code = shift.Code;
                record.Description = shift.Description;
            }

            return record;
        }

        /// <summary>
        /// Makes a zero-hour record for every day from startDate to endDate inclusive, then copies
        /// in the given hours; days absent from hours stay 0. Every date in hours must be one of
        /// those days, or the indexer throws KeyNotFoundException.
        /// </summary>
        private List<ChildRecord> CreateChildRecords(int parentID, Dictionary<DateTime, HoursType> hours, DateTime startDate, DateTime endDate)
        {
            Dictionary<DateTime, ChildRecord> records = new Dictionary<DateTime, ChildRecord>();
            // Steps by whole days from startDate and keeps its time of day, so the keys match the
            // ones GenerateReportData used for the pay data.
            for (DateTime currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
            {
                ChildRecord record = new ChildRecord();
                record.ParentID = parentID;
                record.Date = currentDate;

                record.Hours.Planned = 0;
                record.Hours.Recorded = 0;

                records.Add(currentDate, record);
            }

            foreach (DateTime currentDate in hours.Keys)
            {
                records[currentDate].Hours.Planned = hours[currentDate].Planned;
                records[currentDate].Hours.Recorded = hours[currentDate].Recorded;
            }

            return new List<ChildRecord>(records.Values);
        }

        /// <summary>
        /// Maps employee → time-off reason ID → day → hours from the planned paid and unpaid
        /// schedules; every employee in the pay data gets an entry, even if it stays empty.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>> GetTotalTimeOffHours(Dictionary<int, Dictionary<DateTime, PayDataDaily>> dailyPayData)
        {
            Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>> timeOff = new Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>>();

            foreach (int employeeID in dailyPayData.Keys)
            {
                if (!timeOff.ContainsKey(employeeID))
                {
                    timeOff.Add(employeeID, new Dictionary<int, Dictionary<DateTime, HoursType>>());
                }

                foreach (DateTime currentDate in dailyPayData[employeeID].Keys)
                {
                    PayDataDaily currentDailyPayData = dailyPayData[employeeID][currentDate];
                    List<TimeOffSchedule> schedules = new List<TimeOffSchedule>();
                    schedules.AddRange(currentDailyPayData.Planned.PaidTimeOffSchedules);
                    schedules.AddRange(currentDailyPayData.Planned.UnpaidTimeOffSchedules);

                    foreach (TimeOffSchedule schedule in schedules)
                    {
                        // On a reason's first appearance for an employee, a zero entry is made for
                        // every day of that employee's data, so the indexing below and the later
                        // per-day reads always find a key.
                        if (!timeOff[employeeID].ContainsKey(schedule.TimeOffReason.ID))
                        {
                            timeOff[employeeID].Add(schedule.TimeOffReason.ID, new Dictionary<DateTime, HoursType>());

                            foreach (DateTime currentTimeOffDate in dailyPayData[employeeID].Keys)
                            {
                                timeOff[employeeID][schedule.TimeOffReason.ID].Add(currentTimeOffDate, new HoursType());
                            }
                        }

                        // The cast keeps the fraction, so an EffectiveDuration of 90 adds 1.5.
                        // Several schedules with the same reason on the same day add up.
                        timeOff[employeeID][schedule.TimeOffReason.ID][currentDate].Planned += ((double)schedule.EffectiveDuration / 60);
                        // Time off has no recorded source here, so Recorded is reset to the
                        // running planned sum after each addition.
                        timeOff[employeeID][schedule.TimeOffReason.ID][currentDate].Recorded = timeOff[employeeID][schedule.TimeOffReason.ID][currentDate].Planned;
                    }
                }
            }

            return timeOff;
        }

        /// <summary>
        /// Same map shape as the time-off totals, keyed by shift ID. Planned hours come from each
        /// work shift assignment's PaidDuration, and recorded hours come from each punch's
        /// CalculateWorkDuration.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>> GetTotalShiftWorkHours(Dictionary<int, Dictionary<DateTime, PayDataDaily>> dailyPayData)
        {
            Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>> shiftWorkHours = new Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>>();

            foreach (int employeeID in dailyPayData.Keys)
            {
                if (!shiftWorkHours.ContainsKey(employeeID))
                {
                    shiftWorkHours.Add(employeeID, new Dictionary<int, Dictionary<DateTime, HoursType>>());
                }

                foreach (DateTime currentDate in dailyPayData[employeeID].Keys)
                {
                    PayDataDaily currentDailyPayData = dailyPayData[employeeID][currentDate];
                    List<ShiftWorkInfo> workShifts = new List<ShiftWorkInfo>();

                    foreach (ShiftAssignment assignment in currentDailyPayData.Planned.AssociatedWorkShiftAssignments)
                    {
                        ShiftWorkInfo info = new ShiftWorkInfo(assignment.Shift.ID, currentDate, PayDataType.Planned, Formatter.DurationToHours(assignment.PaidDuration), false);
                        workShifts.Add(info);
                    }

                    foreach (Punch punch in currentDailyPayData.Recorded.AssociatedPunches)
                    {
                        ShiftWorkInfo info = new ShiftWorkInfo(punch.Shift.ID, currentDate, PayDataType.Recorded, Formatter.DurationToHours(punch.CalculateWorkDuration()), (!punch.IsPunchedOut));
                        workShifts.Add(info);
                    }

                    // Planned and recorded entries share one pass, so a shift that was only
                    // punched, or only assigned, still gets its full set of days.
                    foreach (ShiftWorkInfo info in workShifts)
                    {
                        if (!shiftWorkHours[employeeID].ContainsKey(info.ShiftID))
                        {
                            shiftWorkHours[employeeID].Add(info.ShiftID, new Dictionary<DateTime, HoursType>());

                            foreach (DateTime currentSwingDate in dailyPayData[employeeID].Keys)
                            {
                                shiftWorkHours[employeeID][info.ShiftID].Add(currentSwingDate, new HoursType());
                            }
                        }

                        if (info.payDataType == PayDataType.Planned)
                        {
                            // Hours add up, so two assignments or two punches for the same shift
                            // on one day (a split shift) both count.
                            shiftWorkHours[employeeID][info.ShiftID][info.Date].Planned += info.Hours;
                        }
                        else
                        {
                            shiftWorkHours[employeeID][info.ShiftID][info.Date].Recorded += info.Hours;
                        }
                    }
                }
            }

            return shiftWorkHours;
        }

        /// <summary>
        /// Sums the PaidOnCallDuration of planned on-call assignments per employee, shift and day;
        /// no punch data is read for on-call, so Recorded copies Planned.
        /// </summary>
        private static Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>> GetTotalOnCallHours(Dictionary<int, Dictionary<DateTime, PayDataDaily>> dailyPayData)
        {
            Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>> onCallHours = new Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>>();

            foreach (int employeeID in dailyPayData.Keys)
            {
                if (!onCallHours.ContainsKey(employeeID))
                {
                    onCallHours.Add(employeeID, new Dictionary<int, Dictionary<DateTime, HoursType>>());
                }

                foreach (DateTime currentDate in dailyPayData[employeeID].Keys)
                {
                    PayDataDaily currentDailyPayData = dailyPayData[employeeID][currentDate];

                    foreach (ShiftAssignment assignment in currentDailyPayData.Planned.AssociatedOnCallShiftAssignments)
                    {
                        int shiftID = assignment.Shift.ID;
                        if (!onCallHours[employeeID].ContainsKey(shiftID))
                        {
                            onCallHours[employeeID].Add(shiftID, new Dictionary<DateTime, HoursType>());

                            foreach (DateTime currentOnCallDate in dailyPayData[employeeID].Keys)
                            {
                                onCallHours[employeeID][shiftID].Add(currentOnCallDate, new HoursType());
                            }
                        }

                        onCallHours[employeeID][shiftID][currentDate].Planned += Formatter.DurationToHours(assignment.PaidOnCallDuration);
                        onCallHours[employeeID][shiftID][currentDate].Recorded = onCallHours[employeeID][shiftID][currentDate].Planned;
                    }
                }
            }

            return onCallHours;
        }
        #endregion
        #endregion

        #region Public Methods

        /// <summary>
        /// Fills a fresh, empty dictionary, so parent IDs in the table are unique, then builds both
        /// tables and relates them.
        /// </summary>
        public DataSet GenerateReportDataSet(Session session, DateTime startDate, DateTime endDate)
        {
            Dictionary<ParentRecord, List<ChildRecord>> records = new Dictionary<ParentRecord, List<ChildRecord>>();

            GenerateReportData(session, startDate, endDate, ref records);

            DataTable parentTable = ParentRecord.GenerateDataTable(records);
            DataTable childTable = ChildRecord.GenerateDataTable(records);

            DataSet dataSet = new DataSet();
            dataSet.Tables.AddRange(new DataTable[] { parentTable, childTable });
            // This Relations.Add overload also creates a unique constraint on the parent ID and a
            // foreign key on ParentID; both tables must already be in the DataSet, so it comes
            // after AddRange.
            dataSet.Relations.Add("ParentToChild", parentTable.Columns["ID"], childTable.Columns["ParentID"]);

            return dataSet;
        }

        /// <summary>
        /// Adds to records and does not clear it. IDs restart at 1 on each call. Keys are
        /// ParentRecord instances, which have no equality override, so every new record is a
        /// distinct key.
        /// </summary>
        public void GenerateReportData(Session session, DateTime startDate, DateTime endDate, ref Dictionary<ParentRecord, List<ChildRecord>> records)
        {
            #region Setup Variables

            int currentID = 0;

            session.BusinessInformationDataManager.ReadBusinessInformation();
            
            Dictionary<int, Employee> employees = session.EmployeeDataManager.ReadEmployeeDictionary();
            Dictionary<int, Shift> shifts = session.ShiftDataManager.ReadShiftDictionary();
            Dictionary<int, TimeOffReason> timeOffReasons = session.TimeOffReasonDataManager.ReadTimeOffReasonDictionary();
            Dictionary<int, Dictionary<DateTime, PayDataDaily>> dailyPayData = new Dictionary<int, Dictionary<DateTime, PayDataDaily>> ();
            // One reader covers the whole range and is asked for each employee and day below.
            PayData payDataReader = new PayData(session, new DateRange(startDate, endDate));

            // If startDate is after endDate, no days run and employees get no pay-data entry. The
            // totals are then empty, and only placeholder records with no children are made.
            foreach (int employeeID in employees.Keys)
            {
                for (DateTime currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
                {
                    if (!dailyPayData.ContainsKey(employeeID))
                    {
                        dailyPayData.Add(employeeID, new Dictionary<DateTime, PayDataDaily>());
                    }

                    dailyPayData[employeeID].Add(currentDate, payDataReader.GetPayDataDaily(employeeID, currentDate));
                }
            }

            #endregion

            // Each map has every day of the range under each shift or reason, so later per-day
            // lookups find their keys.
            Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>> shiftWorkHours = GetTotalShiftWorkHours(dailyPayData);
            Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>> onCallHours = GetTotalOnCallHours(dailyPayData);
            Dictionary<int, Dictionary<int, Dictionary<DateTime, HoursType>>> timeOff = GetTotalTimeOffHours(dailyPayData);

            foreach (Employee employee in employees.Values)
            {
                // One zero-hour placeholder per record type, built from default Shift and
                // TimeOffReason objects, so every employee appears under all four types even with
                // no hours; the first employee's placeholders get IDs 1 to 4.
                foreach (ParentRecord.RecordTypeEnum recordType in Enum.GetValues(typeof(ParentRecord.RecordTypeEnum)))
                {
                    // Arguments are evaluated left to right, so CreateParentRecord has already
                    // incremented currentID when CreateChildRecords reads it, and the children's
                    // ParentID equals the parent's ID.
                    records.Add(CreateParentRecord(employee, new Shift(), new TimeOffReason(), recordType, ref currentID), CreateChildRecords(currentID, new Dictionary<DateTime, HoursType>(), startDate, endDate));
                }

                // False only for an empty range, since each total map holds every employee that
                // appears in the pay data.
                if (shiftWorkHours.ContainsKey(employee.ID))
                {
                    foreach (int shiftID in shiftWorkHours[employee.ID].Keys)
                    {
                        // shifts must contain every shift ID found in the pay data, or this lookup
                        // throws KeyNotFoundException.
                        records.Add(CreateParentRecord(employee, shifts[shiftID], null, ParentRecord.RecordTypeEnum.ShiftWorkHours, ref currentID), CreateChildRecords(currentID, shiftWorkHours[employee.ID][shiftID], startDate, endDate));
                    }
                }

                if (onCallHours.ContainsKey(employee.ID))
                {
                    foreach (int shiftID in onCallHours[employee.ID].Keys)
                    {
                        records.Add(CreateParentRecord(employee, shifts[shiftID], null, ParentRecord.RecordTypeEnum.OnCallHours, ref currentID), CreateChildRecords(currentID, onCallHours[employee.ID][shiftID], startDate, endDate));
                    }
                }

                if (timeOff.ContainsKey(employee.ID))
                {
                    foreach (int timeOffReasonID in timeOff[employee.ID].Keys)
                    {
                        // The reason's IsPaid flag, not the schedule list it came from, picks the
                        // paid or unpaid type.
                        ParentRecord.RecordTypeEnum recordType = (timeOffReasons[timeOffReasonID].IsPaid) ? ParentRecord.RecordTypeEnum.PaidTimeOffHours : ParentRecord.RecordTypeEnum.UnpaidTimeOffHours;
                        records.Add(CreateParentRecord(employee, null, timeOffReasons[timeOffReasonID], recordType, ref currentID), CreateChildRecords(currentID, timeOff[employee.ID][timeOffReasonID], startDate, endDate));
                    }
                }
            }

            // Totals are summed from the child rows only after all records exist, so placeholders
            // stay 0 and daily hours of 8, 0 and 4 give a total of 12.
            foreach (ParentRecord parentRecord in records.Keys)
            {
                foreach (ChildRecord childRecord in records[parentRecord])
                {
                    parentRecord.TotalHours.Planned += childRecord.Hours.Planned;
                    parentRecord.TotalHours.Recorded += childRecord.Hours.Recorded;

                    if (parentRecord.RecordType == ParentRecord.RecordTypeEnum.ShiftWorkHours)
                    {
                        // Checks every punch the employee has on that day, not only those for this
                        // record's shift, so all of that employee's ShiftWorkHours records for the
                        // day are flagged, placeholder included.
                        foreach (Punch punch in dailyPayData[parentRecord.EmployeeID][childRecord.Date].Recorded.AssociatedPunches)
                        {
                            if (!punch.IsPunchedOut)
                            {
                                childRecord.PunchOutPending = true;
                                parentRecord.PunchOutPending = true;
                                // One open punch is enough to flag the day.
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
