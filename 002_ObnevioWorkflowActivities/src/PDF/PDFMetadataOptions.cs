using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.PDF
{
    /// <summary>
    /// All of the metadata token options for a metadata activity.
    /// </summary>
    [Serializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    [PrimitiveSerializable]
    public class PDFMetadataOptions : ILfSerializable, ICloneable
    {
        /// <summary>
        /// The name of the Xml element containing this object.
        /// </summary>
        public const string XmlElementName = "PDFMetadataOptions";
        /// <summary>
        /// Starts empty rather than null, so Clone and WriteXml can enumerate it without a check
        /// unless the setter assigns null.
        /// </summary>
        private List<PDFMetadataItem> items = new List<PDFMetadataItem>();
        private WorkflowFileData pdfFile = new WorkflowFileData();
        /// <summary>
        /// Initializes a new instance of the <see cref="PDFMetadataOptions"/> class.
        /// </summary>
        public PDFMetadataOptions()
        {
            // Flags are set on the default file object only; a file object assigned through the
            // File setter keeps its own flags.
            pdfFile.SetFlag(WorkflowFileFlags.HasMultiple | WorkflowFileFlags.FromTokenEditor, true);
        }

        /// <summary>
        /// Gets or sets the pdf token/file to read in.
        /// </summary>
        /// <value>The pdf file to read in. </value>
        public WorkflowFileData File
        {
            get
            {
                return pdfFile;
            }
            set
            {
                pdfFile = value;
            }
        }

        /// <summary>
        /// Gets or sets the options for the metadata.
        /// </summary>
        /// <value>All of the metadata token options for a metadata activity</value>
        public List<PDFMetadataItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// Read xml.
        /// </summary>
        /// <param name="reader">The reader to read in from.</param>
        /// <param name="version">The version of the reader to read in.</param>
        /// <param name="provider">The provider for description.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                // The items list comes before the file element; ReadXml and WriteXml must keep
                // this same order.
                items = reader.ReadList<PDFMetadataItem>("Items", version, provider);
                // Reads into the existing file object instead of replacing it, so the flags set in
                // the constructor remain.
                pdfFile.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            }
        }

        /// <summary>
        /// Write xml.
        /// </summary>
        /// <param name="writer">The writer to write out to.</param>
        /// <param name="provider">Service provider for description.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteList(items, "Items", provider);
            pdfFile.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns>The clone.</returns>
        public PDFMetadataOptions Clone()
        {
            // MemberwiseClone copies both references first; both are then replaced below so the
            // clone shares no mutable state with this instance.
            PDFMetadataOptions clonePDFMetadataOptions = (PDFMetadataOptions)this.MemberwiseClone();
            if (pdfFile != null)
            {
                clonePDFMetadataOptions.pdfFile = pdfFile.Clone();
            }

            // Each item is cloned on its own, so editing an item in the clone leaves the source
            // item unchanged.
            clonePDFMetadataOptions.items = new List<PDFMetadataItem>();
            foreach (PDFMetadataItem item in items)
            {
                clonePDFMetadataOptions.items.Add(item.Clone());
            }

            return clonePDFMetadataOptions;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
