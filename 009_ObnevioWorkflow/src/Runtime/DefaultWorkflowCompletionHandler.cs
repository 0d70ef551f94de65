/*
 * Runs the end-of-instance work for a finished, terminated or canceled workflow instance as a
 * series of steps that can be resumed. Create stores the context and, when given a root activity,
 * calls Initialize. Initialize copies attached properties from that activity into the context,
 * decides whether a termination email is due, gathers tracked data and builds the output-parameter
 * XML. Execute then runs the steps in a fixed order, and each step first asks Context.HasRunStep
 * whether it already ran. Most steps record the outcome with MarkStepCompleted or
 * MarkCompletionFailed. The context is the state all methods share; TrackData appends to its
 * TrackedItems list, which AddTrackedItemsToDatabase later writes out.
 */
using System;
using System.Net.Mail;
using Obnevio.Collections;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Web;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.BusinessProcess.Instructions;
using Obnevio.Workflow.BusinessProcess.Messages;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.Caching;
using Obnevio.Workflow.Runtime.InstanceCallback;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Default completion handler. Execute, Initialize, ProcessOutputParameters,
    /// PerformInstanceCallback, TrackOutputParameters, CompleteBusinessProcess and Dispose(bool)
    /// are virtual, so a subclass can replace those steps; the rest are private.
    /// </summary>
    public class DefaultWorkflowCompletionHandler : IDisposable
    {
        /// <summary>
        /// Holds status, ids, timestamps, tracked items, completed-step flags and the output XML
        /// for every step. Create sets it before Initialize, which reads Context.Status and
        /// Context.WorkflowId through this property as well as through its own parameter.
        /// </summary>
        protected WorkflowCompletionHandlerContext Context { get; set; }

        /// <summary>
        /// Context is assigned before Initialize because Initialize reads it through the property.
        /// With a null root activity Initialize is skipped: no properties are copied, nothing is
        /// tracked, the output XML is not built and the context's SendTerminationEmail value stays
        /// as it was. Execute then works only with what the context already holds.
        /// </summary>
        public static DefaultWorkflowCompletionHandler Create(WorkflowCompletionHandlerContext context, Activity rootActivity)
        {
            var handler = new DefaultWorkflowCompletionHandler();
            handler.Context = context;
            if (rootActivity != null)
                handler.Initialize(context, rootActivity);
            return handler;
        }
        /// <summary>
        /// Forwards to the virtual Dispose(bool), which does nothing here; a subclass overrides
        /// that method to release its own resources.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Order matters here. TrackOutputParameters and PerformInstanceCallback both use the
        /// WorkflowParametersXML that ProcessOutputParameters built during Initialize. Each step
        /// wraps its main work in a try block and records a failure on the context instead of
        /// rethrowing it.
        /// </summary>
        public virtual void Execute()
        {
            CompleteBusinessProcess();
            TrackOutputParameters();
            AddTrackedItemsToDatabase();
            PerformInstanceCallback(this.Context.WorkflowParametersXML);
            PerformInstanceQueueCleanup();
            SendTerminationEmail();
        }

        /// <summary>
        /// Builds the set of recipients for a termination email from two address lists: the global
        /// admin addresses from a server option and the workflow's own addresses from a workflow
        /// option. The set compares case-insensitively, so an address that appears in both lists is
        /// kept once. A parsing error in either list is traced instead of thrown.
        /// </summary>
        internal static HashSet<string> GetPeopleToMailForWorkflow(IOptionsSystem options, int workflowID)
        {
            var ret = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // sendAllAdmins reads the SendTerminationEmailToOnlyAdmins flag, usersOptionAll reads
            // the global GlobalSendTerminationEmailToAdmins option, and includeAdminsToo reads the
            // per-workflow SendTerminationEmailToAdmins option.
            bool sendAllAdmins = options.GetGlobalLocalWorkflowOptionFlag(workflowID, WorkflowServerOptionType.SendTerminationEmailToOnlyAdmins);
            bool usersOptionAll = options.GetServerOption<bool>(WorkflowServerOptionType.GlobalSendTerminationEmailToAdmins);
            bool includeAdminsToo = options.GetWorkflowOption<bool>(workflowID, WorkflowServerOptionType.SendTerminationEmailToAdmins);
            MailAddressCollection adminMailAddress = new MailAddressCollection();
            MailAddressCollection specificMailAddresses = new MailAddressCollection();
            string allAdminsString = options.GetServerOption < string>(WorkflowServerOptionType.GlobalAdminEmails);
            string specificMailAddressesString = options.GetWorkflowOption<string>(workflowID, WorkflowServerOptionType.WorkflowAdminEmails);

            try
            {
                if (!string.IsNullOrEmpty(allAdminsString))
                {
                    // MailAddressCollection.Add(string) accepts a comma-separated list, so one
                    // option value can hold several addresses.
                    adminMailAddress.Add(allAdminsString);
                }
            }
            catch (Exception exc)
            {
                WfLog.Trace(exc);
            }
            try
            {
                if (!string.IsNullOrEmpty(specificMailAddressesString))
                {
                    specificMailAddresses.Add(specificMailAddressesString);
                }
            }
            catch (Exception exc)
            {
                WfLog.Trace(exc);
            }

            // Only admins are used when the only-admins flag is set, or when the workflow has no
            // addresses of its own and the global option is on. Otherwise the workflow's addresses
            // are used, plus the admins if includeAdminsToo is set. Example: no workflow
            // addresses, global option off and includeAdminsToo off give an empty set, and
            // SendTerminationEmail then sends nothing.
            if (sendAllAdmins || (specificMailAddresses.Count == 0 && usersOptionAll))
            {
                foreach (var i in adminMailAddress)
                {
                    // MailAddress.ToString includes a display name when one was given, so the same
                    // address written with two different display names is kept twice.
                    ret.Add(i.ToString());
                }
            }
            else
            {
                foreach (var i in specificMailAddresses)
                {
                    ret.Add(i.ToString());
                }

                if (includeAdminsToo)
                {
                    foreach (var i in adminMailAddress)
                    {
                        ret.Add(i.ToString());
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Copies each listed attached property from the root activity into the context, so later
        /// steps read them through GetWorkflowProperty without needing the activity tree. Next it
        /// decides whether a termination email is due, tracks cookies, tokens and system parameters
        /// as the options require, and applies the ~completed~ status fix-up. Last it builds the
        /// output parameters and reads the debug-mode flags.
        /// </summary>
        protected virtual void Initialize(WorkflowCompletionHandlerContext context, Activity rootActivity)
        {
            context.SetWorkflowProperty(WorkflowDebuggingInformation.WorkflowDebuggingProperty, rootActivity);
            context.SetWorkflowProperty(InstanceQueueTokenCollection.InstanceQueueTokenCollectionProperty, rootActivity);
            context.SetWorkflowProperty(BusinessProcessEntityReference.EntityReferenceProperty, rootActivity);
            context.SetWorkflowProperty(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty, rootActivity);
            context.SetWorkflowProperty(InstanceCallbackInformation.InstanceCallbackProperty, rootActivity);
            context.SetWorkflowProperty(ActiveStepCollection.ActiveStepsProperty, rootActivity);
            context.SetWorkflowProperty(WorkflowConnectionProfileCollection.ProfileCollectionProperty, rootActivity);
            context.SetWorkflowProperty(InstanceCallbackInformation.EndedParentProperty, rootActivity);
            context.SetWorkflowProperty(ComponentModel.Initiator.InitiatorProperty, rootActivity);
            context.SetWorkflowProperty(EntryInformation82.EntryInformationProperty, rootActivity);
            var options = ServerApplication.GetOptions();
            // The email is due only when the status is Terminated and the SendEmailOnTermination
            // flag is on. The status tested here is read before the ~completed~ fix-up further
            // down.
            bool sendTerminationEmail = Context.Status == WorkflowStatus.Terminated;
            sendTerminationEmail &= options.GetGlobalLocalWorkflowOptionFlag(Context.WorkflowId, WorkflowServerOptionType.SendEmailOnTermination);
            Context.SendTerminationEmail = sendTerminationEmail;

            // With debugging on, cookies and every token are tracked. The CookieJar property is
            // copied into the context only in this branch.
            if (IsDebuggingEnabled(context))
            {
                context.SetWorkflowProperty(CookieJar.WorkflowCookiesProperty, rootActivity);
                TrackCookies(context);
                TrackTokens(context, rootActivity);
            }
            else if (sendTerminationEmail)
            {
                // we have to track the cookies, so we can get the emails that get sent from instance callbacks, so that we can email administrators about them when the instance fails
                TrackCookies(context);
            }

            // System parameters whose names start with $, together with the performance trace, are
            // tracked only when the TrackWorkflowParameters flag is on.
            if (options.GetGlobalLocalWorkflowOptionFlag(Context.WorkflowId, WorkflowServerOptionType.TrackWorkflowParameters))
            {
                TrackSystemParameters(context, rootActivity);
            }

            // Check if the workflow is "completed" even if its status is "idle"
            if (!String.IsNullOrEmpty(context.SuspendOrTerminateMessage) && context.SuspendOrTerminateMessage.StartsWith("~completed~"))
            {
                // Example: the message "~completed~Done" becomes "Done" and the status becomes
                // Completed. Later steps then choose the completed milestone over the canceled
                // one, and SendTerminationEmail's own status test no longer matches.
                context.SuspendOrTerminateMessage = context.SuspendOrTerminateMessage.Substring("~completed~".Length);
                context.Status = WorkflowStatus.Completed;
            }

            // Runs after the status fix-up. ProcessDebugModeFlags sets Context.DebugModeFlags
            // here, before Execute runs any step.
            ProcessOutputParameters(rootActivity);
            ProcessDebugModeFlags(context, rootActivity);
        }

        /// <summary>
        /// Gathers Out parameters, whether workflow parameters or globals, into a map keyed by name
        /// without regard to case, and resolves each one's token expressions against the root
        /// activity. The resolved values are written into Context.WorkflowParametersXML, and the
        /// same values are returned keyed by token name. When the root activity has no user
        /// parameters, an empty dictionary is returned and the XML is left untouched.
        /// </summary>
        protected virtual Dictionary<string, object> ProcessOutputParameters(Activity rootActivity)
        {
            Dictionary<string, WorkflowUserParameter> parameterMap = new Dictionary<string, WorkflowUserParameter>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, object> values = new Dictionary<string, object>();
            var asUserParameters = rootActivity as IWorkflowUserParameters;
            if (asUserParameters != null && asUserParameters.UserDefinedParameters != null)
            {
                var userParameters = asUserParameters.UserDefinedParameters;
                userParameters.PopulateParameterMap(parameterMap, ParameterStyle.Out, WorkflowUserParameters.PopulateStyle.ParameterOrGlobal);
                // This tests the whole parameter collection, not parameterMap, so the XML is still
                // built from an empty map when no Out parameter matched.
                if (userParameters.Count > 0)
                {
                    WorkflowTokenManager tokenManager = new WorkflowTokenManager();
                    tokenManager.SetRootActivity(rootActivity);
                    foreach (var item in parameterMap.Values)
                    {
                        List<object> resultValues = new List<object>();
                        // For a multivalued parameter every expression is resolved with
                        // keepMultipleValues set, and all results are flattened into one list.
                        foreach (var outVal in item.Value)
                        {
                            if (item.IsMultivalued)
                            {
                                var retVal = tokenManager.ResolveTokens(rootActivity, outVal, ResolveTokenMethod.Resolved,
                                    keepMultipleValues: true);
                                retVal.AddResultValuesToList(resultValues);
                            }
                            else
                            {
                                // don't split if not multi-valued
                                resultValues.Add(tokenManager.ResolveTokens(rootActivity, outVal));
                                // For a single-valued parameter only the first expression is
                                // resolved; any further expressions are ignored.
                                break;
                            }
                        }

                        if (item.IsMultivalued)
                        {
                            // Multivalued results are stored as an object array, which is empty
                            // when the parameter had no expressions.
                            values[item.TokenName] = resultValues.ToArray();
                        }
                        else
                        {
                            // A single-valued parameter with no expressions gets an empty string.
                            // With two expressions, only the value resolved from the first one is
                            // stored.
                            if (resultValues.Count == 0)
                            {
                                values[item.TokenName] = String.Empty;
                            }
                            else
                            {
                                values[item.TokenName] = resultValues[0];
                            }
                        }
                    }

                    // Generate the output parameters (WorkflowParametersXML)                    
                    Context.WorkflowParametersXML = WorkflowUserParameters.CreateXmlDocument(parameterMap, values);
                }
            }
            return values;
        }

        /// <summary>
        /// Runs the instance callback registered on the workflow, passing it the output parameter
        /// XML. A callback whose Method is "Workflow" is skipped when EndedParentProperty holds
        /// true, and the step still counts as succeeded. A missing callback also counts as success.
        /// When the runner returns an exception, the step is marked failed and, if a runtime and a
        /// search tracking service exist, the error is tracked against the instance there too.
        /// </summary>
        protected virtual void PerformInstanceCallback(string outputParameters)
        {
            if (Context.HasRunStep(WorkflowCompletionHandlerContext.CompletionSteps.PerformInstanceCallback))
            {
                return;
            }

            try
            {
                Context.CheckDebugFlags(WorkflowCompletionHandlerContext.CompletionSteps.PerformInstanceCallback);
                bool succeeded = true;
                InstanceCallbackInformation instanceCallback = Context.GetWorkflowProperty<InstanceCallbackInformation>(InstanceCallbackInformation.InstanceCallbackProperty);
                if (instanceCallback != null)
                {
                    bool perform = true;
                    bool isWfInstCallback = instanceCallback.Method == "Workflow";
                    var value = Context.GetWorkflowProperty(InstanceCallbackInformation.EndedParentProperty);
                    // Only a boxed true stops the callback; null or a non-bool value leaves
                    // perform set.
                    if (isWfInstCallback && value != null && value is bool && (bool)value)
                    {
                        perform = false;
                    }

                    if (perform)
                    {
                        InstanceCallbackRunner runner = new InstanceCallbackRunner(instanceCallback, outputParameters);
                        // The runner reports failure by returning the exception instead of
                        // throwing it. This clears succeeded, so the MarkStepCompleted below is
                        // skipped.
                        var exc = runner.Execute(Context);
                        if (exc != null)
                        {
                            succeeded = false;
                            Context.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.PerformInstanceCallback, exc.Message);

                            // Track the instance callback error
                            var runtime = ServerApplication.Instance.GetWorkflowRuntime(Context.WorkflowId);
                            if (runtime != null)
                            {
                                var searchTrackingService = runtime.GetService<ISearchTrackingService>();
                                if (searchTrackingService != null)
                                {
                                    searchTrackingService.TrackInstanceError(Context.InstanceId, Context.WorkflowName, typeof(SequentialWorkflow), exc, ActivityMessageType.ReferenceId);
                                }
                            }
                        }
                    }
                }
                if (succeeded)
                {
                    Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.PerformInstanceCallback);
                }
            }
            catch (Exception exc)
            {
                // Exceptions thrown by the property lookup, by CheckDebugFlags or by the runner
                // itself end up here and mark the step failed.
                WfLog.HandleActivityError(exc);
                Context.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.PerformInstanceCallback, exc.Message);
            }
        }

        /// <summary>
        /// Writes the output parameter XML to this instance's search tracking record. Nothing
        /// happens when there is no XML or the step has already run. Only a positive search id
        /// records the XML and marks the step completed. A lookup that yields -1 leaves the step
        /// neither completed nor failed.
        /// </summary>
        protected virtual void TrackOutputParameters()
        {
            string outputXml = this.Context.WorkflowParametersXML;

            if (!String.IsNullOrEmpty(outputXml) && !Context.HasRunStep(WorkflowCompletionHandlerContext.CompletionSteps.TrackOutputParameters))
            {
                long searchId = Context.InternalSearchId;
                try
                {
                    Context.CheckDebugFlags(WorkflowCompletionHandlerContext.CompletionSteps.TrackOutputParameters);
                    // Only zero triggers the lookup in the log. A negative id already stored on
                    // the context skips both the lookup and the recording.
                    if (searchId == 0)
                    {
                        // ?? -1 turns a missing log entry into -1, so the searchId > 0 test below
                        // skips the write.
                        searchId = SearchTrackingDatabaseProvider.Instance.GetInternalIdFromLog(Context.InstanceId) ?? -1;
                        Context.InternalSearchId = Context.InternalSearchId;
                        if (searchId < 0)
                        {
                            WfLog.Trace("Internal search id was not in log.");
                        }
                    }
                    if (searchId > 0)
                    {
                        SearchTrackingDatabaseProvider.Instance.RecordWorkflowParameters(searchId, outputXml);
                        Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.TrackOutputParameters);
                    }
                }
                catch (Exception exc)
                {
                    // The instance id is attached to the exception data so that the logged error
                    // identifies the instance.
                    exc.Data["InstanceId"] = this.Context.InstanceId;
                    WfLog.HandleActivityError(exc);
                    Context.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.TrackOutputParameters, exc.Message);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Closes the business process tied to this instance, in the database and in the repository
        /// entity, but only when an entity reference exists and Context.EndedAbnormally is true.
        /// The database part runs first because it yields the updated average duration, which is
        /// then passed to the entity update; without a database id, the context's stored average is
        /// used. The overall step is marked only when Context.CompletedSteps carries both the DB
        /// and the LF flags. So a zero id or a missing profile leaves it unmarked unless that
        /// sub-step was flagged earlier.
        /// </summary>
        protected virtual void CompleteBusinessProcess()
        {
            if (Context.HasRunStep(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletion))
            {
                return;
            }

            BusinessProcessEntityReference entityReference = Context.GetWorkflowProperty<BusinessProcessEntityReference>(BusinessProcessEntityReference.EntityReferenceProperty);

            if (entityReference != null && Context.EndedAbnormally)
            {
                try
                {
                    Context.CheckDebugFlags(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletion);
                    long localAvg = Context.AvgBPDurationMS;
                    if (entityReference != null)
                    {
                        if (entityReference.DatabaseId > 0)
                        {
                            using (var dbHelper = new BusinessProcessDBHelper())
                            {
                                // The transaction is passed to CompleteWorkflowBPHistory, which
                                // commits it; the using block then disposes it. The average is
                                // read after that call because the call stores the new average on
                                // InstanceData.
                                using (var delayedTransaction = dbHelper.StartTransactionForInstanceUpdate(entityReference.DatabaseId))
                                {
                                    CompleteWorkflowBPHistory(delayedTransaction);
                                    localAvg = delayedTransaction.InstanceData.AverageDurationInMilliseconds;
                                    Context.AvgBPDurationMS = localAvg;
                                }
                            }
                        }
                        if (entityReference.EntityId > 0)
                        {
                            // A missing profile skips the entity update, so the LF sub-step stays
                            // unflagged.
                            var profile = RetrieveBPProfile(entityReference);
                            if (profile != null)
                            {
                                CompleteObnevioBPEntity(entityReference.EntityId, profile, localAvg);
                            }
                        }
                    }

                    // both Database and Entity values are marked completed before we say instance is marked complete
                    if (Context.CompletedSteps.HasFlag(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionDB) && Context.CompletedSteps.HasFlag(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionLF))
                    {
                        Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletion);
                    }
                }
                catch (Exception exc)
                {
                    exc.Data["InstanceId"] = this.Context.InstanceId;
                    WfLog.HandleActivityError(exc);
                    Context.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletion, exc.Message);
                }
            }
        }

        /// <summary>
        /// Callback used by cookie, token and system-parameter tracking. It turns one key and value
        /// into a TrackedItem on the context, and ignores empty keys. For the keys {30} and {33}
        /// the value must be a Pair: First becomes the extension and Second the data, and any other
        /// value type adds nothing. A ConditionTrackData value supplies its Trace as the data and
        /// its Name as the extension.
        /// </summary>
        private void TrackData(string key, object value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            string strValue = string.Empty;
            string extension = null;
            bool trackDataIfEmpty = true;

            if (key == "{30}" || key == "{33}")
            {
                var valuePair = value as Pair<string, string>;
                if (valuePair == null)
                {
                    return;
                }
                extension = valuePair.First;
                strValue = valuePair.Second;
                trackDataIfEmpty = false;
            }
            else if (value is ConditionTrackData)
            {
                var cond = (ConditionTrackData)value;
                strValue = cond.Trace;
                extension = cond.Name;
            }
            else if (String.IsNullOrEmpty(strValue) && trackDataIfEmpty)
            {
                try
                {
                    // Convert.ToString turns null into an empty string, so a null value is still
                    // tracked, with empty data. If the conversion throws, the error is traced and
                    // no item is added.
                    strValue = System.Convert.ToString(value);
                }
                catch (Exception exc)
                {
                    WfLog.Trace(exc);
                    return;
                }
            }

            Context.TrackedItems.Add(new WorkflowCompletionHandlerContext.TrackedItem()
            {
                Data = strValue,
                Key = key,
                Extension = extension
            });
        }

        /// <summary>
        /// Writes each TrackedItem as an activity message under the instance's search record,
        /// chaining them through Context.RootActivityId. Each write uses the current
        /// RootActivityId, and a positive returned id becomes the root for the next write. Example:
        /// with a root of 10, the first write returns 11 and the second item is written under 11; a
        /// return of 0 or less sets the root to -1 for the items that follow. The step is marked
        /// completed even when no item could be written.
        /// </summary>
        private void AddTrackedItemsToDatabase()
        {
            if (Context.HasRunStep(WorkflowCompletionHandlerContext.CompletionSteps.TrackTokens))
            {
                return;
            }

            long searchId = Context.InternalSearchId;
            try
            {
                Context.CheckDebugFlags(WorkflowCompletionHandlerContext.CompletionSteps.TrackTokens);
                if (searchId == 0)
                {
                    searchId = SearchTrackingDatabaseProvider.Instance.GetInternalIdFromLog(Context.InstanceId) ?? -1;
                    Context.InternalSearchId = Context.InternalSearchId;
                    if (searchId < 0)
                    {
                        WfLog.Trace("Internal search id was not in log.");
                    }
                }
                // A negative RootActivityId, including a -1 left by an earlier failed write,
                // prevents any writing.
                if (searchId > 0 && Context.RootActivityId >= 0)
                {
                    foreach (var point in Context.TrackedItems)
                    {
                        var strKey = point.Key;
                        var strData = point.Data;
                        var extension = point.Extension;

                        long nextRootActivityId = SearchTrackingDatabaseProvider.Instance.RecordActivityMessage(searchId,
                            Context.WorkflowName,
                            Guid.Empty,
                            strKey,
                            strData,
                            extension,
                            Context.TimeStamp,
                            false,
                            Context.RootActivityId,
                            true);
                        if (nextRootActivityId > 0)
                            Context.RootActivityId = nextRootActivityId;
                        else
                            Context.RootActivityId = -1;
                    }
                }
                Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.TrackTokens);
            }
            catch (Exception exc)
            {
                exc.Data["InstanceId"] = this.Context.InstanceId;
                WfLog.HandleActivityError(exc);
                Context.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.TrackTokens, exc.Message);
            }
        }

        /// <summary>
        /// Closes the instance row and its active steps inside the given transaction, then commits.
        /// When the instance has no end date yet, it picks the completed or canceled milestone from
        /// the options according to Context.Status, trims it to 64 characters, and saves the end
        /// date, the new status and the updated average duration. It then inserts a STATUS event.
        /// Active steps are closed whether or not the instance already had an end date.
        /// </summary>
        private void CompleteWorkflowBPHistory(BusinessProcessTransaction transaction)
        {
            if (Context.HasRunStep(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionDB))
            {
                return;
            }

            try
            {
                Context.CheckDebugFlags(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionDB);
                BusinessProcessInstanceData instance = transaction.InstanceData;
                WorkflowBusinessProcessOptions options = Context.GetWorkflowProperty<WorkflowBusinessProcessOptions>(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty);
                if (instance.EndDate == null)
                {
                    string statusValue = instance.Status;

                    if (Context.Status == WorkflowStatus.Completed)
                    {
                        statusValue = options.CompletedMilestone;
                    }
                    else
                    {
                        // terminated or canceled
                        statusValue = options.CanceledMilestone;
                    }
                    statusValue = CommonWorkflowSR.TrimStringToLength(statusValue, 64);

                    // The duration runs from the instance's start date to Context.TimeStamp. The
                    // stats cache folds it into the workflow's average and returns the new
                    // average, which is stored back on InstanceData for CompleteBusinessProcess to
                    // read.
                    TimeSpan duration = Context.TimeStamp - instance.StartDate;
                    TimeSpan newAverage = TypeKernel.Get<IEntityStatsCacheHandler>().UpdateEntityAverage(Context.WorkflowId, duration, transaction);
                    instance.AverageDurationInMilliseconds = (long)newAverage.TotalMilliseconds;

                    transaction.Accessor.UpdateBusinessProcess(transaction,
                        endDate: Context.TimeStamp,
                        status: statusValue,
                        name: instance.InstanceName,
                        flags: 0,
                        dueDate: instance.DueDate,
                        averageDuration: newAverage);
                    // The event records the old status from InstanceData next to the trimmed new
                    // milestone.
                    transaction.Accessor.InsertBusinessProcessEvent(transaction, "STATUS", instance.Status, statusValue, null);
                }

                var activeSteps = Context.GetWorkflowProperty<ActiveStepCollection>(ActiveStepCollection.ActiveStepsProperty);
                if (activeSteps != null)
                {
                    var cacheHandler = TypeKernel.Get<IEntityStepStatsCacheHandler>();
                    foreach (var step in activeSteps)
                    {
                        CompleteWorkflowBPStep(transaction, step, cacheHandler);
                    }
                }
                transaction.Commit();
                Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionDB);
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
                Context.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionDB, ex.Message);

                // Commit instead of rolling back; a canceled operation is not committed.
                if (!(ex is OperationCanceledException))
                {
                    // A successful commit here also marks the step completed, after it was already
                    // marked failed above. An error from this commit is swallowed, leaving only
                    // the failed mark.
                    try
                    {
                        transaction.Commit();
                        Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionDB);
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Closes one active step, after first closing all of its children recursively, and returns
        /// the step's own duration. A leaf step's duration is Context.TimeStamp minus its start
        /// time. A parent's duration is its elapsed time minus the sum of its children's returned
        /// durations, clamped at zero. Example: a parent that started 10 minutes before the
        /// timestamp, with children returning 3 and 4 minutes, is closed with 3 minutes and returns
        /// 3. transaction.StepId is set only after the recursion, because each child overwrites it.
        /// </summary>
        private TimeSpan CompleteWorkflowBPStep(BusinessProcessTransaction transaction, ActiveStepInformation activeStep, IEntityStepStatsCacheHandler cacheHandler)
        {
            TimeSpan duration = Context.TimeStamp - activeStep.StartTime;
            // The resolution message is the suspend or terminate message trimmed to 3700
            // characters, and the same message is used for every step closed in this call tree.
            string resolutionMessage = CommonWorkflowSR.TrimStringToLength(Context.SuspendOrTerminateMessage, 3700);
            if (activeStep.Children.Count == 0)
            {
                transaction.StepId = activeStep.StepId;
                transaction.Accessor.CloseBusinessProcessStep(transaction,
                    Context.TimeStamp,
                    duration,
                    1,
                    resolutionMessage, (long)cacheHandler.GetStepAverage(activeStep.ReportingId, transaction).TotalMilliseconds);
                transaction.Accessor.CloseBusinessProcessStepParticipants(transaction);
            }
            else
            {
                TimeSpan totalChildDuration = TimeSpan.Zero;
                foreach (var child in activeStep.Children)
                {
                    TimeSpan childDuration = CompleteWorkflowBPStep(transaction, child, cacheHandler);
                    totalChildDuration = totalChildDuration + childDuration;
                }
                duration = duration - totalChildDuration;
                if (duration < TimeSpan.Zero)
                {
                    // this shouldn't happen unless the clock changes in the middle of the workflow
                    duration = TimeSpan.Zero;
                }
                transaction.StepId = activeStep.StepId;
                transaction.Accessor.CloseBusinessProcessStep(transaction,
                    Context.TimeStamp,
                    duration,
                    1,
                    resolutionMessage, (long)cacheHandler.GetStepAverage(activeStep.ReportingId, transaction).TotalMilliseconds);
                transaction.Accessor.CloseBusinessProcessStepParticipants(transaction);
            }
            return duration;
        }

        /// <summary>
        /// Finds the connection profile whose GUID is stored in the entity reference, searching the
        /// workflow's profile collection. Returns null when the collection or the profile is
        /// missing. A ProfileId that is not a valid GUID makes the Guid constructor throw, and
        /// CompleteBusinessProcess's catch then marks the step failed.
        /// </summary>
        private ConnectionProfile RetrieveBPProfile(BusinessProcessEntityReference entityReference)
        {
            ConnectionProfile entityProfile = null;
            WorkflowConnectionProfileCollection profiles = Context.GetWorkflowProperty<WorkflowConnectionProfileCollection>(WorkflowConnectionProfileCollection.ProfileCollectionProperty);
            if (profiles != null)
            {
                WorkflowConnectionProfile connProfile = profiles.GetProfile(new Guid(entityReference.ProfileId));
                if (connProfile != null)
                {
                    entityProfile = connProfile.GetProfile(null);
                }
            }
            return entityProfile;
        }

        /// <summary>
        /// Updates the repository's business process entity for this instance. The options decide
        /// whether the entity is deleted, whether its status is set, and which milestone to use
        /// (completed or canceled, by Context.Status). When the entity is kept: the end date is set
        /// if empty, the status is optionally changed and journaled, and pending user instructions
        /// are optionally journaled as completed steps. Instructions and trustees are then cleared,
        /// the entity is saved, and the journal entries are appended last.
        /// </summary>
        private void CompleteObnevioBPEntity(long entityId, ConnectionProfile profile, long averageDurationInMilliseconds)
        {
            if (Context.HasRunStep(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionLF))
            {
                return;
            }

            try
            {
                Context.CheckDebugFlags(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionLF);
                // The connection, the business process database and the entity are all opened in
                // nested using blocks, so the definition lookup further down reuses the same open
                // database.
                using (var conn = LFConnection.OpenConnection(profile.ToConnectionInfo()))
                using (var bpDatabase = conn.Repository.GetBusinessProcessDatabase())
                using (var bpEntity = bpDatabase.LookupEntityByID(entityId))
                {
                    // These defaults apply when there are no options: update the status, use the
                    // generic canceled string, and keep the entity.
                    bool processStatus = true;
                    string statusOnEnded = CommonWorkflowStrings.Status_Cancelled;
                    bool removeFolders = false;
                    WorkflowBusinessProcessOptions options = Context.GetWorkflowProperty<WorkflowBusinessProcessOptions>(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty);
                    if (options != null)
                    {
                        removeFolders = options.Flags.HasFlag(WorkflowBusinessProcessFlags.DeleteFolderOnEnd);
                        if (Context.Status == WorkflowStatus.Completed)
                        {
                            processStatus = options.Flags.HasFlag(WorkflowBusinessProcessFlags.UpdateStatusOnCompleted);
                            statusOnEnded = options.CompletedMilestone;
                        }
                        else
                        {
                            processStatus = options.Flags.HasFlag(WorkflowBusinessProcessFlags.UpdateStatusOnCanceled);
                            statusOnEnded = options.CanceledMilestone;
                        }
                    }

                    if (removeFolders)
                    {
                        // Deleting the entity skips every other update, including the end date,
                        // the status and the journal.
                        bpEntity.Delete();
                    }
                    else
                    {
                        var bpMessages = new List<BusinessProcessMessage>();
                        if (bpEntity.EndDate == null)
                        {
                            // The entity's end date is converted to local time, while the journal
                            // messages below carry Context.TimeStamp unchanged.
                            bpEntity.EndDate = Context.TimeStamp.ToLocalTime();
                        }

                        if (processStatus)
                        {
                            var oldStatus = bpEntity.Status;
                            
                            // The status is read back after SetStatusSafe. The journal check
                            // compares the old status against this stored value, not against the
                            // requested milestone.
                            bpEntity.SetStatusSafe(statusOnEnded);
                            statusOnEnded = bpEntity.Status;
                            if (oldStatus != statusOnEnded && options != null && options.Flags.HasFlag(WorkflowBusinessProcessFlags.JournalStatusUpdate))
                            {
                                var msg = new StatusUpdateMessage(oldStatus, statusOnEnded, Context.TimeStamp);
                                msg.Schema = BusinessProcessMessage.CreateJournalSchema("application/x-wf-status-change", "Workflow 9.0");
                                bpMessages.Add(msg);
                            }
                        }

                        // ProcessUserInstructions reads UserInstructions, so it has to run before
                        // the instructions are cleared below.
                        if (options != null && options.Flags.HasFlag(WorkflowBusinessProcessFlags.JournalStepCompletion))
                        {
                            ProcessUserInstructions(entityId, profile, bpEntity, bpMessages);
                        }

                        // Update saves the end date, the status and these cleared fields in one
                        // call. The journal entries are appended only after it.
                        bpEntity.UserInstructions = string.Empty;
                        bpEntity.AssociatedTrusteeIds = new string[0];
                        bpEntity.Update();

                        UpdateEntityJournal(entityId, profile, bpEntity, bpMessages);
                    }

                    // The average duration is copied to the business process definition only when
                    // it is positive and BpTrackAverageDuration is on. It is converted to seconds,
                    // so 90000 ms becomes 90. Errors here are logged without failing the step.
                    if (averageDurationInMilliseconds > 0)
                    {
                        if (ServerApplication.GetOptions().GetWorkflowOption<bool>(Context.WorkflowId, WorkflowServerOptionType.BpTrackAverageDuration))
                        {
                            try
                            {
                                using (var bp = bpDatabase.LookupProcessByID(bpEntity.BusinessProcessId))
                                {
                                    var avgDurationTimeSpan = TimeSpan.FromMilliseconds(averageDurationInMilliseconds);
                                    bp.AverageDuration = avgDurationTimeSpan.TotalSeconds;
                                    bp.Update();
                                }
                            }
                            catch (Exception exc)
                            {
                                WfLog.HandleException(exc);
                            }
                        }
                    }
                }
                // Reached only after all the repository work above has succeeded. Errors from the
                // average-duration update do not prevent it.
                Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionLF);
            }
            catch (Exception exc)
            {
                // An entity-not-found error counts as success. A run after the entity is gone
                // still flags the LF sub-step, so the overall business process step can be marked.
                if (!LFSOException.IsCRException(exc, CrErrorEnum.CR_E_ENTITY_ID_NOT_FOUND))
                {
                    exc.Data["InstanceId"] = this.Context.InstanceId;
                    exc.Data["EntityId"] = entityId;
                    exc.Data["Repository"] = profile.Repository;
                    WfLog.HandleActivityError(exc);
                    Context.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionLF, exc.Message);
                }
                else
                {
                    // The BPI may have been deleted already, which is OK
                    Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.BusinessProcessCompletionLF);
                }
            }
        }

        /// <summary>
        /// Appends each message's XML, under its schema, to a new journal on the entity, and
        /// commits once after all entries are added. Does nothing for an empty list. Failures are
        /// logged with the instance, entity and repository and do not fail the LF sub-step.
        /// </summary>
        private void UpdateEntityJournal(long entityId, ConnectionProfile profile, LFBusinessProcessEntity entity, List<BusinessProcessMessage> messages)
        {
            if (messages.Count > 0)
            {
                try
                {
                    using (var journal = entity.CreateJournal())
                    {
                        foreach (var message in messages)
                        {
                            string xml = message.SaveXml();
                            string schema = message.Schema;
                            journal.AppendEntry(schema, xml);
                        }
                        journal.Commit();
                    }
                }
                catch (Exception exc)
                {
                    exc.Data["InstanceId"] = this.Context.InstanceId;
                    exc.Data["EntityId"] = entityId;
                    exc.Data["Repository"] = profile.Repository;
                    WfLog.HandleActivityError(exc);
                }
            }
        }

        /// <summary>
        /// Parses the entity's UserInstructions XML and adds one step message per instruction. Each
        /// message is closed with Context.TimeStamp and the suspend or terminate message, and gets
        /// the step average when the instruction has a reporting id. A failure on one instruction
        /// is logged and the remaining ones still run. Empty instructions, or a failure while
        /// loading the XML, add nothing.
        /// </summary>
        private void ProcessUserInstructions(long entityId, ConnectionProfile profile, LFBusinessProcessEntity entity, List<BusinessProcessMessage> messages)
        {
            if (!String.IsNullOrEmpty(entity.UserInstructions))
            {
                try
                {
                    var cache = TypeKernel.Get<IEntityStepStatsCacheHandler>();
                    UserInstructionsDocument doc = new UserInstructionsDocument();
                    doc.LoadXml(entity.UserInstructions);
                    foreach (var stepToComplete in doc.Instructions)
                    {
                        try
                        {
                            EntityStepMessage stepMsg = new EntityStepMessage();
                            stepMsg.DueDate = stepToComplete.DueDate;
                            stepMsg.EndTimeUTC = this.Context.TimeStamp;
                            stepMsg.ResolutionMessage = Context.SuspendOrTerminateMessage;
                            stepMsg.StepId = stepToComplete.StepId;
                            stepMsg.StepName = stepToComplete.StepName;
                            stepMsg.StartTimeUTC = stepToComplete.StartTimeUTC;
                            if (!String.IsNullOrEmpty(stepToComplete.ReportingId))
                            {
                                stepMsg.StepAverage = cache.GetStepAverage(stepToComplete.ReportingId);
                            }
                            stepMsg.Schema = BusinessProcessMessage.CreateJournalSchema("application/x-wf-entity-step", "Workflow 9.0");

                            messages.Add(stepMsg);
                        }
                        catch (Exception exc)
                        {
                            exc.Data["InstanceId"] = this.Context.InstanceId;
                            exc.Data["EntityId"] = entityId;
                            exc.Data["Repository"] = profile.Repository;
                            WfLog.HandleActivityError(exc);
                        }
                    }
                }
                catch (Exception exc)
                {
                    exc.Data["InstanceId"] = this.Context.InstanceId;
                    exc.Data["EntityId"] = entityId;
                    exc.Data["Repository"] = profile.Repository;
                    WfLog.HandleActivityError(exc);
                }
            }
        }

        /// <summary>
        /// Hands TrackData to the cookie jar so each cookie becomes a tracked item. Nothing happens
        /// when the context holds no cookie jar.
        /// </summary>
        private void TrackCookies(WorkflowCompletionHandlerContext context)
        {
            CookieJar cookies = context.GetWorkflowProperty<CookieJar>(CookieJar.WorkflowCookiesProperty);
            if (cookies != null)
            {
                cookies.TrackCookies(TrackData);
            }
        }

        /// <summary>
        /// Binds a new token manager to the root activity and lets it report tokens through
        /// TrackData.
        /// </summary>
        private void TrackTokens(WorkflowCompletionHandlerContext context, Activity rootActivity)
        {
            WorkflowTokenManager tokenManager = new WorkflowTokenManager();
            tokenManager.SetRootActivity(rootActivity);
            tokenManager.TrackTokenManager(rootActivity, TrackData);
        }

        /// <summary>
        /// Tracks each system parameter whose name starts with $. It also collects the $Perf_
        /// values, plus a $Perf_WFEndTime of the current time, in a map keyed without regard to
        /// case. A $Perf_WFEndTime supplied by the workflow overwrites the computed one, because
        /// the loop runs after that entry is set. The assembled timing trace is tracked under
        /// $PerfTrace, one line per stage.
        /// </summary>
        private void TrackSystemParameters(WorkflowCompletionHandlerContext context, Activity rootActivity)
        {
            var systemParams = rootActivity.GetValue(WorkflowParameters.WorkflowParametersProperty) as WorkflowParameters;
            if (systemParams != null && systemParams.Parameters != null)
            {
                Dictionary<string, object> perfValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                // An ISO 8601 round-trip string, which AddPerfValue can parse with the invariant
                // culture.
                perfValues["$Perf_WFEndTime"] = DateTime.UtcNow.ToString("o");
                foreach (var kvp in systemParams.Parameters)
                {
                    if (kvp.Key.StartsWith("$"))
                        TrackData(kvp.Key, kvp.Value);
                    if (kvp.Key.StartsWith("$Perf_"))
                    {
                        perfValues[kvp.Key] = kvp.Value;
                    }
                }

                var perfTrace = new List<string>();
                AssemblyPerfValues(perfTrace, perfValues);
                TrackData("$PerfTrace", String.Join(Environment.NewLine, perfTrace));
            }
        }

        /// <summary>
        /// Walks the performance stamps in the fixed order listed, ending with $Perf_WFEndTime, and
        /// carries the last parsed time forward, so each line shows the gap from the previous stamp
        /// that was present. Missing or unparsable stamps are skipped without breaking the chain.
        /// Example: with only EvalTime at 10:00:00.000 and QueueTime at 10:00:00.250, EvalTime
        /// prints 0 ms and QueueTime shows a 250 ms gap in the short format.
        /// </summary>
        private void AssemblyPerfValues(List<string> perfTrace, Dictionary<string, object> perfValues)
        {
            DateTime? lastValue = null;
            lastValue = AddPerfValue(perfTrace, "$Perf_EntryModTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_NotifyTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_EvalTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_QueueTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_ActInvokeTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_AppInvokeTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_WebApiInvokeTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_DirectStartTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_CreationSvcRecvdTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_RuntimeHostStartTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_RootExecuteStartTime", lastValue, perfValues);
            lastValue = AddPerfValue(perfTrace, "$Perf_WFEndTime", lastValue, perfValues);
        }

        /// <summary>
        /// Returns this stamp's parsed time when it is present and parses; otherwise returns
        /// previousValue unchanged. The first stamp found prints 0 ms, and later stamps print their
        /// difference from previousValue through ConvertTimeSpanToShortString. Parsing uses the
        /// invariant culture and treats a time without an offset as UTC.
        /// </summary>
        private DateTime? AddPerfValue(List<string> perfTrace, string identifier, DateTime? previousValue, Dictionary<string, object> perfValues)
        {
            object val;
            if (perfValues.TryGetValue(identifier, out val))
            {
                string timeStr = System.Convert.ToString(val);
                if (!string.IsNullOrEmpty(timeStr))
                {
                    DateTime currVal;
                    if (DateTime.TryParse(timeStr, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out currVal))
                    {
                        string diffVal;
                        if (!previousValue.HasValue)
                        {
                            diffVal = "0 ms";
                        }
                        else
                        {
                            diffVal = System.Convert.ToString(CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(currVal - previousValue.Value, 2, false));
                        }
                        perfTrace.Add($"{identifier} ({diffVal})");
                        return currVal;
                    }
                }
            }

            return previousValue;
        }

        /// <summary>
        /// Debugging is on if any of three conditions holds, checked in this order with a return at
        /// the first match. First, the instance's debugging property is enabled. Second, the
        /// workflow's WorkflowDebuggingEnabled option is set. Third, the status is Terminated and
        /// EnableDebuggingOnWorkflowTermination is set.
        /// </summary>
        private bool IsDebuggingEnabled(WorkflowCompletionHandlerContext context)
        {
            var options = ServerApplication.GetOptions();
            WorkflowDebuggingInformation debugInfo = context.GetWorkflowProperty<WorkflowDebuggingInformation>(WorkflowDebuggingInformation.WorkflowDebuggingProperty);
            if (debugInfo != null && debugInfo.Enabled)
            {
                return true;
            }

            if (options.GetWorkflowOption<bool>(context.WorkflowId, WorkflowServerOptionType.WorkflowDebuggingEnabled))
            {
                return true;
            }

            if (context.Status == WorkflowStatus.Terminated)
            {
                if (options.GetGlobalLocalWorkflowOptionFlag(context.WorkflowId, WorkflowServerOptionType.EnableDebuggingOnWorkflowTermination))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Emails a terminated-instance notice when the status is Terminated and
        /// SendEmailOnTermination is on. Sending also needs the runtime's cap to allow it, an email
        /// server to be available and at least one recipient. The step is marked completed only
        /// after Send returns; when any condition blocks sending, the step is left neither
        /// completed nor failed. Errors are logged with the instance, status, reason and workflow
        /// details, and mark the step failed.
        /// </summary>
        private void SendTerminationEmail()
        {
            if (Context.HasRunStep(WorkflowCompletionHandlerContext.CompletionSteps.SendTerminationEmail))
            {
                return;
            }

            try
            {
                Context.CheckDebugFlags(WorkflowCompletionHandlerContext.CompletionSteps.SendTerminationEmail);
                var options = ServerApplication.GetOptions();
                // This test reads the status as Initialize left it, after any ~completed~ fix-up.
                // Context.SendTerminationEmail was computed before that fix-up.
                bool sendTerminationEmail = Context.Status == WorkflowStatus.Terminated;
                sendTerminationEmail &= options.GetGlobalLocalWorkflowOptionFlag(Context.WorkflowId, WorkflowServerOptionType.SendEmailOnTermination);

                if (sendTerminationEmail)
                {
                    int maxEmails = options.GetWorkflowOption<int>(Context.WorkflowId, WorkflowServerOptionType.MaxTerminationEmailsPerHour);
                    var runtime = ServerApplication.Instance.GetWorkflowRuntime(Context.WorkflowId) as ObnevioWorkflowRuntime;
                    if (runtime != null)
                    {
                        // The runtime may refuse to register another email once the configured
                        // maximum count is reached, which suppresses this one. When the runtime is
                        // not a ObnevioWorkflowRuntime, no limit is applied.
                        sendTerminationEmail &= runtime.RegisterToSendTerminationEmail(maxEmails);
                    }

                    if (sendTerminationEmail)
                    {
                        var email = EmailMessageUtils.GetEmailServer(null);
                        if (email != null)
                        {
                            var allPeopleToEmail = GetPeopleToMailForWorkflow(options, Context.WorkflowId);
                            if (allPeopleToEmail.Count > 0)
                            {
                                string emailPrefix = options.GetWorkflowOption<string>(Context.WorkflowId, WorkflowServerOptionType.TerminatedEmailSubjectPrefix);

                                // if we need to add tokens to the email, we need to add them to the email when we're constructing it
                                Context.IncludeTokensInEmail = options.GetWorkflowOption<bool>(Context.WorkflowId, WorkflowServerOptionType.ShowDiagnosticsInTerminationEmail);
                                var emailMessage = new TerminatedInstanceEmail(this.Context);
                                emailMessage.EmailPrefix = emailPrefix;
                                emailMessage.PrepareEmailForSend(null);

                                // The recipients are joined with a comma and a space into one To
                                // line.
                                emailMessage.ToAddress = string.Join(", ", allPeopleToEmail);
                                if (!String.IsNullOrEmpty(emailMessage.ToAddress))
                                {
                                    emailMessage.Send(email, null);
                                    // write to database only if successful
                                    Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.SendTerminationEmail);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                exc.Data["Instance Id"] = this.Context.InstanceId;
                exc.Data["Status"] = this.Context.Status;
                exc.Data["Reason"] = this.Context.SuspendOrTerminateMessage;
                exc.Data["Workflow Id"] = this.Context.WorkflowId;
                exc.Data["Workflow"] = this.Context.WorkflowDisplayName;
                WfLog.HandleExceptionNoEvent(exc);
                Context.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.SendTerminationEmail, exc.Message);
            }
        }

        /// <summary>
        /// Deletes the instance queues listed in the token collection through the
        /// InstanceQueueSystem. When there are no tokens nothing happens and the step is not
        /// marked. A failure is logged with instance details and marks the step failed.
        /// </summary>
        private void PerformInstanceQueueCleanup()
        {
            var tokenCollection = Context.GetWorkflowProperty<InstanceQueueTokenCollection>(InstanceQueueTokenCollection.InstanceQueueTokenCollectionProperty);
            if (tokenCollection != null && tokenCollection.Count > 0)
            {
                if (!Context.HasRunStep(WorkflowCompletionHandlerContext.CompletionSteps.PerformInstanceQueueCleanup))
                {
                    var queueSystem = ServerApplication.GetSystem<InstanceQueueSystem>();
                    try
                    {
                        Context.CheckDebugFlags(WorkflowCompletionHandlerContext.CompletionSteps.PerformInstanceQueueCleanup);
                        queueSystem.DeleteInstanceQueues(tokenCollection);
                        Context.MarkStepCompleted(WorkflowCompletionHandlerContext.CompletionSteps.PerformInstanceQueueCleanup);
                    }
                    catch (Exception exc)
                    {
                        exc.Data["Instance Id"] = this.Context.InstanceId;
                        exc.Data["Status"] = this.Context.Status;
                        exc.Data["Reason"] = this.Context.SuspendOrTerminateMessage;
                        exc.Data["Workflow Id"] = this.Context.WorkflowId;
                        exc.Data["Workflow"] = this.Context.WorkflowDisplayName;
                        WfLog.HandleExceptionNoEvent(exc);
                        Context.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.PerformInstanceQueueCleanup, exc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Reads $DefaultCompletionHandlerDebugging from the system parameters. When the value
        /// parses as an integer, it is stored as CompletionSteps flags in Context.DebugModeFlags; a
        /// string array {"5"}, for example, gives (CompletionSteps)5. A non-numeric value leaves
        /// the flags untouched, and errors are logged without being rethrown.
        /// </summary>
        private static void ProcessDebugModeFlags(WorkflowCompletionHandlerContext context, Activity rootActivity)
        {
            try
            {
                var systemParams = rootActivity.GetValue(WorkflowParameters.WorkflowParametersProperty) as WorkflowParameters;
                if (systemParams != null && systemParams.Parameters != null && systemParams.Parameters.TryGetValue("$DefaultCompletionHandlerDebugging", out var debugFlagsValueStr) && debugFlagsValueStr!=null)
                {
                    // Multivalued parameters arrive as arrays, and only the first element is used.
                    // An empty array passes through unchanged; its string form does not parse, so
                    // the flags are not set.
                    if (debugFlagsValueStr is Array && ((Array)debugFlagsValueStr).Length>0)
                    {
                        debugFlagsValueStr = ((Array)debugFlagsValueStr).GetValue(0);
                    }

                    if (int.TryParse(System.Convert.ToString(debugFlagsValueStr), out var debugFlagsVal))
                    {
                        context.DebugModeFlags = (WorkflowCompletionHandlerContext.CompletionSteps)debugFlagsVal;
                    }
                }
            }
            catch (Exception exc)
            {
                exc.Data["InstanceID"] = context.InstanceId;
                exc.Data["Workflow"] = context.WorkflowDisplayName;
                exc.Data["WorkflowID"] = context.WorkflowId;
                WfLog.HandleExceptionNoEvent(exc);
            }
        }
    }
}
