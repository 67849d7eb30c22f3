using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Data.SqlServerCe;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SqlDriver.SDK
{
    /// <summary>
    /// This class encapsulates all of the file-based logic required to open and save
    /// SQL database files using the SQL Server CE engine.
    /// </summary>
    internal class DatabaseManager
    {
        // State variables associated with an open database.

        // We always have one for the main database (all pathnames in this class excludes the
        // file name and assumes the path name ends with a '\' -- to be added later if needed)
        private string databaseFilename = string.Empty;

        // There will be another database if the database is checked out for editing.  This
        // file will be in the same directory but with a new name and the HIDDEN file attribute.
        // The file name will be generated in the following way:  '~<db-filename>.ssr'
        private string temporaryFilename = string.Empty;

        // While a database is checked out, the password can be changed
        private string databasePassword = string.Empty;
        /// <summary>
        /// Starts equal to databasePassword on open; SaveDatabase compacts whenever the two differ,
        /// so keeping them apart is what triggers re-encryption under the new password.
        /// </summary>
        private string temporaryPassword = string.Empty;

        // Used to preserve the system while a database is open for editing by other users.
        private LockManager lockManager;

        /// <summary>
        /// Set on every OpenDatabase call, before the file checks run, so a failed open still
        /// changes the mode seen by CancelDatabase and SaveDatabase.
        /// </summary>
        private bool isReadOnly;

        // File extensions used for recovery
        private const string RECOVERY_EXTENSION = ".ssr";
        /// <summary>
        /// Backups get this extension and then a numbered unused name, so a recovery never
        /// overwrites an earlier backup.
        /// </summary>
        private const string BACKUP_EXTENSION = ".ssb";

        //---------------------------------------------------------------------
        // Accessors
        //---------------------------------------------------------------------

        internal string GetDatabaseFilename()
        { return databaseFilename; }

        internal string GetTemporaryFilename()
        { return temporaryFilename; }

        //---------------------------------------------------------------------
        // Connection string helpers (this isofl so the connection string is
        // centralized, allows other databases to work with this code).
        //---------------------------------------------------------------------

        private string GetConnectionString(string filename, string password)
        {
            // An empty password yields an unencrypted connection string; any non-empty password
            // turns on Encrypt=True. The password is placed into the string without escaping, so a
            // value containing ';' changes how the string parses.
            if (password.Length > 0)
            {
                // note: data source cannot be quoted when using auto-generated password
                return string.Format("Data Source={0};Password={1};Encrypt=True", filename, password);
            }
            else
            {
                // note: data source cannot be quoted when using auto-generated password
                return string.Format("Data Source={0}", filename);
            }
        }

        //---------------------------------------------------------------------
        // Database level operations
        //---------------------------------------------------------------------

        /// <summary>
        /// This method manages the creation of a new database and schema by
        /// running the given SQL script.
        /// </summary>
        /// <param name="databaseFilename">The full path/filename of the new database to be created.</param>
        /// <param name="script">The SQL script used to create the schema.</param>
        /// <returns>True on success; otherwise, false.</returns>
        internal bool CreateDatabase(string databaseFilename, string script)
        {
            // Starts true so that it only turns false once a script statement fails or an
            // exception is caught.
            bool ok = true;

            try
            {
                // Connect to the database, that will create it OK (since it does not exist).
                string connectionString = GetConnectionString(databaseFilename, string.Empty);
                // The engine is not disposed here; on the exception path the partly created file
                // is also left in place, because the delete below is reached only when the script
                // itself reports failure.
                SqlCeEngine engine = new SqlCeEngine(connectionString);

                // Tell the engine to create the new database file
                engine.CreateDatabase();

                // Next, create all of the tables and everything else using the SQL scripts
                EventManager.TraceInformation("Creating database from embedded SQL scripts.");

                // Set the connection string to the database
                Sql.ConnectionManager.SetConnectionString(connectionString);

                // Execute the SQL scripts to create the schema
                ok &= ExecuteSQLScript(script);

                // We are probably OK now...
                Sql.ReleaseConnection();

                // Check result
                EventManager.TraceInformation("Database creation complete.  Result={0}.", ok.ToString());

                // Only a script failure deletes the new file, so a later create at the same path
                // does not find a half-built schema.
                if (!ok)
                {
                    // Error encountered, attempt to cleanup, we ignore if this works
                    EventManager.TraceError("An error was detected while attempting to create the database...deleting the database file {0}.", databaseFilename);
                    DeleteFile(databaseFilename);
                }
            }
            catch (Exception e)
            {
                // Write the exception to the trace log
                EventManager.LogException(e);
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// This function executes an SQL "script", which may be several SQL statements
        /// separated by statements with the word "GO" delimiting each statement's text.
        /// </summary>
        /// <param name="script">The SQL script to execute.</param>
        /// <returns>Returns true if all of the statements in the script succeed; otherwise, false.</returns>
        private bool ExecuteSQLScript(string script)
        {
            bool ok = true;
            string[] statements;

            // Seperate SQL script statements - separated by case insensitive "GO"
            Regex re = new Regex(@"^GO", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // The pattern matches "GO" at the start of any line, with no word boundary, so a line
            // that begins with words like "GOAL" is split too. Example: "CREATE A\nGO\nCREATE B"
            // gives "CREATE A\n" and "\nCREATE B".
            statements = re.Split(script);

            using (ConnectionWrapper conn = Sql.GetConnection())
            {
                // Loop through each SQL statement and execute
                foreach (string statement in statements)
                {
                    // Blank pieces, such as the text after a trailing GO, are skipped and leave ok
                    // unchanged.
                    if (statement.Trim().Length > 0)
                    {
                        EventManager.TraceVerbose("Executing embedded SQL statement:\n{0}", statement);

                        // Execute SQL command with no parameters
                        CommandWrapper cmd = Sql.CreateCommand(statement, conn);
                        int rowsAffected = 0;
                        ok = Sql.Execute(cmd, out rowsAffected);
                    }
                    // Execution stops at the first failed statement; earlier statements stay
                    // applied, since nothing here wraps them in a transaction.
                    if (!ok)
                    {
                        EventManager.TraceError("Error encountered while attempting to execute SQL statement:\n{0}", statement);
                        break;
                    }
                }
            }

            // Always release connection at this point
            Sql.ReleaseConnection();
            return ok;
        }

        /// <summary>
        /// This method opens an existing database file.  It handles making the file HIDDEN
        /// and obtaining a presence via SmartLock.dll.
        /// </summary>
        /// <param name="dbFilename">The full path and filename of the database file to be opened.</param>
        /// <param name="password">The password used to open the database.</param>
        /// <param name="isReadOnly">True to open in non-exclusive read-only mode</param>
        /// <returns></returns>
        internal bool OpenDatabase(string dbFilename, string password, bool isReadOnly)
        {
            EventManager.TraceInformation("Opening a database file {0}.", dbFilename);

            // Save mode requested
            this.isReadOnly = isReadOnly;

            // First, check for database file we are trying to open
            if (!FileExists(dbFilename))
            {
                EventManager.TraceError("Unable to open database {0} as it does not exist.", dbFilename);
                return false;
            }

            // When opening in read-only mode, we don't need a temporary version of the file,
            // but we do need to place a temp file otherwise for editing.
            string tempFilename = string.Empty;
            // Edit mode uses a fixed sibling name, '~name.ssr', so that a crash leaves a file
            // IsRecoverable can find. Read-only mode uses a throwaway file in the system temp
            // folder.
            if (!this.isReadOnly)
            {
                // Derive a temporary filename which will be the original with an '~'
                // preceeding it and we make it HIDDEN
                if (!DeriveTempFilename(dbFilename, out tempFilename))
                {
                    EventManager.TraceError("Unable to derive a temporary filename from {0}.", dbFilename);
                    return false;
                }
            }
            else
            {
                // Set to random name when opening read-only
                tempFilename = Path.GetTempFileName();
            }
            
            // Second, make sure temporary file does not already exist
            if (FileExists(tempFilename) && !isReadOnly)
            {
                EventManager.TraceError("Unable to create temporary file {0} as it already exists.", tempFilename);
                // An existing '~' file means unrecovered edits from an earlier session. Refusing
                // here keeps those edits from being overwritten, so the caller must recover them
                // or cancel the recovery first.
                return false;
            }

            // Third, open the database in "checked-out" mode so that no other user can
            // open it for edit-mode.  If someone is currently in edit mode, you can
            // not open the database and if someone opens it while your connected, you
            // will be locked out from making any further changes to the schema and data.
            if (!this.isReadOnly)
            {
                // This is a trial lock to find out whether another user holds the database. It is
                // released straight away so the copy below can read the file.
                if (!LockDatabase(dbFilename))
                {
                    EventManager.TraceError("Unable to place a test lock on database {0}.", dbFilename);
                    return false;
                }
                UnlockDatabase();
            }

            // Fourth, copy database file over
            if (!CopyDatabase(dbFilename, tempFilename))
            {
                EventManager.TraceError("An error occurred while attempting to copy the database {0} to a temporary file {1}.", dbFilename, tempFilename);
                return false;
            }

            // Fifth, make temporary file HIDDEN (note: destination needs check-in/undo check-out features)
            if (!SetHiddenAttribute(tempFilename, true))
            {
                EventManager.TraceError("An error occurred while attempting to set the hidden attribute to the temporary file {0}.", tempFilename);
                return false;
            }

            // Seventh, open temporary file in checked-out mode for RW and record lock state
            // note: we need to keep the database (temporary) checkout so no other users
            // can get into edit mode on this workstation.  Once we are done, we will
            // release and perform a copy into the main filename for checkin.
            if (!this.isReadOnly)
            {
                // The lock is taken again on the original file and held for the whole editing
                // session. SaveDatabase and CancelDatabase release it.
                if (!LockDatabase(dbFilename))
                {
                    EventManager.TraceError("Unable to place a lock on database {0}.", dbFilename);
                    DeleteFile(tempFilename);
                    return false;
                }
            }

            // Finally, open the database and indidate success.
            // Note: we test the connection first without registering a live connection, which
            // allows us to detected password mismatches without failing.
            bool passwordFailed = false;
            // A failure here releases the lock and deletes the hidden copy, because the saved
            // fields are not set yet.
            if (!Sql.ConnectionManager.TestConnectionPassword(GetConnectionString(tempFilename, password), out passwordFailed))
            {
                EventManager.TraceError("Unable to connect to database {0}.", tempFilename);
                if (!this.isReadOnly) { UnlockDatabase(); }
                DeleteFile(tempFilename);
                return false;
            }

            // Save settings.
            temporaryFilename = tempFilename;
            databaseFilename = dbFilename;
            databasePassword = password;
            // Both passwords start out equal, so a save without changes takes the plain-copy path.
            temporaryPassword = password;

            // Set the connection string for future SQL queries
            Sql.ConnectionManager.SetConnectionString(GetConnectionString(temporaryFilename, temporaryPassword));

            // Success
            EventManager.TraceInformation("Database {0} was successfully opened.  Associated temp file is {1}.", databaseFilename, temporaryFilename);
            return true;
        }

        /// <summary>
        /// This method saves the currently open database file to the new filepath.
        /// </summary>
        /// <param name="newFilename">The name of the new file to create to contain the (compacted) database.</param>
        /// <param name="forceCompact">True to force a compaction on export, even if the password remains the same</param>
        /// <returns></returns>
        internal bool SaveDatabase(string newFilename, bool forceCompact)
        {
            EventManager.TraceInformation("Saving the currently open database {0} to {1}.", databaseFilename, newFilename);

            // See if we are trying to save a database that was opened in read-only
            // mode back on itself, which would corrupt it (so we disallow).  The user
            // can always do a "Save As" if he or she wants to make an exact copy or
            // encrypt with a new password on export.
            if (isReadOnly && newFilename.ToLower() == databaseFilename.ToLower())
            {
                EventManager.TraceError("Cannot save database {0} back to itself as it was opened as read-only.", temporaryFilename);
                return false;
            }

            // First, check for our temporary checked out database
            if (!FileExists(temporaryFilename))
            {
                EventManager.TraceError("Unable to open temporary database {0} as it does not exist.", temporaryFilename);
                return false;
            }

            // Fourth, planning to copy the temporary database file to the original,
            // so first we release the lock
            UnlockDatabase();

            // Fifth, copy temporary file to original database filename (original will be deleted)
            // note: we must engage in a "compact" process if the passwords are diferent
            // since we can only apply password when converting to database from snapshot
            // create using a different password.  We may want to improve this to allow
            // the databases to be altered or copied in their entirety keeping the same
            // pages which would be much "cheaper", historically this was the reason I
            // employed a compact operation, to keep the file size as small as possible.
            if (forceCompact || temporaryPassword != databasePassword)
            {
                if (!CompactDatabase(temporaryFilename, temporaryPassword, newFilename, databasePassword))
                {
                    EventManager.TraceError("An error occurred while attempting to compact the temporary file {0} into the database file {1}.", temporaryFilename, newFilename);
                    return false;
                }
            }
            else
            {
                if (!CopyDatabase(temporaryFilename, newFilename))
                {
                    EventManager.TraceError("An error occurred while attempting to copy the temporary file {0} to the database file {1}.", temporaryFilename, newFilename);
                    return false;
                }
                // Sixth, make new database file UNHIDDEN
                if (!SetHiddenAttribute(newFilename, false))
                {
                    EventManager.TraceError("An error occurred while attempting to clear the hidden attribute to the database file {0}.", newFilename);
                    return false;
                }
            }

            // Next, delete the temporary checked-out file
            if (!DeleteFile(temporaryFilename))
            {
                EventManager.TraceError("An error occurred while attempting to delete the temporary file {0}.", temporaryFilename);
                return false;
            }

            // Success (note: original database is NOT open yet, we need to do this now)
            EventManager.TraceInformation("Database {0} was successfully saved from temp file {1}.", newFilename, temporaryFilename);
            // The state is cleared, so the saved file is not open any more. The caller must call
            // OpenDatabase again to keep working.
            databaseFilename = string.Empty;
            temporaryFilename = string.Empty;
            databasePassword = string.Empty;
            temporaryPassword = string.Empty;
            return true;
        }

        /// <summary>
        /// This method aborts the currently opended database and deletes the temporary (HIDDEN)
        /// file, deleting any changes made against it.  This is also the mechanism to "undo checkout"
        /// when you simply cancel one of the dialogs.
        /// </summary>
        /// <returns></returns>
        internal bool CancelDatabase()
        {
            EventManager.TraceInformation("Cancelling the currently open database {0}.", databaseFilename);

            // Remote lock if we were not opened in read-only mode
            if (!isReadOnly)
            {
                UnlockDatabase();
            }
            
            // Next, delete it
            if (temporaryFilename != string.Empty)
            {
                if (!DeleteFile(temporaryFilename))
                {
                    EventManager.TraceError("An error occurred while attempting to delete the temporary file {0}.", temporaryFilename);
                    return false;
                }
            }

            // Success
            EventManager.TraceInformation("Database {0} was successfully cancelled from temp file {1}.", databaseFilename, temporaryFilename);
            databaseFilename = string.Empty;
            temporaryFilename = string.Empty;
            databasePassword = string.Empty;
            temporaryPassword = string.Empty;
            return true;
        }

        /// <summary>
        /// This method reports whether the current lock manager holds a lock on the database.
        /// </summary>
        /// <returns>True if the database is locked; otherwise, false.</returns>
        internal bool IsLocked()
        {
            bool locked = false;
            if (lockManager != null)
            { locked = lockManager.IsLocked; }
            return locked;
        }

        //---------------------------------------------------------------------
        // Recovery operations
        //---------------------------------------------------------------------

        /// <summary>
        /// This method is used to determine if a database file can be recovered,
        /// which is indicated presence of a hidden database working side-by-side
        /// with the original (named with the prefix '~').
        /// </summary>
        /// <param name="dbFilename">The full path/filename of the onject to test.</param>
        /// <returns></returns>
        internal bool IsRecoverable(string dbFilename)
        {
            EventManager.TraceInformation("Checking to see if database file {0} is recoverable.", dbFilename);

            // Derive a temporary filename which will be the original with an '~'
            // preceeding it and we make it HIDDEN
            string tempFilename = string.Empty;
            if (!DeriveTempFilename(dbFilename, out tempFilename))
            {
                EventManager.TraceError("Unable to derive a temporary filename from {0}.", dbFilename);
                return false;
            }

            // Check if a hidden (temporary) database exists, which signixfies
            // that the user was editing the database when it crashed.
            if (FileExists(tempFilename))
            {
                // Yes, we can recover
                return true;
            }
            else
            {
                // Nope, we are not recoverable
                return false;
            }
        }

        /// <summary>
        /// This merthod will recover a database by deleting the original and
        /// renaming the temp image with the user's newly made changes.
        /// </summary>
        /// <param name="dbFilename">The full path/filename of the onject to recover.</param>
        /// <returns>True on success; otherwise, false.</returns>
        internal bool RecoverDatabase(string dbFilename)
        {
            EventManager.TraceInformation("Recovering database file {0}.", dbFilename);

            // Derive a temporary filename which will be the original with an '~'
            // preceeding it and we make it HIDDEN
            string tempFilename = string.Empty;
            if (!DeriveTempFilename(dbFilename, out tempFilename))
            {
                EventManager.TraceError("Unable to derive a temporary filename from {0}.", dbFilename);
                return false;
            }

            // Check if a hidden (temporary) database exists, which signixfies
            // that the user was editing the database when it crashed.
            if (!FileExists(tempFilename))
            {
                EventManager.TraceError("Unable to recover since temporary file {0} does not exist.", tempFilename);
                return false;
            }

            // Seventh, temporary file made UNHIDDEN
            if (!SetHiddenAttribute(tempFilename, false))
            {
                EventManager.TraceError("An error occurred while attempting to clear the hidden attribute to the temporary file {0}.", tempFilename);
                return false;
            }

            // Create a unique backup file name
            string backupFilename = string.Empty;
            // The original file is backed up before the working copy replaces it, so the pre-crash
            // version can still be restored.
            if (!DeriveBackupFilename(dbFilename, out backupFilename))
            {
                EventManager.TraceError("Unable to derive a backup filename from {0}.", dbFilename);
                return false;
            }

            // Save the original database file into the backup
            if (!CopyDatabase(dbFilename, backupFilename))
            {
                EventManager.TraceError("An error occurred while attempting to copy the database file {0} to the backup file {1}.", dbFilename, backupFilename);
                return false;
            }

            // Copy the temporary file to the original
            if (!CopyDatabase(tempFilename, dbFilename))
            {
                EventManager.TraceError("An error occurred while attempting to copy the temporary file {0} to the database file {1}.", tempFilename, dbFilename);
                return false;
            }

            // Delete the temporary file to complete the recovery
            if (!DeleteFile(tempFilename))
            {
                EventManager.TraceError("An error occurred while attempting to delete the temporary file {0}.", tempFilename);
                return false;
            }
            
            // Success
            EventManager.TraceInformation("Database {0} was successfully recovered from associated temp file {1}.", dbFilename, tempFilename);
            return true;
        }

        /// <summary>
        /// This function will delete the hidden (temporary) database, undoing the checkout
        /// semantics as if the user had cancelled while the original system crashed.
        /// </summary>
        /// <param name="dbFilename">The full path/filename of the database</param>
        /// <returns></returns>
        internal bool CancelRecovery(string dbFilename)
        {
            EventManager.TraceInformation("Cancelling the recovery database {0}.", dbFilename);

            // Derive a temporary filename which will be the original with an '~'
            // preceeding it and we make it HIDDEN
            string tempFilename = string.Empty;
            if (!DeriveTempFilename(dbFilename, out tempFilename))
            {
                EventManager.TraceError("Unable to derive a temporary filename from {0}.", dbFilename);
                return false;
            }

            // Check if a hidden (temporary) database exists, which signixfies
            // that the user was editing the database when it crashed.
            if (!FileExists(tempFilename))
            {
                EventManager.TraceError("Unable to cancel recovery database since temporary file {0} does not exist.", tempFilename);
                return false;
            }

            // Next, delete it
            if (!DeleteFile(tempFilename))
            {
                EventManager.TraceError("An error occurred while attempting to delete the temporary file {0}.", tempFilename);
                return false;
            }

            // Success
            EventManager.TraceInformation("Recovery database {0} was successfully cancelled from temp file {1}.", dbFilename, tempFilename);
            return true;
        }

        ///<summary>
        ///This method will attempt to copy a database file and create a new one at the
        ///end path specified.
        /// </summary>
        /// <param name="sourceFilename">The full path/filename of the source file to be copied.</param>
        /// <param name="destinationFilename">The full path/filename of the destination of the copy.</param>
        /// <returns>True on success; otherwise, false.</returns>
        internal bool CopyDatabase(string sourceFilename, string destinationFilename)
        {
            bool ok = false;
            try
            {
                // Copy the original file to the temporary fileName
                FileInfo fi = new FileInfo(sourceFilename);
                // A missing source is not an error here: it returns true without copying anything,
                // so callers must check that the source exists first.
                if (fi.Exists)
                {
                    // The copy overwrites an existing destination.
                    fi.CopyTo(destinationFilename, true);
                }
                ok = true;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
            }

            return ok;
        }

        /// <summary>
        /// This method is responsible for creating a compacted copy of a database file
        /// (removing wasted EXTENTS), and removing the original to ensure no re-use
        /// or orphaned presence with the password still in tact.
        /// </summary>
        /// <param name="sourceFilename">The full path/filename of the source file to be copied.</param>
        /// <param name="sourcePassword">The current password of the source database file.</param>
        /// <param name="destinationFilename">The full path/filename of the destination of the copy.</param>
        /// <param name="destinationPassword">The new password to apply to the database file (can be the same as the original).</param>
        /// <returns>True on success; otherwise, false.</returns>
        private bool CompactDatabase(string sourceFilename, string sourcePassword, string destinationFilename, string destinationPassword)
        {
            bool ok = false;
            try
            {
                string sourceConnection = GetConnectionString(sourceFilename, sourcePassword);
                string destinationConnection = GetConnectionString(destinationFilename, destinationPassword);

                // Ensure destination file is deleted before proceeding
                if (FileExists(destinationFilename))
                {
                    // The Compact call fails if the destination already exists, so it is deleted
                    // first. The result of the delete is ignored; if it fails, Compact will throw
                    // and this method returns false.
                    DeleteFile(destinationFilename);
                }

                SqlCeEngine engine = new SqlCeEngine(sourceConnection);
                engine.Compact(destinationConnection);
                // If Compact throws, this Dispose is skipped.
                engine.Dispose();

                ok = true;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
            }

            return ok;
        }

        //---------------------------------------------------------------------
        // New database administration operations
        //---------------------------------------------------------------------

        /// <summary>
        /// This method is used to test a database connection with a given password.
        /// </summary>
        /// <param name="databaseFilename">The full path/filename of the database to test.</param>
        /// <param name="password">The password to be tested.</param>
        /// <param name="connectionOK">Out: True if the database could open with this password.</param>
        /// <returns></returns>
        internal bool TestDatabasePassword(string databaseFilename, string password, out bool connectionOK)
        {
            // Initialize
            connectionOK = false;
            bool executed = false;

            // For a missing file, executed stays false and connectionOK stays false.
            if (FileExists(databaseFilename))
            {
                executed = Sql.ConnectionManager.TestConnectionPassword(GetConnectionString(databaseFilename, password), out connectionOK);
            }

            return executed;
        }

        /// <summary>
        /// This method sets the database password after a database has been opened.
        /// </summary>
        internal void SetDatabasePassword(string password)
        {
            databasePassword = password;
            // Only the target password changes. The working copy keeps temporaryPassword until
            // SaveDatabase compacts it into the new one.
            Sql.IsDirty = true;
        }

        /// <summary>
        /// This method returns the database password of an open database.
        /// </summary>
        internal string GetDatabasePassword()
        {
            return databasePassword;
        }

        //---------------------------------------------------------------------
        // File level database Helpers
        //---------------------------------------------------------------------

        /// <summary>
        /// This method is used to derive a teomporary filename from an existing one, which
        /// is the same as the original with a '~' preceeding it.
        /// </summary>
        /// <param name="filename">The full path/filename of the source parent of the temporary file.</param>
        /// <param name="tempFilename">Out: The full path/filename of the temporary (restore) file.</param>
        /// <returns></returns>
        private bool DeriveTempFilename(string filename, out string tempFilename)
        {
            bool ok = false;
            tempFilename = string.Empty;
            try
            {
                // Get parts of original file name
                FileInfo origFile = new FileInfo(filename);
                tempFilename = origFile.DirectoryName;
                if (!tempFilename.EndsWith("\\")) { tempFilename += "\\"; }
                tempFilename += "~";
                // Replace changes every place the extension text appears in the name, not only the
                // end. A name with no extension has Extension "", and Replace("") throws, so this
                // returns false. Example: C:\d\plan.sdf gives C:\d\~plan.ssr.
                tempFilename += origFile.Name.Replace(origFile.Extension, RECOVERY_EXTENSION);
                ok = true;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
            }

            return ok;
        }

        /// <summary>
        /// This method is used to derive a file name for any file that is unused
        /// in the file system.  It names the file based on the destination name
        /// and intelligently numbers it for any truly unused file on the location
        /// specified.
        /// </summary>
        ///</param name="filename">The base filename to use.</param>
        ///</param name="backupFilename">Out: The new backup filename suggest.</param>
        /// <returns></returns>
        private bool DeriveBackupFilename(string filename, out string backupFilename)
        {
            bool ok = false;
            backupFilename = string.Empty;

            try
            {
                // Get parts of original file name
                FileInfo origFile = new FileInfo(filename);
                backupFilename = origFile.DirectoryName;
                if (!backupFilename.EndsWith("\\")) { backupFilename += "\\"; }
                backupFilename += origFile.Name.Replace(origFile.Extension, BACKUP_EXTENSION);
                // The name gets a number if needed so that an existing backup is never reused.
                backupFilename = TORSATRA.Framework.SDK.FileInformation.SuggestUnusedFilename(backupFilename);
                ok = true;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
            }

            return ok;
        }

        /// <summary>
        /// This function retrieves the filename of the recovery database based on the normal
        /// schedule database.
        /// </summary>
        /// <param name="filename">The full path/filename of the schedule database.</param>
        /// <returns></returns>
        internal string GetRecoveryFilename(string filename)
        {
            string tempFilename = string.Empty;
            // The result is ignored; on failure the returned name is empty.
            DeriveTempFilename(filename, out tempFilename);
            return tempFilename;
        }

        /// <summary>
        /// Helper method used to set a HIDDEN attribute on a disk file.
        /// </summary>
        /// <param name="filename">The full path/filename of the file to change state amonst.</param>
        /// <param name="value">True to turn HIDDEN flage ON; false to turn it off.</param>
        /// <returns></returns>
        private bool SetHiddenAttribute(string filename, bool value)
        {
            bool ok = false;
            try
            {
                // Get file info
                FileInfo fi = new FileInfo(filename);

                // Turn on or OFF
                if (value)
                {
                    // Changing Attributes writes to disk straight away. The file must already
                    // exist, or this throws and the method returns false.
                    fi.Attributes |= FileAttributes.Hidden;
                }
                else
                {
                    fi.Attributes &= ~FileAttributes.Hidden;
                }
                ok = true;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
            }

            return ok;
        }

        /// <summary>
        /// This function will attempt an exclusive lock, but indicate who is locking
        /// the database, if any is present.  Otherwise, the lock is immediately released.
        /// </summary>
        /// <param name="dbFilename">The database filename to test the lock on.</param>
        /// <param name="lockedUserName">Out: The name of the user on the other system that is locking the database.</param>
        /// <returns></returns>
        internal bool CanLock(string dbFilename, out string lockedUserName)
        {
            lockedUserName = string.Empty;
            // This method also drops any lock held before the call, even when the test fails,
            // because LockDatabase disposes the old manager first.
            if (!LockDatabase(dbFilename, out lockedUserName))
            {
                EventManager.TraceError("Unable to place a test lock on database {0} as it is locked by {1}.", dbFilename, lockedUserName);
                return false;
            }
            UnlockDatabase();
            return true;
        }

        /// <summary>
        /// This method is used to set a check-out lock using the SmartLock DLL.  It can
        /// optionally output the name of the lock owner (the user's name on the other system)
        /// if lock owner was a different user than this one.
        /// </summary>
        /// <param name="dbFilename">The database to lock.</param>
        /// <returns>True if locked; otherwise, false.</returns>
        private bool LockDatabase(string dbFilename)
        {
            string lockedUserName = string.Empty;
            return LockDatabase(dbFilename, out lockedUserName);
        }

        private bool LockDatabase(string dbFilename, out string lockedUserName)
        {
            lockedUserName = string.Empty;

            // Destroy old lock manager
            if (lockManager != null)
            {
                // Only one lock manager exists at a time. Taking a new lock always releases the
                // previous one.
                lockManager.Dispose();
                lockManager = null;
            }

            // Create new lock manager
            lockManager = new LockManager();

            // Request lock
            return lockManager.LockFile(dbFilename, out lockedUserName);
        }

        /// <summary>
        /// This function releases a database checkout lock placed earlier by LockDatabase.
        /// </summary>
        /// <returns>True if unlocked; otherwise, false.</returns>
        private bool UnlockDatabase()
        {
            bool ok = false;
            if (lockManager != null)
            {
                lockManager.Dispose();
                lockManager = null;
                // The return value only says whether a lock manager existed. It does not report
                // whether the lock was actually released.
                ok = true;
            }

            return ok;
        }

        /// <summary>
        /// Helper method used to check whether a disk file exists.
        /// </summary>
        /// <param name="filename">The full path/filename of the file to check.</param>
        /// <returns>True if the file exists; otherwise, false.</returns>
        private bool FileExists(string filename)
        {
            bool exists = false;
            try
            {
                FileInfo fi = new FileInfo(filename);
                // An invalid path is logged and reported as not existing, not thrown.
                exists = fi.Exists;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
            }

            return exists;
        }

        /// <summary>
        /// Helper method used to delete a disk file.
        /// </summary>
        /// <param name="filename">The full path/filename of the file to delete.</param>
        /// <returns>True on success; otherwise, false.</returns>
        internal bool DeleteFile(string filename)
        {
            bool ok = false;
            // Created outside the try block, so an invalid path throws to the caller. Deleting a
            // file that is not there does not throw, so it returns true.
            FileInfo fi = new FileInfo(filename);
            try
            {
                fi.Delete();
                ok = true;
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
            }

            return ok;
        }
    }
}
