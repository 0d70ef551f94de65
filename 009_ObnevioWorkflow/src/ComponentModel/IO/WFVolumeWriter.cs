namespace Obnevio.Workflow.ComponentModel.IO
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using Obnevio.Workflow;
    using System.Globalization;

    /// <summary>
    /// Describes an instance of a workflow volume opened for writing
    /// </summary>
    public class WFVolumeWriter : WFVolumeBase
    {
        private XmlWriter volumeFile;
        private int fileSeed;
        private WFVolumeWriterSettings volumeSettings;

        /// <summary>
        /// Constructs a workflow volume stream
        /// </summary>
        /// <param name="volumeName">The name of the volume to create</param>
        /// <param name="path">The path of the volume to create</param>
        /// <param name="pathType">The path type of the given volume. See remarks for WFVolumePathType</param>
        internal WFVolumeWriter(string volumeName, string path, WFVolumePathType pathType, WFVolumeWriterSettings volumeSettings) : base(volumeName, path, pathType)
        {
            // When no settings are passed, the defaults apply: extensions kept, UTF-8, seed 0 and
            // 256 entries per directory level.
            if (volumeSettings == null)
            {
                volumeSettings = new WFVolumeWriterSettings();
            }
            this.volumeSettings = volumeSettings;
            // XML writer setup
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = this.volumeSettings.VolumeFileEncoding;
            settings.CheckCharacters = false;

            this.fileSeed = this.volumeSettings.InitialSeed;

            // The index stays open until Dispose. File entries are written inside "files" as they
            // are committed.
            this.volumeFile = XmlWriter.Create(this.VolumeFilePath, settings);
            this.volumeFile.WriteStartDocument();
            this.volumeFile.WriteStartElement("volume");
            this.volumeFile.WriteAttributeString("name", this.VolumeName);
            this.volumeFile.WriteAttributeString("path", this.WindowsPath);
            this.volumeFile.WriteAttributeString("extension", this.volumeSettings.KeepExtensions.ToString().ToLowerInvariant());
            this.volumeFile.WriteStartElement("files");

        }

        /// <summary>
        /// Commits and closes the workflow volume
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Closes "files" and then writes the count and size totals that WFVolumeReader reads
            // back. Write errors are ignored so the file is still closed.
            if (this.volumeFile != null)
            {
                // Writes the details to volume file
                try
                {
                    this.volumeFile.WriteEndElement();
                    this.volumeFile.WriteStartElement("info");
                    this.volumeFile.WriteAttributeString("count", this.FileCount.ToString(CultureInfo.InvariantCulture));
                    this.volumeFile.WriteAttributeString("size", this.TotalSize.ToString(CultureInfo.InvariantCulture));
                    this.volumeFile.WriteAttributeString("additionalProperty", this.AdditionalProperty);
                    this.volumeFile.WriteEndDocument();
                }
                catch
                { }
                // Finalizes the volume file
                try
                {
                    this.volumeFile.Close();
                    this.volumeFile = null;
                }
                catch
                { }
            }
            base.Dispose(disposing);
        }
 
        /// <summary>
        /// Creates a volume cache
        /// </summary>
        public WFVolumeCache CreateVolumeCache()
        {
            return new WFVolumeCache(this);
        }

        /// <summary>
        /// Creates a volume cache
        /// </summary>
        public WFVolumeCache CreateVolumeCache(long maximumVolumeSize)
        {
            return new WFVolumeCache(this, maximumVolumeSize);
        }

        /// <summary>
        /// Adds the file to the volume based on the given file.
        /// </summary>
        /// <param name="path">The path of the file to add to the volume</param>
        /// <param name="relativePath">The volume file path to the file</param>
        /// <param name="name">The name of the file when recreated</param>
        /// <param name="extension">The extension of the file</param>
        /// <returns>true if the volume file is successfully added, false otherwise</returns>
        /// <remarks>
        /// This method will move the original file into the destination root folder with a generated file name
        /// </remarks>
        public bool AddFile(WFVolumeCache cache, string path, WFVolumePathType pathType, string relativePath, string name, string extension, params string[] fileAttributes)
        {
            if (pathType == WFVolumePathType.Windows)
            {
                return this.AddFile(cache, new FileInfo(path), relativePath, name, extension, fileAttributes);
            }

            using (WindowsFileRef windowsFile = new WFFileInfo(path).GetWindowsFileReference())
            {
                return this.AddFile(cache, new FileInfo(windowsFile.WindowsPath), relativePath, name, extension, fileAttributes);
            }
        }

        /// <summary>
        /// Adds the file to the volume based on the given file.
        /// </summary>
        /// <param name="file">The file to add to the volume</param>
        /// <param name="relativePath">The volume file path to the file</param>
        /// <param name="name">The name of the file when recreated</param>
        /// <param name="extension">The extension of the file</param>
        /// <returns>true if the volume file is successfully added, false otherwise</returns>
        /// <remarks>
        /// This method will move the original file into the destination root folder with a generated file name
        /// </remarks>
        public bool AddFile(WFVolumeCache cache, FileInfo file, string relativePath, string name, string extension, params string[] fileAttributes)
        {
            try
            {
                if (file != null && file.Exists)
                {
                    // The first file gets InitialSeed + 1, and the seed gives each file a unique
                    // generated name within this writer.
                    long seed = System.Threading.Interlocked.Increment(ref this.fileSeed);
                    string directoryPath = CreateVolumeDirectory(seed);
                    string path = Path.Combine(this.WindowsPath, directoryPath);

                    if (string.IsNullOrEmpty(name))
                    {
                        name = file.Name;
                    }
                    if (string.IsNullOrEmpty(extension))
                    {
                        extension = file.Extension;
                    }

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    // Example: seed 26 becomes "0000001A", with the extension appended when
                    // KeepExtensions is set.
                    string filename = seed.ToString("X8");
                    long fileSize = file.Length;
                    if (this.volumeSettings.KeepExtensions)
                    {
                        filename += extension;
                    }

                    string fileDestinationPath = Path.Combine(path, filename);
                    // An existing file at the target is deleted first so that MoveTo does not fail
                    // on it.
                    if (File.Exists(fileDestinationPath))
                    {
                        try
                        {
                            File.Delete(fileDestinationPath);
                        }
                        catch (Exception ex)
                        {
                            WfLog.HandleActivityWarning(ex);
                        }
                    }
                    file.MoveTo(fileDestinationPath);

                    WFVolumeFile wfVolumeFile = new WFVolumeFile(file, relativePath, name,
                        extension, filename, directoryPath, fileAttributes);

                    // With no cache, the entry is written to the index at once; with a cache, it
                    // waits for Commit and is deleted on Clear.
                    if (cache == null)
                    {
                        wfVolumeFile.Commit(this.volumeFile);
                        this.IncrementFileCount();
                        this.AddSize(fileSize);
                    }
                    else
                    {
                        cache.AddFile(wfVolumeFile);
                    }
                }
            }
            catch(Exception ex)
            {
                WfLog.HandleActivityWarning(ex);
                return false;
            }
            return true;
        }
   
        /// <summary>
        /// Adds to a volume unconditionally
        /// </summary>
        /// <param name="file">The file to add</param>
        public void AddFile(WFVolumeFile file)
        {
            file.Commit(this.volumeFile);
            this.IncrementFileCount();
            this.AddSize(file.Size);
        }

        /// <summary>
        /// Creates the location of where the file will be stored in the volume
        /// </summary>
        /// <param name="seed">The id of the file</param>
        /// <returns>Returns the location of where the file will be stored in the volume</returns>
        private string CreateVolumeDirectory(long seed)
        {
            // Two directory levels. Example: with DirectorySize 256, seed 70000 gives "01"
            // (70000/65536) and "0111" (70000/256 = 273 = 0x111).
            string levelA = (seed / (this.volumeSettings.DirectorySize * this.volumeSettings.DirectorySize)).ToString("X2");
            string levelB = (seed / this.volumeSettings.DirectorySize).ToString("X4");
            return Path.Combine(Path.Combine(this.VolumeName, levelA), levelB);
        }
      
        internal void Commit(WFVolumeCache volumeCache)
        {
            long size = 0;
            foreach (WFVolumeFile file in volumeCache.VolumeFiles)
            {
                file.Commit(this.volumeFile);
                this.IncrementFileCount();
                // Counts only this cache's own files; sub-caches are committed separately by
                // WFVolumeCache.Commit.
                size += file.Size;
            }
            this.AddSize(size);
        }
    }
}
