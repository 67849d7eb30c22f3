/*
 * Builds an example schedule from scratch. It deletes any old file, creates an empty SQL Server
 * Compact database and runs the schema script on it. It then fills the file through one Session: a
 * location, a shift, two employees and their Monday assignments, ending with SaveSchedule. A
 * second Session reopens the file and prints what was stored. It also sums one employee's planned
 * hours and pay day by day through PayData and prints the labor cost rows that have work. The
 * schema must exist before OpenSchedule is called.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Text.RegularExpressions;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessRules;
using TORSATRA.SnapSchedule.SDK.ReportExtensions;

namespace CreateSchedule
{
    /// <summary>
    /// Creates a new schedule file (the host's part), fills it through Session, saves it and
    /// reads it back read-only. Usage: CreateSchedule.exe [file]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Relative paths resolve against the current directory; this full path is printed and
            // passed to both sessions.
            string file = Path.GetFullPath(args.Length > 0 ? args[0] : "example.sdf");
            // The database is always rebuilt, so a file left by an earlier run is removed before
            // CreateDatabase runs.
            if (File.Exists(file))
                File.Delete(file);
            // The schema script is looked up beside the executable, not in the current directory.
            CreateScheduleFile(file, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScheduleSchema.sql")));

            // Steps back to this week's Monday. Sunday (0) gives (0+6)%7 = 6 days back, Wednesday
            // (3) gives 2 and Monday (1) gives 0.
            DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            Session session = new Session();
            session.OpenSchedule(file);
            Location location = new Location();
            location.Code = "MAIN";
            location.Description = "Main store";
            session.LocationDataManager.SaveLocation(location);

            Shift shift = new Shift();
            shift.Code = "DAY";
            shift.Description = "Day shift";
            shift.Location = location;
            shift.StartTime = new TimeSpan(8, 0, 0);
            // Durations are minutes, so 8 * 60 = 480 is an eight-hour shift starting at 08:00.
            shift.Duration = 8 * 60;
            session.ShiftDataManager.SaveShift(shift);

            foreach (string name in new string[] { "Ann Lee", "Bob Cruz" })
            {
                Employee employee = new Employee();
                // The code is the first three characters upper-cased; the first entry yields the
                // "ANN" that ReadEmployee looks up below.
                employee.Code = name.Substring(0, 3).ToUpper();
                employee.Name = name;
                employee.HourlyCost = 20m;
                session.EmployeeDataManager.SaveEmployee(employee);
                ShiftAssignment assignment = new ShiftAssignment();
                assignment.Shift = shift;
                assignment.Employee = employee;
                assignment.Date = monday;
                session.ShiftAssignmentDataManager.SaveShiftAssignment(assignment);
            }
            session.SaveSchedule();

            session = new Session();
            // Opens the saved file in a fresh session with true as the third argument; every read
            // below goes through this session.
            session.OpenSchedule(file, string.Empty, true);
            Console.WriteLine("Schedule file: {0}", file);
            foreach (Location each in session.LocationDataManager.ReadLocations())
                Console.WriteLine("Location {0}: {1}", each.Code, each.Description);
            foreach (Employee each in session.EmployeeDataManager.ReadEmployees())
                Console.WriteLine("Employee {0}: {1}, {2:0.00} an hour", each.Code, each.Name, each.HourlyCost);
            foreach (ShiftAssignment each in session.ShiftAssignmentDataManager.ReadShiftAssignments(monday, monday.AddDays(6),
                session.ShiftDataManager.ReadShiftDictionary(), session.EmployeeDataManager.ReadEmployeeDictionary(), session.TaskDataManager.ReadTaskDictionary()))
                Console.WriteLine("{0:yyyy-MM-dd} {1} {2}-{3}: {4}", each.Date, each.Shift.Code, each.StartTime, each.EndTime, each.Employee.Name);

            // Built from monday and 7. Its dates drive the daily pay loop, and its StartDate and
            // EndDate bound the report.
            DateRange week = new DateRange(monday, 7);
            PayData payData = new PayData(session, week);
            Employee first = session.EmployeeDataManager.ReadEmployee("ANN");
            double hours = 0;
            decimal pay = 0;
            foreach (DateTime date in week.GetAllDates())
            {
                hours += payData.GetPayDataDaily(first.ID, date).Planned.TotalWorkHours;
                pay += payData.GetPayDataDaily(first.ID, date).Planned.TotalPay;
            }
            Console.WriteLine("Planned pay of {0} for the week: {1:0.##} hours, {2:0.00}", first.Name, hours, pay);

            DataTable report = new LaborCostExtension().GenerateReportDataSet(session, PayData.PayDataType.Planned, week.StartDate, week.EndDate, false).Tables[0];
            Console.WriteLine("Labor cost report, days with work:");
            // DataTable.Select takes a column expression, so days with zero work hours are left
            // out.
            foreach (DataRow row in report.Select("TotalWorkHours > 0"))
                Console.WriteLine("  {0} {1:yyyy-MM-dd}: {2} hours, cost {3:0.00}", row["EmployeeName"], row["Date"], row["TotalWorkHours"], row["TotalCost"]);
            session.Dispose();
            return 0;
        }

        /// <summary>
        /// Creates the file through the SQL Server Compact API and runs the script's statements,
        /// which lines holding GO separate.
        /// </summary>
        private static void CreateScheduleFile(string file, string script)
        {
            string connectionString = "Data Source=" + file;
            using (SqlCeEngine engine = new SqlCeEngine(connectionString))
            {
                engine.CreateDatabase();
            }
            using (SqlCeConnection connection = new SqlCeConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                // Multiline makes ^ and $ match at each line, so only a line holding GO alone
                // splits the script. GO may be in any case, with trailing spaces or a \r. Example:
                // "CREATE TABLE A (...)\nGO\nCREATE TABLE B (...)\nGO\n" gives two statements and
                // a trailing blank piece.
                foreach (string statement in Regex.Split(script, @"^GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    // Skips whitespace-only pieces, such as the one after a final GO.
                    if (statement.Trim().Length == 0)
                        continue;
                    using (SqlCeCommand command = new SqlCeCommand(statement, connection))
                    {
                        // Pieces run one per command in script order, so later statements can use
                        // tables made by earlier ones.
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
