using System;
using Obnevio.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.DownloadEDoc
{
    /// <summary>
    /// Defines result object for <see cref="DonwloadEDocTaskModule"/>.
    /// </summary>
    [Serializable]
    public sealed class DownloadEDocTaskResult : ILfSerializable
    {
        public const string XmlElementName = "DownloadEDocTaskResult";
        public const string XmlEdocFoundAttributeName = "EdocFound";
        /// <summary>
        /// The bookmark starts non-null so ReadXml can fill it in place without allocating.
        /// </summary>
        private FileBookmark fileBookmark = new FileBookmark();
        private bool edocFound = false;

        /// <summary> Gets or sets the output file bookmark.</summary>
        public FileBookmark FileBookmark
        {
            get { return fileBookmark; }
            set { fileBookmark = value; }
        }

        /// <summary> Determines whether the EDoc is found.</summary>
        public bool EdocFound
        {
            get { return edocFound; }
            set { edocFound = value; }
        }

        /// <summary>
        /// Reads <see cref="DownloadEDocTaskResult"/> object from XML
        /// </summary>
        /// <param name="reader">XmlReader to read from.</param>
        /// <param name="version">Version of the XML.</param>
        /// <param name="provider">The service provider object.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // The attribute is read before ReadStartElement moves the reader. A missing
                // attribute defaults to false.
                edocFound = XmlUtility.GetAttributeAsBoolean(reader, XmlEdocFoundAttributeName, false);

                reader.ReadStartElement(XmlElementName);

                // The bookmark must be the only child element, since WriteXml writes just the
                // attribute and the bookmark.
                this.FileBookmark.ReadXml(reader, version, provider);

                reader.ReadEndElement();

            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <summary>
        /// Writes the <see cref="DownloadEDocTaskResult"/> object to XML.
        /// </summary>
        /// <param name="writer">XmlWriter to write to.</param>
        /// <param name="provider">The service provider object.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlEdocFoundAttributeName, edocFound);
            this.FileBookmark.WriteXml(writer, provider);

            writer.WriteEndElement();
        }


    }
}
