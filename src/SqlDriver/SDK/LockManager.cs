/*
 * Claims a database file by holding a sibling lock file open for writing and recording the
 * claiming machine and user name in it. LockFile derives the lock path, tries to open and rewrite
 * the file, then reads back whatever name it holds, so a refused caller learns who holds the lock.
 * The open FileStream is the lock itself: IsLocked reports whether it exists, and Dispose closes
 * it and deletes the file. Failures are logged through EventManager rather than thrown.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

using TORSATRA.Framework.SDK;

namespace TORSATRA.SqlDriver.SDK
    {
    internal class LockManager : IDisposable
        {
        private const string LOCK_EXTENSION = ".LCK";

        private FileStream stream = null;
        private string filename = string.Empty;

        #region Class Methods

        public LockManager()
            {
            }

        public void Dispose()
            {
            try
                {
                // The stream is closed before the delete because on Windows a file cannot be
                // deleted while this process still holds it open without delete sharing.
                if (null != stream)
                    {
                    stream.Close();
                    stream = null;
                    }

                // The delete runs only when filename was kept, and LockFile clears filename when
                // the lock is refused.
                if (string.Empty != filename)
                    {
                    File.Delete(filename);
                    filename = string.Empty;
                    }
                }
            catch (Exception Ex)
                {
                EventManager.LogException(Ex);
                }
            }

        #endregion

        #region Class Attributes

        public bool IsLocked { get { return (null != stream); } }

        #endregion

        public bool LockFile(string dbFilename, out string lockedUserName)
            {
            bool Result = false;

            // Both values are reset first, so nothing from an earlier call survives a failed one.
            lockedUserName = string.Empty;
            filename = string.Empty;
            try
                {
                if (DeriveLockFilename(dbFilename, out filename))
                    {
                    if (WriteLock(filename, this.AssembleUsername(System.Environment.MachineName, System.Environment.UserName)))
                        Result = true;

                    // This read happens after the write attempt. On success it returns the name
                    // just written; on refusal it returns the current holder's name.
                    lockedUserName = ReadLock(filename);
                    // A refused lock keeps no file name, so disposing this manager leaves the
                    // holder's lock file in place.
                    if (!Result)
                        filename = string.Empty;
                    }
                }
            catch (Exception Ex)
                {
                EventManager.LogException(Ex);
                }

            return Result;
            }

        private string AssembleUsername(string machineName, string userName)
            {
            string Result = string.Empty;

            if (0 == machineName.Length)
                Result = userName;
            else
                Result = string.Format("{0}\\{1}", machineName, userName);

            return Result;
            }

        private string ReadLock(string filename)
            {
            string Result = string.Empty;

            try
                {
                // ReadWrite sharing lets this open succeed while the holder, or this manager,
                // keeps the file open for writing with Read sharing.
                using (Stream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                    using (StreamReader sr = new StreamReader(fs))
                        {
                        Result = sr.ReadToEnd();
                        }
                    }
                }
            catch(Exception Ex)
                {
                EventManager.LogException(Ex);
                }

            return Result;
            }

        /// <summary>
        /// Opening the file for read/write fails while another process holds it open, and that
        /// failure is the lock being refused. The holder's name is only rewritten once the open
        /// has succeeded.
        /// </summary>
        private bool WriteLock(string filename, string userName)
            {
            bool Result = false;

            try
                {
                // Any lock this manager already holds is released first, so calling LockFile again
                // reopens the file instead of leaking a stream.
                if (null != stream)
                    {
                    stream.Close();
                    stream.Dispose();
                    stream = null;
                    }

                stream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                // The name is written as UTF-8 without a byte order mark, which the StreamReader
                // in ReadLock decodes by default.
                byte[] name = new System.Text.UTF8Encoding(false).GetBytes(userName);
                stream.SetLength(0);
                stream.Write(name, 0, name.Length);
                // The flush makes sure ReadLock, which opens the file through a separate handle,
                // sees the new name.
                stream.Flush();
                Result = true;
                }
            catch (Exception Ex)
                {
                EventManager.LogException(Ex);
                }

            return Result;
            }

        private bool DeriveLockFilename(string filename, out string tempFilename)
            {
            bool Result = false;

            tempFilename = string.Empty;
            try
                {
                FileInfo fi = new FileInfo(filename);

                tempFilename = fi.DirectoryName;
                // A trailing backslash is added if missing, because the lock name is joined to the
                // directory by string concatenation.
                if (!tempFilename.EndsWith("\\"))
                    tempFilename += "\\";

                // For example, C:\data\shop.mdf becomes C:\data\shop.LCK, and a name with no
                // extension, C:\data\shop, also becomes C:\data\shop.LCK.
                if (0 == fi.Extension.Length)
                    tempFilename += fi.Name + LOCK_EXTENSION;
                else
                    tempFilename += fi.Name.Replace(fi.Extension, LOCK_EXTENSION);

                Result = true;
                }
            catch (Exception Ex)
                {
                EventManager.LogException(Ex);
                }

            return Result;
            }
        }
    }
