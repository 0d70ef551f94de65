using System;
using System.Workflow.ComponentModel.Design;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Options for an entity step that have to do with Due Dates
    /// </summary>
    [Serializable]
    [PrimitiveSerializableAttribute]
    [EntityStepDueDateSummaryAttribute]
    public class DueDateOptions : ICloneable, ILfSerializable
    {
        public const string XmlElementName = "DueDate";
        public const string XmlAttributeEnabled = "Enabled";

        private bool enabled;
        private Obnevio.Workflow.ComponentModel.DurationInformation dueDate = new Obnevio.Workflow.ComponentModel.DurationInformation();

        /// <summary>
        /// Initializes a new instance of the DueDateOptions class.
        /// </summary>
        public DueDateOptions() { }

        /// <summary>
        /// Gets or sets whether or not a due date is specified
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        /// <summary>
        /// Gets or sets the duration after which an entity step is due
        /// </summary>
        public Obnevio.Workflow.ComponentModel.DurationInformation DueDate
        {
            get { return this.dueDate; }
            set { this.dueDate = value; }
        }

        /// <summary>
        /// Clone this DueDateOptions object
        /// </summary>
        public DueDateOptions Clone()
        {
            // MemberwiseClone copies the flag, then dueDate is cloned separately so the copy does
            // not share the duration object with the original.
            DueDateOptions options = (DueDateOptions)this.MemberwiseClone();
            options.dueDate = this.dueDate.Clone();
            return options;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        /// <summary>
        /// Passing null throws a NullReferenceException; this does not override object.Equals.
        /// </summary>
        public bool Equals(DueDateOptions other)
        {
            return
                this.enabled == other.enabled &&
                this.dueDate.Equals(other.dueDate);
        }

        #region ILfSerializable Members
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already be positioned on the DueDate element; any other element
            // throws.
            if (reader.Name == XmlElementName)
            {
                // The attribute has to be read before ReadStartElement moves the reader past the
                // element's attributes.
                this.enabled = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeEnabled);
                reader.ReadStartElement(XmlElementName);
                this.dueDate.ReadXml(reader, version, provider);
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
            // Must mirror the order in ReadXml, with the Enabled attribute first and then the
            // duration element.
            XmlUtility.WriteAttributeString(writer, XmlAttributeEnabled, this.enabled);
            this.dueDate.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
        #endregion
    }
}
