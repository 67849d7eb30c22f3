/*
 * Exercises the employee-side data managers of a Session against a schedule file that each test
 * gets from TestFiles.NewSchedule. The areas covered are employees with their child lists, weekly
 * and dated availability, definition categories, time-off reasons, time-off schedules and time-off
 * requests. Each test saves entities, reads them back by ID, by code or by range, edits some and
 * marks others for deletion. It then runs one check delegate twice: on the live session, and again
 * after SaveSchedule and reopening the file. That way the same assertions cover both the in-memory
 * result and what was written. Records that were deleted are expected to come back from a read as
 * an object with ID 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using Xunit;
using Category = TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.DefinitionCategory.CategoryEnum;
using Task = TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo.Task;

namespace SnapSchedule.SDK.Tests
{
    public class EmployeeInfoTests
    {
        /// <summary>
        /// Anchor for every date in these tests. The availability rows are keyed by DayOfWeek, so
        /// offsets such as AddDays(4) for Friday and AddDays(7) or AddDays(14) for later Mondays
        /// only line up because this value is a Monday at midnight.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2026, 1, 5);

        /// <summary>
        /// Builds a recurring availability row for one weekday with whole-hour bounds. No
        /// ExceptionDate is set, so the row applies to every such weekday. An end hour below the
        /// start, as in Weekly(Friday, 22, 6), gives a span that runs past midnight into the next
        /// day.
        /// </summary>
        private static AvailabilitySchedule Weekly(DayOfWeek day, int startHour, int endHour)
        {
            AvailabilitySchedule row = new AvailabilitySchedule(day);
            row.StartTime = new TimeSpan(startHour, 0, 0);
            row.EndTime = new TimeSpan(endHour, 0, 0);
            return row;
        }

        /// <summary>
        /// Saves a minimal employee whose Name is built from the code, so "ANN" becomes "ANN name".
        /// The test fails at once if SaveEmployee reports false. The returned object carries the ID
        /// set by the save, which callers later compare against reads.
        /// </summary>
        private static Employee SaveEmployee(Session session, string code)
        {
            Employee employee = new Employee();
            employee.Code = code;
            employee.Name = code + " name";
            Assert.True(session.EmployeeDataManager.SaveEmployee(employee));
            return employee;
        }

        /// <summary>
        /// Same pattern for a time-off reason: Description is the code plus " day", and the save
        /// result is asserted so callers can rely on the returned reason being stored.
        /// </summary>
        private static TimeOffReason SaveReason(Session session, string code)
        {
            TimeOffReason reason = new TimeOffReason();
            reason.Code = code;
            reason.Description = code + " day";
            Assert.True(session.TimeOffReasonDataManager.SaveTimeOffReason(reason));
            return reason;
        }

        [Fact]
        public void Employees()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                // The definitions, locations and tasks are saved first. Ann's child rows then
                // point at stored records, and the later assertions compare against their IDs and
                // descriptions.
                Definition cook = TestFiles.AddDefinitions(session, Category.Position, "Cook")[0];
                Definition forklift = TestFiles.AddDefinitions(session, Category.Skill, "Forklift")[0];
                Definition firstAid = TestFiles.AddDefinitions(session, Category.Skill, "First aid")[0];
                Definition cover = TestFiles.AddDefinitions(session, Category.AssignmentReason, "Cover")[0];
                Location north = new Location() { Code = "NORTH", Description = "North site" };
                Location south = new Location() { Code = "SOUTH", Description = "South site" };
                Task till = new Task() { Code = "TILL", Description = "Till" };
                Task stock = new Task() { Code = "STOCK", Description = "Stock" };
                Assert.True(session.LocationDataManager.SaveLocation(north) && session.LocationDataManager.SaveLocation(south));
                Assert.True(session.TaskDataManager.SaveTask(till) && session.TaskDataManager.SaveTask(stock));

                // Ann fills every area the manager persists: scalar fields, contact, custom and
                // picture info, and each child list. Lists that a later edit trims get two
                // entries, so exactly one is expected to survive.
                Employee ann = new Employee() { Code = "ANN", Name = "Ann", Position = cook, HourlyCost = 12.5m };
                ann.ContactInfo.EmailAddress = "ann@example.com";
                ann.CustomInfo.CustomText1 = "badge 7";
                ann.CustomInfo.CustomNumber2 = 4.5;
                ann.PictureInfo.Picture = new Bitmap(3, 2);
                ann.EmployeeSkills.Add(new EmployeeSkill(forklift));
                ann.EmployeeSkills.Add(new EmployeeSkill(firstAid));
                ann.EmployeeLocations.Add(new EmployeeLocation(north) { IsHome = true });
                ann.EmployeeLocations.Add(new EmployeeLocation(south));
                ann.EmployeeAssignmentReasons.Add(new EmployeeAssignmentReason(cover));
                ann.EmployeeTasks.Add(new EmployeeTask(till));
                ann.EmployeeTasks.Add(new EmployeeTask(stock));
                ann.AvailabilitySchedules.Add(Weekly(DayOfWeek.Monday, 8, 17));
                ann.AvailabilitySchedules.Add(Weekly(DayOfWeek.Tuesday, 9, 12));
                // beforeCreate and afterCreate bracket the first save so DateCreated can be
                // checked after the file is reopened.
                DateTime beforeCreate = DateTime.Now;
                Assert.True(session.EmployeeDataManager.SaveEmployee(ann));
                DateTime afterCreate = DateTime.Now;
                // Bob gives ReadEmployees a second row to count and is later the target of a
                // whole-employee deletion.
                Employee bob = new Employee() { Code = "BOB", Name = "Bob" };
                bob.PictureInfo.Picture = new Bitmap(1, 1);
                bob.EmployeeSkills.Add(new EmployeeSkill(forklift));
                Assert.True(session.EmployeeDataManager.SaveEmployee(bob));

                // Reads by ID and by code both return the stored employee with its child lists;
                // the read by code is compared by ID only.
                Employee read = session.EmployeeDataManager.ReadEmployee(ann.ID);
                Assert.Equal("ann@example.com", read.ContactInfo.EmailAddress);
                Assert.Equal(2, read.EmployeeSkills.Count);
                Assert.Equal(bob.ID, session.EmployeeDataManager.ReadEmployee("BOB").ID);
                Assert.Equal(2, session.EmployeeDataManager.ReadEmployees().Count);

                // Edits go through the read copy. Changed fields overwrite the stored ones, and
                // child rows flagged MarkedForDeletion are removed on save. One skill, one task
                // and one availability row are dropped, so check expects a single survivor of
                // each.
                read.Name = "Ann Lee";
                read.ContactInfo.EmailAddress = "lee@example.com";
                read.PictureInfo.Picture = new Bitmap(4, 2);
                read.EmployeeSkills.Find(s => s.Skill.ID == forklift.ID).MarkedForDeletion = true;
                read.EmployeeTasks.Find(t => t.Task.ID == stock.ID).MarkedForDeletion = true;
                read.AvailabilitySchedules.Find(a => a.DayOfWeek == DayOfWeek.Tuesday).MarkedForDeletion = true;
                Assert.True(session.EmployeeDataManager.SaveEmployee(read));
                // Changed after the save and never saved again; check still expects "Ann Lee", so
                // edits made to an object after its save do not reach the stored data.
                read.Name = "not saved";
                // Bob is re-read before deletion. Setting MarkedForDeletion on the employee itself
                // makes SaveEmployee delete him, and check then expects reading "BOB" to give ID
                // 0.
                bob = session.EmployeeDataManager.ReadEmployee("BOB");
                bob.MarkedForDeletion = true;
                Assert.True(session.EmployeeDataManager.SaveEmployee(bob));
                // Shared assertions for the live session and for the reopened file. A picture size
                // of 4x2 shows the replacement bitmap won over the 3x2 one.
                // HomeLocationDescription comes from the location flagged IsHome.
                Action<Session> check = delegate(Session current)
                {
                    Employee saved = Assert.Single(current.EmployeeDataManager.ReadEmployees());
                    Assert.Equal("Ann Lee", saved.Name);
                    Assert.Equal("Cook", saved.Position.Description);
                    Assert.Equal(12.5m, saved.HourlyCost);
                    Assert.Equal("lee@example.com", saved.ContactInfo.EmailAddress);
                    Assert.Equal("badge 7", saved.CustomInfo.CustomText1);
                    Assert.Equal(4.5, saved.CustomInfo.CustomNumber2);
                    Assert.Equal(new Size(4, 2), saved.PictureInfo.Picture.Size);
                    Assert.Equal("First aid", Assert.Single(saved.EmployeeSkills).Skill.Description);
                    Assert.Equal(2, saved.EmployeeLocations.Count);
                    Assert.Equal("North site", saved.HomeLocationDescription);
                    Assert.Equal(cover.ID, Assert.Single(saved.EmployeeAssignmentReasons).AssignmentReason.ID);
                    Assert.Equal("Till", Assert.Single(saved.EmployeeTasks).Task.Description);
                    Assert.True(saved.IsTaskAllowed(till.ID) && !saved.IsTaskAllowed(stock.ID));
                    AvailabilitySchedule monday = Assert.Single(saved.AvailabilitySchedules);
                    Assert.Equal(DayOfWeek.Monday, monday.DayOfWeek);
                    Assert.Equal(new TimeSpan(17, 0, 0), monday.EndTime);
                    Assert.Equal(0, current.EmployeeDataManager.ReadEmployee("BOB").ID);
                };
                check(session);
                // SaveSchedule is what lets the changes survive a reopen; the second reopen below
                // shows that a save without it is lost.
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    check(session);
                    Employee discarded = session.EmployeeDataManager.ReadEmployee(ann.ID);
                    // DateCreated must lie between the clocks read around the first save, with the
                    // lower bound one millisecond below beforeCreate so a stored value just under
                    // the captured clock still passes.
                    Assert.InRange(discarded.DateCreated, beforeCreate.AddMilliseconds(-1), afterCreate);
                    // This task is saved through the manager, but the session is disposed without
                    // SaveSchedule. The next open therefore expects Ann to hold only Till.
                    discarded.EmployeeTasks.Add(new EmployeeTask(stock));
                    Assert.True(session.EmployeeDataManager.SaveEmployee(discarded));
                }
                using (session = TestFiles.Open(file))
                {
                    // Cal allows only STOCK, so IsTaskAllowed answers per employee from that
                    // employee's own EmployeeTasks rows. Meanwhile Ann's discarded STOCK row stays
                    // absent.
                    Employee cal = new Employee() { Code = "CAL", Name = "Cal" };
                    cal.EmployeeTasks.Add(new EmployeeTask(stock));
                    Assert.True(session.EmployeeDataManager.SaveEmployee(cal));
                    List<Employee> employees = session.EmployeeDataManager.ReadEmployees();
                    Assert.True(employees.Find(e => e.Code == "CAL").IsTaskAllowed(stock.ID));
                    Assert.Equal("Till", Assert.Single(employees.Find(e => e.Code == "ANN").EmployeeTasks).Task.Description);
                }
            }
        }

        [Fact]
        public void AvailabilityRules()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                // friday is Monday plus four days. With the Friday 22-6 row, friday.AddHours(29)
                // is Saturday 05:00, still inside the overnight span.
                DateTime friday = Monday.AddDays(4);
                Employee ann = new Employee() { Code = "ANN" };
                // The two Monday rows meet at 12:00, and the 09:00-16:00 check below spans both,
                // so adjacent rows count as one continuous window.
                ann.AvailabilitySchedules.Add(Weekly(DayOfWeek.Monday, 8, 12));
                ann.AvailabilitySchedules.Add(Weekly(DayOfWeek.Monday, 12, 17));
                ann.AvailabilitySchedules.Add(Weekly(DayOfWeek.Friday, 22, 6));
                // A row with ExceptionDate applies to that date only. On Monday+7 it replaces the
                // weekly Monday rows, so 09:00-10:00 is refused while 14:00-16:00 is accepted.
                AvailabilitySchedule afternoon = Weekly(DayOfWeek.Monday, 14, 16);
                afternoon.ExceptionDate = Monday.AddDays(7);
                ann.AvailabilitySchedules.Add(afternoon);
                // A dated row with IsAvailable false and no times makes Monday+14 yield no
                // availability ranges at all.
                ann.AvailabilitySchedules.Add(new AvailabilitySchedule() { ExceptionDate = Monday.AddDays(14), IsAvailable = false });
                Assert.True(session.EmployeeDataManager.SaveEmployee(ann));
                // The file is saved and reopened before any check, so the rules run on rows loaded
                // back from the file.
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    Employee saved = session.EmployeeDataManager.ReadEmployee("ANN");
                    Assert.True(saved.IsAvailable(new DateRange(Monday.AddHours(9), Monday.AddHours(16))));
                    // 07:00-09:00 starts before the 08:00 row, so the whole range is rejected even
                    // though part of it is covered.
                    Assert.False(saved.IsAvailable(new DateRange(Monday.AddHours(7), Monday.AddHours(9))));
                    // No Tuesday row exists, so that day yields no ranges.
                    Assert.Empty(saved.FindAvailabilityDateRanges(Monday.AddDays(1)));
                    Assert.False(saved.IsAvailable(new DateRange(Monday.AddDays(7).AddHours(9), Monday.AddDays(7).AddHours(10))));
                    Assert.True(saved.IsAvailable(new DateRange(Monday.AddDays(7).AddHours(14), Monday.AddDays(7).AddHours(16))));
                    Assert.Empty(saved.FindAvailabilityDateRanges(Monday.AddDays(14)));
                    // Overnight cases: Friday 23:00 to Saturday 05:00 and Saturday 01:00 to 06:00
                    // both fall within 22:00-06:00. Saturday 05:00 to 07:00 runs past 06:00 and
                    // fails.
                    Assert.True(saved.IsAvailable(new DateRange(friday.AddHours(23), friday.AddHours(29))));
                    Assert.True(saved.IsAvailable(new DateRange(friday.AddHours(25), friday.AddHours(30))));
                    Assert.False(saved.IsAvailable(new DateRange(friday.AddHours(29), friday.AddHours(31))));
                }
            }
        }

        [Fact]
        public void DefinitionCategories()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                // Reads the Skill category by its enum and adds two definitions whose DisplayOrder
                // is the reverse of their insertion order.
                DefinitionCategory skills = session.DefinitionDataManager.ReadDefinitionCategory(Category.Skill);
                skills.Definitions.Add(new Definition() { Description = "Welding", DisplayOrder = 2 });
                skills.Definitions.Add(new Definition() { Description = "Driving", DisplayOrder = 1, Value2 = "30" });
                Assert.True(session.DefinitionDataManager.SaveDefinitionCategory(skills));

                // Re-read by the category's ID. The descriptions come back as Driving then
                // Welding, following DisplayOrder 1 and 2 rather than insertion order, and
                // Category holds the text "Skill".
                DefinitionCategory byID = session.DefinitionDataManager.ReadDefinitionCategory(skills.ID);
                Assert.Equal("Skill", byID.Category);
                Assert.Equal(new[] { "Driving", "Welding" }, byID.Definitions.ConvertAll(d => d.Description));
                // Index 0 is Driving because of that ordering. It is renamed while Welding is
                // marked for deletion, both in the same save.
                byID.Definitions[0].Description = "Driving licence";
                byID.Definitions[1].MarkedForDeletion = true;
                Assert.True(session.DefinitionDataManager.SaveDefinitionCategory(byID));
                // Value2 "30" has to survive the rename, and the untouched Team category is
                // expected to be empty in a new file.
                Action<Session> check = delegate(Session current)
                {
                    Definition driving = Assert.Single(current.DefinitionDataManager.ReadDefinitionCategory(Category.Skill).Definitions);
                    Assert.Equal("Driving licence", driving.Description);
                    Assert.Equal("30", driving.Value2);
                    Assert.Empty(current.DefinitionDataManager.ReadDefinitionCategory(Category.Team).Definitions);
                };
                check(session);
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    check(session);
                }
            }
        }

        [Fact]
        public void TimeOffReasons()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                TimeOffReasonDataManager manager = session.TimeOffReasonDataManager;
                // SICK is saved after TRIP, and IsPaid and AllDayDuration are set so the later
                // rename can be shown to leave them intact.
                TimeOffReason sick = new TimeOffReason() { Code = "SICK", Description = "Sick", IsPaid = true, AllDayDuration = 450 };
                TimeOffReason trip = SaveReason(session, "TRIP");
                Assert.True(manager.SaveTimeOffReason(sick));

                Assert.Equal(450, manager.ReadTimeOffReason(sick.ID).AllDayDuration);
                // ReadTimeOffReason is checked both by ID and by code.
                Assert.Equal(trip.ID, manager.ReadTimeOffReason("TRIP").ID);
                Assert.Equal(2, manager.ReadTimeOffReasons().Count);
                // The rename goes through a freshly read copy, while the delete uses the object
                // TRIP was first saved with. SaveTimeOffReason accepts both.
                TimeOffReason changed = manager.ReadTimeOffReason("SICK");
                changed.Description = "Sick leave";
                Assert.True(manager.SaveTimeOffReason(changed));
                trip.MarkedForDeletion = true;
                Assert.True(manager.SaveTimeOffReason(trip));
                Action<Session> check = delegate(Session current)
                {
                    TimeOffReason saved = Assert.Single(current.TimeOffReasonDataManager.ReadTimeOffReasons());
                    Assert.Equal("Sick leave", saved.Description);
                    Assert.True(saved.IsPaid);
                    Assert.Equal(0, current.TimeOffReasonDataManager.ReadTimeOffReason("TRIP").ID);
                };
                check(session);
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    check(session);
                }
            }
        }

        [Fact]
        public void TimeOffSchedules()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                Employee ann = SaveEmployee(session, "ANN");
                TimeOffReason sick = SaveReason(session, "SICK");
                TimeOffScheduleDataManager manager = session.TimeOffScheduleDataManager;
                // morning starts at 08:00 for Duration 240 minutes. allDay sets no times and
                // relies on IsAllDay.
                TimeOffSchedule morning = new TimeOffSchedule(ann, sick) { Date = Monday, StartTime = new TimeSpan(8, 0, 0), Duration = 240, Notes = "dentist" };
                TimeOffSchedule allDay = new TimeOffSchedule(ann, sick) { Date = Monday.AddDays(2), IsAllDay = true };
                Assert.True(manager.SaveTimeOffSchedule(morning) && manager.SaveTimeOffSchedule(allDay));

                Assert.Equal("SICK", manager.ReadTimeOffSchedule(morning.ID).TimeOffReason.Code);
                // The range Monday to Monday+1 excludes allDay on Monday+2, so only morning comes
                // back. The week range returns both, ordered morning then allDay.
                Assert.Equal(morning.ID, Assert.Single(manager.ReadTimeOffSchedules(Monday, Monday.AddDays(1))).ID);
                List<TimeOffSchedule> week = manager.ReadTimeOffSchedules(Monday, Monday.AddDays(6));
                Assert.Equal(new[] { morning.ID, allDay.ID }, week.ConvertAll(s => s.ID));
                // Duration drops to 180, so check expects EndTime 08:00 + 180 minutes = 11:00,
                // derived from StartTime and Duration.
                week[0].Duration = 180;
                Assert.True(manager.SaveTimeOffSchedule(week[0]));
                allDay.MarkedForDeletion = true;
                Assert.True(manager.SaveTimeOffSchedule(allDay));
                Action<Session> check = delegate(Session current)
                {
                    TimeOffSchedule saved = Assert.Single(current.TimeOffScheduleDataManager.ReadTimeOffSchedules(Monday, Monday.AddDays(6)));
                    Assert.Equal(new TimeSpan(11, 0, 0), saved.EndTime);
                    Assert.Equal("dentist", saved.Notes);
                    Assert.Equal(ann.ID, saved.Employee.ID);
                    Assert.Equal(sick.ID, saved.TimeOffReason.ID);
                    // Reading the deleted schedule by its old ID yields an object with ID 0.
                    Assert.Equal(0, current.TimeOffScheduleDataManager.ReadTimeOffSchedule(allDay.ID).ID);
                };
                check(session);
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    check(session);
                }
            }
        }

        [Fact]
        public void TimeOffRequests()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                Employee ann = SaveEmployee(session, "ANN");
                Employee bob = SaveEmployee(session, "BOB");
                TimeOffReason trip = SaveReason(session, "TRIP");
                TimeOffRequestDataManager manager = session.TimeOffRequestDataManager;
                // first has a 13:00 start and 120 minutes. second belongs to Bob, sets no
                // StartTime, runs 480 minutes and has StatusValue 2.
                TimeOffRequest first = new TimeOffRequest(ann, trip) { Date = Monday, StartTime = new TimeSpan(13, 0, 0), Duration = 120 };
                TimeOffRequest second = new TimeOffRequest(bob, trip) { Date = Monday.AddDays(3), Duration = 480, StatusValue = 2 };
                Assert.True(manager.SaveTimeOffRequest(first) && manager.SaveTimeOffRequest(second));

                Assert.Equal("TRIP", manager.ReadTimeOffRequest(second.ID).TimeOffReason.Code);
                // With null for the remaining two arguments, the employee overload returns only
                // Ann's single request.
                Assert.Equal(first.ID, Assert.Single(manager.ReadTimeOffRequests(ann.ID, null, null)).ID);
                // The date overload from Monday to Monday+3 includes second, which is dated
                // exactly Monday+3, so both requests are counted.
                Assert.Equal(2, manager.ReadTimeOffRequests(Monday, Monday.AddDays(3)).Count);
                TimeOffRequest changed = manager.ReadTimeOffRequest(first.ID);
                // Only StatusValue changes; check confirms StartTime and Duration were kept.
                changed.StatusValue = 3;
                Assert.True(manager.SaveTimeOffRequest(changed));
                second.MarkedForDeletion = true;
                Assert.True(manager.SaveTimeOffRequest(second));
                Action<Session> check = delegate(Session current)
                {
                    TimeOffRequest saved = Assert.Single(current.TimeOffRequestDataManager.ReadTimeOffRequests(Monday, Monday.AddDays(6)));
                    Assert.Equal(3, saved.StatusValue);
                    Assert.Equal(new TimeSpan(13, 0, 0), saved.StartTime);
                    Assert.Equal(120, saved.Duration);
                    Assert.Equal(ann.ID, saved.Employee.ID);
                    // Bob's only request was deleted, so filtering by his ID gives an empty list.
                    Assert.Empty(current.TimeOffRequestDataManager.ReadTimeOffRequests(bob.ID, null, null));
                    Assert.Equal(0, current.TimeOffRequestDataManager.ReadTimeOffRequest(second.ID).ID);
                };
                check(session);
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    check(session);
                }
            }
        }
    }
}
