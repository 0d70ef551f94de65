using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// Represents a list of HTTP response headers that were sent from the service that the activity should save.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class HttpWebResponseHeadersOptions : ICloneable, ILfSerializable, IEquatable<HttpWebResponseHeadersOptions>
    {
        /// <summary>
        /// The name of the Xml element for this object.
        /// </summary>
        public const string XmlElementName = "HttpWebResponseHeadersOptions";
        /// <summary>
        /// The name of the Xml element for each response header.
        /// </summary>
        public const string XmlElementResponseHeader = "ResponseHeader";

        /// <summary>
        /// Backing value for ResponseHeaders.
        /// </summary>
        private List<string> responseHeaders = new List<string>();

        /// <summary>
        /// Gets or sets a list of response headers that should be saved by the activity.
        /// </summary>
        public List<string> ResponseHeaders
        {
            get { return responseHeaders; }
            set { responseHeaders = value; }
        }

        /// <inheritdoc />
        public HttpWebResponseHeadersOptions Clone()
        {
            HttpWebResponseHeadersOptions clone = (HttpWebResponseHeadersOptions)MemberwiseClone();

            // The header list is copied so the clone and the original can be edited separately.
            // The strings themselves can be shared.
            clone.responseHeaders = new List<string>(responseHeaders);

            return clone;
        }

        /// <inheritdoc />
        public bool Equals(HttpWebResponseHeadersOptions other)
        {
            // Order matters. other must not be null, because no null check is made before it is
            // dereferenced.
            return ResponseHeaders.SequenceEqual(other.ResponseHeaders);
        }

        #region ICloneable Members
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Loads the object from an xml element.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <param name="version">The version of Obnevio that is trying to read this serialized object.</param>
        /// <param name="provider">The service provider.</param>
        /// <exception cref="System.NullReferenceException">
        /// Thrown when the xml reader is null.
        /// </exception>
        /// <exception cref="XmlException">
        /// Thrown when there is something wrong reading from the xml.
        /// </exception>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // An empty element such as a self-closing one has no children, so it is consumed
                // as a single node.
                if (!reader.IsEmptyElement)
                {
                    // Parsed headers are appended to the existing list, which is not cleared
                    // first.
                    reader.ReadStartElement(XmlElementName);

                    // Loop while we are still reading my header.  All child nodes inside of this node
                    //  should belong to me now, and therefore should only be Response Headers.
                    do
                    {
                        // The do-while reads one header before checking the name, so a non-empty
                        // element is assumed to start with a ResponseHeader child.
                        string responseHeader = reader.ReadElementContentAsString();

                        responseHeaders.Add(responseHeader);
                    }
                    while (reader.Name == XmlElementResponseHeader);

                    // The loop stops at the first node that is not a ResponseHeader, which should
                    // be the closing tag consumed here.
                    reader.ReadEndElement();
                }
                else
                {
                    XmlUtility.ReadEmptyElement(reader, null);
                }
            }
        }

        /// <summary>
        /// Saves the object to an xml element.
        /// </summary>
        /// <param name="writer">The xml writer.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            foreach (string header in ResponseHeaders)
            {
                writer.WriteElementString(XmlElementResponseHeader, header);
            }

            writer.WriteEndElement();
        }
        #endregion
    }
}
