using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// This class is designed to represent the action that should happen when a specific status code is returned
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    public class HttpExceptionHandler : ILfSerializable, ICloneable, IEquatable<HttpExceptionHandler>
    {
        /// <summary>
        /// Describes how this exception will be handled.
        /// </summary>
        private HttpExceptionReportingOption reportingOption = HttpExceptionReportingOption.ThrowAnError;
        /// <summary>
        /// StatusCode is kept as text and compared without regard to case in Equals, while the
        /// content regex is compared case-sensitively.
        /// </summary>
        private string statusCode;
        private string responseContentRegexMatch;
        private bool shouldRetry;
        private int retryDurationInSeconds;
        private int maxRetryCount;

        /// <summary>
        /// The element name which data will be tagged
        /// </summary>
        public const string XmlElementName = "HttpExceptionHandler";

        /// <summary>
        /// Describes whether this exception is followed by an action such as <see cref="HttpExceptionReportingOption.ThrowAnError"/>
        /// </summary>
        public HttpExceptionReportingOption ReportingOption
        {
            get { return this.reportingOption; }
            set { this.reportingOption = value; }
        }

        /// <summary>
        /// Used to describe the HTTP status code associated with this exception.
        /// </summary>
        public string StatusCode
        {
            get { return this.statusCode; }
            set { this.statusCode = value; }
        }

        /// <summary>
        /// Regular expression that will be used to parse the content. If it matches the content then this exception will be applied.
        /// </summary>
        public string ResponseContentRegexMatch
        {
            get { return this.responseContentRegexMatch; }
            set { this.responseContentRegexMatch = value; }
        }

        /// <summary>
        /// Describes whether the activity will be retried if this exception is encountered.
        /// </summary>
        public bool ShouldRetry
        {
            get { return this.shouldRetry; }
            set { this.shouldRetry = value; }
        }

        /// <summary>
        /// Denotes the amount of time in seconds between each retry if <see cref="ShouldRetry"/> is true.
        /// </summary>
        public int RetryDurationInSeconds
        {
            get { return this.retryDurationInSeconds; }
            set { this.retryDurationInSeconds = value; }
        }

        /// <summary>
        /// Denotes the maximum number of times that this exception's retry logic should be applied
        /// if <see cref="ShouldRetry"/> is set.
        /// </summary>
        public int MaxRetryCount
        {
            get { return this.maxRetryCount; }
            set { this.maxRetryCount = value; }
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>True if the current object is equal to the other parameter; otherwise, false.</returns>
        public bool Equals(HttpExceptionHandler other)
        {
            if (other == null)
            {
                return false;
            }

            // All retry fields take part in equality even when ShouldRetry is false, so two
            // handlers that never retry can still differ.
            if (this.reportingOption == other.reportingOption
                    && string.Equals(this.statusCode, other.statusCode, StringComparison.OrdinalIgnoreCase)
                    && this.shouldRetry == other.shouldRetry
                    && this.retryDurationInSeconds == other.retryDurationInSeconds
                    && this.maxRetryCount == other.maxRetryCount
                    && string.Equals(this.responseContentRegexMatch, other.responseContentRegexMatch))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deserializes the object from an XML stream.
        /// </summary>
        /// <param name="reader">The XmlReader to read the object from.</param>
        /// <param name="version">The version of the file being opened.</param>
        /// <param name="provider">The service provide.</param>
        public void ReadXml(System.Xml.XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // The element name is checked before any attribute is read.
            XmlUtility.VerifyElementName(reader, XmlElementName);
            this.statusCode = reader.GetAttribute("StatusCode");
            this.shouldRetry = XmlUtility.GetAttributeAsBoolean(reader, "ShouldRetry", false);
            // Missing RetryIn or RetryFor read as -1, and a missing ReportOption reads as None
            // rather than the ThrowAnError default of a new instance. A new handler and one read
            // from a bare element are therefore not equal.
            this.retryDurationInSeconds = XmlUtility.GetAttributeAsInt32(reader, "RetryIn", -1);
            this.maxRetryCount = XmlUtility.GetAttributeAsInt32(reader, "RetryFor", -1);
            this.reportingOption = XmlUtility.GetAttributeAsEnum<HttpExceptionReportingOption>(reader, "ReportOption", HttpExceptionReportingOption.None);
            this.responseContentRegexMatch = reader.GetAttribute("ContentRegex");
            // The element is expected to be empty. Only attributes carry data.
            XmlUtility.ReadEmptyElement(reader);
        }

        /// <summary>
        /// Writes the object in XML to the underline file.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // XmlWriter writes a null value as an empty attribute, so a null status code reads
            // back as an empty string and no longer equals the original.
            writer.WriteAttributeString("StatusCode", this.StatusCode);
            XmlUtility.WriteAttributeString(writer, "ShouldRetry", this.ShouldRetry);
            XmlUtility.WriteAttributeString(writer, "RetryIn", this.RetryDurationInSeconds);
            XmlUtility.WriteAttributeString(writer, "RetryFor", this.MaxRetryCount);
            XmlUtility.WriteAttributeString(writer, "ReportOption", this.reportingOption);
            // A null regex likewise comes back as an empty string after a save and reload.
            writer.WriteAttributeString("ContentRegex", this.ResponseContentRegexMatch);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deep Copies an HttpExceptionHandler
        /// </summary>
        /// <returns>
        /// A clone of HttpExceptionHandler.
        /// </returns>
        public HttpExceptionHandler Clone()
        {
            // A memberwise copy is complete here because every field is a value type or an
            // immutable string.
            return (HttpExceptionHandler)this.MemberwiseClone();
        }

        /// <summary>
        /// Deep Copies an HttpExceptionHandler
        /// </summary>
        /// <returns>
        /// A clone of HttpExceptionHandler.
        /// </returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
