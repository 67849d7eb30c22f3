/*
 * Manages a SQL Server Compact database file as an edit session. The session works on a hidden
 * working copy rather than the file itself. OpenDatabase copies the file to a derived temporary
 * name, hides it, locks the original and points the shared Sql connection at the copy.
 * SaveDatabase then copies or compacts the copy back to a target and deletes it, and
 * CancelDatabase just discards it. A working copy left beside a database marks it as recoverable,
 * and the recovery methods either promote that copy (keeping a backup) or delete it. The
 * file-name, password and lock fields hold state between Open and Save or Cancel, which reset
 * them.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Text.RegularExpressions;
using TORSATRA.Framework;

namespace TORSATRA.SqlDriver
{
	internal class DatabaseManager
	{
		/// <summary>
		/// Extension of the working copy kept beside the database while it is open for writing; its
		/// presence is what IsRecoverable looks for.
		/// </summary>
		private const string RECOVERY_EXTENSION = ".ssr";
		/// <summary>
		/// Extension of the backup that RecoverDatabase makes before overwriting a database with
		/// its working copy.
		/// </summary>
		private const string BACKUP_EXTENSION = ".ssb";

		private string databaseFilename = String.Empty;
		private string temporaryFilename = String.Empty;
		private string databasePassword = String.Empty;
		private string temporaryPassword = String.Empty;

		/// <summary>
		/// Holds the single lock on the original file; LockDatabase disposes any earlier instance,
		/// so at most one lock is held.
		/// </summary>
		private LockManager lockManager;
		private bool isReadOnly;

		public string GetDatabaseFilename()
		{
			return databaseFilename;
		}

		public string GetTemporaryFilename()
		{
			return temporaryFilename;
		}

		/// <summary>
		/// A non-empty password also switches on encryption, e.g. ("a.sdf", "x") gives "Data
		/// Source=a.sdf;Password=x;Encrypt=True", while an empty password gives only the data
		/// source.
		/// </summary>
		private string GetConnectionString(string filename, string password)
		{
			if (password.Length > 0)
			{
				return String.Format("Data Source={0};Password={1};Encrypt=True", filename, password);
			}
			else
			{
				return String.Format("Data Source={0}", filename);
			}
		}

		
		/// <summary>
		/// Builds a new, unencrypted database, because the connection string is made with an empty
		/// password, and runs the script against it. The shared connection string is left pointing
		/// at the new file.
		/// </summary>
		public bool CreateDatabase(string databaseFilename, string script)
		{
			bool result = true;

			try
			{
				string connectionString = GetConnectionString(databaseFilename, String.Empty);

				SqlCeEngine engine = new SqlCeEngine(connectionString);
				engine.CreateDatabase();

				EventManager.TraceInformation("Creating database from embedded SQL scripts.");

				Sql.ConnectionManager.SetConnectionString(connectionString);
				result &= ExecuteSQLScript(script);
				Sql.ReleaseConnection();

				EventManager.TraceInformation("Database creation complete.  Result={0}.", result.ToString());

				// A failed script removes the half-built file, but an exception thrown earlier
				// (for example by CreateDatabase on an existing file) only logs and returns false.
				if (result == false)
				{
					EventManager.TraceError("An error was detected while attempting to create the database...deleting the database file {0}.", databaseFilename);
					DeleteFile(databaseFilename);
				}
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
				result = false;
			}

			return result;
		}


		private bool ExecuteSQLScript(string script)
		{
			bool result = true;

			// Break apart on 'GO'
			// ^GO
			string[] statements;
			// Multiline makes ^ match at every line start, so the script is cut wherever a line
			// begins with GO in any case. For example "CREATE TABLE A (...)\nGO\nCREATE TABLE B
			// (...)" yields two statements.
			Regex reg = new Regex("^GO", RegexOptions.IgnoreCase | RegexOptions.Multiline);
			statements = reg.Split(script);

			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				foreach (string statement in statements)
				{
					// Pieces that are empty or whitespace, such as the text after a trailing GO,
					// are skipped, and result keeps its last value.
					if (statement.Trim().Length > 0)
					{
						EventManager.TraceVerbose("Executing embedded SQL statement:\n{0}", statement);

						CommandWrapper command = Sql.CreateCommand(statement, connection);
						int rowsAffected = 0;
						result = Sql.Execute(command, out rowsAffected);
					}
					// Stops at the first failing statement, so later statements never run and
					// false is returned.
					if (result == false)
					{
						EventManager.TraceError("Error encountered while attempting to execute SQL statement:\n{0}", statement);
						break;
					}
				}
			}

			Sql.ReleaseConnection();

			return result;
		}

		/// <summary>
		/// The steps run in a fixed order: existence check, temp name, test lock, copy, hide, real
		/// lock, then password check. Any failure returns false and leaves the session fields
		/// unchanged.
		/// </summary>
		public bool OpenDatabase(string dbFilename, string password, bool isReadOnly)
		{
			EventManager.TraceInformation("Opening a database file {0}.", dbFilename);

			this.isReadOnly = isReadOnly;

			// Check for database file existence
			if (FileExists(dbFilename) == false)
			{
				EventManager.TraceError("Unable to open database {0} as it does not exist.", dbFilename);
				return false;
			}

			// Derive a temporary filename
			string tmpFilename = String.Empty;
			// A writable open uses the fixed ~name.ssr copy beside the database so that a crash
			// leaves it there for recovery. A read-only open uses a system temp file instead.
			if (this.isReadOnly == false)
			{
				if (DeriveTempFilename(dbFilename, out tmpFilename) == false)
				{
					EventManager.TraceError("Unable to derive a temporary filename from {0}.", dbFilename);
					return false;
				}
			}
			else
			{
				// Path.GetTempFileName creates an empty file, which is why the existence check
				// below is skipped when read-only.
				tmpFilename = Path.GetTempFileName();
			}

			// Check for the future temp file existence
			if (FileExists(tmpFilename) == true && isReadOnly == false)
			{
				EventManager.TraceError("Unable to create temporary file {0} as it already exists.", tmpFilename);
				return false;
			}

			// See if we can place a lock on the database file (test lock)
			if (this.isReadOnly == false)
			{
				if (LockDatabase(dbFilename) == false)
				{
					EventManager.TraceError("Unable to place a test lock on database {0}.", dbFilename);
					return false;
				}

				UnlockDatabase();
			}

			// Copy the database file to the temporary file
			if (CopyDatabase(dbFilename, tmpFilename) == false)
			{
				EventManager.TraceError("An error occurred while attempting to copy the database {0} to a temporary file {1}.", dbFilename, tmpFilename);
				return false;
			}

			// Set the temp filename as hidden
			if (SetHiddenAttribute(tmpFilename, true) == false)
			{
				EventManager.TraceError("An error occurred while attempting to set the hidden attribute to the temporary file {1}.", tmpFilename);
				return false;
			}

			// Place a lock on the original database file
			if (this.isReadOnly == false && LockDatabase(dbFilename) == false)
			{
				EventManager.TraceError("Unable to place a lock on database {0}.", dbFilename);
				UnlockDatabase();
				DeleteFile(tmpFilename);
				return false;
			}

			// Try and connect to the temporary database
			bool authenticationOK = false;
			// The password is only checked after the copy and the lock, so a wrong password
			// releases the lock and deletes the hidden copy before returning false.
			if (Sql.ConnectionManager.TestConnectionPassword(GetConnectionString(tmpFilename, password), out authenticationOK) == false)
			{
				EventManager.TraceError("Unable to connect to database {0}.", tmpFilename);
				UnlockDatabase();
				DeleteFile(tmpFilename);
				return false;
			}

			// Store the filenames and passwords and set the connection string
			temporaryFilename = tmpFilename;
			databaseFilename = dbFilename;
			databasePassword = password;
			temporaryPassword = password;
			Sql.ConnectionManager.SetConnectionString(GetConnectionString(temporaryFilename, temporaryPassword));

			EventManager.TraceInformation("Database {0} was successfully opened.  Associated temp file is {1}.", databaseFilename, temporaryFilename);

			return true;
		}

		/// <summary>
		/// newFilename may differ from the opened file, which gives save-as behaviour. On success
		/// the temp file is gone and all session fields are cleared, so the database must be opened
		/// again before further use.
		/// </summary>
		public bool SaveDatabase(string newFilename, bool forceCompact)
		{
			EventManager.TraceInformation("Saving the currently open database {0} to {1}.", databaseFilename, newFilename);

			// Read only does not need to to anything, check just to be safe
			if (isReadOnly == true && newFilename.ToLower() == databaseFilename.ToLower())
			{
				EventManager.TraceError("Cannot save database {0} back to itself as it was opened as read-only.", temporaryFilename);
				return false;
			}

			// Check to ensure the temporary file exists...should not be possible to get to this point if it doesn't
			if (FileExists(temporaryFilename) == false)
			{
				EventManager.TraceError("Unable to open temporary database {0} as it does not exist.", temporaryFilename);
				return false;
			}

			// Really don't need to unlock since database file will be deleted, but just to be safe...
			UnlockDatabase();

			// Copy or compact the temporary file into the database file
			if (forceCompact == true || temporaryPassword != databasePassword)
			{
				if (CompactDatabase(temporaryFilename, temporaryPassword, newFilename, databasePassword) == false)
				{
					EventManager.TraceError("An error occurred while attempting to compact the temporary file {0} into the database file {1}.", temporaryFilename, newFilename);
					return false;
				}
			}
			else
			{
				if (CopyDatabase(temporaryFilename, newFilename) == false)
				{
					EventManager.TraceError("An error occurred while attempting to copy the temporary file {0} to the database file {1}.", temporaryFilename, newFilename);
					return false;
				}

				// The copied file keeps the hidden flag of the working copy, so the flag is
				// cleared on the saved file.
				if (SetHiddenAttribute(newFilename, false) == false)
				{
					EventManager.TraceError("An error occurred while attempting to clear the hidden attribute to the database file {1}.", newFilename);
					return false;
				}
			}

			// Delete the temporary file
			if (DeleteFile(temporaryFilename) == false)
			{
				EventManager.TraceError("An error occurred while attempting to delete the temporary file {0}.", temporaryFilename);
				return false;
			}

			EventManager.TraceInformation("Database {0} was successfully saved from temp file {1}.", newFilename, temporaryFilename);

			databaseFilename = String.Empty;
			temporaryFilename = String.Empty;
			databasePassword = String.Empty;
			temporaryPassword = String.Empty;

			return true;
		}

		/// <summary>
		/// Discards the working copy without writing it back. A read-only session never took a
		/// lock, so none is released.
		/// </summary>
		public bool CancelDatabase()
		{
			EventManager.TraceInformation("Cancelling the currently open database {0}.", databaseFilename);

			if (isReadOnly == false)
			{
				UnlockDatabase();
			}

			// Delete the temporary file
			if (temporaryFilename != String.Empty)
			{
				if (DeleteFile(temporaryFilename) == false)
				{
					EventManager.TraceError("An error occurred while attempting to delete the temporary file {0}.", temporaryFilename);
					return false;
				}
			}

			EventManager.TraceInformation("Database {0} was successfully cancelled from temp file {1}.", databaseFilename, temporaryFilename);

			databaseFilename = String.Empty;
			temporaryFilename = String.Empty;
			databasePassword = String.Empty;
			temporaryPassword = String.Empty;

			return true;
		}

		public bool IsLocked()
		{
			bool locked = false;

			if (lockManager != null)
			{
				locked = lockManager.IsLocked;
			}

			return locked;
		}


		/// <summary>
		/// A leftover working copy beside the database (for example "C:\Data\~Shop.ssr" for
		/// "C:\Data\Shop.sdf") means an earlier writable session ended without a save or cancel.
		/// </summary>
		public bool IsRecoverable(string dbFilename)
		{
			EventManager.TraceInformation("Checking to see if database file {0} is recoverable.", dbFilename);

			// Derive a temporary filename
			string tmpFilename = String.Empty;
			if (DeriveTempFilename(dbFilename, out tmpFilename) == false)
			{
				EventManager.TraceError("Unable to derive a temporary filename from {0}.", dbFilename);
				return false;
			}

			// Check for the temp file existence
			if (FileExists(tmpFilename) == true)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Makes a backup, overwrites the database with the working copy and deletes it. A failure
		/// part way leaves the earlier steps in place.
		/// </summary>
		public bool RecoverDatabase(string dbFilename)
		{
			EventManager.TraceInformation("Recovering database file {0}.", dbFilename);

			// Derive a temporary filename
			string tmpFilename = String.Empty;
			if (DeriveTempFilename(dbFilename, out tmpFilename) == false)
			{
				EventManager.TraceError("Unable to derive a temporary filename from {0}.", dbFilename);
				return false;
			}

			// Check for the temp file existence
			if (FileExists(tmpFilename) == false)
			{
				EventManager.TraceError("Unable to recover since temporary file {0} does not exist.", tmpFilename);
				return false;
			}

			// Set the temp filename as visible
			if (SetHiddenAttribute(tmpFilename, false) == false)
			{
				EventManager.TraceError("An error occurred while attempting to clear the hidden attribute to the temporary file {1}.", tmpFilename);
				return false;
			}

			// Create a backup copy of the existing database
			string backupFilename = String.Empty;
			if (DeriveBackupFilename(dbFilename, out backupFilename) == false)
			{
				EventManager.TraceError("Unable to derive a backup filename from {0}.", dbFilename);
				return false;
			}

			// Copy the database file to the backup file
			if (CopyDatabase(dbFilename, backupFilename) == false)
			{
				EventManager.TraceError("An error occurred while attempting to copy the database file {0} to the backup file {1}.", dbFilename, backupFilename);
				return false;
			}

			// Copy the temporary file to the database file
			if (CopyDatabase(tmpFilename, dbFilename) == false)
			{
				EventManager.TraceError("An error occurred while attempting to copy the temporary file {0} to the database file {1}.", tmpFilename, dbFilename);
				return false;
			}

			// Delete the temporary file
			if (DeleteFile(tmpFilename) == false)
			{
				EventManager.TraceError("An error occurred while attempting to delete the temporary file {0}.", tmpFilename);
				return false;
			}

			EventManager.TraceInformation("Database {0} was successfully recovered from associated temp file {1}.", dbFilename, tmpFilename);

			return true;
		}

		/// <summary>
		/// Drops the leftover working copy and keeps the database as it is on disk.
		/// </summary>
		public bool CancelRecovery(string dbFilename)
		{
			EventManager.TraceInformation("Cancelling the recovery database {0}.", dbFilename);

			// Derive a temporary filename
			string tmpFilename = String.Empty;
			if (DeriveTempFilename(dbFilename, out tmpFilename) == false)
			{
				EventManager.TraceError("Unable to derive a temporary filename from {0}.", dbFilename);
				return false;
			}

			// Check for the temp file existence
			if (FileExists(tmpFilename) == false)
			{
				EventManager.TraceError("Unable to cancel recovery database since temporary file {0} does not exist.", tmpFilename);
				return false;
			}

			// Delete the temporary file
			if (DeleteFile(tmpFilename) == false)
			{
				EventManager.TraceError("An error occurred while attempting to delete the temporary file {0}.", tmpFilename);
				return false;
			}

			EventManager.TraceInformation("Recovery database {0} was successfully cancelled from temp file {1}.", dbFilename, tmpFilename);

			return true;
		}

		
		/// <summary>
		/// The destination is overwritten if it exists. Any exception is logged and reported as
		/// false rather than thrown.
		/// </summary>
		internal bool CopyDatabase(string sourceFilename, string destinationFilename)
		{
			bool result = false;

			try
			{
				FileInfo file = new FileInfo(sourceFilename);
				if (file.Exists == true)
				{
					file.CopyTo(destinationFilename, true);
				}
				result = true;
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
			}

			return result;
		}

		
		/// <summary>
		/// The engine creates the destination database itself, so an existing file at that path is
		/// deleted first. The destination receives destinationPassword, with encryption when that
		/// password is non-empty.
		/// </summary>
		private bool CompactDatabase(string sourceFilename, string sourcePassword, string destinationFilename, string destinationPassword)
		{
			bool result = false;

			try
			{
				string sourceConnectionString = GetConnectionString(sourceFilename, sourcePassword);
				string destinationConnectionString = GetConnectionString(destinationFilename, destinationPassword);

				if (FileExists(destinationFilename) == true)
				{
					DeleteFile(destinationFilename);
				}

				SqlCeEngine engine = new SqlCeEngine(sourceConnectionString);
				engine.Compact(destinationConnectionString);
				engine.Dispose();

				result = true;
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
			}

			return result;
		}

		/// <summary>
		/// Returns false with connectionOK false when the file does not exist; otherwise the result
		/// comes from the connection manager's test.
		/// </summary>
		public bool TestDatabasePassword(string databaseFilename, string password, out bool connectionOK)
		{
			connectionOK = false;
			bool result = false;

			if (FileExists(databaseFilename) == true)
			{
				result = Sql.ConnectionManager.TestConnectionPassword(GetConnectionString(databaseFilename, password), out connectionOK);
			}

			return result;
		}

		/// <summary>
		/// Only the target password changes; the working copy keeps its own. Marking Sql dirty and
		/// making the passwords differ makes the next save take the compact path.
		/// </summary>
		public void SetDatabasePassword(string password)
		{
			databasePassword = password;
			Sql.IsDirty = true;
		}

		public string GetDatabasePassword()
		{
			return databasePassword;
		}


		
		/// <summary>
		/// Builds directory + "\" + "~" + name with its extension swapped, e.g. "C:\Data\Shop.sdf"
		/// gives "C:\Data\~Shop.ssr".
		/// </summary>
		private bool DeriveTempFilename(string filename, out string tempFilename)
		{
			bool result = false;

			tempFilename = String.Empty;

			try
			{
				FileInfo file = new FileInfo(filename);

				tempFilename = file.DirectoryName;
				// A root directory such as "C:\" already ends in a separator, so one is added only
				// when missing.
				if (tempFilename.EndsWith(@"\") == false)
				{
					tempFilename += @"\";
				}

				tempFilename += "~";
				tempFilename += file.Name.Replace(file.Extension, RECOVERY_EXTENSION);
				result = true;
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
			}

			return result;
		}

		
		/// <summary>
		/// Builds the same shape without the "~", e.g. "C:\Data\Shop.sdf" gives "C:\Data\Shop.ssb".
		/// </summary>
		private bool DeriveBackupFilename(string filename, out string backupFilename)
		{
			bool result = false;

			backupFilename = String.Empty;

			try
			{
				FileInfo file = new FileInfo(filename);

				backupFilename = file.DirectoryName;
				if (backupFilename.EndsWith(@"\") == false)
				{
					backupFilename += @"\";
				}

				backupFilename += file.Name.Replace(file.Extension, BACKUP_EXTENSION);
				result = true;
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
			}

			return result;
		}

		/// <summary>
		/// Returns an empty string when the name cannot be derived, since the success flag is
		/// ignored.
		/// </summary>
		public string GetRecoveryFilename(string filename)
		{
			string tempFilename = String.Empty;

			DeriveTempFilename(filename, out tempFilename);

			return tempFilename;
		}

		/// <summary>
		/// Sets or clears only the Hidden bit and leaves the file's other attributes as they were.
		/// </summary>
		private bool SetHiddenAttribute(string filename, bool value)
		{
			bool result = false;

			try
			{
				FileInfo file = new FileInfo(filename);

				if (value == true)
				{
					file.Attributes |= FileAttributes.Hidden;
				}
				else
				{
					file.Attributes &= ~FileAttributes.Hidden;
				}
				result = true;
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
			}

			return result;
		}

		/// <summary>
		/// Makes a trial lock and releases it at once. On failure, lockedUserName reports who holds
		/// the file.
		/// </summary>
		public bool CanLock(string dbFilename, out string lockedUserName)
		{
			lockedUserName = String.Empty;
			if (LockDatabase(dbFilename, out lockedUserName) == false)
			{
				EventManager.TraceError("Unable to place a test lock on database {0} as it is locked by {1}.", dbFilename, lockedUserName);
				return false;
			}

			UnlockDatabase();

			return true;
		}

		private bool LockDatabase(string dbFilename)
		{
			string lockedUserName = String.Empty;
			return LockDatabase(dbFilename, out lockedUserName);
		}

		private bool LockDatabase(string dbFilename, out string lockedUserName)
		{
			lockedUserName = String.Empty;

			if (lockManager != null)
			{
				lockManager.Dispose();
				lockManager = null;
			}

			lockManager = new LockManager();
			return lockManager.LockFile(dbFilename, out lockedUserName);
		}

		/// <summary>
		/// Returns false when no lock is held. The callers here ignore the result, so unlocking
		/// twice does no harm.
		/// </summary>
		private bool UnlockDatabase()
		{
			bool result = false;

			if (lockManager != null)
			{
				lockManager.Dispose();
				lockManager = null;
				result = true;
			}

			return result;
		}

		/// <summary>
		/// An invalid path makes FileInfo throw; the exception is logged and the file counts as
		/// absent.
		/// </summary>
		private bool FileExists(string filename)
		{
			bool result = false;

			try
			{
				FileInfo tmpFile = new FileInfo(filename);
				result = tmpFile.Exists;
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
			}

			return result;
		}

		/// <summary>
		/// FileInfo.Delete does not throw for a missing file, so deleting one that is already gone
		/// returns true.
		/// </summary>
		internal bool DeleteFile(string filename)
		{
			bool result = false;
			FileInfo tmpFile = new FileInfo(filename);
			try
			{
				tmpFile.Delete();
				result = true;
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
			}

			return result;
		}
	}
}
