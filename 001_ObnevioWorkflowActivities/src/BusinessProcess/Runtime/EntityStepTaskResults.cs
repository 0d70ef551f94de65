using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow.Activities.LookupUser.Runtime;


namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    [Serializable]
    public sealed class EntityStepTaskResults : ILfSerializable
    {
        /// <summary>
        /// The XML element name
        /// </summary>
        public const string XmlElementName = "EntityStepTaskResults";
        /// <summary>
        /// The XML element step id
        /// </summary>
        public const string XmlElementStepId = "StepId";
        /// <summary>
        /// The XML element start time
        /// </summary>
        public const string XmlElementStartTime = "StartTime";
        /// <summary>
        /// The XML element end time
        /// </summary>
        public const string XmlElementEndTime = "EndTime";
        /// <summary>
        /// The XML element participants
        /// </summary>
        public const string XmlElementParticipants = "Participants";
        /// <summary>
        /// The XML element participant
        /// </summary>
        public const string XmlElementParticipant = "Participant";
        /// <summary>
        /// The XML attribute role
        /// </summary>
        public const string XmlAttributeRole = "Role";

        long stepId = 0;
        DateTime startTime;
        /// <summary>
        /// MinValue is the default end time for a step with none recorded.
        /// </summary>
        DateTime endTime = DateTime.MinValue;
        /// <summary>
        /// Gets or sets the step id.
        /// </summary>
        /// <value>The step id.</value>
        public long StepId
        {
            get { return stepId; }
            set { stepId = value; }
        }
        /// <summary>
        /// Keys are role names; a null value stands for a role with no trustee and is written as an
        /// empty Participant.
        /// </summary>
        Dictionary<string, LookupUser.Runtime.LookupTrustee> trustees = new Dictionary<string, LookupUser.Runtime.LookupTrustee>();
        /// <summary>
        /// Gets or sets the trustees.
        /// </summary>
        /// <value>The trustees.</value>
        public Dictionary<string, LookupUser.Runtime.LookupTrustee> Trustees
        {
            get { return trustees; }
            set { trustees = value; }
        }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        /// <value>The end time.</value>
        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        /// <summary>
        /// Read into the object from xml reader
        /// </summary>
        /// <param name="reader">xml reader</param>
        /// <param name="version">version, reserved for backward compatibility checking, not finished</param>
        /// <param name="provider">provider</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                stepId = reader.ReadElementContentAsLong();
                // Start and end times are required and read by position before the optional
                // Participants.
                startTime = reader.ReadElementContentAsUTCDateTime();
                endTime = reader.ReadElementContentAsUTCDateTime();

                if (reader.Name == XmlElementParticipants)
                {
                    // The empty flag is taken before Read; an empty Participants has no end tag to
                    // consume.
                    bool empty = reader.IsEmptyElement;
                    reader.Read(); // remove participants
                    if (!empty)
                    {
                        do
                        {
                            // The role attribute is read before the reader moves off the
                            // Participant start tag.
                            string role = reader.GetAttribute(XmlAttributeRole);
                            bool pEmpty = reader.IsEmptyElement;
                            if (!pEmpty)
                            {
                                LookupTrustee lt = new LookupTrustee();
                                reader.ReadStartElement(XmlElementParticipant); // remove participant
                                lt.ReadXml(reader, version, provider);
                                reader.ReadEndElement(); // remove participant

                                // A repeated role overwrites the earlier entry.
                                trustees[role] = lt;
                            }
                            else
                            {
                                trustees[role] = null;
                                // An empty Participant keeps its role with a null trustee,
                                // matching how WriteXml writes a null value.
                                reader.ReadEmptyElement(null);
                            }
                        }
                        while (reader.Name != XmlElementParticipants && reader.NodeType != XmlNodeType.None);

                        reader.ReadEndElement(); // remove participants list
                    }
                }

                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Write this object to xml writer
        /// </summary>
        /// <param name="writer">xml writer</param>
        /// <param name="provider">provider</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString(XmlElementStepId, stepId);
            writer.WriteElementString(XmlElementStartTime, startTime);
            writer.WriteElementString(XmlElementEndTime, endTime);
            // Participants is always written, even with no trustees, so readers see an empty
            // element.
            writer.WriteStartElement(XmlElementParticipants);
            foreach (KeyValuePair<string, LookupUser.Runtime.LookupTrustee> p in trustees)
            {
                writer.WriteStartElement(XmlElementParticipant);
                writer.WriteAttributeString(XmlAttributeRole, p.Key);
                if (p.Value != null)
                {
                    p.Value.WriteXml(writer, provider);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
