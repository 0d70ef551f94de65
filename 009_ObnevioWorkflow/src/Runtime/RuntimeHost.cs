/*
 * Hosts one workflow runtime for a single workflow ID and handles starting, controlling and
 * migrating its instances. The constructor wraps an ObnevioWorkflowRuntime and hooks service-error
 * logging and the WorkflowLoaded event. Start reads the server options and hooks the
 * instance-finished events. StartWorkflowInstance resolves the latest version's type, builds the
 * start parameters, and passes through a single-instance gate held by instanceLock. Each loaded
 * instance goes through UpdateWorkflowInstance: its activity tree is merged by name with the tree
 * of its persisted version (EditWorkflow) and applied through WorkflowChanges. The options field
 * is only set by Start and the database field only by SetDatabase; the single-instance gate and
 * the migration path both read these fields.
 */
namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The <see cref="WorkflowRuntime"/> host.
    /// </summary>
    public class RuntimeHost : global::System.IServiceProvider, 
                               global::System.IDisposable, 
                               Obnevio.Workflow.ComponentModel.IWorkflowRuntimeInfo
    {
        #region Fields (5) 

        /// <summary>
        /// Serializes the single-instance check with the creation of the new instance.
        /// CanStartInstance enters it in write mode and hands it to StartWorkflowInstance, which
        /// releases it after instance.Start returns. Dispose disposes it.
        /// </summary>
        private readonly global::System.Threading.ReaderWriterLockSlim instanceLock = 
            new global::System.Threading.ReaderWriterLockSlim();
        /// <summary>
        /// Assigned only through SetDatabase. CanStartInstance uses it for IsInstanceRunning, and
        /// ApplyWorkflowChanges uses it to read executing activities and to store the new version.
        /// Both paths need it set first.
        /// </summary>
        private RuntimeDBHelper database;
        /// <summary>
        /// Backing list for ObnevioBranchActivities. It stays null until that property is first
        /// read.
        /// </summary>
        private global::System.Collections.Generic.List<string> lfBranchActivities;
        /// <summary>
        /// Stays null until Start runs. While it is null, CanStartInstance allows every start and
        /// never takes instanceLock.
        /// </summary>
        private OptionsSystem options;
        /// <summary>
        /// Created in the constructor. Nearly every member forwards to it, and the control methods
        /// check it for null before use.
        /// </summary>
        private ObnevioWorkflowRuntime workflowRuntime;

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimeHost"/> class.
        /// </summary>
        /// <param name="configSectionName">Workflow configuration.</param>
        /// <param name="runtimeId">Workflow runtime ID.</param>
        public RuntimeHost(string configSectionName, int runtimeId)
            : this(RuntimeHostServiceSetupOptions.Persistence | RuntimeHostServiceSetupOptions.Tracking, configSectionName, runtimeId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimeHost"/> class.
        /// </summary>
        /// <param name="serviceOptions">The options for adding services.</param>
        /// <param name="configSectionName">Workflow configuration.</param>
        /// <param name="runtimeId">Workflow runtime ID.</param>
        public RuntimeHost(RuntimeHostServiceSetupOptions serviceOptions, string configSectionName, int runtimeId)
        {
            this.workflowRuntime = new ObnevioWorkflowRuntime(configSectionName);
            this.workflowRuntime.WorkflowId = runtimeId;
            // The runtime's Name is the ID written with the invariant culture, so runtimeId 42
            // gives "42" on every machine locale.
            this.workflowRuntime.Name = runtimeId.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            // These two handlers are attached at construction, so service errors are logged and
            // loaded instances are migrated even before Start runs. The finish handlers, by
            // contrast, are only attached in Start.
            this.workflowRuntime.ServicesExceptionNotHandled += this.HandleServicesExceptionNotHandled;
            this.workflowRuntime.WorkflowLoaded += this.HandleWorkflowLoaded;
        }

        #endregion Constructors 

        #region Properties (5) 

        /// <summary>
        /// Gets or sets the "friendly" name of the workflow.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.workflowRuntime.DisplayName;
            }

            // The display name also appears in the start errors and is copied into each new
            // instance's parameters under "DisplayName".
            set
            {
                this.workflowRuntime.DisplayName = value;
            }
        }

        /// <summary>
        /// Gets or sets the Workflow ID of the workflow.
        /// </summary>
        public int WorkflowId
        {
            get
            {
                return this.workflowRuntime.WorkflowId;
            }

            // Changing the ID also changes which versions, assembly types, options and persisted
            // instances every later call looks up, because all of them read this property.
            set
            {
                this.workflowRuntime.WorkflowId = value;
            }
        }

        /// <summary>
        /// Gets or sets the "safe" name of the workflow.
        /// </summary>
        public string SafeName
        {
            get
            {
                return this.workflowRuntime.SafeName;
            }

            // ProcessParameters uses the safe name to fill a WorkflowName parameter that arrives
            // as an empty string.
            set
            {
                this.workflowRuntime.SafeName = value;
            }
        }

        /// <summary>
        /// Gets the workflow runtime for this host.
        /// </summary>
        public global::System.Workflow.Runtime.WorkflowRuntime WorkflowRuntime
        {
            // Exposes the derived runtime through its base WorkflowRuntime type, so callers do not
            // depend on the subclass.
            get
            {
                return this.workflowRuntime;
            }
        }

        /// <summary>
        /// Holds the type-name fragments that mark the Obnevio activities treated as branching by
        /// HasBranches. The list is built on the first read.
        /// </summary>
        private global::System.Collections.Generic.IList<string> ObnevioBranchActivities
        {
            get
            {
                if (this.lfBranchActivities == null)
                {
                    this.lfBranchActivities = new global::System.Collections.Generic.List<string>();

                    // IsLFBranchActivity matches these with string.Contains on the short type
                    // name. For example, a type named "MyRoutingDecisionActivityEx" also counts as
                    // a branch activity.
                    this.lfBranchActivities.AddRange(
                    new string[] { "ConditionalParallelActivity", "EventSequenceActivity", "RoutingDecisionActivity", "AlternativeRoutingActivity801" });
                }

                return this.lfBranchActivities;
            }
        }

        #endregion Properties 

        #region Methods (25) 

        /// <summary>
        /// Starts the workflow runtime without enabling automatic scheduling.
        /// </summary>
        public void Start()
        {
            // Starting after the runtime field is null raises the disposed-object exception rather
            // than a NullReferenceException.
            if (this.workflowRuntime == null)
            {
                throw Obnevio.Workflow.WER.NewObjectDisposedException("WorkflowRuntime");
            }

            // The options read here are what CanStartInstance consults from now on to decide
            // whether single-instance execution applies.
            this.options = Obnevio.Workflow.ServerApplication.GetOptions();
            // The three finish events share one handler, so terminated, aborted and completed
            // instances are all reported to ServerApplication in the same way.
            this.workflowRuntime.StartRuntime();

            this.workflowRuntime.WorkflowTerminated += this.HandleInstanceFinished;
            this.workflowRuntime.WorkflowAborted += this.HandleInstanceFinished;
            this.workflowRuntime.WorkflowCompleted += this.HandleInstanceFinished;
            WfLog.Trace("Workflow runtime '{0}' has been started.", this.workflowRuntime.DisplayName);
        }

        /// <summary>
        /// Stops the workflow runtime.
        /// </summary>
        public void Stop()
        {
            // Stop is a no-op when the runtime field is null. It does not detach any handler, so a
            // later Start adds the finish handlers again.
            if (this.workflowRuntime != null)
            {
                this.workflowRuntime.StopRuntime();
                WfLog.Trace("Workflow runtime '{0}' has been stopped.", this.workflowRuntime.DisplayName);
            }
        }

        /// <summary>
        /// Gets the specified service for the workflow runtime.
        /// </summary>
        /// <param name="serviceType">The service to retrieve.</param>
        /// <returns>The requested service.</returns>
        public object GetService(global::System.Type serviceType)
        {
            // Forwards straight to the wrapped runtime, so the services available are exactly
            // those registered on it.
            return this.workflowRuntime.GetService(serviceType);
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // The runtime is disposed before the lock. After this, any start that reaches
            // TryEnterWriteLock throws ObjectDisposedException.
            if (this.workflowRuntime != null)
            {
                this.workflowRuntime.Dispose();
            }

            // Disposing ReaderWriterLockSlim while a thread still holds it throws
            // SynchronizationLockException, so no start should be in progress here.
            this.instanceLock.Dispose();
        }

        /// <summary>
        /// Starts a new instance of the associated workflow type.
        /// </summary>
        /// <param name="workflowParameters">Parameters to be passed to the workflow.</param>
        /// <param name="instanceId">The instance ID to start with, or all zeros if it should be assigned by the runtime.</param>
        /// <param name="throwErrors">True if errors should be thrown back, false otherwise.</param>
        /// <returns>An instance of the specified workflow type.</returns>
        public global::System.Workflow.Runtime.WorkflowInstance StartWorkflowInstance(global::System.Collections.Generic.Dictionary<string, object> workflowParameters, global::System.Guid instanceId, bool throwErrors = false)
        {
            // Both cache handlers are resolved from TypeKernel on every call rather than stored in
            // fields.
            Obnevio.Workflow.Runtime.Caching.IWorkflowVersionCacheHandler wfVersionHandler = Obnevio.TypeKernel.Get<Obnevio.Workflow.Runtime.Caching.IWorkflowVersionCacheHandler>();
            Obnevio.Workflow.Runtime.Caching.IWorkflowAssemblyCacheHandler wfAssemblyHandler = Obnevio.TypeKernel.Get<Obnevio.Workflow.Runtime.Caching.IWorkflowAssemblyCacheHandler>();
            // New instances always use the latest version number for this WorkflowId. Migration
            // instead uses the version stored for each instance.
            int workflowVersion = wfVersionHandler.GetLastestVersion(this.WorkflowId);
            global::System.Type workflowAssembly = wfAssemblyHandler.GetWorkflowAssemblyType(this.WorkflowId, workflowVersion);
            // A null type means no assembly type is known for that ID and version. The start fails
            // before the parameters are touched or any lock is taken.
            if (workflowAssembly == null)
            {
                throw Obnevio.Workflow.WER.NewInvalidOperationException(158, this.DisplayName);
            }

            // ProcessParameters changes the caller's dictionary in place: it adds DisplayName,
            // WorkflowVersion and a timestamp, and removes "$Cmd_" keys. It returns a new
            // dictionary for CreateWorkflow. A null dictionary fails on the first write.
            global::System.Collections.Generic.Dictionary<string, object> param = this.ProcessParameters(workflowParameters, workflowVersion);

            global::System.Workflow.Runtime.WorkflowInstance instance = null;
            global::System.Threading.ReaderWriterLockSlim lockObj = null;
            // lockObj comes back non-null only when single-instance execution applies and the
            // check passed. In that case the write lock is still held on return.
            if (this.CanStartInstance(out lockObj))
            {
                try
                {
                    // Guid.Empty lets the runtime assign the instance ID. Any other value is
                    // passed through as the ID of the new instance.
                    if (instanceId == global::System.Guid.Empty)
                    {
                        instance = this.workflowRuntime.CreateWorkflow(workflowAssembly, param);
                    }
                    else
                    {
                        instance = this.workflowRuntime.CreateWorkflow(workflowAssembly, param, instanceId);
                    }

                    // The write lock stays held across CreateWorkflow and Start, so a second
                    // caller on this host cannot pass the running-instance check in between. The
                    // finally block releases it even when either call throws.
                    instance.Start();
                    return instance;
                }
                finally
                {
                    if (lockObj != null)
                    {
                        lockObj.ExitWriteLock();
                    }
                }
            }
            else
            {
                // This branch covers a rejected start: another instance is running, or the lock
                // was not free within 5 ms. The exception carries the workflow name and ID in
                // Data. With the default throwErrors=false it is only logged, and the caller gets
                // null.
                global::System.Exception exc = Obnevio.Workflow.WER.NewInvalidOperationException(639, this.DisplayName);
                exc.Data["WorkflowName"] = this.DisplayName;
                exc.Data["WorkflowId"] = this.WorkflowId;
                if (throwErrors)
                {
                    throw exc;
                }

                WfLog.HandleActivityError(exc);
                return null;
            }
        }

        /// <summary>
        /// Process the parameters for the associated workflow type.
        /// </summary>
        /// <param name="workflowParameters">Parameters to be passed to the workflow.</param>
        /// <param name="workflowVersion"> The version of the workflow definition.</param>
        /// <returns> A dictionary of parameters used to start the workflow instance.</returns>
        private global::System.Collections.Generic.Dictionary<string, object> ProcessParameters(global::System.Collections.Generic.Dictionary<string, object> workflowParameters, int workflowVersion)
        {
            // These two keys are written before the three WorkflowParameters helpers run, so the
            // helpers see the current display name and resolved version.
            workflowParameters["DisplayName"] = this.DisplayName;
            workflowParameters["WorkflowVersion"] = workflowVersion;

            global::System.Collections.Generic.Dictionary<string, object> param = new global::System.Collections.Generic.Dictionary<string, object>();

            // Each helper receives both the caller's dictionary and the new param dictionary. Only
            // param is handed to CreateWorkflow.
            Obnevio.Workflow.Activities.WorkflowParameters.SetInitiator(workflowParameters, param);
            Obnevio.Workflow.Activities.WorkflowParameters.SetStartingEntry(workflowParameters, param);
            Obnevio.Workflow.Activities.WorkflowParameters.SetWorkflowInformation(workflowParameters, param);

            // The timestamp is UTC in the round-trip "o" format, so it parses back exactly
            // whatever the server culture.
            workflowParameters["$Perf_RuntimeHostStartTime"] = global::System.DateTime.UtcNow.ToString("o");

            object safe;
            // A replacement happens only when WorkflowName exists and holds an empty string. A
            // missing key, a null value or a non-string value is left as is, because the "is
            // string" test fails for null.
            if (workflowParameters.TryGetValue("WorkflowName", out safe) && safe is string && string.IsNullOrEmpty((string)safe))
            {
                workflowParameters["WorkflowName"] = this.SafeName;
            }

            // Publish WorkflowParameters
            param["WorkflowParameters"] = new Obnevio.Workflow.Activities.WorkflowParameters(workflowParameters);

            // remove commands
            foreach (string key in new global::System.Collections.Generic.List<string>(workflowParameters.Keys))
            {
                // The keys are first copied into a new list, because removing from a Dictionary
                // while enumerating its Keys would invalidate the enumerator. The prefix test
                // ignores case, so "$cmd_Stop" is removed as well. The WorkflowParameters object
                // above was built before this removal.
                if (key != null && key.StartsWith("$Cmd_", global::System.StringComparison.OrdinalIgnoreCase))
                {
                    workflowParameters.Remove(key);
                }
            }

            return param;
        }

        /// <summary>
        /// Determines if a new instance of the workflow can be started.
        /// </summary>
        /// <param name="writeLock">If an instance can be started, this will contain the lock that must be exited after
        /// the instance has been started.  Do not hold a lock while starting a workflow as that can lead to starvation.</param>
        /// <returns>True if the workflow instance can be started.</returns>
        private bool CanStartInstance(out global::System.Threading.ReaderWriterLockSlim writeLock)
        {
            // When the method returns true with a null writeLock, no lock was taken and the caller
            // has nothing to release.
            writeLock = null;
            if (this.options != null)
            {
                // The option value is unboxed to bool. Any other stored type throws
                // InvalidCastException here, before the lock is touched.
                bool singleInstance = (bool)this.options.GetWorkflowOption(
                    this.WorkflowId,
                    Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.WorkflowSingleInstanceExecution,
                    true);

                // With single-instance execution off, starts are never serialized and the database
                // is not queried.
                if (singleInstance == false)
                {
                    return true;
                }

                // The wait is at most 5 ms. A timeout returns false just like a running instance,
                // so a start that meets contention is rejected rather than queued.
                if (this.instanceLock.TryEnterWriteLock(5))
                {
                    bool running;
                    // If IsInstanceRunning throws, the lock is released before rethrowing, so the
                    // caller never receives a lock it cannot know about.
                    try
                    {
                        running = this.database.IsInstanceRunning(this.WorkflowId);
                    }
                    catch
                    {
                        this.instanceLock.ExitWriteLock();
                        throw;
                    }

                    // An instance is already running, so the lock is released here and the caller
                    // gets false with a null writeLock.
                    if (running)
                    {
                        this.instanceLock.ExitWriteLock();
                        return false;
                    }

                    // Ownership of the held lock passes to the caller, which must call
                    // ExitWriteLock. With the default no-recursion policy, a nested start on the
                    // same thread before that point would throw LockRecursionException.
                    writeLock = this.instanceLock;
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Execute an action on a workflow instance given the instance ID and the action.
        /// </summary>
        /// <param name="workflowInstanceId">Instance ID of the workflow.</param>
        /// <param name="action">Action to execute on the workflow.</param>
        /// <param name="details">Description of the action.</param>
        public void ExecuteAction(global::System.Guid workflowInstanceId, Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction action, string details)
        {
            // Nothing returns before the disposed check, so it succeeds even after the runtime
            // field is null.
            if (action == Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.Nothing)
            {
                return;
            }

            if (this.workflowRuntime == null)
            {
                throw Obnevio.Workflow.WER.NewObjectDisposedException("WorkflowRuntime");
            }

            // The EndNormally text is rewritten once here, before any use, so both Terminate and
            // the fallback database write get the completed-workflow reason. EndNormally and
            // EndAbnormally differ only in this text and in which fallback is called.
            if (action == Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndNormally)
            {
                details = Obnevio.Workflow.Activities.TrackSpecialItem.CreateCompletedWorkflowReason(details);
            }

            try
            {
                // GetWorkflow can load a persisted instance, which raises WorkflowLoaded and the
                // migration in HandleWorkflowLoaded before the action runs. Version and any other
                // action value fall through the switch and do nothing here.
                global::System.Workflow.Runtime.WorkflowInstance instance = this.workflowRuntime.GetWorkflow(workflowInstanceId);
                if (instance != null)
                {
                    switch (action)
                    {
                        case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.Suspend:
                            instance.Suspend(details);
                            break;

                        case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.Resume:
                            instance.Resume();
                            break;

                        case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndAbnormally:
                        case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndNormally:
                            instance.Terminate(details);
                            break;
                    }
                }
            }
            catch (global::System.TypeLoadException)
            {
                // If the instance's type cannot be loaded, an end action is written straight to
                // the tracking database as completed or terminated. Suspend and Resume fail
                // silently on this path.
                if (action == Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndNormally)
                {
                    Obnevio.Workflow.Database.SearchTrackingDatabaseProvider.Instance.SetWorkflowCompleted(workflowInstanceId, details);
                }
                else if (action == Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndAbnormally)
                {
                    Obnevio.Workflow.Database.SearchTrackingDatabaseProvider.Instance.SetWorkflowTerminated(workflowInstanceId, details);
                }
            }
            catch (WorkflowNotPersistedException)
            {
                // A WorkflowNotPersistedException is handled the same way as a type-load failure.
                // Any other exception propagates to the caller.
                if (action == Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndNormally)
                {
                    Obnevio.Workflow.Database.SearchTrackingDatabaseProvider.Instance.SetWorkflowCompleted(workflowInstanceId, details);
                }
                else if (action == Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndAbnormally)
                {
                    Obnevio.Workflow.Database.SearchTrackingDatabaseProvider.Instance.SetWorkflowTerminated(workflowInstanceId, details);
                }
            }
        }

        /// <summary>
        /// Execute an action on a workflow instance given the instance ID and the action.
        /// </summary>
        /// <param name="workflowInstanceId">Instance ID of the workflow.</param>
        /// <param name="action">Action to execute on the workflow.</param>
        /// <param name="details">Description of the action.</param>
        /// <param name="version">Version of the workflow definition.</param>
        public void ExecuteAction(global::System.Nullable<System.Guid> workflowInstanceId, Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction action, string details, int version)
        {
            // Nothing is checked first, so it never reaches the delegation or the disposed check.
            if (action == Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.Nothing)
            {
                return;
            }

            // With a specific ID, the call is delegated before the EndNormally rewrite below. That
            // keeps the text from being rewritten twice, because the other overload does its own
            // rewrite. On this path Version does nothing.
            if (workflowInstanceId.HasValue)
            {
                this.ExecuteAction(workflowInstanceId.Value, action, details);
                return;
            }

            if (action == Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndNormally)
            {
                details = Obnevio.Workflow.Activities.TrackSpecialItem.CreateCompletedWorkflowReason(details);
            }

            // This disposed check only guards the all-instances path. The single-instance overload
            // runs its own check.
            if (this.workflowRuntime == null)
            {
                throw Obnevio.Workflow.WER.NewObjectDisposedException("WorkflowRuntime");
            }

            // Special case
            if (action == Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.Version)
            {
                // Directly update persisted instances
                ObnevioPersistenceService.UpdatePersistedInstances(this.workflowRuntime.WorkflowId, version, true);
                // Version only updates the stored records and returns. Loaded instances are not
                // touched until they are next loaded and pass through UpdateWorkflowInstance.
                return;
            }

            // First pass: every persisted instance of this workflow. Each failure is sent to
            // DiagnosticException and the loop continues, so one bad instance does not stop the
            // rest.
            global::System.Collections.Generic.IList<global::System.Guid> ids = ObnevioPersistenceService.GetAllInstances(this.workflowRuntime.WorkflowId);
            foreach (global::System.Guid id in ids)
            {
                try
                {
                    global::System.Workflow.Runtime.WorkflowInstance instance = this.workflowRuntime.GetWorkflow(id);
                    if (instance != null)
                    {
                        switch (action)
                        {
                            case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.Suspend:
                                instance.Suspend(details);
                                break;
                            case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.Resume:
                                instance.Resume();
                                break;
                            case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndAbnormally:
                            case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndNormally:
                                instance.Terminate(details);
                                break;
                        }
                    }
                }
                catch (global::System.Exception ex)
                {
                    Obnevio.ExceptionHandler.DiagnosticException(ex);
                }
            }

            // Second pass: the instances currently in memory. An instance loaded by the first pass
            // can appear here again and get the same action a second time. Any exception from that
            // repeat is logged like the others.
            global::System.Collections.Generic.ICollection<global::System.Workflow.Runtime.WorkflowInstance> wis = this.workflowRuntime.GetLoadedWorkflows();
            foreach (global::System.Workflow.Runtime.WorkflowInstance instance in wis)
            {
                try
                {
                    if (instance != null)
                    {
                        switch (action)
                        {
                            case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.Suspend:
                                instance.Suspend(details);
                                break;
                            case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.Resume:
                                instance.Resume();
                                break;
                            case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndAbnormally:
                            case Obnevio.Workflow.ComponentModel.DataContracts.WorkflowInstanceControlAction.EndNormally:
                                instance.Terminate(details);
                                break;
                        }
                    }
                }
                catch (global::System.Exception ex)
                {
                    Obnevio.ExceptionHandler.DiagnosticException(ex);
                }
            }
        }

        /// <summary>
        /// This must be called before single-instance starts or instance migration, since both use
        /// the database helper.
        /// </summary>
        internal void SetDatabase(RuntimeDBHelper database)
        {
            this.database = database;
        }

        /// <summary>
        /// Raises the WorkflowLoaded event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="WorkflowEventArgs"/> instance containing the event data.</param>
        /// <remarks>
        /// This event is raised immediately after a <see cref="WorkflowInstance"/> is loaded.  This
        /// can happen either right after the Load event if load service, or when an already loaded
        /// instance is needed.
        /// </remarks>
        protected virtual void HandleWorkflowLoaded(object sender, global::System.Workflow.Runtime.WorkflowEventArgs e)
        {
            // Every load event, including reloads of instances already in memory, runs the version
            // migration.
            this.UpdateWorkflowInstance(e.WorkflowInstance);
        }

        /// <summary>
        /// Migrates a loaded instance to the type of its stored version and decides who resumes it.
        /// If migration succeeds, ApplyWorkflowChanges has already resumed it and resume stays
        /// false. If migration returns false or throws, it is resumed here. If no version is found
        /// or no type exists, it is left as is.
        /// </summary>
        public void UpdateWorkflowInstance(global::System.Workflow.Runtime.WorkflowInstance instance)
        {
            bool resume = false;

            try
            {
                bool found;
                // found=false means there is no stored version number for the instance, so nothing
                // is migrated or resumed.
                int version = ObnevioPersistenceService.GetInstanceVersionNumber(instance.InstanceId, out found);
                if (found)
                {
                    int id = this.WorkflowId;

                    // The target type comes from the instance's stored version, not the latest
                    // version that StartWorkflowInstance uses.
                    global::System.Type type = 
                        Obnevio.TypeKernel.Get<Obnevio.Workflow.Runtime.Caching.IWorkflowAssemblyCacheHandler>()
                                   .GetWorkflowAssemblyType(id, version);
                    if (type != null)
                    {
                        // Don't resume if the instance has been updated
                        resume = !this.UpdateWorkflowInstance(instance.InstanceId, type, id, version);
                    }
                    else
                    {
                        WfLog.Trace("Could not update workflow {0} version {1} because the workflow type could not be found.", this.WorkflowId, version);
                    }
                }
            }
            catch (global::System.Exception ex)
            {
                // Any failure during the version lookup or the update still leads to a resume
                // attempt, so the instance is not left suspended by this handler.
                resume = true;

                Obnevio.ExceptionHandler.DiagnosticException(ex);
            }
            finally
            {
                try
                {
                    if (resume)
                    {
                        // The empty catch below swallows failures of this Resume. That matters
                        // because ApplyWorkflowChanges may already have resumed the instance in
                        // its own finally.
                        instance.Resume();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Updates the workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <param name="workflowType">Type of the workflow.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="newVersion">The new version.</param>
        /// <returns>True if the workflow instance was updated; otherwise, false.</returns>
        protected virtual bool UpdateWorkflowInstance(global::System.Guid workflowInstanceId, global::System.Type workflowType, int workflowId, int newVersion)
        {
            // Returns true only when ApplyWorkflowChanges completes without throwing. A null
            // runtime, an unknown instance or any exception gives false.
            if (this.workflowRuntime != null)
            {
                global::System.Workflow.Runtime.WorkflowInstance workflowInstance = this.workflowRuntime.GetWorkflow(workflowInstanceId);
                if (workflowInstance != null)
                {
                    try
                    {
                        this.ApplyWorkflowChanges(workflowInstance, workflowType, workflowId, newVersion);
                        return true;
                    }
                    catch (global::System.Workflow.ComponentModel.Compiler.WorkflowValidationFailedException validationException)
                    {
                        // Each validation error goes on its own line in Data["Details"], together
                        // with the IDs and version. The failure is logged as a warning and not
                        // rethrown.
                        global::System.Text.StringBuilder errors = new global::System.Text.StringBuilder();
                        if (validationException.Errors != null)
                        {
                            foreach (global::System.Workflow.ComponentModel.Compiler.ValidationError error in validationException.Errors)
                            {
                                errors.AppendLine(error.ToString());
                            }
                        }

                        validationException.Data["Details"] = errors.ToString();
                        validationException.Data["InstanceId"] = workflowInstanceId;
                        validationException.Data["Version"] = newVersion;
                        validationException.Data["WorkflowId"] = workflowId;
                        WfLog.HandleActivityWarning(validationException);
                    }
                    catch (global::System.Exception exc)
                    {
                        // Any other failure, including the rethrow from ApplyWorkflowChanges, is
                        // logged as an error and reported as false.
                        WfLog.HandleException(exc);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the workflow changes.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        /// <param name="newWorkflowType">Type of the new workflow.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="workflowVersion">The workflow version.</param>
        protected virtual void ApplyWorkflowChanges(global::System.Workflow.Runtime.WorkflowInstance workflowInstance, global::System.Type newWorkflowType, int workflowId, int workflowVersion)
        {
            // The names of the activities currently executing decide which parts of the old tree
            // must be kept and which may be replaced.
            global::System.Collections.Generic.List<string> runningActivities = this.database.GetExecutingActivities(workflowInstance.InstanceId);

            global::System.Workflow.ComponentModel.CompositeActivity oldRoot = workflowInstance.GetWorkflowDefinition() as global::System.Workflow.ComponentModel.CompositeActivity;
            // A fresh instance of the new type supplies the replacement activities. Activator
            // throws if the type has no public parameterless constructor.
            global::System.Workflow.ComponentModel.CompositeActivity newRoot = global::System.Activator.CreateInstance(newWorkflowType) as global::System.Workflow.ComponentModel.CompositeActivity;

            // If either root is not composite, the method returns without editing, recording or
            // resuming, and its caller still returns true.
            if (oldRoot != null && newRoot != null)
            {
                try
                {
                    // Prepare Workflow For Edit and validation.               
                    try
                    {
                        // Allow update
                        global::System.Workflow.ComponentModel.WorkflowChanges workflowChanges = new global::System.Workflow.ComponentModel.WorkflowChanges(oldRoot);

                        // Edit workflow
                        this.EditWorkflow(workflowChanges.TransientWorkflow, newRoot, runningActivities);

                        //  Validate and UpdateDefinition
                        workflowInstance.ApplyWorkflowChanges(workflowChanges);
                    }
                    catch (global::System.Exception exc)
                    {
                        // The IDs and version are attached for logging. UpdatePersistedInstances
                        // is called with false before rethrowing, so the stored state reflects the
                        // failed update.
                        exc.Data["InstanceId"] = workflowInstance.InstanceId;
                        exc.Data["WorkflowId"] = workflowId;
                        exc.Data["Version"] = workflowVersion;
                        ObnevioPersistenceService.UpdatePersistedInstances(workflowId, workflowVersion, false);
                        throw;
                    }

                    Obnevio.Workflow.Database.SearchTrackingDatabaseProvider databaseProvider =
                        Obnevio.Workflow.Database.SearchTrackingDatabaseProvider.Instance;

                    // The activity message and the new version are recorded only after the changes
                    // have been applied.
                    databaseProvider.RecordActivityMessage(
                        databaseProvider.GetInternalId(workflowInstance.InstanceId, false),
                        Obnevio.Workflow.ComponentModel.WorkflowRuntimeExtensions.GetSafeName(workflowInstance.WorkflowRuntime),
                        global::System.Guid.Empty,
                        "{22}",  // 22 = the workflow has been updated.
                        string.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            "Successfully updated Workflow '{0}' to version {1}. Workflow ID = {2}.",
                            Obnevio.Workflow.ComponentModel.WorkflowRuntimeExtensions.GetSafeName(workflowInstance.WorkflowRuntime),
                            workflowVersion,
                            workflowId),
                        null,
                        global::System.DateTime.UtcNow,
                        false,
                        -1,
                        false);

                    // Update database
                    this.database.UpdateWorkflowInstanceVersion(workflowInstance.InstanceId, workflowVersion);
                }
                finally
                {
                    // The instance is resumed whether or not the update succeeded. This is why the
                    // caller skips its own resume after a success.
                    workflowInstance.Resume();
                }
            }
        }

        /// <summary>
        /// Edits the workflow.
        /// </summary>
        /// <param name="oldRoot">The old root.</param>
        /// <param name="newRoot">The new root.</param>
        /// <param name="runningActivities">The running activities.</param>
        /// <param name="level">The level.</param>
        protected virtual void EditWorkflow(global::System.Workflow.ComponentModel.CompositeActivity oldRoot, global::System.Workflow.ComponentModel.CompositeActivity newRoot, global::System.Collections.Generic.List<string> runningActivities, int level = 0)
        {
            // Recursively merges newRoot's children into oldRoot (the transient copy) by activity
            // name and keeps executing parts in place. Branching composites replace branches that
            // are not running and recurse into running ones. Plain sequences keep everything up to
            // the first running child, then rebuild the tail from the new tree. Looping activities
            // are left untouched.
            global::System.Reflection.PropertyInfo prp = null;
            // step always holds the current phase. If anything throws, it goes into the exception
            // data, so the failing point can be found from the log.
            string step = string.Format(
                global::System.Globalization.CultureInfo.InvariantCulture,
                "Old Root: {0}, New Root: {1}, Level: {2}, Running Activities {3}",
                oldRoot.QualifiedName,
                newRoot.QualifiedName,
                level,
                string.Join(", ", runningActivities));
            WfLog.TraceVerbose(step);

            // These indices only feed the exception data. int.MinValue marks "not reached yet".
            int pIndex = int.MinValue;
            int NewIndex = int.MinValue;
            int tIndex = int.MinValue;
            try
            {
                // Attached properties and the token map are copied only at the workflow root, so
                // this runs once per migration.
                if (this.IsWorkflowRoot(oldRoot))
                {
                    step = "UpdateAttachedProperties";
                    WfLog.TraceVerbose(step);
                    this.UpdateAttachedProperties(oldRoot, newRoot);
                }

                // CanModifyActivities is non-public, so it is set through reflection. It lets
                // children be removed from newRoot so they can move into oldRoot. The finally
                // block sets it back to false.
                prp = newRoot.GetType().GetProperty("CanModifyActivities", global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance);
                prp.SetValue(newRoot, true, null);

                if (this.HasBranches(oldRoot))
                {
                    step = "HasBranches";
                    WfLog.TraceVerbose(step);
                    // Inside an EventSequenceActivity no branch is replaced whole. Every matched
                    // composite branch is recursed into instead.
                    bool isRunningBranch = this.IsRunningBranch(oldRoot);

                    // size is read once. A replacement removes and inserts at the same index, so
                    // the count does not change during the loop.
                    for (int i = 0, size = oldRoot.Activities.Count; i < size; i++)
                    {
                        pIndex = i;
                        global::System.Workflow.ComponentModel.Activity oldAct = oldRoot.Activities[i];
                        global::System.Workflow.ComponentModel.Activity newAct = null;

                        // Branches are matched by Name, taking the first match. Old branches
                        // without a match stay. New branches without an old counterpart are never
                        // added.
                        foreach (global::System.Workflow.ComponentModel.Activity act in newRoot.Activities)
                        {
                            if (act.Name == oldAct.Name)
                            {
                                newAct = act;
                                break;
                            }
                        }

                        if (newAct != null)
                        {
                            step = string.Format(
                                global::System.Globalization.CultureInfo.InvariantCulture,
                                "New Branch: {0}",
                                newAct.QualifiedName);
                            WfLog.TraceVerbose(step);

                            // A branch that is not running is swapped whole. For example, in a
                            // Parallel with branches A (running) and B, B is replaced by the new B
                            // and A is recursed into. newAct is removed from newRoot first so it
                            // is detached before being inserted into oldRoot.
                            if (!runningActivities.Contains(oldAct.Name) && !isRunningBranch)
                            {
                                step = string.Format(
                                    global::System.Globalization.CultureInfo.InvariantCulture,
                                    "New Branch, Old branch Not Running. New Branch: {0}, Old Branch: {1}",
                                    newAct.QualifiedName,
                                    oldAct.QualifiedName);
                                WfLog.TraceVerbose(step);
                                // no need to look at parallel activity inside, since it will always be replaced.
                                newRoot.Activities.Remove(newAct);
                                oldRoot.Activities.RemoveAt(i);
                                oldRoot.Activities.Insert(i, newAct);
                            }
                            else if (oldAct is global::System.Workflow.ComponentModel.CompositeActivity && newAct is global::System.Workflow.ComponentModel.CompositeActivity)
                            {
                                step = string.Format(
                                    global::System.Globalization.CultureInfo.InvariantCulture,
                                    "New Branch, Old branch Is Running. New Branch: {0}, Old Branch: {1}",
                                    newAct.QualifiedName,
                                    oldAct.QualifiedName);
                                WfLog.TraceVerbose(step);

                                global::System.Collections.Generic.List<string> newList = null;
                                // Inside a running branch, a copy is extended with all sibling
                                // branch names. The extra names therefore do not leak into the
                                // caller's list or later iterations. Otherwise the same list is
                                // passed down.
                                if (!isRunningBranch)
                                {
                                    // merge options
                                    newList = runningActivities;
                                }
                                else
                                {
                                    newList = new global::System.Collections.Generic.List<string>(runningActivities);
                                    foreach (global::System.Workflow.ComponentModel.Activity act in oldRoot.Activities)
                                    {
                                        newList.Add(act.Name);
                                    }
                                }

                                this.EditWorkflow(
                                                  (global::System.Workflow.ComponentModel.CompositeActivity)oldAct,
                                                  (global::System.Workflow.ComponentModel.CompositeActivity)newAct,
                                                  newList,
                                                  level + 1);
                            }
                        }
                    }
                }
                else
                {
                    step = WfLog.TraceVerbose("Does not have branches");
                    string runningActivityName = null;
                    bool foundRunningActivity = false;
                    int oldSearchIndex = 0;
                    int newSearchIndex = 0;

                    // Loops (type name containing WhileLoopActivity, GeneralForEachActivity or
                    // TimerEventActivity) keep their whole body, and nothing inside them is
                    // recursed into.
                    if (!this.IsLoopingActivity(oldRoot))
                    {
                        step = WfLog.TraceVerbose("The old root is not a looping activity.");

                        // Find the first running activity.
                        int index = 0;
                        pIndex = 0;
                        // Finds the first old child that is running. If none is running,
                        // runningActivityName stays null and oldSearchIndex stays 0.
                        foreach (global::System.Workflow.ComponentModel.Activity act in oldRoot.Activities)
                        {
                            if (runningActivities.Contains(act.Name))
                            {
                                runningActivityName = act.Name;
                                oldSearchIndex = index;
                                break;
                            }

                            index++;
                            pIndex = index;
                        }

                        NewIndex = oldSearchIndex;

                        // Find the first running activity in the new workflow.
                        index = 0;
                        pIndex = 0;
                        // If runningActivityName is null or the running child is missing from the
                        // new tree, foundRunningActivity stays false. This level is then left
                        // unchanged.
                        foreach (global::System.Workflow.ComponentModel.Activity act in newRoot.Activities)
                        {
                            if (act.Name == runningActivityName)
                            {
                                foundRunningActivity = true;
                                newSearchIndex = index;
                                break;
                            }

                            index++;
                            pIndex = index;
                        }

                        tIndex = newSearchIndex;

                        // If ever activity after the running activity is not running in the old activity, then remove it before
                        // Inserting new activity to prevent duplication of activity.
                        if (foundRunningActivity)
                        {
                            step = WfLog.TraceVerbose(
                                "Has old running activities. Index={0}; Count={1}",
                                oldSearchIndex,
                                oldRoot.Activities.Count);
                            
                            int count = oldRoot.Activities.Count;
                            global::System.Collections.Generic.Dictionary<string, Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction> actions =
                                new global::System.Collections.Generic.Dictionary<string, Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction>();

                            global::System.Collections.Generic.HashSet<string> removeCandidates = new global::System.Collections.Generic.HashSet<string>();
                            // Every old child after the running one that is not itself running
                            // becomes an action keyed by name, and starts out as a removal
                            // candidate.
                            for (int i = oldSearchIndex + 1; i < count; i++)
                            {
                                pIndex = i;
                                if (i < oldRoot.Activities.Count && !runningActivities.Contains(oldRoot.Activities[i].Name))
                                {
                                    Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction action = new Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction();

                                    action.OldIndex = i;
                                    action.OldActivity = oldRoot.Activities[i];
                                    actions[action.OldActivity.Name] = action;
                                    removeCandidates.Add(action.OldActivity.Name);
                                }
                            }

                            step = WfLog.TraceVerbose(
                                "Has new running activities. Index={0}; Count={1}",
                                newSearchIndex,
                                newRoot.Activities.Count);
                            
                            int newCount = newRoot.Activities.Count;
                            global::System.Collections.Generic.Stack<global::System.Workflow.ComponentModel.Activity> stk = new global::System.Collections.Generic.Stack<global::System.Workflow.ComponentModel.Activity>();
                            // This walks the new tail backwards, so RemoveAt(i) only shifts
                            // indices already visited. A same-named, same-type pair keeps its old
                            // entry and stops being a removal candidate. Any other new child gets
                            // a fresh action and is removed from newRoot.
                            for (int i = newCount - 1; i >= newSearchIndex + 1; i--)
                            {
                                pIndex = i;
                                if (i >= 0 && i < newCount)
                                {
                                    global::System.Workflow.ComponentModel.Activity act = newRoot.Activities[i];
                                    if (!runningActivities.Contains(act.Name))
                                    {
                                        stk.Push(act);
                                        Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction action;
                                        if (actions.TryGetValue(act.Name, out action) && action.IsSameType(act))
                                        {
                                            action.NewIndex = i;
                                            action.NewActivity = act;
                                            removeCandidates.Remove(act.Name);
                                        }
                                        else
                                        {
                                            action = new Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction();
                                            action.NewActivity = act;
                                            action.NewIndex = i;
                                            actions[act.Name] = action;

                                            // Remove the activity from new root, so it won't be part of the new workflow.
                                            newRoot.Activities.RemoveAt(i);
                                        }
                                    }
                                }
                            }

                            // Candidates with no new counterpart are removed from oldRoot, going
                            // backwards so lower indices stay valid. Their actions are dropped
                            // because they have no NewIndex.
                            if (removeCandidates.Count > 0)
                            {
                                for (int index1 = count - 1; index1 > oldSearchIndex; index1--)
                                {
                                    string name = oldRoot.Activities[index1].Name;
                                    if (removeCandidates.Contains(name))
                                    {
                                        oldRoot.Activities.RemoveAt(index1);
                                    }
                                    
                                    Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction action;
                                    if (actions.TryGetValue(name, out action))
                                    {
                                        if (!action.NewIndex.HasValue)
                                        {
                                            actions.Remove(name);
                                        }
                                    }
                                }
                            }

                            global::System.Collections.Generic.List<Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction> newActions =
                                new global::System.Collections.Generic.List<Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction>(actions.Values);
                            // Example: old [A,R,B,C] with R running, new [A,R,C,D]. B is removed,
                            // leaving actions C and D. If ActionComparer puts C before D, the tail
                            // becomes [A,R,C',D'].
                            newActions.Sort(new Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction.ActionComparer());

                            // Insert the activities after the running activity in the first workflow,
                            // and stop at the same scope.
                            int index2 = oldSearchIndex + 1;
                            // Inserting starts right after the running child. Each activity is
                            // first detached from its current parent. Existing slots are
                            // overwritten and, once past the end, the activity is appended.
                            foreach (Obnevio.Workflow.Runtime.Updating.ActivityUpdateAction action in newActions)
                            {
                                global::System.Workflow.ComponentModel.Activity act = action.NewActivity;
                                if (act.Parent != null)
                                {
                                    act.Parent.Activities.Remove(act);
                                }

                                if (index2 < oldRoot.Activities.Count)
                                {
                                    oldRoot.Activities[index2] = act;
                                }
                                else
                                {
                                    oldRoot.Activities.Add(act);
                                }

                                index2++;
                            }

                            step = WfLog.TraceVerbose(
                                "If the running activity is composite activity, replace the not running activities inside of i. ORIndex={0}; ORCount={1}, NRIndex={2}; NRCount={3}",
                                oldSearchIndex,
                                oldRoot.Activities.Count,
                                newSearchIndex,
                                newRoot.Activities.Count);
                            
                            // Recursion into the running child happens only when both sides are
                            // composite. The bounds are checked again because the removals above
                            // changed the counts.
                            if (oldSearchIndex >= 0 && oldSearchIndex < oldRoot.Activities.Count
                                && newSearchIndex >= 0 && newSearchIndex < newRoot.Activities.Count
                                && oldRoot.Activities[oldSearchIndex] is global::System.Workflow.ComponentModel.CompositeActivity
                                && newRoot.Activities[newSearchIndex] is global::System.Workflow.ComponentModel.CompositeActivity)
                            {
                                this.EditWorkflow(
                                               (global::System.Workflow.ComponentModel.CompositeActivity)oldRoot.Activities[oldSearchIndex],
                                               (global::System.Workflow.ComponentModel.CompositeActivity)newRoot.Activities[newSearchIndex],
                                               runningActivities,
                                               level + 1);
                            }
                        }
                    }
                }
            }
            catch (global::System.Exception ex)
            {
                // Keys carry the level suffix. As the exception rethrows up through each recursion
                // level, every level adds its own entries: a failure at level 2 ends up with
                // Step2, Step1 and Step0.
                ex.Data["Step" + level.ToString()] = step;
                ex.Data["PIndex" + level.ToString()] = pIndex;
                ex.Data["SIndex" + level.ToString()] = NewIndex;
                ex.Data["TIndex" + level.ToString()] = tIndex;
                if (oldRoot != null)
                {
                    ex.Data["OldRootName" + level.ToString()] = oldRoot.QualifiedName;
                    ex.Data["OldRootType" + level.ToString()] = oldRoot.GetType().FullName;
                }

                if (newRoot != null)
                {
                    ex.Data["NewRootName" + level.ToString()] = newRoot.QualifiedName;
                    ex.Data["NewRootType" + level.ToString()] = newRoot.GetType().FullName;
                }

                if (runningActivities != null)
                {
                    for (int i = 0; i < runningActivities.Count; i++)
                    {
                        // One entry per running name, for example RA0_0 and RA0_1 for two names at
                        // level 0.
                        ex.Data[string.Format("RA{0}_{1}", level, i)] = runningActivities[i];
                    }
                }

                throw;
            }
            finally
            {
                if (prp != null)
                {
                    // CanModifyActivities is reset even on failure. If the property lookup itself
                    // failed, prp is null and nothing is reset.
                    prp.SetValue(newRoot, false, null);
                }
            }
        }

        private void UpdateTokens(global::System.Workflow.ComponentModel.CompositeActivity newRoot)
        {
            try
            {
                global::System.Reflection.MethodInfo mi = newRoot.GetType().GetMethod(
                    "InitializeTokens",
                    global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic);

                if (mi != null)
                {
                    mi.Invoke(newRoot, null);
                }
            }
            catch
            {
            }
        }

        private void RemoveChildActivitiesWithNames(global::System.Workflow.ComponentModel.CompositeActivity activity, global::System.Collections.Generic.HashSet<string> names)
        {
            activity.Activities.RemoveAll(delegate(global::System.Workflow.ComponentModel.Activity a)
                                          {
                                              return names.Contains(a.Name);
                                          });
        }

        /// <summary>
        /// Determines whether [is workflow root] [the specified old root].
        /// </summary>
        /// <param name="oldRoot">The old root.</param>
        /// <returns>
        ///   <c>true</c> if [is workflow root] [the specified old root]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsWorkflowRoot(global::System.Workflow.ComponentModel.CompositeActivity oldRoot)
        {
            // Only the direct base type's simple name is compared, so a type that derives from
            // SequentialWorkflow through an intermediate class is not treated as the root.
            return oldRoot != null && oldRoot.GetType().BaseType != null && oldRoot.GetType().BaseType.Name.Equals("SequentialWorkflow");
        }

        private void UpdateAttachedProperties(global::System.Workflow.ComponentModel.CompositeActivity oldRoot, global::System.Workflow.ComponentModel.CompositeActivity newRoot)
        {
            global::System.Reflection.PropertyInfo prp = null;
            try
            {
                global::System.Collections.Generic.List<string> types = new global::System.Collections.Generic.List<string>();

                // The non-public Readonly flag is cleared so SetValue on oldRoot is allowed. The
                // finally block sets it back to true.
                prp = oldRoot.GetType().GetProperty("Readonly", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic);
                prp.SetValue(oldRoot, false, null);

                foreach (Obnevio.Workflow.ComponentModel.AttachedProperties.AttachedPropertyType value in global::System.Enum.GetValues(typeof(Obnevio.Workflow.ComponentModel.AttachedProperties.AttachedPropertyType)))
                {
                    Obnevio.ComponentModel.EnumDesignerAttribute[] attrs =
                        Obnevio.AttributeHelper.GetEnumValueAttributes<Obnevio.ComponentModel.EnumDesignerAttribute>(
                            typeof(Obnevio.Workflow.ComponentModel.AttachedProperties.AttachedPropertyType),
                            value);
                    // Enum values without EnumDesignerAttribute are skipped. When there are
                    // several attributes, only the first one's designer type name is used.
                    if (attrs != null && attrs.Length > 0)
                    {
                        types.Add(attrs[0].DesignerTypeName);
                    }
                }

                // Set attached property values
                foreach (string type in types)
                {
                    global::System.Type typ = Obnevio.TypeGetter.GetType(type);
                    // IsAssignableFrom returns false for a null type, so names that do not resolve
                    // are skipped.
                    if (typeof(Obnevio.Workflow.ComponentModel.AttachedProperties.IAttachedPropertyCollection).IsAssignableFrom(typ))
                    {
                        // A throwaway instance supplies the registered property name. The value is
                        // then copied from newRoot to oldRoot, including null.
                        global::System.Workflow.ComponentModel.DependencyProperty dp =
                            global::System.Workflow.ComponentModel.DependencyProperty.FromName(
                                (global::System.Activator.CreateInstance(typ) as Obnevio.Workflow.ComponentModel.AttachedProperties.IAttachedPropertyCollection).Name,
                                typ);

                        object val = newRoot.GetValue(dp);
                        oldRoot.SetValue(dp, val);
                    }
                }

                Obnevio.Workflow.ComponentModel.TokenBindingMap newMap =
                    (Obnevio.Workflow.ComponentModel.TokenBindingMap)newRoot.GetValue(Obnevio.Workflow.ComponentModel.TokenBindingMap.TokenBindingMapProperty);

                if (newMap != null)
                {
                    Obnevio.Workflow.ComponentModel.TokenBindingMap oldMap =
                        (Obnevio.Workflow.ComponentModel.TokenBindingMap)oldRoot.GetValue(Obnevio.Workflow.ComponentModel.TokenBindingMap.TokenBindingMapProperty);

                    if (oldMap != null)
                    {
                        // New entries overwrite or add, and keys only in the old map are kept. For
                        // example, old {a:1,b:2} merged with new {b:3,c:4} gives {a:1,b:3,c:4}.
                        // Nothing is merged if either map is null.
                        foreach (global::System.Collections.Generic.KeyValuePair<string, string> pair in newMap)
                        {
                            oldMap[pair.Key] = pair.Value;
                        }

                        oldMap.IsUpdated = true;
                    }
                }
            }
            finally
            {
                if (prp != null)
                {
                    prp.SetValue(oldRoot, true, null);
                }
            }
        }

        private void HandleServicesExceptionNotHandled(object sender, global::System.Workflow.Runtime.ServicesExceptionNotHandledEventArgs e)
        {
            // Exceptions raised inside runtime services are only logged under "Unhandled
            // Exceptions" and are not rethrown.
            WfLog.HandleException(e.Exception, "Unhandled Exceptions");
        }

        private bool HasBranches(global::System.Workflow.ComponentModel.Activity activity)
        {
            // Parallel and IfElse are recognized by type. The Obnevio branch types are recognized
            // by a name fragment through IsLFBranchActivity.
            return activity is global::System.Workflow.Activities.ParallelActivity
                   || activity is global::System.Workflow.Activities.IfElseActivity
                   || this.IsLFBranchActivity(activity);
        }

        private bool IsLFBranchActivity(global::System.Workflow.ComponentModel.Activity activity)
        {
            if (activity != null)
            {
                string shortName = activity.GetType().Name;
                foreach (string obnevioBranchActivity in this.ObnevioBranchActivities)
                {
                    if (shortName.Contains(obnevioBranchActivity))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // if the workflow type is of event sequence
        // this means that the workflow is at a branch from a event drive activity
        private bool IsRunningBranch(global::System.Workflow.ComponentModel.Activity activity)
        {
            // This is a substring match on the short type name, so any type whose name contains
            // "EventSequenceActivity" counts.
            return activity != null ? activity.GetType().Name.Contains("EventSequenceActivity") : false;
        }

        private bool IsLoopingActivity(global::System.Workflow.ComponentModel.Activity activity)
        {
            if (activity != null)
            {
                global::System.Type type = activity.GetType();
                // These are substring matches, so derived or similarly named types such as
                // "MyWhileLoopActivity" are also treated as loops.
                if (type.Name.Contains("WhileLoopActivity") || type.Name.Contains("GeneralForEachActivity") || type.Name.Contains("TimerEventActivity"))
                {
                    return true;
                }
            }

            return false;
        }

        private void HandleInstanceFinished(object sender, global::System.Workflow.Runtime.WorkflowEventArgs e)
        {
            // Terminated, aborted and completed instances are all reported with this host's
            // current WorkflowId and the finished instance's ID.
            ServerApplication.Instance.NotifyWorkflowInstanceFinished(this.WorkflowId, e.WorkflowInstance.InstanceId);
        }

        #endregion Methods 
    }
}
