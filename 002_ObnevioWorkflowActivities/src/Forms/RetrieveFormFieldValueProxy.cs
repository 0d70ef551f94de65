/*
 * Describes, at design time, an activity that reads field values from a form submission on a
 * linked web service. WebServiceId, Fields and Submission all read and write one shared options
 * object. That object is saved as XML, and Publish hands it to the publisher as a whole. A change
 * to the web service refreshes the Submission and Fields editors, and a change to the submission
 * refreshes Fields. Publish gives each collection-type field, in list order, a file-data property
 * name. ManageBindings offers those fields as bindings under the "Attribute:" prefix, and
 * PublishBinding must count the fields the same way so that each binding lands on the file-data
 * name that Publish gave it.
 */
using Aspose.BarCode;
using Obnevio.ComponentModel;
using Obnevio.DistributedProcessing.Common;
using Obnevio.Project;
using Obnevio.Workflow.Activities.Forms.Runtime;
using Obnevio.Workflow.Activities.Forms.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using static Obnevio.Workflow.ComponentModel.ActivityBindingUtil;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.ComponentModel.IO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Obnevio.Workflow.Activities.Forms
{
    /// <summary>
    /// This class is the design-time proxy representation of an activity.
    /// </summary>
    [SRDisplayName("RetrieveFormFieldValueProxy_Name")]
    [SRDescription("RetrieveFormFieldValueProxy_Desc")]
    [SRCategory("ObnevioForms")]
    [SRBitmap("RetrieveFormFieldValueActivity")]
    [DefaultProperty(WebServiceIdPropertyName)]
    [HelpTopic("Retrieve Obnevio Forms Content")]
    [ProxyFor(typeof(RetrieveFormFieldValueActivity))]
    [Designer(typeof(RetrieveFormFieldValueValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary(new string[] { SubmissionPropertyName, FieldsPropertyName })]
    [WebBinding("FormFields", false, true, typeof(WorkflowFileData))]
    [SRCommonManagedToken("FormsInitiatorToken", typeof(string), true, MetaTypes = TokenMetaTypes.String | TokenMetaTypes.User)]
    [SRCommonManagedToken("FormsSubmitterToken", typeof(string), true, MetaTypes = TokenMetaTypes.String | TokenMetaTypes.User)]
    [SRCommonManagedToken("FormsActionToken", typeof(string), true, MetaTypes = TokenMetaTypes.String)]
    [SRCommonManagedToken("FormsCommentToken", typeof(string), true, MetaTypes = TokenMetaTypes.String)]
    [SRCommonManagedToken("FormsStartDateToken", typeof(string), true, MetaTypes = TokenMetaTypes.DateTime)]
    [SRCommonManagedToken("FormsCreationDateToken", typeof(string), true, MetaTypes = TokenMetaTypes.DateTime)]
    [SRCommonManagedToken("FormsTimeZoneActivity", typeof(string), true, MetaTypes = TokenMetaTypes.String)]
    [DesignerVisible(true)]
    public class RetrieveFormFieldValueProxy : ActivityProxyEx, IManageTokens, IAttachedPropertyActivity<WorkflowWebService>, ISupportDataTokens, IManageBindingSources, ITokenRenamedTarget, IContainFieldValidationErrors, IFormsFieldActivityProxy
    {
        #region Properties and Fields

        // Single backing store for the three public properties. ReadProperties and WriteProperties
        // serialize it, and Publish assigns the whole object, so any setting kept outside it would
        // be neither saved nor published.
        private RetrieveFormFieldValueOptions options = new RetrieveFormFieldValueOptions();

        /// <summary>
        /// The name of the options property.
        /// </summary>
        private const string OptionsPropertyName = "Options";

        // Public because the DefaultProperty attribute uses it, along with GetProperty,
        // SetProperty, the change cascade and validation.
        public const string WebServiceIdPropertyName = "WebServiceId";

        // Forwards the attached-property id to WebServiceId, so a change made through the
        // attached-property framework still goes through the setter and its change notifications.
        [Browsable(false)]
        System.String IAttachedPropertyActivity<WorkflowWebService>.AttachedPropertyId
        {
            get { return WebServiceId; }
            set { WebServiceId = value; }
        }

        // Warnings about fields, supplied from outside this class. Null means there are none. The
        // Fields setter clears it, and ValidateProperty reports its entries as warnings.
        [Browsable(false)]
        public List<string> FieldValidationErrors { get; set; }

        /// <summary>
        /// Gets or sets the web service id.
        /// </summary>
        /// <value>The web service id.</value>
        [SortableAttribute(11)]
        [EditControl(typeof(FormsServerEditControl), false)]
        [SRDisplayName("Forms_WebService_Name")]
        public virtual String WebServiceId
        {
            get
            {
                return this.options.WebServiceId;
            }
            set
            {
                // Nothing is raised when the value is unchanged, which avoids a redundant cascade
                // of editor refreshes and a summary rebuild.
                if (this.options.WebServiceId != value)
                {
                    String oldValue = this.options.WebServiceId;
                    this.options.WebServiceId = value;
                    // The override of OnPropertyChanged below also refreshes the Submission and
                    // Fields editors before calling the base notification.
                    this.OnPropertyChanged(WebServiceIdPropertyName, oldValue, value);
                    this.RefreshRootSummary();
                }
            }
        }

        [Browsable(false)]
        public WorkflowWebService WorkflowWebServiceReference
        {
            get
            {
                // Returns null when the root is not an attached-property container, when it has no
                // web-service collection, or when GetProperty finds no entry for this id.
                IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
                if (container != null)
                {
                    WorkflowWebServiceCollection webServices = AttachedPropertyUtils.GetWebServices(container);
                    if (webServices != null)
                    {
                        return webServices.GetProperty(this.WebServiceId);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The name of the fields collection property.
        /// </summary>
        public const string FieldsPropertyName = "Fields";

        /// <summary>
        /// Collection of FormField objects.
        /// </summary>
        /// <value>The fields.</value>
        [SortableAttribute(15)]
        [SRListSummary("RetrieveFormFieldValue_Fields", UseBullets = true)]
        [SRDisplayName("RetrieveFormFieldValueProxy_Fields")]
        [EditControl(typeof(RetrieveFormFieldsEditControl), false)]
        public ObnevioFormFieldOptions Fields
        {
            get
            {
                return this.options.Fields;
            }
            set
            {
                if (this.options.Fields != value)
                {
                    ObnevioFormFieldOptions oldValue = this.options.Fields;
                    this.options.Fields = value;
                    // Keep the properties insync
                    this.options.SyncFieldProperties();
                    // Any stored warnings were computed for the previous field set, so they are
                    // dropped here rather than reported against the new fields.
                    this.FieldValidationErrors = null;
                    this.OnPropertyChanged(FieldsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// The property name for the submission optionts.
        /// </summary>
        private const string SubmissionPropertyName = "Submission";

        /// <summary>
        /// Options that identify the form submission to read.
        /// </summary>
        /// <value>The submission options.</value>
        [SRCategory("Advanced")]
        [SortableAttribute(20)]
        [SubmissionOptionsSummary]
        [SRDisplayName("RetrieveFormFieldValueProxy_Submission")]
        [EditControl(typeof(FormSubmissionEditControl), false)]
        public ObnevioFormSubmissionOptions Submission
        {
            get
            {
                return this.options.SubmissionOptions;
            }
            set
            {
                if (this.options.SubmissionOptions != value)
                {
                    ObnevioFormSubmissionOptions oldValue = this.options.SubmissionOptions;
                    this.options.SubmissionOptions = value;
                    this.OnPropertyChanged(SubmissionPropertyName, oldValue, value);
                }
            }
        }

        #endregion

        #region Methods

        #region ActivityProxyEx members

        // Names file-data slots in field order and counts only collection fields. For fields
        // [Table A, Text B, Table C], A gets GetFileDataPropertyName(0), C gets
        // GetFileDataPropertyName(1), and B gets an empty name.
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            try
            {
                // Incremented only for collection fields, so the slot numbers stay dense no matter
                // how many other fields sit between them.
                int counter = 0;
                foreach (FormAttributeInfo field in this.options.Fields)
                {
                    if (field.FieldType.IsCollectionAttribute())
                    {
                        field.BoundPropertyName = WorkflowFileData.GetFileDataPropertyName(counter++);
                    }
                    else
                    {
                        // Clears any name left from an earlier publish, in case the field type has
                        // changed since then.
                        field.BoundPropertyName = string.Empty;
                    }
                }

                // Runs after the loop so that the published options carry the bound property names
                // just assigned.
                publisher.AssignToProperty(this, RetrieveFormFieldValueProxy.OptionsPropertyName, this.options);
            }
            catch (ArgumentOutOfRangeException e)
            {
                // An ArgumentOutOfRangeException whose parameter is named "index" is turned into
                // an InvalidOperationException with the MaximumFileUsingFormFieldsRetrieved error
                // and the argument 20. Any other exception of that type is rethrown unchanged.
                if (e.ParamName == "index")
                {
                    throw WER.NewInvalidOperationException(WFErr.MaximumFileUsingFormFieldsRetrieved, e, 20);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the specified property belonging to this proxy.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve.</param>
        public override Object GetProperty(String propertyName)
        {
            // Names are matched case-sensitively, and any name not handled here goes to the base
            // class.
            if (propertyName == FieldsPropertyName)
            {
                return this.Fields;
            }
            else if (propertyName == SubmissionPropertyName)
            {
                return this.Submission;
            }
            else if (propertyName == WebServiceIdPropertyName)
            {
                return this.WebServiceId;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        /// <summary>
        /// Sets the specified property belonging to this proxy.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        public override Boolean SetProperty(String propertyName, Object value)
        {
            // Each value is cast to the property's type, so a wrong type throws
            // InvalidCastException. Assigning through the property setters keeps change
            // notification and the clearing of field warnings in force.
            if (propertyName == FieldsPropertyName)
            {
                this.Fields = (ObnevioFormFieldOptions)value;
                return true;
            }
            else if (propertyName == WebServiceIdPropertyName)
            {
                this.WebServiceId = (String)value;
                return true;
            }
            else if (propertyName == SubmissionPropertyName)
            {
                this.Submission = (ObnevioFormSubmissionOptions)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        /// <summary>
        /// Gets the names of all valid property that can be called
        /// on the get and set property methods.
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyCollection<String> GetPropertyNames()
        {
            // Copies the base names and then appends this proxy's three, so these names are listed
            // after the inherited ones.
            List<String> properties = new List<String>(base.GetPropertyNames());

            properties.Add(FieldsPropertyName);
            properties.Add(SubmissionPropertyName);
            properties.Add(WebServiceIdPropertyName);

            return properties.AsReadOnly();
        }

        /// <summary>
        /// Reads from the compacted proxy.
        /// </summary>
        /// <param name="reader">The reader.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            // The base reads first and the options read second, mirroring the order in
            // WriteProperties. If the two orders differ, the reader is positioned on the wrong
            // elements.
            base.ReadProperties(reader);
            this.options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Writes to the compacted proxy.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            // Must stay in the same order as ReadProperties: base content first, then the options.
            base.WriteProperties(writer);
            this.options.WriteXml(writer, null);
        }

        /// <summary>
        /// This method manages tokens for this activity.
        /// </summary>
        /// <param name="culture">Culture information used to determine culture sensitive token aspects</param>
        IEnumerable<Token> IManageTokens.GetManagedTokens(CultureInfo culture)
        {
            // Each field adds its own tokens through AddProxyToken, so an empty field list
            // produces no tokens.
            List<Token> tokens = new List<Token>();

            foreach (FormAttributeInfo field in this.options.Fields)
            {
                field.AddProxyToken(this, culture, tokens);
            }

            return tokens;
        }

        #endregion

        protected override void OnPropertyChanged(String property, Object oldValue, Object newValue)
        {
            // A new web service invalidates both the submission choices and the field list, while
            // a new submission invalidates only the fields.
            if (property == WebServiceIdPropertyName)
            {
                this.NotifyPropertyRefresh(SubmissionPropertyName, false, true, false);
                this.NotifyPropertyRefresh(FieldsPropertyName, false, true, false);
            }
            else if (property == SubmissionPropertyName)
            {
                this.NotifyPropertyRefresh(FieldsPropertyName, false, true, false);
            }
            // Runs after the dependent refreshes have been queued, for every property including
            // those not handled above.
            base.OnPropertyChanged(property, oldValue, newValue);
        }

        /// <summary>
        /// Validate an object
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == WebServiceIdPropertyName)
            {
                Guid webServiceId;
                // The id must be non-empty, must parse as a Guid and must not be Guid.Empty. For
                // example, "abc" fails TryParse, and each failing case adds the NoServer error.
                if (String.IsNullOrEmpty(this.WebServiceId) || !Guid.TryParse(this.WebServiceId, out webServiceId) || webServiceId == Guid.Empty)
                {
                    collection.AddError(Resources.Validation_RetrieveFormFields_NoServer);
                }
                else if (RootActivity != null)
                {
                    WorkflowWebService linkedWebServer = this.WorkflowWebServiceReference;
                    // A missing service and a service with an empty name get the same NoServer
                    // error.
                    if (linkedWebServer == null || (linkedWebServer != null && String.IsNullOrEmpty(linkedWebServer.Name)))
                    {
                        collection.AddError(Resources.Validation_RetrieveFormFields_NoServer);
                    }
                    else if (linkedWebServer.Id < 0)
                    {
                        // A linked service with a negative Id gets the WebServiceNotSynchronized
                        // error, formatted with the service's name.
                        collection.AddError(WER.FormatErrorMessage(WFErr.WebServiceNotSynchronized, linkedWebServer.Name), WFErr.WebServiceNotSynchronized);
                    }
                }
            }

            if (propertyName == SubmissionPropertyName)
            {
                // The instance id is required unless the starting instance id is used. A null
                // Submission adds both this error and the submission-id error below.
                if (this.Submission == null || (!this.Submission.UseStartingInstanceId && String.IsNullOrEmpty(this.Submission.InstanceId)))
                {
                    collection.AddError(Resources.Validation_RetrieveFormFields_NoInstanceID);
                }

                if (this.Submission == null || (!this.Submission.UseStartingSubmissionId && String.IsNullOrEmpty(this.Submission.SubmissionId)))
                {
                    collection.AddError(Resources.Validation_RetrieveFormFields_NoSubmissionID);
                }

                // Only the combination of the starting submission id with an explicitly given
                // instance id is flagged, and only as a warning.
                if (this.Submission != null && !this.Submission.UseStartingInstanceId && this.Submission.UseStartingSubmissionId)
                {
                    collection.AddWarning(Resources.Validation_RetrieveFormFields_InvalidSubmissionConfiguration);
                }
            }

            // Stored field problems are reported only when Fields is validated, and always as
            // warnings, not errors.
            if (propertyName == FieldsPropertyName && this.FieldValidationErrors != null)
            {
                foreach (string member in this.FieldValidationErrors)
                {
                    collection.AddWarning(member);
                }
            }
        }

        #region ISupportDataTokens Members

        // Prefix that ManageBindings uses to build binding names, and that GetTokens and
        // PublishBinding strip off to recover the attribute name.
        const string AttributeBindingPrefix = "Attribute:";

        // Only bindings with the "Attribute:" prefix produce tokens. For each field whose
        // AttributeName matches, every child attribute adds a data token, followed by tokens for
        // that child's member attributes. Other bindings return an empty list.
        List<DataToken> ISupportDataTokens.GetTokens(IActivityProxyEx activity, ActivityBindingProxy binding, CultureInfo cultureInfo)
        {
            List<DataToken> tokens = new List<DataToken>();

            if (binding.BoundProperty.StartsWith(AttributeBindingPrefix))
            {
                string attrib = binding.BoundProperty.Substring(AttributeBindingPrefix.Length);
                foreach (FormAttributeInfo field in this.options.Fields)
                {
                    if (field.AttributeName == attrib)
                    {
                        // implicitly, table/grid/collection fields must be files, otherwise it's hard to pull out the subfields
                        foreach (FormAttributeInfo child in field.ChildAttributes)
                        {                            
                            child.AddDataToken(activity, cultureInfo, tokens);
                            foreach (FormAttributeInfo memberAttrib in child.MemberAttributes)
                            {
                                memberAttrib.AddDataToken(activity, cultureInfo, tokens);
                            }
                        }                        
                    }
                }
            }
            return tokens;
        }

        #endregion

        #region ActivityBindingUtil.IManageBindingSources Members

        // Declares Fields as the one property that the offered bindings depend on.
        ReadOnlyCollection<string> IManageBindingSources.GetDependentProperties()
        {
            return new List<string>
            {
                FieldsPropertyName
            }.AsReadOnly();
        }

        // For a WorkflowFileData request, offers one "Attribute:<name>" binding per collection
        // field. Otherwise, for a FileBookmarkCollection request, offers one "Document:<name>"
        // binding per Document field, also typed as WorkflowFileData. When both types are
        // requested, only the first branch runs.
        void IManageBindingSources.ManageBindings(IList<BindablePropertyInfo> bindings, ManageBindingsContext context)
        {
            if (context.BindingTypes.Contains(typeof(WorkflowFileData)))
            {
                foreach (FormAttributeInfo field in this.options.Fields)
                {
                    if (field.FieldType.IsCollectionAttribute())
                    {
                        string name = string.Format("{0}{1}", AttributeBindingPrefix, field.AttributeName);
                        BindablePropertyInfo propInfo = new BindablePropertyInfo(name, field.AttributeName, field.Label, false, true, typeof(WorkflowFileData));
                        bindings.Add(propInfo);
                    }
                }
            }
            else if (context.BindingTypes.Contains(typeof(FileBookmarkCollection)))
            {
                foreach (FormAttributeInfo field in this.options.Fields)
                {
                    if (field.FieldType == FormFieldType.Document)
                    {
                        string name = string.Format("Document:{0}", field.AttributeName);
                        BindablePropertyInfo propInfo = new BindablePropertyInfo(name, field.AttributeName, field.Label, false, true, typeof(WorkflowFileData));
                        bindings.Add(propInfo);
                    }
                }
            }
        }

        #endregion

        // Re-derives the slot that Publish assigned. For [Table A, Text B, Table C], a binding
        // "Attribute:C" raises index to 0 at A and to 1 at C, then stops and binds to
        // GetFileDataPropertyName(1), the same name C got in Publish.
        public override void PublishBinding(IWorkflowProxyPublisher publisher, ActivityBindingProxy binding, Type bindingType, string proxy, string property)
        {
            if (!string.IsNullOrEmpty(binding.BoundProperty) && binding.BoundProperty.StartsWith(AttributeBindingPrefix))
            {
                string collectionField = binding.BoundProperty.Substring(AttributeBindingPrefix.Length);

                // order matters so find the index of the field in the FileData tokens
                int index = -1;
                foreach (FormAttributeInfo field in this.options.Fields)
                {
                    if (field.FieldType.IsCollectionAttribute())
                    {
                        index++;

                        if (field.AttributeName == collectionField)
                        {
                            break;
                        }
                    }
                }

                string boundProperty = WorkflowFileData.GetFileDataPropertyName(index);

                // The binding source is the bound activity's SafeName together with the recomputed
                // file-data property name, not the "Attribute:" name shown at design time.
                publisher.AddBinding(proxy, property, bindingType, binding.BoundActivityProxy.SafeName, boundProperty);
            }
            else
            {
                // Bindings without the prefix are published by the base class unchanged.
                base.PublishBinding(publisher, binding, bindingType, proxy, property);
            }
        }

        #region ITokenRenamedTarget Members
        // Rewrites references to a renamed token inside the instance id and submission id strings.
        // Only the strings that UpdateNameOfTokens reports as changed are replaced.
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool updated = false;

            string instanceIdSubstituted;
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.SubmissionOptions.InstanceId, oldName, newName, part, data, out instanceIdSubstituted))
            {
                this.options.SubmissionOptions.InstanceId = instanceIdSubstituted;
                updated = true;
            }

            string submissionIdSubstituted;
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.SubmissionOptions.SubmissionId, oldName, newName, part, data, out submissionIdSubstituted))
            {
                this.options.SubmissionOptions.SubmissionId = submissionIdSubstituted;
                updated = true;
            }

            // The Submission editor and the summary are refreshed only when at least one string
            // changed, which avoids needless redraws on unrelated renames.
            if (updated)
            {
                this.NotifyPropertyRefresh(SubmissionPropertyName, false, false, true);
                this.Description.RefreshSummary();
            }
        }
        #endregion

        #endregion
    }
}
