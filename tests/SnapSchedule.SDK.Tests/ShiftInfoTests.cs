/*
 * Exercises the Session data managers for shifts, shift premium policies with their shift links
 * and dates, tasks, shift assignments with task assignments, open shift assignments with bids,
 * punches with punch entries, and shift requirements. Most tests follow one round trip: save new
 * records, then read them back by ID, code or date range. They then change some, set
 * MarkedForDeletion on others, call SaveSchedule, and reopen the file to confirm only the kept
 * changes survived. Child collections are saved through their parent's save call. The later tests
 * pin down inclusive date ranges, filter arguments, children following a parent's new date, and
 * reuse of stored policy link rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using Xunit;

namespace SnapSchedule.SDK.Tests
{
    public class ShiftInfoTests
    {
        /// <summary>
        /// Every date in these tests is an offset from this Monday. AddDays(6) is the Sunday that
        /// closes the week, AddDays(7) is the next Monday, and AddDays(-1) is the Sunday before.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2026, 1, 5);

        /// <summary>
        /// Durations here are consistent with minutes: 480 covers the same eight hours as the 8:00
        /// punch-in and 16:00 punch-out in NewPunch. SaveShift fills in the shift's ID, which
        /// callers then use for links and lookups.
        /// </summary>
        private static Shift AddShift(Session session, string code, int startHour)
        {
            Shift shift = new Shift { Code = code, Description = code + " shift", StartTime = TimeSpan.FromHours(startHour), Duration = 480 };
            Assert.True(session.ShiftDataManager.SaveShift(shift));
            return shift;
        }

        private static Employee AddEmployee(Session session, string code)
        {
            Employee employee = new Employee { Code = code, Name = code + " name" };
            Assert.True(session.EmployeeDataManager.SaveEmployee(employee));
            return employee;
        }

        /// <summary>
        /// Builds an unsaved assignment in which each task gets one TaskAssignment at 9:00 lasting
        /// 60. Passing no tasks gives an assignment with no children, as
        /// RangeReadsFilterByEmployeeAndShift does.
        /// </summary>
        private static ShiftAssignment Assign(Shift shift, Employee employee, DateTime date, params Task[] tasks)
        {
            ShiftAssignment assignment = new ShiftAssignment { Shift = shift, Employee = employee, Date = date };
            foreach (Task task in tasks)
                assignment.TaskAssignments.Add(new TaskAssignment(task) { StartTime = TimeSpan.FromHours(9), Duration = 60 });
            return assignment;
        }

        private static Punch NewPunch(Employee employee, DateTime date)
        {
            // The snapshot fields describe an 8:00 start lasting 480. The two entries below
            // bracket it: punch-in at date plus 8 hours and punch-out at date plus 16.
            Punch punch = new Punch { Employee = employee, SnapshotAssignmentDate = date, SnapshotAssignmentStartTime = TimeSpan.FromHours(8), SnapshotAssignmentDuration = 480 };
            punch.PunchEntries.Add(new PunchEntry { PunchType = PunchEntry.Type.PunchIn, PunchDate = date.AddHours(8) });
            punch.PunchEntries.Add(new PunchEntry { PunchType = PunchEntry.Type.PunchOut, PunchDate = date.AddHours(16) });
            return punch;
        }

        [Fact]
        public void Shifts()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                // Each test opens one session on a fresh schedule file, and the final reopen
                // checks what SaveSchedule wrote.
                Session session = TestFiles.Open(file);
                Location north = new Location { Code = "NORTH", Description = "North site" };
                Assert.True(session.LocationDataManager.SaveLocation(north));
                Shift day = AddShift(session, "DAY", 8);
                Shift night = AddShift(session, "NIGHT", 22);
                AddShift(session, "LATE", 14);
                // The same shift is reachable by ID and by code.
                Assert.Equal(TimeSpan.FromHours(22), session.ShiftDataManager.ReadShift(night.ID).StartTime);
                Assert.Equal(night.ID, session.ShiftDataManager.ReadShift("NIGHT").ID);
                Assert.Equal(3, session.ShiftDataManager.ReadShifts().Count);
                // Fresh reads, single or listed, come back with IsDirty false.
                Assert.False(session.ShiftDataManager.ReadShift(night.ID).IsDirty || session.ShiftDataManager.ReadShifts().Any(s => s.IsDirty));

                Shift changed = session.ShiftDataManager.ReadShift(day.ID);
                changed.Description = "Early";
                changed.Duration = 450;
                // Links the shift to the saved location. After reopening, read.Location carries
                // that location's description, so the link is stored and resolved on read.
                changed.Location = north;
                Assert.True(session.ShiftDataManager.SaveShift(changed));
                Shift gone = session.ShiftDataManager.ReadShift("LATE");
                // Deletion goes through SaveShift with the flag set rather than through a separate
                // delete call, and it still reports success.
                gone.MarkedForDeletion = true;
                Assert.True(session.ShiftDataManager.SaveShift(gone));
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    // Dictionary order is not relied on, so codes are sorted before comparing.
                    Assert.Equal(new[] { "DAY", "NIGHT" }, session.ShiftDataManager.ReadShiftDictionary().Values.Select(s => s.Code).OrderBy(c => c));
                    Shift read = session.ShiftDataManager.ReadShift("DAY");
                    Assert.Equal("Early", read.Description);
                    Assert.Equal(450, read.Duration);
                    Assert.Equal("North site", read.Location.Description);
                    // Reading a deleted code returns a shift whose ID is 0 rather than null.
                    Assert.Equal(0, session.ShiftDataManager.ReadShift("LATE").ID);
                }
            }
        }

        [Fact]
        public void ShiftPremiumPolicies()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                Shift day = AddShift(session, "DAY", 8);
                Shift night = AddShift(session, "NIGHT", 22);
                // An hourly-rate policy whose window starts at 20:00 and lasts 600; under the
                // minutes reading it ends at 06:00 the next day.
                ShiftPremiumPolicy nights = new ShiftPremiumPolicy { Code = "NIGHTS", IsHourlyRate = true, HourlyRate = 1.5m, ApplicableStartTime = TimeSpan.FromHours(20), ApplicableDuration = 600 };
                nights.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(night));
                nights.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(day));
                // Shift links and dates are saved together with the policy by the single
                // SaveShiftPremiumPolicy call below.
                nights.ShiftPremiumPolicyDates.Add(new ShiftPremiumPolicyDate { Date = Monday });
                nights.ShiftPremiumPolicyDates.Add(new ShiftPremiumPolicyDate { Date = Monday.AddDays(7) });
                Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(nights));
                // DAYS uses a flat shift rate instead of an hourly one and links only DAY.
                ShiftPremiumPolicy days = new ShiftPremiumPolicy { Code = "DAYS", IsShiftRate = true, ShiftRate = 10m };
                days.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(day));
                Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(days));

                ShiftPremiumPolicy read = session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(nights.ID);
                // Link order is not relied on, so shift IDs are sorted before comparing.
                Assert.Equal(new[] { day.ID, night.ID }, read.ShiftPremiumPolicyShifts.Select(s => s.Shift.ID).OrderBy(id => id));
                Assert.Equal(2, read.ShiftPremiumPolicyDates.Count);
                // DAYS comes first although it was saved after NIGHTS, so this list is not in save
                // order.
                Assert.Equal(new[] { "DAYS", "NIGHTS" }, session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicies().Select(p => p.Code));

                read.HourlyRate = 2.25m;
                // Policy children are dropped by removing them from the lists, not by
                // MarkedForDeletion. The reopened policy shows only the NIGHT link and the later
                // date.
                read.ShiftPremiumPolicyShifts.RemoveAll(s => s.Shift.ID == day.ID);
                read.ShiftPremiumPolicyDates.RemoveAll(d => d.Date == Monday);
                Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(read));
                ShiftPremiumPolicy gone = session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(days.ID);
                gone.MarkedForDeletion = true;
                Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(gone));
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    // Single confirms DAYS was deleted, leaving NIGHTS alone in the dictionary.
                    ShiftPremiumPolicy kept = session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicyDictionary().Values.Single();
                    Assert.Equal(2.25m, kept.HourlyRate);
                    Assert.Equal(TimeSpan.FromHours(20), kept.ApplicableStartTime);
                    Assert.Equal(night.ID, kept.ShiftPremiumPolicyShifts.Single().Shift.ID);
                    Assert.Equal(Monday.AddDays(7), kept.ShiftPremiumPolicyDates.Single().Date);
                    // As with shifts, the deleted policy reads back with ID 0.
                    Assert.Equal(0, session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(days.ID).ID);
                }
            }
        }

        [Fact]
        public void Tasks()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                // Only CLEAN gets a window, starting at 6:00 and lasting 120, so the optional
                // window fields are checked after a save.
                Task clean = new Task { Code = "CLEAN", Description = "Clean up", Duration = 30, WindowStartTime = TimeSpan.FromHours(6), WindowDuration = 120 };
                Task stock = new Task { Code = "STOCK", Description = "Stock shelves", Duration = 60 };
                Task count = new Task { Code = "COUNT", Description = "Count cash", Duration = 15 };
                foreach (Task task in new[] { clean, stock, count })
                    Assert.True(session.TaskDataManager.SaveTask(task));
                Assert.Equal(TimeSpan.FromHours(6), session.TaskDataManager.ReadTask(clean.ID).WindowStartTime);
                Assert.Equal(stock.ID, session.TaskDataManager.ReadTask("STOCK").ID);
                Assert.Equal(3, session.TaskDataManager.ReadTasks().Count);

                Task changed = session.TaskDataManager.ReadTask("STOCK");
                changed.Duration = 90;
                // AllowMultipleAssignments is changed alongside Duration, so the reopen checks
                // that a boolean field is written on update.
                changed.AllowMultipleAssignments = true;
                Assert.True(session.TaskDataManager.SaveTask(changed));
                Task gone = session.TaskDataManager.ReadTask(count.ID);
                gone.MarkedForDeletion = true;
                Assert.True(session.TaskDataManager.SaveTask(gone));
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    Assert.Equal(new[] { "CLEAN", "STOCK" }, session.TaskDataManager.ReadTaskDictionary().Values.Select(t => t.Code).OrderBy(c => c));
                    Task read = session.TaskDataManager.ReadTask(stock.ID);
                    Assert.Equal(90, read.Duration);
                    Assert.True(read.AllowMultipleAssignments);
                    // A deleted task read by code comes back with ID 0.
                    Assert.Equal(0, session.TaskDataManager.ReadTask("COUNT").ID);
                }
            }
        }

        [Fact]
        public void ShiftAssignmentsWithTaskAssignments()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                Shift day = AddShift(session, "DAY", 8);
                Employee ann = AddEmployee(session, "ANN");
                Employee bob = AddEmployee(session, "BOB");
                Task clean = new Task { Code = "CLEAN", Duration = 30 };
                Task stock = new Task { Code = "STOCK", Duration = 60 };
                Assert.True(session.TaskDataManager.SaveTask(clean));
                Assert.True(session.TaskDataManager.SaveTask(stock));
                // ANN's Monday assignment carries two task assignments and BOB's Tuesday one
                // carries one, so counts tell the two apart in range reads.
                ShiftAssignment first = Assign(day, ann, Monday, clean, stock);
                ShiftAssignment second = Assign(day, bob, Monday.AddDays(1), clean);
                Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(first));
                Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(second));

                ShiftAssignment read = session.ShiftAssignmentDataManager.ReadShiftAssignment(first.ID);
                Assert.Equal(ann.ID, read.Employee.ID);
                // Task IDs are sorted because the order of task assignments is not relied on.
                Assert.Equal(new[] { clean.ID, stock.ID }, read.TaskAssignments.Select(t => t.Task.ID).OrderBy(id => id));
                List<ShiftAssignment> week = session.ShiftAssignmentDataManager.ReadShiftAssignments(Monday, Monday.AddDays(6));
                // Counts arrive as 2 then 1, so the Monday assignment is listed first.
                Assert.Equal(new[] { 2, 1 }, week.Select(a => a.TaskAssignments.Count));
                // The longer overload takes the shift dictionary and nulls for its other
                // arguments, and its results must also come back not dirty.
                Assert.DoesNotContain(session.ShiftAssignmentDataManager.ReadShiftAssignments(Monday, Monday.AddDays(6), session.ShiftDataManager.ReadShiftDictionary(), null, null), a => a.IsDirty);

                read.Notes = "Covers for Bob";
                // Marking one task assignment and saving its parent removes only that child,
                // leaving CLEAN.
                read.TaskAssignments.Single(t => t.Task.ID == stock.ID).MarkedForDeletion = true;
                Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(read));
                ShiftAssignment gone = session.ShiftAssignmentDataManager.ReadShiftAssignment(second.ID);
                gone.MarkedForDeletion = true;
                Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(gone));
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    // Single confirms BOB's Tuesday assignment was deleted.
                    ShiftAssignment kept = session.ShiftAssignmentDataManager.ReadShiftAssignments(Monday, Monday.AddDays(6)).Single();
                    Assert.Equal("Covers for Bob", kept.Notes);
                    Assert.Equal(day.ID, kept.Shift.ID);
                    Assert.Equal(clean.ID, kept.TaskAssignments.Single().Task.ID);
                    // Reading the deleted assignment's ID gives an object with no task assignments
                    // rather than null, so its children went with it.
                    Assert.Empty(session.ShiftAssignmentDataManager.ReadShiftAssignment(second.ID).TaskAssignments);
                }
            }
        }

        [Fact]
        public void OpenShiftAssignmentsWithBids()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                Shift day = AddShift(session, "DAY", 8);
                Employee ann = AddEmployee(session, "ANN");
                Employee bob = AddEmployee(session, "BOB");
                // RequiredCount is compared as 2d below, so it holds a double.
                OpenShiftAssignment open = new OpenShiftAssignment { Shift = day, Date = Monday, RequiredCount = 2 };
                open.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(ann));
                open.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(bob));
                OpenShiftAssignment other = new OpenShiftAssignment { Shift = day, Date = Monday.AddDays(2), RequiredCount = 1 };
                other.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(bob));
                Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(open));
                Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(other));

                OpenShiftAssignment read = session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignment(open.ID);
                Assert.Equal(2d, read.RequiredCount);
                Assert.Equal(new[] { ann.ID, bob.ID }, read.OpenShiftAssignmentBids.Select(b => b.Employee.ID).OrderBy(id => id));
                // Both open assignments fall in the week, the Monday one listed first with its two
                // bids.
                Assert.Equal(new[] { 2, 1 }, session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Monday, Monday.AddDays(6)).Select(o => o.OpenShiftAssignmentBids.Count));
                // This overload selects by bidding employee; BOB bid on both open assignments,
                // hence 2.
                Assert.Equal(2, session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(bob.ID, null, null).Count);

                // Approving ANN's bid and marking BOB's for deletion both take effect through the
                // parent's single save call.
                read.OpenShiftAssignmentBids.Single(b => b.Employee.ID == ann.ID).Status = OpenShiftAssignmentBid.StatusEnum.Approved;
                read.OpenShiftAssignmentBids.Single(b => b.Employee.ID == bob.ID).MarkedForDeletion = true;
                Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(read));
                OpenShiftAssignment gone = session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignment(other.ID);
                gone.MarkedForDeletion = true;
                Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(gone));
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    OpenShiftAssignment kept = session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Monday, Monday.AddDays(6)).Single();
                    OpenShiftAssignmentBid bid = kept.OpenShiftAssignmentBids.Single();
                    Assert.Equal(ann.ID, bid.Employee.ID);
                    Assert.Equal(OpenShiftAssignmentBid.StatusEnum.Approved, bid.Status);
                    // With the second open assignment deleted and BOB's remaining bid removed, no
                    // open assignment has a bid from BOB.
                    Assert.Empty(session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(bob.ID, null, null));
                }
            }
        }

        [Fact]
        public void PunchesWithPunchEntries()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                Employee ann = AddEmployee(session, "ANN");
                Punch first = NewPunch(ann, Monday);
                Punch second = NewPunch(ann, Monday.AddDays(1));
                Assert.True(session.PunchDataManager.SavePunch(first));
                Assert.True(session.PunchDataManager.SavePunch(second));

                Punch read = session.PunchDataManager.ReadPunch(first.ID);
                Assert.Equal(ann.ID, read.Employee.ID);
                Assert.Equal(new[] { Monday.AddHours(8), Monday.AddHours(16) }, read.PunchEntries.Select(e => e.PunchDate).OrderBy(d => d));
                // Both punches fall in the week, and each comes back with its two entries.
                Assert.Equal(new[] { 2, 2 }, session.PunchDataManager.ReadPunches(Monday, Monday.AddDays(6)).Select(p => p.PunchEntries.Count));

                // Moves the punch-out from 16:00 to 17:00 and flags it adjusted, while the
                // punch-in is deleted in the same save.
                PunchEntry late = read.PunchEntries.Single(e => e.PunchType == PunchEntry.Type.PunchOut);
                late.PunchDate = Monday.AddHours(17);
                late.IsAdjusted = true;
                read.PunchEntries.Single(e => e.PunchType == PunchEntry.Type.PunchIn).MarkedForDeletion = true;
                Assert.True(session.PunchDataManager.SavePunch(read));
                Punch gone = session.PunchDataManager.ReadPunch(second.ID);
                gone.MarkedForDeletion = true;
                Assert.True(session.PunchDataManager.SavePunch(gone));
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    Punch kept = session.PunchDataManager.ReadPunches(Monday, Monday.AddDays(6)).Single();
                    PunchEntry entry = kept.PunchEntries.Single();
                    Assert.Equal(Monday.AddHours(17), entry.PunchDate);
                    Assert.True(entry.IsAdjusted);
                    // The deleted punch reads back with no entries, so its entries were removed
                    // with it.
                    Assert.Empty(session.PunchDataManager.ReadPunch(second.ID).PunchEntries);
                }
            }
        }

        [Fact]
        public void ShiftRequirements()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                Shift day = AddShift(session, "DAY", 8);
                Shift night = AddShift(session, "NIGHT", 22);
                ShiftRequirement first = new ShiftRequirement { Shift = day, Date = Monday, RequiredCount = 3 };
                ShiftRequirement second = new ShiftRequirement { Shift = night, Date = Monday, RequiredCount = 1 };
                Assert.True(session.ShiftRequirementDataManager.SaveShiftRequirement(first));
                Assert.True(session.ShiftRequirementDataManager.SaveShiftRequirement(second));

                Assert.Equal(3d, session.ShiftRequirementDataManager.ReadShiftRequirement(first.ID).RequiredCount);
                Assert.Equal(2, session.ShiftRequirementDataManager.ReadShiftRequirements(Monday, Monday.AddDays(6)).Count);
                // A one-day range with a shift filter, passing null for the argument before it,
                // picks out the NIGHT requirement alone.
                Assert.Equal(second.ID, session.ShiftRequirementDataManager.ReadShiftRequirements(Monday, Monday, null, night.ID).Single().ID);

                ShiftRequirement changed = session.ShiftRequirementDataManager.ReadShiftRequirement(first.ID);
                // A fractional count of 2.5 is stored and read back unchanged.
                changed.RequiredCount = 2.5;
                changed.Notes = "Half a cover";
                Assert.True(session.ShiftRequirementDataManager.SaveShiftRequirement(changed));
                ShiftRequirement gone = session.ShiftRequirementDataManager.ReadShiftRequirement(second.ID);
                gone.MarkedForDeletion = true;
                Assert.True(session.ShiftRequirementDataManager.SaveShiftRequirement(gone));
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    ShiftRequirement kept = session.ShiftRequirementDataManager.ReadShiftRequirements(Monday, Monday.AddDays(6)).Single();
                    Assert.Equal(day.ID, kept.Shift.ID);
                    Assert.Equal(2.5, kept.RequiredCount);
                    Assert.Equal("Half a cover", kept.Notes);
                    // A deleted requirement reads back with ID 0.
                    Assert.Equal(0, session.ShiftRequirementDataManager.ReadShiftRequirement(second.ID).ID);
                }
            }
        }
        [Fact]
        public void PolicyLinksAndDatesDoNotOutliveTheSession()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                // This session saves OLD with a DAY link and a Monday date, then is disposed
                // without SaveSchedule, so none of it should remain.
                using (Session discarded = TestFiles.Open(file))
                {
                    ShiftPremiumPolicy policy = new ShiftPremiumPolicy { Code = "OLD" };
                    policy.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(AddShift(discarded, "DAY", 8)));
                    policy.ShiftPremiumPolicyDates.Add(new ShiftPremiumPolicyDate { Date = Monday });
                    Assert.True(discarded.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(policy));
                }

                using (Session session = TestFiles.Open(file))
                {
                    // DAY is recreated first, as in the discarded session, so a leftover link or
                    // date from OLD would surface below as a DAY code or a second entry.
                    AddShift(session, "DAY", 8);
                    ShiftPremiumPolicy policy = new ShiftPremiumPolicy { Code = "NEW" };
                    policy.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(AddShift(session, "NIGHT", 22)));
                    policy.ShiftPremiumPolicyDates.Add(new ShiftPremiumPolicyDate { Date = Monday.AddDays(1) });
                    Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(policy));

                    ShiftPremiumPolicy read = session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(policy.ID);
                    Assert.Equal("NIGHT", session.ShiftDataManager.ReadShift(read.ShiftPremiumPolicyShifts.Single().Shift.ID).Code);
                    // The only date is NEW's own, one day later than OLD's.
                    Assert.Equal(Monday.AddDays(1), read.ShiftPremiumPolicyDates.Single().Date);
                }
            }
        }
        [Fact]
        public void DateRangeReadsIncludeBothEndDaysOnly()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                Shift day = AddShift(session, "DAY", 8);
                Employee ann = AddEmployee(session, "ANN");
                // A task with just a code is enough to save here.
                Task clean = new Task { Code = "CLEAN" };
                Assert.True(session.TaskDataManager.SaveTask(clean));
                // For each of the four record kinds, records are saved one day before the range,
                // on both end days, and one day after.
                foreach (DateTime date in new[] { Monday.AddDays(-1), Monday, Monday.AddDays(6), Monday.AddDays(7) })
                {
                    Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(Assign(day, ann, date, clean)));
                    OpenShiftAssignment open = new OpenShiftAssignment { Shift = day, Date = date };
                    open.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(ann));
                    Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(open));
                    Assert.True(session.PunchDataManager.SavePunch(NewPunch(ann, date)));
                    Assert.True(session.ShiftRequirementDataManager.SaveShiftRequirement(new ShiftRequirement { Shift = day, Date = date }));
                }

                DateTime[] inside = { Monday, Monday.AddDays(6) };
                List<ShiftAssignment> assignments = session.ShiftAssignmentDataManager.ReadShiftAssignments(Monday, Monday.AddDays(6));
                // Only the two end days come back, so both bounds are inclusive and the
                // neighbouring days are excluded. These comparisons do not sort, so the reads
                // return dates in ascending order.
                Assert.Equal(inside, assignments.Select(a => a.Date));
                // Range reads also load each parent's children: one task assignment, one bid and
                // two punch entries apiece.
                Assert.All(assignments, a => Assert.Single(a.TaskAssignments));
                List<OpenShiftAssignment> opens = session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Monday, Monday.AddDays(6));
                Assert.Equal(inside, opens.Select(o => o.Date));
                Assert.All(opens, o => Assert.Single(o.OpenShiftAssignmentBids));
                List<Punch> punches = session.PunchDataManager.ReadPunches(Monday, Monday.AddDays(6));
                Assert.Equal(inside, punches.Select(p => p.SnapshotAssignmentDate));
                Assert.All(punches, p => Assert.Equal(2, p.PunchEntries.Count));
                // Requirement dates are sorted first, since that read's order is not relied on.
                Assert.Equal(inside, session.ShiftRequirementDataManager.ReadShiftRequirements(Monday, Monday.AddDays(6)).Select(r => r.Date).OrderBy(d => d));
            }
        }

        [Fact]
        public void ChildrenMoveWithTheirParentsDate()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                Shift day = AddShift(session, "DAY", 8);
                Employee ann = AddEmployee(session, "ANN");
                Task clean = new Task { Code = "CLEAN" };
                Assert.True(session.TaskDataManager.SaveTask(clean));
                ShiftAssignment assignment = Assign(day, ann, Monday, clean);
                Punch punch = NewPunch(ann, Monday);
                OpenShiftAssignment open = new OpenShiftAssignment { Shift = day, Date = Monday };
                open.OpenShiftAssignmentBids.Add(new OpenShiftAssignmentBid(ann));
                Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(assignment));
                Assert.True(session.PunchDataManager.SavePunch(punch));
                Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(open));

                DateTime later = Monday.AddDays(7);
                // The dates of the already-saved objects are changed in memory, and the objects
                // are saved again.
                assignment.Date = later;
                punch.SnapshotAssignmentDate = later;
                open.Date = later;
                Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(assignment));
                Assert.True(session.PunchDataManager.SavePunch(punch));
                Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(open));

                // Reading only the later day finds each parent with all its children, so children
                // follow their parent's new date.
                Assert.Single(session.ShiftAssignmentDataManager.ReadShiftAssignments(later, later).Single().TaskAssignments);
                Assert.Equal(2, session.PunchDataManager.ReadPunches(later, later).Single().PunchEntries.Count);
                Assert.Single(session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(later, later).Single().OpenShiftAssignmentBids);
            }
        }

        [Fact]
        public void ResentPolicyLinksAndDatesReuseTheStoredRows()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                Shift night = AddShift(session, "NIGHT", 22);
                ShiftPremiumPolicy policy = new ShiftPremiumPolicy { Code = "NIGHTS" };
                policy.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(night));
                policy.ShiftPremiumPolicyDates.Add(new ShiftPremiumPolicyDate { Date = Monday });
                Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(policy));
                // The first save gives each child an ID, kept here to compare after the lists are
                // rebuilt.
                int linkID = policy.ShiftPremiumPolicyShifts[0].ID;
                int dateID = policy.ShiftPremiumPolicyDates[0].ID;

                ShiftPremiumPolicy resent = session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(policy.ID);
                // Clearing the lists and adding new objects with the same shift and date mimics a
                // caller that sends the whole set again.
                resent.ShiftPremiumPolicyShifts.Clear();
                resent.ShiftPremiumPolicyShifts.Add(new ShiftPremiumPolicyShift(night));
                resent.ShiftPremiumPolicyDates.Clear();
                resent.ShiftPremiumPolicyDates.Add(new ShiftPremiumPolicyDate { Date = Monday });
                Assert.True(session.ShiftPremiumPolicyDataManager.SaveShiftPremiumPolicy(resent));

                ShiftPremiumPolicy read = session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicy(policy.ID);
                // The IDs are unchanged, so the save matches incoming children to stored rows by
                // shift and date instead of deleting and reinserting them.
                Assert.Equal(linkID, read.ShiftPremiumPolicyShifts.Single().ID);
                Assert.Equal(dateID, read.ShiftPremiumPolicyDates.Single().ID);
            }
        }
        [Fact]
        public void RangeReadsFilterByEmployeeAndShift()
        {
            using (TestFiles files = new TestFiles())
            using (Session session = TestFiles.Open(files.NewSchedule("plan.sdf")))
            {
                Shift day = AddShift(session, "DAY", 8);
                Shift night = AddShift(session, "NIGHT", 22);
                Employee ann = AddEmployee(session, "ANN");
                Employee bob = AddEmployee(session, "BOB");
                // Two shifts times two employees give four assignments and four punches on the
                // same Monday, each punch tagged with its shift.
                foreach (Shift shift in new[] { day, night })
                    foreach (Employee employee in new[] { ann, bob })
                    {
                        // Assign with no tasks gives assignments without children, since only the
                        // filters matter here.
                        Assert.True(session.ShiftAssignmentDataManager.SaveShiftAssignment(Assign(shift, employee, Monday)));
                        Punch punch = NewPunch(employee, Monday);
                        punch.Shift = shift;
                        Assert.True(session.PunchDataManager.SavePunch(punch));
                    }
                Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(new OpenShiftAssignment { Shift = day, Date = Monday }));
                Assert.True(session.OpenShiftAssignmentDataManager.SaveOpenShiftAssignment(new OpenShiftAssignment { Shift = night, Date = Monday }));

                // The employee and shift filters, with nulls for the three trailing arguments,
                // narrow four assignments to BOB on NIGHT.
                ShiftAssignment assignment = session.ShiftAssignmentDataManager.ReadShiftAssignments(Monday, Monday, bob.ID, night.ID, null, null, null).Single();
                Assert.Equal(new[] { bob.ID, night.ID }, new[] { assignment.Employee.ID, assignment.Shift.ID });
                // Punches filter the same way, here picking ANN on NIGHT out of four.
                Punch read = session.PunchDataManager.ReadPunches(Monday, Monday, ann.ID, night.ID, null, null).Single();
                Assert.Equal(new[] { ann.ID, night.ID }, new[] { read.Employee.ID, read.Shift.ID });
                // Open shift assignments take only a shift filter, which leaves the NIGHT one.
                Assert.Equal(night.ID, session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(Monday, Monday, night.ID, null, null).Single().Shift.ID);
            }
        }
    }
}
