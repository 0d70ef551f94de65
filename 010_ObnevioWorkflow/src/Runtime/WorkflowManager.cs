using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Workflow.Runtime;

using Obnevio.Workflow.Activities;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// This is the one and only instance of the workflow manager.
    /// </summary>
    internal sealed class WorkflowManager : IWorkflowRuntimeHost
    {
        /// <summary>
        /// Built during type initialization. The constructor builds every subsystem, so the first
        /// touch of this class does all that work. A failure there surfaces as a
        /// TypeInitializationException.
        /// </summary>
        private static WorkflowManager instance;
        private Dictionary<string, string> customAssemblyCache = new Dictionary<string, string>();
        /// <summary>
        /// Guards the cache against writes from UpdateCustomActivityAssembly while assembly
        /// resolution reads it.
        /// </summary>
        private ReaderWriterLockSlim customAssemblyCacheLock = new ReaderWriterLockSlim();
        /// <summary>
        /// The object containing all the systems.
        /// </summary>
        private WorkflowSystemManager systems;
        /// <summary>
        /// Manager of the runtimes, each of which has its own app domain.
        /// </summary>
        private RuntimeHostManager manager;

        /// <summary>
        /// Set when Start finishes, even if it failed, so waiters are never left blocked forever.
        /// </summary>
        private ManualResetEventSlim startedEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Whether the system is in the process of shutting down.
        /// </summary>
        private bool isShuttingDown = false;

        /// <summary>
        /// The static constructor sets the default provider before it creates the instance above,
        /// so the default provider is already set before subsystems are created.
        /// </summary>
        static WorkflowManager()
        {
            //
            // Set the default file-system provider
            //
            WFFileSystemProviderBase.DefaultProviderType = typeof(WFFileSystemProviderIO);

            instance = new WorkflowManager();
        }

        private WorkflowManager()
        {
            // The resolve handler is attached here and attached again in Start, so after Start it
            // is attached twice. Stop removes only one of the two.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            manager = new RuntimeHostManager(this);
            systems = WorkflowSystemManager.Create();

            // Registers this host before Start is called. Calls that arrive early are only logged
            // by VerifyStart and are not blocked.
            ServerApplication.Instance.SetRuntimeHost(this);
        }

        public static WorkflowManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Returns whether the workflow manager is in the process of shutting down.
        /// </summary>
        public bool IsShuttingDown
        {
            get { return isShuttingDown; }
        }

        /// <summary>
        /// Gets the unique id of a workflow given its name.
        /// </summary>
        /// <param name="workflowName">
        /// Name of the workflow.
        /// </param>
        /// <returns>
        /// The unique id of the workflow.
        /// </returns>
        /// <remarks>
        /// Workflow names are now unique within a database.
        /// </remarks>
        public int GetWorkflowId(string workflowName)
        {
            // Start passes a value of zero or less as "not found", so treat that range as "no such
            // workflow".
            return manager.GetWorkflowId(workflowName);
        }

        /// <summary>
        /// Gets the given workflow's display name, given its ID.
        /// </summary>
        /// <param name="workflowId">
        /// ID of the workflow.
        /// </param>
        /// <returns>
        /// The workflow's display name.
        /// </returns>
        public string GetWorkflowDisplayName(int workflowId)
        {
            return manager.GetWorkflowDisplayName(workflowId);
        }

        /// <summary>
        /// Gets the workflow runtime engine associated with the given database.
        /// </summary>
        /// <param name="workflowId">
        /// Id of the database to get the runtime for.
        /// </param>
        /// <returns> The workflow runtime. </returns>
        public static WorkflowRuntime GetWorkflowRuntime(int workflowId)
        {
            // Logs if called before startup has finished, but still continues.
            Instance.VerifyStart("GetWorkflowRuntime");
            // This call may start the runtime for the workflow on first use; StartWorkflowRuntime
            // relies on it doing so.
            RuntimeHost runtime = Instance.manager.GetRuntime(workflowId);

            if (runtime != null)
            {
                return runtime.WorkflowRuntime;
            }

            return null;
        }

        /// <summary>
        /// Gets a running workflow instance.
        /// </summary>
        /// <param name="workflowId">
        /// The workflow template of the instance.
        /// </param>
        /// <param name="workflowInstanceId">
        /// The unique id of the workflow instance.
        /// </param>
        /// <param name="refreshInstanceCache">
        /// Whether or not to update the cache first
        /// </param>
        /// <returns> 
        /// A workflow instance object encapsulating the running instance.
        /// </returns>
        public static WorkflowInstance GetWorkflowInstance(int workflowId, Guid workflowInstanceId, bool refreshInstanceCache)
        {
            WorkflowRuntime runtime = GetWorkflowRuntime(workflowId);
            WorkflowInstance workflowInstance = null;

            if (runtime != null)
            {
                workflowInstance = runtime.GetWorkflow(workflowInstanceId);
                if (workflowInstance != null)
                {
                    return workflowInstance;
                }
            }

            return null;
        }

        /// <summary>
        /// Starts a workflow that is either new or is resuming.
        /// </summary>
        /// <param name="workflowDetails">
        /// Details of the workflow to start.
        /// </param>
        /// <param name="instanceId">
        /// The instanceId of the workflow to start.
        /// This will be Guid.Empty in the case of a new workflow.
        /// </param>
        /// <returns>
        /// The workflow instance that was started.
        /// Null if the workflow would have resumed since it already had completed.
        /// </returns>
        public static WorkflowInstance StartWorkflowInstance(WorkflowCreationDetails workflowDetails, Guid instanceId)
        {
            return StartWorkflowInstance(workflowDetails, instanceId, false, false);
        }

        /// <summary>
        /// Starts a workflow that is either new or is resuming.
        /// </summary>
        /// <param name="workflowDetails">
        /// Details of the workflow to start.
        /// </param>
        /// <param name="instanceId">
        /// The instanceId of the workflow to start.
        /// This will be Guid.Empty in the case of a new workflow.
        /// </param>
        /// <param name="throwErrors">
        /// Whether or not to throw errors which occur in the workflow.
        /// </param>
        /// <returns>
        /// The workflow instance that was started.
        /// Null if the workflow would have resumed since it already had completed.
        /// </returns>
        public static WorkflowInstance StartWorkflowInstance(WorkflowCreationDetails workflowDetails, Guid instanceId, bool throwErrors, bool forDebugging)
        {
            try
            {
                Instance.VerifyStart("StartWorkflowInstance");

                // An id of zero or less means the caller gave only a name. The id is resolved here
                // and written back into the details object the caller passed in.
                if (workflowDetails.WorkflowId <= 0)
                {
                    // the workflow is created by workflow name, but we need the workflow ID
                    // get the workflow ID here
                    workflowDetails.WorkflowId = Instance.manager.GetWorkflowId(workflowDetails.WorkflowName);

                    if (workflowDetails.WorkflowId <= 0)
                    {
                        throw WER.NewInvalidOperationException(WER.Unknown_WorkflowNameNotInDatabase, workflowDetails.WorkflowName);
                    }
                }

                // May return null when an instance being resumed has already completed. In that
                // case nothing is traced.
                WorkflowInstance instance = Instance.manager.StartWorkflowInstance(workflowDetails, instanceId, throwErrors);

                if (instance != null)
                {
                    if (String.IsNullOrEmpty(workflowDetails.WorkflowName))
                    {
                        WfLog.Trace("{0} workflow created from rule {1}. Id= {2}", workflowDetails.WorkflowId.ToString(), workflowDetails.RuleName, instance.InstanceId);
                    }
                    else
                    {
                        WfLog.Trace("{0} workflow created from rule {1}. Id= {2}", workflowDetails.WorkflowName, workflowDetails.RuleName, instance.InstanceId);
                    }
                }
                return instance;
            }
            catch (Exception exception)
            {
                // The exception is logged here and then rethrown unchanged, so callers also see
                // it.
                WfLog.HandleException(exception);
                throw;
            }
        }

        /// <summary>
        /// Executes the given action on the workflow
        /// </summary>
        /// <param name="workflowId">The ID of the workflow on which we will execute the action</param>
        /// <param name="workflowInstanceId">The instance ID of the workflow on which we will execute the action</param>
        /// <param name="action">The action to perform on the workflow</param>
        /// <param name="details">The details include for the comments sections of the action</param>
        /// <param name="version">The version number of the workflow</param>
        public static void ExecuteAction(int workflowId, Guid? workflowInstanceId, WorkflowInstanceControlAction action, string details, int version)
        {
            // When there is no runtime for the id, the action is silently dropped.
            Instance.VerifyStart("ExecuteAction");
            RuntimeHost runtime = Instance.manager.GetRuntime(workflowId);
            if (runtime != null)
            {
                runtime.ExecuteAction(workflowInstanceId, action, details, version);
            }
        }

        #region IWorkflowRuntimeHost

        WorkflowRuntime IWorkflowRuntimeHost.GetWorkflowRuntime(int workflowId)
        {
            Instance.VerifyStart("GetWorkflowRuntime2");
            return GetWorkflowRuntime(workflowId);
        }

        /// <summary>
        /// Intentionally does nothing.
        /// </summary>
        void IWorkflowRuntimeHost.NotifyWorkflowInstanceFinished(int workflowId, Guid instanceId)
        {


        }


        WorkflowInstance IWorkflowRuntimeHost.GetWorkflowInstance(int workflowId, Guid instanceId)
        {
            return GetWorkflowInstance(workflowId, instanceId, false);
        }

        /// <summary>
        /// The refresh flag is passed on, but the static GetWorkflowInstance ignores it.
        /// </summary>
        WorkflowInstance IWorkflowRuntimeHost.GetWorkflowInstance(int workflowId, Guid instanceId, bool refreshInstanceCache)
        {
            VerifyStart("GetWorkflowInstance");
            return GetWorkflowInstance(workflowId, instanceId, refreshInstanceCache);
        }

        WorkflowInstance IWorkflowRuntimeHost.CreateWorkflow(WorkflowCreationDetails creationDetails)
        {
            // An empty Guid means a new workflow is created rather than one resumed.
            return StartWorkflowInstance(creationDetails, Guid.Empty);
        }
        #endregion

        /// <summary>
        /// Gets the all subsystems.
        /// </summary>
        /// <returns> A collection of all subsystems </returns>
        public ISubsystemManager GetSubsystemManager()
        {
            return systems;
        }

        /// <summary>
        /// Starts the specified database workflow runtime engine.
        /// </summary>
        /// <param name="workflowRuntimeId">
        /// Database ID to start the workflow runtime engine for.
        /// </param>
        public void StartWorkflowRuntime(int workflowRuntimeId)
        {
            // Called only for its side effect of getting, and so bringing up, the runtime for the
            // id.
            Instance.VerifyStart("StartWorkflowRuntime2");
            manager.GetRuntime(workflowRuntimeId);
        }

        /// <summary>
        /// Starts the workflow manager instance.
        /// </summary>
        public void Start()
        {
            try
            {
                LogStartupData();
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                // Custom activities load only when the database connection test succeeds.
                // Otherwise the cache is empty, and only UpdateCustomActivityAssembly can fill it.
                if (Database.DbHelper.TestDbConnection(false))
                {
                    // This replaces the cache dictionary without taking the lock, while resolution
                    // may already read it.
                    customAssemblyCache = LoadActivities();
                }
                
                systems.StartSystems(instance);

                TaskDatabaseSubsystem taskDbSystem = (TaskDatabaseSubsystem)systems.GetSubsystem<TaskDatabaseSubsystem>();
                // Throws NullReferenceException if no TaskDatabaseSubsystem was registered. The
                // finally block still sets the started event.
                taskDbSystem.BeginProcessing();
            }
            finally
            {
                startedEvent.Set();
            }
        }

        /// <summary>
        /// Stops the workflow manager instance.
        /// </summary>
        public void Stop()
        {
            // Set first so other code can see the shutdown while the steps below run.
            isShuttingDown = true;
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve); 
            Stopwatch timer = new Stopwatch();
            timer.Restart();
            // Order matters: subsystems are told first, then the runtimes stop, then the
            // subsystems stop. This way runtimes can still use the subsystems until they have
            // finished.
            Instance.systems.NotifyStopping();
            WfLog.Trace("Workflow systems stopping: {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(timer.Elapsed));

            timer.Restart();
            Instance.manager.StopAll();
            WfLog.Trace("Workflow runtimes stopped: {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(timer.Elapsed));

            timer.Restart();
            Instance.systems.Stop();
            WfLog.Trace("Workflow systems stopped: {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(timer.Elapsed));
        }

        /// <summary>
        /// Adds or replaces the location used when resolving this full assembly name. Later
        /// resolves of the same name use the new location, but an assembly already loaded is not
        /// replaced.
        /// </summary>
        public void UpdateCustomActivityAssembly(string assemblyName, string assemblyLocation)
        {
            using (new WriteLock(customAssemblyCacheLock))
            {
                customAssemblyCache[assemblyName] = assemblyLocation;
            }
        }

        /// <summary>
        /// A simple name made only of digits is treated as a workflow database id. Its build number
        /// picks the workflow version, so a current build 5 matches, and a request for build 3
        /// falls back to the previous-build lookup.
        /// </summary>
        private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(args.Name);
            int workflowId;
            
            if (int.TryParse(assemblyName.Name, out workflowId))
            {
                // Workflow DB ID makes for simple loading
                int newBuild;
                Type workflowType = WorkflowDbHelper.Instance.RetrieveWorkflowAssemblyType(workflowId, out newBuild);
                // Version is null when the requested name carries no version, and then this line
                // throws.
                if (workflowType != null
                    && assemblyName.Version.Build == newBuild)
                {
                    return workflowType.Assembly;
                }

                // Workflow may already be open but has been updated. We need to load the previous build of the workflow
                workflowType = WorkflowDbHelper.Instance.RetrievePreviousWorkflowAssemblyType(workflowId, assemblyName.Version.Build);
                if (workflowType != null)
                {
                    return workflowType.Assembly;
                }
            }
            else
            {
                string assemblyLocation;
                bool found;
                using (new ReadLock(customAssemblyCacheLock))
                {
                    // The key is the full display name, so version, culture and public key token
                    // must all match the cached entry exactly.
                    found = customAssemblyCache.TryGetValue(args.Name, out assemblyLocation);
                }
                if (found)
                {
                    try
                    {
                        // A location that is not an existing file is treated as an assembly name
                        // and loaded through the normal load rules.
                        if (!System.IO.File.Exists(assemblyLocation))
                        {
                            return System.Reflection.Assembly.Load(assemblyLocation);
                        }

                        return System.Reflection.Assembly.LoadFile(assemblyLocation);
                    }
                    catch (Exception e)
                    {
                        WfLog.HandleException(e);
                    }
                }
                else if (args.Name.Equals("Obnevio.FTSClient, Version=9.1.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00"))
                {
                    // These two fixed names are searched for in the process's current directory,
                    // not in the application base directory.
                    string assemblyPath = System.Environment.CurrentDirectory;
                    assemblyPath = System.IO.Path.Combine(assemblyPath, "Obnevio.FTSClient.dll");
                    if (System.IO.File.Exists(assemblyPath))
                    {
                        return System.Reflection.Assembly.LoadFile(assemblyPath);
                    }
                }
                else if (args.Name.Equals("Obnevio.SearchUtility, Version=9.1.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00"))
                {
                    string assemblyPath = System.Environment.CurrentDirectory;
                    assemblyPath = System.IO.Path.Combine(assemblyPath, "Obnevio.SearchUtility.dll");
                    if (System.IO.File.Exists(assemblyPath))
                    {
                        return System.Reflection.Assembly.LoadFile(assemblyPath);
                    }
                }
            }
            // Null tells the runtime that this handler could not resolve the name.
            return null;
        }

        /// <summary>
        /// Builds a new cache from the database and loads each assembly right away. A failing entry
        /// is logged and kept in the cache. A database failure returns whatever was collected
        /// before it.
        /// </summary>
        private static Dictionary<string, string> LoadActivities()
        {
            Dictionary<string, string> assemblyCache = new Dictionary<string, string>();
            try
            {
                WfLog.Log("Loading custom activities...");
                // Load all assemblies in the Folders and Entries tables
                using (Database.CustomActivityDbHelper helper = new Database.CustomActivityDbHelper())
                {
                    CustomActivityReferenceInformation[] customActivityFolders = helper.GetAllCustomActivityAssemblies();
                    foreach (CustomActivityReferenceInformation customActivityFolder in customActivityFolders)
                    {
                        try
                        {
                            assemblyCache[customActivityFolder.AssemblyName] = customActivityFolder.AssemblyPath;
                            WfLog.Log(String.Format("Loading custom activity {0} from path: {1}", customActivityFolder.AssemblyName, customActivityFolder.AssemblyPath));
                            if (System.IO.File.Exists(customActivityFolder.AssemblyPath))
                            {
                                // LoadFrom is used here, but resolution uses LoadFile, so the same
                                // path can end up loaded in two different load contexts.
                                System.Reflection.Assembly.LoadFrom(customActivityFolder.AssemblyPath);
                            }
                            else
                            {
                                System.Reflection.Assembly.Load(customActivityFolder.AssemblyPath);
                            }
                            
                        }
                        catch (Exception e)
                        {
                            Exception innerException = e;
                            if (e is TypeLoadException)
                            {
                                // For a type load failure the log prefers the inner exception's
                                // message, falling back to the outer one when there is none.
                                innerException = e.InnerException;
                                if (innerException == null)
                                {
                                    innerException = e;
                                }
                            }

                            WfLog.HandleException(e);
                            WfLog.Log(String.Format("Failed to load custom activity {0} from path: {1}. Reason: {2}", customActivityFolder.AssemblyName, customActivityFolder.AssemblyPath, innerException.Message));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WfLog.HandleException(e);
            }
            return assemblyCache;
        }

        /// <summary>
        /// Logs the server assembly path and version information.
        /// </summary>
        private void LogStartupData()
        {
            try
            {
                System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Reflection.AssemblyFileVersionAttribute[] fileVersions = (System.Reflection.AssemblyFileVersionAttribute[])executingAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false);

                WfLog.Log(String.Format("Install location: {0}", executingAssembly.Location));
                WfLog.Log(String.Format("Assembly version: {0}", executingAssembly.GetName().Version));
                if (fileVersions.Length > 0)
                {
                    WfLog.Log(String.Format("File version: {0}", fileVersions[0].Version));
                }
            }
            catch (Exception e)
            {
                WfLog.Trace(e.Message);
            }
        }

        /// <summary>
        /// A negative timeout waits forever. Otherwise it returns false when startup has not
        /// finished within the given time.
        /// </summary>
        public bool WaitForStartEvent(int milliseconds)
        {
            if (milliseconds < 0)
            {
                startedEvent.Wait();
                return true;
            }
            else
            {
                return startedEvent.Wait(milliseconds);
            }
        }

        /// <summary>
        /// Only logs the early call together with a captured stack trace. It never throws to the
        /// caller, so the caller goes on regardless.
        /// </summary>
        private void VerifyStart(string method)
        {
            if (!startedEvent.IsSet)
            {
                try
                {
                    var ex = WER.NewInvalidOperationException(WER.Runtime_InvalidMethodBeforeReady);
                    ex.Data["Method"] = method;
                    ex.Data["InnerTrace"] = new System.Diagnostics.StackTrace().ToString();
                    throw ex;
                }
                catch (Exception ex)
                {
                    WfLog.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Gets all workflows from the database
        /// </summary>
        /// <returns>All workflows in the database</returns>
        public IEnumerable<WorkflowInformation> GetAllWorkflows()
        {
            return WorkflowDbHelper.Instance.GetWorkflows();
        }
        
        public IWorkflow CreateWorkflowCanvas(int workflowId, int workflowVersion)
        {
            return CanvasExtensions.CreateWorkflowCanvas(workflowId, workflowVersion, true);
        }
    }
}
