using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Forms;

namespace Obnevio.Workflow.Activities.Forms
{
    /// <summary>
    /// Options used to specify a form submission.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class ObnevioFormSubmissionOptions : ICloneable, ILfSerializable
    {
        public const string XmlElementName = "SubmissionOptions";
        public const string XmlAttributeSubmissionId = "SubmissionId";
        public const string XmlAttributeUseStarting = "UseStarting";
        public const string XmlAttributeInstanceId = "InstanceId";
        public const string XmlAttributeUseStartingInstance = "UseStartingInstance";

        private string submissionId;
        private string instanceId;
        /// <summary>
        /// Both flags default to true, so a new object uses the starting submission and the
        /// starting instance until told otherwise.
        /// </summary>
        private bool useStartingSubmissionId = true;
        private bool useStartingInstanceId = true;

        /// <summary>
        /// Gets or set value specifying form instance to update.
        /// </summary>
        public string InstanceId
        {
            get
            {
                return instanceId;
            }
            set
            {
                instanceId = value;
            }
        }
        public bool UseStartingInstanceId
        {
            get
            {
                return this.useStartingInstanceId;
            }
            set
            {
                this.useStartingInstanceId = value;
            }
        }

        /// <summary>
        /// Gets or set value specifying submission id to update.
        /// </summary>
        public string SubmissionId
        {
            get
            {
                return this.submissionId;
            }
            set
            {
                this.submissionId = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the submission id will be taken from the starting submission.
        /// </summary>
        public bool UseStartingSubmissionId
        {
            get { return this.useStartingSubmissionId; }
            set { this.useStartingSubmissionId = value; }
        }

        public bool Equals(ObnevioFormSubmissionOptions other)
        {
            // A null other throws, and the ids are compared ordinally and case-sensitively.
            return string.Equals(this.submissionId, other.submissionId) &&
                this.useStartingSubmissionId == other.useStartingSubmissionId &&
                this.useStartingInstanceId == other.useStartingInstanceId &&
                string.Equals(this.instanceId, other.instanceId);
        }

        /// <summary>
        /// Creates a copy of an options object.
        /// </summary>
        /// <returns>The copy of the object.</returns>
        public ObnevioFormSubmissionOptions Clone()
        {
            return (ObnevioFormSubmissionOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>Implements readXml for this type. </summary>
        /// <param name="reader"><see cref="XmlReader"/> to de-serialize from.</param>
        /// <param name="version">The <see cref="Version"/> of the object being read in ReadXml and upgraded in UpgradeXml</param>
        /// <param name="provider">An <see cref="IServiceProvider"/> to provide context.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.submissionId = reader.GetAttribute(XmlAttributeSubmissionId);
                // Unlike the instance flag, this read passes no default, so a missing UseStarting
                // attribute depends on the helper's own default.
                this.useStartingSubmissionId = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUseStarting);
                this.instanceId = reader.GetAttribute(XmlAttributeInstanceId);
                // Passing true keeps a missing UseStartingInstance attribute in line with the
                // field's default of true.
                this.useStartingInstanceId = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUseStartingInstance, true);
                // Here the element name is passed to the helper, unlike the process reference
                // reader, which passes null.
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
                return;
            }

            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
        }

        /// <summary>Implements WriteXml for this type.</summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to serialize to.</param>
        /// <param name="provider">An <see cref="IServiceProvider"/> to provide context.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The order of attributes does not affect reading, because ReadXml looks each one up
            // by name.
            XmlUtility.WriteAttributeString(writer, XmlAttributeUseStarting, this.useStartingSubmissionId);
            writer.WriteAttributeString(XmlAttributeSubmissionId, this.submissionId);
            writer.WriteAttributeString(XmlAttributeInstanceId, this.instanceId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeUseStartingInstance, this.useStartingInstanceId);
            writer.WriteEndElement();
        }
    }
}
