using System;
using System.Linq;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.ImportEDoc;

namespace Obnevio.Workflow.Activities.ImportEDoc
{
    [Serializable]
    [PrimitiveSerializable]
    public class ImportEdocOptions : ILfSerializable
    {
        /// <summary>
        /// Defines element name for serializing ImportEdocOptions in Xml
        /// </summary>
        public const string XmlElementName = "ImportEdocOptions";

        /// <summary>
        /// Gets or sets data defining path to eDoc on local storage device
        /// </summary>
        private WorkflowFileData workflowFile = new WorkflowFileData();

        /// <summary>
        /// Defines additional options to use when calling import activity
        /// </summary>
        private AdvancedOptions additionalOptions = new AdvancedOptions();

        /// <summary>
        /// Constructs a new instance of the ImportEdocOptions class.
        /// </summary>
        public ImportEdocOptions()
        {
            // New options point at an attachment by default.
            workflowFile.SetFlag(WorkflowFileFlags.AttachmentPath, true);
        }

        /// <summary>
        /// Gets or sets path ti eDoc on local storage device
        /// </summary>
        public WorkflowFileData FilePath
        {
            get { return workflowFile; }
            set { workflowFile = value; }
        }

        /// <summary>
        /// Gets or sets additional options to use when calling import activity
        /// </summary>
        public AdvancedOptions AdditionalOptions
        {
            get { return additionalOptions; }
            set { additionalOptions = value; }
        }

        #region ILfSerializable Members
        /// <summary>
        /// Called to write this object to xml.
        /// </summary>
        /// <param name="writer">The Xml Stream to write contents to.</param>
        /// <param name="provider">
        /// The serviceProvider of the serializer being used.  This can be used to pass information from a caller to the 
        /// WriteXml method.
        /// </param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            workflowFile.WriteXml(writer, provider);
            additionalOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Called to read this object's Xml from the stream.
        /// </summary>
        /// <param name="reader">The stream to read the object's contents from.</param>
        /// <param name="version">The version of the serializer that wrote this Xml fragment.</param>
        /// <param name="provider">
        /// The serviceProvider of the serializer being used.  This can be used to pass information from a caller to the 
        /// ReadXml method.
        /// </param>
        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Children are read in order: the file data comes first, then optional advanced
                // options.
                reader.Read();
                workflowFile.ReadXml(reader, version, provider);
                // Advanced options are read only when their element follows. Otherwise the
                // existing default object is kept, which covers XML written without them.
                if (reader.Name == AdvancedOptions.XmlElementName)
                {
                    additionalOptions.ReadXml(reader, version, provider);
                }
                reader.ReadEndElement();
            }
            else
            {
                Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }
        #endregion
    }
}
