namespace Obnevio.Workflow.ComponentModel.IO
{
    using System;
    using System.IO;

    /// <summary>
    /// Describes the elements of a volume - either path names or actual files
    /// </summary>
    public class WFVolumeBase : IDisposable
    {
        public const string VolumeFileExtension = ".wfv";

        private string windowsPath;
        private string givenPath;
        private WindowsFileRef fileRef;
        private WFVolumePathType pathType;
        private string volumeName;
        private string volumeFilePath;
        private long totalSize;
        private long fileCount;
        private string additionalProperty;

        /// <summary>
        /// Creates a datastore for volumes
        /// </summary>
        /// <param name="volumeName">The name to be used by volume created in this datastore</param>
        /// <param name="path">The path to be used by volume created in this datastore</param>
        /// <param name="pathType">The path type to be used by volume created in this datastore. See remarks for WFVolumePathType</param>
        internal WFVolumeBase(string volumeName, string path, WFVolumePathType pathType)
        {
            this.volumeName = volumeName;
            this.givenPath = path;
            this.pathType = pathType;

            if (this.pathType == WFVolumePathType.Workflow)
            {
                // A workflow path is mapped to a local Windows path. The reference is kept until
                // Dispose, because disposing it may delete the file.
                WFFileInfo file = new WFFileInfo(path);
                fileRef = file.GetWindowsFileReference();
                this.windowsPath = fileRef.WindowsPath;
            }
            else
            {
                this.windowsPath = path;
            }
            string volumeFileName = this.volumeName + VolumeFileExtension;
            this.volumeFilePath = Path.Combine(this.windowsPath, volumeFileName);

            if (!Directory.Exists(this.windowsPath))
            {
                Directory.CreateDirectory(this.windowsPath);
            }
        }

        /// <summary>
        /// Reader form: path is the index file itself, so volumeFilePath is the given path
        /// unchanged and no folder is created.
        /// </summary>
        internal WFVolumeBase(string path, WFVolumePathType pathType)
        {
            this.pathType = pathType;

            if (this.pathType == WFVolumePathType.Workflow)
            {
                WFFileInfo file = new WFFileInfo(path);
                fileRef = file.GetWindowsFileReference();
                this.windowsPath = fileRef.WindowsPath;
            }
            else
            {
                this.windowsPath = path;
            }
            this.volumeFilePath = path;
        }

        /// <summary>
        /// Gets the given path to the volume
        /// </summary>
        public string GivenPath
        {
            get { return givenPath; }
        }
        /// <summary>
        /// The windows path to the volume
        /// </summary>
        public string WindowsPath
        {
            get { return windowsPath; }
        }

        public WFVolumePathType PathType
        {
            get { return pathType; }
        }

        /// <summary>
        /// The volume name of the given volume
        /// </summary>
        public string VolumeName
        {
            get { return volumeName; }
            protected set { volumeName = value; }
        }

        public string VolumeFilePath
        {
            get { return volumeFilePath; }
        }

        /// <summary>
        /// The size of the volume
        /// </summary>
        public long TotalSize
        {
            get { return totalSize; }
            protected set { System.Threading.Interlocked.Exchange(ref totalSize, value); }
        }

        /// <summary>
        /// The count of the files in the volume
        /// </summary>
        public long FileCount
        {
            get { return fileCount; }
            set { System.Threading.Interlocked.Exchange(ref fileCount, value); }
        }

        public string AdditionalProperty
        {
            get { return additionalProperty; }
            set { additionalProperty = value; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Releasing fileRef may delete its underlying file, depending on how the provider
            // created it.
            if (fileRef != null)
            {
                fileRef.Dispose();
                fileRef = null;
            }
            GC.SuppressFinalize(this);
        }

        protected void AddSize(long size)
        {
            // Interlocked.Add already updates the field atomically; the assignment then writes the
            // same result back.
            totalSize = System.Threading.Interlocked.Add(ref totalSize, size);
        }

        protected long IncrementFileCount()
        {
            return System.Threading.Interlocked.Increment(ref fileCount);
        }
    }
}
