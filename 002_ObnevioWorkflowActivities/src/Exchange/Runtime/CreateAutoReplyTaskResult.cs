using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.Exchange.Runtime
{
    /// <summary>The results of the create automatic reply activity.</summary>
    [PrimitiveSerializable]
    [Serializable]
    [MemberwiseSerializable]
    public class CreateAutoReplyTaskResult : ILfSerializable, ICloneable
    {
        const string XmlElementName = "AutoReplyResult";
        const string XmlAttributeStartDate = "StartDateTime";
        const string XmlAttributeEndDate = "EndDateTime";
        /// <summary>
        /// This attribute name is part of the stored XML format, and ReadXml uses the same
        /// constant. Changing its spelling would stop existing data from being read.
        /// </summary>
        const string XmlAttributeStmpAddress = "StmpAddress";
        const string XmlElementInternal = "InternalMessage";
        const string XmlElementExternal = "ExternalMessage";
        private DateTime startDateTime;
        private DateTime endDateTime;
        private string internalReply;
        private string externalReply;
        private string smtpAddress;

        /// <summary>Initializes a new instance of the <see cref="CreateAutoReplyTaskResult" /> class.</summary>
        public CreateAutoReplyTaskResult()
        {
            // DateTime.MinValue means "no time"; ProcessResults skips publishing a token for
            // either field left at this value.
            startDateTime = DateTime.MinValue;
            endDateTime = DateTime.MinValue;
            internalReply = null;
            externalReply = null;
            smtpAddress = null;
        }

        /// <summary>Gets or sets the start time of the auto reply settings.</summary>
        public DateTime StartDateTime { get { return startDateTime; } set { startDateTime = value; } }

        /// <summary>Gets or sets the end time of the auto reply settings.</summary>
        public DateTime EndDateTime { get { return endDateTime; } set { endDateTime = value; } }

        /// <summary>Gets or sets the internal auto reply option.</summary>
        public string InternalReply { get { return internalReply; } set { internalReply = value; } }

        /// <summary>Gets or sets the external auto reply option.</summary>
        public string ExternalReply { get { return externalReply; } set { externalReply = value; } }

        /// <summary>Gets or sets the smtp address/username associated with the auto reply settings.</summary>
        public string SmtpAddress { get { return smtpAddress; } set { smtpAddress = value; } }

        /// <summary>
        /// The explicit implementation lets the public Clone return the typed result.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>Creates a shallow copy of this instance.</summary>
        public CreateAutoReplyTaskResult Clone()
        {
            // All fields are value types or strings, and strings are immutable, so the shallow
            // copy shares no mutable state with the original.
            return (CreateAutoReplyTaskResult)MemberwiseClone();
        }

        /// <summary>Deserializes and load this object from XML.</summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                StartDateTime = reader.GetAttributeAsInvariantDateTime(XmlAttributeStartDate);
                EndDateTime = reader.GetAttributeAsInvariantDateTime(XmlAttributeEndDate);
                // A missing address attribute yields an empty string, which ProcessResults treats
                // as no address.
                SmtpAddress = reader.GetAttributeAsString(XmlAttributeStmpAddress, string.Empty);
                // This moves past the start element onto the first child, where the optional
                // messages are expected.
                reader.Read();
                // Each message is optional on read, but it is only recognised in this order,
                // internal before external, matching WriteXml.
                if(reader.Name == XmlElementInternal)
                    InternalReply = reader.ReadElementString(XmlElementInternal);
                if(reader.Name == XmlElementExternal)
                    ExternalReply = reader.ReadElementString(XmlElementExternal);
                // This consumes the AutoReplyResult closing tag, so the reader ends positioned
                // after this element.
                reader.ReadEndElement();
            }
            else
                reader.ThrowUnexpectedElementError(XmlElementName);
        }

        /// <summary>Serialize the object into XML.</summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteAttributeString(XmlAttributeStartDate, StartDateTime);
            writer.WriteAttributeString(XmlAttributeEndDate, EndDateTime);
            writer.WriteAttributeString(XmlAttributeStmpAddress, SmtpAddress);
            writer.WriteElementString(XmlElementInternal, InternalReply);
            writer.WriteElementString(XmlElementExternal, ExternalReply);

            writer.WriteEndElement();
        }
    }
}
