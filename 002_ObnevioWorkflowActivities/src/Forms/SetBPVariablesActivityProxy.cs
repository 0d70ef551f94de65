/*
 * Designer-side counterpart of SetBPVariablesActivity. It holds one SetBPVariablesOptions instance
 * and exposes its web service id, form fields and advanced query as editable, scriptable
 * properties. Each setter writes straight into that options object and raises OnPropertyChanged,
 * which cascades refreshes: a new server refreshes Fields and Query, and new Fields refresh and
 * revalidate Query. ValidateProperty checks one property per call. Publish hands the options to
 * the runtime activity's Options property, and ReadProperties/WriteProperties persist them as XML
 * after the base properties.
 */
using System.Xml;
using PropertyMetadata = System.Workflow.ComponentModel.PropertyMetadata;
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Collections.ObjectModel;
using Obnevio.Workflow.Activities.Forms.UI;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Forms
{
    [DesignerVisible(true)]
    [ProxyFor(typeof(SetBPVariablesActivity))]
    [SRDisplayName("SetBPVariablesActivityProxy_Name")]
    [SRDescription("SetBPVariablesActivityProxy_Desc")]
    [SRCategory("ObnevioForms")]
    [SRBitmap("SetBPVariablesActivity")]
    [Designer(typeof(SetBPVariablesActivityValidator), typeof(LFValidatorBase))]
    [DefaultProperty("WebServiceId")]
    [HelpTopic("Resources/Activities/Set Business Process Variables")]
    [CombinedPropertiesSummary("Fields", "Query")]
    public class SetBPVariablesActivityProxy : ActivityProxyEx, IAttachedPropertyActivity<WorkflowWebService>, ITokenRenamedTarget, IContainFieldValidationErrors, IFormsFieldActivityProxy
    {
        public const string FieldsPropertyName = "Fields";
        private const string OptionsPropertyName = "Options";

        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowWebService>.AttachedPropertyId
        {
            get => this.WebServiceId;
            set => this.WebServiceId = value;
        }

        #region Properties

        [SRDisplayName("Forms_WebService_Name")]
        [EditControl(typeof(FormsServerEditControl), false)]
        [Sortable(11)] // Display at top of properties
        public virtual string WebServiceId
        {
            get
            {
                return this.options.WebServiceId;
            }
            set
            {
                // Only a real change notifies and refreshes; assigning the same id does nothing.
                if (this.options.WebServiceId != value)
                {
                    string oldValue = options.WebServiceId;
                    this.options.WebServiceId = value;
                    // OnPropertyChanged also refreshes Fields and Query for this property name.
                    this.OnPropertyChanged(WebServiceIdPropertyName, oldValue, value);
                    
                    // Refresh summary to update Summary with Service summary 
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// The web service referenced by WebServiceId.
        /// </summary>
        [Browsable(false)]
        public WorkflowWebService WorkflowWebServiceReference
        {
            get
            {
                // The web service list is taken from the root activity; if the root is not an
                // attached-property container or has no list, the reference resolves to null.
                var attReceiver = this.RootActivity as IAttachedPropertyContainer;
                if (attReceiver != null)
                {
                    var webServices = AttachedPropertyUtils.GetWebServices(attReceiver, true);
                    if (webServices != null)
                    {
                        return webServices.GetProperty(this.WebServiceId);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The form fields whose values are set on the business process
        /// </summary>
        [SRDisplayName("RetrieveFormFieldValueProxy_Fields")]
        [EditControl(typeof(RetrieveFormFieldsEditControl), false, ConstructorArguments = new object[] { true })]
        [Sortable(15)]
        public ObnevioFormFieldOptions Fields
        {
            get
            {
                return options.Fields;
            }
            set
            {
                if (options.Fields != value)
                {
                    var oldValue = options.Fields;
                    options.Fields = value;
                    // Errors gathered for the previous field selection no longer apply, so they
                    // are cleared before notifying.
                    this.FieldValidationErrors = null;
                    this.OnPropertyChanged(FieldsPropertyName, oldValue, value);
                }
            }
        }

        [InvokeTargetSummary("GenerateQuerySummary", true)]
        [EditControl(typeof(AdvancedSubmissionTextboxEditControl), false)]
        [SRDisplayName("StartFormProcessActivityProxy_Query")]
        [Sortable(16)]
        public AdvancedSubmissionOption Query
        {
            get
            {
                return options.AdvancedQuery;
            }
            set
            {
                if (options.AdvancedQuery != value)
                {
                    var oldValue = options.AdvancedQuery;
                    options.AdvancedQuery = value;
                    OnPropertyChanged(QueryPropertyName, oldValue, value);
                }
            }
        }

        // Populated at runtime when the user selects the Fields property
        [Browsable(false)]
        public List<string> FieldValidationErrors { get; set; }

        #endregion Properties

        /// <summary>
        /// Single backing store for all three properties. The same instance is published to the
        /// runtime activity and read from and written to XML, and it is only assigned here.
        /// </summary>
        private SetBPVariablesOptions options = new SetBPVariablesOptions();
        public const string WebServiceIdPropertyName = "WebServiceId";
        public const string QueryPropertyName = "Query";

        #region Overrides

        /// <summary>
        /// Publishes the options
        /// </summary>
        /// <param name="publisher"></param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Assigns this options object to the runtime activity's property named Options, which
            // SetBPVariablesActivity registers as its dependency property.
            publisher.AssignToProperty(this, OptionsPropertyName, this.options);
        }

        /// <summary>
        /// Get a property value for scripting.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The property value</returns>
        public override object GetProperty(string propertyName)
        {
            // Names are matched by exact, case-sensitive comparison; any other name goes to the
            // base class.
            if (propertyName == FieldsPropertyName)
            {
                return Fields;
            }

            if (propertyName == WebServiceIdPropertyName)
            {
                return WebServiceId;
            }

            if (propertyName == QueryPropertyName)
            {
                return Query;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets a property value for the scripting language.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="value">The new property value.</param>
        /// <returns>True if successful, false otherwise</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            // Values are cast to the property type, so a non-null value of the wrong type raises
            // InvalidCastException.
            if (propertyName == FieldsPropertyName)
            {
                Fields = (ObnevioFormFieldOptions)value;
                return true;
            }

            if (propertyName == WebServiceIdPropertyName)
            {
                WebServiceId = (string)value;
                return true;
            }

            if (propertyName == QueryPropertyName)
            {
                Query = (AdvancedSubmissionOption)value;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Appends the new property names
        /// </summary>
        /// <returns>The property names supported by this activity</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Copies the base names and appends the three names handled by GetProperty and
            // SetProperty.
            return new List<string>(base.GetPropertyNames()) { FieldsPropertyName, WebServiceIdPropertyName, QueryPropertyName }.AsReadOnly();
        }

        /// <summary>
        /// Handles token renaming in the advanced query
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        /// <param name="source"></param>
        /// <param name="part"></param>
        /// <param name="data"></param>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // Only the advanced query text is rewritten for a renamed token; the selected fields
            // are left as they are.
            bool updated = false;
            string updatedValue;

            // Update the name of the query tokens
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.AdvancedQuery.Value, oldName, newName, part, data, out updatedValue))
            {
                this.options.AdvancedQuery.Value = updatedValue;
                updated = true;
            }

            // Refresh the summary if the query changed
            if (updated)
            {
                // The Query property and the summary are refreshed only when a token was actually
                // renamed.
                this.NotifyPropertyRefresh(QueryPropertyName, false, false, true);
                this.Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Reads the extended properties
        /// </summary>
        /// <param name="reader"></param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads the options element that WriteProperties wrote right after the base
            // properties; a null version and provider are passed to the options reader.
            this.options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Writes the extended properties
        /// </summary>
        /// <param name="writer"></param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Must keep the same position as in ReadProperties, after the base properties.
            this.options.WriteXml(writer, null);
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // Fields and Query depend on the selected server, so both are refreshed when it
            // changes.
            if (property == WebServiceIdPropertyName)
            {
                this.NotifyPropertyRefresh(FieldsPropertyName, false, true, false);
                this.NotifyPropertyRefresh(QueryPropertyName, false, true, false);
            }
            else if (property == FieldsPropertyName)
            {
                // The query is parsed against the selected fields, so a new selection can change
                // its errors and warnings.
                this.NotifyPropertyRefresh(QueryPropertyName, false, true, false);
                this.RefreshPropertyValidationErrors(QueryPropertyName);
            }

            // The base notification runs after the dependent refreshes.
            base.OnPropertyChanged(property, oldValue, newValue);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // validate the server name
            if (propertyName == WebServiceIdPropertyName)
            {
                Guid serverGuid;
                // The id must be a non-empty, parseable GUID other than Guid.Empty, so the
                // options' default id (Guid.Empty as a string) fails here until a server is
                // chosen.
                if (string.IsNullOrEmpty(this.WebServiceId) || !Guid.TryParse(this.WebServiceId, out serverGuid) || serverGuid == Guid.Empty)
                {
                    collection.AddError(Resources.Validation_RetrieveFormFields_NoServer);
                }
                else if (RootActivity != null) // Check if the WebServiceId matches a valid WorkflowWebService Id
                {
                    // Checked only when a root activity exists, because the service list is found
                    // through it; a service without a name counts as missing.
                    WorkflowWebService webService = this.WorkflowWebServiceReference;
                    if (webService == null || (webService != null && string.IsNullOrEmpty(webService.Name)))
                    {
                        collection.AddError(Resources.Validation_RetrieveFormFields_NoServer);
                    }
                    else if (webService.Id < 0) // Validate if WorkflowWebService Id is disabled
                    {
                        // A negative service Id is reported as not synchronized, with the service
                        // name in the message.
                        collection.AddError(WER.FormatErrorMessage(WFErr.WebServiceNotSynchronized, webService.Name), WFErr.WebServiceNotSynchronized);
                    }
                }
            }

            // validate the advanced query
            if (propertyName == QueryPropertyName
                && options.AdvancedQuery.Enabled)
            {
                // Each parsed query line adds at most one entry, tied to its line number; a
                // warning takes precedence over an error token on the same line.
                string searchSyntax = options.AdvancedQuery.Value;
                var parser = new FormFieldPostParser(options.Fields);
                foreach (ParserLineInfo info in parser.ParseFields(searchSyntax))
                {
                    if (info.Warning != null)
                    {
                        collection.AddWarning(parser.FormatMessage(info.Warning, info), info.LineNumber);
                    }
                    else if (info.Token == (ParserToken.Error))
                    {
                        collection.AddError(parser.FormatMessage(info.Value, info), info.LineNumber);
                    }
                }
            }

            // Validate the Fields
            if (propertyName == FieldsPropertyName)
            {
                // A field selection without a business process form is an error.
                if (this.Fields.Form == null)
                {
                    collection.AddError(ActivityWarnings.Validation_SelectAProcess);
                }
                // Stored field validation errors are reported here as warnings, not errors.
                if (this.FieldValidationErrors != null)
                {
                    foreach (string warning in this.FieldValidationErrors)
                    {
                        collection.AddWarning(warning);
                    }
                }
            }
        }

        #endregion Overrides

        /// <summary>
        /// Builds the Query summary named by the InvokeTargetSummary attribute. An enabled query
        /// gives one bullet per attribute line, showing the attribute name and its value. A
        /// disabled query, or one with no attribute lines, gives an empty string.
        /// </summary>
        public string GenerateQuerySummary(ActivitySummaryContext context)
        {
            StringBuilder summary = new StringBuilder();

            if (this.options.AdvancedQuery.Enabled)
            {
                var parser = new FormFieldPostParser(this.options.Fields);
                foreach (ParserLineInfo info in parser.ParseFields(this.options.AdvancedQuery.Value))
                {
                    if (info.Token == ParserToken.Attribute)
                    {
                        summary.AppendBulletProperty(info.Variable.AttributeName, info.Value);
                    }
                }
            }

            return summary.ToString();
        }
    }
}
