using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// Contains the values necessary to invoke a REST API
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class HttpWebRequestOptions : ICloneable, ILfSerializable, IEquatable<HttpWebRequestOptions>
    {
        private string requestBody = string.Empty;
        private string requestBodyType = string.Empty;
        /// <summary>
        /// Held as text in milliseconds. The default "100000" is 100 seconds.
        /// </summary>
        private string timeout = "100000";
        private string urlFragment = string.Empty;
        private WebRequestHttpMethod httpMethod;
        private bool requestBodyIsFilePath = false;

        /// <summary>
        /// The element name which data will be tagged
        /// </summary>
        public const string XmlElementName = "HttpWebRequestOptions";

        /// <summary>
        /// The xml attribute to tag for <see cref="Timeout"/>
        /// </summary>
        public const string XmlAttributeTimeout = "Timeout";

        /// <summary>
        /// The xml attribute to tag for <see cref="UrlFragment"/>
        /// </summary>
        public const string XmlAttributeUrlFragment = "UrlFragment";

        /// <summary>
        /// The xml attribute to tag for <see cref="HttpMethod"/>
        /// </summary>
        public const string XmlAttributeHttpMethod = "HttpMethod";

        /// <summary>
        /// The xml attribute to tag for <see cref="RequestBodyType"/>
        /// </summary>
        public const string XmlAttributeRequestBodyType = "RequestBodyType";

        /// <summary>
        /// The xml attribute to tag for <see cref="RequestBodyIsFilePath"/>
        /// </summary>
        public const string XmlAttributeRequestBodyIsFilePath = "RequestBodyIsFilePath";

        /// <summary>
        /// The xml element to tag for <see cref="RequestBody"/>
        /// </summary>
        public const string XmlElementRequestBody = "RequestBody";

        /// <summary>
        /// An <see cref="WebRequestHttpMethod"/> that contains the type of HTTP request to use for the rest call
        /// </summary>
        public WebRequestHttpMethod HttpMethod
        {
            get { return this.httpMethod; }
            set { this.httpMethod = value; }
        }

        /// <summary>
        /// Contains the body of the web request to be submitted with a POST request
        /// </summary>
        public string RequestBody
        {
            get { return this.requestBody; }
            set { this.requestBody = value; }
        }

        /// <summary>
        /// Indicates whether the <see cref="RequestBody"/> is a path to a file that contains the body of the web request to be submitted with a POST request.
        /// </summary>
        public bool RequestBodyIsFilePath
        {
            get { return this.requestBodyIsFilePath; }
            set { this.requestBodyIsFilePath = value; }
        }

        /// <summary>
        /// Denotes the Content-Type for the <see cref="RequestBody"/>
        /// </summary>
        public string RequestBodyType
        {
            get { return this.requestBodyType; }
            set { this.requestBodyType = value; }
        }

        /// <summary>
        /// A constant that denotes the timout of the Http request, in milliseconds
        /// </summary>
        public string Timeout
        {
            get { return this.timeout; }
            set { this.timeout = value; }
        }

        /// <summary>
        /// A constant that denotes the remaining portion of the URL relative to the base.
        /// </summary>
        public string UrlFragment
        {
            get
            {
                return this.urlFragment;
            }

            set
            {
                this.urlFragment = value;
            }
        }

        /// <summary>
        /// Checks if this instance has request body using the indicated <see cref="HttpMethod"/>.
        /// </summary>
        public bool HasRequestBody()
        {
            // Only Post, Put and Patch carry a body. For any other method RequestBody is ignored
            // even when set.
            return this.HttpMethod == WebRequestHttpMethod.Post ||
                                this.HttpMethod == WebRequestHttpMethod.Put ||
                                this.HttpMethod == WebRequestHttpMethod.Patch;
        }

        /// <summary>
        /// Deep Copies an HttpWebRequestOptions.
        /// </summary>
        /// <returns>A clone of the current object</returns>
        public HttpWebRequestOptions Clone()
        {
            // A memberwise copy suffices because every field is a value type or an immutable
            // string.
            var other = (HttpWebRequestOptions)this.MemberwiseClone();

            return other;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>True if the current object is equal to the other parameter; otherwise, false.</returns>
        public bool Equals(HttpWebRequestOptions other)
        {
            // Other must not be null. Timeout is compared as text, so "100000" and "0100000" are
            // unequal even though they denote the same duration.
            return string.Equals(this.UrlFragment, other.UrlFragment) &&
                   string.Equals(this.RequestBody, other.RequestBody) &&
                   string.Equals(this.RequestBodyType, other.RequestBodyType) &&
                   string.Equals(this.Timeout, other.Timeout) &&
                   Equals(this.RequestBodyIsFilePath, other.RequestBodyIsFilePath) &&
                   this.HttpMethod.Equals(other.HttpMethod);
        }

        /// <summary>
        /// Deep Copies an HttpWebRequestOptions.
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
                // A missing Timeout attribute reads as empty, not as the 100000 default of a new
                // instance.
                this.timeout = XmlUtility.GetAttributeAsString(reader, XmlAttributeTimeout, string.Empty);
                this.urlFragment = XmlUtility.GetAttributeAsString(reader, XmlAttributeUrlFragment, string.Empty);
                // A missing HttpMethod reads as Post, which need not match the enum default of a
                // new instance.
                this.httpMethod = XmlUtility.GetAttributeAsEnum<WebRequestHttpMethod>(reader, XmlAttributeHttpMethod, WebRequestHttpMethod.Post);
                this.requestBodyType = XmlUtility.GetAttributeAsString(reader, XmlAttributeRequestBodyType, string.Empty);
                this.requestBodyIsFilePath = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeRequestBodyIsFilePath, false);
                // WriteXml always writes a RequestBody child, so saved data normally takes this
                // branch. The empty-element path only covers data without a body element.
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement();
                    // This reads the first child's text and moves past its end tag without
                    // checking the child's name. ReadEndElement then closes the outer element.
                    this.requestBody = reader.ReadElementContentAsString();
                    reader.ReadEndElement();
                }
                else
                {
                    XmlUtility.ReadEmptyElement(reader);
                }
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }

        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeTimeout, this.timeout);
            writer.WriteAttributeString(XmlAttributeUrlFragment, this.urlFragment);
            XmlUtility.WriteAttributeString(writer, XmlAttributeHttpMethod, this.httpMethod);
            writer.WriteAttributeString(XmlAttributeRequestBodyType, this.requestBodyType);
            XmlUtility.WriteAttributeString(writer, XmlAttributeRequestBodyIsFilePath, requestBodyIsFilePath);
            // A null body is written as an empty element and reads back as an empty string.
            writer.WriteElementString(XmlElementRequestBody, this.requestBody);
            writer.WriteEndElement();
        }
    }
}
