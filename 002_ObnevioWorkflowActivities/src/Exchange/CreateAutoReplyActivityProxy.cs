/*
 * Design-time proxy for the auto-reply task. It stores the chosen Exchange web service id and a
 * CreateAutoReplyOptions object, exposes them by name to the workflow designer, validates them,
 * and hands them to the published task. The recipient address has no field of its own: AssignTo
 * reads and writes Options.SmtpAddress, so the address is saved and published inside the options.
 * Each setter raises OnPropertyChanged, which asks the designer to refresh that property, and then
 * refreshes the root summary. WriteProperties and ReadProperties must keep the same order: the
 * service id element first, then the options element.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// Creates automatic replies when the assigned recipients are out-of-office.
    /// </summary>
    /// 
    [DesignerVisible(true)]
    [SRBitmap("CreateAutoReplyActivity")]
    [SRDescription("CreateAutoReplyActivity_Desc")]
    [SRCategory("CategoryExchange")]
    [SRDisplayName("CreateAutoReplyActivity_Name")]
    [SRFormatSummary("CreateExchangeItem_SummaryFormat", new string[] { WorkflowWebServiceReferencePropertyName, OptionsPropertyName })]
    [HelpTopic("Resources/Activities/Create AutoReply Item")]
    [System.ComponentModel.Designer(typeof(UI.CreateAutoReplyValidator), typeof(Obnevio.Workflow.LFValidatorBase))]
    [System.ComponentModel.DefaultProperty(OptionsPropertyName)]
    [ProxyForAttribute(typeof(CreateAutoReplyTaskActivity))]
    public class CreateAutoReplyActivityProxy : ActivityProxyEx, ITokenRenamedTarget, IManageTokens
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the id of the web service used to reach the Exchange server.
        /// </summary>
        [SRDisplayName("Exchange_WebService_Name")]
        [EditControl(typeof(UI.ExchangeServerEditControl))]
        [Sortable(11)]
        public virtual string WebServiceId
        {
            get
            {
                return serverId;
            }
            set
            { 
                // Only a real change notifies, so assigning the same id again does nothing.
                if(serverId != value)
                {
                    string oldValue = serverId;
                    serverId = value;
                    OnPropertyChanged(WebServiceIdPropertyName, oldValue, value);
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// Gets or sets the options for <see cref="CreateAutoReplyActivityProxy"/>.
        /// </summary>
        [EditControl(typeof(UI.CreateAutoReplyEditControl))]
        [Sortable(13)]
        [CreateAutoReplyOptionsSummary]
        [SRDisplayName("AutoReplyProperty_Name")]
        public CreateAutoReplyOptions Options
        {
            get { return options;  }
            set
            {
                // This is a reference comparison, since CreateAutoReplyOptions defines no !=
                // operator. Assigning a clone with equal values still counts as a change and
                // notifies.
                if (options != value)
                {
                    CreateAutoReplyOptions oldValue = options;
                    options = value;
                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// Gets or sets the recipient/recipients whose out-of-office settings may be modified by this activity, or a token.
        /// </summary>
        [EditControl(typeof(UI.AssignToEditControl))]
        [Sortable(12)]
        [SRInstructions("AutoReplyAssignTo_Property_Instructions")]
        [SRDisplayName("AutoReplyAssignTo_Property_Name")]
        public string AssignTo
        {
            get
            {
                // The address lives in the options object, which its WriteXml writes as the
                // StmpAddress attribute.
                return Options.SmtpAddress;
            }
            set
            {
                if (Options.SmtpAddress != value)
                {
                    string oldValue = Options.SmtpAddress;
                    Options.SmtpAddress = value;
                    OnPropertyChanged(AssignToPropertyName, oldValue, value);
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// The web service selected by <see cref="WebServiceId"/> in the workflow definition.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public WorkflowWebService WorkflowWebServiceReference
        {
            get
            {
                // The service list is attached to the workflow's root activity. A root that is not
                // an attached-property container gives null.
                IAttachedPropertyContainer attachedPropertyContainer = this.RootActivity as IAttachedPropertyContainer;
                if (attachedPropertyContainer != null)
                {
                    // get the server list from the workflow definition
                    WorkflowWebServiceCollection servers = AttachedPropertyUtils.GetWebServices(attachedPropertyContainer, true);
                    // A missing collection also gives null, which ValidateProperty reports as no
                    // server and Publish turns into a null server name.
                    if (servers != null)
                    {
                        // find the selected server object
                        return servers.GetPropertyNoDefaultForEmptyId(serverId);
                    }
                }
                return null;
            }
        }
        #endregion
        #region Public Methods

        public CreateAutoReplyActivityProxy()
        {
            // Options start with their class defaults (Enabled, Known external audience, empty
            // texts). The service id starts as the empty Guid string, which ValidateProperty then
            // checks against the workflow's services.
            options = new CreateAutoReplyOptions();
            serverId = Guid.Empty.ToString();
        }

        /// <summary>
        /// Notifies the property that a token has been renamed
        /// </summary>
        public void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string output;
            // Each text is rewritten only if it contains the renamed token. AssignTo is written
            // straight into options.SmtpAddress, bypassing the setter, so no change event fires.
            // The designer is told to refresh and revalidate instead.
            if (ActivityTokenUtil.UpdateNameOfTokens(this.AssignTo, oldName, newName, part, data, out output))
            {
                this.options.SmtpAddress = output;
                NotifyPropertyRefresh(AssignToPropertyName, true, false, true);
                RefreshPropertyValidationErrors(AssignToPropertyName);
            }
            // The four option texts share one refresh, sent once after all are checked. For
            // example, renaming a token used in both replies gives a single Options refresh.
            bool optionsChanged = false;
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.StartDateTime, oldName, newName, part, data, out output))
            {
                this.options.StartDateTime = output;
                optionsChanged = true;
            }
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.EndDateTime, oldName, newName, part, data, out output))
            {
                this.options.EndDateTime = output;
                optionsChanged = true;
            }
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.InternalReply, oldName, newName, part, data, out output))
            {
                this.options.InternalReply = output;
                optionsChanged = true;
            }
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.ExternalReply, oldName, newName, part, data, out output))
            {
                this.options.ExternalReply = output;
                optionsChanged = true;
            }
            if (optionsChanged)
            {
                NotifyPropertyRefresh(OptionsPropertyName, true, false, true);
                RefreshPropertyValidationErrors(OptionsPropertyName);
            }
            if (!string.IsNullOrEmpty(output))
            {
                this.Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Gets an array of tokens that the proxied activity manages.
        /// </summary>
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            // The options contribute the start and end date tokens, and the recipient is added as
            // a string email-address token. Three tokens are returned, all named under this
            // activity's SafeName.
            List<Token> tokens = this.options.GetManagedTokens(culture, this.SafeName);
            Token assignTo = new Token(this.SafeName, AssignToPropertyName, typeof(string), null, false, TokenMetaTypes.EmailAddress);
            tokens.Add(assignTo);
            return tokens;
        }

        #endregion
        #region ActivityProxyEx Implementation

        // Maps designer property names to the typed properties; unknown names go to the base
        // class.
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            else if (propertyName == AssignToPropertyName)
            {
                return this.AssignTo;
            }
            else if (propertyName == WebServiceIdPropertyName)
            {
                return this.WebServiceId;
            }
            else if (propertyName == WorkflowWebServiceReferencePropertyName)
            {
                // This value can be read by name, but SetProperty has no branch for it, so setting
                // it falls through to the base.
                return this.WorkflowWebServiceReference;
            }
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // A cast throws InvalidCastException if the value has another type; null passes
                // both casts.
                this.Options = (CreateAutoReplyOptions)value;
                return true;
            }
            else if (propertyName == AssignToPropertyName)
            {
                this.AssignTo = (string)value;
                return true;
            }
            else if (propertyName == WebServiceIdPropertyName)
            {
                this.WebServiceId = (string)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Base names come first, then this proxy's three settable properties;
            // WorkflowWebServiceReference is not listed.
            return new List<string>(base.GetPropertyNames())
            {
                WebServiceIdPropertyName,
                OptionsPropertyName,
                AssignToPropertyName
            }.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The task receives the service name, not its id, and null if the id does not resolve
            // to a service.
            WorkflowWebService server = this.WorkflowWebServiceReference;
            // assign the server name to the task
            publisher.AssignToProperty(this, "ServerName", server != null ? server.Name : null);
            // The task receives the options object itself, which also carries the recipient
            // address.
            publisher.AssignToProperty(this, OptionsPropertyName, this.Options);
        }
        
        public ReadOnlyCollection<string> GetDependentProperties()
        {
            return new List<string>() { WebServiceIdPropertyName, OptionsPropertyName, AssignToPropertyName }.AsReadOnly(); 
        }
        #endregion
        #region ActivityProxy Overrides

        /// <summary>
        /// Writes the proxy to XML.
        /// </summary>
        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            // This element order is what ReadProperties expects: the id element, then the options
            // element.
            writer.WriteElementString(WebServiceIdPropertyName, this.serverId);
            this.options.WriteXml(writer, null);
        }

        /// <summary>
        /// Reads the proxy from XML.
        /// </summary>
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads the id element's text. Going through the setter raises change notification and
            // a summary refresh during load.
            this.WebServiceId = reader.ReadElementContentAsString(); 
            // CreateAutoReplyOptions.ReadXml reports an unexpected-element error if the reader is
            // not on its element. Version and provider are passed as null.
            this.Options.ReadXml(reader, null, null);
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // Base handling runs first; then only the property that changed is refreshed in the
            // designer.
            base.OnPropertyChanged(property, oldValue, newValue);
            if (property == WebServiceIdPropertyName)
            {
                NotifyPropertyRefresh(WebServiceIdPropertyName, false, true, false);
            }

            if (property == OptionsPropertyName)
            {
                NotifyPropertyRefresh(OptionsPropertyName, false, true, false);
            } 

            if (property == AssignToPropertyName)
            {
                NotifyPropertyRefresh(AssignToPropertyName, false, true, false);
            } 
        }

        /// <summary>
        /// Validates the specified property.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == WebServiceIdPropertyName)
            {
                // Without a root activity no service lookup is possible, so no error is added.
                if (this.RootActivity != null)
                {
                    // search for the selected server
                    var server = this.WorkflowWebServiceReference;
                    // A missing service, or one with an empty name, gives the no-server error.
                    if (server == null || string.IsNullOrEmpty(server.Name))
                    {
                        collection.AddError(Resources.Validation_SharepointNoServer);
                    }
                    else if (server.Id < 0)
                    {
                        // A service with a negative Id gets the deleted-service message, built
                        // from WorkflowWebServiceDeletedErrorCode and the service name.
                        collection.AddError(WER.FormatErrorMessage(WorkflowWebServiceDeletedErrorCode, server.Name), WorkflowWebServiceDeletedErrorCode);
                    }
                }
            }
            else if (propertyName == OptionsPropertyName)
            {
                // Dates are checked only for Scheduled; Enabled or Disabled options accept any
                // start and end text.
                if (this.options.AutoReplyState == OutOfOfficeState.Scheduled)
                {
                    DateTime startT;
                    // Each end is acceptable if it parses as a date in the current culture or
                    // contains a token. A token's value is not known here, so only literal dates
                    // are compared below.
                    bool whetherStarT = DateTime.TryParse(this.options.StartDateTime, out startT);
                    bool whetherStarTT = TokenParser.HasTokens(this.options.StartDateTime);
                    DateTime endT;
                    bool wheteherEndT = DateTime.TryParse(this.options.EndDateTime, out endT);
                    bool wheteherEndTT = TokenParser.HasTokens(this.options.EndDateTime);
                    bool hasVisited = false;
                    string startError = this.options.StartDateTime;
                    // Both ends are checked before one Invalid_TimeWindow error is added, so a
                    // single message names both values. A blank end is shown by its empty-text
                    // resource. Example: blank start and a token end give one error with the
                    // empty-start text and the token string.
                    if (string.IsNullOrWhiteSpace(this.options.StartDateTime))
                    {
                        startError = Resources.Empty_Start_DateTime;
                        hasVisited = true;
                    }
                    else if (!whetherStarT && !whetherStarTT)
                    {
                        startError = this.options.StartDateTime;
                        hasVisited = true;
                    }
                    string endError = this.options.EndDateTime;
                    if (string.IsNullOrWhiteSpace(this.options.EndDateTime))
                    {
                        endError = Resources.Empty_End_DateTime;
                        hasVisited = true;
                    }
                    else if (!wheteherEndT && !wheteherEndTT)
                    {
                        endError = this.options.EndDateTime;
                        hasVisited = true;
                    }
                    if(hasVisited)
                    {
                        collection.AddError(Resources.Invalid_TimeWindow, startError, endError);
                    }

                    // Order is checked only when both ends parse. An end equal to or before the
                    // start adds Invalid_DateTime and returns, so the past-end check is skipped.
                    if (whetherStarT)
                    {
                        if (wheteherEndT && endT <= startT)
                        {
                            collection.AddError(string.Format(Resources.Invalid_DateTime, this.options.StartDateTime, this.options.EndDateTime));
                            return;
                        }
                    }
                    // An end already in the past at validation time is rejected, while a past
                    // start alone is not. A tokenized end skips this check.
                    if (wheteherEndT && endT < DateTime.Now)
                    {
                        collection.AddError(string.Format(Resources.Invalid_EndTime,this.options.EndDateTime));
                        return;
                    }
                }
            }
            else if (propertyName == AssignToPropertyName)
            {
                if (string.IsNullOrWhiteSpace(AssignTo))
                    collection.AddError(Resources.Empty_Email);
                else if (!CreateAutoReplyOptions.IsEmailOrToken(this.AssignTo))
                {
                    collection.AddError(Resources.Invalid_Email, AssignTo);
                }
            }
        }
        #endregion
        #region Private Properties
        // options is created by the constructor and also holds the AssignTo value.
        private CreateAutoReplyOptions options;
        private string serverId;
        private const string WebServiceIdPropertyName = "WebServiceId";
        private const string OptionsPropertyName = "Options";
        // Unlike the other property names, this one is public, so other code can refer to it.
        public const string AssignToPropertyName = "AssignTo";
        private const string WorkflowWebServiceReferencePropertyName = "WorkflowWebServiceReference";
        private const int WorkflowWebServiceDeletedErrorCode = 728;
        #endregion
    }
}
