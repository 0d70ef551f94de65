using System;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Web.WebForm
{
    /// <summary>
    /// Stores additional information about a form element.
    /// Not all fields will be used for each <see cref="WebFormFieldTypesEnum"/>.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class AdvancedFormOptions : ICloneable, ILfSerializable, IEquatable<AdvancedFormOptions>
    {
        /// <summary>
        /// The name of the element for the XML representation of AdvancedFormOptions.
        /// </summary>
        public const string XmlElementName = "AdvancedFormOptions";

        /// <summary>
        /// The attribute name of the Is File flag for the XML representation of
        /// AdvancedFormOptions.
        /// </summary>
        public const string XmlAttributeIsFile = "IsFile";

        /// <summary>
        /// The attribute name of the Auto Configure flag for the XML representation of
        /// AdvancedFormOptions.
        /// </summary>
        public const string XmlAttributeAutoConfigure = "AutoConfigure";

        /// <summary>
        /// The attribute name of the Field Type for the XML representation of
        /// AdvancedFormOptions.
        /// </summary>
        public const string XmlAttributeFieldType = "FieldType";

        /// <summary>
        /// The attribute name of the Content Disposition for the XML representation of
        /// AdvancedFormOptions.
        /// </summary>
        public const string XmlAttributeContentDisposition = "ContentDisposition";

        /// <summary>
        /// The attribute name of the Content Type for the XML representation of
        /// AdvancedFormOptions.
        /// </summary>
        public const string XmlAttributeContentType = "ContentType";

        /// <summary>
        /// The attribute name of the Content Transfer Encoding for the XML
        /// representation of AdvancedFormOptions.
        /// </summary>
        public const string XmlAttributeContentTransferEncoding = "ContentTransferEncoding";

        /// <summary>
        /// The attribute name of the Filename for the XML representation of
        /// AdvancedFormOptions.
        /// </summary>
        public const string XmlAttributeFilename = "Filename";

        /// <summary>
        /// Default Content Disposition used by AdvancedFormOptions.
        /// </summary>
        public const string DefaultContentDisposition = "form-data";

        /// <summary>
        /// Default Content Type used by AdvancedFormOptions.
        /// </summary>
        public const string DefaultContentType = "text/plain";

        /// <summary>
        /// Default Content Transfer Encoding used by AdvancedFormOptions.
        /// </summary>
        public const string DefaultContentTransferEncoding = "binary";

        /// <summary>
        /// Whether or not the field is a file.
        /// </summary>
        private bool isFile = false;

        /// <summary>
        /// The type of field.
        /// </summary>
        private WebFormFieldTypesEnum fieldType;

        /// <summary>
        /// The Content-Disposition header value to send.
        /// </summary>
        private string contentDisposition = DefaultContentDisposition;

        /// <summary>
        /// The Content-Type header value to send.
        /// </summary>
        private string contentType = string.Empty;

        /// <summary>
        /// The Content-Transfer-Encoding header value to send.
        /// </summary>
        private string contentTransferEncoding = string.Empty;

        /// <summary>
        /// The file name to use to send the content.
        /// </summary>
        private string filename = string.Empty;

        /// <summary>
        /// Whether or not the headers should be automatically configured and the user selected values
        /// disregarded.
        /// </summary>
        private bool autoConfigure = true;

        /// <summary>
        /// Gets or sets whether or not the headers should be automatically configured and the user selected values
        /// disregarded.
        /// </summary>
        public bool AutoConfigure
        {
            get { return autoConfigure; }
            set { autoConfigure = value; }
        }

        /// <summary>
        /// Gets or sets the Content-Disposition header value to send.
        /// </summary>
        public string ContentDisposition
        {
            get { return contentDisposition; }
            set { contentDisposition = value; }
        }

        /// <summary>
        /// Gets or sets the Content-Transfer-Encoding header value to send.
        /// </summary>
        public string ContentTransferEncoding
        {
            get { return contentTransferEncoding; }
            set { contentTransferEncoding = value; }
        }

        /// <summary>
        /// Gets or sets the Content-Type header value to send.
        /// </summary>
        public string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        /// <summary>
        /// Gets or sets the type of field.
        /// </summary>
        public WebFormFieldTypesEnum FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }

        /// <summary>
        /// Gets or sets the file name to use to send the content.
        /// </summary>
        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        /// <summary>
        /// Gets or sets if the field is a file.
        /// </summary>
        public bool IsFile
        {
            get { return isFile; }
            set { isFile = value; }
        }

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
        /// <returns>A copy of this object.</returns>
        public AdvancedFormOptions Clone()
        {
            // All of the fields are value types or strings, so a memberwise copy is fully
            // independent.
            return (AdvancedFormOptions)MemberwiseClone();
        }

        #region IEquatable<AdvancedFormOptions> Members

        /// <summary>
        /// Checks if the specified object is equal to this one.
        /// </summary>
        /// <param name="other">Object to check equality against.</param>
        /// <returns>True if the objects are equal, false otherwise.</returns>
        public bool Equals(AdvancedFormOptions other)
        {
            // other must not be null. Strings are compared with ordinal comparison, so null and
            // empty count as different.
            return this.IsFile == other.IsFile &&
                this.AutoConfigure == other.AutoConfigure &&
                this.FieldType == other.FieldType &&
                string.Equals(this.ContentDisposition, other.ContentDisposition) &&
                string.Equals(this.ContentType, other.ContentType) &&
                string.Equals(this.ContentTransferEncoding, other.ContentTransferEncoding) &&
                string.Equals(this.Filename, other.Filename);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Returns a copy of this AdvancedFormOptions object as an object.
        /// </summary>
        /// <returns>A copy of this object as an object.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Instantiates members of this object by reading the XML node.
        /// </summary>
        /// <param name="reader">The XmlReader that contains the GetProperty values.</param>
        /// <param name="version">The version of the component. May be <c>null</c>.</param>
        /// <param name="provider">A structure that supports getting services.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Nothing is read unless the reader is on this element. Missing attributes fall back
            // to defaults that differ from the field initialisers: AutoConfigure becomes false and
            // ContentType becomes "text/plain".
            if (reader.Name == XmlElementName)
            {
                this.IsFile = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsFile, false);
                this.AutoConfigure = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeAutoConfigure, false);
                this.FieldType = XmlUtility.GetAttributeAsEnum<WebFormFieldTypesEnum>(reader, XmlAttributeFieldType);
                this.ContentDisposition = XmlUtility.GetAttributeAsString(reader, XmlAttributeContentDisposition, AdvancedFormOptions.DefaultContentDisposition);
                this.ContentType = XmlUtility.GetAttributeAsString(reader, XmlAttributeContentType, AdvancedFormOptions.DefaultContentType);
                this.ContentTransferEncoding = XmlUtility.GetAttributeAsString(reader, XmlAttributeContentTransferEncoding, string.Empty);
                this.Filename = XmlUtility.GetAttributeAsString(reader, XmlAttributeFilename, string.Empty);
                // This reads past the element, which is expected to have no children.
                XmlUtility.ReadEmptyElement(reader);
            }
        }

        /// <summary>
        /// Converts this object to an XML node representation. GetProperty, method, non-inherited events and
        /// non-inherited attached events are exported.
        /// </summary>
        /// <param name="writer">The XmlWriter for serializing the object.</param>
        /// <param name="provider">A structure that supports getting services.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Private fields are written directly; the attribute names must match the ones ReadXml
            // reads.
            XmlUtility.WriteAttributeString(writer, XmlAttributeIsFile, this.isFile);
            XmlUtility.WriteAttributeString(writer, XmlAttributeAutoConfigure, this.autoConfigure);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFieldType, this.fieldType);
            writer.WriteAttributeString(XmlAttributeContentDisposition, this.contentDisposition);
            writer.WriteAttributeString(XmlAttributeContentType, this.contentType);
            writer.WriteAttributeString(XmlAttributeContentTransferEncoding, this.contentTransferEncoding);
            writer.WriteAttributeString(XmlAttributeFilename, this.filename);
            writer.WriteEndElement();
        }

        #endregion
    }
}
