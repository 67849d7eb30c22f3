/*
 * Exercises the schedule data layer end to end through xUnit facts, each inside a TestFiles scope
 * that supplies fresh schedule files. DatabaseManager opens a schedule into a working copy, then
 * saves, cancels or password-protects it, and the tests check the working file and the locking
 * around each call. Record access goes through the static Sql helpers on a connection taken after
 * OpenDatabase: Location rows are written through an updateable resultset and read back with a
 * parameterised query. A second class checks Formatter conversions and DateRange arithmetic with
 * worked values.
 */
using System;
using System.Data;
using System.IO;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using Xunit;
using Location = TORSATRA.SnapSchedule.SDK.Schema.Location;

namespace SnapSchedule.SDK.Tests
{
    public class DataLayerTests
    {
        [Fact]
        public void CreateOpenSaveAndCancel()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                DatabaseManager manager = new DatabaseManager();
                Assert.True(manager.OpenDatabase(file, "", false));
                // GetTemporaryFilename names the working copy the manager edits while the file is
                // open; the test expects it to exist now and to be gone once SaveDatabase writes
                // back.
                string working = manager.GetTemporaryFilename();
                Assert.True(File.Exists(working));
                Assert.True(manager.SaveDatabase(file, false));
                Assert.False(File.Exists(working));

                // The file is reopened before each further step because the earlier save is
                // expected to end the session, as the vanished working copy shows.
                Assert.True(manager.OpenDatabase(file, "", false));
                Assert.True(manager.SaveDatabase(files.PathOf("copy.sdf"), false));
                Assert.True(File.Exists(files.PathOf("copy.sdf")));

                Assert.True(manager.OpenDatabase(file, "", false));
                manager.SetDatabasePassword("secret");
                Assert.True(manager.SaveDatabase(file, false));
                bool connectionOK;
                Assert.True(manager.TestDatabasePassword(file, "secret", out connectionOK));
                Assert.False(manager.TestDatabasePassword(file, "wrong", out connectionOK));
                // connectionOK stays true after the wrong password, so a false result means a
                // rejected password rather than a failed connection.
                Assert.True(connectionOK);

                Assert.True(manager.OpenDatabase(file, "secret", false));
                working = manager.GetTemporaryFilename();
                // Cancelling is expected to drop the working copy without saving, which the next
                // assert checks.
                Assert.True(manager.CancelDatabase());
                Assert.False(File.Exists(working));
                Assert.False(manager.OpenDatabase(file, "wrong", true));
            }
        }

        [Fact]
        public void SecondEditOpenOfALockedFileIsRefused()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                DatabaseManager first = new DatabaseManager();
                Assert.True(first.OpenDatabase(file, "", false));
                // While the first manager holds the file open for editing, a second manager's open
                // is expected to fail; cancelling afterwards ends the first session.
                Assert.False(new DatabaseManager().OpenDatabase(file, "", false));
                Assert.True(first.CancelDatabase());
            }
        }

        [Fact]
        public void ResultsetRoundTrip()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                DatabaseManager manager = new DatabaseManager();
                Assert.True(manager.OpenDatabase(file, "", false));
                int firstID, secondID;
                // The static Sql helpers are called only after OpenDatabase has opened the
                // schedule.
                using (ConnectionWrapper connection = Sql.GetConnection())
                using (ResultsetWrapper resultset = Sql.CreateUpdateableResultset(connection, Location.ID, Location.IsActive, Location.Code, Location.Description, Location.ContactInfoID, Location.CustomInfoID, Location.Notes, Location.DateCreated, Location.LastUpdated))
                {
                    firstID = Insert(resultset, "NORTH", 0);
                    secondID = Insert(resultset, "SOUTH", 7);
                    // New records are expected to receive increasing IDs from SaveNewRecord.
                    Assert.True(secondID > firstID);

                    Assert.True(resultset.SeekRecord(firstID));
                    Assert.Equal("NORTH", Sql.ReadString(resultset, Location.Code));
                    Assert.Equal(0, Sql.ReadInt(resultset, Location.CustomInfoID));
                    Sql.Write(resultset, Location.Description, "North side");
                    Assert.True(resultset.Update());

                    Assert.True(resultset.SeekRecord(secondID));
                    Assert.Equal(7, Sql.ReadInt(resultset, Location.CustomInfoID));
                    Assert.True(resultset.Delete());
                    // After Delete, seeking the removed ID is expected to fail.
                    Assert.False(resultset.SeekRecord(secondID));
                }

                DataTable table;
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    CommandWrapper command = Sql.CreateCommand("SELECT * FROM Location WHERE Code = @code", connection);
                    // The parameter is lowercase while the stored code is NORTH, so the single
                    // expected row relies on the Code comparison ignoring case.
                    Sql.SetParameter(command, "@code", Location.Code, "north");
                    table = Sql.ExecuteDataSet(command).Tables[0];
                }
                Assert.Equal(1, table.Rows.Count);
                Assert.Equal("North side", Sql.ReadString(table.Rows[0], Location.Description));
                // IsActive reads back true from the value Insert wrote.
                Assert.True(Sql.ReadBoolean(table.Rows[0], Location.IsActive));
                // Releases the shared connection before the schedule is saved back to its file.
                Sql.ReleaseConnection();
                Assert.True(manager.SaveDatabase(file, false));
            }
        }

        /// <summary>
        /// Adds one Location through the resultset: CreateNewRecord starts the row, every column
        /// but ID and LastUpdated is written, ContactInfoID is fixed at 1, and the ID reported by
        /// SaveNewRecord is returned.
        /// </summary>
        private static int Insert(ResultsetWrapper resultset, string code, int customInfoID)
        {
            Assert.True(resultset.CreateNewRecord());
            Sql.Write(resultset, Location.IsActive, true);
            Sql.Write(resultset, Location.Code, code);
            Sql.Write(resultset, Location.Description, "");
            Sql.Write(resultset, Location.ContactInfoID, 1);
            Sql.Write(resultset, Location.CustomInfoID, customInfoID);
            Sql.Write(resultset, Location.Notes, "");
            Sql.Write(resultset, Location.DateCreated, DateTime.Now);
            int id;
            Assert.True(resultset.SaveNewRecord(out id));
            return id;
        }
    }

    public class FrameworkRuleTests
    {
        [Fact]
        public void FormatterRules()
        {
            // FormatInteger(42) is expected to give plain 42 with no padding.
            Assert.Equal("EMP42", "EMP" + Formatter.FormatInteger(42));
            // Durations are in minutes: 90 minutes is 1.5 hours, and 10 hours is 600 minutes.
            Assert.Equal(1.5, Formatter.DurationToHours(90));
            Assert.Equal(600, Formatter.HoursToDuration(10));
            Assert.Equal(5d, Formatter.StringToSystemDouble("5"));
            Assert.Equal(5.5d, Formatter.StringToSystemDouble("5.5"));
            // Empty input is only checked not to give 5; invalid text given to StringToInteger
            // leaves 0 in the out value.
            Assert.NotEqual(5d, Formatter.StringToSystemDouble(""));
            int value;
            Formatter.StringToInteger("x", out value);
            Assert.Equal(0, value);
        }

        [Fact]
        public void DateRangeRules()
        {
            // 1900-01-01 is day zero and the time of day is ignored, so 23:00 on that day still
            // maps to 0.
            Assert.Equal(0, DateRange.DateToDaysOffset(new DateTime(1900, 1, 1, 23, 0, 0)));
            Assert.Equal(1, DateRange.DateToDaysOffset(new DateTime(1900, 1, 2)));
            DateRange day = new DateRange(new DateTime(2026, 1, 5, 8, 0, 0), new DateTime(2026, 1, 5, 17, 0, 0));
            DateRange late = new DateRange(new DateTime(2026, 1, 5, 15, 0, 0), new DateTime(2026, 1, 5, 23, 0, 0));
            // The 8:00-17:00 and 15:00-23:00 ranges share 15:00-17:00, which is 120 minutes.
            Assert.Equal(120, DateRange.Intersection(day, late).DurationMinutes());
            DateRange night = new DateRange(new DateTime(2026, 1, 5, 20, 0, 0), new DateTime(2026, 1, 6, 2, 0, 0));
            // 20:00 to 02:00 the next day starts after 17:00, so the intersection has zero length.
            Assert.Equal(0, DateRange.Intersection(day, night).DurationMinutes());
        }
    }
}
