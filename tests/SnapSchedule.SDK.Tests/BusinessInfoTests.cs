/*
 * Round-trip tests for the schedule SDK's business-level records: business information, portal
 * settings, configuration and number generation, locations, to-dos, app users and roles, and
 * report templates. Each test creates a new schedule file and opens a Session on it. It writes
 * records through that session's data managers and checks them in the same session. It then calls
 * SaveSchedule, reopens the file in a second session and asserts the values survived. Every
 * deletion here is requested by setting MarkedForDeletion and passing the entity back to its Save
 * method, and a read of a missing record is expected to return an object with ID 0, not null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ReportInfo;
using Xunit;
using Test = TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo.ScheduleValidationOptions.ValidationTest;

namespace SnapSchedule.SDK.Tests
{
    /// <summary>
    /// Each test uses its own TestFiles scope and file, so no state is shared between tests.
    /// </summary>
    public class BusinessInfoTests
    {
        /// <summary>
        /// Business information is a single record that already exists in a new schedule. The test
        /// edits scalar fields, the nested contact and overtime objects, and the validation
        /// options, and adds and removes child non-working days. It then checks the derived
        /// work-period and working-day answers after a reopen.
        /// </summary>
        [Fact]
        public void BusinessInformationWithPolicyDaysAndValidationOptions()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                BusinessInformation business = session.BusinessInformationDataManager.ReadBusinessInformation();
                // A new schedule already holds this record, so the read returns a stored row
                // (non-zero ID) and no create step is needed.
                Assert.NotEqual(0, business.ID);
                business.Name = "Acme";
                // The value 2 is expected to read back as DayOfWeek.Monday, so this numbering is
                // one greater than .NET's DayOfWeek, where Monday is 1.
                business.WorkWeekStartDay = 2;
                business.ContactInfo.City = "Springfield";
                business.OvertimePayPolicy.Code = "OT";
                business.OvertimePayPolicy.DailyDurationBeforeOvertime1 = 480;
                business.OvertimePayPolicy.DailyOvertimePayMultiplier1 = 1.5;
                // Together with the reference start date below, this sets the overtime period. The
                // work-period assertions after the reopen depend on it.
                business.OvertimePayPolicy.OvertimeResetFrequencyEnum = OvertimePayPolicy.Frequency.TwoWeeks;
                business.OvertimePayPolicy.ReferenceOvertimePeriodStartDate = new DateTime(2024, 1, 1);
                // Only TaskIsOverlapped is switched off. TaskIsDuplicated is left alone so the
                // later assertion can show that untouched options default to enabled.
                business.ScheduleValidationOptions.SetIsEnabled(Test.TaskIsOverlapped, false);
                business.ScheduleValidationOptions.SetColor(Test.AssignmentIsDuplicated, System.Drawing.Color.Blue);
                foreach (string day in new[] { "New Year", "Labour Day", "Christmas" })
                {
                    NonWorkingDay nonWorkingDay = new NonWorkingDay();
                    nonWorkingDay.Description = day;
                    // Count is read before Add, so the offsets are 0, 100 and 200 days. That gives
                    // 2024-01-01, 2024-04-10 and 2024-07-19 (2024 is a leap year), so each holiday
                    // gets a distinct date.
                    nonWorkingDay.Date = new DateTime(2024, 1, 1).AddDays(business.NonWorkingDays.Count * 100);
                    business.NonWorkingDays.Add(nonWorkingDay);
                }
                // A single save writes the parent record and its three new child rows together.
                Assert.True(session.BusinessInformationDataManager.SaveBusinessInformation(business));

                business = session.BusinessInformationDataManager.ReadBusinessInformation();
                // The child collection is expected to come back in insertion order. The indexes 0
                // and 1 used next rely on that.
                Assert.Equal(new[] { "New Year", "Labour Day", "Christmas" }, business.NonWorkingDays.Select(d => d.Description));
                business.NonWorkingDays[0].Description = "New Year's Day";
                business.NonWorkingDays[1].MarkedForDeletion = true;
                business.OvertimePayPolicy.DailyOvertimePayMultiplier1 = 2.0;
                Assert.True(session.BusinessInformationDataManager.SaveBusinessInformation(business));
                Assert.Equal(new[] { "New Year's Day", "Christmas" }, session.BusinessInformationDataManager.ReadBusinessInformation().NonWorkingDays.Select(d => d.Description));
                // SaveSchedule must run before the file is reopened; the reopened session only
                // sees what this call persisted.
                session.SaveSchedule();

                // The same variable is reused for the second session, and only this second session
                // is disposed by the using block.
                using (session = TestFiles.Open(file))
                {
                    business = session.BusinessInformationDataManager.ReadBusinessInformation();
                    Assert.Equal("Acme", business.Name);
                    // WorkWeekStartDay was set to 2 and comes back through the DayOfWeek view as
                    // Monday.
                    Assert.Equal(DayOfWeek.Monday, business.WorkWeekStartDayOfWeek);
                    Assert.Equal("Springfield", business.ContactInfo.City);
                    Assert.Equal("OT", business.OvertimePayPolicy.Code);
                    Assert.Equal(480, business.OvertimePayPolicy.DailyDurationBeforeOvertime1);
                    Assert.Equal(2.0, business.OvertimePayPolicy.DailyOvertimePayMultiplier1);
                    // The expected values fit two-week windows counted from the 2024-01-01
                    // reference date. 2024-01-20 is 19 days after it, and 19 / 14 is one whole
                    // period, so the window starts on 2024-01-15 and ends 13 days later, on
                    // 2024-01-28.
                    Assert.Equal(new DateTime(2024, 1, 15), business.GetWorkPeriodStartDate(new DateTime(2024, 1, 20)));
                    Assert.Equal(new DateTime(2024, 1, 28), business.GetWorkPeriodEndDate(new DateTime(2024, 1, 20)));
                    Assert.False(business.ScheduleValidationOptions.GetIsEnabled(Test.TaskIsOverlapped));
                    Assert.True(business.ScheduleValidationOptions.GetIsEnabled(Test.TaskIsDuplicated));
                    // The colors are compared through ToArgb because System.Drawing.Color equality
                    // also compares the known-color name. A value rebuilt from storage would then
                    // not equal Color.Blue even with the same ARGB.
                    Assert.Equal(System.Drawing.Color.Blue.ToArgb(), business.ScheduleValidationOptions.GetColor(Test.AssignmentIsDuplicated).ToArgb());
                    Assert.Equal(new[] { "New Year's Day", "Christmas" }, business.NonWorkingDays.Select(d => d.Description));
                    // 2024-01-01 is the date of the renamed holiday that was kept, so it must not
                    // count as a working day.
                    Assert.False(business.IsVisibleAndWorking(new DateTime(2024, 1, 1)));
                }
            }
        }

        /// <summary>
        /// The portal settings record works like business information: it already exists in a new
        /// schedule, and it is edited in place and saved twice.
        /// </summary>
        [Fact]
        public void PortalInformation()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                PortalInformation portal = session.PortalInformationDataManager.ReadPortalInformation();
                Assert.NotEqual(0, portal.ID);
                portal.CompanyCode = "ACME";
                portal.AllowPunchRequest = false;
                portal.ScheduleViewPeriodLookAhead = 14;
                portal.MaxLatePunchOutDuration = 15;
                Assert.True(session.PortalInformationDataManager.SavePortalInformation(portal));
                // The record is read again before the second edit, so the second save starts from
                // stored values, not from the object already in memory.
                portal = session.PortalInformationDataManager.ReadPortalInformation();
                Assert.Equal("ACME", portal.CompanyCode);
                portal.CompanyResource = "north";
                Assert.True(session.PortalInformationDataManager.SavePortalInformation(portal));
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    portal = session.PortalInformationDataManager.ReadPortalInformation();
                    Assert.Equal("ACME", portal.CompanyCode);
                    Assert.Equal("north", portal.CompanyResource);
                    Assert.False(portal.AllowPunchRequest);
                    // AllowTimeOffRequest is never set, so this asserts the default for a new
                    // schedule is true.
                    Assert.True(portal.AllowTimeOffRequest);
                    Assert.Equal(14, portal.ScheduleViewPeriodLookAhead);
                    Assert.Equal(15, portal.MaxLatePunchOutDuration);
                }
            }
        }

        /// <summary>
        /// The test covers configuration fields plus the number generator's flow of generate,
        /// cancel and commit for employee codes. The generator works from LastEmployeeCode.
        /// </summary>
        [Fact]
        public void ConfigurationAndNewNumbers()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                ConfigurationDataManager manager = session.ConfigurationDataManager;
                Configuration configuration = manager.ReadConfiguration();
                Assert.NotEqual(0, configuration.ID);
                configuration.LastEmployeeCode = "EMP0041";
                configuration.SmtpHost = "mail.example.com";
                configuration.SmtpPort = 587;
                configuration.SmtpUseSsl = true;
                // AddDefinitions creates definition rows in the given category. Index 0 is the
                // single "Weekly" entry, which the configuration stores as a reference.
                configuration.EmailScheduleTemplate = TestFiles.AddDefinitions(session, DefinitionCategory.CategoryEnum.EmailScheduleTemplate, "Weekly")[0];
                Assert.True(manager.SaveConfiguration(configuration));

                // Generation advances the numeric suffix of LastEmployeeCode while keeping its
                // zero padding: EMP0041 becomes EMP0042.
                Assert.Equal("EMP0042", manager.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                manager.CancelNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode);
                // Cancel rolls the reservation back, so the stored last code is still EMP0041.
                Assert.Equal("EMP0041", manager.ReadConfiguration().LastEmployeeCode);
                Assert.Equal("EMP0042", manager.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                // Two generations without a cancel in between hand out consecutive numbers, 42
                // then 43, without repeating.
                Assert.Equal("EMP0043", manager.GenerateNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode));
                manager.CommitNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode, "EMP0043");
                // This cancel follows a commit, and the reopen still expects EMP0043. A cancel
                // after a commit does not undo the committed number.
                manager.CancelNewNumber(ConfigurationDataManager.NewNumberStyle.EmployeeCode);
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    configuration = session.ConfigurationDataManager.ReadConfiguration();
                    Assert.Equal("EMP0043", configuration.LastEmployeeCode);
                    Assert.Equal("mail.example.com", configuration.SmtpHost);
                    Assert.Equal(587, configuration.SmtpPort);
                    Assert.True(configuration.SmtpUseSsl);
                    // SmtpUseCredentials is never set, so a new configuration defaults it to
                    // false.
                    Assert.False(configuration.SmtpUseCredentials);
                    // The template comes back as a full Definition whose Description can be read,
                    // not just as an ID.
                    Assert.Equal("Weekly", configuration.EmailScheduleTemplate.Description);
                }
            }
        }

        /// <summary>
        /// Locations can be read by code or by ID, and are updated and deleted through the same
        /// SaveLocation call.
        /// </summary>
        [Fact]
        public void Locations()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                LocationDataManager manager = session.LocationDataManager;
                foreach (string code in new[] { "NORTH", "SOUTH", "EAST" })
                {
                    Location location = new Location();
                    location.Code = code;
                    location.Description = code + " site";
                    location.ContactInfo.City = code + " town";
                    Assert.True(manager.SaveLocation(location));
                }
                Location north = manager.ReadLocation("NORTH");
                // The lookup by ID must return the same record as the lookup by code, including
                // its nested contact data.
                Assert.Equal("NORTH town", manager.ReadLocation(north.ID).ContactInfo.City);
                // An unknown code gives back an object with ID 0, not null. The deletion checks
                // below rely on the same rule.
                Assert.Equal(0, manager.ReadLocation("WEST").ID);
                north.Description = "Head office";
                north.ContactInfo.City = "Capital";
                Assert.True(manager.SaveLocation(north));
                Location south = manager.ReadLocation("SOUTH");
                south.MarkedForDeletion = true;
                Assert.True(manager.SaveLocation(south));
                // Three were saved and SOUTH was flagged for deletion, which leaves 2.
                Assert.Equal(2, manager.ReadLocations().Count);
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    // The codes are sorted before comparing because the test does not rely on the
                    // order ReadLocations returns.
                    Assert.Equal(new[] { "EAST", "NORTH" }, session.LocationDataManager.ReadLocations().Select(l => l.Code).OrderBy(c => c));
                    north = session.LocationDataManager.ReadLocation("NORTH");
                    Assert.Equal("Head office", north.Description);
                    Assert.Equal("Capital", north.ContactInfo.City);
                    Assert.Equal(0, session.LocationDataManager.ReadLocation("SOUTH").ID);
                }
            }
        }

        /// <summary>
        /// To-dos keep references to two definition categories, type and status, and are read back
        /// individually by the IDs set during save.
        /// </summary>
        [Fact]
        public void ToDos()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                List<Definition> types = TestFiles.AddDefinitions(session, DefinitionCategory.CategoryEnum.ToDoType, "Call", "Order");
                List<Definition> states = TestFiles.AddDefinitions(session, DefinitionCategory.CategoryEnum.ToDoStatus, "Open", "Done");
                int[] ids = new int[3];
                for (int i = 0; i < 3; i++)
                {
                    ToDo toDo = new ToDo();
                    toDo.Description = "Task " + i;
                    // i % 2 alternates the types: Call, Order, Call. The third to-do (i = 2) is
                    // therefore expected back as Call.
                    toDo.ToDoType = types[i % 2];
                    toDo.ToDoStatus = states[0];
                    toDo.DateDue = new DateTime(2024, 5, 1 + i);
                    Assert.True(session.ToDoDataManager.SaveToDo(toDo));
                    // SaveToDo fills in the new record's ID on the object passed in, and later
                    // reads use that ID.
                    ids[i] = toDo.ID;
                }
                ToDo first = session.ToDoDataManager.ReadToDo(ids[0]);
                Assert.Equal("Call", first.ToDoType.Description);
                first.ToDoStatus = states[1];
                first.IsActive = false;
                Assert.True(session.ToDoDataManager.SaveToDo(first));
                ToDo second = session.ToDoDataManager.ReadToDo(ids[1]);
                second.MarkedForDeletion = true;
                Assert.True(session.ToDoDataManager.SaveToDo(second));
                // The first to-do was made inactive but is still counted. ReadToDos drops deleted
                // rows but keeps inactive ones.
                Assert.Equal(2, session.ToDoDataManager.ReadToDos().Count);
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    Assert.Equal(new[] { "Task 0", "Task 2" }, session.ToDoDataManager.ReadToDos().Select(t => t.Description).OrderBy(d => d));
                    first = session.ToDoDataManager.ReadToDo(ids[0]);
                    Assert.Equal("Done", first.ToDoStatus.Description);
                    Assert.False(first.IsActive);
                    ToDo third = session.ToDoDataManager.ReadToDo(ids[2]);
                    Assert.Equal("Call", third.ToDoType.Description);
                    // DateDue was set as May 1 + i, so for i = 2 it is 2024-05-03.
                    Assert.Equal(new DateTime(2024, 5, 3), third.DateDue);
                    Assert.Equal(0, session.ToDoDataManager.ReadToDo(ids[1]).ID);
                }
            }
        }

        /// <summary>
        /// App users all reference a single role that is saved first, and are then listed, edited
        /// and deleted.
        /// </summary>
        [Fact]
        public void AppUsersWithTheirRoles()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                AppUserRole manager = new AppUserRole();
                manager.Description = "Manager";
                // The role must be saved before the users so that it has an ID when each user
                // points to it.
                Assert.True(session.AppUserRoleDataManager.SaveAppUserRole(manager));
                // The names are deliberately out of alphabetical order. The list assertions below
                // expect alice before carol with no sorting in the test, so ReadAppUserList
                // returns users ordered by name.
                string[] names = { "carol", "alice", "bob" };
                int[] ids = new int[3];
                for (int i = 0; i < 3; i++)
                {
                    string name = names[i];
                    AppUser user = new AppUser();
                    user.Name = name;
                    user.Password = name + "!";
                    user.AppUserRole = manager;
                    user.ContactInfo.EmailAddress = name + "@example.com";
                    Assert.True(session.AppUserDataManager.SaveAppUser(user));
                    ids[i] = user.ID;
                }
                AppUser alice = session.AppUserDataManager.ReadAppUser(ids[1]);
                Assert.Equal("Manager", alice.AppUserRole.Description);
                // A freshly read user must not be dirty, even after its role and contact details
                // are loaded.
                Assert.False(alice.IsDirty);
                Assert.Equal("alice@example.com", alice.ContactInfo.EmailAddress);
                alice.Notes = "admin";
                alice.IsActive = false;
                Assert.True(session.AppUserDataManager.SaveAppUser(alice));
                AppUser bob = session.AppUserDataManager.ReadAppUser(ids[2]);
                bob.MarkedForDeletion = true;
                Assert.True(session.AppUserDataManager.SaveAppUser(bob));
                // Alice is still listed after being made inactive. Only bob, who was flagged for
                // deletion, is gone.
                Assert.Equal(new[] { "alice", "carol" }, session.AppUserDataManager.ReadAppUserList().Select(u => u.Name));
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    List<AppUser> users = session.AppUserDataManager.ReadAppUserList();
                    Assert.Equal(new[] { "alice", "carol" }, users.Select(u => u.Name));
                    Assert.Equal("admin", users[0].Notes);
                    Assert.False(users[0].IsActive);
                    Assert.Equal("Manager", users[1].AppUserRole.Description);
                    Assert.False(users[1].IsDirty);
                    // The password reads back exactly as it was stored: carol's was set as
                    // "carol!".
                    Assert.Equal("carol!", session.AppUserDataManager.ReadAppUser(ids[0]).Password);
                    Assert.Equal(0, session.AppUserDataManager.ReadAppUser(ids[2]).ID);
                }
            }
        }

        /// <summary>
        /// Roles carry several numbered privilege integers plus a LastUpdated stamp that is set on
        /// save.
        /// </summary>
        [Fact]
        public void AppUserRoles()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                int[] ids = new int[3];
                for (int i = 0; i < 3; i++)
                {
                    AppUserRole role = new AppUserRole();
                    role.Description = "Role " + i;
                    // 1 << i gives 1, 2 and 4, so the third role is expected to have Privileges1 =
                    // 4. Privileges5 likewise gives 100, 101 and 102.
                    role.Privileges1 = 1 << i;
                    role.Privileges5 = 100 + i;
                    Assert.True(session.AppUserRoleDataManager.SaveAppUserRole(role));
                    ids[i] = role.ID;
                }
                AppUserRole first = session.AppUserRoleDataManager.ReadAppUserRole(ids[0]);
                Assert.Equal("Role 0", first.Description);
                first.Privileges3 = 7;
                first.Notes = "changed";
                // The time is taken before the save, so the InRange check proves the save stamped
                // LastUpdated with the local time at which it ran.
                DateTime beforeUpdate = DateTime.Now;
                Assert.True(session.AppUserRoleDataManager.SaveAppUserRole(first));
                Assert.InRange(session.AppUserRoleDataManager.ReadAppUserRole(ids[0]).LastUpdated, beforeUpdate, DateTime.Now);
                AppUserRole second = session.AppUserRoleDataManager.ReadAppUserRole(ids[1]);
                second.MarkedForDeletion = true;
                Assert.True(session.AppUserRoleDataManager.SaveAppUserRole(second));
                Assert.Equal(2, session.AppUserRoleDataManager.ReadAppUserRoleList().Count);
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    Assert.Equal(new[] { "Role 0", "Role 2" }, session.AppUserRoleDataManager.ReadAppUserRoleList().Select(r => r.Description).OrderBy(d => d));
                    first = session.AppUserRoleDataManager.ReadAppUserRole(ids[0]);
                    Assert.Equal(7, first.Privileges3);
                    Assert.Equal("changed", first.Notes);
                    AppUserRole third = session.AppUserRoleDataManager.ReadAppUserRole(ids[2]);
                    Assert.Equal(4, third.Privileges1);
                    Assert.Equal(102, third.Privileges5);
                    Assert.Equal(0, session.AppUserRoleDataManager.ReadAppUserRole(ids[1]).ID);
                }
            }
        }

        /// <summary>
        /// Report templates store a type definition, raw file data, default data and an IsDefault
        /// flag, and can also be read as a dictionary keyed by ID.
        /// </summary>
        [Fact]
        public void ReportTemplates()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = TestFiles.Open(file);
                Definition templateType = TestFiles.AddDefinitions(session, DefinitionCategory.CategoryEnum.TemplateType, "Roster")[0];
                int[] ids = new int[3];
                for (int i = 0; i < 3; i++)
                {
                    ReportTemplate template = new ReportTemplate();
                    template.Name = "Report " + i;
                    template.TemplateType = templateType;
                    template.FileData = "<report n='" + i + "'/>";
                    // Only the first template (i = 0) is flagged as default. After the reopen,
                    // that flag is checked on it.
                    template.IsDefault = i == 0;
                    Assert.True(session.ReportDataManager.SaveReportTemplate(template));
                    ids[i] = template.ID;
                }
                ReportTemplate first = session.ReportDataManager.ReadReportTemplate(ids[0]);
                Assert.Equal("Roster", first.TemplateType.Description);
                first.Description = "Weekly roster";
                // DefaultFileData is kept separately from FileData, so both are checked after the
                // reopen.
                first.DefaultFileData = "<default/>";
                Assert.True(session.ReportDataManager.SaveReportTemplate(first));
                ReportTemplate second = session.ReportDataManager.ReadReportTemplate(ids[1]);
                second.MarkedForDeletion = true;
                Assert.True(session.ReportDataManager.SaveReportTemplate(second));
                Assert.Equal(2, session.ReportDataManager.ReadReportTemplates().Count);
                session.SaveSchedule();

                using (session = TestFiles.Open(file))
                {
                    Dictionary<int, ReportTemplate> templates = session.ReportDataManager.ReadReportTemplateDictionary();
                    // The dictionary is keyed by template ID. With the second template deleted,
                    // exactly the first and third IDs remain.
                    Assert.Equal(new[] { ids[0], ids[2] }, templates.Keys.OrderBy(k => k));
                    Assert.Equal("Weekly roster", templates[ids[0]].Description);
                    Assert.Equal("<default/>", templates[ids[0]].DefaultFileData);
                    Assert.True(templates[ids[0]].IsDefault);
                    // The file data for i = 2 was built as "<report n='2'/>" and must come back
                    // unchanged.
                    Assert.Equal("<report n='2'/>", session.ReportDataManager.ReadReportTemplate(ids[2]).FileData);
                    Assert.Equal("Roster", templates[ids[2]].TemplateType.Description);
                }
            }
        }
    }
}
