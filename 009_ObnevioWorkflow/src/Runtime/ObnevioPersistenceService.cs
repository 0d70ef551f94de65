using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System.Collections;
using System.Workflow.ComponentModel.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Specialized;

namespace Obnevio.Workflow.Runtime
{
    ///<summary>Obnevio Persistence Service</summary>
    public class ObnevioPersistenceService : WorkflowPersistenceService, IPendingWork
    {
        /// <summary>
        /// Null means no value was configured, so UnloadOnIdle falls back to the server's
        /// per-workflow option each time it is asked.
        /// </summary>
        private bool? unloadOnIdle;

        /// <summary>
        /// Object Constructor
        /// </summary>
        public ObnevioPersistenceService()
        {
        }

        /// <summary>
        /// Constructor for provider that does not inherit from configuration.
        /// </summary>
        /// <param name="unloadOnIdle">bool indicating whether or not to unload instance when it becomes idle</param>
        /// <param name="loadingInterval">loading Interval</param>
        public ObnevioPersistenceService(bool unloadOnIdle, TimeSpan loadingInterval)
        {
            // The loadingInterval argument is accepted but not stored.
            this.unloadOnIdle = unloadOnIdle;
        }

        /// <summary>
        /// Constructor for defining values from config
        /// </summary>
        /// <param name="parameters">NameValue collection of config options</param>
        public ObnevioPersistenceService(NameValueCollection parameters)
        {
            if (parameters == null)
            {
                throw WER.NewArgumentNullException("parameters");
            }

            // setup defaults
            foreach (string key in parameters.Keys)
            {
                bool unload;

                // Only an UnloadOnIdle key whose value parses as a boolean is used. Unknown keys
                // and unparsable values leave the setting null.
                if (key.Equals("UnloadOnIdle", StringComparison.OrdinalIgnoreCase) && bool.TryParse(parameters[key], out unload))
                {
                    this.unloadOnIdle = unload;
                }
            }
        }

        /// <summary>
        /// Called when the persistence service is being started. 
        /// </summary>
        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Resumes all running instances
        /// </summary>
        protected override void OnStarted()
        {
            // Resumes every pending instance owned by this workflow before the base start runs.
            // Each instance is loaded in turn until the database reports none left.
            using (PersistenceDBHelper dbHelper = new PersistenceDBHelper())
            {
                int ownerId = this.Runtime.GetWorkflowId();
                
                try
                {
                    // The cutoff is taken once, so timers that come due during the loop are not
                    // picked up by it.
                    DateTime nextTimer = DateTime.UtcNow;
                    Guid instanceId;
                    while (dbHelper.TryRetrieveAnInstanceStateId(ownerId, nextTimer, out instanceId))
                    {
                        try
                        {
                            // A failing instance is reported with its ids and the loop moves on,
                            // so one bad instance does not stop the rest from resuming.
                            this.Runtime.GetWorkflow(instanceId).Load();
                        }
                        catch (Exception ex)
                        {
                            ex.Data["WorkflowId"] = ownerId;
                            ex.Data["InstanceId"] = instanceId;
                            this.RaiseServicesExceptionNotHandledEvent(ex, instanceId);
                        }
                    }
                }
                catch (Exception exx)
                {
                    // An error from the database itself ends the whole resume pass. It is logged
                    // rather than thrown, so startup still continues.
                    exx.Data["WorkflowId"] = ownerId;
                    WfLog.HandleException(exx);
                }
            }
            // do base last so we don't get the hidden instances
            base.OnStarted();
        }

        /// <summary> 
        /// LoadCompletedContextActivity is used by the runtime engine to reload a context of a CompensatableSequenceActivity when it is
        ///start handling a compensation request. This is necessary if you want to allow your persistence service to unload a workflow instance
        ///when it is handling compensation request.
        /// </summary>
        /// <param name="scopeId">Context Guid of the Activity</param>
        /// <param name="outerActivity">Parent Activity</param>
        protected override Activity LoadCompletedContextActivity(Guid scopeId, Activity outerActivity)
        {
            // load it from DB, we will restore it later.
            using (PersistenceDBHelper dbHelper = new PersistenceDBHelper())
                return RestoreFromDefaultSerializedForm(dbHelper.RetrieveCompletedScope(scopeId), outerActivity);
        }

        /// <summary>
        /// LoadWorkflowInstanceState will restore the state of a workflow that needs to be loaded.
        /// </summary>
        /// <param name="instanceId">Guid of the workflow instance being worked on.</param>
        protected override Activity LoadWorkflowInstanceState(Guid instanceId)
        {
            // Returns null when no state bytes are stored. An instance whose workflow version
            // changed is loaded in a suspended state.
            Activity activity = null;
            bool versionChanged = false;
            using (PersistenceDBHelper dbHelper = new PersistenceDBHelper())
            {
                WfLog.Trace("Load instance state: InstanceId {0}, Runtime={1}", instanceId, Runtime.GetDisplayName());

                try
                {
                    int ownerId = this.Runtime.GetWorkflowId();
                    // try loading instance state from the DB
                    byte[] bytes = dbHelper.RetrieveInstanceState(instanceId, ownerId);
                    // should we update this instance with the new workflow version?
                    dbHelper.RetrieveInstanceWorkflowVersion(instanceId, out versionChanged);
                    if (bytes != null)
                    {
                        WfLog.Trace("Loaded instance data: InstanceId={0} DataLength={1}", instanceId, bytes.Length);
                        // deserialize it 
                        activity = RestoreFromDefaultSerializedForm(bytes, null);
                        // Drops the reference to the serialized buffer, which can be large, as
                        // soon as it has been restored.
                        bytes = null;
                    }
                    else
                    {
                        WfLog.Trace("Instance data null. InstanceId={0}.", instanceId);
                    }
                }
                catch (TypeLoadException ex)
                {
                    WfLog.Trace("Error loading instance: InstanceId={0} Error={1}", instanceId, ex.Message);
                    // Type-load and not-persisted errors go back to the runtime. Any other error
                    // is only logged, and the method then returns null.
                    throw;
                }
                catch (WorkflowNotPersistedException ex)
                {
                    WfLog.Trace("Error loading instance: InstanceId={0} Error={1}", instanceId, ex.Message);
                    throw;
                }
                catch (Exception ex)
                {
                    WfLog.Trace("Error loading instance: InstanceId={0} Error={1}", instanceId, ex.Message);
                    WfLog.HandleExceptionDontCare(ex);
                }
                // do we need to suspend it?
                if (versionChanged && activity!=null)
                {
                    return SuspendWorkflow(activity);
                }
                else
                {
                    return activity;
                }
            }
        }

        /// <summary>
        /// Sets WorkflowStatus through the dependency property registered on the runtime's internal
        /// WorkflowExecutor type, found by its assembly-qualified name. The instance then loads as
        /// suspended rather than running against a changed definition.
        /// </summary>
        private Activity SuspendWorkflow(Activity oldRoot)
        {
            // The suspended state is set directly on the root activity.
            Type executorType = Type.GetType("System.Workflow.Runtime.WorkflowExecutor, System.Workflow.Runtime, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false);
            oldRoot.SetValue(DependencyProperty.FromName("WorkflowStatus", executorType), System.Workflow.Runtime.WorkflowStatus.Suspended);
            return oldRoot;
        }

        /// <summary> 
        /// SaveCompletedContextActivity will save the state of a CompensatableSequenceActivity when its handler finishes executing.
        /// This is necessary if you want to allow the persistence service to unload the workflow instance while compensation is happening.
        /// The state should be saved in such a way that it can be loaded again in LoadCompletedContextActivity.
        /// </summary>
        protected override void SaveCompletedContextActivity(Activity completedScopeActivity)
        {
            // create the workItem object
            PersistWorkItem workItem = new PersistWorkItem();
            // Completed scopes are keyed by their activity context guid, which is the id
            // LoadCompletedContextActivity looks them up by.
            workItem.Type = PersistWorkItem.PersistItemType.CompletedScope;
            workItem.SerializedActivity = GetDefaultSerializedForm(completedScopeActivity);
            workItem.InstanceId = WorkflowEnvironment.WorkflowInstanceId;
            workItem.StateId = (Guid)completedScopeActivity.GetValue(Activity.ActivityContextGuidProperty);
            workItem.ActivityVersion = completedScopeActivity.GetType().AssemblyQualifiedName;
            // add the work item to the list
            List<PersistWorkItem> items = new List<PersistWorkItem>();
            items.Add(workItem);
            // commit
            Commit(null, items);
        }

        /// <summary>
        /// SaveWorkflowInstanceState method is used to save the workflow instance state.
        /// </summary>
        /// <param name="rootActivity">The Root execution tree of the workflow instance being saved</param>
        /// <param name="unlock">Whether the persistence service needs to unlock the data or not.</param>
        protected override void SaveWorkflowInstanceState(Activity rootActivity, bool unlock)
        {
            // Set only after a successful commit. An InvalidOperationException raised after that
            // point is swallowed, and one raised before it is rethrown.
            bool persisted = false;
            try
            {
                if (rootActivity == null)
                {
                    throw WER.NewArgumentNullException("rootActivity");
                }

                // get metadata from the root activity
                WorkflowStatus status = GetWorkflowStatus(rootActivity);
                bool isBlocked = GetIsBlocked(rootActivity);

                // create the item
                PersistWorkItem workItem = new PersistWorkItem();
                workItem.ActivityVersion = rootActivity.GetType().AssemblyQualifiedName;
                workItem.Type = PersistWorkItem.PersistItemType.Instance;
                workItem.InstanceId = WorkflowEnvironment.WorkflowInstanceId;

                // grab the suspend or terminate reason, if available. 
                // This is here so custom workflows can have a logic that issues suspends or terminates, and then have the LFPP auto handle the 
                // email send.  The suspend or terminate reason would be  a semicolon separated list - suspended: [reason] or terminated: [reason]
                string suspendOrTerminateReason = GetSuspendOrTerminateInfo(rootActivity);

                // Running, suspended and other live states keep their full serialized tree.
                // Completed and terminated instances store an empty array and run the completion
                // handler instead.
                switch (status)
                {
                    default: // save state
                        workItem.SerializedActivity = GetDefaultSerializedForm(rootActivity);
                        break;
                    case WorkflowStatus.Terminated:
                    case WorkflowStatus.Completed: // no state
                        workItem.SerializedActivity = new byte[0];
                        var workflowCompletionContext = new WorkflowCompletionHandlerContext(rootActivity, workItem.InstanceId, status, this.Runtime, suspendOrTerminateReason);
                        using (var handler = DefaultWorkflowCompletionHandler.Create(workflowCompletionContext, rootActivity))
                        {
                            try
                            {       //terminate, might have to reload instnace.
                                // A failure in the handler is recorded on the context with no
                                // steps completed, so the retry record covers the whole
                                // completion.
                                handler.Execute();
                            }
                            catch (Exception e)
                            {
                                WfLog.HandleException(e);
                                workflowCompletionContext.MarkCompletionFailed(WorkflowCompletionHandlerContext.CompletionSteps.None, e.Message);
                            }
                        }

                        // Completion steps that failed are queued in the database for a later
                        // retry. The instance state is still saved.
                        if (workflowCompletionContext.CompletionFailed)
                        {
                            // send the failed steps to the persistence layer
                            AddCompletionContextToRetry(workflowCompletionContext);
                        }
                        break;
                }

                // set metadata
                workItem.Status = (int)status;
                workItem.Blocked = isBlocked;
                workItem.Unlocked = unlock;
                TimerEventSubscriptionCollection timerCollection = (TimerEventSubscriptionCollection)rootActivity.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);
                // Peek gives the earliest pending timer. With no timers the next-timer column is
                // set to SQL's maximum date, which means no timer.
                TimerEventSubscription nextTimer = timerCollection.Peek();
                workItem.NextTimer = nextTimer == null ? System.Data.SqlTypes.SqlDateTime.MaxValue : (System.Data.SqlTypes.SqlDateTime)nextTimer.ExpiresAt;

                try
                {
                    // The unblock rule can clear the blocked flag. Option 1 clears it only when a
                    // timer is pending, option 2 always clears it, and any other value keeps it
                    // blocked. If the option cannot be read, the flag stays as it is.
                    if (workItem.Blocked)
                    {
                        var option = (int)ServerApplication.GetOptions().GetWorkflowOption(Runtime.GetWorkflowId(), WorkflowServerOptionType.WorkflowIsBlockedStrategy, true);
                        SqlBoolean persistTimers = option == 1;
                        if (persistTimers && (workItem.NextTimer != SqlDateTime.MaxValue))
                        {
                            workItem.Blocked = false;
                        }
                        else if (option == 2)
                        {
                            workItem.Blocked = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    WfLog.HandleException(ex);
                }

                // The timer is converted to local time only for this trace message. The stored
                // value is not changed.
                WfLog.Trace("Persist instance state: InstanceId {0}, Blocked={1}, Unlocked={2}, NextTimer={3}, Runtime={4}", workItem.InstanceId, workItem.Blocked, workItem.Unlocked, workItem.NextTimer.Value.ToLocalTime(), Runtime.GetDisplayName());

                // add the work item to the list
                List<PersistWorkItem> items = new List<PersistWorkItem>();
                items.Add(workItem);
                // save
                Commit(null, items);
                // release large objects
                workItem.SerializedActivity = null;
                // set our persisted status
                persisted = true;
            }
            catch (InvalidOperationException)
            {
                if (!persisted)
                    throw;
            }
        }

        ///<summary>A persistence service returns whether Workflow Runtime should unload a idle workflow instance.</summary>
        ///<param name="activity">The root activity that represents the executing workflow instance.</param>
        protected override bool UnloadOnIdle(Activity activity)
        {
            bool result;
            if (this.unloadOnIdle==null)
            {
                result = (bool)ServerApplication.GetOptions().GetWorkflowOption(this.Runtime.GetWorkflowId(), WorkflowServerOptionType.WorkflowUnloadOnIdle, true);
            }
            else
            {
                result = this.unloadOnIdle.GetValueOrDefault();
            }

            // An instance that is executing a task is never unloaded, whatever the configured
            // option says.
            if (Systems.Tasks.TaskRuntime.IsInstanceExecuting(WorkflowEnvironment.WorkflowInstanceId))
                return false; // for agents, we currently do not want to unload the instance.

            return result;
        }

        /// <summary> 
        /// UnlockInstanceState method is used to unlock the instance state.
        /// </summary>
        /// <param name="rootActivity">The Root Activity for the model being loaded</param>
        protected override void UnlockWorkflowInstanceState(Activity rootActivity)
        {
            // Unlocking is sent as a separate work item with no serialized state.
            PersistWorkItem item = new PersistWorkItem();
            // unload is the only action we will support for now
            item.Type = PersistWorkItem.PersistItemType.UnlockInstance;
            item.InstanceId = WorkflowEnvironment.WorkflowInstanceId;
            // add the work item to the list
            List<PersistWorkItem> items = new List<PersistWorkItem>();
            items.Add(item);
            Commit(null, items);
            WfLog.Trace("UnlockWorkflowInstanceState({0}):Unlocking instance {1}", this.Runtime.GetDisplayName(),  item.InstanceId);
        }

        /// <summary>
        /// Adds the specified context to the failed completion context
        /// </summary>
        private void AddCompletionContextToRetry(WorkflowCompletionHandlerContext context)
        {
            try
            {
                // Schedules the retry at now plus the server's retry interval in seconds. For
                // example, an interval of 300 sets the next attempt five minutes ahead.
                byte[] serializedContext = context.SaveToBinary();
                DateTime nextAttempt = DateTime.UtcNow;
                int retryInterval = (int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.WorkflowCompletionRetryTimeInSeconds);
                nextAttempt = nextAttempt.AddSeconds(retryInterval);

                using (var dbHelper = new PersistenceDBHelper())
                    dbHelper.InsertCompletionContext(context.InstanceId, (long)context.CompletedSteps, context.TimeStamp, context.WorkflowId, (int)context.Status, context.TimeStamp, context.FailReason, nextAttempt, serializedContext);
            }
            catch (Exception e)
            {
                // A failure to queue the retry is logged and swallowed, so the save of the
                // instance itself goes ahead.
                WfLog.HandleException(e, "Database");
            }
        }

        #region IPendingWork Members

        /// <summary>
        /// Commits the persisted objects
        /// </summary>
        /// <param name="transaction">object transaction</param>
        /// <param name="items">collection of PersistWorkItems</param>
        public void Commit(System.Transactions.Transaction transaction, ICollection items)
        {
            PersistenceDBHelper dbHelper = null;
            try
            {
                dbHelper = new PersistenceDBHelper();
                int ownerId = this.Runtime.GetWorkflowId();
                foreach (PersistWorkItem item in items)
                {
                    switch (item.Type)
                    {
                        case PersistWorkItem.PersistItemType.Instance:
                            dbHelper.InsertInstanceState(item, ownerId);
                            break;
                        case PersistWorkItem.PersistItemType.CompletedScope:
                            dbHelper.InsertCompletedScope(item.InstanceId, item.StateId, item.SerializedActivity, ownerId);
                            break;
                        case PersistWorkItem.PersistItemType.UnlockInstance:
                            dbHelper.UnlockInstanceState(item.InstanceId, ownerId);
                            break;
                        // Item types with no handler only have their serialized data released.
                        default:
                            // not supported so unload the serialized object
                            // It mainly means that they are adding the item again as non-blocking
                            item.SerializedActivity = null;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                //since this occurs on the Workflow threads, we should only log when it's the runtime / entire service
                if (WfLog.HandleException(e, "Runtime"))
                    throw;
            }
            finally
            {
                if (dbHelper != null)
                    dbHelper.Dispose();
            }
        }

        /// <summary>
        /// A notification on the status (complete or not) of the prepare phase.
        /// </summary>
        /// <param name="succeeded">did the tx succeed</param>
        /// <param name="items">collection of items</param>
        public void Complete(bool succeeded, ICollection items)
        {
            // should be no complete process
        }

        /// <summary>
        /// A precommit notification asking whether the commit phase is required or not.
        /// If this service returns "false" then the commit process completes. 
        /// A service that doesn't support this notion should always return false here.
        /// Since we don't have a scaleout model we will always return true.
        /// </summary>
        /// <param name="items">collection of items</param>
        public bool MustCommit(ICollection items)
        {
            return true;
        }
        #endregion

        //
        // Helper methods for the server
        //

        /// <summary>
        /// Gets a collection of the workflow owners
        /// </summary>
        public static IEnumerable<int> GetAllWorkflowOwners()
        {
            using (PersistenceDBHelper dbHelper = new PersistenceDBHelper())
                return dbHelper.GetAllWorkflowOwners();
        }

        /// <summary>
        /// Gets all expired timers
        /// </summary>
        public static IEnumerable<ExpiredWorkflowTimer> GetAllExpiredTimers()
        {
            using (PersistenceDBHelper dbHelper = new PersistenceDBHelper())
                return dbHelper.RetrieveExpiredTimers();
        }

        /// <summary>
        /// Gets all the workflow instances for a given workflowId
        /// </summary>
        /// <param name="workflowId">Workflow to retrieve instances of.</param>
        public static IList<Guid> GetAllInstances(int workflowId)
        {
            // non-auto-select w/ serialize
            try
            {
                // Uses the helper with false as its constructor argument, unlike the other static
                // calls here, which use the default constructor.
                using (PersistenceDBHelper dbHelper = new PersistenceDBHelper(false))
                    return new List<Guid>(dbHelper.YieldAllInstanceIds(workflowId));
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
                // Logged and then rethrown, so callers still see the failure.
                throw;
            }
        }

        /// <summary>
        /// Updates the database with the parameters given
        /// </summary>
        /// <param name="ownerId">workflow owner id</param>
        /// <param name="updatedVersion">new version to update to</param>
        /// <param name="updateStatus">set true to reset instance status as well</param>
        public static void UpdatePersistedInstances(int ownerId, int updatedVersion, bool updateStatus)
        {
            try
            {
                using (PersistenceDBHelper dbHelper = new PersistenceDBHelper(false))
                    dbHelper.FlagInstancesForUpdate(ownerId, updatedVersion, updateStatus);
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the version number of given instance and set the updateInstance to the value from the database
        /// </summary>
        /// <param name="instanceId">instance id</param>
        /// <param name="updateInstance">set to true if it needs to be updated</param>
        public static int GetInstanceVersionNumber(Guid instanceId, out bool updateInstance)
        {
            try
            {
                // Assigned before the call so the out parameter has a value on every path.
                updateInstance = false;
                using (PersistenceDBHelper dbHelper = new PersistenceDBHelper())
                    return dbHelper.RetrieveInstanceWorkflowVersion(instanceId, out updateInstance);
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Marks the persistence Service as Faulted and sends out the exception
        /// </summary>
        /// <param name="error">exception</param>
        /// <param name="instanceId">instance id</param>
        public void RaiseServiceException(Exception error, Guid instanceId)
        {
            this.RaiseServicesExceptionNotHandledEvent(error, instanceId);
        }
    }
}
