/*
 * Runs the pay calculation and the business rules against a week built by ScheduleBuilder, which
 * each test saves and reopens before use. PayData is created over the seven days from the built
 * Monday and queried per employee and day. Its figures are split into a Planned view and a
 * Recorded view. Adding assignments or time off to it, or calling Calculate after an employee is
 * edited, changes later results. ShiftAssignmentBusinessRule takes that PayData and
 * TaskAssignmentBusinessRule takes its business information. PunchBusinessRule works from business
 * information read through the session. The tests compare joined validation names or single
 * validation values.
 */
using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessRules;
using Xunit;
using Task = TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo.Task;
using V = TORSATRA.SnapSchedule.SDK.BusinessRules.ShiftAssignmentBusinessRule.Validation;

namespace SnapSchedule.SDK.Tests
{
    public class PayAndRuleTests
    {
        /// <summary>Builds the week, saves it and reopens it for edit.</summary>
        private static Session OpenBuilt(TestFiles files, out BuiltSchedule b)
        {
            // Builds into a first session and saves it, then returns a second session on the same
            // file. Tests therefore see entities as loaded from the file, while the BuiltSchedule
            // still supplies IDs and shifts.
            string file = files.NewSchedule("plan.sdf");
            Session session = TestFiles.Open(file);
            b = ScheduleBuilder.Build(session);
            session.SaveSchedule();
            return TestFiles.Open(file);
        }

        /// <summary>
        /// Pay over the built Monday through Monday+6, the Sunday that every query in these tests
        /// reaches.
        /// </summary>
        private static PayData WeekPay(Session session, BuiltSchedule b)
        {
            return new PayData(session, new DateRange(b.Monday, b.Monday.AddDays(6)));
        }

        [Fact]
        public void PayForTheWeek()
        {
            using (TestFiles files = new TestFiles())
            {
                BuiltSchedule b;
                using (Session session = OpenBuilt(files, out b))
                {
                    PayData pay = WeekPay(session, b);
                    int alice = b.Alice.ID, bob = b.Bob.ID;
                    DateTime mon = b.Monday, tue = mon.AddDays(1), fri = mon.AddDays(4), sun = mon.AddDays(6);

                    // Alice Monday: DAY, 7.5h paid at 20; punched 490 min, 10 over the 8h daily limit at 1.5.
                    PayData.PayDataDaily day = pay.GetPayDataDaily(alice, mon);
                    // Planned 450 minutes at 20/h is 150. The recorded 490 splits into 480 regular
                    // (480/60 x 20 = 160) and 10 overtime at 30/h (10/60 x 30 = 5).
                    Assert.Equal(450, day.Planned.TotalWorkDuration);
                    Assert.Equal(0, day.Planned.OvertimeWorkDuration);
                    Assert.Equal(150m, day.Planned.TotalPay);
                    Assert.Equal(490, day.Recorded.TotalWorkDuration);
                    Assert.Equal(480, day.Recorded.RegularWorkDuration);
                    Assert.Equal(160m, day.Recorded.RegularPay);
                    Assert.Equal(5m, day.Recorded.OvertimePay);

                    // Alice Tuesday: LONG, 10h paid: 8h regular, 2h daily overtime at 30.
                    day = pay.GetPayDataDaily(alice, tue);
                    // The 600 planned minutes split at the 480-minute daily limit: 480 x 20/60 =
                    // 160 and 120 x 30/60 = 60. Index 0 of DailyLimitOvertimeDuration holds the
                    // 120 and index 1 is zero.
                    Assert.Equal(480, day.Planned.RegularWorkDuration);
                    Assert.Equal(120, day.Planned.OvertimePayData.DailyLimitOvertimeDuration[0]);
                    Assert.Equal(0, day.Planned.OvertimePayData.DailyLimitOvertimeDuration[1]);
                    Assert.Equal(160m, day.Planned.RegularPay);
                    Assert.Equal(60m, day.Planned.OvertimePay);
                    // Nothing is recorded for Tuesday, so the recorded side is zero while the
                    // planned side still pays.
                    Assert.Equal(0, day.Recorded.TotalWorkDuration);

                    // Alice Friday: paid vacation all day, 8h at 20, in both views.
                    day = pay.GetPayDataDaily(alice, fri);
                    // 480 minutes at 20/h is 160, counted as paid time off rather than work.
                    Assert.Equal(480, day.Planned.TotalPaidTimeOffDuration);
                    Assert.Equal(160m, day.Planned.TotalPay);
                    Assert.Equal(160m, day.Recorded.TimeOffPay);

                    // Bob Monday: NIGHT 22:00-06:00 at 18, plus 2.00/h night premium for 8h.
                    day = pay.GetPayDataDaily(bob, mon);
                    // 8h x 18 = 144 at the regular rate plus 8h x 2.00 = 16 premium gives 160. The
                    // 480 recorded minutes pay the same total.
                    Assert.Equal(144m, day.Planned.RegularPayData.PayAtRegularRate);
                    Assert.Equal(16m, day.Planned.RegularPayData.ShiftPremiumPay);
                    Assert.Equal(160m, day.Planned.TotalWorkPay);
                    Assert.Equal(480, day.Recorded.TotalWorkDuration);
                    Assert.Equal(160m, day.Recorded.TotalPay);
                    // Bob's Saturday request is listed but not paid.
                    Assert.Single(pay.GetPayDataDaily(bob, mon.AddDays(5)).Planned.PaidTimeOffRequests);
                    // The request appears in PaidTimeOffRequests, yet TotalPay for the day stays
                    // 0.
                    Assert.Equal(0m, pay.GetPayDataDaily(bob, mon.AddDays(5)).Planned.TotalPay);

                    // Week totals to Sunday: Alice planned 450 + 600 = 1050 with Tuesday's 120
                    // overtime, and recorded only Monday's 490. Bob planned 960. Exactly one open
                    // shift assignment is expected in the week.
                    Assert.Equal(1050, pay.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Planned, alice, sun));
                    Assert.Equal(120, pay.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, alice, sun));
                    Assert.Equal(490, pay.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Recorded, alice, sun));
                    Assert.Equal(960, pay.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Planned, bob, sun));
                    Assert.Single(pay.GetOpenShiftAssignments(new DateRange(mon, sun)));
                }
            }
        }
    
        [Fact]
        public void PayRulesForOvertimeOnCallAndTimeOff()
        {
            using (TestFiles files = new TestFiles())
            {
                BuiltSchedule b;
                using (Session session = OpenBuilt(files, out b))
                {
                    // The night premium now counts toward the overtime rate and pays 3.00/h on call.
                    b.NightPremium.IncludeInOvertimeCalculation = true;
                    // The policy is saved before PayData is built, so the calculation below uses
                    // the changed premium settings.
                    b.NightPremium.IsOnCallHourlyRate = true;
                    b.NightPremium.OnCallHourlyRate = 3m;
                    Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(b.NightPremium));
                    PayData pay = WeekPay(session, b);
                    // Employees are taken from the assignments PayData loaded, so the later
                    // IsOvertimeExempt edit reaches this PayData once Calculate runs.
                    Employee alice = Find(pay, b.Alice.ID, b.Monday).Employee, bob = Find(pay, b.Bob.ID, b.Monday).Employee;
                    DateTime mon = b.Monday, wed = mon.AddDays(2), thu = mon.AddDays(3), sun = mon.AddDays(6);

                    // Alice up to 2850 minutes: 450 over 40h, of which 120 were daily overtime on Tuesday.
                    foreach (int day in new[] { 2, 3, 5, 6 }) pay.AddShiftAssignment(Candidate(b.Day, alice, mon.AddDays(day)));
                    // Adding DAY (450 each) on Wednesday, Thursday, Saturday and Sunday lifts
                    // Alice to 2850. Regular minutes before Sunday are 450 + 480 + 450 + 450 + 450
                    // = 2280, leaving 120 under the 2400-minute week. Sunday's 450 therefore pays
                    // 120 x 20/60 = 40 regular and 330 x 30/60 = 165 overtime. The period overtime
                    // is 120 daily + 330 = 450.
                    PayData.PayDataDaily sunday = pay.GetPayDataDaily(alice.ID, sun);
                    Assert.Equal(330, sunday.Planned.OvertimePayData.PeriodLimitOvertimeDuration[0]);
                    Assert.Equal(40m, sunday.Planned.RegularPay);
                    Assert.Equal(165m, sunday.Planned.OvertimePay);
                    Assert.Equal(450, pay.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, alice.ID, sun));

                    // Bob: LONG on Wednesday gives 2h daily overtime at 18 + 0.5 x (18 + 32 premium / 26h).
                    pay.AddShiftAssignment(Candidate(b.Long, bob, wed));
                    // Bob's Wednesday LONG has 120 minutes over the daily limit. The rate 18 + 0.5
                    // x (18 + 32/26) is about 27.615, and over 2h that gives 55.23. Here 32 is
                    // 2.00/h over 16 hours, the size of Bob's 960 planned minutes, and 26 adds
                    // LONG's 10 hours.
                    ShiftAssignment onCall = Candidate(b.Night, bob, thu);
                    // IsOnCall takes Thursday's NIGHT out of work time. Its 480 on-call minutes at
                    // 3.00/h pay 24 with zero work duration, in both the planned and recorded
                    // views.
                    onCall.IsOnCall = true;
                    pay.AddShiftAssignment(onCall);
                    // A new TimeOffReason with nothing set counts as unpaid here: the all-day
                    // Friday adds 480 unpaid minutes and pays nothing.
                    TimeOffReason unpaid = new TimeOffReason();
                    TimeOffSchedule off = new TimeOffSchedule(bob, unpaid);
                    off.Date = mon.AddDays(4);
                    off.IsAllDay = true;
                    pay.AddTimeOffSchedule(off);
                    Assert.Equal(55.23m, Math.Round(pay.GetPayDataDaily(bob.ID, wed).Planned.OvertimePay, 2));
                    PayData.PayDataDaily thursday = pay.GetPayDataDaily(bob.ID, thu);
                    Assert.Equal(480, thursday.Planned.TotalOnCallDuration);
                    Assert.Equal(0, thursday.Planned.TotalWorkDuration);
                    Assert.Equal(24m, thursday.Planned.TotalPay);
                    Assert.Equal(24m, thursday.Recorded.OnCallPay);
                    Assert.Equal(480, pay.GetPayDataDaily(bob.ID, off.Date).Planned.TotalUnpaidTimeOffDuration);
                    Assert.Equal(0m, pay.GetPayDataDaily(bob.ID, off.Date).Planned.TotalPay);

                    // Overtime-exempt: all of Tuesday at the plain rate, no period overtime.
                    alice.IsOvertimeExempt = true;
                    // Calculate re-runs the figures after the exemption. Tuesday's 600 minutes pay
                    // 600 x 20/60 = 200, and no period overtime remains.
                    pay.Calculate();
                    Assert.Equal(0, pay.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, alice.ID, sun));
                    Assert.Equal(200m, pay.GetPayDataDaily(alice.ID, mon.AddDays(1)).Planned.TotalPay);
                }
            }
        }

        /// <summary>An unsaved assignment of a loaded employee, as a planner would try it.</summary>
        private static ShiftAssignment Candidate(Shift shift, Employee employee, DateTime date)
        {
            // Passes a new, empty Definition as the third constructor argument and sets only Date;
            // the assignment is never saved.
            ShiftAssignment assignment = new ShiftAssignment(shift, employee, new TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition());
            assignment.Date = date;
            return assignment;
        }

        private static string Flags<T>(List<T> validations)
        {
            // Joins each value's ToString with commas, so rule results compare as text such as
            // "OK" or "AssignmentIsDuplicated,AssignmentIsOverlapped", in the order the rule
            // produced them.
            return string.Join(",", validations);
        }

        private static ShiftAssignment Find(PayData pay, int employeeID, DateTime date)
        {
            // A single-day range narrowed to one employee, with 0 passed as the second argument;
            // the first match is taken.
            return pay.GetShiftAssignments(new DateRange(date, date), 0, employeeID)[0];
        }

        [Fact]
        public void ShiftAssignmentRuleFlagsConflicts()
        {
            using (TestFiles files = new TestFiles())
            {
                BuiltSchedule b;
                using (Session session = OpenBuilt(files, out b))
                {
                    PayData pay = WeekPay(session, b);
                    ShiftAssignmentBusinessRule rule = new ShiftAssignmentBusinessRule(pay);
                    Employee alice = Find(pay, b.Alice.ID, b.Monday).Employee, bob = Find(pay, b.Bob.ID, b.Monday).Employee;
                    DateTime mon = b.Monday, wed = mon.AddDays(2);

                    // Alice's stored Monday DAY passes every check.
                    Assert.Equal("OK", Flags(rule.Validate(Find(pay, alice.ID, mon))));
                    // Bob is available 20:00 to 08:00, so a night shift fits and a day shift does not.
                    Assert.Equal("OK", Flags(rule.Validate(Candidate(b.Night, bob, wed))));
                    // DAY on Thursday falls outside Bob's 20:00-08:00 availability.
                    Assert.Equal("AssignmentConflictsWithEmployeeAvailability", Flags(rule.Validate(Candidate(b.Day, bob, mon.AddDays(3)))));
                    // A second DAY on Alice's Monday is both a duplicate and an overlap, and LONG
                    // the same day only overlaps. NIGHT starting at 22:00 after her 17:00 finish
                    // leaves 5h, too little rest.
                    Assert.Equal("AssignmentIsDuplicated,AssignmentIsOverlapped", Flags(rule.Validate(Candidate(b.Day, alice, mon))));
                    Assert.Equal("AssignmentIsOverlapped", Flags(rule.Validate(Candidate(b.Long, alice, mon))));
                    Assert.Equal("AssignmentHasNotEnoughRest", Flags(rule.Validate(Candidate(b.Night, alice, mon))));
                    // Friday holds Alice's all-day vacation.
                    Assert.Equal("AssignmentConflictsWithEmployeeTimeOff", Flags(rule.Validate(Candidate(b.Day, alice, mon.AddDays(4)))));
                    // A 48h rest reaches back two days: Tuesday's LONG ends 19:00, Thursday's DAY starts 09:00.
                    pay.GetBusinessInformation().MinimumRestDuration = 2880;
                    // 38h separate Tuesday 19:00 from Thursday 09:00, which is under 2880 minutes
                    // (48h). The minimum is then set to 600 so the later checks are not affected.
                    Assert.Equal("AssignmentHasNotEnoughRest", Flags(rule.Validate(Candidate(b.Day, alice, mon.AddDays(3)))));
                    pay.GetBusinessInformation().MinimumRestDuration = 600;

                    // The clone differs from DAY only in a location ID one past Main's, which
                    // Alice is not linked to, and in being off on Wednesdays. Both flags appear,
                    // in that order.
                    Shift annex = b.Day.Clone();
                    annex.Location = new Location(b.Main.ID + 1);
                    annex.SetApplicableDay(DayOfWeek.Wednesday, false);
                    Assert.Equal("EmployeeNotAuthorizedForLocation,ShiftNotApplicableForDayOfWeek", Flags(rule.Validate(Candidate(annex, alice, wed))));

                    // Adding a NonWorkingDay for Wednesday to the shared business information
                    // makes a DAY assignment on that date fail.
                    NonWorkingDay holiday = new NonWorkingDay();
                    holiday.Date = wed;
                    pay.GetBusinessInformation().NonWorkingDays.Add(holiday);
                    Assert.Equal("AssignmentConflictsWithNonWorkingDay", Flags(rule.Validate(Candidate(b.Day, alice, wed))));
                }
            }
        }

        [Fact]
        public void ShiftAssignmentRuleFlagsEmployeeLimits()
        {
            using (TestFiles files = new TestFiles())
            {
                BuiltSchedule b;
                using (Session session = OpenBuilt(files, out b))
                {
                    PayData pay = WeekPay(session, b);
                    ShiftAssignmentBusinessRule rule = new ShiftAssignmentBusinessRule(pay);
                    ShiftAssignment monday = Find(pay, b.Alice.ID, b.Monday), tuesday = Find(pay, b.Alice.ID, b.Monday.AddDays(1));
                    Employee alice = monday.Employee;
                    DateTime wed = b.Monday.AddDays(2);

                    // Alice works 450 minutes on Monday and 600 (120 overtime) on Tuesday, her last work day.
                    alice.MinWorkDurationPerDay = 460;
                    alice.MaxWorkDurationPerDay = 540;
                    alice.MaxOvertimeDurationPerDay = 100;
                    alice.MaxWorkDurationPerWeek = 1000;
                    alice.MinWorkDurationPerWeek = 1100;
                    alice.MaxOvertimeDurationPerWeek = 110;
                    alice.MaxConsecutiveWorkDays = 1;
                    // Each limit is set just past Alice's figures. Monday's 450 is under 460.
                    // Tuesday's 600 exceeds 540 and its 120 overtime exceeds 100. The week's 1050
                    // exceeds 1000 yet is under 1100, its 120 overtime exceeds 110, and her two
                    // consecutive days exceed 1. Monday trips only the daily minimum, while
                    // Tuesday trips the rest in the listed order.
                    Assert.Equal("EmployeeDailyHoursBelowMinimum", Flags(rule.Validate(monday)));
                    Assert.Equal("EmployeeDailyHoursAboveMaximum,EmployeePeriodHoursAboveMaximum,EmployeePeriodHoursBelowMinimum,"
                        + "EmployeeDailyOvertimeHoursAboveMaximum,EmployeePeriodOvertimeHoursAboveMaximum,EmployeeConsecutiveWorkDaysAboveMaximum",
                        Flags(rule.Validate(tuesday)));
                    // Minutes are shown as whole hours: 600/60 = 10 and 540/60 = 9. The
                    // availability text is produced even though that validation does not apply to
                    // this assignment.
                    Assert.Equal("Daily work hours (10) exceed the maximum hours (9) allowed for this employee.",
                        rule.ValidationToString(V.EmployeeDailyHoursAboveMaximum, tuesday));
                    Assert.Equal("This shift assignment conflicts with this employee's availability.",
                        rule.ValidationToString(V.AssignmentConflictsWithEmployeeAvailability, tuesday));

                    // Skill tests are off by default; First Aid warns 30 days ahead.
                    Employee bob = Find(pay, b.Bob.ID, b.Monday).Employee;
                    // An expiry 20 days after Wednesday falls inside the warning period but is
                    // reported only when the second Validate argument is true. Moved onto
                    // Wednesday itself, it raises both the expired and the about-to-expire flags.
                    bob.EmployeeSkills[0].ExpirationDate = wed.AddDays(20);
                    Assert.Equal("OK", Flags(rule.Validate(Candidate(b.Night, bob, wed))));
                    Assert.Equal("EmployeeSkillAboutToExpire", Flags(rule.Validate(Candidate(b.Night, bob, wed), true)));
                    bob.EmployeeSkills[0].ExpirationDate = wed;
                    Assert.Equal("EmployeeSkillExpired,EmployeeSkillAboutToExpire", Flags(rule.Validate(Candidate(b.Night, bob, wed), true)));

                    // The flag image is drawn at the requested size.
                    System.Drawing.Image flag = rule.CreateFlagImage(V.AssignmentIsOverlapped, new System.Drawing.Size(16, 12));
                    Assert.Equal(new System.Drawing.Size(16, 12), flag.Size);
                }
            }
        }

        [Fact]
        public void TaskAssignmentRule()
        {
            using (TestFiles files = new TestFiles())
            {
                BuiltSchedule b;
                using (Session session = OpenBuilt(files, out b))
                {
                    PayData pay = WeekPay(session, b);
                    // Built from business information alone, unlike the shift rule, which takes
                    // the whole PayData.
                    TaskAssignmentBusinessRule rule = new TaskAssignmentBusinessRule(pay.GetBusinessInformation());
                    ShiftAssignment monday = Find(pay, b.Alice.ID, b.Monday);
                    // The first task of Alice's Monday is the register stint, which is valid as
                    // stored.
                    TaskAssignment register = monday.TaskAssignments[0];
                    Assert.Equal("OK", Flags(rule.Validate(monday, register)));

                    // A second register stint in the same shift, then one that also overlaps the first.
                    TaskAssignment again = new TaskAssignment(register.Task);
                    // 13:00 for 60 minutes fits inside DAY and clears the first stint, so only the
                    // duplicate flag shows, and 10:30 also overlaps that stint. 08:30 starts
                    // before 09:00, and 16:30 + 60 minutes ends at 17:30, after 17:00. Each of
                    // those two is also outside the task's window.
                    again.StartTime = new TimeSpan(13, 0, 0);
                    again.Duration = 60;
                    monday.TaskAssignments.Add(again);
                    Assert.Equal("TaskIsDuplicated", Flags(rule.Validate(monday, again)));
                    again.StartTime = new TimeSpan(10, 30, 0);
                    Assert.Equal("TaskIsDuplicated,TaskIsOverlapped", Flags(rule.Validate(monday, again)));
                    again.StartTime = new TimeSpan(8, 30, 0);
                    Assert.Equal("TaskOutsideOfWindow,TaskStartsBeforeShiftAssignment,TaskIsDuplicated", Flags(rule.Validate(monday, again)));
                    again.StartTime = new TimeSpan(16, 30, 0);
                    Assert.Equal("TaskOutsideOfWindow,TaskEndsAfterShiftEndAssignment,TaskIsDuplicated", Flags(rule.Validate(monday, again)));

                    // Bob may not do the register; a night stint past midnight fits his night shift.
                    ShiftAssignment night = Find(pay, b.Bob.ID, b.Monday);
                    // The clone widens WindowDuration to 1440 minutes. A StartTime of one day and
                    // one hour is 01:00 the next day, within Bob's night shift, and only the
                    // authorization flag remains.
                    Task allNight = register.Task.Clone();
                    allNight.WindowDuration = 1440;
                    TaskAssignment late = new TaskAssignment(allNight);
                    late.StartTime = new TimeSpan(1, 1, 0, 0);
                    late.Duration = 60;
                    night.TaskAssignments.Add(late);
                    Assert.Equal("EmployeeNotAuthorizedForTask", Flags(rule.Validate(night, late)));
                }
            }
        }

        [Fact]
        public void PunchRuleMatchesPunchesAndAssignments()
        {
            using (TestFiles files = new TestFiles())
            {
                BuiltSchedule b;
                using (Session session = OpenBuilt(files, out b))
                {
                    PunchBusinessRule rule = new PunchBusinessRule(session.BusinessInformationDataManager.ReadBusinessInformation());
                    // Alice's Monday already has a stored punch, returned with its two entries.
                    // Looking back from that punch leads to the same assignment.
                    Punch punch = rule.FindOrCreateCorrespondingPunch(session, b.AliceMonday.ID);
                    Assert.Equal(b.AliceMondayPunch.ID, punch.ID);
                    Assert.Equal(2, punch.PunchEntries.Count);
                    Assert.Equal(b.AliceMonday.ID, rule.FindCorrespondingShiftAssignment(session, punch).ID);

                    // No punch yet for Tuesday: a new one is made from the assignment.
                    Punch fresh = rule.FindOrCreateCorrespondingPunch(session, b.AliceTuesday.ID);
                    // ID 0 marks a new, unsaved punch. Its snapshot copies Tuesday's date, LONG's
                    // 08:00 start, 660 minutes, the shift and the employee.
                    Assert.Equal(0, fresh.ID);
                    Assert.Equal(b.Monday.AddDays(1), fresh.SnapshotAssignmentDate);
                    Assert.Equal(new TimeSpan(8, 0, 0), fresh.SnapshotAssignmentStartTime);
                    Assert.Equal(660, fresh.SnapshotAssignmentDuration);
                    Assert.Equal(b.Long.ID, fresh.Shift.ID);
                    Assert.Equal(b.Alice.ID, fresh.Employee.ID);
                    // Moving the snapshot to Wednesday leaves no matching assignment, so the
                    // reverse lookup gives null.
                    fresh.SnapshotAssignmentDate = b.Monday.AddDays(2);
                    Assert.Null(rule.FindCorrespondingShiftAssignment(session, fresh));

                    // Pairs the week's assignments with its punches, giving four entries. Two hold
                    // both sides, and the other two lack a punch or an assignment.
                    List<PunchShiftAssignment> pairs = rule.GeneratePunchShiftAssignmentList(
                        session.ShiftAssignmentDataManager.ReadShiftAssignments(b.Monday, b.Monday.AddDays(6)),
                        session.PunchDataManager.ReadPunches(b.Monday, b.Monday.AddDays(6)));
                    Assert.Equal(4, pairs.Count);
                    Assert.Equal(2, pairs.FindAll(delegate(PunchShiftAssignment p) { return p.Punch != null && p.ShiftAssignment != null; }).Count);
                }
            }
        }

        [Fact]
        public void PunchRuleValidatesEntries()
        {
            using (TestFiles files = new TestFiles())
            {
                BuiltSchedule b;
                using (Session session = OpenBuilt(files, out b))
                {
                    PunchBusinessRule rule = new PunchBusinessRule(session.BusinessInformationDataManager.ReadBusinessInformation());
                    // Alice's Monday assignment paired with its stored punch validates as OK.
                    PunchShiftAssignment pair = new PunchShiftAssignment();
                    pair.ShiftAssignment = b.AliceMonday;
                    pair.Punch = b.AliceMondayPunch;
                    Assert.Equal(PunchBusinessRule.Validation.OK, rule.Validate(pair));
                    // Removing every punch-in entry leaves only a punch-out, which is flagged.
                    pair.Punch.PunchEntries.RemoveAll(delegate(PunchEntry e) { return e.PunchType == PunchEntry.Type.PunchIn; });
                    Assert.Equal(PunchBusinessRule.Validation.ContainsPunchOutWithoutPunchIn, rule.Validate(pair));

                    // DAY runs 09:00-17:00; punches may come 15 minutes early or 10 late.
                    PortalInformation portal = new PortalInformation();
                    portal.MaxEarlyPunchInDuration = 15;
                    portal.MaxLatePunchInDuration = 10;
                    portal.MaxEarlyPunchOutDuration = 15;
                    portal.MaxLatePunchOutDuration = 10;
                    DateTime mon = b.Monday;
                    // The overload taking portal settings judges one extra entry against the
                    // tolerances. 08:45 is exactly 15 minutes early and passes; 09:15 is 15 late
                    // against a 10-minute limit and warns; 20:00 the evening before is 13h early,
                    // outside 12h. For punch-outs, 17:06 is 6 late and passes, 16:30 is 30 early
                    // and warns, and 06:00 the next day is 13h late.
                    Assert.Equal(PunchBusinessRule.Validation.OK, rule.Validate(pair, portal, Entry(PunchEntry.Type.PunchIn, mon.AddHours(8.75))));
                    Assert.Equal(PunchBusinessRule.Validation.WarningPunchInOutsideAllowableWindow, rule.Validate(pair, portal, Entry(PunchEntry.Type.PunchIn, mon.AddHours(9.25))));
                    Assert.Equal(PunchBusinessRule.Validation.PunchInOutsideTwelveHourWindow, rule.Validate(pair, portal, Entry(PunchEntry.Type.PunchIn, mon.AddHours(-4))));
                    Assert.Equal(PunchBusinessRule.Validation.OK, rule.Validate(pair, portal, Entry(PunchEntry.Type.PunchOut, mon.AddHours(17.1))));
                    Assert.Equal(PunchBusinessRule.Validation.WarningPunchOutOutsideAllowableWindow, rule.Validate(pair, portal, Entry(PunchEntry.Type.PunchOut, mon.AddHours(16.5))));
                    Assert.Equal(PunchBusinessRule.Validation.PunchOutOutsideTwelveHourWindow, rule.Validate(pair, portal, Entry(PunchEntry.Type.PunchOut, mon.AddHours(30))));
                    // For this rule, ValidationToString takes only the validation value.
                    Assert.Equal("This punch record contains a punch out, but no punch in was found.", rule.ValidationToString(PunchBusinessRule.Validation.ContainsPunchOutWithoutPunchIn));
                }
            }
        }

        private static PunchEntry Entry(PunchEntry.Type type, DateTime time)
        {
            // A bare entry with just a type and a timestamp, as the single-entry Validate overload
            // needs.
            PunchEntry entry = new PunchEntry();
            entry.PunchType = type;
            entry.PunchDate = time;
            return entry;
        }
}
}
