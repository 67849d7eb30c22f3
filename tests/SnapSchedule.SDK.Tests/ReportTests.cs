/*
 * Checks five report extensions against the week ScheduleBuilder.Build saves into a new schedule
 * file named plan.sdf, comparing row values with figures worked out by hand. Each test opens its
 * own TestFiles and Session in using blocks and builds the week. Some tests then add data. Each
 * test generates a report over Monday through Sunday and reads rows from the first DataTable or
 * from its ParentToChild child rows. The Single, Hours and Money helpers find rows and compare
 * values with tolerances, so a missing or repeated row fails at the lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessRules;
using TORSATRA.SnapSchedule.SDK.ReportExtensions;
using Xunit;

namespace SnapSchedule.SDK.Tests
{
    /// <summary>
    /// Each report over the week ScheduleBuilder makes (Mon 2026-01-05 .. Sun 2026-01-11), with the
    /// expected hours and costs worked out by hand from that data.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Taken from ScheduleBuilder so the report ranges and date filters line up with the dates
        /// the builder saved.
        /// </summary>
        private static readonly DateTime Monday = ScheduleBuilder.Monday;
        /// <summary>
        /// Six days after Monday; each report here is asked for Monday..Sunday, and the time sheet
        /// returns seven day rows for that range.
        /// </summary>
        private static readonly DateTime Sunday = Monday.AddDays(6);

        /// <summary>
        /// Collects every matching row and hands the list to Assert.Single, which fails on zero or
        /// several, so a report that drops or repeats a row fails here. It takes a plain
        /// IEnumerable so both a DataRowCollection and a DataRow[] of child rows work, with foreach
        /// casting each item to DataRow.
        /// </summary>
        private static DataRow Single(IEnumerable rows, Func<DataRow, bool> match)
        {
            List<DataRow> found = new List<DataRow>();
            foreach (DataRow row in rows)
            {
                if (match(row))
                {
                    found.Add(row);
                }
            }
            return Assert.Single(found);
        }

        private static void Hours(double expected, DataRow row, string column)
        {
            // Six decimal places absorb floating error in values such as 490 / 60 = 8.1666…; the
            // unboxing cast needs the column to hold a double.
            Assert.Equal(expected, (double)row[column], 6);
        }

        private static void Money(decimal expected, DataRow row, string column)
        {
            // Rounding to cents first lets a computed cost such as 164.999… still equal 165; the
            // cast needs a decimal column.
            Assert.Equal(expected, Math.Round((decimal)row[column], 2));
        }

        [Fact]
        public void LaborCostPlannedWeekAndRecordedDay()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                BuiltSchedule b = ScheduleBuilder.Build(session);
                LaborCostExtension report = new LaborCostExtension();

                // Alice at 20/h: Mon DAY 7.5h, Tue LONG 10h of which 2h over the 8h daily limit
                // (paid 20 + 0.5 x 20 = 30/h), Fri vacation 8h paid.
                DataTable week = report.GenerateReportDataSet(session, PayData.PayDataType.Planned, Monday, Sunday, true).Tables[0];
                // With the final flag true, rows are matched by ID alone, so Alice must have
                // exactly one row for the week; the later call with false is matched by ID and
                // Date.
                DataRow alice = Single(week.Rows, r => (int)r["ID"] == b.Alice.ID);
                // Monday DAY and Tuesday LONG; Friday's time off is not counted as a shift.
                Assert.Equal(2, alice["AssignedShifts"]);
                // 7.5 + 8 = 15.5: LONG's 10 paid hours split into 8 regular and 2 past the
                // 480-minute daily limit. The week's 17.5h stays below the 40h period limit, so
                // all overtime is daily.
                Hours(15.5, alice, "RegularWorkHours");
                Hours(2, alice, "DailyLimitOvertimeHours");
                Hours(2, alice, "TotalOvertimeHours");
                Hours(17.5, alice, "TotalWorkHours");
                Hours(8, alice, "PaidTimeOffHours");
                // 15.5 x 20 = 310 and 2 x 20 x 1.5 = 60, so work costs 370. Vacation is 8 x 20 =
                // 160, and the total is 370 + 160 = 530.
                Money(310m, alice, "RegularWorkAtRegularRateCost");
                Money(60m, alice, "OvertimeWorkLaborCost");
                Money(370m, alice, "TotalWorkLaborCost");
                Money(160m, alice, "PaidTimeOffCost");
                Money(530m, alice, "TotalCost");
                // Bob at 18/h: two NIGHT shifts of 8h, each with a 2/h night premium over 8h.
                DataRow bob = Single(week.Rows, r => (int)r["ID"] == b.Bob.ID);
                // 16 x 18 = 288; the premium adds 16 x 2 = 32, giving 320. There is no overtime
                // since each night is exactly 8h.
                Hours(16, bob, "RegularWorkHours");
                Money(288m, bob, "RegularWorkAtRegularRateCost");
                Money(32m, bob, "RegularWorkShiftPremiumCost");
                Money(320m, bob, "TotalCost");

                // Recorded Monday: Alice punched 490 minutes, 10 of them past the daily limit.
                DataTable days = report.GenerateReportDataSet(session, PayData.PayDataType.Recorded, Monday, Sunday, false).Tables[0];
                // Recorded hours come from the 08:55-17:05 punch, not the shift's 7.5 paid hours,
                // so 480 minutes are regular and 10 are overtime.
                DataRow aliceMonday = Single(days.Rows, r => (int)r["ID"] == b.Alice.ID && (DateTime)r["Date"] == Monday);
                Assert.Equal(1, aliceMonday["AssignedShifts"]);
                Hours(8, aliceMonday, "RegularWorkHours");
                Hours(10 / 60.0, aliceMonday, "TotalOvertimeHours");
                // 8 x 20 = 160; 10/60 x 20 x 1.5 = 5; 160 + 5 = 165.
                Money(160m, aliceMonday, "RegularWorkLaborCost");
                Money(5m, aliceMonday, "OvertimeWorkLaborCost");
                Money(165m, aliceMonday, "TotalCost");
            }
        }

        /// <summary>
        /// Adds an approved bid from Bob to the Thursday open shift and saves the open shift again,
        /// so the bid counts have something to count.
        /// </summary>
        [Fact]
        public void OpenShiftAssignmentRowsCountBidsAndPaidHours()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                BuiltSchedule b = ScheduleBuilder.Build(session);
                OpenShiftAssignmentBid bid = new OpenShiftAssignmentBid(b.Bob);
                bid.Status = OpenShiftAssignmentBid.StatusEnum.Approved;
                b.OpenThursday.OpenShiftAssignmentBids.Add(bid);
                Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(b.OpenThursday));

                // One parent row per open shift in the range, with its bids as child rows under
                // the ParentToChild relation.
                DataSet report = new OpenShiftAssignmentExtension().GenerateReportDataSet(session, Monday, Sunday);

                // The open DAY shift on Thursday: 8h less 30 minutes unpaid, one needed, one approved.
                Assert.Equal(1, report.Tables[0].Rows.Count);
                DataRow open = report.Tables[0].Rows[0];
                Assert.Equal(b.OpenThursday.ID, open["OpenShiftAssignmentID"]);
                Assert.Equal(Monday.AddDays(3), open["Date"]);
                // 480 minutes less 30 unpaid = 450 minutes = 7.5h.
                Hours(7.5, open, "PaidHours");
                Assert.Equal(1, open["TotalBidCount"]);
                Assert.Equal(1, open["ApprovedBidCount"]);
                // RequiredCount 1 less one approved bid leaves 0.
                Assert.Equal(0, open["StillNeededCount"]);
                DataRow bidRow = Assert.Single(open.GetChildRows("ParentToChild"));
                Assert.Equal(b.Bob.ID, bidRow["EmployeeID"]);
            }
        }

        /// <summary>
        /// Each planned shift assignment gets a parent row, paired with its punch when there is
        /// one.
        /// </summary>
        [Fact]
        public void PlannedVsRecordedPairsShiftsWithPunches()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                BuiltSchedule b = ScheduleBuilder.Build(session);

                DataSet report = new PlannedVsRecordedExtension().GenerateReportDataSet(session, Monday, Sunday);
                DataTable parents = report.Tables[0];

                // Four planned shifts, two of them punched.
                Assert.Equal(4, parents.Rows.Count);
                // PlannedMinusRecordedHours is planned less recorded: 7.5 - 8.1667 = -0.6667. It
                // is negative because 490 minutes were punched against 450 paid.
                DataRow aliceMonday = Single(parents.Rows, r => (int)r["ShiftAssignmentID"] == b.AliceMonday.ID);
                Assert.Equal(b.AliceMondayPunch.ID, aliceMonday["PunchID"]);
                Hours(7.5, aliceMonday, "PaidHoursPlanned");
                Hours(490 / 60.0, aliceMonday, "PaidHoursRecorded");
                Hours(7.5 - 490 / 60.0, aliceMonday, "PlannedMinusRecordedHours");
                Assert.Equal(2, aliceMonday.GetChildRows("ParentToChild").Length);
                DataRow aliceTuesday = Single(parents.Rows, r => (int)r["ShiftAssignmentID"] == b.AliceTuesday.ID);
                // With no punch, PunchID reads 0 and the whole 10 planned hours remain as the
                // difference.
                Assert.Equal(0, aliceTuesday["PunchID"]);
                Hours(10, aliceTuesday, "PlannedMinusRecordedHours");
                DataRow bobMonday = Single(parents.Rows, r => (int)r["ShiftAssignmentID"] == b.BobMonday.ID);
                // The 22:00-06:00 punch matches the 8 planned hours, so the difference is 0.
                Hours(8, bobMonday, "PaidHoursRecorded");
                Hours(0, bobMonday, "PlannedMinusRecordedHours");
            }
        }

        /// <summary>
        /// Rows are grouped per employee and code, with RecordType separating shift work from paid
        /// time off and one child row per day.
        /// </summary>
        [Fact]
        public void TimeSheetTotalsHoursPerShiftAndReason()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                BuiltSchedule b = ScheduleBuilder.Build(session);

                DataSet report = new TimeSheetExtension().GenerateReportDataSet(session, Monday, Sunday);
                DataTable parents = report.Tables[0];

                DataRow aliceDay = Single(parents.Rows, r => (int)r["EmployeeID"] == b.Alice.ID && (string)r["Code"] == "DAY");
                Assert.Equal("ShiftWorkHours", aliceDay["RecordType"]);
                Hours(7.5, aliceDay, "TotalHoursPlanned");
                Hours(490 / 60.0, aliceDay, "TotalHoursRecorded");
                DataRow[] days = aliceDay.GetChildRows("ParentToChild");
                // One child row per day Monday..Sunday, including days with no DAY shift.
                Assert.Equal(7, days.Length);
                Hours(7.5, Single(days, r => (DateTime)r["Date"] == Monday), "HoursPlanned");
                DataRow aliceLong = Single(parents.Rows, r => (int)r["EmployeeID"] == b.Alice.ID && (string)r["Code"] == "LONG");
                Hours(10, aliceLong, "TotalHoursPlanned");
                // LONG on Tuesday has no punch, so nothing is recorded.
                Hours(0, aliceLong, "TotalHoursRecorded");
                DataRow aliceVacation = Single(parents.Rows, r => (int)r["EmployeeID"] == b.Alice.ID && (string)r["Code"] == "VAC");
                // Time off is keyed by the reason's code VAC and reports 8h from its
                // AllDayDuration of 480 minutes.
                Assert.Equal("PaidTimeOffHours", aliceVacation["RecordType"]);
                Hours(8, aliceVacation, "TotalHoursPlanned");
                DataRow bobNight = Single(parents.Rows, r => (int)r["EmployeeID"] == b.Bob.ID && (string)r["Code"] == "NIGHT");
                // Both NIGHT shifts are planned (2 x 8), but only Monday's is punched.
                Hours(16, bobNight, "TotalHoursPlanned");
                Hours(8, bobNight, "TotalHoursRecorded");
            }
        }

        /// <summary>
        /// Adds two halves of DAY on Wednesday to check that several assignments of one shift on
        /// one day sum into a single DAY row.
        /// </summary>
        [Fact]
        public void TimeSheetAddsUpASplitShift()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                BuiltSchedule b = ScheduleBuilder.Build(session);
                // Alice works DAY on Wednesday in two halves, 08:00-12:00 and 13:00-17:00, both punched.
                DateTime wednesday = Monday.AddDays(2);
                foreach (int hour in new int[] { 8, 13 })
                {
                    ShiftAssignment half = new ShiftAssignment(b.Day, b.Alice, new Definition());
                    half.Date = wednesday;
                    // Each half is adjusted to start at the loop hour and last 240 minutes; the
                    // expected totals count each half as 4 paid hours with no unpaid break taken
                    // off.
                    half.IsShiftAdjusted = true;
                    half.AdjustedStartTime = new TimeSpan(hour, 0, 0);
                    half.AdjustedDuration = 240;
                    Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(half));
                    // The loop hour gives punches of 08:00-12:00 and 13:00-17:00, 4h each.
                    ScheduleBuilder.NewPunch(session, half, wednesday.AddHours(hour), wednesday.AddHours(hour + 4));
                }

                DataTable parents = new TimeSheetExtension().GenerateReportDataSet(session, Monday, Sunday).Tables[0];

                DataRow aliceDay = Single(parents.Rows, r => (int)r["EmployeeID"] == b.Alice.ID && (string)r["Code"] == "DAY");
                // Monday's 7.5 plus 4 + 4 planned; Monday's 490/60 plus 8 recorded.
                Hours(7.5 + 8, aliceDay, "TotalHoursPlanned");
                Hours(490 / 60.0 + 8, aliceDay, "TotalHoursRecorded");
            }
        }

        /// <summary>
        /// The same report is read twice: planned rows come from shift assignments, recorded rows
        /// from punches.
        /// </summary>
        [Fact]
        public void WorkDetailListsPlannedShiftsAndPunches()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                BuiltSchedule b = ScheduleBuilder.Build(session);
                WorkDetailExtension report = new WorkDetailExtension();

                DataTable planned = report.GenerateReportDataSet(session, PayData.PayDataType.Planned, Monday, Sunday).Tables[0];
                // Four assignments; the open shift and the time off give no rows.
                Assert.Equal(4, planned.Rows.Count);
                DataRow aliceTuesday = Single(planned.Rows, r => (int)r["EmployeeID"] == b.Alice.ID && (DateTime)r["Date"] == Monday.AddDays(1));
                Assert.Equal("LONG", aliceTuesday["ShiftCode"]);
                // WorkLength is the 660-minute span; PaidHours is that less the 60 unpaid minutes.
                Hours(11, aliceTuesday, "WorkLength");
                Hours(10, aliceTuesday, "PaidHours");

                DataTable recorded = report.GenerateReportDataSet(session, PayData.PayDataType.Recorded, Monday, Sunday).Tables[0];
                // Only the two Monday punches exist.
                Assert.Equal(2, recorded.Rows.Count);
                DataRow aliceMonday = Single(recorded.Rows, r => (int)r["EmployeeID"] == b.Alice.ID);
                Assert.Equal("DAY", aliceMonday["ShiftCode"]);
                // Start and end are the punch times, not the shift's 09:00 start.
                Assert.Equal(new TimeSpan(8, 55, 0), ((DateTime)aliceMonday["StartTime"]).TimeOfDay);
                Assert.Equal(new TimeSpan(17, 5, 0), ((DateTime)aliceMonday["EndTime"]).TimeOfDay);
                Hours(490 / 60.0, aliceMonday, "PaidHours");
            }
        }
    }
}
