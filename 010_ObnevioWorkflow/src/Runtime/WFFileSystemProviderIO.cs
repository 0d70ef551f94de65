/*
 * Maps workflow file and directory paths onto real files beneath a configured root directory and
 * forwards each operation to System.IO. Each workflow object keeps its workflow path as its full
 * path and a FileInfo or DirectoryInfo as its backing information. Operations fetch that backing
 * object and, if it is missing, build it first through Initialize(string, WFFileSystemInfo).
 * Initialize(WorkflowFileRuntimeProviderElement) sets rootDirectory and must run before any path
 * is transformed. IOException is rethrown as WorkflowIOException, and listing methods wrap each
 * physical entry in a new workflow object.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Configuration;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// File system provider whose members all read and write the physical disk. Entries with the
    /// Hidden attribute count as marked for deletion when listing.
    /// </summary>
    internal sealed class WFFileSystemProviderIO : WFFileSystemProviderBase
    {
        /// <summary>
        /// Physical folder that every transformed path is combined with and must stay inside. It is
        /// null until Initialize(WorkflowFileRuntimeProviderElement) assigns it.
        /// </summary>
        private string rootDirectory;

        public WFFileSystemProviderIO()
        {
        }

        /// <summary>
        /// Turns a workflow path into a physical path and attaches a matching FileInfo or
        /// DirectoryInfo, picked by the runtime type of fileSystemInfo. A type that is neither file
        /// nor directory gets WorkflowIOException.Create(WorkflowIOErrorCode.Error).
        /// </summary>
        protected internal override void Initialize(string filePath, WFFileSystemInfo fileSystemInfo)
        {
            try
            {
                // Can throw if the path resolves outside rootDirectory; see GetPathWithinRoot.
                string transformedFilePath = this.TransformFilePath(filePath);

                if (fileSystemInfo is WFFileInfo)
                {
                    FileInfo file = new FileInfo(transformedFilePath);
                    this.Initialize(fileSystemInfo, file);
                }
                else if (fileSystemInfo is WFDirectoryInfo)
                {
                    DirectoryInfo directory = new DirectoryInfo(transformedFilePath);
                    this.Initialize(fileSystemInfo, directory);
                }
                else
                {
                    throw WorkflowIOException.Create(WorkflowIOErrorCode.Error);
                }
            }
            catch (IOException ioException)
            {
                throw new WorkflowIOException(ioException.Message, ioException);
            }
        }

        /// <summary>
        /// Updates the cached disk state of a workflow object. With no backing object yet, it
        /// builds one from the workflow FullName. Otherwise it calls Refresh on the existing
        /// FileInfo or DirectoryInfo and runs the private Initialize again, which also resets the
        /// full path to the original path.
        /// </summary>
        protected internal override void Refresh(WFFileSystemInfo fileSystemInfo)
        {
            try
            {
                object backingObject = this.GetBackingInformation(fileSystemInfo);
                if (backingObject == null)
                {
                    if (fileSystemInfo is WFFileInfo)
                    {
                        FileInfo file = new FileInfo(this.TransformFilePath(fileSystemInfo.FullName));
                        this.Initialize(fileSystemInfo, file);
                    }
                    else if (fileSystemInfo is WFDirectoryInfo)
                    {
                        DirectoryInfo directory = new DirectoryInfo(this.TransformFilePath(fileSystemInfo.FullName));
                        this.Initialize(fileSystemInfo, directory);
                    }
                    else
                    {
                        throw WorkflowIOException.Create(WorkflowIOErrorCode.Error);
                    }
                }
                else if (backingObject is FileInfo)
                {
                    // The FileInfo caches attributes, length and existence, so without Refresh
                    // later reads would show the state from an earlier query.
                    FileInfo file = (FileInfo)backingObject;
                    file.Refresh();
                    this.Initialize(fileSystemInfo, file);
                }
                else if (backingObject is DirectoryInfo)
                {
                    DirectoryInfo directory = (DirectoryInfo)backingObject;
                    directory.Refresh();
                    this.Initialize(fileSystemInfo, directory);
                }
                else
                {
                    throw WorkflowIOException.Create(WorkflowIOErrorCode.Error);
                }
            }
            catch (IOException ioException)
            {
                throw new WorkflowIOException(ioException.Message, ioException);
            }
        }

        /// <summary>
        /// Reports whether the backing entry exists on disk. It reads the cached
        /// FileSystemInfo.Exists and does not refresh, so a change made outside this provider shows
        /// only after Refresh.
        /// </summary>
        protected internal override bool Exists(WFFileSystemInfo fileSystemInfo)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                // Lazy setup, repeated in every operation below: with no backing object yet, the
                // workflow FullName is transformed and a backing object is attached, then fetched
                // again.
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                return info.Exists;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Returns the byte length of the backing file. The lazy setup above comes first.
        /// </summary>
        protected internal override long GetFileLength(WFFileInfo fileInfo)
        {
            try
            {
                FileInfo info = (FileInfo)this.GetBackingInformation(fileInfo);
                if (info == null)
                {
                    this.Initialize(fileInfo.FullName, fileInfo);
                    info = (FileInfo)this.GetBackingInformation(fileInfo);
                }

                return info.Length;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Opens a writer that appends to the backing file. The caller owns the returned
        /// StreamWriter and must dispose it.
        /// </summary>
        protected internal override StreamWriter AppendText(WFFileInfo fileInfo)
        {
            try
            {
                FileInfo info = (FileInfo)this.GetBackingInformation(fileInfo);
                if (info == null)
                {
                    this.Initialize(fileInfo.FullName, fileInfo);
                    info = (FileInfo)this.GetBackingInformation(fileInfo);
                }

                return info.AppendText();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Copies the physical source file to the physical path of the destination.
        /// </summary>
        protected internal override void CopyTo(WFFileInfo sourceFileInfo, WFFileInfo destFileInfo, bool overwrite)
        {
            try
            {
                FileInfo sourceInfo = (FileInfo)this.GetBackingInformation(sourceFileInfo);
                if (sourceInfo == null)
                {
                    this.Initialize(sourceFileInfo.FullName, sourceFileInfo);
                    sourceInfo = (FileInfo)this.GetBackingInformation(sourceFileInfo);
                }

                // The destination backing object is built only to learn its physical FullName,
                // which the copy then targets.
                FileInfo destInfo = (FileInfo)this.GetBackingInformation(destFileInfo);
                if (destInfo == null)
                {
                    this.Initialize(destFileInfo.FullName, destFileInfo);
                    destInfo = (FileInfo)this.GetBackingInformation(destFileInfo);
                }

                sourceInfo.CopyTo(destInfo.FullName, overwrite);
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Decrypts the backing file in place with FileInfo.Decrypt. Platform errors that are not
        /// IOException propagate as they are.
        /// </summary>
        protected internal override void Decrypt(WFFileInfo fileInfo)
        {
            try
            {
                FileInfo info = (FileInfo)this.GetBackingInformation(fileInfo);
                if (info == null)
                {
                    this.Initialize(fileInfo.FullName, fileInfo);
                    info = (FileInfo)this.GetBackingInformation(fileInfo);
                }

                info.Decrypt();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Deletes the backing file.
        /// </summary>
        protected internal override void Delete(WFFileInfo fileInfo)
        {
            try
            {
                FileInfo info = (FileInfo)this.GetBackingInformation(fileInfo);
                if (info == null)
                {
                    this.Initialize(fileInfo.FullName, fileInfo);
                    info = (FileInfo)this.GetBackingInformation(fileInfo);
                }

                info.Delete();
                // Refreshing the cached FileInfo after deletion makes a later Exists call on the
                // same workflow object return false.
                info.Refresh();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Encrypts the backing file in place with FileInfo.Encrypt.
        /// </summary>
        protected internal override void Encrypt(WFFileInfo fileInfo)
        {
            try
            {
                FileInfo info = (FileInfo)this.GetBackingInformation(fileInfo);
                if (info == null)
                {
                    this.Initialize(fileInfo.FullName, fileInfo);
                    info = (FileInfo)this.GetBackingInformation(fileInfo);
                }

                info.Encrypt();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Opens the backing file with the given mode, access and share flags. The caller owns the
        /// returned Stream.
        /// </summary>
        protected internal override Stream Open(WFFileInfo fileInfo, FileMode mode, FileAccess access, FileShare share)
        {
            try
            {
                FileInfo info = (FileInfo)this.GetBackingInformation(fileInfo);
                if (info == null)
                {
                    this.Initialize(fileInfo.FullName, fileInfo);
                    info = (FileInfo)this.GetBackingInformation(fileInfo);
                }

                return info.Open(mode, access, share);
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Creates the physical directory, including any missing parents.
        /// </summary>
        protected internal override void Create(WFDirectoryInfo directoryInfo)
        {
            try
            {
                DirectoryInfo info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                if (info == null)
                {
                    this.Initialize(directoryInfo.FullName, directoryInfo);
                    info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                }

                info.Create();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Creates a physical subdirectory and returns a new workflow object for it.
        /// </summary>
        protected internal override WFDirectoryInfo CreateSubdirectory(WFDirectoryInfo directoryInfo, string subdirectoryPath)
        {
            try
            {
                DirectoryInfo info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                if (info == null)
                {
                    this.Initialize(directoryInfo.FullName, directoryInfo);
                    info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                }

                DirectoryInfo subdirectory = info.CreateSubdirectory(subdirectoryPath);

                WFDirectoryInfo wfSubdirectory = this.CreateBlankDirectoryObject();
                // The returned object's workflow path is the parent workflow path joined with
                // subdirectoryPath. For example, C:\Data and Sub give C:\Data\Sub, while its
                // backing object is the DirectoryInfo the OS returned.
                this.SetOriginalPath(wfSubdirectory, Path.Combine(directoryInfo.FullName, subdirectoryPath));
                this.Initialize(wfSubdirectory, subdirectory);

                return wfSubdirectory;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Deletes the directory without recursion, then refreshes the cached DirectoryInfo so
        /// Exists reflects the deletion.
        /// </summary>
        protected internal override void Delete(WFDirectoryInfo directoryInfo)
        {
            try
            {
                DirectoryInfo info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                if (info == null)
                {
                    this.Initialize(directoryInfo.FullName, directoryInfo);
                    info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                }

                info.Delete();
                info.Refresh();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Like the single-argument Delete, but with recursive set to true it also removes
        /// contents. The Refresh afterwards keeps the cached existence current.
        /// </summary>
        protected internal override void Delete(WFDirectoryInfo directoryInfo, bool recursive)
        {
            try
            {
                DirectoryInfo info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                if (info == null)
                {
                    this.Initialize(directoryInfo.FullName, directoryInfo);
                    info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                }

                info.Delete(recursive);
                info.Refresh();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Lists subdirectories on disk and wraps each one in a new workflow object whose path is
        /// rebuilt under the parent workflow path.
        /// </summary>
        protected internal override WFDirectoryInfo[] GetDirectories(WFDirectoryInfo directoryInfo, string searchPattern, SearchOption searchOption, bool includeMarkedForDeletion)
        {
            try
            {
                DirectoryInfo info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                if (info == null)
                {
                    this.Initialize(directoryInfo.FullName, directoryInfo);
                    info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                }

                DirectoryInfo[] actualResults = info.GetDirectories(searchPattern, searchOption);
                List<WFDirectoryInfo> wfResults = new List<WFDirectoryInfo>();
                foreach (DirectoryInfo actualDirectoryInfo in actualResults)
                {
                    // Hidden entries are treated as marked for deletion and are skipped unless
                    // includeMarkedForDeletion is true.
                    if (includeMarkedForDeletion || (actualDirectoryInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        // Cuts the physical parent path plus one separator to get the relative
                        // part. For example, root\C\Data\Sub with parent root\C\Data gives "Sub",
                        // which is then joined to the workflow parent path. Trailing separators
                        // on the parent FullName are ignored when measuring its length.
                        string originalPath = actualDirectoryInfo.FullName.Substring(info.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1);
                        string wfPath = Path.Combine(directoryInfo.FullName, originalPath);

                        WFDirectoryInfo wfDirectoryInfo = this.CreateBlankDirectoryObject();
                        this.SetOriginalPath(wfDirectoryInfo, wfPath);
                        this.Initialize(wfDirectoryInfo, actualDirectoryInfo);
                        wfResults.Add(wfDirectoryInfo);
                    }
                }

                return wfResults.ToArray();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Lists files on disk, skipping Hidden ones unless includeMarkedForDeletion is set. Each
        /// file is wrapped in a workflow object with a rebuilt workflow path.
        /// </summary>
        protected internal override WFFileInfo[] GetFiles(WFDirectoryInfo directoryInfo, string searchPattern, SearchOption searchOption, bool includeMarkedForDeletion)
        {
            try
            {
                DirectoryInfo info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                if (info == null)
                {
                    this.Initialize(directoryInfo.FullName, directoryInfo);
                    info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                }

                FileInfo[] actualResults = info.GetFiles(searchPattern, searchOption);
                List<WFFileInfo> wfResults = new List<WFFileInfo>();
                foreach (FileInfo actualFileInfo in actualResults)
                {
                    if (includeMarkedForDeletion || (actualFileInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        // The relative part is found as in GetDirectories. With AllDirectories,
                        // root\C\Data\A\f.txt under root\C\Data gives A\f.txt, which is then
                        // joined to the workflow parent path.
                        string originalPath = actualFileInfo.FullName.Substring(info.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1);
                        string wfPath = Path.Combine(directoryInfo.FullName, originalPath);

                        WFFileInfo wfFileInfo = this.CreateBlankFileObject();
                        this.SetOriginalPath(wfFileInfo, wfPath);
                        this.Initialize(wfFileInfo, actualFileInfo);
                        wfResults.Add(wfFileInfo);
                    }
                }

                return wfResults.ToArray();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Lists files and directories together, searching only the top level because the call has
        /// no SearchOption. Each entry's workflow object type follows its physical type.
        /// </summary>
        protected internal override WFFileSystemInfo[] GetFileSystemInfos(WFDirectoryInfo directoryInfo, string searchPattern, bool includeMarkedForDeletion)
        {
            try
            {
                DirectoryInfo info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                if (info == null)
                {
                    this.Initialize(directoryInfo.FullName, directoryInfo);
                    info = (DirectoryInfo)this.GetBackingInformation(directoryInfo);
                }

                FileSystemInfo[] actualResults = info.GetFileSystemInfos(searchPattern);
                List<WFFileSystemInfo> wfResults = new List<WFFileSystemInfo>();
                foreach (FileSystemInfo actualFileSystemInfo in actualResults)
                {
                    if (includeMarkedForDeletion || (actualFileSystemInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        // The parent FullName is not trimmed here. With a parent of root\C\Data,
                        // the entry root\C\Data\x gives x.
                        string originalPath = actualFileSystemInfo.FullName.Substring(info.FullName.Length + 1);
                        string wfPath = Path.Combine(directoryInfo.FullName, originalPath);

                        if (actualFileSystemInfo is FileInfo)
                        {
                            WFFileInfo wfFileInfo = this.CreateBlankFileObject();
                            this.SetOriginalPath(wfFileInfo, wfPath);
                            this.Initialize(wfFileInfo, (FileInfo)actualFileSystemInfo);
                            wfResults.Add(wfFileInfo);
                        }
                        else if (actualFileSystemInfo is DirectoryInfo)
                        {
                            WFDirectoryInfo wfDirectoryInfo = this.CreateBlankDirectoryObject();
                            this.SetOriginalPath(wfDirectoryInfo, wfPath);
                            this.Initialize(wfDirectoryInfo, (DirectoryInfo)actualFileSystemInfo);
                            wfResults.Add(wfDirectoryInfo);
                        }
                    }
                }

                return wfResults.ToArray();
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Moves the physical source directory to the physical destination path. It returns the
        /// destination object after refreshing it, so its cached state describes the moved
        /// directory.
        /// </summary>
        protected internal override WFDirectoryInfo MoveTo(WFDirectoryInfo sourceDirectory, WFDirectoryInfo destDirectory)
        {
            try
            {
                DirectoryInfo sourceInfo = (DirectoryInfo)this.GetBackingInformation(sourceDirectory);
                if (sourceInfo == null)
                {
                    this.Initialize(sourceDirectory.FullName, sourceDirectory);
                    sourceInfo = (DirectoryInfo)this.GetBackingInformation(sourceDirectory);
                }

                DirectoryInfo destInfo = (DirectoryInfo)this.GetBackingInformation(destDirectory);
                if (destInfo == null)
                {
                    this.Initialize(destDirectory.FullName, destDirectory);
                    destInfo = (DirectoryInfo)this.GetBackingInformation(destDirectory);
                }

                sourceInfo.MoveTo(destInfo.FullName);
                // The source object's backing DirectoryInfo is left as it is, while the
                // destination is refreshed so that Exists and attributes reflect the move.
                this.Refresh(destDirectory);
                return destDirectory;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Moves a file to the destination's physical path and then refreshes the destination
        /// object.
        /// </summary>
        protected internal override void MoveTo(WFFileInfo sourceFileInfo, WFFileInfo destFileInfo)
        {
            try
            {
                FileInfo sourceInfo = (FileInfo)this.GetBackingInformation(sourceFileInfo);
                if (sourceInfo == null)
                {
                    this.Initialize(sourceFileInfo.FullName, sourceFileInfo);
                    sourceInfo = (FileInfo)this.GetBackingInformation(sourceFileInfo);
                }

                FileInfo destInfo = (FileInfo)this.GetBackingInformation(destFileInfo);
                if (destInfo == null)
                {
                    this.Initialize(destFileInfo.FullName, destFileInfo);
                    destInfo = (FileInfo)this.GetBackingInformation(destFileInfo);
                }

                // The destination folder is created first when missing, so moving into a folder
                // that does not exist yet does not fail.
                if (!destInfo.Directory.Exists)
                {
                    destInfo.Directory.Create();
                }
                sourceInfo.MoveTo(destInfo.FullName);
                this.Refresh(destFileInfo);
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Reads the cached attributes of the backing entry. The Hidden flag here is the same one
        /// listings use to skip entries marked for deletion.
        /// </summary>
        protected internal override FileAttributes GetAttributes(WFFileSystemInfo fileSystemInfo)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                return info.Attributes;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Writes the attributes straight to disk through the backing object. Setting or clearing
        /// Hidden changes whether listings include the entry by default.
        /// </summary>
        protected internal override void SetAttributes(WFFileSystemInfo fileSystemInfo, FileAttributes value)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                info.Attributes = value;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Creation, modification and last-access times are all read and written in UTC, so callers
        /// must pass and expect UTC values.
        /// </summary>
        protected internal override DateTime GetCreationDate(WFFileSystemInfo fileSystemInfo)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                return info.CreationTimeUtc;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        protected internal override void SetCreationDate(WFFileSystemInfo fileSystemInfo, DateTime value)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                info.CreationTimeUtc = value;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        protected internal override DateTime GetModifiedDate(WFFileSystemInfo fileSystemInfo)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                return info.LastWriteTimeUtc;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        protected internal override void SetModifiedDate(WFFileSystemInfo fileSystemInfo, DateTime value)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                info.LastWriteTimeUtc = value;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        protected internal override DateTime GetLastAccessDate(WFFileSystemInfo fileSystemInfo)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                return info.LastAccessTimeUtc;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        protected internal override void SetLastAccessDate(WFFileSystemInfo fileSystemInfo, DateTime value)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                info.LastAccessTimeUtc = value;
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Wraps the physical FullName of the backing entry, not the workflow path, in a
        /// WindowsFileRef with false as its first argument.
        /// </summary>
        protected internal override WindowsFileRef GetWindowsFileRef(WFFileSystemInfo fileSystemInfo)
        {
            try
            {
                FileSystemInfo info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                if (info == null)
                {
                    this.Initialize(fileSystemInfo.FullName, fileSystemInfo);
                    info = (FileSystemInfo)this.GetBackingInformation(fileSystemInfo);
                }

                return new WindowsFileRef(false, info.FullName);
            }
            catch (IOException e)
            {
                throw new WorkflowIOException(e.Message, e);
            }
        }

        /// <summary>
        /// Sets rootDirectory from configuration. A null element or an empty FileManager falls back
        /// to the "ServerData" file manager name, whose path comes from
        /// WorkflowFileSection.GetFileManagerPath.
        /// </summary>
        protected internal override void Initialize(WorkflowFileRuntimeProviderElement element)
        {
            string fileManager = element != null ? element.FileManager : string.Empty;

            if (string.IsNullOrEmpty(fileManager))
            {
                fileManager = "ServerData";
            }

            rootDirectory = WorkflowFileSection.GetFileManagerPath(fileManager);
            // GetDirectoryName returns the whole parent path, so this matches only when that
            // parent is exactly "Workflow". For example, Workflow\Data becomes
            // Workflow\Data\Files, while C:\Workflow\Data does not match.
            if (Path.GetDirectoryName(rootDirectory) == "Workflow")
            {
                rootDirectory = Path.Combine(rootDirectory, "Files");
            }

            if (!Directory.Exists(rootDirectory))
            {
                // A failure to create the root is logged through WfLog.HandleException and not
                // rethrown. Later operations then meet the missing folder as IO errors.
                try
                {
                    Directory.CreateDirectory(rootDirectory);
                }
                catch (Exception e)
                {
                    WfLog.HandleException(e);
                }
            }
        }

        /// <summary>
        /// Links a workflow object to its physical entry. The full path becomes the workflow
        /// object's original path, so callers keep seeing workflow paths while the backing object
        /// holds the real one. CreateSubdirectory and the listing methods set that original path
        /// before calling this.
        /// </summary>
        private void Initialize(WFFileSystemInfo workflowFileInfo, FileSystemInfo actualFileInfo)
        {
            string originalPath = this.GetOriginalPath(workflowFileInfo);
            this.SetFullPath(workflowFileInfo, originalPath);
            this.SetBackingInformation(workflowFileInfo, actualFileInfo);
        }

        /// <summary>
        /// Maps a workflow path, optionally with a drive prefix, to a physical path under
        /// rootDirectory. The part before the first colon becomes a folder name. For example,
        /// C:\Data\a.txt becomes root\C\Data\a.txt, C:a.txt becomes root\C\a.txt, and \Data\a.txt
        /// becomes root\Data\a.txt.
        /// </summary>
        private string TransformFilePath(string fileName)
        {
            int colonOffset = 2;
            // A colon followed by a backslash skips two characters and a bare colon skips one, so
            // the remainder never keeps the colon.
            int colonIndex = fileName.IndexOf(@":\");
            if (colonIndex == -1)
            {
                colonOffset = 1;
                colonIndex = fileName.IndexOf(@":");
            }

            // if this file includes a drive prefix then extract it and generate a combined path
            if (colonIndex != -1)
            {
                string driveName = fileName.Substring(0, colonIndex);
                // Leading separators are trimmed because Path.Combine would otherwise treat a
                // rooted remainder as absolute and drop the earlier parts.
                string remainder = fileName.Substring(colonIndex + colonOffset).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                return this.GetPathWithinRoot(Path.Combine(Path.Combine(this.rootDirectory, driveName), remainder));
            }
            else
            {
                // Without a colon, the whole name, less its leading separators, is placed directly
                // under rootDirectory.
                return this.GetPathWithinRoot(Path.Combine(this.rootDirectory, fileName.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
            }
        }

        /// <summary>
        /// Returns the fully resolved path, or throws WorkflowIOException when it resolves outside
        /// rootDirectory. For example, with root D:\wf\Files, the path D:\wf\Files\..\x resolves to
        /// D:\wf\x and is rejected.
        /// </summary>
        private string GetPathWithinRoot(string path)
        {
            // An empty root resolves to the current directory, and trailing separators are trimmed
            // so that the comparisons below line up.
            string root = Path.GetFullPath(string.IsNullOrEmpty(this.rootDirectory) ? "." : this.rootDirectory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path);

            // The root itself is accepted, and so is anything under root followed by a separator.
            // Requiring the separator stops a sibling such as D:\wf\FilesX from passing, and the
            // comparison ignores case.
            if (!string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), root, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw WorkflowIOException.Create(WorkflowIOErrorCode.Error);
            }

            return fullPath;
        }
    }
}
