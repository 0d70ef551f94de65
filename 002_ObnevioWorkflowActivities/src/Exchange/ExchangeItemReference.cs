/*
 * Identifies one Exchange item by its server name and item id. The create activity fills one in,
 * and the delete proxy binds to this type. It persists as a single empty ExchangeItemReference
 * element that carries both values as attributes.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Exchange
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class ExchangeItemReference : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "ExchangeItemReference";

        public const string XmlAttributeServerName = "ServerName";
        public const string XmlAttributeItemId = "ItemId";

        private string exchangeItemId;

        private string serverName;

        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        public string ExchangeItemId
        {
            get { return exchangeItemId; }
            set { exchangeItemId = value; }
        }

        /// <summary>
        /// A missing attribute leaves the corresponding value null. The element is read as empty,
        /// as WriteXml produces it, and any other element name raises an unexpected-element error.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                ServerName = reader.GetAttribute(ExchangeItemReference.XmlAttributeServerName);
                exchangeItemId = reader.GetAttribute(ExchangeItemReference.XmlAttributeItemId);
                reader.ReadEmptyElement(XmlElementName);
            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeServerName, ServerName);
            writer.WriteAttributeString(XmlAttributeItemId, exchangeItemId);
            writer.WriteEndElement();
        }

        /// <summary>
        /// MemberwiseClone is a complete copy here because both fields are immutable strings.
        /// </summary>
        public ExchangeItemReference Clone()
        {
            return (ExchangeItemReference)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
