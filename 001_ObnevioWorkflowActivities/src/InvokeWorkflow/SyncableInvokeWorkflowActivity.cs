using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.Activities.FindEntry.Runtime;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    /// <summary>
    /// Invokes a workflow on the server.
    /// This activity is the legacy version of the InvokeWorkflow activity.
    /// </summary>  
    public class SyncableInvokeWorkflowActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// The Properrty name for the Parameters.
        /// </summary>
        public const string ParametersPropertyName = "Parameters";

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public InvokeWorkflowOptions Options
        {
            get { return (InvokeWorkflowOptions)base.OptionsBase; }
            set { base.OptionsBase = value; }
        }

        /// <summary>
        /// Gets or sets the runtime data.
        /// </summary>
        /// <value>
        /// The runtime data.
        /// </value>
        public SyncableInvokeRuntimeData RuntimeData
        {
            get { return (SyncableInvokeRuntimeData)base.RuntimeDataBase; }
            set { base.RuntimeDataBase = value; }
        }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        public WorkflowUserParameters Parameters { get { return (WorkflowUserParameters)GetValue(ParametersProperty); } set { SetValue(ParametersProperty, value); } }

        /// <summary>
        /// Cancels the specified execution context.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <returns></returns>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            try
            {
                SyncableInvokeRuntimeData runtimeData = this.RuntimeData;
                if (runtimeData != null)
                {
                    ActivityUtils.DeleteWorkflowQueue(executionContext, runtimeData.QueueName.ToString());
                    ActivityUtils.DeleteInstanceQueue(executionContext, runtimeData.QueueId);
                }
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
            }

            return base.Cancel(executionContext);
        }

        /// <summary>
        /// Called when [before execute task].
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns></returns>
        protected override bool OnBeforeExecuteTask(IObnevioTaskOptions options)
        {
            return options != null;
        }

        /// <summary>
        /// Called when [event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Workflow.ComponentModel.QueueEventArgs"/> instance containing the event data.</param>
        public override void OnEvent(object sender, QueueEventArgs e)
        {
            SyncableInvokeRuntimeData runtimeData = this.RuntimeData;

            if (runtimeData != null && e.QueueName.CompareTo(runtimeData.QueueName.ToString()) == 0)
            {
                ActivityExecutionContext ec = sender as ActivityExecutionContext;

                try
                {
                    ITokenService tokenService = ActivityUtils.GetTokenService(ec);
                 
                    bool completed = false;
                    string terminationType = string.Empty;
                    string terminationXml = string.Empty;

                    // wrap retreiving workflow queues in their own try/catch
                    try
                    {
                        // Errors while reading the queue are logged as warnings so the completion
                        // tokens below are still written and the step still closes.
                        WorkflowQueue queue = ActivityUtils.GetWorkflowQueue(ec, new QueueName(runtimeData.QueueName));
                        if (queue != null && queue.Count > 0)
                        {
                            object o = queue.Dequeue();
                            if (o is NotificationEventData)
                            {
                                NotificationEventData data = (NotificationEventData)o;
                                // Only a callback notification sets completion and termination
                                // data; other notifications just raise warnings or fail.
                                if (string.Equals(data.NotificationType, "InvokeWorkflowCallback"))
                                {
                                    try
                                    {
                                        //// determine if we executed the invoked workflow successfully
                                        object completedWfToken;
                                        // An explicit success token wins; without one, a manual
                                        // override counts as not completed, and otherwise an empty
                                        // message counts as success.
                                        if (data.Tokens.TryGetValue("$SyncWorkflowSuccess", out completedWfToken) && completedWfToken != null)
                                        {
                                            completed = Convert.ToBoolean(completedWfToken);
                                        }
                                        else if (data.IsManualOverride)
                                        {
                                            completed = false;
                                            this.TrackWarning(data.NotificationMessage);
                                        }
                                        else
                                        {
                                            completed = string.IsNullOrWhiteSpace(data.NotificationMessage);
                                        }
                                    }
                                    catch (Exception e2)
                                    {
                                        WfLog.TraceActivity(e2.ToString());
                                        // If reading the success token fails, fall back to the
                                        // rule that no message means success.
                                        completed = string.IsNullOrWhiteSpace(data.NotificationMessage);
                                    }

                                    terminationType = data.NotificationMessage;
                                    terminationXml = data.NotificationXml;
                                }
                                else if (data.IsManualOverride)
                                {
                                    this.TrackWarning(data.NotificationMessage);
                                }
                                else if (!string.IsNullOrWhiteSpace(data.NotificationError))
                                {
                                    if (data.TerminatingError)
                                    {
                                        // A terminating error thrown here is caught by the
                                        // surrounding catch and becomes a warning, so the step
                                        // still closes with completed left false.
                                        throw new InvalidOperationException(data.NotificationError);
                                    }
                                    else
                                    {
                                        this.TrackWarning(data.NotificationError);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WfLog.HandleActivityWarning(ex);
                        TrackWarning(ex);
                    }

                    // regardless of success of the workflow server, we need to set the token indicating success for the job
                    if (tokenService != null)
                    {
                        tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, ec.Activity, "SyncInvokeToken_InvokedWorkflowCompleted", completed);
                        // Duration is measured from the start time kept in the runtime data, in
                        // UTC.
                        tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, ec.Activity, "SyncInvokeToken_InvokedWorkflowDuration", DateTime.UtcNow - runtimeData.StartTimeUTC);
                        tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, ec.Activity, "SyncInvokeToken_InvokedWorkflowTerminationReason", terminationType);

                        // now set the out parameters
                        WorkflowUserParameters parameters = this.Parameters;
                        WorkflowUserParameters.SetOutputParameters(ec, tokenService, parameters, terminationXml);
                    }
                }
                finally
                {
                    ActivityUtils.DeleteWorkflowQueue(ec, runtimeData.QueueName.ToString());
                    ActivityUtils.DeleteInstanceQueue(ec, runtimeData.QueueId);
                }

                // closes the activity.
                ec.CloseActivity();
            }
            else
            {
                base.OnEvent(sender, e);
            }
        }

        /// <summary>
        /// Executes the specified execution context.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <returns></returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // When the base returns Closed, the find step was skipped, so results are processed
            // here with fresh TaskResults.
            ActivityExecutionStatus status = base.Execute(executionContext);

            if (status == ActivityExecutionStatus.Closed)
            {
                // have to do the unsubscribe right away
                Unsubscribe(executionContext, this);

                // did we execute directly without executing the find job first?
                object exec = GetValue(ExecuteDirectlyProperty);
                if (exec != null && (bool)exec)
                {
                    // The flag is cleared so a later run of this activity starts again with the
                    // find step.
                    RemoveProperty(ExecuteDirectlyProperty);
                    TaskResults results = new TaskResults();
                    ProcessResults(executionContext, results);
                    // A synchronous invoke leaves CloseActivity false, so the step stays Executing
                    // until OnEvent closes it.
                    if (!results.CloseActivity)
                    {
                        return ActivityExecutionStatus.Executing;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Gets the task options.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            //// if entry information is bound, we have the choice to utilize the bound entry or refetch it.
            EntryInformation82 boundEntry = GetEntryInformation(context, false);
            bool preventRefresh = false;

            InvokeWorkflowOptions options = this.Options;
            if (options != null)
            {
                //// resolve refresh option
                switch (options.EntryRefreshOptions)
                {
                    case EntryRefreshOption.RefreshEntryAlways:
                        preventRefresh = false;
                        break;

                    case EntryRefreshOption.DoNotRefreshEntry:
                        preventRefresh = true;
                        break;

                    case EntryRefreshOption.UseServerDefault:
                        preventRefresh = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.DisableInvokeActivityEntryRefresh);
                        break;
                }
            }

            if (boundEntry != null && !preventRefresh)
            {
                FindEntryTaskOptions findOptions = new FindEntryTaskOptions();

                findOptions.FindById = true;
                findOptions.Value = boundEntry.Id.ToString();
                findOptions.ResolveShortcuts = false;
                findOptions.Profile = this.GetProfile(context);

                // this will occur when we're unable to authenticate the user.  In this case, simply move on
                if (findOptions.Profile.Profile == null)
                {
                    SetValue(ExecuteDirectlyProperty, true);
                    return null;
                }
                return findOptions;
            }
            else
            {
                SetValue(ExecuteDirectlyProperty, true);
                return null;
            }
        }

        /// <summary>
        /// Processes the results.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="results">The results.</param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // Turned off so errors thrown from this method reach the activity's own handling and
            // are not reported as critical task errors.
            results.ThrowCriticalError = false; // we do our own error processing - otherwise, our catch below won't process the exception

            //// see if we got a good result from our task - if so, track and update the entry information so that we can pass it along to the invoked workflow
            EntryInformation82 information = GetEntryInformation(executionContext, false);
            // Only when an entry was already bound does a successful find replace it with the
            // freshly fetched copy.
            if (results.SuccessWithResults && information != null)
            {

                FindEntryTaskResult result = results.GetFirstResult<FindEntryTaskResult>();
                information = result.OutputEntry.ToEntryInformation();

                TrackEntry(information);
            }

            Activity root = ActivityUtils.GetRootActivity(this);
            IWorkflowConnectionService service = executionContext.GetService<IWorkflowConnectionService>();

            if (service == null)
            {
                throw WER.NewInvalidOperationException(WFErr.FailedToFindService, typeof(IWorkflowConnectionService).Name);
            }

            // limit number of active workflows we can invoke until we are out of resources
            int workflowLimit = (int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.InvokeStackOverflowDepth);
            
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            Dictionary<string, object> parameterValues = this.ProcessInputParameters(executionContext, tokenService);
            InvokeWorkflowOptions options = this.Options;

            // This creates new runtime data with a new queue name and, for synchronous mode,
            // subscribes to that queue; it must come before the creation options are built.
            InstanceCallbackInformation callback = this.CreateCallbackInformation(executionContext, results, root);

            //// create our workflow information so we can persist this information to the listening callback activity
            if (options.SyncMode == SyncModeOptions.Synchronous)
            {
                tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, executionContext.Activity, "SyncInvokeToken_InvokedWorkflowCompleted", false);
                tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, executionContext.Activity, "SyncInvokeToken_InvokedWorkflowDuration", TimeSpan.Zero);
                tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, executionContext.Activity, "SyncInvokeToken_InvokedWorkflowTerminationReason", string.Empty);
            }

            WorkflowCreationOptions creationOptions = InvokeWorkflowUtils.CreateWorkflowCreationOptions(Options, root, this.WorkflowInstanceId, this.Name, callback);

            // The step closes without invoking; the queue subscribed above is left as it is.
            if (creationOptions.InvokeDepth > workflowLimit)
            {
                this.TrackWarning(WER.FormatTrackingMessage(WFErr.MaximumInvokeDepthReached, options.WorkflowName, workflowLimit));
                results.CloseActivity = true;
                return;
            }

            bool missingCallback = this.PerformInvoke(information, root, service, parameterValues, creationOptions);

            // A synchronous invoke that cannot call back is closed at once, just like an
            // asynchronous one.
            results.CloseActivity = options.SyncMode == SyncModeOptions.Asynchronous || missingCallback;

            if (missingCallback)
            {
                this.TrackWarning(WER.FormatTrackingMessage(WFErr.InvokeSynchronizationDisabledOnServer, options.WorkflowServerName));
            }
            else if (this.Options.SyncMode == SyncModeOptions.Synchronous)
            {
                // Safe register for instance queue.
                // This must come after creating the workflow instance for the sync mode.
                try
                {
                    string queueGroup = null;
                    DateTime? expiration = null;
                    SyncableInvokeRuntimeData runtimeData = this.RuntimeData;
                    // A failed registration is only logged; the step still waits on the workflow
                    // queue subscribed earlier.
                    var instanceToken = ActivityUtils.RegisterInstanceQueue(
                        executionContext,
                        new Guid(callback.QueueName),
                        options.InvokingRuleName,
                        "InvokeWorkflowCallback",
                        queueGroup,
                        expiration,
                        ActivityQueueServiceFlags.RemoveEntryWhenInstanceCompleted);

                    if (instanceToken != null && runtimeData != null)
                    {
                        runtimeData.QueueId = instanceToken.QueueId;
                    }
                }
                catch (Exception e)
                {
                    WfLog.Trace(e);
                }
            }

            base.ProcessResults(executionContext, results);
        }

        /// <summary>
        /// Performs the invoke.
        /// </summary>
        /// <param name="information">The information.</param>
        /// <param name="root">The root.</param>
        /// <param name="service">The service.</param>
        /// <param name="parameterValues">The parameter values.</param>
        /// <param name="creationOptions">The creation options.</param>
        /// <returns>True if the callback is missing, otherwise false.</returns>
        private bool PerformInvoke(EntryInformation82 information, Activity root, IWorkflowConnectionService service, Dictionary<string, object> parameterValues, WorkflowCreationOptions creationOptions)
        {
            bool noConnection = false;

            // wrap our process in a try/catch and try the invoke twice, incase the first time fails due to 
            // a stale connection.
            try
            {
                bool sync;
                InvokeWorkflowModule module = new InvokeWorkflowModule();
                module.Invoke(this.Options, creationOptions, information, root, service, parameterValues, out sync);

                return !sync && this.Options.SyncMode == SyncModeOptions.Synchronous;
            }
            catch (CommunicationObjectFaultedException)
            {
                noConnection = true;
            }
            catch (WFSOException e)
            {
                if (e.InnerException is CommunicationObjectFaultedException)
                {
                    noConnection = true;
                }
                else
                {
                    throw;
                }
            }

            if (noConnection)
            {
                bool sync;
                InvokeWorkflowModule module = new InvokeWorkflowModule();
                // The second attempt has no catch, so a second fault reaches the caller.
                module.Invoke(this.Options, creationOptions, information, root, service, parameterValues, out sync);

                return !sync && this.Options.SyncMode == SyncModeOptions.Synchronous;
            }

            return true;
        }

        /// <summary>
        /// Creates the callback information.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="results">The results.</param>
        /// <param name="rootActivity">The root activity.</param>
        /// <returns>The callback information.</returns>
        private InstanceCallbackInformation CreateCallbackInformation(ActivityExecutionContext executionContext, TaskResults results, Activity rootActivity)
        {
            // create callback unconditionally
            InstanceCallbackInformation info = new InstanceCallbackInformation();
            SyncableInvokeRuntimeData runtimeData = new SyncableInvokeRuntimeData();
            this.RuntimeData = runtimeData;

            // configure a callback queue name and ener it into the callback information parameter
            info.InvokingInstanceId = this.WorkflowInstanceId;

            info.QueueName = this.RuntimeData.QueueName.ToString();
            info.WorkflowId = ActivityUtils.GetWorkflowId(executionContext.Activity);
            info.ActivityName = this.QualifiedName;
            info.Address = ServerApplication.NotificationQueueConnectionString;

            // With no notification address the invoked workflow cannot report back; a warning is
            // raised and CloseActivity is left as set by the caller.
            if (string.IsNullOrEmpty(info.Address))
            {
                TrackWarning(WER.FormatTrackingMessage(WFErr.InvokeSynchronizationDisabled));
            }
            else if (this.Options.SyncMode == SyncModeOptions.Synchronous)
            {
                // set up InvokeWorkflow item to get results from the new wf.
                WorkflowQueue queue = ActivityUtils.GetWorkflowQueue(executionContext, new QueueName(runtimeData.QueueName));
                queue.RegisterForQueueItemAvailable(this, this.QualifiedName);

                // we need to be queued
                results.CloseActivity = false;
            }

            return info;
        }

        /// <summary>
        /// Processes the input parameters.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="tokenService">The token service.</param>
        /// <returns></returns>
        private Dictionary<string, object> ProcessInputParameters(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            WorkflowUserParameters parameters = this.Parameters;
            Dictionary<string, object> parameterValues = new Dictionary<string, object>();

            if (parameters != null)
            {
                foreach (WorkflowUserParameter parameter in parameters)
                {
                    if (parameter.Style == ParameterStyle.Input)
                    {
                        List<object> stringValues = new List<object>();

                        if (parameter.Value != null)
                        {
                            // First we get the parameter values
                            foreach (string tokenString in parameter.Value)
                            {
                                if (parameter.IsMultivalued)
                                {
                                    ResolveTokenResults results = tokenService.ResolveTokens(executionContext.Activity, tokenString, ResolveTokenMethod.Values, true);
                                    results.AddResultValuesToList(stringValues, true);
                                }
                                else
                                {
                                    stringValues.Add(tokenService.ResolveTokens(executionContext.Activity, tokenString));
                                }
                            }
                        }

                        // A parameter with no values is still sent: an empty array if multivalued,
                        // otherwise an empty string.
                        if (stringValues.Count == 0)
                        {
                            if (parameter.IsMultivalued)
                            {
                                parameterValues[parameter.TokenName] = new String[] { };
                            }
                            else
                            {
                                parameterValues[parameter.TokenName] = String.Empty;
                            }
                        }
                        else
                        {
                            // A single-valued parameter with several token strings keeps only the
                            // first resolved value.
                            if (!parameter.IsMultivalued && stringValues.Count > 0)
                            {
                                parameterValues[parameter.TokenName] = stringValues[0];
                            }
                            else
                            {
                                parameterValues[parameter.TokenName] = stringValues.ToArray();
                            }
                        }
                    }
                    else if (parameter.Style == ParameterStyle.Output && this.Options.SyncMode == SyncModeOptions.Synchronous)
                    {
                        tokenService.SetTokenValue(executionContext.Activity, parameter.TokenName, parameter.Value);
                    }
                }
            }

            return parameterValues;
        }

        /// <summary>
        /// The executeDirectly property - this property is used to determine if we need to
        /// skip the find job.  This can happen if the user is not authenticated and thus cannot find 
        /// the job, we want to skip the find job.
        /// </summary>
        private static DependencyProperty ExecuteDirectlyProperty = DependencyProperty.Register("ExecuteDirectly", typeof(bool), typeof(SyncableInvokeWorkflowActivity));

        /// <summary>
        /// The parameters property.
        /// </summary>
        public static DependencyProperty ParametersProperty = DependencyProperty.Register(ParametersPropertyName, typeof(WorkflowUserParameters), typeof(SyncableInvokeWorkflowActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
    }
}
