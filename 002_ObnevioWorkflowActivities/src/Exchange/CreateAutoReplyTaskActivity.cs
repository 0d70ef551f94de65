/*
 * Turns the automatic-reply settings configured on a workflow activity into a request for the
 * process-level Exchange task service. ExecuteTask gets the Exchange task service and the token
 * service, then builds a CreateAutoReplyTaskOptions that holds the server name and a clone of
 * Options with its tokens resolved. It then finds the web service external object by the resolved
 * name, loads its XML, and passes both the options and the loaded web service to the task service.
 * The activity stays executing if the service reports the task as started; otherwise it processes
 * the direct results at once. ProcessResults later copies the dates and address from the first
 * result back into this activity's tokens before the base handling runs.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Exchange;
using Obnevio.Workflow.Activities.Exchange.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>Sets up automatic replies (out-of-office settings) for a mailbox on an Exchange server.</summary>
    [Category(ActivityResources.CatMiscellaneous)]
    [ToolboxBitmap(typeof(CreateAutoReplyTaskActivity))]
    [Designer(typeof(TaskActivityDesigner))]
    [DesignerSurrogate(typeof(TaskActivityDesignerSurrogate))]
    [Image("SOLDANO.Workflow.Activities/ExternalDataSource/Appointment/Outlook/ActivityDefinitions/CreateMeetingRequest.ico")]
    [ActivityResourceAssembly(typeof(Obnevio.Workflow.Activities.Exchange.ActivityResources))]
    [ActivityDisplayName(typeof(ActivityResources), "CreateAutoReplyTaskDisplayName")]
    [ActivityDescription(typeof(ActivityResources), "CreateAutoReplyTaskActivityDescription")]
    [ActivityTokenProperty(typeof(ActivityResources), "CreateAutoReplyTaskActivityDescriptionProperties")]
    [UseTaskService(typeof(IExchangeActivityTaskService))]
    [UsesExternalObject(WorkflowExternalObjectType.ServiceReference)]
    [SummaryGeneration(typeof(CreateAutoReplyOptionsSummary))]
    [Browsable(false)]
    public class CreateAutoReplyTaskActivity : TaskActivityBase
    {
        /// <summary>The property name for the "Options" property of type "CreateAutoReplyOptions".</summary>
        public const string OptionsPropertyName = "Options";

        /// <summary>The property name for the "ServerName" property of type "String".</summary>
        public const string ServerNamePropertyName = "ServerName";

        /// <summary>Identifies the ServerName property.</summary>
        public static DependencyProperty ServerNameProperty = DependencyProperty.Register(ServerNamePropertyName, typeof(string), typeof(CreateAutoReplyTaskActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        /// <summary>Gets or sets the server name.</summary>
        [ActivityTokenSettings]
        [ActivityBindable(true, ActivityBindableAttributeBindingType.InOut)]
        [ValidationOption(ValidationOption.Optional)]
        [TaskActivityProperty]
        [ActivityDisplayName(typeof(ActivityResources), "ProxyServerDisplayName")]
        [ActivityDescription(typeof(ActivityResources), "ProxyServerDescription")]
        [Editor(typeof(ExternalObjectPickerTypeEditor), typeof(UITypeEditor))]
        [ActivityUserOptions(true, typeof(ExternalObjectPickerTypeEditor))]
        [ReferencedExternalObject(WorkflowExternalObjectType.ServiceReference)]
        [XmlElement(typeof(XmlActivityControlSerializer))]
        public virtual string ServerName { get { return (string)GetValue(ServerNameProperty); } set { SetValue(ServerNameProperty, value); } }

        /// <summary>Identifies the Options property.
        /// </summary>
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(CreateAutoReplyOptions), typeof(CreateAutoReplyTaskActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        /// <summary>Gets or sets the autocreated OOO reply and its resulting token properties.
        /// </summary>
        [ActivityBindable(true, ActivityBindableAttributeBindingType.InOut)]
        [ValidationOption(ValidationOption.Optional)]
        [TaskActivityProperty]
        [ActivityDisplayName(typeof(ActivityResources), "OoOOptionsDisplayName")]
        [ActivityDescription(typeof(ActivityResources), "OoOOptionsDisplayDescription")]
        [Editor(typeof(CreateAutoReplyOptionsEditor), typeof(UITypeEditor))]
        [ActivityUserOptions(true, typeof(CreateAutoReplyOptionsEditor), ActivityUserOptionsCodeGenerationType.PropertyGeneration)]
        [XmlElement(typeof(XmlActivityControlSerializer))]
        public CreateAutoReplyOptions Options { get { return (CreateAutoReplyOptions)GetValue(OptionsProperty); } set { SetValue(OptionsProperty, value); } }

        /// <summary>Executes the task.</summary>
        protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            // Both services are needed: the task service runs the request, and the token service
            // resolves tokens in the options.
            IExchangeActivityTaskService taskService = ActivityUtils.GetService<IExchangeActivityTaskService>(executionContext);
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            if (taskService == null || tokenService == null)
            {
                // Only one service name is reported, and taskService is checked first, so when
                // both are null the message names IExchangeActivityTaskService.
                TrackWarning(WER.NewInvalidOperationException(TaskActivityResources.ReferencedServiceNotFound, new object[] { taskService == null ? typeof(IExchangeActivityTaskService).Name : typeof(ITokenService).Name }));
                Unsubscribe(executionContext, this);
                // A missing service ends the activity with a tracked warning and no exception.
                return ActivityExecutionStatus.Closed;
            }

            // Build the task options that the process level service will need.
            CreateAutoReplyTaskOptions taskOptions = CreateTaskOptions(executionContext, tokenService);
            // CreateTaskOptions leaves ServerName null whenever the configured ServerName is null,
            // so this catches an unset server before any lookup.
            if (taskOptions.ServerName == null)
            {
                // The configured ServerName is reported, because the resolved name is null.
                TrackError(WER.NewInvalidOperationException(Common.Resources.CannotFindWebService, ServerName));
                // This case closes quietly after TrackError, while the empty-XML case below throws
                // instead.
                return ActivityExecutionStatus.Closed;
            }

            // The lookup uses the resolved name, so a ServerName made of tokens is matched after
            // substitution.
            string webServiceXml = ServerApplication.GetOptions().GetExternalObjectXml(taskOptions.ServerName, WorkflowExternalObjectType.ServiceReference, true);
            if (string.IsNullOrWhiteSpace(webServiceXml))
                throw WER.NewInvalidOperationException(Common.Resources.CannotFindWebService, taskOptions.ServerName);

            WebServiceProperties ws = new WebServiceProperties();
            // The XML is read as a "WebService" element into the properties object.
            ws.LoadXml(webServiceXml, "WebService");
            ExecuteTaskOptions etOptions = CreateExecuteOptions(executionContext);
            // The web service's RunActivitiesAsTasks setting decides whether the service must not
            // run this task directly.
            etOptions.NeverExecuteDirectly = ws.RunActivitiesAsTasks;
            // Attaching the loaded web service lets the process level reach it through the
            // internal WebService property without another lookup.
            taskOptions.SetWebService(ws);

            // Ask the process level service to perform the action.
            ExecuteTaskResult executeResult = taskService.Execute(etOptions, taskOptions);
            // TaskToken is stored before the status check, so it is kept in both the started and
            // the directly executed case.
            TaskToken = executeResult.TaskToken;
            // Started means the work goes on elsewhere and the activity waits as Executing; any
            // other status hands the direct results to ProcessTaskDirectlyExecutedEvent, whose
            // status is returned.
            return executeResult.Status == ExecuteTaskStatus.Started ? ActivityExecutionStatus.Executing : ProcessTaskDirectlyExecutedEvent(executionContext, executeResult.DirectExecuteResults);
        }

        /// <summary>Gets the task service.</summary>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            // Unlike ExecuteTask, this reads the service straight from the context rather than
            // through ActivityUtils.
            return context.GetService<IExchangeActivityTaskService>();
        }

        /// <see cref="TaskActivityBase.ProcessResults"/>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // The token service is only used inside the success branch below.
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            if (results.SuccessWithResults)
            {
                // Only the first CreateAutoReplyTaskResult is used; any others in the results are
                // ignored here.
                CreateAutoReplyTaskResult result = results.GetFirstResult<CreateAutoReplyTaskResult>();
                if (result != null)
                {
                    // DateTime.MinValue is the value the result's constructor assigns, so a date
                    // the server never set does not overwrite the token.
                    if (result.StartDateTime != DateTime.MinValue)
                        tokenService.SetTokenValue(this, "StartDateTime", result.StartDateTime);
                    if (result.EndDateTime != DateTime.MinValue)
                        tokenService.SetTokenValue(this, "EndDateTime", result.EndDateTime);
                    // The address is published under the token name "AssignTo". The result's
                    // ReadXml defaults a missing address to an empty string, which this check also
                    // skips.
                    if (!string.IsNullOrEmpty(result.SmtpAddress))
                        tokenService.SetTokenValue(this, "AssignTo", result.SmtpAddress);
                }
            }

            // The base handling runs after the tokens are set, whether or not the results
            // succeeded.
            base.ProcessResults(executionContext, results);
        }

        /// <summary>Create the task options object that will get sent to the process level.</summary>
        private CreateAutoReplyTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            CreateAutoReplyTaskOptions taskOptions = new CreateAutoReplyTaskOptions();
            // Tokens are resolved on the result of Options.Clone() rather than on the Options
            // property itself.
            taskOptions.ProxyOptions = Options.Clone();
            // A null ServerName stays null and is not resolved; ExecuteTask checks for that case.
            taskOptions.ServerName = ServerName == null ? null : tokenService.ResolveTokens(executionContext == null ? this : executionContext.Activity, ServerName);
            // Without an execution context, tokens are resolved against this activity; otherwise
            // they are resolved against the context's activity.
            Activity containingActivity = executionContext == null ? this : executionContext.Activity;
            // Each text field that can hold tokens is replaced by its resolved value, so the
            // process level receives concrete dates, address and reply texts.
            taskOptions.ProxyOptions.StartDateTime = tokenService.ResolveTokens(containingActivity, taskOptions.ProxyOptions.StartDateTime);
            taskOptions.ProxyOptions.EndDateTime = tokenService.ResolveTokens(containingActivity, taskOptions.ProxyOptions.EndDateTime);
            taskOptions.ProxyOptions.SmtpAddress = tokenService.ResolveTokens(containingActivity, taskOptions.ProxyOptions.SmtpAddress);
            taskOptions.ProxyOptions.InternalReply = tokenService.ResolveTokens(containingActivity, taskOptions.ProxyOptions.InternalReply);
            taskOptions.ProxyOptions.ExternalReply = tokenService.ResolveTokens(containingActivity, taskOptions.ProxyOptions.ExternalReply);
            return taskOptions;
        }
    }
}
