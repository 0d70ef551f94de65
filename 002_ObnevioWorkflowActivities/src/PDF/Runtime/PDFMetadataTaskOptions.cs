/*
 * Holds the settings for a PDF metadata task: result paths, a working directory, the input
 * document and a nested PDFMetadataOptions. WriteXml emits one element whose path values are
 * attributes, followed by the nested options and then the optional input document. ReadXml pulls
 * the attributes by name, then reads the children in that same order. Before execution,
 * PDFFormFieldTaskExecutor.ProcessOptions rewrites FileDirectory and the input document path to
 * Windows paths.
 */
using System;
using System.Xml;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.PDF.Runtime
{
    /// <summary>
    /// Task options for reading PDF metadata.
    /// </summary>
    [Serializable()]
    public class PDFMetadataTaskOptions : ITaskOptionsSerialize, IExternalProcessOptions
    {
        /// <summary>
        /// Created up front because ReadXml reads into this existing instance instead of
        /// constructing one.
        /// </summary>
        private PDFMetadataOptions options = new PDFMetadataOptions();
        private WorkflowFileData inputDocument;
        private string fileDirectory;
        private string resultPath;
        private string metadataResultPath;
        private string pdfResultPath;

        #region IExternalProcessOptions Members

        /// <summary>
        /// Gets or sets the fully qualified path of the file to which the results are written.
        /// </summary>
        string IExternalProcessOptions.StoragePath
        {
            // StoragePath is only an alias for ResultPath, so the external-process side and this
            // class share one value.
            get { return this.ResultPath; }
            set { this.ResultPath = value; }
        }
        #endregion

        #region serialization members and operations
        public const string XmlElementName = "PDFMetadataTaskOptions";
        public const string XmlAttributeFileDirectory = "FileDirectory";

        public string MetadataResultPath
        {
            get { return metadataResultPath; }
            set { metadataResultPath = value; }
        }

        public string PDFResultPath
        {
            get { return pdfResultPath; }
            set { pdfResultPath = value; }
        }
        public string ResultPath
        {
            get { return resultPath; }
            set { resultPath = value; }
        }

        /// <summary>
        /// ProcessOptions in the executor replaces its WorkflowPath with a Windows path and flags
        /// it as an in-memory file.
        /// </summary>
        public WorkflowFileData InputDocument
        {
            get { return inputDocument; }
            set { inputDocument = value; }
        }

        /// <summary>
        /// ProcessOptions in the executor converts this to a Windows directory path before the task
        /// runs.
        /// </summary>
        public string FileDirectory
        {
            get { return fileDirectory; }
            set { fileDirectory = value; }
        }

        public PDFMetadataOptions ProxyOptions
        {
            get { return this.options; }
            set { this.options = value; }
        }

        #region ITaskOptionsSerialize Members

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Attribute order is free because ReadXml fetches each attribute by name.
            writer.WriteAttributeString("ResultPath", this.ResultPath);
            writer.WriteAttributeString(XmlAttributeFileDirectory, this.fileDirectory);
            writer.WriteAttributeString("MetadataResultPath", this.metadataResultPath);
            writer.WriteAttributeString("PDFResultPath", this.pdfResultPath);
            // The child order here (options, then input document) must match the order ReadXml
            // reads them in.
            ProxyOptions.WriteXml(writer, provider);
            // The input document may be null; the nullable helper writes it under the
            // WorkflowFileData name, which ReadXml looks for.
            XmlUtility.WriteNullableObject(writer, provider, this.InputDocument, "WorkflowFileData");
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes are read first because ReadStartElement moves past the start tag and
                // its attributes.
                fileDirectory = reader.GetAttribute(XmlAttributeFileDirectory);
                this.ResultPath = reader.GetAttribute("ResultPath");
                this.metadataResultPath = reader.GetAttribute("MetadataResultPath");
                this.pdfResultPath = reader.GetAttribute("PDFResultPath");

                reader.ReadStartElement(XmlElementName);
                this.ProxyOptions.ReadXml(reader, version, provider);
                this.inputDocument = XmlUtility.ReadNullableObject<WorkflowFileData>(reader, version, provider, "WorkflowFileData");
                // Consumes the closing tag, leaving the reader after this element for the caller.
                reader.ReadEndElement();
            }
            else
            {
                // Any other element name is reported through XmlUtility, and no fields are read.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
        #endregion
        #endregion

    }
}
