/*
 * Starts or queues a published workflow on a workflow server for an invoking activity. Each Invoke
 * holds a connection from the supplied connection service for the length of the call. When the
 * server option for new workflow instances is on and a name is given, it addresses the target by
 * name directly; otherwise it looks the target up by id or by name. Lookups go into a static cache
 * keyed ignoring case by server and id or name. The obsolete overload starts the workflow at once;
 * the other fills in defaults, adds audit parameters and queues the workflow with mapped
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

using Obnevio.Workflow;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.ComponentModel;
using System.Collections.Concurrent;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    public class InvokeWorkflowModule
    {
        /// <summary>
        /// Shared by every InvokeWorkflowModule instance and thread, so a lookup made for one
        /// activity is visible to later invocations against the same server and target.
        /// </summary>
        private static InvokeWorkflowVerificationCache cache = new InvokeWorkflowVerificationCache();

        private class InvokeWorkflowVerificationCache : ConcurrentDictionary<string, WorkflowCacheInformation>
        {
            /// <summary>
            /// Concurrency level 2, initial capacity 100, and keys compared ignoring case, so
            /// "Id:WFSRV_42" and "Id:wfsrv_42" address the same entry.
            /// </summary>
            public InvokeWorkflowVerificationCache() : base(2, 100, StringComparer.InvariantCultureIgnoreCase)
            {
            }
        }

        /// <summary>
        /// Holds the resolved name and id of a published workflow; cache hits start or queue by the
        /// stored WorkflowName.
        /// </summary>
        private class WorkflowCacheInformation
        {
            public WorkflowCacheInformation(string workflowName, int workflowId)
            {
                WorkflowName = workflowName;
                WorkflowId = workflowId;

            }

            public string WorkflowName { get; set; }
            public int WorkflowId { get; set; }

            /// <summary>
            /// An entry is used only while the current UTC time has not passed this value.
            /// </summary>
            public DateTime CacheExpireTime { get; set; }

            public bool IsExpired
            {
                get
                {
                    return DateTime.UtcNow > CacheExpireTime;
                }
            }

            /// <summary>
            /// Moves the stored expiry one minute later, counted from the previous expiry and not
            /// from now: an expiry of 10:00 becomes 10:01 whatever the current time.
            /// </summary>
            public void AddRef()
            {
                CacheExpireTime = CacheExpireTime + TimeSpan.FromMinutes(1);
            }
        }

        /// <summary>
        /// Starts the target workflow immediately instead of queuing it. It takes the initiator
        /// from the SequentialWorkflow and throws InvalidOperationException when no workflow server
        /// name is given.
        /// </summary>
        [Obsolete]
        public void Invoke(InvokeWorkflowOptions options, EntryInformation82 entry, SequentialWorkflow startActivity, Guid instanceId, String activityName, IWorkflowConnectionService connectionService)
        {
            var parameters = new Dictionary<String, Object>();

            //Getting Starting Entry
            StartingEntry startingEntry = null;

            if (entry != null)
            {
                startingEntry = new StartingEntry(entry.Id, entry.FullPath, entry.Guid, entry.Repository, entry.Server);
            }

            //Getting Initiator
            Obnevio.Workflow.ComponentModel.Initiator initiatorInfo = startActivity.Initiator;
            Obnevio.Workflow.ComponentModel.Initiator initiator = null;
            
            if (initiatorInfo != null)
            {
                // A new Initiator carrying only the name and SID of the workflow's initiator; it
                // stays null when the workflow has none.
                initiator = new Obnevio.Workflow.ComponentModel.Initiator(initiatorInfo.Name, initiatorInfo.SID);
            }

            if (!String.IsNullOrEmpty(options.WorkflowServerName))
            {
                ObnevioWorkflowInformation information = startActivity.WorkflowInformation;
                var creationOptions = new WorkflowCreationOptions();
                // Records the invoking workflow's display name and instance id in the creation
                // options of the new instance.
                creationOptions.SetInvokingWorkflow(information.DisplayName, instanceId);

                // The connection is disposed when the block ends, including on each early return
                // below.
                using (var connectionRef = connectionService.RequestConnection(options.WorkflowServerName, "Invoke Workflow Activity"))
                {
                    var connection = connectionRef.Connection;

                    var supportsNewWorkflowInstance = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.AdvancedSupportNewWorkflow);

                    //early bind if we know the workflow we're invoking and it has a new/early-bind instance associated with it
                    if (supportsNewWorkflowInstance && !String.IsNullOrWhiteSpace(options.WorkflowName))
                    {
                        // Named early binding skips both the lookup and the cache.
                        PublishedWorkflow.StartWorkflow(connection, options.WorkflowName, activityName, startingEntry, initiator, creationOptions);
                        return;
                    }

                    PublishedWorkflow target;
                    string cacheKey;
                    WorkflowCacheInformation cacheInformation;

                    // A positive WorkflowId selects lookup by id, and zero or a negative value
                    // falls back to the name. Example: server "wfsrv" with id 42 gives the key
                    // "Id:wfsrv_42".
                    if (options.WorkflowId > 0)
                    {
                        //Verify that the target workflow is valid.
                        cacheKey = string.Format("Id:{0}_{1}", options.WorkflowServerName, options.WorkflowId);

                        if (cache.TryGetValue(cacheKey, out cacheInformation) && !cacheInformation.IsExpired)
                        {
                            PublishedWorkflow.StartWorkflow(connection, cacheInformation.WorkflowName, activityName, startingEntry, initiator, creationOptions);
                            return;
                        }
                        else
                        {
                            // On a miss or an expired entry, the workflow is fetched from the
                            // server database and cached under the key, then started through the
                            // fetched object.
                            target = connection.Database.GetPublishedWorkflowBypassSecurity(options.WorkflowId);
                            cacheInformation = new WorkflowCacheInformation(target.Name, target.Id);
                            cache[cacheKey] = cacheInformation;
                            target.StartWorkflow(activityName, startingEntry, initiator, creationOptions);
                            return;
                        }
                    }
                    else
                    {
                        //Verify that the target workflow is valid.
                        cacheKey = string.Format("Id:{0}_{1}", options.WorkflowServerName, options.WorkflowName);

                        WorkflowCacheInformation currentCacheInformation;

                        if (cache.TryGetValue(cacheKey, out currentCacheInformation) && !currentCacheInformation.IsExpired)
                        {
                            PublishedWorkflow.StartWorkflow(connection, currentCacheInformation.WorkflowName, activityName, startingEntry, initiator, creationOptions);
                            return;
                        }
                        else
                        {
                            target = connection.Database.GetPublishedWorkflowBypassSecurity(options.WorkflowName);
                            currentCacheInformation = new WorkflowCacheInformation(target.Name, target.Id);
                            cache[cacheKey] = currentCacheInformation;
                            target.StartWorkflow(activityName, startingEntry, initiator, creationOptions);
                            return;
                        }

                    }
                }
            }
            else
            {
                // Reached when WorkflowServerName is null or empty; the message names the workflow
                // server field.
                throw new InvalidOperationException(String.Format(ActivityWarnings.Validation_MustBeSpecified, Resources.InvokeWorkflowActivity_WorkflowServer_Name.ToLowerInvariant()));
            }
        }

        /// <summary>
        /// Queues the target workflow with the given input parameters. synchSupported is false only
        /// when synchronous mode is requested over a connection older than Workflow90. The workflow
        /// is still queued in that case, and the caller reads the flag.
        /// </summary>
        public void Invoke(InvokeWorkflowOptions options, WorkflowCreationOptions creationOptions, EntryInformation82 entry, System.Workflow.ComponentModel.Activity startActivity, IWorkflowConnectionService connectionService, Dictionary<string, object> inputParameters, out bool synchSupported)
        {
            synchSupported = true;

            //Getting Starting Entry
            StartingEntry startingEntry = GetStartingEntry(entry);

            //Getting Initiator
            Obnevio.Workflow.ComponentModel.Initiator initiator = GetInitiator(startActivity);

            // A blank server name is replaced in the caller's options object, first with the
            // management service URL and then with "localhost". The options keep the filled-in
            // name after the call.
            if (String.IsNullOrWhiteSpace(options.WorkflowServerName))
            {
                options.WorkflowServerName = ServerApplication.ManagementServiceUrl;
                if (String.IsNullOrEmpty(options.WorkflowServerName))
                {
                    options.WorkflowServerName = "localhost";
                }
            }

            //Add the common parameters to the workflow user parameters
            if (inputParameters != null)
            {
                // These keys are written into the caller's dictionary and overwrite any values it
                // already holds under them. A null dictionary gets none of them and is passed on
                // as null.
                inputParameters["$Perf_ActInvokeTime"] = DateTime.UtcNow.ToString("o"); // round trip datetime format
                inputParameters["$Audit_InvokeServer"] = Environment.MachineName;
                inputParameters["$Audit_InvokeActivity"] = options.InvokingRuleName;
            }

            if (!String.IsNullOrEmpty(options.WorkflowServerName))
            {
                // The invoking activity's name comes from the creation options here, while the
                // obsolete overload takes it as an argument.
                var invokingActivityName = creationOptions.InvokingActivityDisplayName;

                using (var connectionRef = connectionService.RequestConnection(options.WorkflowServerName, "Invoke Workflow Activity"))
                {
                    WorkflowConnection connection = connectionRef.Connection;
                    if (options.SyncMode == SyncModeOptions.Synchronous && connection.ConnectionVersion < WorkflowConnectionVersions.Workflow90)
                    {
                        synchSupported = false;
                    }

                    var supportsNewWorkflowInstance = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.AdvancedSupportNewWorkflow);

                    //early bind if we know the workflow we're invoking and it has a new/early-bind instance associated with it
                    if (supportsNewWorkflowInstance && !String.IsNullOrWhiteSpace(options.WorkflowName))
                    {
                        PublishedWorkflow.QueueWorkflowWithMappedParameters(connection, options.WorkflowName, invokingActivityName, startingEntry, initiator, creationOptions, inputParameters);
                        return;
                    }

                    PublishedWorkflow target;
                    string cacheKey;
                    WorkflowCacheInformation cacheInformation;

                    // Same id-or-name choice and key format as the obsolete overload; example:
                    // server "wfsrv" with id 42 gives "Id:wfsrv_42".
                    if (options.WorkflowId > 0)
                    {
                        //Verify that the target workflow is valid.
                        cacheKey = string.Format("Id:{0}_{1}", options.WorkflowServerName, options.WorkflowId);

                        // A cache hit queues by the stored name through the static method, without
                        // fetching the workflow again.
                        if (cache.TryGetValue(cacheKey, out cacheInformation) && !cacheInformation.IsExpired)
                        {
                            PublishedWorkflow.QueueWorkflowWithMappedParameters(connection, cacheInformation.WorkflowName, invokingActivityName, startingEntry, initiator, creationOptions, inputParameters);
                            return;
                        }
                        else
                        {
                            // On a miss or an expired entry, the workflow is fetched from the
                            // connection's database by id and its name and id are stored under the
                            // key. It is then queued through the fetched object.
                            target = connection.Database.GetPublishedWorkflowBypassSecurity(options.WorkflowId);
                            cacheInformation = new WorkflowCacheInformation(target.Name, target.Id);
                            cache[cacheKey] = cacheInformation;
                            target.QueueWorkflowWithMappedParameters(invokingActivityName, startingEntry, initiator, creationOptions, inputParameters);
                            return;
                        }
                    }
                    else
                    {
                        //Verify that the target workflow is valid.
                        cacheKey = string.Format("Id:{0}_{1}", options.WorkflowServerName, options.WorkflowName);

                        WorkflowCacheInformation currentCacheInformation;

                        if (cache.TryGetValue(cacheKey, out currentCacheInformation) && !currentCacheInformation.IsExpired)
                        {
                            PublishedWorkflow.QueueWorkflowWithMappedParameters(connection, currentCacheInformation.WorkflowName, invokingActivityName, startingEntry, initiator, creationOptions, inputParameters);
                            return;
                        }
                        else
                        {
                            // Same as the id path but looked up by name; example: server "wfsrv"
                            // with name "Approve" gives the key "Id:wfsrv_Approve".
                            target = connection.Database.GetPublishedWorkflowBypassSecurity(options.WorkflowName);
                            currentCacheInformation = new WorkflowCacheInformation(target.Name, target.Id);
                            cache[cacheKey] = currentCacheInformation;
                            target.QueueWorkflowWithMappedParameters(invokingActivityName, startingEntry, initiator, creationOptions, inputParameters);
                            return;
                        }
                    }

                }
            }
            else
            {
                throw new InvalidOperationException(String.Format(ActivityWarnings.Validation_MustBeSpecified, Resources.InvokeWorkflowActivity_WorkflowServer_Name.ToLowerInvariant()));
            }
        }

        /// <summary>
        /// Copies id, full path, guid, repository and server into a new StartingEntry; a null entry
        /// gives null.
        /// </summary>
        private static StartingEntry GetStartingEntry(EntryInformation82 entry)
        {
            StartingEntry startingEntry = null;

            if (entry != null)
            {
                startingEntry = new StartingEntry(entry.Id, entry.FullPath, entry.Guid, entry.Repository, entry.Server);
            }
            return startingEntry;
        }

        /// <summary>
        /// Reads the Initiator attached to the activity through InitiatorProperty and returns a new
        /// one with its name and SID. Returns null when nothing is attached or the value is another
        /// type.
        /// </summary>
        private static Obnevio.Workflow.ComponentModel.Initiator GetInitiator(System.Workflow.ComponentModel.Activity startActivity)
        {
            Obnevio.Workflow.ComponentModel.Initiator initiatorInfo = startActivity.GetValue(Obnevio.Workflow.ComponentModel.Initiator.InitiatorProperty) as Obnevio.Workflow.ComponentModel.Initiator;
            Obnevio.Workflow.ComponentModel.Initiator initiator = null;

            if (initiatorInfo != null)
            {
                initiator = new Obnevio.Workflow.ComponentModel.Initiator(initiatorInfo.Name, initiatorInfo.SID);
            }
            return initiator;
        }

        /// <summary>
        /// Maps each user parameter to an InstanceParameter of its token name and value, in
        /// enumeration order; a null input returns null rather than an empty list.
        /// </summary>
        private List<InstanceParameter> CreateInstanceParameters(WorkflowUserParameters inputParameters)
        {
            if (inputParameters != null)
            {
                var instanceParameters = new List<InstanceParameter>();
                foreach (var inputParameter in inputParameters)
                {
                    instanceParameters.Add(new InstanceParameter(inputParameter.TokenName, inputParameter.Value));
                }
                return instanceParameters;
            }
            return null;
        }
    }
}
