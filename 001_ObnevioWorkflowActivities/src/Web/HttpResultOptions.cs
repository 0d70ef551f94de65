using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// Contains information for the Http result of a web request task
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class HttpResultOptions : ICloneable, ILfSerializable, IEquatable<HttpResultOptions>
    {
        private WebRequestAcceptType accept;
        /// <summary>
        /// Starts empty rather than null, so a new instance compares equal to one read back without
        /// a CustomFormat attribute.
        /// </summary>
        private string customFormat = string.Empty;

        /// <summary>
        /// The element name which data will be tagged
        /// </summary>
        public const string XmlElementName = "HttpResultOptions";

        /// <summary>
        /// XML attribute that can be tagged to get or set the accept property. <see cref="Accept"/>
        /// </summary>
        public const string XmlAttributeAccept = "Accept";

        /// <summary>
        /// The Xml attribute that can be tagged to get or set the Expected Content Type. <see cref="CustomFormat"/>
        /// </summary>
        public const string XmlAttributeCustomFormat = "CustomFormat";

        /// <summary>
        /// Specifies the format for the response of the web request
        /// </summary>
        public WebRequestAcceptType Accept
        {
            get { return this.accept; }
            set { this.accept = value; }
        }

        /// <summary>
        /// Denotes the format type defined by user in the event the Accept property is set to CUSTOM.
        /// </summary>
        public string CustomFormat
        {
            get { return this.customFormat; }
            set { this.customFormat = value; }
        }

        /// <summary>
        /// Deep Copies an HttpResultOptions.
        /// </summary>
        /// <returns>A clone of the current object</returns>
        public HttpResultOptions Clone()
        {
            // A memberwise copy suffices because the fields are an enum and an immutable string.
            var other = (HttpResultOptions)this.MemberwiseClone();

            return other;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>True if the current object is equal to the other parameter; otherwise, false.</returns>
        public bool Equals(HttpResultOptions other)
        {
            // Other must not be null, because it is dereferenced directly.
            return this.accept == other.accept &&
                   string.Equals(this.customFormat, other.customFormat);
        }

        /// <summary>
        /// Deep Copies an HttpResultOptions.
        /// </summary>
        /// <returns>A clone of the current object</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public void ReadXml(System.Xml.XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Missing attributes fall back to JSON and an empty format.
                this.accept = XmlUtility.GetAttributeAsEnum<WebRequestAcceptType>(reader, XmlAttributeAccept, WebRequestAcceptType.JSON);
                this.customFormat = XmlUtility.GetAttributeAsString(reader, XmlAttributeCustomFormat, string.Empty);
                // The element must be empty. Both values come only from attributes.
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
            }
            else
            {
                // Any other element is reported as an error rather than skipped, unlike the
                // request headers options, which ignore it silently.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeAccept, this.Accept);
            // A null CustomFormat is written as an empty attribute and reads back as an empty
            // string.
            writer.WriteAttributeString(XmlAttributeCustomFormat, this.CustomFormat);
            writer.WriteEndElement();
        }
    }
}
