/*
 * Serves downloads of subscriber conditions and instance queue entries, and checks whether the
 * caller may view each entry's workflow. CreateDownload routes by item type: instance queue
 * requests go to DownloadInstanceQueue, condition lists are fetched either by workflow id or by Id
 * plus repository, and a single condition is returned as XML. When
 * WcfSubsystem.IsSubscriberConnection reports true, the condition branches skip per-workflow
 * permission checks; other callers get unauthorized items dropped, an empty result or a not-found
 * error. Empty condition lists are returned as in-memory downloads, non-empty ones as binary file
 * downloads.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using DataContracts = Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Operations.SubscriberCondition
{
    internal class Factory : CommunicationServiceFactory
    {
        /// <summary>
        /// Looked up from ServerApplication on the first Id-and-repository request and kept for
        /// later calls; null until then.
        /// </summary>
        private SubscriberConditionSystem system;

        public Factory()
        {
        }

        /// <summary>
        /// Accepts exactly the three transfer types that CreateDownload handles itself; any other
        /// type returns false.
        /// </summary>
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            if (transferType == KnownTransfer.SubscriberConditions
                || transferType == KnownTransfer.SubscriberCondition
                || transferType == KnownTransfer.InstanceQueue)
            {
                return true;
            }
            return false;
        }

        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            if (data.ItemType == KnownTransfer.InstanceQueue)
            {
                return DownloadInstanceQueue(data);
            }

            // Instance queue requests have already returned above, so this flag only affects the
            // two condition branches.
            bool itemIsUDAC = WcfSubsystem.IsSubscriberConnection();

            if (data.ItemType == KnownTransfer.SubscriberConditions)
            {
                // A WorkflowId parameter takes priority: when present, Id, Repository, LoadValues
                // and Flag are never read.
                int? workflowId = data.GetNullableParameter<int>("WorkflowId");

                if (workflowId.HasValue)
                {
                    using (var helper = new SubscriberConditionHelper())
                    {
                        List<DataContracts.SubscriberCondition> conditions;
                        // A caller without view rights gets an empty list rather than an error,
                        // which then becomes an empty MemoryDownload.
                        if (itemIsUDAC || PermissionChecker.IsAuthorizedToViewWorkflow(workflowId.Value, data))
                        {
                            conditions = helper.RetrieveConditions(workflowId.Value, false);
                        }
                        else
                        {
                            conditions = new List<DataContracts.SubscriberCondition>();
                        }

                        if (conditions.Count == 0)
                        {
                            return new MemoryDownload<DataContracts.SubscriberCondition>(conditions);
                        }

                        return new BinaryFileDownload(conditions);
                    }
                }

                // Id and a non-empty Repository are required and throw when missing; LoadValues
                // and Flag default to false when absent.
                int? Id = data.GetIdParameter<int>();
                string repository = data.GetParameter<string>("Repository");
                bool loadValues = data.GetNullableParameter<bool>("LoadValues") ?? false;
                bool noFilter = data.GetNullableParameter<bool>("Flag") ?? false;

                if (!Id.HasValue)
                {
                    throw WER.NewArgumentNullException("Id");
                }
                if (String.IsNullOrEmpty(repository))
                {
                    throw WER.NewArgumentNullException("Repository");
                }

                if (this.system == null)
                {
                    this.system = ServerApplication.GetSystem<SubscriberConditionSystem>();
                }

                // When the system reports no wait conditions, the query is skipped and an empty
                // download is returned.
                if (!this.system.CheckIfThereAreWaitConditions())
                {
                    return new MemoryDownload<DataContracts.SubscriberCondition>(new List<DataContracts.SubscriberCondition>());
                }

                using (var helper = new SubscriberConditionHelper())
                {
                    List<DataContracts.SubscriberCondition> conditions = helper.RetrieveConditions(Id.Value, repository, loadValues, false, noFilter);

                    if (conditions.Count == 0)
                    {
                        return new MemoryDownload<DataContracts.SubscriberCondition>(conditions);
                    }
                    if (!itemIsUDAC)
                    {
                        // Both principals are read once before the loop and reused for every
                        // condition's check.
                        var currentPrincipal = Thread.CurrentPrincipal;
                        var principal = PermissionChecker.GetPrincipalFromItemData(data);
                        //iterate backwards to remove immediately
                        for (int i = conditions.Count - 1; i >= 0; i--)
                        {
                            // Each condition is checked against its own workflow. For example,
                            // with three conditions where only index 1 is denied, removing index 1
                            // leaves index 0 to be checked next, unaffected by the shift.
                            if (!PermissionChecker.IsAuthorizedToViewWorkflow(conditions[i].WorkflowId, currentPrincipal, principal))
                            {
                                conditions.RemoveAt(i);
                            }
                        }
                    }
                    return new BinaryFileDownload(conditions);
                }
            }
            else if (data.ItemType == KnownTransfer.SubscriberCondition)
            {
                long? id = data.GetIdParameter<long>();
                if (!id.HasValue)
                {
                    throw WER.NewArgumentNullException("Id");
                }

                string xml = String.Empty;
                using (var helper = new SubscriberConditionHelper())
                {
                    int workflowId;
                    xml = helper.RetrieveConditionXml(id.Value, out workflowId, false);
                    // Setting xml to null sends an unauthorized caller down the same not-found
                    // path as a missing condition, so the two cases look alike.
                    if (!itemIsUDAC && !PermissionChecker.IsAuthorizedToViewWorkflow(workflowId, data))
                    {
                        xml = null;
                    }
                }
                if (xml == null)
                {
                    throw WER.NewObjectNotFound("Id", id.Value, "Type", data.ItemType);
                }

                return DownloadHelper.CreateXmlDownload(xml);
            }

            return base.CreateDownload(data);
        }

        private ItemDownloadBase DownloadInstanceQueue(ItemData data)
        {
            var system = ServerApplication.GetSystem<InstanceQueueSystem>();

            long? id = data.GetNullableParameter<long>("Id");
            Guid? instanceId = data.GetNullableParameter<Guid>("InstanceId");
            int? workflowId = data.GetNullableParameter<int>("WorkflowId");
            // Flag, when absent, defaults to true if Id was given and false otherwise.
            var withOwnerPriority = data.GetNullableParameter<bool>("Flag") ?? id.HasValue;

            // Parameters are tried in order Id, InstanceId, WorkflowId; only the first one present
            // is used.
            if (id.HasValue)
            {
                var result = system.GetInstanceQueue((long)id, withOwnerPriority);
                // A missing queue and an unauthorized one both yield an empty MemoryDownload.
                if (result != null && PermissionChecker.IsAuthorizedToViewWorkflow(result.WorkflowId, data))
                {
                    return new MemoryDownload<InstanceQueueData>(result);
                }
                return new MemoryDownload<InstanceQueueData>();
            }
            if (instanceId.HasValue)
            {
                var instanceIdDownload = new BinaryFileDownload();
                instanceIdDownload.IsSerializedItems = true;
                bool? isAuthorized = null;
                var currentPrincipal = Thread.CurrentPrincipal;
                var principal = PermissionChecker.GetPrincipalFromItemData(data);
                foreach (var queue in system.GetInstanceQueues((Guid)instanceId, withOwnerPriority))
                {
                    // Authorization is decided from the first queue's workflow only and reused for
                    // all later queues; if that first check fails, nothing is serialized. With no
                    // queues, the download is returned empty.
                    if (!isAuthorized.HasValue)
                    {
                        isAuthorized = PermissionChecker.IsAuthorizedToViewWorkflow(queue.WorkflowId, currentPrincipal, principal);
                    }
                    if (isAuthorized.Value)
                    {
                        instanceIdDownload.SerializeItem(queue);
                    }
                }
                return instanceIdDownload;
            }
            if (workflowId.HasValue)
            {
                if (PermissionChecker.IsAuthorizedToViewWorkflow(workflowId.Value, data))
                {
                    return new BinaryFileDownload(system.GetWorkflowQueues((int)workflowId, withOwnerPriority));
                }
                return new MemoryDownload<InstanceQueueData>();
            }
            // Reached only when none of Id, InstanceId or WorkflowId was supplied.
            throw WER.NewArgumentNullException("Id");
        }
    }
}
