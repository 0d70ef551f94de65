/*
 * Workflow activity that waits until a condition on a repository entry holds, then sets tokens
 * describing how the wait ended. OnExecuteTask builds task options from the cloned condition, the
 * entry and the profile and runs them through the condition service; a pending task leaves the
 * activity Executing, otherwise the results are handled directly. ProcessResults either ends the
 * wait at once, when the condition is initially satisfied with initial evaluation on or can never
 * be satisfied, or creates runtime data, registers for items on a workflow queue, stores the
 * serialized condition as a subscriber condition and keeps the activity open. When a report
 * arrives on that queue, OnEvent cancels the subscriber condition, copies the report into tokens,
 * deletes the queue and closes the activity, throwing if the entry was deleted. Cancel undoes the
 * subscription and the queue.
 */
using System;
using System.Text;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Condition.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Condition
{
    public class WaitForEntryChangedActivity : SingleEntryTaskGenericActivityBase
    {
        public const string ConditionPropertyName = "Condition";

        #region props

        public WorkflowActivityCondition Condition
        {
            get
            {
                // The condition is kept as a dependency property under
                // WorkflowActivityCondition.ConditionProperty rather than in a field of this
                // class.
                return (WorkflowActivityCondition)GetValue(WorkflowActivityCondition.ConditionProperty);
            }

            set
            {
                SetValue(WorkflowActivityCondition.ConditionProperty, value);
            }
        }

        public WaitForEntryChangedOptions Options
        {
            get
            {
                // A plain cast, so OptionsBase must hold a WaitForEntryChangedOptions or null.
                return (WaitForEntryChangedOptions)OptionsBase;
            }

            set
            {
                OptionsBase = value;
            }
        }

        public WaitForEntryChangedRuntimeData RuntimeData
        {
            get
            {
                // Stays null until ProcessResults decides to wait; Cancel and OnEvent treat null
                // as nothing to undo or handle.
                return (WaitForEntryChangedRuntimeData)RuntimeDataBase;
            }

            set
            {
                RuntimeDataBase = value;
            }
        }
        #endregion

        #region IEventQueueListener Members
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            // Failures are only traced, so base.Cancel is reached on every path.
            try
            {
                WaitForEntryChangedRuntimeData data = RuntimeData;
                if (data != null)
                {
                    ISubscriberConditionService conditionService = ActivityUtils.GetService<ISubscriberConditionService>(executionContext);
                    // A non-positive id is treated as no subscriber condition to cancel.
                    if (conditionService != null && data.ConditionId > 0)
                    {
                        // No harm if we try to cancel a condition that has already been satisfied
                        conditionService.Cancel(RuntimeData.ConditionId);
                    }
                    // The queue is deleted even when no condition service was found or no
                    // condition id was stored.
                    ActivityUtils.DeleteWorkflowQueue(executionContext, data.QueueName.ToString());
                }
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
            }

            return base.Cancel(executionContext);
        }

        public override void OnEvent(object sender, QueueEventArgs e)
        {
            WaitForEntryChangedRuntimeData data = RuntimeData;
            if (data != null)
            {
                // Items for any other queue are passed to base.OnEvent unchanged.
                if (e.QueueName.CompareTo(data.QueueName.ToString()) == 0)
                {
                    // These defaults become the tokens when the queue is empty, the item is not a
                    // report or the report lacks a flag: empty name and SID, event id 0.
                    string userName = string.Empty;
                    string userSid = string.Empty;
                    long evtId = 0;

                    bool wasEntryDeleted = false;

                    // Determine what event happened
                    ActivityExecutionContext aec = sender as ActivityExecutionContext;
                    try
                    {
                        ISubscriberConditionService conditionService = ActivityUtils.GetService<ISubscriberConditionService>(aec);

                        ITokenService tokenService = ActivityUtils.GetTokenService(aec);

                        // The subscriber condition is cancelled before the queued report is read.
                        conditionService.Cancel(data.ConditionId);

                        try
                        {
                            WorkflowQueue queue = ActivityUtils.GetWorkflowQueue(aec, data.QueueName.ToString()) ;
                            // At most one item is dequeued per event.
                            if (queue != null && queue.Count > 0)
                            {
                                object item = queue.Dequeue();
                                if (item is WaitConditionEvalReport)
                                {
                                    WaitConditionEvalReport report = (WaitConditionEvalReport)item;
                                    // A manual advance is tracked as a message with the user name
                                    // in brackets when present, so message M with user name N
                                    // becomes "M [N]".
                                    if (report.HasFlag(WaitConditionEvalFlags.WasManualAdvance))
                                    {
                                        string message = ActivityWarnings.ConditionManuallySatisfied;
                                        if (report.HasFlag(WaitConditionEvalFlags.HasUserName))
                                        {
                                            message = string.Format("{0} [{1}]", message, report.UserName);
                                        }
                                        TrackInformation(message);
                                        TrackData("{32}", message);
                                    }
                                    if (report.HasFlag(WaitConditionEvalFlags.HasEventId))
                                    {
                                        evtId = report.EventId;
                                    }
                                    if (report.HasFlag(WaitConditionEvalFlags.HasUserName))
                                    {
                                        userName = report.UserName;
                                        userSid = report.UserSID;
                                    }
                                    // Deletion is only recorded here; the exception is thrown
                                    // after the tokens are set.
                                    if (report.HasFlag(WaitConditionEvalFlags.DidEntryGetDeleted))
                                    {
                                        wasEntryDeleted = true;
                                        }
                                    }
                                }
                            }
                        catch (Exception ex)
                        {
                            // We could have not been able to dequeue or get our event id (row in table not there
                            // because another workflow beat us to it..etc.
                            WfLog.HandleActivityWarning(ex);
                        }

                        // Tokens are written even when the entry was deleted; Duration is the time
                        // since the StartTimeUTC held in the runtime data.
                        if (tokenService != null)
                        {
                            tokenService.SetTokenValue(Resources.ResourceManager, aec.Activity, "TokenEventId", evtId);
                            tokenService.SetTokenValue(Resources.ResourceManager, aec.Activity, "TokenUserName", userName);
                            tokenService.SetTokenValue(Resources.ResourceManager, aec.Activity, "TokenUserSid", userSid);
                            tokenService.SetTokenValue(Resources.ResourceManager, aec.Activity, "WaitConditionToken_Duration", DateTime.UtcNow - data.StartTimeUTC);
                        }

                        // The throw happens after the tokens are set; the finally block still
                        // deletes the queue, but CloseActivity below is not reached.
                        if (wasEntryDeleted)
                        {
                            string message = WER.FormatErrorMessage(WFErr.ConditionEntryWasDeleted, userName);
                            TrackData("{31}", message);
                            throw new ConditionEntryDeletedException(message);
                        }
                    }
                    finally
                    {
                        // The queue is deleted on every path out of the try, including when an
                        // exception is thrown.
                        ActivityUtils.DeleteWorkflowQueue(aec, data.QueueName.ToString());
                    }

                    // The activity closes only when the event was handled without an exception.
                    aec.CloseActivity();
                    return;
                }
            }

            base.OnEvent(sender, e);
        }
        #endregion

        protected override ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
        {
            IConditionService conditionService = ActivityUtils.GetService<IConditionService>(executionContext);

            WorkflowActivityCondition condition = Condition;

            // Ensure we have a valid service and condition
            if (conditionService == null || condition == null)
            {
                // Without a service or a condition the activity tracks a warning, unsubscribes and
                // closes at once instead of waiting.
                TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, "IConditionService"));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }

            // Create our task service options
            WaitConditionTaskOptions options = CreateTaskOptions(executionContext, condition);

            // Execute our task service
            ExecuteTaskResult taskResult = conditionService.Execute(CreateExecuteOptions(executionContext), options);

            // The token is stored before the status check, so it is kept on both the pending and
            // the direct path.
            TaskToken = taskResult.TaskToken;
            // Pending means the results arrive later, so the activity stays Executing; otherwise
            // the direct results are handled now and their status returned.
            if (taskResult.Status == ExecuteTaskStatus.Pending)
            {
                return ActivityExecutionStatus.Executing;
            }

            return ProcessTaskDirectlyExecutedEvent(executionContext, taskResult.DirectExecuteResults);
        }

        protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            ExecuteTaskOptions executeOptions = base.CreateExecuteOptions(context);
            // A server option decides whether this task may ever run inline; its value is cast
            // straight to bool.
            executeOptions.NeverExecuteDirectly = (bool)ServerApplication.GetOptions().GetServerOption(
                 WorkflowServerOptionType.RunWaitForEntryChangedActivityAsATask);
            return executeOptions;
        }

        protected WaitConditionTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, WorkflowActivityCondition condition)
        {
            // The root activity must implement IConditionBindResolver; the cast throws
            // InvalidCastException otherwise.
            IConditionBindResolver resolver = (IConditionBindResolver)ActivityUtils.GetRootActivity(executionContext.Activity);
            WaitConditionTaskOptions options = new WaitConditionTaskOptions();
            // When no options are set, initial evaluation defaults to on.
            options.PerformInitialEvaluation = (Options != null ? Options.PerformInitialEvaluation : true);
            // The condition is cloned with the resolver rather than passed to the task as it
            // stands.
            options.WaitCondition = condition.CloneForTaskEvaluation(executionContext, resolver);
            EntryInformation82 repositoryEntry = GetEntryInformation(executionContext);
            options.WaitEntry = ConvertEntryInformationToTaskEntry(repositoryEntry);
            options.WaitProfile = GetProfile(executionContext);
            // The entry is checked against the repository of the profile fetched just above, so it
            // must come after GetProfile.
            ActivityUtils.VerifyEntry(repositoryEntry, options.WaitProfile.Profile.Repository, executionContext);
            return options;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            bool wasInitiallySatisfied = false;
            try
            {
                // If our condition is sometimes not not applicable due to variable resolution..just track
                // a message and exit the activity
                if (results.CriticalError is CannotBeEvaluatedException)
                {
                    // Throwing this exception will report a complete fault to the engine..in this case this is not desired
                    TrackWarning(results.CriticalError);
                    results.ThrowCriticalError = false;
                    results.CriticalError = null;
                }

                if (results.SuccessWithResults)
                {
                    WaitConditionTaskResult result = results.GetFirstResult<WaitConditionTaskResult>();
                    // Uses the same default as CreateTaskOptions: no options means initial
                    // evaluation is on.
                    bool performInitialEvaluation = Options != null ? Options.PerformInitialEvaluation : true;
                    if (results != null)
                    {
                        StringBuilder initialTraceMessage = new StringBuilder();
                        if (result.TraceLog != null)
                        {
                            // The trace log is tracked under one of two ids depending on whether
                            // the condition was initially satisfied.
                            string idTrace = result.InitiallySatisfied ? "{32}" : "{31}";
                            TrackData(idTrace, result.TraceLog);
                        }

                        // The wait ends at once when the condition holds and initial evaluation is
                        // on, or when it can never hold; with initial evaluation off,
                        // InitiallySatisfied true and NeverBeSatisfied false, the activity goes on
                        // to wait.
                        if ((performInitialEvaluation && result.InitiallySatisfied) ||
                            result.NeverBeSatisfied)
                        {
                            wasInitiallySatisfied = true;
                            // Track warning if we will never be satisfied
                            // and keep track of whether or not we were initially satisfied..
                            // Operation will fall through to tokens being set in the finally clause
                            if (result.NeverBeSatisfied)
                            {
                                TrackWarning(result.NeverBeSatisfiedReason);
                            }
                            // This return still runs the finally block, and results.CloseActivity
                            // is left as it was, unlike the waiting path below.
                            return;
                        }

                        // New runtime data supplies the Guid that names this wait's queue, which
                        // OnEvent and Cancel later match and delete.
                        RuntimeData = new WaitForEntryChangedRuntimeData();
                        Guid qn = RuntimeData.QueueName;
                        WorkflowQueue queue = ActivityUtils.GetWorkflowQueue(executionContext, qn.ToString());
                        // Queue registration is done before the subscriber condition is created.
                        queue.RegisterForQueueItemAvailable(this, QualifiedName);
                        string waitCondition = string.Empty;
                        StringBuilder waitConditionSb = new StringBuilder();
                        // The condition returned by the task is serialized to XML under
                        // "WaitCondition", together with the negation flag of the configured
                        // condition.
                        using (XmlWriter xmlWriter = XmlUtility.CreateXmlWriter(waitConditionSb, false))
                        {
                            WorkflowActivityCondition wac = new WorkflowActivityCondition();
                            wac.Condition = result.ActualWaitCondition;
                            wac.IsNegated = Condition.IsNegated;
                            PropertySerializer.Serialize<WorkflowActivityCondition>(wac, xmlWriter, "WaitCondition");
                        }
                        waitCondition = waitConditionSb.ToString();

                        ISubscriberConditionService scs = ActivityUtils.GetService<ISubscriberConditionService>(executionContext);
                        // A folder id is passed only when ParentEntryId is positive, and a second
                        // entry id only when the result asks for a referenced-entry event;
                        // otherwise both are null.
                        int? folderId = (result.ParentEntryId > 0) ? (int?)result.ParentEntryId : null;
                        int? secondEntryId = (result.CreateReferencedEntryEvent) ? (int?)result.ReferencedEntryId : null;
                        // ExplicitFolderCondition selects the DirectFolderCondition type. The
                        // returned id is kept so that Cancel and OnEvent can cancel this
                        // condition.
                        RuntimeData.ConditionId = scs.Create(qn, waitCondition, QualifiedName, result.EntryId, result.ExplicitFolderCondition ?
                            SubscriberConditionType.DirectFolderCondition : SubscriberConditionType.Normal);
                        scs.LinkEntriesToCondition(RuntimeData.ConditionId, result.Repository, result.EntryId, secondEntryId, folderId);
                        // Keeps the activity open until OnEvent closes it.
                        results.CloseActivity = false;
                    }
                }
            }
            finally
            {
                // Set our tokens
                if (tokenService != null)
                {
                    // The finally block runs on every path, including the waiting one, so the
                    // tokens start at defaults: zero duration, event id 0 and an empty user.
                    // OnEvent later overwrites the event, user and duration tokens, while
                    // InitiallySatisfied stays false.
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "WaitConditionToken_InitiallySatisfied", wasInitiallySatisfied);
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "WaitConditionToken_Duration", TimeSpan.Zero);
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "TokenEventId", 0);
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "TokenUserName", string.Empty);
                    tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "TokenUserSid", string.Empty);
                }
            }
        }

        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            // The task service is the same IConditionService that OnExecuteTask uses.
            return ActivityUtils.GetService<IConditionService>(context);
        }
    }

}
