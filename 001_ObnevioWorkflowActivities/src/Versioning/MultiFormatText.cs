/*
 * Keeps one text as both plain text and HTML and round-trips it through XML as one element holding
 * a Plaintext child, then an Html child; converting to string gives the plain text, and a null
 * instance gives null.
 */
using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Versioning
{
    /// <summary>
    /// A text in two formats, plain text and HTML; as a string (a token value) it is the plain text.
    /// </summary>
    [Serializable]
    public sealed class MultiFormatText : ILfSerializable
    {
        public const string XmlElementName = "HtmlOrPlaintextText";

        public string Plaintext { get; set; }

        public string Html { get; set; }

        public static implicit operator string(MultiFormatText text)
        {
            return text == null ? null : text.Plaintext;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The children must come in the order WriteXml writes them; a missing or misordered
            // one makes ReadElementContentAsString throw an XmlException.
            reader.ReadStartElement(XmlElementName);
            Plaintext = reader.ReadElementContentAsString("Plaintext", string.Empty);
            Html = reader.ReadElementContentAsString("Html", string.Empty);
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString("Plaintext", Plaintext);
            writer.WriteElementString("Html", Html);
            writer.WriteEndElement();
        }
    }
}
