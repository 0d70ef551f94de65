/*
 * Holds the runtime options of an entity step: the settings kept by EntityStepOptionsBase plus a
 * collection of business process participants. Clone gives each copy its own participant
 * collection, and Equals compares the base settings and then the participants. WriteXml emits one
 * EntityStepOptions element with the base attributes, then the base child elements, then the
 * participants, and ReadXml must consume them in that same order.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Runtime options of a business process entity step activity
    /// </summary>
    [Serializable]
    [PrimitiveSerializableAttribute]
    public class EntityStepActivityOptions : EntityStepOptionsBase, ICloneable, ILfSerializable
    {
        public const string XmlElementName = "EntityStepOptions";

        private BusinessProcessParticipantCollection participants = new BusinessProcessParticipantCollection();

        /// <summary>
        /// Initializes a new instance of the EntityStepActivityOptions class.
        /// </summary>
        public EntityStepActivityOptions() { }

        /// <summary>
        /// Copies the proxy's settings through the base constructor; the participants start as an
        /// empty collection and are not filled from the proxy here.
        /// </summary>
        public EntityStepActivityOptions(EntityStepProxyOptions proxyOptions)
            : base(proxyOptions)
        {

        }

        /// <summary>
        /// Gets or sets the list of Business Process Participants that are associated with an entity step activity
        /// </summary>
        public BusinessProcessParticipantCollection Participants
        {
            get { return this.participants; }
            set { this.participants = value; }
        }

        /// <summary>
        /// Clone this EntityStepActivityOptions object
        /// </summary>
        public EntityStepActivityOptions Clone()
        {
            // MemberwiseClone also copies the base class fields, but it leaves the participants
            // reference shared with the original.
            EntityStepActivityOptions options = (EntityStepActivityOptions)this.MemberwiseClone();
            // Replacing the collection with its own clone means adding or removing participants on
            // the copy does not change the original.
            options.participants = this.participants.Clone();
            return options;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        public bool Equals(EntityStepActivityOptions other)
        {
            return this.BaseEquals(other)
                && this.participants.Equals(other.participants);
        }

        #region ILfSerializable Members
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be positioned on the EntityStepOptions start tag; any other element
            // raises an error through XmlUtility.
            if (reader.Name == XmlElementName)
            {
                // Attributes are read first because ReadStartElement moves the reader past the
                // start tag and its attributes.
                this.BaseReadXmlAttributes(reader, version, provider);
                reader.ReadStartElement(XmlElementName);
                this.BaseReadXmlElements(reader, version, provider);
                this.participants.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Attributes have to be written before any child element, and the base elements come
            // before the participants so that ReadXml finds them in order.
            BaseWriteXmlAttributes(writer, provider);
            BaseWriteXmlElements(writer, provider);
            this.participants.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
        #endregion
    }
}
