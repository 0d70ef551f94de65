namespace Obnevio.Workflow.Activities.RetrieveShortcuts
{
    using System;
    using System.Xml;
    using System.IO;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Serialization;
    using Obnevio.Workflow.ComponentModel.IO;


    /// <summary>
    /// Defines a class that contains the results from retrieving shortcuts.
    /// </summary>
    /// <remarks>
    /// This class is used to hold the results of RetrieveShortcutsTaskModule execution.</remarks>
    /// <seealso cref="RetrieveShortcutsTaskModule"/>
    [Serializable]
    public class RetrieveShortcutsTaskResult : ILfSerializable
    {
        /// <summary>
        /// Stores the Xml element name associated with this class.
        /// </summary>
        public const string XmlElementName = "RetrieveShortcutsTaskResult";

        #region Member Variables
        /// <summary>
        /// Number of entries written to the listing, as reported by EntryListing.EntryCount.
        /// </summary>
        private int count;
        /// <summary>
        /// Holds the workflow file path rather than the resolved Windows path.
        /// </summary>
        private string outputFile;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the entry count associated with the results.
        /// </summary>
        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        /// <summary>
        /// Gets or sets the output file path associated with the results.
        /// </summary>
        public string OutputFile
        {
            get { return outputFile; }
            set { outputFile = value; }
        }
        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Reads the workflow data file values from the given <see cref="System.Xml.XmlReader"/>.
        /// </summary>
        /// <param name="reader">The <see cref="System.Xml.XmlReader"/> to read from.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Reads Count and then File positionally; the element names are not checked, so the
            // order must match WriteXml. A different root element name leaves the fields
            // unchanged.
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                this.count = reader.ReadElementContentAsInt();
                this.outputFile = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the workflow data file values to the given <see cref="System.Xml.XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="System.Xml.XmlWriter"/> to write to.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString("Count", this.count);
            writer.WriteElementString("File", this.outputFile);
            writer.WriteEndElement();
        }
        #endregion
    }
}
