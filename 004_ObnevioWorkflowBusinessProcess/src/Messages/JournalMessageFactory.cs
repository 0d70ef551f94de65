/*
 * Turns a journal entry's schema and XML text into a typed business-process message.
 * ConstructMessage calls Create, which pulls the content type out of the schema string and hands
 * an XmlTextReader over the text to the matching Read method. That method moves the reader to the
 * expected element and lets the message's own ReadXml fill it. ConstructMessage then stamps the
 * journal metadata on any message returned. Unrecognized content types give null, and parse
 * failures either propagate or become null depending on throwErrors.
 */
using System;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Messages
{
    [Guid("8F37A273-7661-424C-A229-2413A390B4AC")]
    public class JournalMessageFactory : IJournalMessageFactory
    {
        #region IJournalMessageFactory Members

        IBusinessProcessMessage IJournalMessageFactory.ConstructMessage(string journalSchema, string journalText, DateTime journalTimeStamp, long journalEntryId, bool throwErrors)
        {
            return this.ConstructMessage(journalSchema, journalText, journalTimeStamp, journalEntryId, throwErrors);
        }

        #endregion

        /// <summary>
        /// Attempts to create an <see cref="BusinessProcessMessage"/> from
        /// the given arguments.
        /// </summary>
        /// <param name="journalSchema">The journalSchema of the Message, this could
        /// also be a MIME-Type string from the journal.</param>
        public BusinessProcessMessage ConstructMessage(
            string journalSchema, string journalText,
            DateTime journalTimeStamp,
            long journalEntryId, bool throwErrors)
        {
            // Create returns null for an unknown content type, for a missing element when
            // throwErrors is off, or for any swallowed exception, so the metadata below is set
            // only on a real message.
            var message = JournalMessageFactory.Create(journalSchema, journalText, throwErrors);
            if (message != null)
            {
                message.JournalText = journalText;
                // Stores the schema exactly as passed in, including any extra ';' sections, not
                // the content type that Create extracted from it.
                message.Schema = journalSchema;
                message.JournalTimeStamp = journalTimeStamp;
                message.JournalEntryId = journalEntryId;
            }
            return message;
        }

        private static BusinessProcessMessage Create(string schema, string xml, bool throwErrors)
        {
            try
            {
                // A null schema throws here and, like every exception inside the try, is rethrown
                // or turned into null below.
                var arrSchemaParts = schema.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (arrSchemaParts.Length > 0)
                {
                    // Loop through the schema sections, and look for an entry that contains "content-type:"
                    foreach (var schemaPart in arrSchemaParts)
                    {
                        int idx = schemaPart.IndexOf("content-type:", StringComparison.OrdinalIgnoreCase);
                        if (idx != -1)
                        {
                            // Keeps only the text after the first "content-type:" marker, matched
                            // ignoring case; for example "x; Content-Type:
                            // application/x-wf-entity-step" becomes
                            // "application/x-wf-entity-step". With no marker the whole schema is
                            // compared unchanged.
                            schema = schemaPart.Substring("content-type:".Length + idx).Trim();
                            break;
                        }
                    }
                }

                using (StringReader stringReader = new StringReader(xml))
                using (XmlTextReader reader = new XmlTextReader(stringReader))
                {
                    // Drops whitespace nodes so the ReadXml methods step straight from element to
                    // element.
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    if (string.Equals(schema, "application/x-wf-status-change", StringComparison.OrdinalIgnoreCase))
                    {
                        return ReadStatusUpdateMessage(reader, xml, throwErrors);
                    }
                    else if (string.Equals(schema, EntityStepMessage.JournalSchema, StringComparison.OrdinalIgnoreCase))
                    {
                        return ReadEntityStepMessage(reader, xml, throwErrors);
                    }
                }
            }
            catch (Exception)
            {
                // With throwErrors false every failure ends as a null result, including the
                // serialization exceptions thrown by the Read methods.
                if (throwErrors)
                {
                    throw;
                }
            }
            return null;
        }

        private static StatusUpdateMessage ReadStatusUpdateMessage(XmlReader reader, string xml, bool throwErrors)
        {
            StatusUpdateMessage message = new StatusUpdateMessage();
            // ReadToFollowing moves to the next StatusChange element anywhere later in the text,
            // so wrapper elements before it are skipped.
            if (reader.ReadToFollowing("StatusChange"))
            {
                message.ReadXml(reader);
                return message;
            }
            else if (throwErrors)
            {
                throw new BusinessProcessSerializationException(message, "StatusChange", xml);
            }
            return null;
        }

        private static EntityStepMessage ReadEntityStepMessage(XmlReader reader, string xml, bool throwErrors)
        {
            EntityStepMessage message = new EntityStepMessage();
            // If no EntityStep element follows, the message is discarded and null or a
            // serialization exception results.
            if (reader.ReadToFollowing(EntityStepMessage.XmlElementName))
            {
                message.ReadXml(reader);
                return message;
            }
            else if (throwErrors)
            {
                throw new BusinessProcessSerializationException(message, EntityStepMessage.XmlElementName, xml);
            }
            return null;
        }
    }
}
