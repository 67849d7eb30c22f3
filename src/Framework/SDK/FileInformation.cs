using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;

namespace TORSATRA.Framework.SDK
{
    internal static class FileInformation
    {
        public enum IconSize
        {
            Large,
            Small
        } ;
        
        public enum FolderType
        {
            Open,
            Closed
        } ;

        public static string GetBaseFilenameAndPath(string filename)
	    {
            // An empty name gives an empty result instead of the exception FileInfo would raise. A
            // null name still throws.
            if (filename.Length == 0)
            {
                return string.Empty;
            }

            FileInfo fileInfo = new FileInfo(filename);

            // The extension is removed from the full path. A name with no extension comes back as
            // its whole full path.
            return fileInfo.FullName.Substring(0, fileInfo.FullName.Length - fileInfo.Extension.Length);
	    }

        public static string GetBaseFilename(string filename)
        {
            if (filename.Length == 0)
            {
                return string.Empty;
            }

            FileInfo fileInfo = new FileInfo(filename);

            return fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length);
        }

	    public static string GetExtension(string filename)
	    {
            if (filename.Length == 0)
            {
                return string.Empty;
            }

            FileInfo fileInfo = new FileInfo(filename);

            return fileInfo.Extension;
	    }


	    public static string GetFilename(string filename)
	    {
            if (filename.Length == 0)
            {
                return string.Empty;
            }

            FileInfo fileInfo = new FileInfo(filename);

            return fileInfo.Name;
	    }

	    public static string GetPath(string filename)
	    {
            if (filename.Length == 0)
            {
                return string.Empty;
            }

            FileInfo fileInfo = new FileInfo(filename);

            // This can be null for a root path.
            return fileInfo.DirectoryName;
	    }

        public static bool FileExists(string filename)
        {
			bool exists = false;

            try
            {
                FileInfo fileInfo = new FileInfo(filename);
                exists = fileInfo.Exists;
            }

            catch (Exception exception)
            {
                EventManager.LogException(exception);
            }

            return exists;
        }

        /// <summary>
        /// A file that does not exist counts as success. False is returned only when an exception
        /// occurs.
        /// </summary>
        public static bool DeleteFile(string filename, out string errorMessage)
        {
            bool success = false;
            errorMessage = string.Empty;

            try
            {
                FileInfo fileInfo = new FileInfo(filename);

                if (fileInfo.Exists == true)
                {
                    fileInfo.Delete();
                }

                success = true;
            }

            catch (Exception exception)
            {
                EventManager.LogException(exception);
                errorMessage = exception.Message;
            }

            return success;
        }

        public static long GetFileSize(string filename)
        {
			long fileSize = 0;

            try
            {
                FileInfo fileInfo = new FileInfo(filename);
                fileSize = fileInfo.Length;
            }

            catch (Exception exception)
            {
                EventManager.LogException(exception);
            }

			return fileSize;
		}

        public static string GetTemporaryFilename()
        {
            string filename = string.Empty;

            try
            {
                // This creates a unique empty file and then deletes it, leaving only the name.
                // Another process could create the same name before the caller does.
                filename = Path.GetTempFileName();
                File.Delete(filename);
            }

            catch (Exception exception)
            {
                EventManager.LogException(exception);
            }

            return filename;
        }

        public static string SuggestUnusedFilename(string filename)
        {
            int suffix = 2;
            string suggestion = filename;

            // Numbering starts at 2, as in "name 2.ext". The loop goes on until a free name is
            // found.
            while (FileExists(suggestion))
            {
                // The suggestion is always built from the original name, so suffixes are never
                // stacked.
                suggestion = string.Format("{0} {1}{2}", GetBaseFilenameAndPath(filename), suffix++, GetExtension(filename));
            }

            return suggestion;
        }

#if SHELL_ICONS
        // Needs the Windows shell interop classes Shell32 and User32, which this source tree does
        // not have; nothing calls these two methods.
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            Shell32.SHFILEINFO shellFileInfo = new Shell32.SHFILEINFO();
            // With SHGFI_USEFILEATTRIBUTES the file does not need to exist. The icon is chosen
            // from the name and the normal file attribute.
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

            if (true == linkOverlay)
                flags += Shell32.SHGFI_LINKOVERLAY;

            if (IconSize.Small == size)
                flags += Shell32.SHGFI_SMALLICON;

            Shell32.SHGetFileInfo(name,
                                 Shell32.FILE_ATTRIBUTE_NORMAL,
                                 ref shellFileInfo,
                                 (uint) Marshal.SizeOf(shellFileInfo),
                                 flags);

            // Copy (clone) the returned icon to a new object, thus allowing us to clean-up properly
            Icon icon = (Icon) Icon.FromHandle(shellFileInfo.hIcon).Clone();
            User32.DestroyIcon(shellFileInfo.hIcon);    // Cleanup
            return icon;
        }

        public static Icon GetFolderIcon(IconSize size, FolderType folderType)
        {
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

            if (FolderType.Open == folderType)
                flags += Shell32.SHGFI_OPENICON;

            if (IconSize.Small == size)
                flags += Shell32.SHGFI_SMALLICON;

            Shell32.SHFILEINFO shellFileInfo = new Shell32.SHFILEINFO();
            // The folder icon is chosen only from the directory attribute, so no path is needed.
            Shell32.SHGetFileInfo(null,
                                 Shell32.FILE_ATTRIBUTE_DIRECTORY,
                                 ref shellFileInfo,
                                 (uint) Marshal.SizeOf(shellFileInfo),
                                 flags);

            Icon.FromHandle(shellFileInfo.hIcon);          // Get icon
            Icon icon = (Icon) Icon.FromHandle(shellFileInfo.hIcon).Clone();
            User32.DestroyIcon(shellFileInfo.hIcon);    // Cleanup
            return icon; // Return Icon
        }
#endif
	
	    public static string ReadFileToString(string fileName, out string errorMessage)
	    {
		    string documentContents = string.Empty;

            errorMessage = string.Empty;

		    try
		    {
			    StreamReader fileStream = new StreamReader(fileName);

                while (fileStream.EndOfStream == false)
                {
                    // Lines are joined without their line breaks.
                    documentContents += fileStream.ReadLine();
                }

			    fileStream.Close();
		    }

		    catch (Exception exception)
		    {
                // Read errors are only returned in the message and are not logged, unlike the
                // other helpers here.
                errorMessage = exception.Message;
                documentContents = string.Empty;
		    }

		    return documentContents;
	    }

	    public static bool SaveStringToFile(string textString, string fileName, out string errorMessage)
	    {
		    bool success = true;

		    try
		    {
			    // Check the directories
			    FileInfo fileInfo = new FileInfo(fileName);
                // The containing directory is created when it is missing. This also happens in
                // HasAccessToWrite, so a check can leave new directories behind.
                if (fileInfo.Directory.Exists == false)
                {
                    fileInfo.Directory.Create();
                }

			    // Write the file
			    StreamWriter file = new StreamWriter(fileName, false);
                file.Write(textString);
                file.Flush();
                file.Close();
                errorMessage = "";

		    }

		    catch (Exception exception)
		    {
                errorMessage = exception.Message;
			    EventManager.LogException(exception);
			    success = false;
		    }

		    return success;
	    }

        public static bool HasAccessToWrite(string filename)
        {
            bool access = false;

            try
            {
                // Check the directories
                FileInfo fileInfo = new FileInfo(filename);
                if (fileInfo.Directory.Exists == false)
                {
                    fileInfo.Directory.Create();
                }

                // Write the file
                FileStream fileStream = File.OpenWrite(filename);
                fileStream.Close();
                fileStream.Dispose();

                access = true;
            }

            catch (Exception)
            {
                access = false;
            }

            return access;
        }

        public static bool GrantAccessToAllUsers(string filename)
        {
            bool grantSuccessfully = false;

            try
            {
                System.Security.AccessControl.FileSecurity fileSecurity = File.GetAccessControl(filename);

                // The rule is added to the existing rules and applies to the account name "users".
                fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("users", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
 
                File.SetAccessControl(filename, fileSecurity);

                grantSuccessfully = true;
            }

            catch (Exception exception)
            {
                EventManager.LogException(exception);
            }

            return grantSuccessfully;
        }
	}
}
