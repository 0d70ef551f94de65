using System;
using System.Configuration.Provider;
using System.IO;
using System.Security.AccessControl;
using System.Security.Permissions;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Runtime
{
    // Handling internal state of the File Objects
    public abstract class WFFileSystemProviderBase
    {
        #region Private Members
        /// <summary>
        /// Process-wide settings shared by all threads, with no synchronization. Setting one does
        /// not update the other.
        /// </summary>
        static private Type defaultProviderType = null;
        static private WFFileSystemProviderBase defaultProvider = null;
        #endregion

        #region Public Members

        public static Type DefaultProviderType
        {
            get { return defaultProviderType; }
            set 
            { 
                defaultProviderType = value;
            }
        }

        public static WFFileSystemProviderBase DefaultProvider
        {
            get { return defaultProvider; }
            set { defaultProvider = value; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Binds a file system object to its path when the object is first set up.
        /// </summary>
        protected internal abstract void Initialize(string filePath, WFFileSystemInfo fileSystemInfo);

        /// <summary>
        /// When overridden in a derived class, refreshes the state of the current file system information object.
        /// </summary>
        protected internal abstract void Refresh(WFFileSystemInfo fileSystemInfo);

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the file or directory exists.
        /// </summary>
        protected internal abstract bool Exists(WFFileSystemInfo fileSystemInfo);

        /// <summary>
        /// When overridden in a derived class, gets the size, in bytes, of the current file.
        /// </summary>
        protected internal abstract long GetFileLength(WFFileInfo fileInfo);

        /// <summary>
        /// When overridden in a derived class, creates a System.IO.StreamWriter that appends text to a file
        /// </summary>
        /// <returns> A stream writer that appends UTF-8 encoded text to an existing file. </returns>
        protected internal abstract StreamWriter AppendText(WFFileInfo fileInfo);

        /// <summary>
        /// When overridden in a derived class, copies an existing file to a new file. Overwriting a file of the same name is not allowed.
        /// </summary>
        protected internal abstract void CopyTo(WFFileInfo sourceFileInfo, WFFileInfo destFileInfo, bool overwrite);

        /// <summary>
        /// When overridden in a derived class, decrypts the file.
        /// </summary>
        protected internal abstract void Decrypt(WFFileInfo fileInfo);

        /// <summary>
        /// When overridden in a derived class, permanently deletes the file.
        /// </summary>
        protected internal abstract void Delete(WFFileInfo fileInfo);

        /// <summary>
        /// When overridden in a derived class, encrypts the file so that it can be decrypted only by the account used to encrypt the file.
        /// </summary>
        protected internal abstract void Encrypt(WFFileInfo fileInfo);

        /// <summary>
        /// When overridden in a derived class, opens a file with the specified mode, access and share 
        /// </summary>
        /// <returns> An open file system stream</returns>
        protected internal abstract Stream Open(WFFileInfo fileInfo, FileMode mode, FileAccess access, FileShare share);

        /// <summary>
        /// When overridden in a derived class, creates a directory
        /// </summary>
        protected internal abstract void Create(WFDirectoryInfo directoryInfo);

        /// <summary>
        /// When overridden in a derived class,  subdirectories of the specified path
        /// </summary>
        /// <returns>A sub directory</returns>
        protected internal abstract WFDirectoryInfo CreateSubdirectory(WFDirectoryInfo directoryInfo, string subdirectorypPath);

        /// <summary>
        /// When overridden in a derived class, deletes the directory
        /// </summary>
        protected internal abstract void Delete(WFDirectoryInfo directoryInfo);

        /// <summary>
        /// When overridden in a derived class, deletes the directory in any case.
        /// </summary>
        /// <param name="recursive">If the directory recursive is True it also deletes all the subdirectories</param>
        protected internal abstract void Delete(WFDirectoryInfo directoryInfo, bool recursive);

        /// <summary>
        /// When overridden in a derived class, gets all the directories of the given directory
        /// </summary>
        protected internal abstract WFDirectoryInfo[] GetDirectories(WFDirectoryInfo directoryInfo, string searchPattern, SearchOption searchOption, bool includeMarkedForDeletion);

        /// <summary>
        /// When overridden in a derived class, gets all the files of the given directory
        /// </summary>
        protected internal abstract WFFileInfo[] GetFiles(WFDirectoryInfo directoryInfo, string searchPattern, SearchOption searchOption, bool includeMarkedForDeletion);
        
        /// <summary>
        /// When overridden in a derived class, returns the files and directories in a specified path
        /// </summary>
        protected internal abstract WFFileSystemInfo[] GetFileSystemInfos(WFDirectoryInfo directoryInfo, string searchPattern, bool includeMarkedForDeletion);

        /// <summary>
        /// When overridden in a derived class, moves the given directory to a new directory.
        /// </summary>
        /// <returns>The newly moved directory</returns>
        protected internal abstract WFDirectoryInfo MoveTo(WFDirectoryInfo sourceDirectory, WFDirectoryInfo destDirectory);

        /// <summary>
        /// When overridden in a derived class, moves the given file to a new new location and can also specify a new file name.
        /// </summary>
        protected internal abstract void MoveTo(WFFileInfo sourceFileInfo, WFFileInfo destFileInfo);

        /// <summary>
        /// When overridden in a derived class, gets the attributes for the file or directory 
        /// </summary>
        protected internal abstract FileAttributes GetAttributes(WFFileSystemInfo fileSystemInfo);

        /// <summary>
        /// When overridden in a derived class, sets the attributes for the file or directory 
        /// </summary>
        protected internal abstract void SetAttributes(WFFileSystemInfo fileSystemInfo, FileAttributes value);

        /// <summary>
        /// When overridden in a derived class, gets the date and time when the current file or directory is created
        /// </summary>
        protected internal abstract DateTime GetCreationDate(WFFileSystemInfo fileSystemInfo);

        /// <summary>
        /// When overridden in a derived class, sets the date and time when the current file or directory is created
        /// </summary>
        protected internal abstract void SetCreationDate(WFFileSystemInfo fileSystemInfo, DateTime value);

        /// <summary>
        /// When overridden in a derived class, gets the date and time when the current file or directory is last written to
        /// </summary>
        protected internal abstract DateTime GetModifiedDate(WFFileSystemInfo fileSystemInfo);

        /// <summary>
        /// When overridden in a derived class, sets the date and time when the current file or directory is last written to
        /// </summary>
        protected internal abstract void SetModifiedDate(WFFileSystemInfo fileSystemInfo, DateTime value);

        /// <summary>
        /// When overridden in a derived class, gets the date and time when the current file or directory is last accessed.
        /// </summary>
        protected internal abstract DateTime GetLastAccessDate(WFFileSystemInfo fileSystemInfo);

        /// <summary>
        /// When overridden in a derived class, sets the date and time when the current file or directory is last accessed.
        /// </summary>
        protected internal abstract void SetLastAccessDate(WFFileSystemInfo fileSystemInfo, DateTime value);


        /// <summary>
        /// This is intended mainly for internal use.
        /// To allow for mappings of this class the implementor needs pass the element to this class to define how (if) it needs a map
        /// When implementing the provider should it should be able to handle hierarchy mappings (IE AD LDS uses a podium directory which maps to a subset of AD)
        /// </summary>
        protected internal abstract void Initialize(WorkflowFileRuntimeProviderElement element);

        /// <summary>
        /// When overridden in a derived class, gets a file system stream corresponding to the WFFileSystemInfo from the file system. See the level of suppoorted resources from AlternateStreamInfo
        /// </summary>
        protected internal abstract WindowsFileRef GetWindowsFileRef(WFFileSystemInfo fileSystemInfo);

        #endregion

        #region Protected Members
        protected virtual object GetBackingInformation(WFFileSystemInfo systemInfo)
        {
            return systemInfo.BackingInformation;
        }

        /// <summary>
        /// Returns the previous backing information so that the caller can restore it or release
        /// it.
        /// </summary>
        protected virtual object SetBackingInformation(WFFileSystemInfo systemInfo, object backingInformation)
        {
            object result = systemInfo.BackingInformation;
            systemInfo.BackingInformation = backingInformation;
            return result;
        }

        protected virtual void SetFullPath(WFFileSystemInfo systemInfo, String fullPath)
        {
            systemInfo.FullPath = fullPath;
        }

        protected virtual String GetFullPath(WFFileSystemInfo systemInfo)
        {
            return systemInfo.FullPath;
        }

        /// <summary>
        /// Unlike the other accessors here, this one and GetOriginalPath are public, so code
        /// outside the provider can change the original path.
        /// </summary>
        public virtual void SetOriginalPath(WFFileSystemInfo systemInfo, String originalPath)
        {
            systemInfo.OriginalPath = originalPath;
        }

        public virtual String GetOriginalPath(WFFileSystemInfo systemInfo)
        {
            return systemInfo.OriginalPath;
        }

        protected WFDirectoryInfo CreateBlankDirectoryObject()
        {
            return new WFDirectoryInfo();
        }

        protected WFFileInfo CreateBlankFileObject()
        {
            return new WFFileInfo();
        }

        #endregion
    }
}
