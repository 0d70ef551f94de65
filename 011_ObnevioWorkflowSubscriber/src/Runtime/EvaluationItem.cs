/*
 * Wraps one queue message describing a repository event and parses its XML body lazily into
 * sequence number, repository, entry id, an optional parent id or parent path, and entry type. The
 * static CreateMessageBody overloads write that body. Load reads it back by element position, so
 * writer and reader must keep the same element order. Properties that need parsed data call Load
 * on first access, and the loaded flag makes the parse happen at most once. The copy constructors
 * derive items for a specific activity or entry from an item that is already parsed, and they
 * share its Message.
 */
using System;
using System.IO;
using System.Messaging;
using System.Text;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    /// <summary>
    /// Item which is passed through the workflow subscriber
    /// </summary>
    public class EvaluationItem : IDisposable
    {

        /// <summary>
        /// Disposed by Dispose and shared by reference with every item built from this one through
        /// the copy constructors, so disposing any of them disposes the message for all.
        /// </summary>
        private Message message; // encapsulated message
        /// <summary>
        /// Set once Load has run, whether or not the body had an Event element; the copy
        /// constructors set it directly so parsing can never overwrite the values they copied.
        /// </summary>
        private bool loaded;
        private long sequenceNumber;
        private string repository;
        private int entryId;
        /// <summary>
        /// Stays -1 unless the body has a PId element; a PPath body sets it back to -1 explicitly.
        /// </summary>
        private int parentId = -1; // used with wait condition - triggered by child workflow
        private string parentPath; // used with wait conditions to allow user to monitor when a particular folder is modified
        private bool processed;
        /// <summary>
        /// True only when Load found a PId or PPath element after Id.
        /// </summary>
        private bool parentCondition;
        private LFActivity activity;
        private LFEntryType entryType;
        /// <summary>
        /// Set only by the message constructor; items made by the copy constructors leave it null.
        /// </summary>
        private DateTime? evalTimeUTC;
        /// <summary>
        /// Filled from the NT attribute during Load; stays null when the attribute is missing or
        /// fails to parse.
        /// </summary>
        private DateTime? notifyTimeUTC;

        /// <summary>
        /// Construct a new EvaluationItem
        /// </summary>
        /// <param name="message"></param>
        internal EvaluationItem(System.Messaging.Message message)
        {
            // Parsing is deferred; only the message and the evaluation time are recorded here.
            this.message = message;
            this.evalTimeUTC = DateTime.UtcNow;
        }

        /// <summary>
        /// Construct a new EvaluationItem
        /// </summary>
        internal EvaluationItem(EvaluationItem item, LFActivity activity)
        {
            // Reading item.Repository and item.EntryId below makes the source item Load if it has
            // not yet. By the time item.entryType is read straight from the field, it already
            // holds the parsed value; reading the field before those properties would see the
            // default.
            this.message = item.message;
            this.loaded = true;
            // The sequence number comes from the given activity, not from the source message, so
            // each derived item reports its own activity.
            this.sequenceNumber = activity.SequenceNumber;
            this.repository = item.Repository;
            this.entryId = item.EntryId;
            this.activity = activity;
            this.entryType = item.entryType;
        }

        /// <summary>
        /// Construct a new EvaluationItem
        /// </summary>
        internal EvaluationItem(EvaluationItem item, LFActivity activity, int entryId)
            : this(item, activity)
        {
            // Runs after the chained constructor, so the given entry id replaces the one copied
            // from the source item.
            this.entryId = entryId;
        }
        
        /// <summary>
        /// Encapsulated message of event queue
        /// </summary>
        public System.Messaging.Message Message
        {
            get
            {
                return this.message;
            }
        }

        /// <summary>
        /// Entry type if known
        /// </summary>
        public LFEntryType EntryType
        {
            get
            {
                // Reads the field without calling Load, so it holds the default until Load has run
                // through another property or a direct call.
                return this.entryType;
            }
        }

        /// <summary>
        /// UTC time when this item was evaluated by subscriber
        /// </summary>
        public DateTime? EvalTimeUTC
        {
            get
            {
                return this.evalTimeUTC;
            }
        }

        /// <summary>
        /// UTC time of Notify item
        /// </summary>
        public DateTime? NotifyTimeUTC
        {
            get
            {
                // Does not trigger Load; stays null until something has parsed the body.
                return this.notifyTimeUTC;
            }
        }

        /// <summary>
        /// Activity sequence number of the event
        /// </summary>
        public long SequenceNumber
        {
            get
            {
                if (!loaded)
                    Load();
                return this.sequenceNumber;
            }
        }

        /// <summary>
        /// Loaded activity from the sequence number
        /// </summary>
        public LFActivity Activity
        {
            get { return this.activity; }
            set { this.activity = value; }
        }

        /// <summary>
        /// Did this item activate any workflows?
        /// </summary>
        public bool Processed
        {
            get { return this.processed; }
            set { this.processed = value; }
        }

        /// <summary>
        /// flag indicating if we're a parent condition notification - only used when we filter out any message which is not an LFAE_DISPATCHED
        /// </summary>
        public bool ParentCondition
        {
            // Also does not trigger Load, so it reads false until Load runs.
            get { return this.parentCondition; }
        }

        /// <summary>
        /// Optional parent Entry Id if this event was triggered by a child workflow
        /// </summary>
        public int ParentEntryId
        {
            get
            {
                if (!loaded) Load();
                return this.parentId;
            }
        }

        /// <summary>
        /// Parent path of this entry if this event was triggered by a child workflow
        /// </summary>
        public string ParentPath
        {
            get
            {
                if (!loaded) Load();
                return this.parentPath;
            }
        }

        /// <summary>
        /// Repository this item came from
        /// </summary>
        public string Repository
        {
            get
            {
                if (!loaded)
                    Load();
                return this.repository;
            }
        }

        /// <summary>
        /// ID of event which triggered this
        /// </summary>
        public int EntryId
        {
            get
            {
                if (!loaded)
                    Load();
                return this.entryId;
            }
            internal set
            {
                // Loads first so that a later Load cannot overwrite the assigned id with the value
                // from the message body.
                if (!loaded)
                    Load();
                this.entryId = value;
            }
        }

        /// <summary>
        /// Builds the body Load reads back: an Event element with an NT attribute set to the
        /// current UTC time, then ASN, DB, Id and EntryType children in that order, with no XML
        /// declaration.
        /// </summary>
        public static string CreateMessageBody(long sequenceNumber, string repository, int entryId, LFEntryType entryType)
        {
            StringBuilder strBuilder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;

            using (XmlWriter writer = XmlUtility.CreateXmlWriter(strBuilder, settings))
            {
                writer.WriteStartElement("Event");
                XmlUtility.WriteAttributeStringPrecise(writer, "NT", DateTime.UtcNow);
                XmlUtility.WriteElementString(writer, "ASN", sequenceNumber);
                writer.WriteElementString("DB", repository);
                XmlUtility.WriteElementString(writer, "Id", entryId);
                XmlUtility.WriteElementString(writer, "EntryType", entryType);

                writer.WriteEndElement(); // end of Event
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Adds PId between Id and EntryType; Load recognizes it by name and marks the item as a
        /// parent condition with that parent id.
        /// </summary>
        public static string CreateMessageBody(long sequenceNumber, string repository, int entryId, int parentId, LFEntryType entryType)
        {
            StringBuilder strBuilder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;

            using (XmlWriter writer = XmlUtility.CreateXmlWriter(strBuilder, settings))
            {
                writer.WriteStartElement("Event");
                XmlUtility.WriteAttributeStringPrecise(writer, "NT", DateTime.UtcNow);
                XmlUtility.WriteElementString(writer, "ASN", sequenceNumber);
                writer.WriteElementString("DB", repository);
                XmlUtility.WriteElementString(writer, "Id", entryId);
                XmlUtility.WriteElementString(writer, "PId", parentId);
                XmlUtility.WriteElementString(writer, "EntryType", entryType);

                writer.WriteEndElement(); // end of Event
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Adds PPath between Id and EntryType; Load reads it as the parent path and sets parent id
        /// -1.
        /// </summary>
        public static string CreateMessageBody(long sequenceNumber, string repository, int entryId, string parentPath, LFEntryType entryType)
        {
            StringBuilder strBuilder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;

            using (XmlWriter writer = XmlUtility.CreateXmlWriter(strBuilder, settings))
            {
                writer.WriteStartElement("Event");
                XmlUtility.WriteAttributeStringPrecise(writer, "NT", DateTime.UtcNow);
                XmlUtility.WriteElementString(writer, "ASN", sequenceNumber);
                writer.WriteElementString("DB", repository);
                XmlUtility.WriteElementString(writer, "Id", entryId);
                writer.WriteElementString("PPath", parentPath);
                XmlUtility.WriteElementString(writer, "EntryType", entryType);

                writer.WriteEndElement(); // end of Event
            }

            return strBuilder.ToString();
        }

        public void Load()
        {
            if (!loaded)
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                settings.CheckCharacters = false;

                // The body is deserialized through the message's formatter, so the string
                // XmlMessageFormatter is set before Body is read.
                message.Formatter = MessageQueueMap.Formatter;
                string strMessage = message.Body as string; // XmlMessageFormatter wraps a string inside of a string element
                using (StringReader strReader = new System.IO.StringReader(strMessage))
                {
                    using (XmlReader reader = XmlReader.Create(strReader, settings))
                    {
                        // With no Event element nothing is parsed, yet loaded is still set below,
                        // so the fields keep their defaults for the life of the item.
                        if (reader.ReadToFollowing("Event"))
                        {
                            string attribNotifyTime = reader.GetAttribute("NT");
                            if (!string.IsNullOrEmpty(attribNotifyTime))
                            {
                                try
                                {
                                    // Parse errors are swallowed, so a bad timestamp leaves
                                    // notifyTimeUTC null instead of failing the whole load.
                                    notifyTimeUTC = XmlUtility.GetAttributeAsInvariantDateTime(reader, "NT").ToUniversalTime();
                                }
                                catch
                                {
                                }
                            }

                            // Moves from the Event start tag onto its first child. Each
                            // ReadElementContentAs call then reads one element's text and advances
                            // to the next sibling, so ASN, DB and Id are taken strictly by
                            // position. For a body with ASN 42, DB "Main" and Id 7, the next three
                            // lines set sequenceNumber 42, repository "Main" and entryId 7.
                            reader.Read();
                            sequenceNumber = reader.ReadElementContentAsLong();
                            repository = reader.ReadElementContentAsString();
                            entryId = reader.ReadElementContentAsInt();

                            // parent condition triggers
                            if (reader.Name == "PId")
                            {
                                // At most one of PId or PPath is read, because each branch moves
                                // the reader past its element before the EntryType check.
                                parentId = reader.ReadElementContentAsInt();
                                parentCondition = true;
                            }
                            else if (reader.Name == "PPath")
                            {
                                parentId = -1;
                                parentPath = reader.ReadElementContentAsString();
                                parentCondition = true;
                            }

                            // nonessential but nice to have
                            if (reader.Name == "EntryType" || reader.Name == "Type")
                            {
                                // When neither name follows, this read is skipped and entryType
                                // keeps its default.
                                entryType = XmlUtility.ReadElementContentAsEnum<LFEntryType>(reader, "EntryType", LFEntryType.None);
                            }

                            reader.ReadEndElement(); // end of Event
                        }
                    }
                }
            }

            this.loaded = true;
        }

        public void Dispose()
        {
            if (message != null)
                message.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
