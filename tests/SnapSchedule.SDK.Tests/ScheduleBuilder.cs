// Stable: ScheduleBuilder.Build(session) and BuiltSchedule members may be relied on; members are only added.
using System;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using Xunit;
using Task = TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo.Task;

namespace SnapSchedule.SDK.Tests
{
    /// <summary>
    /// What ScheduleBuilder.Build made, as saved (IDs set).
    /// </summary>
    internal sealed class BuiltSchedule
    {
        internal DateTime Monday;
        internal Employee Alice, Bob;
        internal Location Main;
        internal Definition FirstAid;
        internal Shift Day, Long, Night;
        internal ShiftPremiumPolicy NightPremium;
        internal Task Register;
        /// <summary>
        /// All four are saved. Only AliceMonday and BobMonday get punches, so the Tuesday ones
        /// report as planned but unrecorded.
        /// </summary>
        internal ShiftAssignment AliceMonday, AliceTuesday, BobMonday, BobTuesday;
        /// <summary>
        /// Saved with no bids; tests add bids themselves.
        /// </summary>
        internal OpenShiftAssignment OpenThursday;
        internal TimeOffReason Vacation;
        internal TimeOffSchedule AliceFridayOff;
        /// <summary>
        /// Build sets no status on this request.
        /// </summary>
        internal TimeOffRequest BobSaturdayRequest;
        internal Punch AliceMondayPunch, BobMondayPunch;
    }

    /// <summary>
    /// Builds one realistic week (Mon 2026-01-05 .. Sun 2026-01-11) through the Session's data managers:
    /// - Overtime policy: one-week periods starting Monday; daily overtime after 8h (x1.5) and after
    ///   12h (x2.0); period overtime after 40h (x1.5). Minimum rest 10h.
    /// - Location MAIN, home of both employees. Skill "First Aid" (warns 30 days ahead), held by both,
    ///   expiring 2030-12-31.
    /// - Alice: 20.00/h, available Mon-Fri all day, may do task REG (09:00-17:00 window, 1h). Bob: 18.00/h, available every day
    ///   from 20:00 to 08:00 next morning.
    /// - Shifts at MAIN: DAY 09:00 8h with 30 min unpaid (7.5h paid), LONG 08:00 11h with 60 min unpaid
    ///   (10h paid), NIGHT 22:00 8h running past midnight (8h paid).
    /// - Premium NIGHTPREM on NIGHT: 2.00/h from 22:00 for 8h, every day, not in the overtime rate.
    /// - Assignments: Alice Mon DAY (task REG 10:00-11:00), Alice Tue LONG (2h daily overtime),
    ///   Bob Mon NIGHT, Bob Tue NIGHT; an open DAY shift on Thursday (1 needed).
    /// - Time off VAC (paid, 8h all day): Alice all of Friday; Bob requests Saturday 4h from 20:00.
    /// - Punches: Alice Mon DAY in 08:55 out 17:05 (490 min); Bob Mon NIGHT in 22:00 out 06:00 (480 min).
    /// </summary>
    internal static class ScheduleBuilder
    {
        internal static readonly DateTime Monday = new DateTime(2026, 1, 5);

        /// <summary>
        /// Saves in dependency order. Business settings, location, skill and task come first, then
        /// employees that reference them and shifts at the location. The premium on NIGHT, the
        /// assignments, the open shift and the time off follow, and punches come last, against
        /// saved assignments. Every save is asserted, so a failed save stops the test at that step.
        /// </summary>
        internal static BuiltSchedule Build(Session session)
        {
            BuiltSchedule b = new BuiltSchedule();
            b.Monday = Monday;

            // The existing record is read and edited in place; the overtime policy is reached
            // through it and saved with it.
            BusinessInformation business = session.BusinessInformationDataManager.ReadBusinessInformation();
            business.Name = "Corner Shop";
            business.WorkWeekStartDay = 2; // Monday
            // 600 minutes is 10h. Bob's Monday NIGHT ends 06:00 Tuesday and the next starts 22:00,
            // 16h later.
            business.MinimumRestDuration = 600;
            OvertimePayPolicy policy = business.OvertimePayPolicy;
            policy.Code = "STD";
            policy.Description = "Standard";
            policy.OvertimeResetFrequencyEnum = OvertimePayPolicy.Frequency.OneWeek;
            policy.ReferenceOvertimePeriodStartDate = Monday;
            // Daily thresholds are in minutes: 480 = 8h, 720 = 12h. Alice's Tuesday LONG pays 600
            // minutes, 120 past the first and none past the second, giving the 2h at x1.5 the cost
            // report expects.
            policy.DailyDurationBeforeOvertime1 = 480;
            policy.DailyOvertimePayMultiplier1 = 1.5;
            policy.DailyDurationBeforeOvertime2 = 720;
            policy.DailyOvertimePayMultiplier2 = 2.0;
            // 2400 minutes is 40h. No one reaches it this week (Alice 17.5h, Bob 16h), so no
            // period overtime arises.
            policy.PeriodDurationBeforeOvertime1 = 2400;
            policy.PeriodOvertimePayMultiplier1 = 1.5;
            Assert.True(session.BusinessInformationDataManager.SaveBusinessInformation(business));

            b.Main = new Location();
            b.Main.Code = "MAIN";
            b.Main.Description = "Main store";
            Assert.True(session.LocationDataManager.SaveLocation(b.Main));

            // Skills sit inside a category that is read, extended and saved as a whole. FirstAid
            // must be saved before the employees and the open shift refer to it.
            DefinitionCategory skills = session.DefinitionDataManager.ReadDefinitionCategory(DefinitionCategory.CategoryEnum.Skill);
            b.FirstAid = new Definition();
            b.FirstAid.Description = "First Aid";
            b.FirstAid.ShortDescription = "FA";
            b.FirstAid.Value2 = "30";
            skills.Definitions.Add(b.FirstAid);
            Assert.True(session.DefinitionDataManager.SaveDefinitionCategory(skills));

            // The window runs 480 minutes from 09:00, up to 17:00, so the Monday 10:00-11:00
            // register slot fits inside it.
            b.Register = new Task();
            b.Register.Code = "REG";
            b.Register.Description = "Register";
            b.Register.Duration = 60;
            b.Register.WindowStartTime = new TimeSpan(9, 0, 0);
            b.Register.WindowDuration = 480;
            Assert.True(session.TaskDataManager.SaveTask(b.Register));

            // Created only after Main, FirstAid and Register are saved, because NewEmployee
            // attaches all three.
            b.Alice = NewEmployee(session, b, "A01", "Alice", 20m, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday);
            b.Bob = NewEmployee(session, b, "B02", "Bob", 18m, DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday);

            // Arguments are start hour, duration and unpaid minutes. Paid time is 480-30 = 450
            // (7.5h), 660-60 = 600 (10h) and 480-0 = 480 (8h).
            b.Day = NewShift(session, b, "DAY", 9, 480, 30);
            b.Long = NewShift(session, b, "LONG", 8, 660, 60);
            b.Night = NewShift(session, b, "NIGHT", 22, 480, 0);

            b.NightPremium = new ShiftPremiumPolicy();
            b.NightPremium.Code = "NIGHTPREM";
            b.NightPremium.Description = "Night premium";
            b.NightPremium.IsHourlyRate = true;
            b.NightPremium.HourlyRate = 2m;
            // 0x7F sets the seven low bits. The 480 minutes from 22:00 cover the whole NIGHT
            // shift, so each night earns 8 x 2 = 16.
            b.NightPremium.ApplicableDayMask = 0x7F;
            b.NightPremium.ApplicableStartTime = new TimeSpan(22, 0, 0);
            b.NightPremium.ApplicableDuration = 480;
            // Links the premium to NIGHT only; DAY and LONG earn none.
            b.NightPremium.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(b.Night));
            Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(b.NightPremium));

            // Assign has already saved it; it is saved again after the task assignment is added so
            // the task is stored with it.
            b.AliceMonday = Assign(session, b.Day, b.Alice, Monday);
            TaskAssignment register = new TaskAssignment(b.Register);
            register.StartTime = new TimeSpan(10, 0, 0);
            register.Duration = 60;
            b.AliceMonday.TaskAssignments.Add(register);
            Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(b.AliceMonday));
            b.AliceTuesday = Assign(session, b.Long, b.Alice, Monday.AddDays(1));
            b.BobMonday = Assign(session, b.Night, b.Bob, Monday);
            b.BobTuesday = Assign(session, b.Night, b.Bob, Monday.AddDays(1));

            // Needs FirstAid, which both employees hold past this week; the tests add any bids.
            b.OpenThursday = new OpenShiftAssignment();
            b.OpenThursday.Shift = b.Day;
            b.OpenThursday.Date = Monday.AddDays(3);
            b.OpenThursday.RequiredCount = 1;
            b.OpenThursday.Skill = b.FirstAid;
            Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(b.OpenThursday));

            b.Vacation = new TimeOffReason();
            b.Vacation.Code = "VAC";
            b.Vacation.Description = "Vacation";
            b.Vacation.IsPaid = true;
            // An all-day VAC counts 480 minutes, the 8 paid hours that cost 8 x 20 = 160 for
            // Alice.
            b.Vacation.AllDayDuration = 480;
            Assert.True(session.TimeOffReasonDataManager.SaveTimeOffReason(b.Vacation));

            b.AliceFridayOff = new TimeOffSchedule(b.Alice, b.Vacation);
            b.AliceFridayOff.Date = Monday.AddDays(4);
            b.AliceFridayOff.IsAllDay = true;
            Assert.True(session.TimeOffScheduleDataManager.SaveTimeOffSchedule(b.AliceFridayOff));

            // Saturday from 20:00 for 240 minutes, within Bob's evening availability.
            b.BobSaturdayRequest = new TimeOffRequest(b.Bob, b.Vacation);
            b.BobSaturdayRequest.Date = Monday.AddDays(5);
            b.BobSaturdayRequest.StartTime = new TimeSpan(20, 0, 0);
            b.BobSaturdayRequest.Duration = 240;
            Assert.True(session.TimeOffRequestDataManager.SaveTimeOffRequest(b.BobSaturdayRequest));

            // 08:55 to 17:05 is 490 minutes, 40 more than DAY's 450 paid and 10 past the
            // 480-minute daily limit.
            b.AliceMondayPunch = NewPunch(session, b.AliceMonday, Monday.AddHours(8).AddMinutes(55), Monday.AddHours(17).AddMinutes(5));
            // AddHours(30) lands on Tuesday 06:00, so the punch spans midnight for exactly 480
            // minutes.
            b.BobMondayPunch = NewPunch(session, b.BobMonday, Monday.AddHours(22), Monday.AddHours(30));
            return b;
        }

        /// <summary>
        /// Each employee gets Main as home location, FirstAid expiring well after the week, and a
        /// start date before it; availability and tasks then depend on the name.
        /// </summary>
        private static Employee NewEmployee(Session session, BuiltSchedule b, string code, string name, decimal hourlyCost, params DayOfWeek[] days)
        {
            Employee employee = new Employee();
            employee.Code = code;
            employee.Name = name;
            employee.HourlyCost = hourlyCost;
            employee.DateStarted = new DateTime(2025, 1, 1);
            EmployeeLocation home = new EmployeeLocation(b.Main);
            home.IsHome = true;
            employee.EmployeeLocations.Add(home);
            EmployeeSkill skill = new EmployeeSkill(b.FirstAid);
            skill.ExpirationDate = new DateTime(2030, 12, 31);
            employee.EmployeeSkills.Add(skill);
            foreach (DayOfWeek day in days)
            {
                AvailabilitySchedule availability = new AvailabilitySchedule(day);
                // Bob gets 20:00 to 08:00, an end before the start, so it runs into the next
                // morning. Any other name keeps the AvailabilitySchedule defaults for each listed
                // day.
                if (name == "Bob")
                {
                    availability.StartTime = new TimeSpan(20, 0, 0);
                    availability.EndTime = new TimeSpan(8, 0, 0);
                }
                employee.AvailabilitySchedules.Add(availability);
            }
            // Only Alice gets REG, the task placed on her Monday shift.
            if (name == "Alice")
            {
                employee.EmployeeTasks.Add(new EmployeeTask(b.Register));
            }
            Assert.True(session.EmployeeDataManager.SaveEmployee(employee));
            return employee;
        }

        /// <summary>
        /// duration and unpaid are minutes; startHour gives whole hours only.
        /// </summary>
        private static Shift NewShift(Session session, BuiltSchedule b, string code, int startHour, int duration, int unpaid)
        {
            Shift shift = new Shift();
            shift.Code = code;
            shift.Description = code + " shift";
            shift.Location = b.Main;
            shift.StartTime = new TimeSpan(startHour, 0, 0);
            shift.Duration = duration;
            shift.UnpaidDuration = unpaid;
            Assert.True(session.ShiftDataManager.SaveShift(shift));
            return shift;
        }

        /// <summary>
        /// Saves at once, so the returned assignment has its ID before punches or reports use it.
        /// </summary>
        internal static ShiftAssignment Assign(Session session, Shift shift, Employee employee, DateTime date)
        {
            ShiftAssignment assignment = new ShiftAssignment(shift, employee, new Definition());
            assignment.Date = date;
            Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(assignment));
            return assignment;
        }

        /// <summary>
        /// The snapshot fields copy the assignment's date, start and duration as they stand when
        /// this is called.
        /// </summary>
        internal static Punch NewPunch(Session session, ShiftAssignment assignment, DateTime punchIn, DateTime punchOut)
        {
            Punch punch = new Punch(assignment.Shift, assignment.Employee);
            punch.SnapshotAssignmentDate = assignment.Date;
            punch.SnapshotAssignmentStartTime = assignment.StartTime;
            punch.SnapshotAssignmentDuration = assignment.Duration;
            foreach (DateTime time in new DateTime[] { punchIn, punchOut })
            {
                // DateTime.MinValue leaves that entry out, so a caller can save a punch with only
                // an in time or only an out time.
                if (time == DateTime.MinValue)
                {
                    continue;
                }
                PunchEntry entry = new PunchEntry();
                entry.PunchType = time == punchIn ? PunchEntry.Type.PunchIn : PunchEntry.Type.PunchOut;
                entry.PunchDate = time;
                punch.PunchEntries.Add(entry);
            }
            Assert.True(session.PunchDataManager.SavePunch(punch));
            return punch;
        }
    }
}
