using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// Provides a set of options for webservice exception handling.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class HttpWebRequestAdvancedOptions : ICloneable, ILfSerializable, IEquatable<HttpWebRequestAdvancedOptions>
    {
        /// <summary>
        /// The Name of the WarnOnFailedRequest attribute.
        /// </summary>
        public const string XmlAttributeWarnOnFailedRequest = "WarnOnFailedRequest";

        /// <summary>
        /// The Name of the AllowAutoRedirect attribute.
        /// </summary>
        public const string XmlAttributeAllowAutoRedirect = "AllowAutoRedirect";

        /// <summary>
        /// The name of the Xml element for this object.
        /// </summary>
        public const string XmlElementName = "HttpWebRequestAdvancedOptions";

        /// <summary>
        /// Whether or not to automatically log the webrequest.
        /// </summary>
        private bool warnOnFailedRequest = true;

        /// <summary>
        /// The exception handlers for the webrequest.
        /// </summary>
        private List<HttpExceptionHandler> exceptionHandlers = new List<HttpExceptionHandler>();

        /// <summary>
        /// Whether or not to automatically redirect the webrequest.
        /// </summary>
        private bool allowAutoRedirect;

        /// <summary>
        /// The Name of the CloneSourceCookieJar attribute.
        /// </summary>
        public const string XmlAttributeCloneSourceCookieJar = "CloneSourceCookieJar";

        /// <summary>
        /// Indicates whether or not the set of cookies from the source HttpWebRequest should be cloned into this target's.
        /// </summary>
        private bool cloneSourceCookieJar;

        /// <summary>
        /// Either automatically logs the webrequest results or not.
        /// </summary>
        public bool WarnOnFailedRequest
        {
            get { return warnOnFailedRequest; }
            set { warnOnFailedRequest = value; }
        }

        /// <summary>
        /// Gets or sets whether or not to automatically redirect the webrequest.
        /// </summary>
        public bool AllowAutoRedirect
        {
            get { return allowAutoRedirect; }
            set { allowAutoRedirect = value; }
        }

        /// <summary>
        /// Indicates whether or not the set of cookies from the source HttpWebRequest should be cloned into this target's.
        /// </summary>
        public bool CloneSourceCookieJar
        {
            get { return cloneSourceCookieJar; }
            set { cloneSourceCookieJar = value; }
        }

        /// <summary>
        /// Gets or sets the exception handlers associated with these options.
        /// </summary>
        public List<HttpExceptionHandler> Handlers
        {
            get
            {
                if (exceptionHandlers == null)
                {
                    exceptionHandlers = new List<HttpExceptionHandler>();
                }

                return exceptionHandlers;
            }
            set { exceptionHandlers = value; }
        }

        #region ICloneable Members
        /// <summary>
        /// Makes a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
        public HttpWebRequestAdvancedOptions Clone()
        {
            // MemberwiseClone copies the three flags, but it would leave both objects holding one
            // handler list, so a fresh list is built below and filled with a copy of each handler.
            HttpWebRequestAdvancedOptions newToken = (HttpWebRequestAdvancedOptions)MemberwiseClone();
            newToken.Handlers = new List<HttpExceptionHandler>();

            // Handlers is read through the getter, so a null list on this object yields an empty
            // list in the copy rather than a failure.
            foreach (HttpExceptionHandler handler in Handlers)
            {
                newToken.Handlers.Add(handler.Clone());
            }

            return newToken;
        }
        #endregion

        #region IEquatable<HttpWebRequestAdvancedOptions> Members
        /// <inheritdoc />
        public bool Equals(HttpWebRequestAdvancedOptions other)
        {
            if (other == null)
            {
                return false;
            }

            // Handlers are compared in order, so the same handlers listed in a different order do
            // not count as equal.
            bool isEqual = WarnOnFailedRequest == other.WarnOnFailedRequest && 
                AllowAutoRedirect == other.AllowAutoRedirect &&
                CloneSourceCookieJar == other.CloneSourceCookieJar && 
                Handlers.Count == other.Handlers.Count;

            if (isEqual)
            {
                // This loop runs only after the counts match, so indexing into other.Handlers
                // stays within range.
                for (int i = 0; i < Handlers.Count; i++)
                {
                    if (!Handlers[i].Equals(other.Handlers[i]))
                    {
                        isEqual = false;
                        break;
                    }
                }
            }

            return isEqual;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Makes a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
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
                // Absent attributes fall back to WarnOnFailedRequest true, AllowAutoRedirect true
                // and CloneSourceCookieJar false. A missing AllowAutoRedirect therefore loads as
                // true, although a newly constructed object starts with false.
                WarnOnFailedRequest = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeWarnOnFailedRequest, true);
                AllowAutoRedirect = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeAllowAutoRedirect, true);
                CloneSourceCookieJar = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeCloneSourceCookieJar, false);

                // Handlers are neither read nor written here, so an XML round trip keeps only the
                // three flags and leaves the handler list as it was.
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Saves the object to an xml element.
        /// </summary>
        /// <param name="writer">The xml writer.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The attribute names written here must match the ones ReadXml looks up, or the saved
            // values fall back to their defaults on load.
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeWarnOnFailedRequest, WarnOnFailedRequest);
            XmlUtility.WriteAttributeString(writer, XmlAttributeAllowAutoRedirect, AllowAutoRedirect);
            XmlUtility.WriteAttributeString(writer, XmlAttributeCloneSourceCookieJar, CloneSourceCookieJar);

            writer.WriteEndElement();
        }
        #endregion
    }
}
