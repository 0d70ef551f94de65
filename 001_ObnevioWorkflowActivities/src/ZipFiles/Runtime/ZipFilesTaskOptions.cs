using System;
using Obnevio.Workflow;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using Newtonsoft.Json;
using System.Xml;

namespace Obnevio.Workflow.Activities.ZipFiles.Runtime
{
	/// <summary>
	/// This sample component zips a directory containing files into a zip file. 
	/// The source directory and destination directory are approved and specified by the user.
	/// </summary>
	public class ZipFilesTaskOptions : ICloneable, ITaskOptionsSerialize, IExternalProcessOptions
	{
		/// <summary>
		/// Runtime options sent to the worker; the element layout differs from ZipOptions and uses
		/// the ZipFile element name.
		/// </summary>
		public const string XmlElementName = "ZipFilesTaskOptions";

        private string inputPath = string.Empty;

        /// <summary>
        /// This is the output directory where the zipped files will be stored.
        /// </summary>
        public string OutputPath
        {
            get { return this.outputPath; }
            set { this.outputPath = value; }
        }

        /// <summary>
        /// The external process infrastructure sees the output folder as its storage path.
        /// </summary>
        string IExternalProcessOptions.StoragePath
        {
            get { return OutputPath; }
            set { OutputPath = value; }
        }

        /// <summary>
        /// This is the target directory to compress.
        /// </summary>
        public string InputPath
        {
            get { return this.inputPath; }
            set { this.inputPath = value; }
        }

        private string outputPath = string.Empty;

        /// <summary>
        /// This is the name of the file to generate.
        /// </summary>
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

		#region ITaskOptionsSerialize Members

		public string ElementName
		{
			get { return XmlElementName; }
		}

		public ZipFilesTaskOptions Clone()
		{
			return (ZipFilesTaskOptions)MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(ZipFilesTaskOptions.XmlElementName);
            // A fixed Version attribute is written but ReadXml never reads it.
            writer.WriteAttributeString("Version", "10.4.2.246");


            writer.WriteElementString("OutputPath", OutputPath);

            writer.WriteElementString("ZipFile", ZipFileName);

            writer.WriteElementString("InputPath", InputPath);

            // Lowercase "true" or "false" so ReadElementContentAsBoolean, which takes xs:boolean
            // forms, can parse it back.
            writer.WriteElementString("VolumeZip", volumeZip.ToString().ToLowerInvariant());

            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == ZipFilesTaskOptions.XmlElementName)
            {
                reader.Read();

                // Order must match WriteXml: OutputPath, ZipFile, InputPath, VolumeZip.
                OutputPath = reader.ReadElementContentAsString();
                ZipFileName = reader.ReadElementContentAsString();
                InputPath = reader.ReadElementContentAsString();

                this.volumeZip = reader.ReadElementContentAsBoolean();

                reader.ReadEndElement();
            }
        }

		#endregion
	}
}
