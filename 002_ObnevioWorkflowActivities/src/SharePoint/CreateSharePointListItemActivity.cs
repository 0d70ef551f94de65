using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

using Obnevio.Serialization;
using System.Workflow.ComponentModel.Serialization;
using System.ComponentModel;
using System.Xml;
using System.Drawing.Design;
using Obnevio.Workflow.Activities.SharePoint.UI;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System.Collections.ObjectModel;
using Obnevio.Workflow.Runtime;
using WER = Obnevio.Workflow.WER;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.SharePoint.Runtime;
using Resources = Obnevio.Workflow.Resources;
using System.Linq;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// The activity creates a new SharePoint list item.
    /// </summary>
    public class CreateSharePointListItemActivity : TaskActivityBase
    {
        private const int TaskServiceNotFoundErrorCode = 512;
        private const int NoExternalConnectionErrorCode = 662;

        /// <summary>
        /// The name of the dependency property that represents the returned list item.
        /// </summary>
        public const string ListItemPropertyName = "ListItem";

        /// <summary>
        /// The name of the dependency property that represents the SharePoint ServerName set in the external object setting.
        /// </summary>
        public const string ServerNamePropertyName = "ServerName";

        /// <summary>
        /// The name of the dependency property that represents the activity options.
        /// Inherited from ITaskOptions. <see cref="ITaskOptions"/> for details.
        /// </summary>
        public static string OptionsPropertyName = "Options";

        /// <summary>
        /// The dependency property that represents the SharePoint server.
        /// </summary>
        public static DependencyProperty ServerNameProperty = DependencyProperty.Register(ServerNamePropertyName, typeof(string), typeof(CreateSharePointListItemActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        /// <summary>
        /// The dependency property that represents the activity options.
        /// Inherited from ITaskOptions. <see cref="ITaskOptions"/> for details.
        /// </summary>
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(CreateSharePointListItemOptions), typeof(CreateSharePointListItemActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        /// <summary>
        /// The dependency property that represents the returned list item.
        /// </summary>
        public static DependencyProperty ListItemProperty = DependencyProperty.Register(ListItemPropertyName, typeof(SharePointListItemReference), typeof(CreateSharePointListItemActivity));

        /// <summary>
        /// Gets or sets the returned list item.
        /// </summary>
        /// <value>The list item.</value>
        public SharePointListItemReference ListItem
        {
            get { return (SharePointListItemReference)GetValue(ListItemProperty); }
            set { SetValue(ListItemProperty, value); }
        }

        /// <summary>
        /// The name of the SharePoint server configured with the workflow web service.
        /// </summary>
        public virtual string ServerName
        {
            get { return (string)GetValue(ServerNameProperty); }
            set { SetValue(ServerNameProperty, value); }
        }

        /// <summary>
        /// The activity options.
        /// </summary>
        public CreateSharePointListItemOptions Options
        {
            get { return (CreateSharePointListItemOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        /// <summary>
        /// Override to perform task actions.
        /// </summary>
        /// <param name="executionContext">The <see cref="ActivityExecutionContext"/> in which the activity executes.</param>
        /// <returns>A value from the ActivityExecutionStatus enumeration.</returns>
        protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            ISharePointActivityTaskService taskService = ActivityUtils.GetService<ISharePointActivityTaskService>(executionContext);
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            // A missing service closes the activity with only a warning, so the workflow carries
            // on without creating the item.
            if (taskService == null || tokenService == null)
            {
                TrackWarning(WER.NewInvalidOperationException(TaskServiceNotFoundErrorCode, "ISharePointActivityTaskService"));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }

            Activities.SharePoint.Runtime.CreateSharePointListItemTaskOptions taskOptions = CreateTaskOptions(executionContext, tokenService);
            // A null server name means no web service was attached when the proxy was published.
            if (taskOptions.ServerName == null)
            {
                TrackError(WER.NewInvalidOperationException(NoExternalConnectionErrorCode, ServerName));
                return ActivityExecutionStatus.Closed;
            }

            string connection = ServerApplication.GetOptions().GetExternalObjectXml(taskOptions.ServerName, WorkflowExternalObjectType.ServiceReference, true);
            if (String.IsNullOrWhiteSpace(connection))
                throw WER.NewInvalidOperationException(NoExternalConnectionErrorCode, taskOptions.ServerName);

            var webService = new ComponentModel.Objects.WebServiceProperties();
            webService.LoadXml(connection, "WebService", null, null, true);

            ExecuteTaskOptions options = CreateExecuteOptions(executionContext);
            // The web service setting decides whether the task may run inline or must always be
            // queued.
            options.NeverExecuteDirectly = webService.RunActivitiesAsTasks;

            // Must be set before Execute, since the web service is not carried in the serialized
            // options.
            taskOptions.SetWebService(webService);
            ExecuteTaskResult results = taskService.Execute(options, taskOptions);
            this.TaskToken = results.TaskToken;
            // Pending leaves the activity executing until the task runtime reports completion;
            // otherwise the direct results are processed now.
            if (results.Status == ExecuteTaskStatus.Pending)
            {
                return ActivityExecutionStatus.Executing;
            }

            return ProcessTaskDirectlyExecutedEvent(executionContext, results.DirectExecuteResults);
        }

        /// <summary>
        /// Gets the task service.
        /// </summary>
        /// <param name="context">The <see cref="ActivityExecutionContext"/> in which the activity executes.</param>
        /// <returns>The ITaskService.</returns>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return context.GetService<ISharePointActivityTaskService>();
        }

        /// <summary>
        /// Process results from completeing execute task.
        /// </summary>
        /// <param name="executionContext">The <see cref="ActivityExecutionContext"/> in which the activity executes.</param>
        /// <param name="results">The results from completing the execute task.</param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            SharePointListItemReference item;
            // On failure an empty reference is still stored, so ListItem is never null after
            // results are processed.
            if (results.SuccessWithResults)
            {
                item = results.GetFirstResult<Activities.SharePoint.Runtime.CreateSharePointListItemTaskResult>().Reference;
            }
            else
            {
                item = new SharePointListItemReference();
            }
            // The server name is stamped on the reference here, whatever the task result held.
            item.ServerName = ServerName;
            this.ListItem = item;

            base.ProcessResults(executionContext, results);
            return;
        }

        private Activities.SharePoint.Runtime.CreateSharePointListItemTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            var taskOptions = new Activities.SharePoint.Runtime.CreateSharePointListItemTaskOptions();

            // Cloned so token resolution never changes the activity's own options between runs.
            taskOptions.ProxyOptions = this.Options.Clone();

            taskOptions.ProxyOptions.ListName = tokenService.ResolveTokens(executionContext.Activity, taskOptions.ProxyOptions.ListName);
            taskOptions.ServerName = this.ServerName;
            taskOptions.ProxyOptions.Folder = tokenService.ResolveTokens(executionContext.Activity, taskOptions.ProxyOptions.Folder);
            // Url is resolved only when set, so a null stays null.
            if (taskOptions.ProxyOptions.Url != null)
            {
                taskOptions.ProxyOptions.Url = tokenService.ResolveTokens(executionContext.Activity, taskOptions.ProxyOptions.Url);
            }

            //resolve field data
            ResolveTokenOptions resolveOptions = new ResolveTokenOptions(null, executionContext.Activity, false, ResolveTokenMethod.BeginOrEnd);
            foreach (SharePointFieldActivityData field in taskOptions.ProxyOptions.FieldData)
            {
                List<object> resolvedFieldData = new List<object>();
                // One data entry can resolve to several values, so the resolved array may be
                // longer than the original.
                for (int i = 0; i < field.Data.Length; i++)
                {
                    if (field.IsSupportedType)
                    {
                        string prefix = GetPrefix(field.Data[i], field.FieldType);
                        resolveOptions.Text = field.Data[i];
                        if (prefix != null)
                        {
                            // The prefix is stripped before resolving so a token right after it is
                            // still found, then put back on each result. For example
                            // "User:[token]" that yields "a" and "b" becomes "User:a" and
                            // "User:b".
                            resolveOptions.Text = resolveOptions.Text.Remove(0, prefix.Length);
                        }
                        ResolveTokenResults resolved = tokenService.ResolveTokens(resolveOptions);
                        List<object> resultsList = new List<object>();
                        resolved.AddResultValuesToList(resultsList, true); // tokens, like user group token, return List<string>. Adding everything in a single list allows multiple tokens
                        if (prefix != null)
                        {
                            for (int j = 0; j < resultsList.Count; j++)
                            {
                                resultsList[j] = $"{prefix}{resultsList[j]}";
                            }
                        }
                        resolvedFieldData.AddRange(resultsList);
                    }
                    else
                    {
                        // Unsupported field types pass through unchanged.
                        resolvedFieldData.Add(field.Data[i]);
                    }

                }
                List<string> stringifyFieldData = new List<string>();
                foreach (var resolvedObject in resolvedFieldData)
                {
                    // Every resolved value is turned into a string because the field data array
                    // holds strings.
                    stringifyFieldData.Add(Convert.ToString(resolvedObject));
                }
                field.Data = stringifyFieldData.ToArray();
            }

            return taskOptions;
        }

        private string GetPrefix(string fieldData, SharePointColumnType fieldType)
        {
            // Only UserMulti fields carry a prefix; a value with neither prefix returns null and
            // is resolved as is.
            string prefix = null; // only add prefix for user-multi fields for now
            if (fieldType is SharePointColumnType.UserMulti)
            {
                if (fieldData.StartsWith("User:"))
                {
                    prefix = "User:";
                }
                else if (fieldData.StartsWith("Group:"))
                {
                    prefix = "Group:";
                }
            }

            return prefix;
        }
    }

    /// <summary>
    /// The designer proxy of the activity that creates a new SharePoint list item.
    /// </summary>
    [DesignerVisible(true)]
    [SRBitmap("CreateSharePointListItemActivity")]
    [SRDisplayName("CreateSharePointListItemActivity_Name")]
    [SRDescription("CreateSharePointListItemActivity_Desc")]
    [SRCategory("CategorySharePoint")]
    [HelpTopic("Create List Item")]
    [DefaultProperty(CreateSharePointListItemActivityProxy.OptionsPropertyName)]
    [Designer(typeof(CreateSharePointListItemActivityValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary(new[] { CreateSharePointListItemActivityProxy.WorkflowWebServiceReferencePropertyName, CreateSharePointListItemActivityProxy.OptionsPropertyName })]
    [ProxyFor(typeof(CreateSharePointListItemActivity))]
    public class CreateSharePointListItemActivityProxy : ActivityProxyEx, ComponentModel.AttachedProperties.IAttachedPropertyActivity<WorkflowWebService>, ITokenRenamedTarget
    {
        private const int ServerUnavailableErrorCode = 728;

        /// <summary>
        /// The name of the property that represents WebServiceId.
        /// </summary>
        public const string WebServiceIdPropertyName = "WebServiceId";

        /// <summary>
        /// The name of the property that represents Options.
        /// </summary>
        public const string OptionsPropertyName = "Options";

        /// <summary>
        /// The name of the property that represents WorkflowWebServiceReference.
        /// </summary>
        public const string WorkflowWebServiceReferencePropertyName = "WorkflowWebServiceReference";

        private CreateSharePointListItemProxyOptions options;
        private string serverId;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateSharePointListItemActivityProxy"/> class.
        /// </summary>
        public CreateSharePointListItemActivityProxy()
        {
            options = new CreateSharePointListItemProxyOptions();
            Guid serv = Guid.Empty;
            // Starts as the empty GUID string, which matches no attached web service until one is
            // chosen.
            serverId = serv.ToString();
        }

        #region Properties

        /// <summary>
        /// Gets the ListItem property.
        /// </summary>
        [BindingSource(true)]
        [SRDisplayName("SharePoint_ListItem")]
        [Browsable(false)]
        [SRPropertyToken(null, IsParentToken = true, UseParentTokenName = false)]
        public SharePointListItemReference ListItem
        {
            // Always null at design time; it only exists so the returned item can be offered as a
            // token source.
            get { return null; }
        }

        /// <summary>
        /// Gets or sets the WebService for this activity.
        /// </summary>
        [Sortable(11)]
        [EditControl(typeof(SharePointServerEditControl), false)]
        [SRDisplayName("SharePoint_WebService_Name")]
        public virtual string WebServiceId
        {
            get { return serverId; }
            set
            {
                if (serverId != value)
                {
                    var oldValue = serverId;
                    serverId = value;
                    OnPropertyChanged(WebServiceIdPropertyName, oldValue, value);

                    // The summary shows the web service, so it is refreshed when the id changes.
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// Gets or sets the CreateSharePointListItemOptions for this activity.
        /// </summary>
        [SRDisplayName("SharePoint_ListItem")]
        [EditControl(typeof(CreateSharePointListItemEditControl), false)]
        public CreateSharePointListItemProxyOptions Options
        {
            get { return options; }
            set
            {
                // Reference comparison, so assigning an equal but distinct options object still
                // raises the change.
                if (!ReferenceEquals(options, value))
                {
                    var oldValue = options;
                    options = value;
                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the id of the attached web service.
        /// </summary>
        string ComponentModel.AttachedProperties.IAttachedPropertyActivity<WorkflowWebService>.AttachedPropertyId
        {
            get { return WebServiceId; }
            set { WebServiceId = value; }
        }

        /// <summary>
        /// Gets the attached WorkflowWebService.
        /// </summary>
        [Browsable(false)]
        public WorkflowWebService WorkflowWebServiceReference
        {
            get
            {
                IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
                if (container != null)
                {
                    WorkflowWebServiceCollection collection = AttachedPropertyUtils.GetWebServices(container, true);
                    if (collection != null)
                    {
                        return collection.GetProperty(serverId);
                    }
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// For all fields that have tokens, update tokens.
        /// </summary>
        /// <param name="fieldValues">Fields assigned to change, which may contain tokens.</param>
        /// <param name="oldName">Old name of activity</param>
        /// <param name="newName">New name of activity</param>
        /// <param name="part">Portion of token that was changed</param>
        /// <param name="data">Additional data, if part is attribute name or GUID</param>
        /// <param name="newFieldValues">New field values that have old tokens renamed.</param>
        /// <returns>True upon changed a field value; false if not.</returns>
        public static bool UpdateNameOfTokens(List<SharePointFieldProxyData> fieldValues, string oldName, string newName, TokenRenamedPart part, object data, out List<SharePointFieldProxyData> newFieldValues)
        {
            bool rename = false;
            newFieldValues = new List<SharePointFieldProxyData>();

            foreach (SharePointFieldProxyData fieldValue in fieldValues)
            {
                // A field is cloned only when at least one of its values changed; unchanged fields
                // are passed on by reference.
                bool renameProperty = false; // we need to clone when any value has changed
                List<string> newData = new List<string>();
                foreach (string fieldData in fieldValue.InvariantData)
                {
                    if (ActivityTokenUtil.UpdateNameOfTokens(fieldData, oldName, newName, part, data, out string newDataString, null))
                    {
                        newData.Add(newDataString);
                        renameProperty = true;
                    }
                    else
                    {
                        newData.Add(fieldData);
                    }
                }

                if (renameProperty)
                {
                    SharePointFieldProxyData clone = fieldValue.Clone();
                    clone.InvariantData = newData.ToArray();
                    newFieldValues.Add(clone);
                    rename = true;
                }
                else
                {
                    newFieldValues.Add(fieldValue); // keep the original field when nothing changed
                }
            }

            return rename;
        }

        /// <summary>
        /// See <see cref="ITokenRenamedTarget.OnTokenRenamed"/>.
        /// </summary>
        /// <param name="oldName">Old name of activity</param>
        /// <param name="newName">New name of activity</param>
        /// <param name="source">The activity that sent the token renamed event.</param>
        /// <param name="part">Portion of token that was changed</param>
        /// <param name="data">Additional data, if part is attribute name or GUID</param>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            if (UpdateNameOfTokens(options.FieldData, oldName, newName, part, data, out List<SharePointFieldProxyData> fieldValues_new))
            {
                // A new options object replaces the old one instead of editing it in place, so
                // earlier holders of the old object are unaffected.
                options = options.Clone();
                options.FieldData = fieldValues_new;
                this.NotifyPropertyRefresh(OptionsPropertyName, false, false, true);
                Description.RefreshSummary();
            }
        }

        #region Base Implementations
        /// <summary>
        /// Get the value of the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve.</param>
        /// <returns>A Obejct value of the specified property.</returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
                return Options;
            else if (propertyName == WebServiceIdPropertyName)
                return WebServiceId;
            else if (propertyName == WorkflowWebServiceReferencePropertyName)
                return WorkflowWebServiceReference;

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Set the value of the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the property to set.</param>
        /// <param name="value">The value to assign to the property.</param>
        /// <returns>True if the property are successfully set; otherwise, false.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                Options = (CreateSharePointListItemProxyOptions)value;
                return true;
            }
            else if (propertyName == WebServiceIdPropertyName)
            {
                WebServiceId = (string)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Returns a list of available property names.
        /// </summary>
        /// <returns>List of available property names.</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // WorkflowWebServiceReference is readable through GetProperty but not listed, since it
            // cannot be set.
            return new List<string>(base.GetPropertyNames()) { WebServiceIdPropertyName, OptionsPropertyName }.AsReadOnly();
        }

        /// <summary>
        /// Override to process this proxy into one or more activity instances.
        /// </summary>
        /// <param name="publisher">The IWorkflowProxyPublisher object to publish the proxy to.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            WorkflowWebService webService = WorkflowWebServiceReference;
            if (webService != null)
            {
                publisher.AssignToProperty(this, CreateSharePointListItemActivity.ServerNamePropertyName, webService.Name);
            }
            else
            {
                // Null is published when no web service is found; the activity then stops with an
                // error at run time.
                publisher.AssignToProperty(this, CreateSharePointListItemActivity.ServerNamePropertyName, null);
            }

            publisher.AssignToProperty(this, CreateSharePointListItemActivity.OptionsPropertyName, Options.GetActivityOptions());
        }

        /// <summary>
        /// Called to serialize the properties.
        /// </summary>
        /// <param name="writer">The XmlWriter for writing.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // ReadProperties reads these in the same order: the id first, then the options.
            writer.WriteElementString(WebServiceIdPropertyName, serverId);
            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Called to deserialize the properties.
        /// </summary>
        /// <param name="reader">The XmlReader for reading.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            WebServiceId = reader.ReadElementContentAsString();
            Options.ReadXml(reader, null, null);
        }

        /// <summary>
        ///  Called when a property is changed.
        /// </summary>
        /// <param name="property">Property changed.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            if (property == WebServiceIdPropertyName)
            {
                // The options depend on the chosen server, so their editor is refreshed when the
                // server changes.
                this.NotifyPropertyRefresh(OptionsPropertyName, false, true, false);
            }
        }

        /// <summary>
        /// Validates a property.
        /// </summary>
        /// <param name="propertyName">The name of the property to validate.</param>
        /// <param name="collection">The collection for storing the error.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == WebServiceIdPropertyName && this.RootActivity != null)
            {
                var webService = WorkflowWebServiceReference;

                // An attached web service with no name counts the same as none at all.
                if (webService == null || (webService != null && String.IsNullOrEmpty(webService.Name)))
                {
                    collection.AddError(Resources.Validation_SharepointNoServer);
                }
                else if (webService.Id < 0)
                {
                    collection.AddError(WER.FormatErrorMessage(ServerUnavailableErrorCode, webService.Name), ServerUnavailableErrorCode);
                }
            }
            else if (propertyName == OptionsPropertyName)
            {
                if (String.IsNullOrWhiteSpace(options.ListName))
                {
                    collection.AddError(Resources.Validation_SharepointNoList);
                }

                if (options.FieldData != null && options.FieldData.Count > 0)
                {
                    SharePointFieldValidator validator = new SharePointFieldValidator();

                    foreach (var field in options.FieldData)
                    {
                        string error = null;

                        // A single value reports its own error; with several values only the first
                        // failing one is reported per field.
                        if (field.Data.Length == 1)
                        {
                            if (!validator.ValidateField(field, field.Data[0], out error))
                            {
                                collection.AddError(error);
                            }
                        }
                        else if (field.Data.Length > 1)
                        {
                            foreach (string fieldData in field.Data)
                            {
                                if (!validator.ValidateField(field, fieldData, out error))
                                {
                                    collection.AddError(error);
                                    break; // avoid multiple messages for the same field
                                }
                            }
                        }
                        else if (field.Data.Length == 0) // field has been cleared
                        {
                            if (!validator.ValidateField(field, string.Empty, out error))
                            {
                                collection.AddError(error);
                            }
                        }
                    }
                }
            }
        }

        #endregion

    }
}
