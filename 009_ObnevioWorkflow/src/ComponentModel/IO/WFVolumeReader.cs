/*
 * Reads a volume index written by WFVolumeWriter. The constructor reads the header once to set the
 * volume name, the extension flag, the file count, the total size and the extra property. Each
 * enumeration opens its own XmlReader over the same file and yields one WFVolumeFile per file
 * element. An enumerator keeps its reader open until it is disposed, so use foreach or call
 * Dispose explicitly.
 */
using System.Collections;

namespace Obnevio.Workflow.ComponentModel.IO
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Globalization;

    /// <summary>
    /// Describes an instance of a workflow volume opened for reading
    /// </summary>
    public class WFVolumeReader : WFVolumeBase, IEnumerable<WFVolumeFile>
    {
        /// <summary>
        /// Taken from the volume element's extension attribute; it stays false when that attribute
        /// is missing or is not a valid bool.
        /// </summary>
        private bool keepExtensions;
   
        /// <summary>
        /// Constructs a workflow volume stream
        /// </summary>
        /// <param name="path">The path of the volume to open</param>
        /// <param name="pathType">The path type of the given volume. See remarks for WFVolumePathType</param>
        internal WFVolumeReader(string path, WFVolumePathType pathType) : base(path, pathType)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            // Character checking is off, as it is in the writer, so text the writer wrote
            // unchecked still parses.
            settings.CheckCharacters = false;

            string volumeFilePath = this.WindowsPath;
            using (XmlReader volumeReader = XmlReader.Create(volumeFilePath, settings))
            {
                if (volumeReader.ReadToFollowing("volume"))
                {
                    this.VolumeName = volumeReader.GetAttribute("name");
                    bool.TryParse(volumeReader.GetAttribute("extension"), out this.keepExtensions);
                }
                // The writer emits info after the files list when it is disposed, so
                // ReadToFollowing skips every file entry to reach it; without info, FileCount and
                // TotalSize keep their default of zero.
                if (volumeReader.ReadToFollowing("info"))
                {
                    long count = 0;
                    long.TryParse(volumeReader.GetAttribute("count"), NumberStyles.Any, CultureInfo.InvariantCulture, out count);
                    this.FileCount = count;

                    // TryParse sets count to 0 on failure, so an unreadable size gives TotalSize 0
                    // instead of carrying over the file count.
                    long.TryParse(volumeReader.GetAttribute("size"), NumberStyles.Any, CultureInfo.InvariantCulture, out count);
                    this.TotalSize = count;
                    this.AdditionalProperty = volumeReader.GetAttribute("additionalProperty");
                }
            }
   
        }

        public IEnumerator<WFVolumeFile> GetEnumerator()
        {
            return new FileEnumerator(this.WindowsPath, this.keepExtensions);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class FileEnumerator : IEnumerator<WFVolumeFile>
        {
            XmlReader reader;
            string path;
            WFVolumeFile current;
            string volumePath;
            bool extensionsKept;

            public FileEnumerator(string path, bool extensionsKept)
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                settings.CheckCharacters = false;
                // Each entry's volumePath and volumeName are combined with this directory, the one
                // that holds the index.
                string fileParentPath = Path.GetDirectoryName(path);
                this.volumePath = fileParentPath;
                this.extensionsKept = extensionsKept;
                reader = XmlReader.Create(path, settings);
                reader.ReadToFollowing("file");
                this.path = path;
                this.current = null;
            }

            public WFVolumeFile Current
            {
                get { return current; }
            }

            object IEnumerator.Current
            {
                get { return current; }
            }

            public void Dispose()
            {
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }

            public bool MoveNext()
            {
                // WFVolumeFile.Create reads the attributes and then advances the reader by one
                // node, to the next file element or to the end of the list; the loop stops once
                // the current node is not named file, and an empty volume stops immediately.
                if (reader.Name == "file")
                {
                    current = WFVolumeFile.Create(reader, this.volumePath, this.extensionsKept);
                    return current != null;
                }
                return false;
            }

            public void Reset()
            {
                Dispose();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                settings.CheckCharacters = false;
                reader = XmlReader.Create(path, settings);
                reader.ReadToFollowing("file");
            }
        }
    }
}
