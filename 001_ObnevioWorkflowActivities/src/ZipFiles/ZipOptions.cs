/*
 * Settings for the zip activity: an input path, an output path, a zip file name and a VolumeZip
 * flag. They are persisted as an Options element with a VolumeZip attribute and three child
 * elements, and can be cloned as a shallow copy.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.ZipFiles
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class ZipOptions : ICloneable, ILfSerializable
    {
        public const string XmlElementName = "Options";
        public const string XmlElementInputPath = "InputPath";
        public const string XmlElementOutputPath = "OutputPath";
        public const string XmlElementZipFileName = "ZipFileName";
        public const string XmlAttributeVolumeZip = "VolumeZip";

        /// <summary>
        /// The paths and file name start as empty strings and VolumeZip as true, and these are the
        /// values a fresh proxy publishes until edited.
        /// </summary>
        private string inputPath = string.Empty;
        public string OutputPath
        {
            get { return this.outputPath; }
            set { this.outputPath = value; }
        }


        public string InputPath
        {
            get { return this.inputPath; }
            set { this.inputPath = value; }
        }


        private string outputPath = string.Empty;
        public string ZipFileName
        {
            get { return this.zipFileName; }
            set { this.zipFileName = value; }
        }

        private string zipFileName = string.Empty;
        public bool VolumeZip
        {
            get { return this.volumeZip; }
            set { this.volumeZip = value; }
        }

        private bool volumeZip = true;

        public ZipOptions Clone()
        {
            // Shallow copy. Every field is a string or a bool, so the copy can be changed without
            // affecting the original.
            return (ZipOptions)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #region ILFSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the reader is not on an Options element, nothing is consumed and the current
            // values are kept.
            if (reader.Name == XmlElementName)
            {
                // The flag is read from the attribute before Read moves the reader onto the first
                // child element.
                this.volumeZip = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeVolumeZip);
                // Read the base node
                reader.Read();

                // Children are read by position, not by name, so this order must match WriteXml:
                // InputPath, then OutputPath, then ZipFileName.
                InputPath = reader.ReadElementContentAsString();
                OutputPath = reader.ReadElementContentAsString();
                ZipFileName = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeVolumeZip, this.volumeZip);
            writer.WriteElementString(XmlElementInputPath, inputPath);
            writer.WriteElementString(XmlElementOutputPath, outputPath);
            writer.WriteElementString(XmlElementZipFileName, zipFileName);

            writer.WriteEndElement();
        }

        #endregion
    }
}
