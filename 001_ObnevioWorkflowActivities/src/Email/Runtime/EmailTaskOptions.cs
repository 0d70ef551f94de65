namespace Obnevio.Workflow.Activities.Email.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Net.Mail;
    using System.Xml;

    /// <summary>
    ///   Options to define how to run the send email task and build the email message.
    /// </summary>
    [Serializable()]
    public class EmailTaskOptions : Obnevio.Workflow.ComponentModel.ITaskOptionsSerialize
    {
        public const string XmlElementName = "EmailTaskOptions";
        /// <summary>
        /// The address sets are HashSets, so a duplicate address added twice is kept once and is
        /// written once by WriteXml; element order in the saved xml follows the set's enumeration
        /// order.
        /// </summary>
        private HashSet<string> toAddresses = new HashSet<string>();
        private HashSet<string> ccAddresses = new HashSet<string>();
        private HashSet<string> bccAddresses = new HashSet<string>();
        private string fromAddress = string.Empty;
        private string replyTo = string.Empty;
        private string subject = string.Empty;
        private MailPriority priority;
        private string emailServerName;
        private int emailServerId;
        private EmailBodyFormat bodyFormat = EmailBodyFormat.Html;
        private EmailTaskFlags flags;
        private string body;
        private EmailDeliveryNotificationOption deliveryReceipts;
        /// <summary>
        /// Keys are unique; on load a repeated Key attribute overwrites the earlier value instead
        /// of throwing.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();
        private EmailAttachmentOptions attachments = new EmailAttachmentOptions();
        /// <summary>
        /// Null unless loaded or set; WriteXml writes no EmailBodyToken element while it is null.
        /// </summary>
        private EmailBodyToken bodyToken;

        /// <summary>
        ///   Attachment options.
        /// </summary>
        public EmailAttachmentOptions Attachments
        {
            get
            {
                return this.attachments;
            }
        }

        /// <summary>
        ///   Email address(es) that the email will be sent to.
        /// </summary>
        public HashSet<string> ToAddresses
        {
            get
            {
                return this.toAddresses;
            }
        }

        /// <summary>
        ///   Email address(es) that will be Carbon Copied on the email being sent.
        /// </summary>
        public HashSet<string> CCAddresses
        {
            get
            {
                return this.ccAddresses;
            }
        }

        /// <summary>
        ///   Email address(es) that will be Blind Carbon Copied on the email being sent.
        /// </summary>
        public HashSet<string> BCCAddresses
        {
            get
            {
                return this.bccAddresses;
            }
        }

        /// <summary>
        ///   The email address that will appear in the From field when the email is received.
        /// </summary>
        public string FromAddress
        {
            get
            {
                return this.fromAddress;
            }

            set
            {
                this.fromAddress = value;
            }
        }

        /// <summary>
        ///   Email address that will appear in the Reply To field.
        /// </summary>
        public string ReplyTo
        {
            get
            {
                return this.replyTo;
            }

            set
            {
                this.replyTo = value;
            }
        }

        /// <summary>
        ///   The subject of the email.
        /// </summary>
        public string Subject
        {
            get
            {
                return this.subject;
            }
            set
            {
                this.subject = value;
            }     
        }

        /// <summary>
        ///   The option for the weight/importance of the message.
        /// </summary>
        public MailPriority Priority
        {
            get
            {
                return this.priority;
            }
            set
            {
                this.priority = value;
            }
        }

        /// <summary>
        /// The name of the email server used to send this message.
        /// </summary>
        public string EmailServerName
        {
            get
            {
                return this.emailServerName;
            }
            set
            {
                this.emailServerName = value;
            }
        }

        /// <summary>
        /// The ID of the email server used to send the message.
        /// </summary>
        public int EmailServerId
        {
            get
            {
                return this.emailServerId;
            }
            set
            {
                this.emailServerId = value;
            }
        }

        /// <summary>
        ///   The format of the body of the email.
        /// </summary>
        public EmailBodyFormat BodyFormat
        {
            get
            {
                return this.bodyFormat;
            }
            set
            {
                this.bodyFormat = value;
            }
        }

        /// <summary>
        ///   Flags set to indicate behavior of the email message creation and sending actions.
        /// </summary>
        public EmailTaskFlags Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }

        /// <summary>
        /// The options on how to handle delivery receipts. 
        /// </summary>
        public EmailDeliveryNotificationOption DeliveryReceipts
        {
            get
            {
                return this.deliveryReceipts;
            }
            set
            {
                this.deliveryReceipts = value;
            }
        }

        /// <summary>
        ///   The text that will be delivered in the body of the email.
        /// </summary>
        public string Body
        {
            get
            {
                return this.body;
            }
            set
            {
                this.body = value;
            }
        }

        /// <summary>
        /// Message properties that will be part of the message when it is sent.
        /// </summary>
        public Dictionary<string, string> Properties
        {
            get
            {
                return this.properties;
            }
        }

        /// <summary>
        /// The body token that will be used in the email body.
        /// </summary>
        public EmailBodyToken BodyToken
        {
            get
            {
                return this.bodyToken;
            }
            set
            {
                this.bodyToken = value;
            }
        }

        /// <summary>
        /// Provide the friendly name for the element name for the options xml.
        /// </summary>
        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        /// <summary>
        /// Writes the options xml.
        /// </summary>
        /// <param name="writer">The writer to use to write the options xml.</param>
        /// <param name="provider">Services provider for additional service to help with writing the xml.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The element order written here is the order ReadXml expects, since reading is
            // positional for most elements; any reordering or new element must be mirrored in
            // ReadXml.
            writer.WriteStartElement(XmlElementName);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(
                writer,
                "DeliveryReceipts",
                this.deliveryReceipts);

            // Empty collections still write an empty element, which ReadAddressCollection handles
            // through its IsEmptyElement check.
            WriteAddressCollection(writer, "To", this.toAddresses);
            WriteAddressCollection(writer, "CC", this.ccAddresses);
            WriteAddressCollection(writer, "BCC", this.bccAddresses);

            writer.WriteElementString("From", this.fromAddress);
            writer.WriteElementString("ReplyTo", this.replyTo);

            writer.WriteElementString("Subject", this.subject);
            Obnevio.Serialization.XmlUtility.WriteElementString(writer, "Priority", this.priority);
            writer.WriteElementString(
                "EmailServerName",
                this.emailServerName);
            Obnevio.Serialization.XmlUtility.WriteElementString(
                writer,
                "EmailServerId",
                this.emailServerId);

            Obnevio.Serialization.XmlUtility.WriteElementString(writer, "BodyFormat", this.bodyFormat);
            Obnevio.Serialization.XmlUtility.WriteElementString(writer, "Flags", this.flags);

            writer.WriteStartElement("Properties");
            foreach (KeyValuePair<string, string> addressValuePair in this.properties)
            {
                writer.WriteStartElement("Property");
                writer.WriteAttributeString("Key", addressValuePair.Key);
                writer.WriteString(addressValuePair.Value);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            writer.WriteElementString("Body", this.body);
            // Attachments are always written after Body, and the body token last, matching the
            // read order.
            this.attachments.WriteXml(writer, null);

            if (this.bodyToken != null)
            {
                this.bodyToken.WriteXml(writer, provider);
            }

            writer.WriteEndElement(); // EmailTaskOptions
        }

        /// <summary>
        /// Reads the xml into the options.
        /// </summary>
        /// <param name="reader">The reader containing the options xml.</param>
        /// <param name="version">The version of the options xml schema.</param>
        /// <param name="provider">Services provider for additional service to help with reading the xml.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the reader is not positioned on the options element nothing is read and the
            // current values stay unchanged.
            if (reader.Name == XmlElementName)
            {
                this.deliveryReceipts = Obnevio.Serialization.XmlUtility.GetAttributeAsEnum<EmailDeliveryNotificationOption>(
                    reader,
                    "DeliveryReceipts",
                    EmailDeliveryNotificationOption.None);
                // Moves past the start tag so the reader sits on the first child, the To element.
                reader.Read();

                ReadAddressCollection(reader, "To", this.toAddresses);
                ReadAddressCollection(reader, "CC", this.ccAddresses);
                ReadAddressCollection(reader, "BCC", this.bccAddresses);

                // From is read without a name check, so it must be the next element after BCC.
                this.fromAddress = reader.ReadElementContentAsString();
                // ReplyTo is optional on read, so xml without it still loads and replyTo keeps its
                // current value.
                if (reader.Name == "ReplyTo")
                {
                    this.replyTo = reader.ReadElementContentAsString();
                }

                // Subject, Priority, EmailServerName and EmailServerId are read strictly in this
                // order with no name checks; a missing element throws or shifts every later value.
                this.subject = reader.ReadElementContentAsString();
                this.priority = Obnevio.Serialization.XmlUtility.ReadElementContentAsEnum<MailPriority>(reader);
                this.emailServerName = reader.ReadElementContentAsString();
                this.emailServerId = reader.ReadElementContentAsInt();

                // BodyFormat has a named overload with Html as its default value.
                this.bodyFormat = Obnevio.Serialization.XmlUtility.ReadElementContentAsEnum<EmailBodyFormat>(
                    reader,
                    "BodyFormat",
                    EmailBodyFormat.Html);
                this.flags = Obnevio.Serialization.XmlUtility.ReadElementContentAsEnum<EmailTaskFlags>(reader);

                if (reader.Name == "Properties")
                {
                    // The empty flag must be captured before Read, because after Read the reader
                    // is on the next node.
                    bool isEmptyElement = reader.IsEmptyElement;
                    // Properties are cleared only when the Properties element is present;
                    // otherwise previous entries remain.
                    this.properties.Clear();

                    reader.Read();
                    if (!isEmptyElement)
                    {
                        // read properties
                        do
                        {
                            // The Key attribute is taken before ReadElementContentAsString moves
                            // the reader past the element.
                            string key = reader.GetAttribute("Key");
                            string value = reader.ReadElementContentAsString();
                            this.properties[key] = value;
                        } 
                        while (reader.Name != "Properties");
                        reader.ReadEndElement();
                    }
                }

                this.body = reader.ReadElementContentAsString();
                this.attachments.ReadXml(reader, null, null);
                // The body token is optional on read; when absent the existing bodyToken is kept.
                if (reader.Name == "EmailBodyToken")
                {
                    this.bodyToken = new EmailBodyToken();
                    this.bodyToken.ReadXml(reader, version, provider);
                }

                // Consumes the EmailTaskOptions end tag so the caller's reader is positioned after
                // the options.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Check if the current email task option contain the flag.
        /// </summary>
        /// <param name="flag">The flag to check.</param>
        /// <returns>true if the flag is set.</returns>
        public bool HasFlag(EmailTaskFlags flag)
        {
            // True only when every bit in flag is set; a zero flag always returns true.
            return (this.flags & flag) == flag;
        }

        private static void WriteAddressCollection(XmlWriter writer, string element, IEnumerable<string> collection)
        {
            writer.WriteStartElement(element);
            foreach (string address in collection)
            {
                writer.WriteElementString("Add", address);
            }

            writer.WriteEndElement();
        }

        private static void ReadAddressCollection(XmlReader reader, string element, ICollection<string> collection)
        {
            // The collection is cleared even when the element is missing, so a missing list loads
            // as empty.
            collection.Clear();
            if (reader.Name == element)
            {
                bool isEmptyElement = reader.IsEmptyElement;
                reader.Read();
                if (!isEmptyElement)
                {
                    // read addresses
                    do
                    {
                        // Each child element is read in turn without checking its name, so every
                        // child counts as an address.
                        collection.Add(reader.ReadElementContentAsString());
                    } while (reader.Name != element);
                    reader.ReadEndElement();
                }
            }
        }
    }
}
