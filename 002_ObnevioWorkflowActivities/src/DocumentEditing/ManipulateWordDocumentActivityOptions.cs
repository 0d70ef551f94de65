using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using System;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>
    /// Serializable Options for Activity
    /// </summary>
    [Serializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    [PrimitiveSerializable]
    public class ManipulateWordDocumentActivityOptions : ILfSerializable, ICloneable
    {
        /// <summary>
        /// The XML element name
        /// </summary>
        public const String XmlElementName = "ManipulateWordDocumentActivityOptions";

        /// <summary>
        /// File data
        /// </summary>
        private WorkflowFileData workflowFile = new WorkflowFileData();

        /// <summary>
        /// Holds manipulations that need to be done
        /// </summary>
        private ManipulationOptions manipulations = new ManipulationOptions();

        /// <summary>
        /// Holds the save document options
        /// </summary>
        private SaveDocumentOptions saveOptions = new SaveDocumentOptions();

        /// <summary>
        /// Initializes a new instance of the <see cref="ManipulateWordDocumentActivityOptions"/> class.
        /// </summary>
        public ManipulateWordDocumentActivityOptions()
        {
            // A new options object defaults its file to a process-instance attachment.
            workflowFile.SetFlag(WorkflowFileFlags.ProcessInstanceAttachment, true);
        }

        /// <summary>
        /// Gets or sets the file path from which a document will be loaded
        /// </summary>
        public WorkflowFileData FilePath
        {
            get { return workflowFile; }
            set { workflowFile = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="ManipulationOptions"/>.
        /// </summary>
        public ManipulationOptions Manipulations
        {
            get { return manipulations; }
            set { manipulations = value; }
        }

        /// <summary>
        /// Gets or sets the save options.
        /// </summary>
        public SaveDocumentOptions SaveOptions
        {
            get { return saveOptions; }
            set { saveOptions = value; }
        } 

        /// <summary>
        /// Deep copy the options
        /// </summary>
        public ManipulateWordDocumentActivityOptions Clone()
        {
            // MemberwiseClone alone would share the three mutable parts with the original, so each
            // non-null one is cloned separately to make the copy deep.
            ManipulateWordDocumentActivityOptions retVal = (ManipulateWordDocumentActivityOptions)MemberwiseClone();
            if (workflowFile != null)
            {
                retVal.FilePath = workflowFile.Clone();
            }
            if (manipulations != null)
            {
                retVal.Manipulations = manipulations.Clone();
            }
            if (saveOptions != null)
            {
                retVal.saveOptions = saveOptions.Clone();
            }
            return retVal;
        }

        /// <summary>
        /// Implements System.ICloneable cloner
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Writes the object as xml to the database
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Child order here (file, manipulations, save options) must match the order ReadXml
            // reads them in, because ReadXml reads them one after another without checking names.
            writer.WriteStartElement(XmlElementName);
            workflowFile.WriteXml(writer, provider);
            manipulations.WriteXml(writer, provider);
            saveOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Fills ManipulateWordDocumentActivityOptions object based on the XML input
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Moves past the start element so the reader is positioned on the first child.
                reader.Read();

                workflowFile.ReadXml(reader, version, provider);

                manipulations.ReadXml(reader, version, provider);

                saveOptions.ReadXml(reader, version, provider);

                // Expects the reader on the closing tag after the three children; extra or missing
                // children leave it elsewhere and this call throws.
                reader.ReadEndElement();
            }
            else
            {
                // Anything other than the expected element is treated as an error instead of being
                // skipped.
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            }
        }
    }
}
