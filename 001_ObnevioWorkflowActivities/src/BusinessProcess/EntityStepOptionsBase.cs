/*
 * Groups the due-date, reporting and instruction settings common to entity step options.
 * Subclasses get protected helpers to deep-copy, compare and serialize these settings.
 * EntityStepProxyOptions adds a participant collection and wires the helpers into ICloneable and
 * ILfSerializable. Inside the EntityStepOptions element, children go in a fixed order: due date,
 * reporting, instructions, then participants. On reading, the instructions element is optional, so
 * XML without it loads with the existing instructions.
 */
using System;
using Obnevio.Serialization;
using System.Xml;
using System.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.BusinessProcess;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [Serializable]
    [PrimitiveSerializable]
    public abstract class EntityStepOptionsBase
    {
        EntityStepReportingOptions reportingOptions = new EntityStepReportingOptions();
        DueDateOptions dueDate = new DueDateOptions();
        EntityStepIntructionOptions instructions = new EntityStepIntructionOptions();

        public EntityStepOptionsBase()
        {
        }

        /// <summary>
        /// Copy constructor: clones each of the three parts instead of sharing the source's option
        /// objects.
        /// </summary>
        public EntityStepOptionsBase(EntityStepOptionsBase options)
        {
            this.dueDate = options.dueDate.Clone();
            this.reportingOptions = options.reportingOptions.Clone();
            this.instructions = options.instructions.Clone();
        }

        #region Public Properties

        public DueDateOptions DueDate
        {
            get { return dueDate; }
            set { dueDate = value; }
        }

        public EntityStepIntructionOptions Instructions
        {
            get { return instructions; }
            set { instructions = value; }
        }

        public EntityStepReportingOptions ReportingOptions
        {
            get { return reportingOptions; }
            set { reportingOptions = value; }
        }

        #endregion

        #region Public Methods

        protected virtual EntityStepOptionsBase BaseClone()
        {
            // MemberwiseClone keeps the runtime type, so a subclass calling this gets an instance
            // of its own type, and EntityStepProxyOptions.Clone relies on that when it casts. The
            // three option objects are then replaced by clones so the copy does not share them.
            EntityStepOptionsBase clone = (EntityStepOptionsBase)this.MemberwiseClone();
            clone.dueDate = this.dueDate.Clone();
            clone.reportingOptions = this.reportingOptions.Clone();
            clone.instructions = this.instructions.Clone();
            return clone;
        }

        /// <summary>
        /// Compares each part through that part's own Equals method; other must not be null.
        /// </summary>
        protected virtual bool BaseEquals(EntityStepOptionsBase other)
        {
            return this.dueDate.Equals(other.dueDate)
                        && this.reportingOptions.Equals(other.reportingOptions)
                        && this.instructions.Equals(other.instructions);
        }

        /// <summary>
        /// Reads nothing here. The hook runs while the reader is still on the start element, so a
        /// subclass can read attributes before the content is entered.
        /// </summary>
        protected virtual void BaseReadXmlAttributes(XmlReader reader, Version version, IServiceProvider provider)
        {}

        protected virtual void BaseReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The due date and reporting elements must come in this order. The instructions
            // element is read only when the reader is on it; otherwise the current instructions
            // stay unchanged.
            this.dueDate.ReadXml(reader, version, provider);
            this.reportingOptions.ReadXml(reader, version, provider);
            if (reader.Name == EntityStepIntructionOptions.XmlElementName)
                this.instructions.ReadXml(reader, version, provider);
        }

        protected virtual void BaseWriteXmlAttributes(XmlWriter writer, IServiceProvider provider)
        {}

        /// <summary>
        /// Writes in the same order the read side expects; instructions are always written.
        /// </summary>
        protected virtual void BaseWriteXmlElements(XmlWriter writer, IServiceProvider provider)
        {
            this.dueDate.WriteXml(writer, provider);
            this.reportingOptions.WriteXml(writer, provider);
            this.instructions.WriteXml(writer, provider);
        }

        #endregion
    }

    [Serializable]
    [PrimitiveSerializable]
    public class EntityStepProxyOptions : EntityStepOptionsBase, ICloneable, ILfSerializable
    {
        #region Constants
        public const string XmlElementName = "EntityStepOptions";
        #endregion // Constants

        #region Fields
        /// <summary>
        /// Starts as an empty collection, so a new options object has no participants.
        /// </summary>
        BusinessProcessParticipantProxyCollection participants = new BusinessProcessParticipantProxyCollection();
        #endregion // Fields

        #region Constructors
        public EntityStepProxyOptions()
            : base()
        {}
        #endregion // Constructors

        #region Properties
        public BusinessProcessParticipantProxyCollection Participants
        {
            get { return participants; }
            set { participants = value; }
        }
        #endregion // Properties

        #region Methods

        public EntityStepProxyOptions Clone()
        {
            // The cast holds because MemberwiseClone in BaseClone keeps the runtime type. The
            // participants are then cloned so the copy does not share the collection.
            EntityStepProxyOptions clone = (EntityStepProxyOptions)base.BaseClone();
            clone.Participants = participants.Clone();
            return clone;
        }
        
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public bool Equals(EntityStepProxyOptions other)
        {
            // The bitwise &= still evaluates the participant comparison when the base parts
            // already differ. The result is true only when all four parts match.
            bool result = base.BaseEquals(other);
            result &= this.participants.Equals(other.participants);
            return result;
        }

        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes are read before ReadStartElement, because that call moves the reader
                // past the start element and its attributes.
                BaseReadXmlAttributes(reader, version, provider);
                reader.ReadStartElement(XmlElementName);
                BaseReadXmlElements(reader, version, provider);
                // Participants are read last, after the optional instructions element, matching
                // the order WriteXml uses.
                participants.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            BaseWriteXmlAttributes(writer, provider);
            BaseWriteXmlElements(writer, provider);
            participants.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
        #endregion // Methods
    }
}
