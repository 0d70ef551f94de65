/*
 * Settings shared by the designer proxy and the runtime activity: the web service id, whether the
 * workflow account is used, the selected form fields and the advanced query. ReadXml and WriteXml
 * round-trip them as one SetBPVariablesOptions element. Its attributes hold the id and the account
 * flag, followed by the fields and query child elements in that order. Clone gives an independent
 * copy of the two option objects, and Equals compares all four settings.
 */
using System;
using Designer = System.ComponentModel.Design.Serialization;
using System.Xml;
using System.Xml.Serialization;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Forms
{
    [Serializable]
    [PrimitiveSerializable]
    [System.ComponentModel.Design.Serialization.DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(System.Workflow.ComponentModel.Serialization.WorkflowMarkupSerializer))]
    public class SetBPVariablesOptions : ICloneable, ILfSerializable, IEquatable<SetBPVariablesOptions>
    {
        public const string XmlElementName = "SetBPVariablesOptions";
        public const string XmlAttributeWebServiceId = "Id";
        public const string XmlAttributeUseWorkflowAccount = "UseWorkflowAccount";

        private ObnevioFormFieldOptions formFields;
        private AdvancedSubmissionOption advancedSubmissionOption;
        private string webServiceId;
        private bool useWorkflowAccount;

        public SetBPVariablesOptions()
        {
            // Defaults are empty field and query options, the Guid.Empty id (which the proxy's
            // validation rejects until a server is chosen) and the workflow account enabled.
            this.formFields = new ObnevioFormFieldOptions();
            this.advancedSubmissionOption = new AdvancedSubmissionOption();
            this.webServiceId = Guid.Empty.ToString();
            this.useWorkflowAccount = true;
        }

        /// <summary>
        /// Whether the workflow account is used.
        /// </summary>
        public bool UseWorkflowAccount
        {
            get { return this.useWorkflowAccount; }
            set { this.useWorkflowAccount = value; }
        }

        /// <summary>
        /// Settings for advance query submission
        /// </summary>
        public AdvancedSubmissionOption AdvancedQuery
        {
            get
            {
                return this.advancedSubmissionOption;
            }
            set
            {
                this.advancedSubmissionOption = value;
            }
        }

        /// <summary>
        /// The service id
        /// </summary>
        public string WebServiceId
        {
            get { return this.webServiceId; }
            set { this.webServiceId = value; }
        }

        /// <summary>
        /// The form field
        /// </summary>
        public ObnevioFormFieldOptions Fields
        {
            get { return this.formFields; }
            set { this.formFields = value; }
        }

        /// <summary>
        /// Reads and writes through the current field options object, so it follows Fields whenever
        /// that is replaced.
        /// </summary>
        public ObnevioFormBusinessProcessReferenceOptions Form
        {
            get { return formFields.Form; }
            set { formFields.Form = value; }
        }

        public SetBPVariablesOptions Clone()
        {
            // MemberwiseClone copies the id and the flag; the field and query options are then
            // cloned so that editing the copy does not alter this instance.
            var retval = (SetBPVariablesOptions)this.MemberwiseClone();
            retval.formFields = this.formFields.Clone();
            retval.advancedSubmissionOption = this.advancedSubmissionOption.Clone();
            return retval;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // The web service id is stored under the short attribute name Id; a missing
                // attribute yields null rather than the Guid.Empty default.
                this.webServiceId = reader.GetAttribute(XmlAttributeWebServiceId);
                // Passes true, matching the constructor's default for this flag.
                this.useWorkflowAccount = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUseWorkflowAccount, true);
                // Child elements are read in the order WriteXml writes them: fields first, then
                // the advanced query.
                reader.ReadStartElement(XmlElementName);
                this.formFields.ReadXml(reader, version, provider);
                this.advancedSubmissionOption.ReadXml(reader, version, provider);
                reader.ReadEndElement();
                return;
            }

            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeWebServiceId, this.WebServiceId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeUseWorkflowAccount, this.useWorkflowAccount);
            this.formFields.WriteXml(writer, provider);
            this.advancedSubmissionOption.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Compares the id ordinally and delegates to the Equals of the field and query options.
        /// </summary>
        public bool Equals(SetBPVariablesOptions other)
        {
            return string.Equals(this.webServiceId, other.webServiceId)
                && this.formFields.Equals(other.formFields)
                && this.advancedSubmissionOption.Equals(other.advancedSubmissionOption)
                && this.useWorkflowAccount == other.useWorkflowAccount;
        }
    }
}
