/*
 * Gives workflows file and directory objects for paths in the workflow file system, modeled on
 * System.IO's FileInfo and File. The objects hold only paths plus a backing object owned by the
 * provider. Every query or change goes to the static WFFileSystemProvider, so nothing is cached
 * here. A WFFileInfo is built by recording the given path as OriginalPath and handing it to the
 * provider's Initialize. WFFile wraps one-call operations around a fresh WFFileInfo each time.
 */
namespace Obnevio.Workflow.ComponentModel.IO
{
    using System;
    using System.IO;
    using System.Text;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;

    using Obnevio.Workflow.Activities;

    /// <summary>
    /// A file or directory of the workflow file system. Paths are written "root:\rest": the root
    /// of a workflow's files is its id ("12:\instance\file.xml"). What a path stands for on disk
    /// is the business of the configured <see cref="Obnevio.Workflow.Runtime.WFFileSystemProviderBase"/>.
    /// </summary>
    [Serializable]
    public abstract class WFFileSystemInfo
    {
        /// <summary>
        /// Not serialized, so a deserialized item has null here.
        /// </summary>
        [NonSerialized]
        private object backingInformation;

        /// <summary>What the provider keeps for the item (the disk item, for the disk provider).</summary>
        internal object BackingInformation
        {
            get { return this.backingInformation; }
            set { this.backingInformation = value; }
        }

        internal string FullPath { get; set; }

        internal string OriginalPath { get; set; }

        /// <summary>The workflow path of the item.</summary>
        public string FullName
        {
            // Uses FullPath when it is set, otherwise OriginalPath.
            get { return this.FullPath ?? this.OriginalPath; }
        }

        public string Name
        {
            // Trailing separators are trimmed so that a directory path names its last folder:
            // "12:\instance\" gives "instance", not an empty string.
            get { return Path.GetFileName((this.FullName ?? string.Empty).TrimEnd('\\', Path.DirectorySeparatorChar)); }
        }

        public string Extension
        {
            get { return Path.GetExtension(this.FullName ?? string.Empty); }
        }

        public bool Exists
        {
            get { return WFFileSystemProvider.Exists(this); }
        }

        public FileAttributes Attributes
        {
            get { return WFFileSystemProvider.GetAttributes(this); }
            set { WFFileSystemProvider.SetAttributes(this, value); }
        }

        public DateTime CreationTimeUtc
        {
            get { return WFFileSystemProvider.GetCreationDate(this); }
            set { WFFileSystemProvider.SetCreationDate(this, value); }
        }

        public DateTime LastWriteTimeUtc
        {
            get { return WFFileSystemProvider.GetModifiedDate(this); }
            set { WFFileSystemProvider.SetModifiedDate(this, value); }
        }

        /// <summary>Same as LastWriteTimeUtc.</summary>
        public DateTime LastModifiedTimeUtc
        {
            get { return this.LastWriteTimeUtc; }
        }

        public DateTime LastAccessTimeUtc
        {
            get { return WFFileSystemProvider.GetLastAccessDate(this); }
            set { WFFileSystemProvider.SetLastAccessDate(this, value); }
        }

        /// <summary>Missing, or hidden until it is removed; marking hides the item.</summary>
        public bool IsMarkedForDeletion
        {
            get { return WFPath.GetIsMarkedForDeletion(this); }
            // Reads the attributes from the provider, adds or clears Hidden, and writes them back,
            // which takes two provider calls. The getter asks WFPath instead.
            set { this.Attributes = value ? this.Attributes | FileAttributes.Hidden : this.Attributes & ~FileAttributes.Hidden; }
        }

        public abstract void Delete();

        public void Refresh()
        {
            WFFileSystemProvider.Refresh(this);
        }

        /// <summary>The disk file the item stands for.</summary>
        public WindowsFileRef GetWindowsFileReference()
        {
            return WFFileSystemProvider.GetWindowsFileRef(this);
        }

        /// <summary>The root of the files of a workflow: "id:".</summary>
        internal static string FormatRootFromWorkflowName(int workflowId)
        {
            // Invariant culture keeps locale digits and separators out: 12 gives "12:" on Windows,
            // where VolumeSeparatorChar is a colon.
            return workflowId.ToString(System.Globalization.CultureInfo.InvariantCulture) + Path.VolumeSeparatorChar;
        }

        public override string ToString()
        {
            return this.FullName;
        }
    }

    /// <summary>
    /// A file of the workflow file system.
    /// </summary>
    [Serializable]
    public sealed class WFFileInfo : WFFileSystemInfo
    {
        internal WFFileInfo()
        {
        }

        public WFFileInfo(string fileName)
        {
            this.InitializeFileInfo(fileName);
        }

        /// <summary>The file of the relative path among the files of the activity's instance.</summary>
        public WFFileInfo(string relativePath, Activity activity)
        {
            // Path.Combine adds no separator after a volume separator. Workflow 12 and "data.xml"
            // therefore give "12:" followed directly by the instance guid, then "\data.xml". A
            // rooted relativePath replaces the whole prefix.
            // WorkflowEnvironment.WorkflowInstanceId is available only on a thread running a
            // workflow instance.
            this.InitializeFileInfo(Path.Combine(Path.Combine(FormatRootFromWorkflowName(ActivityUtils.GetWorkflowId(activity)), WorkflowEnvironment.WorkflowInstanceId.ToString()), relativePath));
        }

        /// <summary>The file of the name in the directory, with the checksum its content is to have.</summary>
        public WFFileInfo(string fileName, string directory, string checksum)
        {
            this.InitializeFileInfo(Path.Combine(directory, fileName));
            // The checksum is only stored; nothing in this class checks the content against it.
            this.Checksum = checksum;
        }

        /// <summary>The checksum the file's content was given with, if any.</summary>
        public string Checksum { get; set; }

        public long Length
        {
            get { return WFFileSystemProvider.GetFileLength(this); }
        }

        public string DirectoryName
        {
            get { return Path.GetDirectoryName(this.FullName); }
        }

        public WFDirectoryInfo Directory
        {
            get { return new WFDirectoryInfo(this.DirectoryName); }
        }

        public override void Delete()
        {
            WFFileSystemProvider.Delete(this);
        }

        public Stream Open(FileMode mode)
        {
            // Append works only with write-only access, since FileStream rejects Append with read
            // access. Other modes get read-write, and sharing is none.
            return this.Open(mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite, FileShare.None);
        }

        public Stream Open(FileMode mode, FileAccess access)
        {
            return this.Open(mode, access, FileShare.None);
        }

        public Stream Open(FileMode mode, FileAccess access, FileShare share)
        {
            return WFFileSystemProvider.Open(this, mode, access, share);
        }

        public Stream OpenRead()
        {
            return this.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public Stream OpenWrite()
        {
            // OpenOrCreate does not truncate, so writing fewer bytes than the file holds leaves
            // the old tail in place.
            return this.Open(FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
        }

        public Stream Create()
        {
            // Create truncates an existing file to zero length or makes a new one.
            return this.Open(FileMode.Create, FileAccess.ReadWrite, FileShare.None);
        }

        public StreamWriter AppendText()
        {
            return WFFileSystemProvider.AppendText(this);
        }

        public WFFileInfo CopyTo(string destFileName)
        {
            return this.CopyTo(destFileName, false);
        }

        public WFFileInfo CopyTo(string destFileName, bool overwrite)
        {
            // The destination object is made from the path before the copy, and that same object
            // is returned.
            WFFileInfo destination = new WFFileInfo(destFileName);
            WFFileSystemProvider.CopyTo(this, destination, overwrite);
            return destination;
        }

        public WFFileInfo CopyTo(WFDirectoryInfo destination, bool overwrite)
        {
            // Here the provider creates the returned object.
            return WFFileSystemProvider.CopyTo(this, destination, overwrite);
        }

        public void MoveTo(string destFileName)
        {
            WFFileSystemProvider.MoveTo(this, new WFFileInfo(destFileName));
        }

        public void Encrypt()
        {
            WFFileSystemProvider.Encrypt(this);
        }

        public void Decrypt()
        {
            WFFileSystemProvider.Decrypt(this);
        }

        private void InitializeFileInfo(string fileName)
        {
            this.OriginalPath = fileName;
            // OriginalPath is set first so that FullName already has a value while the provider
            // initializes the item.
            WFFileSystemProvider.Initialize(fileName, this);
        }
    }

    /// <summary>
    /// Whole-file operations on workflow paths.
    /// </summary>
    public static class WFFile
    {
        public static bool Exists(string path)
        {
            // Each WFFile call builds a new WFFileInfo, so nothing is kept between calls.
            return new WFFileInfo(path).Exists;
        }

        public static Stream Create(string path)
        {
            return new WFFileInfo(path).Create();
        }

        public static Stream Open(string path, FileMode mode)
        {
            return new WFFileInfo(path).Open(mode);
        }

        public static Stream Open(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return new WFFileInfo(path).Open(mode, access, share);
        }

        public static Stream OpenRead(string path)
        {
            return new WFFileInfo(path).OpenRead();
        }

        public static string ReadAllText(string path)
        {
            // Byte-order marks pick the encoding, with UTF-8 otherwise. Disposing the reader
            // closes the stream.
            using (StreamReader reader = new StreamReader(OpenRead(path), true))
                return reader.ReadToEnd();
        }

        public static void WriteAllText(string path, string contents)
        {
            // UTF8Encoding(false) writes no byte-order mark, and Create truncates any existing
            // content first.
            using (StreamWriter writer = new StreamWriter(Create(path), new UTF8Encoding(false)))
                writer.Write(contents);
        }

        public static void WriteAllBytes(WFFileInfo file, byte[] bytes)
        {
            // Takes a file object rather than a path, and replaces the file's content with all of
            // bytes.
            using (Stream stream = file.Create())
                stream.Write(bytes, 0, bytes.Length);
        }

        public static void Move(string sourceFileName, string destFileName)
        {
            // Builds the source from its path, and MoveTo builds the destination from
            // destFileName.
            new WFFileInfo(sourceFileName).MoveTo(destFileName);
        }
    }
}
