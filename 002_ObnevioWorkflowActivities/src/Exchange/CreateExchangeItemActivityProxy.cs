/*
 * Holds the design-time settings for an activity that creates an Exchange item: the selected web
 * service id and a CreateExchangeItemOptions object that carries the item, its advanced options
 * and the assign-to value. Property setters compare old and new values, then report changes
 * through the overridden OnPropertyChanged, which asks the designer to refresh that property.
 * Token renames rewrite field values on a cloned options object. The item type, id and in-use
 * fields are exposed as tokens and bindings. Settings are saved and loaded as the web service id
 * element followed by the options XML, handed to the runtime activity by Publish, and checked per
 * property by ValidateProperty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;
using System.Xml;
using System.ComponentModel;
using Microsoft.Exchange.WebServices.Data;
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Exchange.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using static Obnevio.Workflow.ComponentModel.ActivityBindingUtil;
using LFEXSH = Obnevio.Workflow.Resources;
namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// Workflow activity proxy that creates an Exchange item.
    /// This activity proxy creates ExchangeItemInfo and AdvancedOptions which can be 
    /// used to create an Exchange item. These steps and the create step itself are
    /// completed in the CreateExchange item activity.
    /// </summary>
    [ProxyFor(typeof(CreateExchangeItemActivity))]
    [SRDisplayName("CreateExchangeItemActivity_Name")]
    [SRDescription("CreateExchangeItemActivity_Desc")]
    [SRCategory("CategoryExchange")]
    [SRBitmap("CreateExchangeItemActivity")]
    [DefaultProperty(OptionsPropertyName)]
    [HelpTopicAttribute("Create Exchange Item")]
    [DesignerVisible(true)]
    [SRFormatSummary("CreateExchangeItem_SummaryFormat", WorkflowWebServiceReferencePropertyName, OptionsPropertyName)]
    [Designer(typeof(ExchangeItemValidator),typeof(LFValidatorBase))]
    public class CreateExchangeItemActivityProxy : ActivityProxyEx, IAttachedPropertyActivity<WorkflowWebService>, ITokenRenamedTarget, IManageTokens,  ActivityBindingUtil.IManageBindingSources, IHasExchangeItem
    {
        /// <summary>
        /// These names are the keys used by GetProperty, SetProperty, GetPropertyNames, change
        /// notifications and validation. WebServiceIdPropertyName is also the XML element name
        /// written for the server id.
        /// </summary>
        public const string WebServiceIdPropertyName = "WebServiceId";
        public const string AssignToPropertyName = "AssignTo";
        public const string OptionsPropertyName = "Options";
        public const string AdvancedOptionsPropertyName = "AdvancedOptions";
        public const string WorkflowWebServiceReferencePropertyName = "WorkflowWebServiceReference";
        public const string ExchangeItemReferencePropertyName = "ExchangeItemReference";

        /// <summary>
        /// Backing store for Options. AssignTo and AdvancedOptions read and write through it, so
        /// replacing this object also replaces the item, the advanced options and the assign-to
        /// value together.
        /// </summary>
        private CreateExchangeItemOptions options;
        /// <summary>
        /// Web service id kept as a string. WorkflowWebServiceReference resolves it against the
        /// root's web service collection each time it is read.
        /// </summary>
        private string serverId;

        public CreateExchangeItemActivityProxy()
        {
            // A new proxy starts with a Create action and a Task item, so ExchangeItem, tokens and
            // validation have an item to work with before the user picks anything.
            this.options = new CreateExchangeItemOptions();
            this.serverId = Guid.Empty.ToString();
            this.options.Action = ActivityAction.Create;
            this.options.ExchangeItem = ExchangeItem.CreateExchangeItemInstanceFromItemType(ExchangeItemType.Task);
        }

        /// <summary>
        /// Gets the Exchange item for the given ItemType.
        /// </summary>
        [Browsable(false)]
        public ExchangeItem ExchangeItem
        {
            get
            {
                // Reads through the current options, so after a token rename or the Options setter
                // replaces that object, this returns the new item.
                return this.options.ExchangeItem;
            }
        }

        /// <summary>
        /// Generates a reference for the Exchange item.
        /// </summary>
        [SRPropertyToken(null, UseParentTokenName = false, IsParentToken = true)]
        [SRDisplayName("Exchange_Item")]
        [System.ComponentModel.Browsable(false)]
        public ExchangeItemReference ExchangeItemReference
        {
            get
            {
                // The getter always returns null. The property exists for its token attribute, and
                // ManageBindings advertises a binding under the same ExchangeItemReference name.
                return null;
            }
        }

        /// <summary>
        /// Allows user to select Exchange webservice.
        /// </summary>
        [EditControl(typeof(Workflow.Activities.Exchange.UI.ExchangeServerEditControl), false)]
        [SRDisplayName("Exchange_WebService_Name")]
        [Sortable(11)]
        public virtual string WebServiceId
        {
            get
            {
                return this.serverId;
            }
            set
            {
                // Only a real change raises a notification, so writing the same id back, as
                // ReadProperties or the attached-property setter may do, causes no refresh.
                if (this.serverId != value)
                {
                    string oldValue = this.serverId;
                    this.serverId = value;

                    this.OnPropertyChanged(WebServiceIdPropertyName, oldValue, value);
                    // The summary format refers to the web service reference, which is resolved
                    // from this id, so the root summary is redrawn after the id changes.
                    this.RefreshRootSummary();
                }
            }
        }
        
        /// <summary>
        /// Gets options to create a new Exchange item and the detail of which Exchange item is is to be created.
        /// </summary>
        [EditControl(typeof(Workflow.Activities.Exchange.UI.CreateExchangeItemEditControl),false)]
        [SRDisplayName("Exchange_Item")]
        [Sortable(13)]
        public CreateExchangeItemOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                // Replacing the whole options object also replaces the AssignTo and
                // AdvancedOptions values that live inside it. Only the Options change is reported
                // here.
                if (this.options != value)
                {
                    CreateExchangeItemOptions oldValue = this.options;
                    this.options = value;

                    this.OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets who the person group to take the Exchange item task we are creating.
        /// </summary>
        [SRDisplayName("ExchangeItemAssignTo_Property_Name")]
        [SRInstructions("ExchangeItemAssignTo_Property_Instructions")]
        [EditControl(typeof(AssignToEditControl), false)]
        [Sortable(15)]
        public string AssignTo
        {
            get
            {
                // The value lives inside Options rather than in a field of the proxy, so it is
                // saved and loaded as part of the options XML.
                return this.Options.AssignToProperty;
            }
            set
            {
                if (this.Options.AssignToProperty != value)
                {
                    string oldValue = this.Options.AssignToProperty;
                    this.Options.AssignToProperty = value;

                    this.OnPropertyChanged(AssignToPropertyName, oldValue, value);
                    // The root summary is refreshed here, as it is for WebServiceId, after the
                    // base change notification.
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// Gets advanced options that pertain to the creation of the Exchange item.
        /// </summary>
        [Category("Advanced")]
        [Sortable(15)]
        [SRDisplayName("Exchange_AdvancedOptions")]
        [EditControl(typeof(AdvancedExchangeOptionsEditControl),false)]
        public AdvancedOptions AdvancedOptions
        {
            get
            {
                return this.options.AdvancedOptions;
            }
            set
            {
                // Stored on the options object. SetProperty writes Options.AdvancedOptions
                // directly and does not pass through this setter or its notification.
                if (this.options.AdvancedOptions != value)
                {
                    AdvancedOptions oldValue = this.options.AdvancedOptions;
                    this.options.AdvancedOptions = value;
                    this.OnPropertyChanged(AdvancedOptionsPropertyName, oldValue, value);
                }
            }
        }

        #region IAttachedProperty Members
        // Type of the PropId variable this activity uses to attach a parameter
        string IAttachedPropertyActivity<WorkflowWebService>.AttachedPropertyId
        {
            // The attached-property id is the web service id, and sets go through the WebServiceId
            // setter with its change check, notification and summary refresh.
            get { return this.WebServiceId; }
            set { this.WebServiceId = value; }
        }

        /// <summary>
        /// Gets the WorkflowWebService object referenced by the AttachedPropertyId (the numeric identifier
        /// of the WorkflowWebServiceReference assigned to the Props variable of the proxy).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public WorkflowWebService WorkflowWebServiceReference
        {
            get
            {
                // Returns null when the root activity is not an attached-property container, when
                // it has no web service collection, or when the lookup for serverId finds nothing.
                // Callers such as Publish and validation handle that null.
                IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
                if (container != null)
                {
                    WorkflowWebServiceCollection webServices = AttachedPropertyUtils.GetWebServices(container, true);
                    if (webServices != null)
                    {
                        return webServices.GetPropertyNoDefaultForEmptyId(this.serverId);
                    }
                }

                return null;
            }
        }


        #endregion

        #region IRenamedTokensTarget Members

        /// <summary>
        /// Builds a new list with the same order and length as fieldValues. Each invariant string
        /// of each field goes through ActivityTokenUtil.UpdateNameOfTokens. A field with no changed
        /// string is added as the same instance. A field with any changed string is cloned and
        /// given a new array where the unchanged strings keep their positions. For example, if only
        /// the second of three strings changes, the clone holds the first and third as they were
        /// and the new second. Returns true when at least one field was cloned.
        /// </summary>
        public static bool UpdateNameOfTokens(List<ExchangeItemFieldData> fieldValues, string oldName, string newName, TokenRenamedPart part,
            object data, out List<ExchangeItemFieldData> newFieldValues)
        {
            bool returnValue = false;
            newFieldValues = new List<ExchangeItemFieldData>();
            foreach (ExchangeItemFieldData value in fieldValues)
            {
                bool modifiedValue = false;
                List<string> newValues = new List<string>();
                foreach (string invariantData in value.InvariantData)
                {
                    string newInvariantData;
                    if (ActivityTokenUtil.UpdateNameOfTokens(invariantData, oldName, newName, part, data, out newInvariantData))
                    {
                        newValues.Add(newInvariantData);
                        modifiedValue = true;
                    }
                    else
                    {
                        newValues.Add(invariantData);
                    }
                }
                if (modifiedValue)
                {
                    ExchangeItemFieldData newEIFV = value.Clone();
                    newEIFV.InvariantData = newValues.ToArray();
                    newFieldValues.Add(newEIFV);
                    returnValue = true;
                    continue;
                }
                else
                {
                    newFieldValues.Add(value);
                }
            }
            return returnValue;
        }
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            List<ExchangeItemFieldData> newFieldValues;
            // The field values are copied into a new list before the static helper walks them.
            if (UpdateNameOfTokens(new List<ExchangeItemFieldData>(this.options.ExchangeItem.Fields.Values), oldName, newName, part, data, out newFieldValues))
            {
                // The options are replaced by their clone before any field is set. Every field in
                // the new list is then applied to the clone's item, including fields that did not
                // change.
                this.options = this.options.Clone();
                foreach (ExchangeItemFieldData value in newFieldValues)
                {
                    this.options.ExchangeItem.SetFieldDataIfApplicable(value);
                }
                // The Options property refresh is requested directly with its own flags instead of
                // going through OnPropertyChanged, and the activity summary is redrawn afterwards.
                this.NotifyPropertyRefresh(OptionsPropertyName, false, false, true);
                this.Description.RefreshSummary();
            }
        }
        #endregion
        #region ITokenOwner Members

        /// <summary>
        /// Returns an empty list when there is no item. Otherwise it adds an item-type token and an
        /// Id token, then walks the fields in use. A MultipleSmtp field adds an internal-only
        /// readable-object token, a Subject field adds a string token, and any other field adds no
        /// token. Token names come from the field enum's ToString.
        /// </summary>
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            List<Token> tokens = new List<Token>();
            
            if (this.Options.ExchangeItem != null)
            {
                // The item type of the entry created
                tokens.Add(new Token(this.SafeName, LFEXSH.ExchangeItem_TokenName_ItemType,
                    typeof(string), null, false, TokenMetaTypes.Proxy));

                // Id of the exchange item created
                tokens.Add(new Token(this.SafeName, CommonWorkflowStrings.Id,
                    typeof(string), null, false, TokenMetaTypes.Public | TokenMetaTypes.Id));

                // Exchange items' fields in use
                foreach (ExchangeItemFieldData fieldData in this.Options.ExchangeItem.GetFieldsInUse())
                {
                    if (fieldData.FieldType == ExchangeItemFieldType.MultipleSmtp)
                    {
                        Token requiredToken = new Token(this.SafeName, fieldData.FieldName.ToString(),
                            fieldData.GetFieldObjectType(), null, false, Token.ReadableObject);
                        requiredToken.MetaFlags |= TokenMetaFlags.InternalOnly;
                        tokens.Add(requiredToken);
                    }
                    if (fieldData.FieldName == ExchangeItemField.Subject)
                    {
                        Token subjectToken = new Token(this.SafeName, ExchangeItemField.Subject.ToString(),
                            fieldData.GetFieldObjectType(), null, false, TokenMetaTypes.Proxy | TokenMetaTypes.String);
                        tokens.Add(subjectToken);
                    }
                }

            }

            return tokens;
        }

        #endregion

        #region IManageBindingSources Members

        /// <summary>
        /// Only Options is listed, and ManageBindings reads only options.ExchangeItem, so nothing
        /// else affects the bindings it offers.
        /// </summary>
        public ReadOnlyCollection<string> GetDependentProperties()
        {
            List<string> properties = new List<string>();
            properties.Add(OptionsPropertyName);
            return properties.AsReadOnly();
        }

        /// <summary>
        /// Adds at most one binding. It is added only when the caller asks for
        /// ExchangeItemReference and an item exists. The binding's name is ExchangeItemReference
        /// and its display text is the enum display name of the item's type, so a Task item yields
        /// the display name of the Task type.
        /// </summary>
        public void ManageBindings(IList<BindablePropertyInfo> bindings, ManageBindingsContext context)
        {
            // We are providing ExchangeItemReference
            if (context.BindingTypes.Contains(typeof(ExchangeItemReference)) && this.options.ExchangeItem != null)
            {
                string referencePropertyName = ExchangeItemReferencePropertyName;
                string referenceDisplayName = AttributeHelper.GetEnumDisplayName(this.options.ExchangeItem.ItemType);
                BindablePropertyInfo bindingInfo = new BindablePropertyInfo(referencePropertyName, referenceDisplayName, referenceDisplayName, false, true, typeof(ExchangeItemReference));
                bindings.Add(bindingInfo);
            }
        }
        #endregion
        #region IActivityProxyEx Members

        /// <summary>
        /// WorkflowWebServiceReference can be read here but not set, and it is not listed by
        /// GetPropertyNames. Unknown names fall through to the base class.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            if (propertyName == AssignToPropertyName)
            {
                return this.AssignTo;
            }
            if (propertyName == AdvancedOptionsPropertyName)
            {
                return this.Options.AdvancedOptions;
            }
            if (propertyName == WebServiceIdPropertyName)
            {
                return this.WebServiceId;
            }
            if (propertyName == WorkflowWebServiceReferencePropertyName)
            {
                return this.WorkflowWebServiceReference;
            }
            
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Values are cast directly, so a value of the wrong type throws InvalidCastException. A
        /// null value is accepted by these casts.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                this.Options = (CreateExchangeItemOptions)value;
                return true;
            }
            if (propertyName == AssignToPropertyName)
            {
                this.AssignTo = (string)value;
                return true;
            }
            if (propertyName == AdvancedOptionsPropertyName)
            {
                // Assigns on the options object directly, so this path raises no OnPropertyChanged
                // and no property refresh, unlike the other three names.
                this.Options.AdvancedOptions = (AdvancedOptions)value;
                return true;
            }
            if (propertyName == WebServiceIdPropertyName)
            {
                this.WebServiceId = (string)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The four names are appended after the base names. ExchangeItemReference and
            // WorkflowWebServiceReference are not included.
            List<string> value = new List<string>(base.GetPropertyNames());
            value.Add(WebServiceIdPropertyName);
            value.Add(OptionsPropertyName);
            value.Add(AdvancedOptionsPropertyName);
            value.Add(AssignToPropertyName);
            return value.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            //  Workflow web service
            WorkflowWebService webservice = this.WorkflowWebServiceReference;
            if (webservice != null)
            {
                // The runtime activity receives the web service's display name as ServerName, not
                // the stored id. When the id does not resolve, ServerName is set to null.
                publisher.AssignToProperty(this, "ServerName", webservice.Name);
            }
            else
            {
                publisher.AssignToProperty(this, "ServerName", null);
            }

            // options
            publisher.AssignToProperty(this, CreateExchangeItemActivity.OptionsPropertyName, this.options);
        }

        #endregion

        #region XML Helpers

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // The order here (base properties, the web service id element, then the options XML)
            // must match ReadProperties, which reads positionally without checking element names.
            writer.WriteElementString(WebServiceIdPropertyName, this.serverId);
            this.options.WriteXml(writer, null);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Loading goes through the WebServiceId setter, so a changed id raises a notification
            // and a summary refresh during load.
            this.WebServiceId = reader.ReadElementContentAsString();
            // The options XML is read into the existing options object rather than a new one, so
            // no Options change notification is raised here.
            this.Options.ReadXml(reader, null, null);
        }

        #endregion

        #region ProxyDescriptor Helpers

        /// <summary>
        /// Each of the four known property names triggers NotifyPropertyRefresh for that same name
        /// with the same flags. Any other name gets only the base handling.
        /// </summary>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);
            if (property == WebServiceIdPropertyName)
            {
                this.NotifyPropertyRefresh(WebServiceIdPropertyName, false, true, false);
            }
            if (property == OptionsPropertyName)
            {
                this.NotifyPropertyRefresh(OptionsPropertyName, false, true, false);
            }
            if (property == AdvancedOptionsPropertyName)
            {
                this.NotifyPropertyRefresh(AdvancedOptionsPropertyName, false, true, false);
            }
            if (property == AssignToPropertyName)
            {
                this.NotifyPropertyRefresh(AssignToPropertyName, false, true, false);
            }
        }

        #endregion

        #region Validation Helpers

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // The web service check runs only when the proxy has a root activity, since
            // WorkflowWebServiceReference depends on it.
            if (propertyName == WebServiceIdPropertyName)
            {
                if (this.RootActivity != null)
                {
                    //get the workflow webservice by Id. 
                    WorkflowWebService webServiceInstance = this.WorkflowWebServiceReference;
                    // An unresolved reference and a reference with an empty name report the same
                    // no-server error.
                    if (webServiceInstance == null || string.IsNullOrEmpty(webServiceInstance.Name))
                    {
                        collection.AddError(LFEXSH.Validation_SharepointNoServer);
                    }
                    else if (webServiceInstance.Id < 0)
                    {
                        collection.AddError(WER.FormatErrorMessage(WEC.CustomWorkflowActivity_WorkflowRef_Removed, webServiceInstance.Name), WEC.CustomWorkflowActivity_WorkflowRef_Removed);
                    }
                }
            }
            else if (propertyName == OptionsPropertyName)
            {
                if (this.options.ExchangeItem != null)
                {
                    IExchangeFieldValidator exchangeFieldValidator = new ExchangeFieldValidator();
                    List<ExchangeItemFieldData> fieldData = this.options.ExchangeItem.GetFieldsInUse();
                    // An item with no fields in use gets the empty-options error, and validation
                    // of Options stops there.
                    if (fieldData.Count == 0)
                    {
                        collection.AddError(WER.GetErrorMessage(WEC.ExchangeItemActivity_Exchange_EmptyOptionsError));
                        return;
                    }
                    foreach (ExchangeItemFieldData field in fieldData)
                    {
                        // Fields flagged as not visible in the UI are skipped, so they never
                        // produce errors.
                        if (!field.IsNotVisibleInUI)
                        {
                            if (field.Values.Length > 0)
                            {
                                // Each value is checked in turn. The break stops at the first
                                // failing value, so a field reports at most one validator message.
                                foreach (string value in field.Values)
                                {
                                    string errorMessage;
                                    if (!exchangeFieldValidator.ValidateField(field, value, out errorMessage))
                                    {
                                        collection.AddError(errorMessage);
                                        break;
                                    }
                                }
                            }
                            else if (field.Values.Length == 0)
                            {
                                string errorMessage;
                                // A field with no values is validated against an empty string. On
                                // failure it reports the generic empty-options error rather than
                                // the validator's own message.
                                if (!exchangeFieldValidator.ValidateField(field, string.Empty, out errorMessage))
                                {
                                    // required field will not be empty
                                    collection.AddError(WER.GetErrorMessage(WEC.ExchangeItemActivity_Exchange_EmptyOptionsError));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A missing item also reports the empty-options error.
                    collection.AddError(WER.GetErrorMessage(WEC.ExchangeItemActivity_Exchange_EmptyOptionsError));
                    return;
                }
            }
            else if (propertyName == AssignToPropertyName)
            {
                IExchangeFieldValidator exchangeFieldValidator = new ExchangeFieldValidator();
                string errorMessage;
                // An empty or null AssignTo is not checked here. When a value exists, it is
                // validated against the item's AssignTo field, fetched through GetField with true
                // as its second argument.
                if (!string.IsNullOrEmpty(this.AssignTo) && this.options != null && this.options.ExchangeItem != null)
                {
                    if (!exchangeFieldValidator.ValidateField(options.ExchangeItem.GetField(ExchangeItemField.AssignTo, true), this.AssignTo, out errorMessage))
                    {
                        collection.AddError(errorMessage);
                    }
                }
            }
        }
        #endregion
    }
}
