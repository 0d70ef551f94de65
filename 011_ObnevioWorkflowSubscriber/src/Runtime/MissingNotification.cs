/*
 * Carries a sequence number, a set of MissingNotificationFlags and a UTC timestamp, serialized as
 * an MN element with SN, Flag and TS children. CreateBody writes that XML. The two constructors
 * read it back, one from a queue message and one from a stored string, and both keep the raw text
 * in Body. Reading is positional, so the child order that CreateBody writes must not change.
 */
using System;
using System.Text;
using System.Messaging;
using System.Xml;
using System.IO;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    public class MissingNotification
    {
        public const string XmlElementName = "MN";

        public MissingNotification(System.Messaging.Message message)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = false;

            message.Formatter = MessageQueueMap.Formatter;
            // The formatter is set before Body is read so the body comes back as the string
            // CreateBody wrote.
            this.Body = message.Body as string;
            using (StringReader strReader = new System.IO.StringReader(this.Body))
            {
                using (XmlReader reader = XmlReader.Create(strReader, settings))
                {
                    // Without an MN element, the properties keep their defaults while Body still
                    // holds the text.
                    if (reader.ReadToFollowing(XmlElementName))
                    {
                        // Moves onto SN; each following read consumes one element and moves to the
                        // next, so SN, Flag and TS are taken by position.
                        reader.Read();
                        this.SequenceNumber = reader.ReadElementContentAsLong();
                        // The integer written by CreateBody is cast back to the flags type without
                        // checking its value.
                        this.Flags = (MissingNotificationFlags)reader.ReadElementContentAsInt();
                        this.Timestamp = XmlUtility.ReadElementContentAsUTCDateTime(reader);
                        reader.ReadEndElement();
                    }
                }
            }
        }

        public MissingNotification(string recoveryData)
        {
            Body = recoveryData;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = false;

            using (StringReader strReader = new StringReader(recoveryData))
            {
                using (XmlReader reader = XmlReader.Create(strReader, settings))
                {
                    if (reader.ReadToFollowing(XmlElementName))
                    {
                        reader.Read();
                        this.SequenceNumber = reader.ReadElementContentAsLong();
                        this.Flags = (MissingNotificationFlags) reader.ReadElementContentAsInt();
                        this.Timestamp = XmlUtility.ReadElementContentAsUTCDateTime(reader);
                        reader.ReadEndElement();
                    }
                }
            }
        }

        public long SequenceNumber { get; set; }
        public MissingNotificationFlags Flags { get; set; }
        public DateTime Timestamp { get; set; }
        public string Body { get; set; }

        public void SetFlag(MissingNotificationFlags flag, bool isSet)
        {
            if (isSet)
            {
                // Setting ORs in the bits and clearing removes only them; with Flags 0b0110,
                // clearing 0b0010 leaves 0b0100.
                this.Flags |= flag;
            }
            else
            {
                this.Flags &= ~flag;
            }
        }

        public bool HasFlag(MissingNotificationFlags flag)
        {
            // True only when every bit of flag is set, so a combined flag needs all its parts, and
            // a flag with no bits always yields true.
            return (this.Flags & flag) == flag;
        }

        public static string CreateBody(long sequenceNumber, MissingNotificationFlags flags, DateTime? optional = null)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlUtility.CreateXmlWriter(sb, false))
            {
                writer.WriteStartElement(XmlElementName);
                XmlUtility.WriteElementString(writer, "SN", sequenceNumber);
                XmlUtility.WriteElementString(writer, "Flag", (int) flags);
                XmlUtility.WriteElementString(writer, "TS", optional ?? DateTime.UtcNow);   
                writer.WriteEndElement();
            }
            return sb.ToString();
        }
    }
}
