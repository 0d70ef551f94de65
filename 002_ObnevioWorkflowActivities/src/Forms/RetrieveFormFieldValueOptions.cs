/*
 * Holds the activity's settings: the web service id, the submission and instance to read, the
 * fields to retrieve, and whether fields use formatted attribute names. It is stored as one XML
 * element with two attributes, followed by the submission options and the field list. ReadXml
 * reads them back in that same order and then pushes the flag onto every field. Clone copies the
 * two nested option objects, so a caller can change ids on the copy alone. Equals compares all
 * four values.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Forms
{
    /// <summary>
    /// Defines the options used by the RetrieveFormFieldValue activity.
    /// </summary>
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    [PrimitiveSerializable]
    [Serializable]
    public class RetrieveFormFieldValueOptions : ICloneable, ILfSerializable, IEquatable<RetrieveFormFieldValueOptions>
    {
        /// <summary>
        /// These element and attribute names are the persisted XML format; renaming one stops
        /// existing markup from loading.
        /// </summary>
        public const string XmlElementName = "RetrieveFormFieldValueOptions";
        public const string XmlAttributeWebServiceId = "Id";
        public const string XmlAttributeUseFormattedAttributeName = "OPT123332";

        /// <summary>
        /// Constructor that sets the default values.
        /// </summary>
        public RetrieveFormFieldValueOptions()
        {
            // A new object points at the empty Guid as web service id and uses formatted attribute
            // names. ReadXml instead defaults the flag to false when the attribute is absent.
            this.submissionsOptions = new ObnevioFormSubmissionOptions();
            this.formFields = new ObnevioFormFieldOptions();

            Guid emptyGuid = Guid.Empty;
            this.webServiceId = emptyGuid.ToString();
            this.useFormattedAttributeName = true;
        }

        private ObnevioFormSubmissionOptions submissionsOptions;
        private ObnevioFormFieldOptions formFields;
        private String webServiceId;
        private bool useFormattedAttributeName;

        public bool UseFormattedAttributeName
        {
            get { return useFormattedAttributeName; }
            set { useFormattedAttributeName = value; }
        }

        public ObnevioFormSubmissionOptions SubmissionOptions
        {
            get { return submissionsOptions; }
            set { submissionsOptions = value; }
        }

        /// <summary>
        /// Gets or sets the id of the selected web service.
        /// </summary>
        public String WebServiceId
        {
            get { return webServiceId; }
            set { webServiceId = value; }
        }

        /// <summary>
        /// Gets or sets the selected form fields to retrieve values from.
        /// </summary>
        public ObnevioFormFieldOptions Fields
        {
            get { return formFields; }
            set { formFields = value; }
        }

        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        /// <returns>The clone object.</returns>
        public RetrieveFormFieldValueOptions Clone()
        {
            // MemberwiseClone covers the string and bool; the nested options are cloned
            // separately, so the copy shares neither object with this one.
            RetrieveFormFieldValueOptions r = (RetrieveFormFieldValueOptions)this.MemberwiseClone();
            r.submissionsOptions = this.submissionsOptions.Clone();
            r.formFields = this.formFields.Clone();
            return r;
        }

        #region ILfSerializable Members
        /// <summary>
        /// The untyped interface clone returns the same deep copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be on this element. Attributes are read before ReadStartElement,
            // because that call moves past the start tag. A missing Id attribute leaves the id
            // null.
            if (reader.Name == XmlElementName)
            {
                this.webServiceId = reader.GetAttribute(XmlAttributeWebServiceId);
                this.useFormattedAttributeName = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUseFormattedAttributeName, false);
                reader.ReadStartElement(XmlElementName);
                // Nested options must be read in the order WriteXml writes them: submission
                // options, then fields.
                this.submissionsOptions.ReadXml(reader, version, provider);
                this.formFields.ReadXml(reader, version, provider);
                // Runs after the fields load, so the element-level flag overrides any flag stored
                // per field.
                SyncFieldProperties();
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
            writer.WriteAttributeString(XmlAttributeWebServiceId, this.WebServiceId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeUseFormattedAttributeName, this.UseFormattedAttributeName);
            this.submissionsOptions.WriteXml(writer, provider);
            formFields.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Indicates whether this object is equivalent to <paramref name="other"/>.
        /// </summary>
        /// <param name="other">A RetrieveFormFieldValueOptions object to compare with this instance.</param>
        /// <returns><c>true</c>: equal</returns>
        public bool Equals(RetrieveFormFieldValueOptions other)
        {
            // Strings compare ordinally; the nested options and field list use their own Equals.
            return other != null
                && String.Equals(this.webServiceId, other.webServiceId)
                && this.submissionsOptions.Equals(other.submissionsOptions)
                && this.useFormattedAttributeName.Equals(other.useFormattedAttributeName)
                && this.formFields.Equals(other.formFields);
        }
        /// <summary>
        /// Setting UseFormattedAttributeName does not reach the fields on its own; this copies the
        /// flag onto each field, and ReadXml calls it after loading.
        /// </summary>
        public void SyncFieldProperties()
        {
            this.formFields.ForEach(f => f.UseFormattedAttributeName = useFormattedAttributeName);
        }
        #endregion
    }
}
