using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Workflow.Runtime.Hosting;
using System.Threading;
using Obnevio.Workflow.BusinessProcess;
using System.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems;

namespace Obnevio.Workflow.Runtime
{
    [DisplayName("Workflow Server Connection System")]
    public class WorkflowConnectionSystem : WorkflowSubsystem, IWorkflowConnectionService, ISubsystemDisposable
    {
        /// <summary>
        /// Holds connections to the server.
        /// </summary>
        private class CacheItem
        {
            /// <summary>
            /// Changed only through Interlocked, so AddRef and Release may run concurrently under
            /// the shared read lock without losing counts.
            /// </summary>
            private int referenceCount;
            public WorkflowConnection Connection
            {
                get; set;
            }

            /// <summary>
            /// Zero means no outstanding WorkflowConnectionRef holds this entry, which makes it
            /// eligible for maintenance eviction once idle long enough.
            /// </summary>
            public int ReferenceCount
            {
                get
                {
                    return referenceCount;
                }
            }

            public DateTime LastUsed
            {
                get; set;
            }

            public CacheItem(WorkflowConnection connection)
            {
                this.Connection = connection;
                this.referenceCount = 1;
                this.LastUsed = DateTime.UtcNow;
            }

            /// <summary>
            /// Called under the read lock as well as the write lock, so the increment must stay
            /// atomic; LastUsed is refreshed so maintenance measures idleness from the latest use.
            /// </summary>
            public void AddRef()
            {
                Interlocked.Increment(ref this.referenceCount);
                this.LastUsed = DateTime.UtcNow;
            }
            /// <summary>
            /// Also refreshes LastUsed, so the idle timeout counts from the moment the last holder
            /// let go rather than from when the entry was created.
            /// </summary>
            public void Release()
            {
                Interlocked.Decrement(ref this.referenceCount);
                this.LastUsed = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Mapping of workflow server + application name to connection.
        /// </summary>
        private Dictionary<string, CacheItem> connections = new Dictionary<string, CacheItem>(StringComparer.OrdinalIgnoreCase);
        private ReaderWriterLockSlim connectionsLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Add service to runtime.
        /// </summary>
        /// <param name="workflowRuntime"></param>
        public override void WorkflowRuntimeAdded(System.Workflow.Runtime.WorkflowRuntime workflowRuntime)
        {
            workflowRuntime.AddService(this);
            base.WorkflowRuntimeAdded(workflowRuntime);
        }
        /// <summary>
        /// Remove service from runtime.
        /// </summary>
        /// <param name="workflowRuntime"></param>
        public override void WorkflowRuntimeDeleted(System.Workflow.Runtime.WorkflowRuntime workflowRuntime)
        {
            workflowRuntime.RemoveService(this);
            base.WorkflowRuntimeDeleted(workflowRuntime);
        }

        #region IWorkflowConnectionService Members

        /// <summary>
        /// Get a connection to the specified WorkflowServer
        /// </summary>
        /// <param name="workflowServerName">WorkflowServer to connect to.</param>
        /// <param name="applicationName">Application name used.</param>
        /// <returns>Connection to server.</returns>
        public WorkflowConnectionRef RequestConnection(string workflowServerName, string applicationName)
        {
            if (string.IsNullOrEmpty(workflowServerName))
                throw WER.NewArgumentNullException("workflowServerName");
            if (string.IsNullOrEmpty(applicationName))
                throw WER.NewArgumentNullException("applicationName");

            // Keys are "server:application" compared case-insensitively, so "Srv:App" and
            // "srv:app" share one pooled connection.
            string key = string.Format("{0}:{1}", workflowServerName, applicationName);
            CacheItem connInfo = null;
            // First, try the read only approach.
            using (new ReadLock(this.connectionsLock))
            {
                // A cached entry is reused only while it reports connected; a disconnected entry
                // falls through to the write-locked path, which tries to reconnect it.
                if (this.connections.TryGetValue(key, out connInfo) && connInfo.Connection.IsConnected)
                {
                    connInfo.AddRef();
                    return new WorkflowConnectionRef(workflowServerName, applicationName, connInfo.Connection, this);
                }
            }

            // Nope, obtain write lock and add to the connection pool.
            using (new WriteLock(this.connectionsLock))
            {
                // Recheck once more, might have added while we were waiting on the lock.
                if (this.connections.TryGetValue(key, out connInfo) && connInfo.Connection.IsConnected)
                {
                    connInfo.AddRef();
                    return new WorkflowConnectionRef(workflowServerName, applicationName, connInfo.Connection, this);
                }

                // Try an existing. It might not be connected.
                if (connInfo != null)
                {
                    try
                    {
                        connInfo.Connection.Connect();
                        // If we made it here, it's connected, add ref and return it.
                        connInfo.AddRef();
                        return new WorkflowConnectionRef(workflowServerName, applicationName, connInfo.Connection, this);
                    }
                    catch (Exception ex)
                    {
                        // On a failed reconnect the exception is logged and swallowed, and the
                        // entry's connection is replaced below, so the caller still receives a connection.
                        connInfo.Connection.Disconnect();
                        ExceptionHandler.DiagnosticException(ex);
                    }
                }
                // Create a new connection.
                WorkflowConnection connection = WorkflowConnection.CreateConnection(workflowServerName, applicationName);
                if (connInfo != null)
                {
                    // Existing holders keep their counts on the same entry.
                    connInfo.Connection = connection;
                    connInfo.AddRef();
                }
                else
                {
                    connInfo = new CacheItem(connection);
                    connections[key] = connInfo;
                }

                return new WorkflowConnectionRef(workflowServerName, applicationName, connInfo.Connection, this);
            }
        }

        /// <summary>
        /// Release the workflow connection
        /// </summary>
        /// <param name="reference">Connection to release</param>
        public void ReleaseConnection(WorkflowConnectionRef reference)
        {
            if (null == reference)
                throw WER.NewArgumentNullException("reference");
            // A reference that is already released returns without decrementing again, so
            // releasing the same reference twice cannot drive the count below its true value.
            if (reference.Released)
                return;

            string key = string.Format("{0}:{1}", reference.WorkflowServerName, reference.ApplicationName);
            using (new WriteLock(this.connectionsLock))
            {
                CacheItem connInfo;
                // If the key has been evicted, the reference is left unreleased and no count
                // changes.
                if( connections.TryGetValue(key, out connInfo ) ) 
                { 
                    connInfo.Release();
                    reference.Released = true;                    
                }
            }
        }

        #endregion

        /// <summary>
        /// Evicts only on maintenance-level collections, and only entries with no holders that have
        /// been idle longer than BindingCacheTimeOut seconds.
        /// </summary>
        void ISubsystemDisposable.Dispose(SubsystemContextBase context, GCContext collectionContext)
        {
            TimeSpan disconnectTime = TimeSpan.FromSeconds((int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.BindingCacheTimeOut));
            DateTime now = DateTime.UtcNow;
            if (collectionContext.HasLevel(GCLevels.Maintenance))
            {
                // Candidates are collected under the read lock so that pool lookups are not
                // blocked while the whole dictionary is scanned.
                List<string> keys = new List<string>();
                using (new ReadLock(this.connectionsLock))
                {
                    foreach (KeyValuePair<string, CacheItem> kvp in this.connections)
                    {
                        if (kvp.Value.ReferenceCount == 0 && (now - kvp.Value.LastUsed) > disconnectTime)
                            keys.Add(kvp.Key);
                    }
                }
                if (keys.Count > 0)
                {
                    using (new WriteLock(this.connectionsLock))
                    {
                        foreach (string key in keys)
                        {
                            CacheItem item;
                            // Checked again under the write lock, since a request may have picked
                            // up the entry between the two locks; without this recheck a
                            // connection in use could be disconnected.
                            if (this.connections.TryGetValue(key, out item) && item.ReferenceCount == 0 && (now - item.LastUsed) > disconnectTime)
                            {
                                this.connections.Remove(key);
                                item.Connection.Disconnect();
                                // Cleared after disconnecting, so any reference still holding this
                                // CacheItem cannot reach the closed connection through the pool
                                // entry.
                                item.Connection = null;
                            }
                        }
                    }
                }
            }
        }
    }
}
