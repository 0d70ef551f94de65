using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// Contains the values necessary to invoke a REST Api with user specified headers
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class HttpWebRequestHeadersOptions : ICloneable, ILfSerializable, IEquatable<HttpWebRequestHeadersOptions>
    {
        /// <summary>
        /// The element name which data will be tagged
        /// </summary>
        public const string XmlElementName = "HttpWebRequestHeadersOptions";

        private HttpHeaderCollection requestHeaders = new HttpHeaderCollection();

        /// <summary>
        /// A collection of headers that will be added to the request
        /// </summary>
        public HttpHeaderCollection RequestHeaders
        {
            get { return this.requestHeaders; }
            set { this.requestHeaders = value; }
        }

        /// <summary>
        /// Deep Copies an HttpWebRequestHeadersOptions.
        /// </summary>
        /// <returns>A clone of the current object</returns>
        public HttpWebRequestHeadersOptions Clone()
        {
            var other = (HttpWebRequestHeadersOptions)this.MemberwiseClone();
            // MemberwiseClone shares the header collection, so it is replaced with its own clone.
            // Without this, edits to the copy's headers would show in the original.
            other.RequestHeaders = this.RequestHeaders.Clone();

            return other;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>True if the current object is equal to the other parameter; otherwise, false.</returns>
        public bool Equals(HttpWebRequestHeadersOptions other)
        {
            // Other must not be null. Equality rests entirely on the header collection.
            return this.RequestHeaders.Equals(other.RequestHeaders);
        }

        /// <summary>
        /// Deep Copies an HttpWebRequestHeadersOptions.
        /// </summary>
        /// <returns>A clone of the current object</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public void ReadXml(System.Xml.XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // Any other element is skipped silently and the reader is not advanced.
            if (reader.Name == XmlElementName)
            {
                
                // Expects a start tag with a matching end tag. The header collection reads
                // everything between them.
                reader.ReadStartElement(XmlElementName);
                this.RequestHeaders.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            this.RequestHeaders.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
