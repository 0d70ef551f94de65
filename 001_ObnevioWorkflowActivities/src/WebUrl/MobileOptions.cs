/*
 * Holds whether links use a separate mobile host and that host's name, stored in XML as a
 * MobileOptions element with an Enabled attribute and a Host child. ReadXml and WriteXml mirror
 * each other, so a written element reads back into the same values. Copies are shallow, which is
 * enough since both fields are a bool and an immutable string.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.WebUrl
{
    /// <summary>
    /// Options for the web client link when mobile link resolution are being used.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class MobileOptions : ILfSerializable, IEquatable<MobileOptions>, ICloneable
    {
        /// <summary>
        /// The XML element name.
        /// </summary>
        public const string XmlElementName = "MobileOptions";

        /// <summary>
        /// The XML attribute enabled.
        /// </summary>
        public const string XmlAttributeEnabled = "Enabled";

        /// <summary>
        /// The XML element host.
        /// </summary>
        public const string XmlElementHost = "Host";

        private bool useMobileHost;
        private string mobileHost;

        /// <summary>
        /// Indicates if a mobile host is being used.
        /// </summary>
        public bool UseMobileHost
        {
            get { return this.useMobileHost; }
            set { this.useMobileHost = value; }
        }

        /// <summary>
        /// The DNS of the mobile host. 
        /// </summary>
        public string MobileHost
        {
            get { return this.mobileHost; }
            set { this.mobileHost = value; }
        }

        public MobileOptions Clone()
        {
            return (MobileOptions)this.MemberwiseClone();
        }

        public bool Equals(MobileOptions other)
        {
            if (other == null)
            {
                return false;
            }

            // Host names are compared ordinally and case-sensitively; two null hosts are equal.
            return this.useMobileHost == other.useMobileHost && string.Equals(this.mobileHost, other.mobileHost);
        }

        /// <summary>
        /// The reader must sit on the MobileOptions start element; anything else raises the
        /// unexpected element error.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == MobileOptions.XmlElementName)
            {
                // The attribute is read before ReadStartElement, because moving into the element
                // leaves the attribute behind.
                this.useMobileHost = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeEnabled);
                reader.ReadStartElement(XmlElementName);
                // Reads the text of the next element whatever its name, so the host must be the
                // first child as WriteXml writes it.
                this.mobileHost = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(MobileOptions.XmlElementName);
            // Writes the Enabled attribute before the Host child, the order ReadXml expects.
            XmlUtility.WriteAttributeString(writer, MobileOptions.XmlAttributeEnabled, useMobileHost);
            writer.WriteElementString(MobileOptions.XmlElementHost, this.mobileHost);
            writer.WriteEndElement();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
