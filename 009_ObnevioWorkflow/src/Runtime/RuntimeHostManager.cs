/*
 * Keeps one started RuntimeHost per workflow ID, creating it on first request and caching it in a
 * dictionary guarded by a reader-writer lock. The name-based GetRuntime overloads resolve the ID
 * through RuntimeDBHelper. The ID-based overloads read the display name, cached in a second locked
 * map, and the safe name from the same helper. Each new host receives the IWorkflowRuntimeHost as
 * a service and shares this manager's database helper. It is reported to the subsystem manager and
 * started while the write lock is still held. StopAll stops and disposes every cached host but
 * leaves the entries in the map.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;

namespace Obnevio.Workflow.Runtime
{
    public class RuntimeHostManager
    {
        private IWorkflowRuntimeHost runtimeHost;
        private RuntimeDBHelper database = new RuntimeDBHelper();
        /// <summary>
        /// Started hosts keyed by workflow ID. Entries are added only under mapLock and are never
        /// removed here, so a host stays cached even after StopAll.
        /// </summary>
        private Dictionary<int, RuntimeHost> workflowRuntimes = new Dictionary<int, RuntimeHost>();
        /// <summary>
        /// Display names loaded from the database once per ID, guarded by idMapLock. A null name
        /// returned by the database is cached like any other value.
        /// </summary>
        private Dictionary<int, string> workflowIdToNameMap = new Dictionary<int, string>();
        private ReaderWriterLockSlim idMapLock = new ReaderWriterLockSlim();
        private ReaderWriterLockSlim mapLock = new ReaderWriterLockSlim();

        public RuntimeHostManager(IWorkflowRuntimeHost runtimeHost)
        {
            this.runtimeHost = runtimeHost;
        }

        /// <summary>
        /// Get a runtime to run the given workflow.
        /// </summary>
        /// <param name="workflowId">ID of the workflow</param>
        public RuntimeHost GetRuntime(int workflowId)
        {
            bool created;
            return this.GetRuntime(workflowId, out created);
        }

        /// <summary>
        /// Get a runtime to run the given workflow.
        /// </summary>
        /// <param name="displayName">Name of the workflow</param>
        public RuntimeHost GetRuntime(string displayName, out bool createdNew)
        {
            // The display name also serves as the invariant name, so the ID is looked up in the
            // database by that name.
            return this.GetRuntime(displayName, displayName, string.Empty, out createdNew);
        }

        /// <summary>
        /// Get a runtime to run the given workflow.
        /// </summary>
        /// <param name="workflowId">ID of the workflow</param>
        public RuntimeHost GetRuntime(int workflowId, out bool createdNew)
        {
            return this.GetRuntime(workflowId, string.Empty, out createdNew);
        }

        /// <summary>
        /// Get a runtime to run the given workflow.
        /// </summary>
        /// <param name="invariantName">Safe name of the workflow</param>
        /// <param name="displayName">Friendly display name of the workflow</param>
        public RuntimeHost GetRuntime(string invariantName, string displayName, out bool createdNew)
        {
            return this.GetRuntime(invariantName, displayName, string.Empty, out createdNew);
        }

        /// <summary>
        /// Get a runtime to run the given workflow.
        /// </summary>
        /// <param name="invariantName">Safe name of the workflow</param>
        /// <param name="displayName">Friendly display name of the workflow</param>
        public RuntimeHost GetRuntime(string invariantName, string displayName)
        {
            bool created;
            return this.GetRuntime(invariantName, displayName, string.Empty, out created);
        }

        /// <summary>
        /// Get a runtime to run the given workflow.
        /// </summary>
        /// <param name="invariantName">Safe name of the workflow</param>
        /// <param name="displayName">Friendly display name of the workflow</param>
        /// <param name="configuration">Configuration to be used for creating the runtime.</param>
        public RuntimeHost GetRuntime(string invariantName, string displayName, string configuration, out bool createdNew)
        {
            // The ID is resolved before any lock is taken, so every call queries the database,
            // even when the host is already cached.
            var workflowId = this.database.GetWorkflowId(invariantName);
            // Set to true below only when a new host is created.
            createdNew = false;
            // A null or empty configuration falls back to "WorkflowRuntime", which is the name
            // handed to the RuntimeHost constructor.
            if (string.IsNullOrEmpty(configuration))
            {
                configuration = "WorkflowRuntime";
            }
            RuntimeHost workflowRuntime = null;
            // Fast path: under the shared read lock an existing host is returned without blocking
            // other readers.
            using (new ReadLock(this.mapLock))
            {
                if (this.workflowRuntimes.TryGetValue(workflowId, out workflowRuntime) && workflowRuntime != null)
                {
                    return workflowRuntime;
                }
            }
            using (new WriteLock(mapLock))
            {
                // Checked again because another thread may have created the host between releasing
                // the read lock and taking the write lock. Without this check two hosts could be
                // started for one ID.
                if (this.workflowRuntimes.TryGetValue(workflowId, out workflowRuntime))
                {
                    return workflowRuntime;
                }
                workflowRuntime = new RuntimeHost(configuration, workflowId);
                workflowRuntime.WorkflowId = workflowId;
                workflowRuntime.DisplayName = displayName;
                workflowRuntime.SafeName = invariantName;
                // The service, the database and the subsystem notification are all set before
                // Start, so the host begins running with them in place.
                workflowRuntime.WorkflowRuntime.AddService(this.runtimeHost);
                workflowRuntime.SetDatabase(this.database);
                ((this.runtimeHost.GetSubsystemManager() as ISubsystemRuntime)).NotifyRuntimeStarted(workflowRuntime.WorkflowRuntime);
                // The host is stored before Start runs. If Start throws, the entry stays in the
                // map and later calls return it.
                this.workflowRuntimes[workflowId] = workflowRuntime;
                createdNew = true;
                workflowRuntime.Start();
                return workflowRuntime;
            }
        }

        /// <summary>
        /// Passes straight through to the database with no caching, unlike display names.
        /// </summary>
        public int GetWorkflowId(string workflowName)
        {
            return this.database.GetWorkflowId(workflowName);
        }

        /// <summary>
        /// Uses the same read-then-write double check as GetRuntime, but on idMapLock.
        /// </summary>
        public string GetWorkflowDisplayName(int workflowId)
        {
            string displayName;
            using (new ReadLock(this.idMapLock))
            {
                if (this.workflowIdToNameMap.TryGetValue(workflowId, out displayName))
                {
                    return displayName;
                }
            }
            using (new WriteLock(this.idMapLock))
            {
                if (this.workflowIdToNameMap.TryGetValue(workflowId, out displayName))
                {
                    return displayName;
                }
                // The database is queried while the write lock is held, so lookups for other IDs
                // wait until it returns.
                displayName = this.database.GetWorkflowDisplayName(workflowId);
                this.workflowIdToNameMap[workflowId] = displayName;
            }
            return displayName;
        }

        /// <summary>
        /// ID-based counterpart of the name-based overload: the safe name is read from the database
        /// instead of being passed in.
        /// </summary>
        public RuntimeHost GetRuntime(int workflowId, string configuration, out bool createdNew)
        {
            createdNew = false;
            if (string.IsNullOrEmpty(configuration))
            {
                configuration = "WorkflowRuntime";
            }
            RuntimeHost workflowRuntime = null;
            using (new ReadLock(this.mapLock))
            {
                if (this.workflowRuntimes.TryGetValue(workflowId, out workflowRuntime) && workflowRuntime != null)
                {
                    return workflowRuntime;
                }
            }

            // Fetched before taking mapLock for writing, so idMapLock and mapLock are never held
            // together on this path. If another thread creates the host meanwhile, this lookup is
            // wasted.
            string displayName = this.GetWorkflowDisplayName(workflowId);
            using (new WriteLock(this.mapLock))
            {
                if (this.workflowRuntimes.TryGetValue(workflowId, out workflowRuntime))
                {
                    return workflowRuntime;
                }
                workflowRuntime = new RuntimeHost(configuration, workflowId);
                workflowRuntime.WorkflowId = workflowId;
                workflowRuntime.DisplayName = displayName;
                // Read from the database inside the write lock, so it delays other callers waiting
                // to create or fetch hosts.
                workflowRuntime.SafeName = this.database.GetWorkflowSafeName(workflowId);
                workflowRuntime.WorkflowRuntime.AddService(this.runtimeHost);
                workflowRuntime.SetDatabase(this.database);
                ((this.runtimeHost.GetSubsystemManager() as ISubsystemRuntime)).NotifyRuntimeStarted(workflowRuntime.WorkflowRuntime);
                this.workflowRuntimes[workflowId] = workflowRuntime;
                createdNew = true;
                workflowRuntime.Start();
                return workflowRuntime;
            }
        }

        public WorkflowInstance StartWorkflowInstance(WorkflowCreationDetails workflowDetails, Guid instanceId, bool throwErrors = false)
        {
            // Goes through the ID overload with the default configuration, so the first instance
            // started for a workflow also creates and starts its host.
            var runtime = this.GetRuntime(workflowDetails.WorkflowId);
            return runtime.StartWorkflowInstance(workflowDetails.Parameters, instanceId, throwErrors);
        }

        public void StopAll()
        {
            var sw = new Stopwatch();
            // Only a read lock is needed because the map is not modified, yet it still blocks any
            // GetRuntime call that must create a host until all hosts have stopped.
            using (new ReadLock(this.mapLock))
            {
                foreach (var workflowRuntime in this.workflowRuntimes.Values)
                {
                    try
                    {
                        // Restarted for each host, so the logged time covers only that host's Stop
                        // and Dispose, e.g. two hosts each report their own elapsed time rather
                        // than a running total.
                        sw.Restart();
                        Workflow.WfLog.Trace("Runtime host {0} stopping.", workflowRuntime.DisplayName);
                        workflowRuntime.Stop();
                        workflowRuntime.Dispose();
                        Workflow.WfLog.Trace("Runtime host {0} stopped: {1}", workflowRuntime.DisplayName, CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(sw.Elapsed, 2, false));
                    }
                    catch (Exception ex)
                    {
                        if (workflowRuntime != null)
                        {
                            // The host ID and name are attached to the exception before logging so
                            // the entry identifies the failing host. The loop then continues with
                            // the next host.
                            ex.Data["HostId"] = workflowRuntime.WorkflowId;
                            ex.Data["Host"] = workflowRuntime.DisplayName;
                        }
                        Workflow.WfLog.HandleExceptionNoEvent(ex);
                    }
                }
            }
        }
    }
}
