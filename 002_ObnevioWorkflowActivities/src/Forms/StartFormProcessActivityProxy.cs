/*
 * Designer-side proxy for the activity that starts a forms business process, exposing the forms
 * server, the field set, an advanced query text and the process initiator as editable,
 * serializable properties. Server, fields and query are all stored in one
 * PostFormFieldValueOptions object and the initiator in a separate SetProcessInitiatorOptions. The
 * setters, GetProperty/SetProperty and the XML read/write paths all go through these two objects.
 * Changes cascade through OnPropertyChanged, so a new server refreshes fields and query, and new
 * fields refresh the query. At publish time the two objects are merged into one cloned options
 * value, which is assigned to the runtime Options property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Forms.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Forms
{
    [DesignerVisible(true)]
    [SRCategory("ObnevioForms")]
    [SRBitmap("StartFormProcessActivity")]
    [DefaultProperty(WebServiceIdPropertyName)]
    [SRDisplayName("StartFormProcessActivityProxy_Name")]
    [SRDescription("StartFormProcessActivityProxy_Desc")]
    [HelpTopic("Resources/Activities/Invoke Business Process")]
    [ProxyFor(typeof(StartFormFieldValueActivity))]
    [Designer(typeof (StartFormProcessActivityValidator), typeof (LFValidatorBase))]
    [CombinedPropertiesSummary(FieldsPropertyName, TrusteePropertyName, nameof(Query))]
    public class StartFormProcessActivityProxy : ActivityProxyEx, IAttachedPropertyActivity<WorkflowWebService>, ITokenRenamedTarget, ISupportBindingValidation, IContainFieldValidationErrors, IFormsFieldActivityProxy
    {
        #region Properties
        /// <summary>
        /// Attribute for form fields.
        /// </summary>
        public const string FieldsPropertyName = "Fields";
        /// <summary>
        /// Also serves as the binding property name for the initiator, so GetBinding, validation,
        /// binding validation and OnPublishBinding all key on this same string.
        /// </summary>
        private const string TrusteePropertyName = "TrusteeOptions";
        /// <summary>
        /// Name of the runtime property that receives the merged options at publish; it is not an
        /// editable proxy property and is not listed by GetPropertyNames.
        /// </summary>
        private const string OptionsPropertyName = "Options";
        /// <summary>
        /// AttributeId
        /// </summary>
        public const string WebServiceIdPropertyName = "WebServiceId";

        /// <summary>
        /// Use query text in form field value.
        /// </summary>
        public const string QueryPropertyName = "Query";

        /// <summary>
        /// Form field validation errors
        /// </summary>
        public List<string> FieldValidationErrors { get; set; }
        #endregion

        /// <summary>
        /// Single backing store for WebServiceId, Fields and Query; replacing this object would
        /// change all three at once.
        /// </summary>
        private PostFormFieldValueOptions options = new PostFormFieldValueOptions();
        /// <summary>
        /// Initiator settings, kept apart from options; Publish copies only their
        /// UseWorkflowAccount flag into the published options.
        /// </summary>
        private SetProcessInitiatorOptions trusteeOptions = new SetProcessInitiatorOptions();

        /// <summary>
        /// Ids server 
        /// </summary>
        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowWebService>.AttachedPropertyId
        {
            // Lets the attached-property machinery read and change the selected server through the
            // normal WebServiceId setter, so notifications still fire.
            get { return WebServiceId; }
            set { WebServiceId = value; }
        }

        /// <summary>
        /// Attached server
        /// </summary>
        [EditControl(typeof(Obnevio.Workflow.Activities.Forms.UI.FormsServerEditControl), false)]
        [Sortable(11)]
        [SRDisplayName("Forms_WebService_Name")]
        public virtual string WebServiceId
        {
            get { return options.WebServiceId; }
            set
            {
                // Only a real change notifies; OnPropertyChanged then refreshes Fields and Query,
                // and the root summary is refreshed as well.
                if (options.WebServiceId != value)
                {
                    string oldValue = options.WebServiceId;

                    options.WebServiceId = value;
                    OnPropertyChanged(WebServiceIdPropertyName, oldValue, value);
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// Get web service reference.
        /// </summary>
        [Browsable(false)]
        public WorkflowWebService WorkflowWebServiceReference
        {
            get
            {
                // Returns null when the root is not an attached-property container or has no web
                // service list; otherwise returns the result of looking up WebServiceId in that
                // list.
                var container = this.RootActivity as IAttachedPropertyContainer;
                if (container != null)
                {
                    var webServices = AttachedPropertyUtils.GetWebServices(container, true);
                    if (webServices != null)
                    {
                        return webServices.GetProperty(this.WebServiceId);
                    }
                }
                
                return null;
            }
        }

        /// <summary>
        /// Set Process Initiator
        /// </summary>
        [Sortable(14)]
        [BindingTarget(true)]
        [EditControl(typeof(Obnevio.Workflow.Activities.Forms.UI.FormInitiatorEditControl), false)]
        [SRDisplayName("StartFormProcessActivityProxy_Initiator")]
        public SetProcessInitiatorOptions TrusteeOptions
        {
            get
            {
                return trusteeOptions;
            }
            set
            {
                // Assigning the instance already held raises no change notification.
                if (trusteeOptions != value)
                {
                    var oldValue = trusteeOptions;
                    trusteeOptions = value;

                    OnPropertyChanged(TrusteePropertyName, oldValue, value);
                }
            }
        }
        /// <summary>
        /// Form fields
        /// </summary>
        [EditControl(typeof(Obnevio.Workflow.Activities.Forms.UI.RetrieveFormFieldsEditControl), false, ConstructorArguments = new object[] { true })]
        [SRDisplayName("RetrieveFormFieldValueProxy_Fields")]
        [Sortable(15)]
        public ObnevioFormFieldOptions Fields
        {
            get { return options.Fields; }
            set
            {
                // Reference comparison: a new field-set object counts as a change even if its
                // content is equal, while re-assigning the same instance is ignored.
                if (!object.ReferenceEquals(options.Fields, value))
                {
                    var oldValue = options.Fields;
                    options.Fields = value;
                    // Errors collected for the previous field set no longer apply, so they are
                    // dropped until they are collected again.
                    FieldValidationErrors = null;
                    OnPropertyChanged(FieldsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Query field value.
        /// </summary>
        [SRDisplayName("StartFormProcessActivityProxy_Query")]
        [Sortable(16)]
        [EditControl(typeof(Obnevio.Workflow.Activities.Forms.UI.AdvancedSubmissionTextboxEditControl), false)]
        [InvokeTargetSummary(nameof(GenerateQuerySummary), true)]
        public AdvancedSubmissionOption Query
        {
            get
            {
                return options.AdvancedQuery;
            }
            set
            {
                // As with Fields, only a different AdvancedSubmissionOption instance counts as a
                // change.
                if (!object.ReferenceEquals(options.AdvancedQuery, value))
                {
                    var oldValue = options.AdvancedQuery;
                    options.AdvancedQuery = value;

                    OnPropertyChanged(QueryPropertyName, oldValue, value);
                }
            }
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Base publishing runs first, then the initiator binding and the merged options are
            // published.
            base.Publish(publisher);

            try
            {
                if (this.trusteeOptions.TrusteeBinding != null)
                {
                    // Published under the name "Trustee", not TrusteePropertyName, so the
                    // OnPublishBinding override below, which skips TrusteePropertyName, lets this
                    // call through to the base.
                    OnPublishBinding(publisher, "Trustee", this.trusteeOptions.TrusteeBinding);
                }

                // Cloned so that setting UseWorkflowAccount for publishing leaves the designer's
                // options unchanged; for example, if trusteeOptions.UseWorkflowAccount is true,
                // the published options carry true whatever options held.
                var publishOptions = this.options.Clone();
                publishOptions.UseWorkflowAccount = this.trusteeOptions.UseWorkflowAccount;
                publisher.AssignToProperty(this, OptionsPropertyName, publishOptions);
            }
            catch (ArgumentOutOfRangeException e)
            {
                // An out-of-range "index" argument during publishing becomes the
                // collection-item-not-found activity error, with the original exception kept as
                // the inner one; any other out-of-range error is rethrown unchanged.
                if (e.ParamName == "index")
                {
                    throw WER.NewInvalidOperationException(ActivityError.InvalidOperation_ActivityUpdateCollectionItemNotFound, e, 20);
                }
                else
                {
                    throw;
                }
            }
        }

        #region Serialization

        public override object GetProperty(string propertyName)
        {
            // Only the four own properties are answered here; Options cannot be read by name.
            if (propertyName == FieldsPropertyName)
            {
                return Fields;
            }
            else if (propertyName == WebServiceIdPropertyName)
            {
                return WebServiceId;
            }
            else if (propertyName == QueryPropertyName)
            {
                return Query;
            }
            else if (propertyName == TrusteePropertyName)
            {
                return TrusteeOptions;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == FieldsPropertyName)
            {
                Fields = (ObnevioFormFieldOptions)value;
                return true;
            }
            else if (propertyName == WebServiceIdPropertyName)
            {
                WebServiceId = (string)value;
                return true;
            }
            else
            {
                // Query and TrusteeOptions are assigned through their setters and then also passed
                // to base.SetProperty, whose result is returned. Fields and WebServiceId return
                // true directly.
                if (propertyName == QueryPropertyName)
                {
                    Query = (AdvancedSubmissionOption) value;
                }
                else if (propertyName == TrusteePropertyName)
                {
                    TrusteeOptions = (Obnevio.Workflow.Activities.Forms.SetProcessInitiatorOptions) value;
                }

                return base.SetProperty(propertyName, value);
            }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Base names come first, then the four own names in the order Fields, WebServiceId,
            // Query, TrusteeOptions.
            return new List<string>(base.GetPropertyNames())
            {
                FieldsPropertyName,
                WebServiceIdPropertyName,
                QueryPropertyName,
                TrusteePropertyName
            }.AsReadOnly();
        }

        /// <summary>
        /// Only the initiator has bindings that need validating.
        /// </summary>
        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            return new string[]
                       {
                           TrusteePropertyName
                       };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            // Returns a one-element array holding the initiator binding, or null for any other
            // property or when no binding is set.
            if (property == TrusteePropertyName && trusteeOptions != null && trusteeOptions.TrusteeBinding != null)
            {
                return new List<ActivityBindingProxy>() { this.trusteeOptions.TrusteeBinding }.ToArray();
            }
            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            // A bound initiator must supply a LookupTrustee value; other properties have no
            // binding types.
            if (property == TrusteePropertyName)
            {
                return new Type[]
                {
                    typeof (Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee)
                };
            }
            return null;
        }

            void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool changed = false;
            string result;
            // Rewrites references to the renamed token inside the advanced query text; only the
            // query holds tokens here, so the fields and the initiator are left untouched.
            if(ActivityTokenUtil.UpdateNameOfTokens(this.options.AdvancedQuery.Value, oldName, newName, part, data, out result))
            {
                this.options.AdvancedQuery.Value = result;
                changed = true;
            }
           
            // The query refresh and the summary update run only when the text actually changed.
            if(changed)
            {
                NotifyPropertyRefresh(QueryPropertyName, false, false, true);
                this.Description.RefreshSummary();
            }
        }

        protected override void ReadProperties(XmlReader reader)
        {
            // Reading order must match WriteProperties: base first, then options, then the
            // initiator element.
            base.ReadProperties(reader);
            this.options.ReadXml(reader, null, null);
            // The initiator element is optional when reading; if the next element has another
            // name, trusteeOptions keeps its current value, which is the default instance on a new
            // proxy.
            if (reader.Name == "SetProcessInitiatorOptions")
            {
                this.trusteeOptions.ReadXml(reader, null, null);
            }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            this.options.WriteXml(writer, null);
            this.trusteeOptions.WriteXml(writer, null);
        }

        #endregion

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // A new server makes the field choices and the query stale; a new field set makes the
            // query and its validation errors stale.
            if(property == WebServiceIdPropertyName)
            {
                NotifyPropertyRefresh(FieldsPropertyName, false, true, false);
                NotifyPropertyRefresh(QueryPropertyName, false, true, false);
            }
            else if (property == FieldsPropertyName)
            {
                NotifyPropertyRefresh(QueryPropertyName, false, true, false);
                RefreshPropertyValidationErrors(QueryPropertyName);
            }
            else if (property.StartsWith("BindingChanged: "))
            {
                string bindingProperty = property.Substring("BindingChanged: ".Length);
                if (bindingProperty == TrusteePropertyName && trusteeOptions != null)
                {
                    // A clone carrying the new binding is assigned through the setter, rather than
                    // edited in place, so the setter sees a new instance and raises the
                    // TrusteeOptions change.
                    var newOptions = TrusteeOptions.Clone();
                    newOptions.TrusteeBinding = GetBinding(TrusteePropertyName);
                    TrusteeOptions = newOptions;
                }
            }
            // Base handling runs for every property, after the cascades above.
            base.OnPropertyChanged(property, oldValue, newValue);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == WebServiceIdPropertyName)
            {
                Guid webservice = Guid.Empty;
                // The id must parse as a Guid other than Guid.Empty; null, empty or unparsable
                // text gives the no-server error without any service lookup.
                if (string.IsNullOrEmpty(WebServiceId) || !Guid.TryParse(WebServiceId, out webservice) || webservice == Guid.Empty)
                {
                    collection.AddError(Resources.Validation_RetrieveFormFields_NoServer);
                }
                else if (this.RootActivity != null)
                {
                    WorkflowWebService service = WorkflowWebServiceReference;
                    if (service == null)
                    {
                        collection.AddError(Resources.Validation_RetrieveFormFields_NoServer);
                    }
                    else if (service != null && string.IsNullOrEmpty(service.Name))
                    {
                        collection.AddError(Resources.Validation_RetrieveFormFields_NoServer);
                    }
                    else if (service.Id < 0)
                    {
                        collection.AddError(WER.FormatErrorMessage(ActivityError.OperationInvalid_UnableToUseAttachedProperty, service.Name), ActivityError.OperationInvalid_UnableToUseAttachedProperty);
                    }
                }
            }

            if (propertyName == QueryPropertyName)
            {
                // The query is parsed against the current fields only when advanced query is
                // enabled. Each token adds at most one message at its line, and a warning takes
                // precedence over an error.
                if(this.options.AdvancedQuery.Enabled)
                {
                    string queryExpression = this.options.AdvancedQuery.Value;
                    var parser = new FormFieldPostParser(this.options.Fields);
                    foreach (var token in parser.ParseFields(queryExpression))
                    {
                        if (token.Warning != null)
                        {
                            collection.AddWarning(parser.FormatMessage(token.Warning, token), token.LineNumber);
                        }
                        else if (token.Token == ParserToken.Error)
                        {
                            collection.AddError(parser.FormatMessage(token.Value, token), token.LineNumber);
                        }
                    }
                }
            }

            if (propertyName == FieldsPropertyName)
            {
                // Stored field errors are reported as warnings; the Fields setter clears them
                // whenever the field set is replaced.
                if (this.FieldValidationErrors != null)
                {
                    foreach (string error in this.FieldValidationErrors)
                    {
                        collection.AddWarning(error);
                    }
                }

                // Having no form selected is an error, separate from the stored field warnings.
                if (this.Fields.Form == null)
                {
                    collection.AddError(ActivityWarnings.Validation_SelectAProcess);
                }
            }

            if (propertyName == TrusteePropertyName)
            {
                // When the workflow account starts the process, no binding is needed; otherwise a
                // binding to a present and enabled activity is required.
                if(!this.trusteeOptions.UseWorkflowAccount)
                { 
                    if (this.trusteeOptions.TrusteeBinding == null || this.trusteeOptions.TrusteeBinding.BoundActivityProxy == null)
                    {
                        collection.AddError(ActivityWarnings.Validation_NoUserBinding);
                    }
                    else if (!this.trusteeOptions.TrusteeBinding.BoundActivityProxy.Enabled)
                    {
                        collection.AddError(string.Format(Obnevio.Workflow.ActivityWarnings.Validation_DisabledUserBinding, this.trusteeOptions.TrusteeBinding.BoundActivityProxy.DisplayName));
                    }
                }
            }
        }

        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // The initiator binding is never published under TrusteePropertyName here; Publish
            // sends it itself under "Trustee".
            if (property == TrusteePropertyName)
            {
                return;
            }
            base.OnPublishBinding(publisher, property, binding);

        }

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            // If the renamed activity is the one the initiator is bound to, the initiator property
            // and the summary are refreshed so the new name appears.
            var binding = base.GetBinding(TrusteePropertyName);
            if (binding != null && binding.BoundActivityProxy == activity)
            {
                base.NotifyPropertyRefresh(TrusteePropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
            base.OnAnyActivityDisplayNameChanged(activity, e);
        }

        /// <summary>
        /// Generates the form field summary
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public string GenerateQuerySummary(ActivitySummaryContext context)
        {
            // Adds one bullet per Attribute token, pairing the attribute name with its value.
            // Returns an empty string when advanced query is disabled, and error or other tokens
            // are left out.
            StringBuilder sb = new StringBuilder();

            if (this.options.AdvancedQuery.Enabled)
            {
                var parser = new FormFieldPostParser(this.options.Fields);

                var tokenLines = parser.ParseFields(this.options.AdvancedQuery.Value);
                foreach (var token in tokenLines)
                {
                    if (token.Token == ParserToken.Attribute)
                    {
                        sb.AppendBulletProperty(token.Variable.AttributeName, token.Value);
                    }
                }
            }
            return sb.ToString();
        }

    }
}
