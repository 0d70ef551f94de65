namespace Obnevio.Workflow.ComponentModel.IO
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Describes a file that would be stored in the volume
    /// </summary>
    public class WFVolumeFile
    {
        /// <summary>
        /// Extra attributes are stored as a flat array of name/value pairs: ["big","true"] stores
        /// big="true".
        /// </summary>
        public static readonly string BigAttribute = "big";
        public static readonly string NoContentAttribute = "noContent";
        public static readonly string AttachAttribute = "attach";
        public static readonly string ActualExtAttribute = "actualExt";
        private static string[] emptyAttrArry = new string[0];

        /// <summary>
        /// Constructs a file
        /// </summary>
        /// <param name="file">The file information of the file in the working directory</param>
        /// <param name="relativePath">The relative path of the file</param>
        /// <param name="name">The name of the file</param>
        /// <param name="extension">The extension of the file</param>
        /// <param name="volumeName">The name of the volume the file will be stored in</param>
        /// <param name="volumePath">The path of the volume the file would be stored in</param>
        internal WFVolumeFile(FileInfo file, string relativePath, string name, string extension,
           string volumeName, string volumePath, string[] attributes)
        {
            this.File = file;
            this.Name = name;
            this.RelativePath = relativePath;
            this.Extension = extension;
            this.VolumeName = volumeName;
            this.VolumePath = volumePath;

            // A file that is missing at construction keeps Size 0.
            if (file.Exists)
            {
                this.Size = file.Length;
            }

            this.Attributes = attributes;
        }

        /// <summary>
        /// Gets the file size
        /// after a file is written to the file writer
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Gets the file name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the relative path to the file when the file was created.
        /// </summary>
        public string RelativePath { get; set; }

        /// <summary>
        /// Gets the file id which is the unique identifier coined by the volume
        /// file writer
        /// </summary>
        public int Id { get; set; }
 
        /// <summary>
        /// Gets the file extension
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// Gets the volume name where the volume file is written
        /// </summary>
        public string VolumeName { get; set; }

        /// <summary>
        /// Gets the volume path where the volume file is written
        /// </summary>
        public string VolumePath { get; set; }
 
        /// <summary>
        /// Gets the FileInfo object that has the current information of the file.
        /// </summary>
        public FileInfo File { get; set; }

        public string[] Attributes { get; set; }

        public string GetAttributeValue(string attrName)
        {
            if (this.Attributes != null)
            {
                // Steps through the pairs; an odd trailing name that has no value is ignored.
                for (int i = 0; i < Attributes.Length - 1; i += 2)
                {
                    if (string.Equals(Attributes[i], attrName))
                    {
                        return Attributes[i + 1];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Commits the volume file entry to the workflow volume
        /// </summary>
        internal void Commit(XmlWriter writer)
        {
            writer.WriteStartElement("file");

            writer.WriteAttributeString("size", this.Size.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("relativePath", this.RelativePath);
            writer.WriteAttributeString("name", this.Name);
            writer.WriteAttributeString("ext", this.Extension);
            writer.WriteAttributeString("volumePath",  this.VolumePath);
            writer.WriteAttributeString("volumeName", this.VolumeName);
            if (Attributes != null)
            {
                HashSet<string> writtenNames = new HashSet<string>(StringComparer.Ordinal) { "size", "relativePath", "name", "ext", "volumePath", "volumeName" };
                for (int i = 0; i < Attributes.Length - 1; i += 2)
                {
                    // An attribute the writer rejects, such as an invalid name or a duplicate, is
                    // skipped instead of aborting the entry.
                    try
                    {
                        string key = Attributes[i];
                        string value = Attributes[i + 1];
                        XmlConvert.VerifyNCName(key);
                        if (string.Equals(key, "xmlns") || !writtenNames.Add(key))
                        {
                            continue;
                        }
                        writer.WriteAttributeString(key, value);
                    }catch
                    { }
                }
            }

            writer.WriteEndElement();
        }

        internal void Rollback()
        {
            if (File.Exists)
            {
                File.Delete();
            }
        }

        internal static WFVolumeFile Create(XmlReader reader, string volumeBasePath, bool keepExtensions)
        {
            List<string> additionalAttrs = new List<string>();
            long size = 0;
            string relPath = string.Empty;
            string name = string.Empty;
            string ext = string.Empty;
            string volumePath = string.Empty;
            string volumeName = string.Empty;

            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);
                string attrName = reader.Name;
                string attrValue = reader.Value;
                if (string.Equals(attrName, "size"))
                {
                    // An unparsable size leaves 0.
                    long.TryParse(attrValue, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out size);
                }
                else if (string.Equals(attrName, "relativePath"))
                {
                    relPath = attrValue;
                }
                else if (string.Equals(attrName, "name"))
                {
                    name = attrValue;
                }
                else if (string.Equals(attrName, "ext"))
                {
                    ext = attrValue;
                }
                else if (string.Equals(attrName, "volumePath"))
                {
                    volumePath = attrValue;
                }
                else if (string.Equals(attrName, "volumeName"))
                {
                    volumeName = attrValue;
                }
                else
                {
                    additionalAttrs.Add(attrName);
                    additionalAttrs.Add(attrValue);
                }
            }
            // Moves the reader past this element so the enumerator's next name check sees the
            // following entry.
            reader.Read();

            // The stored file is located at "<index folder>\<volumePath>\<volumeName>"; here
            // volumeName holds the generated file name.
            return new WFVolumeFile(new FileInfo(Path.Combine(Path.Combine(volumeBasePath, volumePath), volumeName)),
                relPath, name, ext, volumeName, volumePath, additionalAttrs.Count == 0 ? emptyAttrArry : additionalAttrs.ToArray());
        }
    }
}
