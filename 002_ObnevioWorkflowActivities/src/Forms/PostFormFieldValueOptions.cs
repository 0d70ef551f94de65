using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects;
using System;
using System.ComponentModel.Design.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.Forms
{
    /// <summary>
    /// Contains the options used in a PostFormFieldValue activity.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(System.Workflow.ComponentModel.Serialization.WorkflowMarkupSerializer))]
    public class PostFormFieldValueOptions : ICloneable, ILfSerializable, IEquatable<PostFormFieldValueOptions>
    {
        /// <summary>
        /// The element name of this set of properties.
        /// </summary>
        public const string XmlElementName = "PostFormFieldValueOptions";
        /// <summary>
        /// Attribute names used in the XML form. Changing them breaks reading saved workflows.
        /// </summary>
        public const string XmlAttributeWebServiceId = "Id";
        public const string XmlAttributeUseWorkflowAccount = "UseWorkflowAccount";

        private ObnevioFormFieldOptions formFields;
        private AdvancedSubmissionOption advancedSubmissionOption;
        private string webServiceId;
        private bool useWorkflowAccount;

        /// <summary>
        /// Creates a new instance of the PostFormFieldValueOptions with default values.
        /// </summary>
        public PostFormFieldValueOptions()
        {
            formFields = new ObnevioFormFieldOptions();
            advancedSubmissionOption = new AdvancedSubmissionOption();
            // Until a service is chosen, the id is the empty Guid in string form.
            webServiceId = Guid.Empty.ToString();
            useWorkflowAccount = true;
        }

        /// <summary>
        /// Defines if the Post Form Field Activity should use the Workflow ServiceUser credentials or the user credentials.
        /// Default value is true.
        /// </summary>
        public bool UseWorkflowAccount
        {
            get
            {
                return useWorkflowAccount;
            }
            set
            {
                useWorkflowAccount = value;
            }
        }

        /// <summary>
        /// Gets or sets selection of how to apply advanced submission during PostFormFieldValue Activity. See <see cref="AdvancedSubmissionOption"/> for more details.
        /// </summary>
        public AdvancedSubmissionOption AdvancedQuery
        {
            get
            {
                return advancedSubmissionOption;
            }
            set
            {
                advancedSubmissionOption = value;
            }
        }

        /// <summary>
        /// Gets or sets the unique identifier for the WebService that will be used during the PostFormFieldValue activity.
        /// </summary>
        public string WebServiceId
        {
            get
            {
                return webServiceId;
            }
            set
            {
                webServiceId = value;
            }
        }

        /// <summary>
        /// Gets or sets the form field information used during the PostFormFieldValue activity.
        /// </summary>
        public ObnevioFormFieldOptions Fields
        {
            get
            {
                return formFields;
            }
            set
            {
                formFields = value;
            }
        }

        /// <summary>
        /// Gets or sets the form information selected from the WebService used during the PostFormFieldValue activity. This setting is taken from <see cref="Fields"/>.
        /// </summary>
        public ObnevioFormBusinessProcessReferenceOptions Form
        {
            get
            {
                return formFields.Form;
            }
            set
            {
                formFields.Form = value;
            }
        }

        /// <summary>
        /// Returns a new copy of these options.
        /// </summary>
        public PostFormFieldValueOptions Clone()
        {
            // The memberwise copy shares the reference members, so the two mutable members are
            // cloned separately to avoid sharing them with the original.
            var clone = (PostFormFieldValueOptions)this.MemberwiseClone();
            clone.formFields = formFields.Clone();
            clone.advancedSubmissionOption = advancedSubmissionOption.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Reads an XML representation of these options.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.webServiceId = reader.GetAttribute(XmlAttributeWebServiceId);
                // When the attribute is absent, it defaults to true, which matches the
                // constructor.
                this.useWorkflowAccount = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUseWorkflowAccount, true);
                reader.ReadStartElement(XmlElementName);
                // The child elements are read in the same order WriteXml writes them: fields
                // first, then advanced submission. Reordering either method breaks round trips.
                formFields.ReadXml(reader, version, provider);
                advancedSubmissionOption.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes an XML representation of these options.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The id is written as it is. After ReadXml, it is null if the attribute was absent.
            writer.WriteAttributeString(XmlAttributeWebServiceId, this.WebServiceId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeUseWorkflowAccount, useWorkflowAccount);
            formFields.WriteXml(writer, provider);
            advancedSubmissionOption.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        public bool Equals(PostFormFieldValueOptions other)
        {
            // A null other throws here. webServiceId is compared with ordinal, case-sensitive
            // string equality.
            return string.Equals(webServiceId, other.webServiceId) &&
                formFields.Equals(other.formFields) &&
                advancedSubmissionOption.Equals(other.advancedSubmissionOption) &&
                useWorkflowAccount == other.useWorkflowAccount;
        }
    }
}
