/*
 * Holds the journal note's settings and moves them to and from XML. The type goes in an attribute
 * of the options element and the message in an optional child element, so a null message writes no
 * child and reads back as null. Equality compares both values, and the shallow clone copies a
 * string reference and an enum value.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// The note that the journal-entry step appends to its entry's journal: the text (which may hold tokens) and
    /// whether it is plain text or HTML.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class AddJournalEntryOptions : ILfSerializable, ICloneable, IEquatable<AddJournalEntryOptions>
    {
        public const string XmlElementName = "AddJournalEntryOptions";
        private const string XmlAttributeType = "Type";
        private const string XmlElementMessage = "Message";

        public string Message { get; set; }

        public JournalEntryType JournalEntryType { get; set; }

        public bool Equals(AddJournalEntryOptions other)
        {
            return other != null && Message == other.Message && JournalEntryType == other.JournalEntryType;
        }

        public AddJournalEntryOptions Clone()
        {
            return (AddJournalEntryOptions)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
            {
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            }
            // The attribute is read while the reader still stands on the start tag; a missing Type
            // attribute reads as plain text.
            JournalEntryType = reader.GetAttributeAsEnum(XmlAttributeType, JournalEntryType.PlainText);
            // An empty element carries no message, so Message keeps whatever it held before this
            // call.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement(XmlElementName);
            // A content element without a Message child sets Message to null; ReadEndElement then
            // expects the options' closing tag.
            Message = reader.IsStartElement(XmlElementMessage) ? reader.ReadElementString(XmlElementMessage) : null;
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeType, JournalEntryType.ToString());
            if (Message != null)
            {
                writer.WriteElementString(XmlElementMessage, Message);
            }
            writer.WriteEndElement();
        }
    }
}
