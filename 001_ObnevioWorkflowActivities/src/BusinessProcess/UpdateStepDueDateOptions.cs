using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Represents options for the <see cref="UpdateStepDueDateActivityProxy"/>.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class UpdateStepDueDateOptions : ILfSerializable, ICloneable, IEquatable<UpdateStepDueDateOptions>
    {
        /// <summary>
        /// The XML element wrapper.
        /// </summary>
        public const string XmlElementName = "UpdateDueDateOptions";

        private DueDateOptions dueDate = new DueDateOptions();

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateStepDueDateOptions"/> class.
        /// </summary>
        public UpdateStepDueDateOptions()
            : base()
        {
            // A new options object has its due date enabled, so a newly added activity sets a due
            // date by default.
            dueDate.Enabled = true;
        }

        /// <summary>
        /// Gets or sets the due date options.
        /// </summary>
        public DueDateOptions DueDate
        {
            get
            {
                return dueDate;
            }
            set
            {
                dueDate = value;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="UpdateStepDueDateOptions"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="UpdateStepDueDateOptions"/> to compare with this instance.</param>
        /// <returns>Returns a value indicating whether this instance is equal to the specified <see cref="UpdateStepDueDateOptions"/>.</returns>
        public bool Equals(UpdateStepDueDateOptions other)
        {
            // Equality depends only on the due date options, delegating to DueDateOptions.Equals.
            return other != null && dueDate.Equals(other.dueDate);
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Returns a clone of this instance.</returns>
        public UpdateStepDueDateOptions Clone()
        {
            UpdateStepDueDateOptions cloned = (UpdateStepDueDateOptions)this.MemberwiseClone();
            // MemberwiseClone would share the DueDateOptions object, so it is cloned to keep the
            // copy independent.
            cloned.dueDate = dueDate.Clone();

            return cloned;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #region ILfSerializable Members

        /// <summary>
        /// Loads this instance from the specified reader.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader"/> used to read the instance's state.</param>
        /// <param name="version">The version of the serialization model the object was written with.</param>
        /// <param name="provider">the provider used to help obtain any arguments or services necessary to deserialize the object.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, System.IServiceProvider provider)
        {
            // The reader must be on the wrapper element; any other element raises the
            // unexpected-element error instead of being skipped.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                dueDate.ReadXml(reader, version, provider);
                reader.ReadEndElement();
                return;
            }

            Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        /// <summary>
        /// Saves this instance to the specified writer.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> used to write out the instance's state.</param>
        /// <param name="provider">The provider used to help obtain any arguments or services necessary to serialize the object.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            // The wrapper element name must match the one ReadXml expects, or saved options cannot
            // be loaded.
            writer.WriteStartElement(XmlElementName);
            dueDate.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion
    }
}
