/*
 * Abstract base for business process messages that carry journal text, a schema, a time stamp and
 * an id. Subclasses supply the message type and the XML read and write logic. SaveXml turns a
 * message into indented XML text without an XML declaration.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Messages
{
    [ComVisible(false)]
    public abstract class BusinessProcessMessage : IBusinessProcessMessage
    {
        public string JournalText { get; set; }

        public string Schema { get; set; }

        public DateTime JournalTimeStamp { get; set; }

        public long JournalEntryId { get; set; }

        public abstract EntityMessageType Type { get; }

        public static string CreateJournalSchema(string contentType, string source)
        {
            // For example, ("text/plain", "mail") gives "Content-Type: text/plain;
            // X-Content-Source: mail".
            return string.Format("Content-Type: {0}; X-Content-Source: {1}", contentType, source);
        }

        public abstract void ReadXml(XmlReader reader);
        /// <summary>
        /// Saves the message as xml
        /// </summary>
        /// <returns>Raw xml representing the message</returns>
        public string SaveXml()
        {
            using (StringWriter stringWriter = new EncodedStringWriter())
            {
                using (XmlTextWriter writer = new MessageWriter(stringWriter))
                {
                    writer.Indentation = 4;
                    writer.Formatting = Formatting.Indented;
                    writer.Settings.OmitXmlDeclaration = true;
                    WriteXml(writer);
                }
                // The text is read only after the XML writer has been disposed, so all of its
                // buffered output has been flushed into stringWriter.
                return stringWriter.ToString();
            }
        }

        public abstract void WriteXml(XmlWriter writer);

        class MessageWriter : XmlTextWriter
        {
            /// <summary>
            /// Settings returns this writable object in place of the base writer's, so SaveXml can
            /// set options on it.
            /// </summary>
            private XmlWriterSettings settings = new XmlWriterSettings();

            public override XmlWriterSettings Settings
            {
                get { return settings; }
            }

            public MessageWriter(TextWriter textWriter)
                : base(textWriter)
            {

            }
        }

    }
}
