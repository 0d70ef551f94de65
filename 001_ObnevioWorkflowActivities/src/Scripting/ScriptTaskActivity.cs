using System;
using System.Globalization;
using System.Linq;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using Microsoft.Win32;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Scripting.Runtime;
using Obnevio.Workflow.Runtime.Scripting;


namespace Obnevio.Workflow.Activities.Scripting
{
    /// <summary>
    /// Custom Task activity that executes a custom signed script.
    /// </summary>
    public sealed class ScriptTaskActivity : SingleEntryTaskGenericActivityBase
    {
        #region activity properties

        /// <summary>
        /// Gets or sets the serialized script options.
        /// </summary>
        public ScriptActivityOptions Options
        {
            get { return (ScriptActivityOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        /// <summary>
        /// Gets or sets the serialized script runtime data.
        /// </summary>
        public ScriptActivityRuntimeData RuntimeData
        {
            get { return (ScriptActivityRuntimeData)RuntimeDataBase; }
            set { RuntimeDataBase = value; }
        }

        #endregion

        #region properties

        /// <summary>
        /// Return a false here because a script activity doesn't necessarily need a bound resource
        /// </summary>
        protected override bool ThrowErrorOnNullBoundEntry
        {
            get { return false; }
        }

        /// <summary>
        /// Return a false here because a starting entry is not required
        /// </summary>
        protected override bool ThrowErrorOnNullStartingEntry
        {
            get { return false; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Create the options for the execute task call
        /// </summary>
        /// <param name="context">The current activity execution context</param>
        /// <returns>An execute options object containing any additional information related to how the task is handled.</returns>
        protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            ExecuteTaskOptions options = base.CreateExecuteOptions(context);
            // The server option is unboxed to bool, so it must hold a bool or this throws.
            options.NeverExecuteDirectly = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RunScriptsAsTasks);
            return options;
        }

        /// <summary>
        /// Process the workflow queue events
        /// </summary>
        /// <param name="sender">The execution context</param>
        /// <param name="e">The event arguments related to this call</param>
        public override void OnEvent(object sender, QueueEventArgs e)
        {
            // Queue events are handled only when both an execution context and runtime data exist.
            // The base handler runs in every case.
            ActivityExecutionContext context = sender as ActivityExecutionContext;
            ScriptActivityRuntimeData data = RuntimeData;
            if (context != null && data != null)
            {
                // queue name is the workflow callback queue
                if (data.CallbackQueue.CompareTo(e.QueueName) == 0)
                {
                    System.Workflow.Runtime.WorkflowQueue queue = ActivityUtils.GetWorkflowQueue(context, e.QueueName);

                    // process the callback queue events
                    ScriptCallbackQueueProcessor.ProcessQueue(context, queue, TaskToken);
                }
            }
            base.OnEvent(sender, e);
        }

        /// <summary>
        /// Process any results that are returned from the task.
        /// </summary>
        /// <param name="executionContext">The current activity execution context</param>
        /// <param name="results">The output results returned from outside this activity.</param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            ScriptActivityRuntimeData data = RuntimeData;
            if (data != null)
            {
                // This value is never read.
                DateTime ScriptExecState = DateTime.UtcNow;

                // handle the callback queue
                System.Workflow.Runtime.WorkflowQueue callbackQueue = ActivityUtils.GetWorkflowQueue(executionContext, data.CallbackQueue, false);
                if (callbackQueue != null)
                {
                    // The service may be null. Callbacks still run then, but no replies are sent.
                    ITaskServiceBase service = GetTaskService(executionContext);

                    // We're committing to running the callback queue sequentially because we want to guarantee that a second callback request is processed
                    // only after the first callback request has either returned a result to the source (and been marked as complete), or it timed out.
                    int prevItemCount = callbackQueue.Count;
                    int currItemCount = prevItemCount;
                    long count = 0;

                    // The loop ends when the queue is empty or after 50 passes in which the count
                    // did not change. Passes that dequeue an item while another arrives leave the
                    // count the same, so they also add to the counter.
                    while (callbackQueue.Count > 0 && count < 50)
                    {
                        try
                        {
                            // Items that are not callback commands are dequeued and dropped.
                            object item = callbackQueue.Dequeue();
                            if (item is IScriptCallbackCommand)
                            {
                                IScriptCallbackCommand request = (IScriptCallbackCommand)item;

                                object result = request.Execute(executionContext);

                                // send to the service a reply that will be promptly sent back to the script
                                if (request.SendReply && service != null)
                                    service.SendTaskData(this.TaskToken, request.RequestId, result);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failing callback is logged and the loop continues, so one bad
                            // request does not stop the ones after it.
                            ExceptionHandler.DiagnosticException(e);
                        }

                        prevItemCount = currItemCount;
                        currItemCount = callbackQueue.Count;

                        // We're going to break this loop if there appears to be no new items added after 50 iterations.
                        if (prevItemCount == currItemCount)
                        {
                            count++;
                        }
                    }
                }
            }
            base.ProcessResults(executionContext, results);
        }

        /// <summary>
        /// Unsubscribes the specified parent context.
        /// </summary>
        /// <param name="parentContext">The parent context.</param>
        /// <param name="parentEventHandler">The parent event handler.</param>
        public override void Unsubscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            // The script queue is removed before the base unsubscribes, so cleanup happens however
            // the activity ends.
            DeleteScriptQueue(parentContext);

            base.Unsubscribe(parentContext, parentEventHandler);
        }

        /// <summary>
        /// The default executing routine for the execute event
        /// </summary>
        /// <param name="executionContext">The current executing activity context</param>
        /// <returns>Execution status of the corresponding activity.</returns>
        protected override ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
        {
            IScriptService svc = (IScriptService)GetTaskService(executionContext);
            if (svc == null)
            {
                // A missing service is tracked as a warning, not a fault, and the activity closes
                // without running the script.
                TrackWarning(WER.NewInvalidOperationException(WER.Workflow.GenericError_CrtFormat_ServiceNotFound, "IScriptService"));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }
            return CreateTask(executionContext, svc);
        }

        /// <summary>
        /// Returns the service.
        /// </summary>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return ActivityUtils.GetService<IScriptService>(context);
        }

        /// <summary>
        /// The cancel method for this activity. Deletes the script queue and
        /// then performs the base cancellation.
        /// </summary>
        /// <param name="context">The execution context for the current workflow</param>
        protected override void CancelTask(ActivityExecutionContext context)
        {
            DeleteScriptQueue(context);
            base.CancelTask(context);
        }

        #endregion

        #region implementation

        private void DeleteScriptQueue(ActivityExecutionContext context)
        {
            ScriptActivityRuntimeData data = RuntimeData;
            if (data != null)
            {
                try
                {
                    if (!data.IsLongRunning)
                    {
                        // Only short-running scripts register a controller context, so only they
                        // remove one.
                        ScriptController.RemoveScriptControllerContext(RuntimeData.CallbackQueue, base.WorkflowInstanceId, this.Name);
                    }
                }
                catch(Exception err)
                {
                    ExceptionHandler.DiagnosticException(err);
                }
                try
                {
                    // Queue deletion is attempted even when controller removal failed, because
                    // each step has its own catch.
                    ActivityUtils.DeleteWorkflowQueue(context, data.CallbackQueue, this);
                }
                catch(Exception err)
                {
                    ExceptionHandler.DiagnosticException(err);
                }
            }
        }

        private ActivityExecutionStatus CreateTask(ActivityExecutionContext executionContext, IScriptService service)
        {
            // create queue, register
            ScriptActivityRuntimeData data = new ScriptActivityRuntimeData();
            // The runtime data must be set before GenerateTaskOptions, which reads
            // RuntimeData.CallbackQueue.
            RuntimeData = data;

            ScriptTaskOptions task = GenerateTaskOptions(executionContext);

            System.Workflow.Runtime.WorkflowQueue queue = ActivityUtils.GetWorkflowQueue(executionContext, data.CallbackQueue);
            // The queue is registered before the task is sent, so callbacks that arrive early are
            // not lost.
            queue.RegisterForQueueItemAvailable(this, this.QualifiedName);

            ExecuteTaskOptions options = CreateExecuteOptions(executionContext);
            data.IsLongRunning = options.NeverExecuteDirectly;

            // no controller is set up here for long running scripts
            if (!data.IsLongRunning)
            {
                ScriptController.SetScriptControllerContext(executionContext, RuntimeData.CallbackQueue, base.WorkflowInstanceId, this.Name);

                // The controller is removed before a retry, presumably so the retry can register
                // it again.
                options.BeforeRetryErrorCallback = RemoveScriptControllerForRetry;
            }

            ExecuteTaskResult result = service.Execute(options, task);

            // TaskToken must be stored before any callback is processed, because replies and queue
            // processing use it.
            this.TaskToken = result.TaskToken;

            if (result.Status == ExecuteTaskStatus.Queued)
            {
                // A queued task stays Executing; its results arrive later through ProcessResults.
                return ActivityExecutionStatus.Executing;
            }
            else
            {
                return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
            }
        }

        private void RemoveScriptControllerForRetry(Exception error)
        {
            ScriptActivityRuntimeData data = RuntimeData;
            if (data != null)
            {
                ScriptController.RemoveScriptControllerContext(data.CallbackQueue, base.WorkflowInstanceId, this.Name);
            }
        }

        private ScriptTaskOptions GenerateTaskOptions(ActivityExecutionContext executionContext)
        {
            Activity rootActivity = null;

            ScriptTaskOptions options = new ScriptTaskOptions();

            EntryInformation82 boundEntryInfo = GetEntryInformation(executionContext);
            EntryInformation82 startingEntryInfo = GetStartingEntry(executionContext);
            // rootActivity is used below without a null check.
            rootActivity = ActivityUtils.GetRootActivity(executionContext.Activity);

            options.CallbackQueue = RuntimeData.CallbackQueue;
            options.BoundEntry = ConvertEntryInformationToTaskEntry(boundEntryInfo);
            options.SearchPath = String.Format("WorkflowActivity.Scripting.{0}", this.QualifiedName);
            options.ActivityName = Name;
            options.ControllerType = typeof(ScriptController);
            options.Language = Options.Language;
            options.Profile = GetProfile(executionContext);
            options.StartingEntry = ConvertEntryInformationToTaskEntry(startingEntryInfo);

            if (Options.Advanced != null)
            {
                // The advanced options are cloned, so the task cannot change the activity's own
                // settings.
                options.AdvancedOptions = Options.Advanced.Clone();
            }

            Initiator initiator = (Initiator)rootActivity.GetValue(Initiator.InitiatorProperty);
            if (initiator != null)
            {
                options.Initiator = initiator.Name;
            }

            ObnevioWorkflowInformation infoActivity = (ObnevioWorkflowInformation)rootActivity.GetValue(ObnevioWorkflowInformation.WorkflowInformationProperty);
            if (infoActivity != null)
            {
                options.WorkflowVersion = infoActivity.Version;
            }

            // Entries are verified against the profile's repository only when a profile exists.
            // With no profile they pass unverified.
            if (options.Profile != null && options.Profile.Profile != null)
            {
                if (boundEntryInfo != null)
                {
                    ActivityUtils.VerifyEntry(boundEntryInfo, options.Profile.Profile.Repository, executionContext);
                }
                if (startingEntryInfo != null)
                {
                    ActivityUtils.VerifyEntry(startingEntryInfo, options.Profile.Profile.Repository, executionContext);
                }
            }

            return options;
        }

        /// <summary>
        /// The current user's value takes precedence over the machine value. A missing value or one
        /// that does not parse falls through to the next source, then to defaultValue.
        /// </summary>
        private static double ReadRegistryValue(string valueName, double defaultValue)
        {
            try
            {
                double result;

                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Obnevio\Workflow\Options", false);
                if (registryKey != null)
                {
                    try
                    {
                        object value = registryKey.GetValue(valueName, null);
                        if (value != null)
                        {
                            string valueString = Convert.ToString(value);
                            // The invariant culture makes "1.5" parse the same way on every
                            // locale.
                            if (double.TryParse(valueString, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                            {
                                registryKey.Close();
                                return result;
                            }
                        }
                    }
                    catch
                    {
                    }
                    registryKey.Close();
                }

                registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Obnevio\Workflow\Options", false);
                if (registryKey != null)
                {
                    try
                    {
                        object value = registryKey.GetValue(valueName, null);
                        if (value != null)
                        {
                            string valueString = Convert.ToString(value);
                            if (double.TryParse(valueString, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                            {
                                registryKey.Close();
                                return result;
                            }
                        }
                    }
                    catch
                    {
                    }
                    registryKey.Close();
                }
            }
            catch
            {
            }
            return defaultValue;
        }
        #endregion
    }
}
