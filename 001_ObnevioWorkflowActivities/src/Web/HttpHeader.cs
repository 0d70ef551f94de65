using System;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// Represents an HTTP header including name and a new or existing value.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class HttpHeader : ICloneable, ILfSerializable, IEquatable<HttpHeader>
    {
        /// <summary>
        /// The name of the Xml attribute for Name.
        /// </summary>
        public const string XmlAttributeName = "Name";

        /// <summary>
        /// The name of the Xml attribute for Value.
        /// </summary>
        public const string XmlAttributeValue = "Value";

        /// <summary>
        /// The name of the Xml element for this object.
        /// </summary>
        public const string XmlElementName = "HttpHeader";

        #region Properties

        /// <summary>
        /// Gets or sets the string used as a name for the HTTP Header.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the string that is sent as the value in the current header.
        /// </summary>
        public string Value { get; set; }

        #endregion

        #region ICloneable Members
        /// <summary>
        /// Makes a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
        public HttpHeader Clone()
        {
            // A shallow copy is a full copy here, because the only members are strings and strings
            // are immutable.
            HttpHeader newToken = (HttpHeader)MemberwiseClone();

            return newToken;
        }
        #endregion

        #region IEquatable<HttpHeader> Members

        public bool Equals(HttpHeader other)
        {
            // string.Equals is ordinal, so header names that differ only in case are not equal.
            // other must not be null.
            return string.Equals(Name, other.Name) && string.Equals(Value, other.Value);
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
                // Missing attributes load as empty strings, never null, so WriteXml can write them
                // back.
                Name = XmlUtility.GetAttributeAsString(reader, XmlAttributeName, string.Empty);
                Value = XmlUtility.GetAttributeAsString(reader, XmlAttributeValue, string.Empty);

                // ReadEmptyElement is used here, so the header element is expected to have no
                // child content.
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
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

            // Name and Value are written as attributes. A header built in code with null values is
            // written without that content.
            writer.WriteAttributeString(XmlAttributeName, Name);
            writer.WriteAttributeString(XmlAttributeValue, Value);

            writer.WriteEndElement();
        }
        #endregion
    }
}
