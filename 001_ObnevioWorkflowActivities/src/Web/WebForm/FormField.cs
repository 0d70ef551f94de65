using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Web.WebForm
{
    /// <summary>
    /// Class holding information for a Form field.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class FormField : ICloneable, ILfSerializable, IEquatable<FormField>
    {
        /// <summary>
        /// The name of the element for the XML representation of FormField.
        /// </summary>
        public const string XmlElementName = "FormField";

        /// <summary>
        /// The attribute name of the Name property for the XML representation of
        /// FormField.
        /// </summary>
        public const string XmlAttributeName = "Name";

        /// <summary>
        /// The attribute name of the Value property for the XML representation of
        /// FormField.
        /// </summary>
        public const string XmlAttributeValue = "Value";

        /// <summary>
        /// The attribute name of the HasFile flag for the XML representation of
        /// FormField.
        /// </summary>
        public const string XmlAttributeHasFile = "HasFile";

        /// <summary>
        /// The attribute name of the Options for the XML representation of
        /// FormField.
        /// </summary>
        public const string XmlAttributeOptions = "Options";

        /// <summary>
        /// Set when the field is a file.
        /// </summary>
        private bool hasFile = false;

        /// <summary>
        /// Stores the file bookmark.
        /// </summary>
        private FileBookmark bookmark = new FileBookmark();

        /// <summary>
        /// Stores the file bookmarks.
        /// </summary>
        private FileBookmarkCollection bookmarks = new FileBookmarkCollection();

        /// <summary>
        /// Store the name.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Stores the options.
        /// </summary>
        private AdvancedFormOptions options = new AdvancedFormOptions();

        /// <summary>
        /// Store the value.
        /// </summary>
        private string value = string.Empty;

        /// <summary>
        /// Gets or sets the bookmark.
        /// </summary>
        public FileBookmark Bookmark
        {
            get { return bookmark; }
            set { bookmark = value; }
        }

        /// <summary>
        /// Gets or sets the bookmarks.
        /// </summary>
        public FileBookmarkCollection Bookmarks
        {
            get { return bookmarks; }
            set { bookmarks = value; }
        }

        /// <summary>
        /// Gets or sets if the field is a file or not.
        /// </summary>
        public bool HasFile
        {
            get { return hasFile; }
            set { hasFile = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        public AdvancedFormOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
        public FormField Clone()
        {
            FormField copy = (FormField)MemberwiseClone();
            // Options and the bookmarks are cloned so that the copy can be resolved without
            // changing the source field; a null Options would throw here.
            copy.Options = this.Options.Clone();
            if (this.bookmarks != null)
            {
                copy.bookmarks = this.bookmarks.Clone();
            }

            if (this.bookmark != null)
            {
                copy.bookmark = this.bookmark.Clone();
            }
            return copy;
        }

        #region IEquatable<FormField> Members

        /// <summary>
        /// Checks if the specified object is equal to this one.
        /// </summary>
        /// <param name="other">Object to check equality against.</param>
        /// <returns>True if the objects are equal, false otherwise.</returns>
        public bool Equals(FormField other)
        {
            // HasFile is not part of equality, and other must not be null.
            return string.Equals(this.Name, other.Name) &&
                string.Equals(this.Value, other.Value) &&
                this.Options.Equals(other.Options) &&
                FileBookmark.Equals(this.bookmark, other.bookmark) &&
                FileBookmarkCollection.Equals(this.bookmarks, other.bookmarks);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Returns a copy of this FormField as an object.
        /// </summary>
        /// <returns>Returns copy of this FormField as an object.</returns>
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
            if (reader.Name == XmlElementName)
            {
                Name = XmlUtility.GetAttributeAsString(reader, XmlAttributeName, string.Empty);
                Value = XmlUtility.GetAttributeAsString(reader, XmlAttributeValue, string.Empty);
                HasFile = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeHasFile, false);
                // Child elements must come in the order Options, FileBookmark,
                // FileBookmarkCollection; any element that is out of order is not read.
                reader.ReadStartElement(XmlElementName);
                this.Options.ReadXml(reader, version, provider);

                if (reader.Name == "FileBookmark")
                {
                    ((WorkflowFileData)this.bookmark).ReadXml(reader, provider);
                }

                if (reader.Name == "FileBookmarkCollection")
                {
                    // A fresh collection is made so that bookmarks read from XML replace the
                    // defaults instead of adding to them.
                    this.bookmarks = new FileBookmarkCollection();
                    this.bookmarks.ReadXml(reader, version, provider);
                }

                reader.ReadEndElement();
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
            writer.WriteAttributeString(XmlAttributeName, Name);
            writer.WriteAttributeString(XmlAttributeValue, Value);
            XmlUtility.WriteAttributeString(writer, XmlAttributeHasFile, HasFile);
            // The single bookmark is always written, while the collection is written only when it
            // is non-empty, so an empty collection comes back as the default empty one.
            this.Options.WriteXml(writer, provider);
            ((WorkflowFileData)this.bookmark).WriteXml(writer, provider);

            if (this.bookmarks != null && this.bookmarks.Count > 0)
            {
                this.bookmarks.WriteXml(writer, provider);
            }

            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Creates the headers for the form.
        /// </summary>
        /// <param name="defaultFilename">The default filename to use.</param>
        /// <param name="defaultContentType">The default content type to use.</param>
        /// <param name="defaultEncoding">The default content transfer encoding type to use.</param>
        /// <param name="boundary">The boundary to use.</param>
        /// <returns>Returns a string with the headers to use when generating the form.</returns>
        public string CreateHeaders(string defaultFilename, string defaultContentType, string defaultEncoding, string boundary)
        {
            StringBuilder buffer = new StringBuilder();
            // Each part starts with "--" and the boundary, and the header block ends with a blank
            // line. For example, "--X", then Content-Disposition, optional type and encoding, then
            // an empty line.
            buffer.Append(string.Format("--{0}", boundary));
            buffer.Append(Environment.NewLine);
            buffer.Append(this.CreateContentDispositionHeader(defaultFilename, this.Name, this.Options.Filename));
            buffer.Append(this.CreateContentTypeHeader(defaultContentType, this.Options.ContentType));
            buffer.Append(this.CreateContentTransferEncodingHeader(defaultEncoding, this.Options.ContentTransferEncoding));
            buffer.Append(Environment.NewLine);
            return buffer.ToString();
        }

        /// <summary>
        /// Must use instead of Options.FieldType == WebFormFieldTypesEnum.File.
        /// </summary>
        /// <returns>Returns if the field is a file or not.</returns>
        public bool IsFieldFile()
        {
            // When auto-configuring, the detected IsFile flag decides; otherwise the field type
            // the user chose decides.
            return (this.Options.AutoConfigure && this.Options.IsFile) ||
                (!this.Options.AutoConfigure && (this.Options.FieldType == WebFormFieldTypesEnum.File));
        }

        /// <summary>
        /// Prepares content disposition headers for form.
        /// </summary>
        /// <param name="defaultFilename">The default filename to use.</param>
        /// <param name="name">The name of the field.</param>
        /// <param name="filename">The filename to use.</param>
        /// <returns>Returns a string with the content disposition headers to use when generating the form.</returns>
        private string CreateContentDispositionHeader(string defaultFilename, string name, string filename)
        {
            // The disposition value always comes first, for example: form-data; name="abc";
            // filename="def".
            List<string> tokens = new List<string>() { Options.ContentDisposition };

            // form-data; name="abc"; filename="def"
            if (!string.IsNullOrEmpty(name))
            {
                tokens.Add(string.Format("name=\"{0}\"", name));
            }

            if (IsFieldFile())
            {
                // We always need to have a filename or else the server might not know that it is a file.
                if (UseDefault(filename) && Options.IsFile)
                {
                    tokens.Add(string.Format("filename=\"{0}\"", defaultFilename));
                }
                else
                {
                    tokens.Add(string.Format("filename=\"{0}\"", filename));
                }
            }

            string tmp = string.Format("Content-Disposition: {0}", string.Join("; ", tokens));
            return tmp + Environment.NewLine;
        }

        /// <summary>
        /// Prepares content transfer encoding headers for form.
        /// </summary>
        /// <param name="defaultEncoding">The default content transfer encoding to use.</param>
        /// <param name="transferEncoding">The transfer encoding to use.</param>
        /// <returns>Returns a string with the content transfer encoding headers to use when generating the form.</returns>
        private string CreateContentTransferEncodingHeader(string defaultEncoding, string transferEncoding)
        {
            // Content-Transfer-Encoding: binary/7bit/8bit/quoted-printable/base64
            if (IsFieldFile())
            {
                // The caller's default encoding is used only for detected files; a manual File
                // field falls back to "binary".
                defaultEncoding = this.Options.IsFile ? defaultEncoding : AdvancedFormOptions.DefaultContentTransferEncoding;
                string encoding = string.IsNullOrEmpty(transferEncoding) ? defaultEncoding : transferEncoding;
                string tmp = string.Format("Content-Transfer-Encoding: {0}", encoding);
                return tmp + Environment.NewLine;
            }

            return string.Empty;
        }

        /// <summary>
        /// Prepares content type headers for form.
        /// </summary>
        /// <param name="defaultContentType">The default content type to use.</param>
        /// <param name="contentType">The content type to use.</param>
        /// <returns>Returns a string with the content type headers to use when generating the form.</returns>
        private string CreateContentTypeHeader(string defaultContentType, string contentType)
        {
            // The caller's default type is used only for detected files; otherwise it falls back
            // to "text/plain".
            defaultContentType = this.Options.IsFile ? defaultContentType : AdvancedFormOptions.DefaultContentType;
            string contType = UseDefault(contentType) ? defaultContentType : contentType;

            // For non-file items the contentType is optional but can cause problems if sent blank (caused 500 Internal Server Errors),
            // so we only send it if it is set (i.e. we do the same for non-auto configured, blank content types)
            if (IsFieldFile() || (!string.IsNullOrEmpty(contType) && !string.Equals(contType, Resources.WebFormActivity_AutoConfigured) && !string.Equals(contType, AdvancedFormOptions.DefaultContentType)))
            {
                string tmp = string.Format("Content-Type: {0}", contType);
                return tmp + Environment.NewLine;
            }
            else
            {
                // Don't send Content-Type header if it is not a file and it's not auto-configured.
                return string.Empty;
            }
        }

        /// <summary>
        /// Determines if the value used will be automatically configured or using the specified value.
        /// </summary>
        /// <param name="value">The value to use.</param>
        /// <returns>Returns if the value to use is the default value or the specified value.</returns>
        private bool UseDefault(string value)
        {
            // This is true whenever auto-configure is on; when it is off, it is true only for an
            // empty value.
            return this.Options.AutoConfigure || (!this.Options.AutoConfigure && string.IsNullOrEmpty(value));
        }
    }
}
