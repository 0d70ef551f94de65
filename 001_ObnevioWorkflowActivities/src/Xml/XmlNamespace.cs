using System;
using System.Linq;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.Xml
{
    /// <summary>
    /// A prefix and namespace URI pair, written as an empty "Namespace" element with two
    /// attributes.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class XmlNamespace : ILfSerializable, ICloneable, IEquatable<XmlNamespace>
    {
        /// <summary>
        /// The string value for the namespace element
        /// </summary>
        public const string XmlElementName = "Namespace";

        private const string XmlPrefixAttributeName = "Prefix";
        private const string XmlValueAttributeName = "Value";

        /// <inheritdoc />
        public XmlNamespace()
        {
        }

        private string namespacePrefix;

        /// <inheritdoc />
        public string NamespacePrefix
        {
            get
            {
                return this.namespacePrefix;
            }
            set
            {
                this.namespacePrefix = value;
            }
        }

        private string namespaceValue;

        /// <inheritdoc />
        public string NamespaceValue
        {
            get
            {
                return this.namespaceValue;
            }
            set
            {
                this.namespaceValue = value;
            }
        }

        /// <summary>
        /// Reads the namespace from an Xml reader context.
        /// </summary>
        /// <param name="reader">The input XML reader.</param>
        /// <param name="version">Serializer version of the Xml data.</param>
        /// <param name="provider">Serializer service</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlNamespace.XmlElementName)
            {
                // Missing attributes are read as empty strings, not null.
                this.NamespacePrefix = Obnevio.Serialization.XmlUtility.GetAttributeAsString(reader, XmlNamespace.XmlPrefixAttributeName, string.Empty);
                this.NamespaceValue= Obnevio.Serialization.XmlUtility.GetAttributeAsString(reader, XmlNamespace.XmlValueAttributeName, string.Empty);
                // The element is expected to be empty, with its data held in its attributes.
                Obnevio.Serialization.XmlUtility.ReadEmptyElement(reader);
            }
            else
            {
                Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlNamespace.XmlElementName);
            }
        }

        /// <summary>
        /// Writes the namespace to an Xml writer.
        /// </summary>
        /// <param name="writer">The output XML writer.</param>
        /// <param name="provider">Serializer service</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlNamespace.XmlElementName);
            // A null prefix or value written here comes back as an empty string when read.
            writer.WriteAttributeString(XmlPrefixAttributeName, NamespacePrefix);
            writer.WriteAttributeString(XmlValueAttributeName, NamespaceValue);
            writer.WriteEndElement();
        }

        #region IEquatable<XmlNamespace> Members

        /// <summary>
        /// Determines whether the specified field XmlNamespace is equal to the current field XmlNamespace.
        /// </summary>
        /// <param name="other">The other field XmlNamespace.</param>
        /// <returns>true if the field XmlNamespace is equal to the current field XmlNamespace; otherwise, false.</returns>
        public bool Equals(XmlNamespace other)
        {
            // Compares prefix and value ordinally. Other must not be null, and GetHashCode is not
            // overridden to match.
            return this.NamespacePrefix == other.NamespacePrefix && this.NamespaceValue == other.NamespaceValue;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public XmlNamespace Clone()
        {
            // A shallow copy is enough because both fields are immutable strings.
            return this.MemberwiseClone() as XmlNamespace;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }

}
