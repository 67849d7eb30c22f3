/*
 * Drives one working session on a schedule database: it connects or opens the schedule, exposes
 * one data manager per kind of record, and ends with a save, a disconnect or a disposal.
 * Connecting and opening both read the last recorded software version and reject any schedule that
 * does not match the SDK's constant. Every public operation wraps its failures, including use
 * after disposal, in ScheduleFileOperationException with the original error as the inner
 * exception. A null database manager marks the session as disposed. Once disposed, every data
 * manager getter returns null.
 */
using System;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ReportInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.Exceptions;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK
{
    /// <summary>
    /// A working session on a schedule database.
    /// </summary>
    public class Session : IDisposable
    {
        /// <summary>
        /// ConnectToSchedule and OpenSchedule compare the schedule's recorded version against this
        /// constant; a mismatch in either direction is refused.
        /// </summary>
        private const double SDK_DATABASE_VERSION = 5d;

        /// <summary>
        /// This field doubles as the session's liveness marker: Dispose sets it to null last, and
        /// IsDisposed tests only this field.
        /// </summary>
        private DatabaseManager databaseManager;
        private EmployeeDataManager employeeDataManager;
        private BusinessInformationDataManager businessInformationDataManager;
        private PortalInformationDataManager portalInformationDataManager;
        private LocationDataManager locationDataManager;
        private ToDoDataManager toDoDataManager;
        private ShiftDataManager shiftDataManager;
        private ShiftPremiumPolicyDataManager shiftPremiumPolicyDataManager;
        private TaskDataManager taskDataManager;
        private ShiftAssignmentDataManager shiftAssignmentDataManager;
        private OpenShiftAssignmentDataManager openShiftAssignmentDataManager;
        private PunchDataManager punchDataManager;
        private ConfigurationDataManager configurationDataManager;
        private DefinitionDataManager definitionDataManager;
        private TimeOffReasonDataManager timeOffReasonDataManager;
        private TimeOffScheduleDataManager timeOffScheduleDataManager;
        private TimeOffRequestDataManager timeOffRequestDataManager;
        private ShiftRequirementDataManager shiftRequirementDataManager;
        private ReportDataManager reportDataManager;
        private AppUserDataManager appUserDataManager;
        private AppUserRoleDataManager appUserRoleDataManager;

        /// <summary>
        /// Constructor for Session.
        /// </summary>
        public Session()
        {
            // All data managers are created up front and live until disposal, which sets them to
            // null instead of closing them.
            databaseManager = new DatabaseManager();
            employeeDataManager = new EmployeeDataManager();
            businessInformationDataManager = new BusinessInformationDataManager();
            portalInformationDataManager = new PortalInformationDataManager();
            locationDataManager = new LocationDataManager();
            toDoDataManager = new ToDoDataManager();
            shiftDataManager = new ShiftDataManager();
            shiftPremiumPolicyDataManager = new ShiftPremiumPolicyDataManager();
            taskDataManager = new TaskDataManager();
            shiftAssignmentDataManager = new ShiftAssignmentDataManager();
            openShiftAssignmentDataManager = new OpenShiftAssignmentDataManager();
            punchDataManager = new PunchDataManager();
            configurationDataManager = new ConfigurationDataManager();
            definitionDataManager = new DefinitionDataManager();
            timeOffReasonDataManager = new TimeOffReasonDataManager();
            timeOffScheduleDataManager = new TimeOffScheduleDataManager();
            timeOffRequestDataManager = new TimeOffRequestDataManager();
            shiftRequirementDataManager = new ShiftRequirementDataManager();
            reportDataManager = new ReportDataManager();
            appUserDataManager = new AppUserDataManager();
            appUserRoleDataManager = new AppUserRoleDataManager();
        }

        /// <summary>
        /// Schedule database version this SDK works with.
        /// </summary>
        public double Version
        {
            get { return SDK_DATABASE_VERSION; }
        }

        /// <summary>
        /// Connects to a schedule through a connection string.
        /// </summary>
        public void ConnectToSchedule(string connectionString)
        {
            try
            {
                // This check sits inside the try, so a disposed session also surfaces as
                // ScheduleFileOperationException, with SessionDisposedException as the inner
                // exception.
                if (IsDisposed)
                    throw new SessionDisposedException("This session object has already been disposed.");

                // Unlike OpenSchedule, there is no lock, password or recovery step here; only the
                // connection string is set and the version read.
                Sql.ConnectionManager.SetConnectionString(connectionString);

                SoftwareVersionDataManager softwareVersionDataManager = new SoftwareVersionDataManager();
                SoftwareVersionHistory history = softwareVersionDataManager.ReadLastSoftwareVersionHistory();
                // The stored version string is parsed and compared with exact equality, so a value
                // that parses to 5 passes and any other value throws.
                if (Framework.SDK.Formatter.StringToSystemDouble(history.Version) != SDK_DATABASE_VERSION)
                    throw new InvalidScheduleVersionException(string.Format("This SDK only works with a schedule file of version {0} and the schedule connection {1} is version {2}.", SDK_DATABASE_VERSION, connectionString, history.Version));
            }
            catch (Exception ex)
            {
                throw new ScheduleFileOperationException(string.Format("The schedule connection {0} was not successfully opened.", connectionString), ex);
            }
        }

        /// <summary>
        /// Closes the schedule connection and disposes the session.
        /// </summary>
        public void DisconnectFromSchedule()
        {
            try
            {
                if (IsDisposed)
                    throw new SessionDisposedException("This session object has already been disposed.");

                // The connection is released first, and Dispose(false) releases it again. The
                // false argument skips CancelDatabase when the session ends.
                Sql.ReleaseConnection();
                Dispose(false);
            }
            catch (Exception ex)
            {
                throw new ScheduleFileOperationException("The schedule connection was not successfully closed.", ex);
            }
        }

        /// <summary>
        /// Opens a schedule file without a password for editing.
        /// </summary>
        public void OpenSchedule(string filename)
        {
            // This overload opens for editing with an empty password, so it still needs the file
            // lock.
            OpenSchedule(filename, string.Empty, false);
        }

        /// <summary>
        /// Opens a schedule file.
        /// </summary>
        public void OpenSchedule(string filename, string password, bool isReadOnly)
        {
            try
            {
                if (IsDisposed)
                    throw new SessionDisposedException("This session object has already been disposed.");

                // Only an edit open needs the lock; a read-only open skips this check and can open
                // a file that another user holds.
                if (!isReadOnly)
                {
                    string lockingUser = string.Empty;
                    if (!databaseManager.CanLock(filename, out lockingUser))
                        throw new ScheduleFileLockedException(string.Format("The schedule file {0} is currently locked by user {1}.", filename, lockingUser));
                }

                bool isEncrypted = false;
                // The password is tested before any recovery or open step, so a rejected password
                // leaves recovery state and the open database untouched.
                if (!databaseManager.TestDatabasePassword(filename, password, out isEncrypted))
                    throw new InvalidPasswordException(string.Format("The password provided to open the schedule file {0} was not accepted.", filename));

                // A pending recovery is cancelled before an edit open, so the file opens in its
                // current state. A read-only open gets its own copy and leaves the working copy of
                // the session that holds the lock alone.
                if (!isReadOnly && databaseManager.IsRecoverable(filename))
                    databaseManager.CancelRecovery(filename);

                if (!databaseManager.OpenDatabase(filename, password, isReadOnly))
                    throw new ScheduleFileOperationException(string.Format("The schedule file {0} was not successfully opened.", filename));

                SoftwareVersionDataManager softwareVersionDataManager = new SoftwareVersionDataManager();
                SoftwareVersionHistory history = softwareVersionDataManager.ReadLastSoftwareVersionHistory();
                // The version is read through the database that was just opened, so this check can
                // only come after OpenDatabase succeeds.
                if (Framework.SDK.Formatter.StringToSystemDouble(history.Version) != SDK_DATABASE_VERSION)
                    throw new InvalidScheduleVersionException(string.Format("This SDK only works with a schedule file of version {0} and the schedule file {1} is version {2}.", SDK_DATABASE_VERSION, filename, history.Version));
            }
            catch (Exception ex)
            {
                throw new ScheduleFileOperationException(string.Format("The schedule connection {0} was not successfully opened.", filename), ex);
            }
        }

        /// <summary>
        /// Saves the open schedule to its own file with its own password.
        /// </summary>
        public void SaveSchedule()
        {
            // An empty file name and a null password both mean keep the current value.
            SaveSchedule(string.Empty, null);
        }

        /// <summary>
        /// Saves the open schedule and disposes the session.
        /// </summary>
        /// <param name="filename">Target file; empty keeps the current file.</param>
        /// <param name="password">Password; null keeps the current password.</param>
        public void SaveSchedule(string filename, string password)
        {
            try
            {
                if (IsDisposed)
                    throw new SessionDisposedException("This session object has already been disposed.");

                // Only the empty string selects the current file.
                if (filename == string.Empty)
                    filename = databaseManager.GetDatabaseFilename();

                // Only null keeps the current password; passing an empty string sets an empty
                // password.
                if (password == null)
                    password = databaseManager.GetDatabasePassword();

                // An unlocked database means a read-only open, and the names are compared
                // case-insensitively. Example: after opening A.sched read-only, SaveSchedule()
                // resolves to a.sched and throws, while SaveSchedule("B.sched", null) passes this
                // check.
                if (!databaseManager.IsLocked() && filename.ToLower() == databaseManager.GetDatabaseFilename().ToLower())
                    throw new ScheduleFileLockedException(string.Format("The schedule file {0} cannot be saved since it was opened in read-only mode.", filename));

                BusinessEntities.Base.PersistenceManager.KillPersistenceInstances();
                databaseManager.SetDatabasePassword(password);
                if (!databaseManager.SaveDatabase(filename, false))
                    throw new ScheduleFileOperationException(string.Format("The schedule file {0} was not successfully saved.", filename));

                // A successful save ends the session; false skips CancelDatabase, and any later
                // call throws because the session is disposed.
                Dispose(false);
            }
            catch (Exception ex)
            {
                throw new ScheduleFileOperationException(string.Format("The schedule file {0} was not successfully saved.", filename), ex);
            }
        }

        /// <summary>
        /// Disposes the session and discards unsaved changes.
        /// </summary>
        public void Dispose()
        {
            // Passing true also calls CancelDatabase, which is what sets plain disposal apart from
            // the disposal after a save or disconnect.
            Dispose(true);
        }

        private void Dispose(bool cancelDatabase)
        {
            // Repeated calls return at once because databaseManager is already null.
            if (IsDisposed)
                return;

            employeeDataManager = null;
            businessInformationDataManager = null;
            portalInformationDataManager = null;
            locationDataManager = null;
            toDoDataManager = null;
            shiftDataManager = null;
            shiftPremiumPolicyDataManager = null;
            taskDataManager = null;
            shiftAssignmentDataManager = null;
            openShiftAssignmentDataManager = null;
            punchDataManager = null;
            configurationDataManager = null;
            definitionDataManager = null;
            timeOffReasonDataManager = null;
            timeOffScheduleDataManager = null;
            timeOffRequestDataManager = null;
            shiftRequirementDataManager = null;
            reportDataManager = null;
            appUserDataManager = null;
            appUserRoleDataManager = null;

            BusinessEntities.Base.PersistenceManager.KillPersistenceInstances();

            // This runs while databaseManager is still set. The field is cleared last, so if an
            // earlier step throws, the session still counts as not disposed.
            if (cancelDatabase)
                databaseManager.CancelDatabase();

            Sql.ReleaseConnection();
            databaseManager = null;
        }

        private bool IsDisposed
        {
            get { return databaseManager == null; }
        }

        public EmployeeDataManager EmployeeDataManager
        {
            // This getter returns null once the session is disposed, and so do the other data
            // manager getters.
            get { return employeeDataManager; }
        }

        public BusinessInformationDataManager BusinessInformationDataManager
        {
            get { return businessInformationDataManager; }
        }

        public PortalInformationDataManager PortalInformationDataManager
        {
            get { return portalInformationDataManager; }
        }

        public LocationDataManager LocationDataManager
        {
            get { return locationDataManager; }
        }

        public ToDoDataManager ToDoDataManager
        {
            get { return toDoDataManager; }
        }

        public ShiftDataManager ShiftDataManager
        {
            get { return shiftDataManager; }
        }

        public ShiftPremiumPolicyDataManager ShiftPremiumPolicyDataManager
        {
            get { return shiftPremiumPolicyDataManager; }
        }

        public TaskDataManager TaskDataManager
        {
            get { return taskDataManager; }
        }

        public ShiftAssignmentDataManager ShiftAssignmentDataManager
        {
            get { return shiftAssignmentDataManager; }
        }

        public OpenShiftAssignmentDataManager OpenShiftAssignmentDataManager
        {
            get { return openShiftAssignmentDataManager; }
        }

        public PunchDataManager PunchDataManager
        {
            get { return punchDataManager; }
        }

        public ConfigurationDataManager ConfigurationDataManager
        {
            get { return configurationDataManager; }
        }

        public DefinitionDataManager DefinitionDataManager
        {
            get { return definitionDataManager; }
        }

        public TimeOffReasonDataManager TimeOffReasonDataManager
        {
            get { return timeOffReasonDataManager; }
        }

        public TimeOffScheduleDataManager TimeOffScheduleDataManager
        {
            get { return timeOffScheduleDataManager; }
        }

        public TimeOffRequestDataManager TimeOffRequestDataManager
        {
            get { return timeOffRequestDataManager; }
        }

        public ShiftRequirementDataManager ShiftRequirementDataManager
        {
            get { return shiftRequirementDataManager; }
        }

        public ReportDataManager ReportDataManager
        {
            get { return reportDataManager; }
        }

        public AppUserDataManager AppUserDataManager
        {
            get { return appUserDataManager; }
        }

        public AppUserRoleDataManager AppUserRoleDataManager
        {
            get { return appUserRoleDataManager; }
        }
    }
}
