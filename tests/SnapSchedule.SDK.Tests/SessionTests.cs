/*
 * Checks how a Session opens, saves and lets go of schedule files. It covers saving in place or
 * under another name, with or without a password, losing unsaved work on Dispose, read-only opens,
 * and connection-string connects. It also covers refusals for a file another session holds, a
 * wrong password, or another schedule version. Each test makes its files inside a TestFiles scope
 * and checks results by reopening the file in a fresh session. Refusals arrive as
 * ScheduleFileOperationException with the specific cause as InnerException, so the assertions
 * check both layers.
 */
using System;
using System.IO;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.Exceptions;
using Xunit;

namespace SnapSchedule.SDK.Tests
{
    public class SessionTests
    {
        /// <summary>
        /// Builds the description from the code, so "NORTH" reads back as "NORTH site". Asserting
        /// the save result stops the test here rather than at a later count.
        /// </summary>
        private static void AddLocation(Session session, string code)
        {
            Location location = new Location();
            location.Code = code;
            location.Description = code + " site";
            Assert.True(session.LocationDataManager.SaveLocation(location));
        }

        [Fact]
        public void OpenSaveAndReopen()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                // This session is never disposed before the next open, so that open depends on
                // SaveSchedule leaving the file free to open again.
                Session session = TestFiles.Open(file);
                AddLocation(session, "NORTH");
                session.SaveSchedule();

                session = TestFiles.Open(file);
                Assert.Equal("NORTH site", session.LocationDataManager.ReadLocation("NORTH").Description);
                AddLocation(session, "SOUTH");
                // SOUTH goes only to the copy. After reopening, the original still holds just
                // NORTH and the copy holds both.
                session.SaveSchedule(files.PathOf("copy.sdf"), null);

                session = TestFiles.Open(file);
                Assert.Single(session.LocationDataManager.ReadLocations());
                // Saving over the same path with a password means later opens must supply it,
                // which is why the explicit OpenSchedule call follows.
                session.SaveSchedule(file, "secret");

                session = new Session();
                session.OpenSchedule(file, "secret", false);
                Assert.Single(session.LocationDataManager.ReadLocations());
                session.Dispose();

                session = TestFiles.Open(files.PathOf("copy.sdf"));
                Assert.Equal(2, session.LocationDataManager.ReadLocations().Count);
                session.Dispose();
            }
        }

        [Fact]
        public void DisposeDiscardsUnsavedChanges()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                using (Session session = TestFiles.Open(file))
                {
                    // Leaving the using block disposes the session without SaveSchedule, so NORTH
                    // never reaches the file.
                    AddLocation(session, "NORTH");
                }
                using (Session session = TestFiles.Open(file))
                {
                    Assert.Empty(session.LocationDataManager.ReadLocations());
                }
            }
        }

        [Fact]
        public void ReadOnlyOpenSavesOnlyUnderAnotherName()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session holder = TestFiles.Open(file);
                AddLocation(holder, "WEST");
                Session session = new Session();
                // This read-only open succeeds while holder still has the file, unlike the plain
                // second open that RefusalsCarryTheCause shows being refused.
                session.OpenSchedule(file, "", true);
                AddLocation(session, "NORTH");
                // Saving over the held file is refused with the lock as the cause, while saving to
                // another name on the next line goes through.
                ScheduleFileOperationException refused = Assert.Throws<ScheduleFileOperationException>(() => session.SaveSchedule(file, null));
                Assert.IsType<ScheduleFileLockedException>(refused.InnerException);
                session.SaveSchedule(files.PathOf("copy.sdf"), null);
                holder.SaveSchedule();

                // Each file keeps only its own session's work: the copy lacks holder's WEST and
                // the original lacks the read-only session's NORTH.
                using (Session reopened = TestFiles.Open(files.PathOf("copy.sdf")))
                {
                    Assert.Equal("NORTH", Assert.Single(reopened.LocationDataManager.ReadLocations()).Code);
                }
                using (Session reopened = TestFiles.Open(file))
                {
                    Assert.Equal("WEST", Assert.Single(reopened.LocationDataManager.ReadLocations()).Code);
                }
            }
        }

        [Fact]
        public void ConnectAndDisconnect()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                Session session = new Session();
                // Connects with a connection string instead of a path and never calls
                // SaveSchedule. The reopen still finds NORTH, so in this mode data reaches the
                // file by the time DisconnectFromSchedule returns.
                session.ConnectToSchedule("Data Source=" + file);
                AddLocation(session, "NORTH");
                session.DisconnectFromSchedule();

                using (Session reopened = TestFiles.Open(file))
                {
                    Assert.Single(reopened.LocationDataManager.ReadLocations());
                }
            }
        }

        [Fact]
        public void RefusalsCarryTheCause()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.NewSchedule("plan.sdf");
                using (Session holder = TestFiles.Open(file))
                {
                    Session second = new Session();
                    ScheduleFileOperationException locked = Assert.Throws<ScheduleFileOperationException>(() => second.OpenSchedule(file));
                    Assert.IsType<ScheduleFileLockedException>(locked.InnerException);
                    // The lock message ends with the machine and account of the holding session.
                    // Both sessions run as the same user here, so the current account is expected.
                    Assert.EndsWith("locked by user " + Environment.MachineName + "\\" + Environment.UserName + ".", locked.InnerException.Message);
                    second.Dispose();
                    Session third = new Session();
                    // A second refused open still reports the lock, so a failed open leaves
                    // holder's claim in place.
                    Assert.IsType<ScheduleFileLockedException>(Assert.Throws<ScheduleFileOperationException>(() => third.OpenSchedule(file)).InnerException);
                    third.Dispose();
                }

                using (Session session = TestFiles.Open(file))
                {
                    session.SaveSchedule(file, "secret");
                }
                Session wrong = new Session();
                Assert.IsType<InvalidPasswordException>(Assert.Throws<ScheduleFileOperationException>(() => wrong.OpenSchedule(file, "other", false)).InnerException);
                wrong.Dispose();
            }
        }

        [Fact]
        public void AnotherVersionIsRefused()
        {
            using (TestFiles files = new TestFiles())
            {
                string file = files.PathOf("old.sdf");
                // Builds a file straight from the creation script with one inserted value changed;
                // the session must refuse it as another schedule version.
                Assert.True(new TORSATRA.SqlDriver.SDK.DatabaseManager().CreateDatabase(file, TestFiles.Script.Replace("VALUES ('5'", "VALUES ('4'")));
                Session session = new Session();
                Assert.IsType<InvalidScheduleVersionException>(Assert.Throws<ScheduleFileOperationException>(() => session.OpenSchedule(file)).InnerException);
                session.Dispose();
            }
        }
    }
}
