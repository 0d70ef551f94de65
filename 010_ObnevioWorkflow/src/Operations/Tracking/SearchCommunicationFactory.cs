/*
 * Serves the tracking and search side of the service. CanCreateDownload and CanCreateOperation
 * tell the caller which transfer and operation kinds this factory handles, and CreateDownload and
 * CreateOperation build the matching handler. Operations map one-to-one onto operation classes.
 * Downloads are built here: they read request parameters from ItemData, query SearchQuery, the
 * filter provider or the workflow database, and drop anything the caller may not view before
 * wrapping the result as a binary or memory download. Permission checks use both the thread
 * principal and a principal taken from the request.
 */
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel.DataContracts;
using System.Collections.Generic;
using System.Security.Principal;
using System;
using Obnevio.Workflow.ComponentModel;
using System.Threading;
using Obnevio.Workflow.Database;
namespace Obnevio.Workflow.Operations.Tracking
{
    class SearchCommunicationFactory : CommunicationServiceFactory
    {
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            // Only these five transfer kinds are claimed here; CreateDownload hands any other kind
            // to the base class.
            switch (transferType)
            {
                case KnownTransfer.RetrieveWorkflowInstanceData:
                case KnownTransfer.BinaryPastWorkflowNames:
                case KnownTransfer.RetrieveWorkflowInputParameters:
                case KnownTransfer.RetrieveWorkflowOutputParameters:
                case KnownTransfer.Filter:
                    return true;
                default:
                    return false;
            }
        }
        public override bool CanCreateOperation(KnownOperation operation)
        {
            // Each operation listed here needs a case in CreateOperation, which throws
            // NotSupportedException for anything else. Unlisted operations are answered by the
            // base class.
            switch (operation)
            {
                case KnownOperation.ExecuteTrackingQuery:
                case KnownOperation.CloseTrackingQuery:
                case KnownOperation.GetTrackingQueryResult:
                case KnownOperation.OpenTrackingQuery:
                case KnownOperation.SaveFilter:
                case KnownOperation.FilterInstances:
                case KnownOperation.DeleteFilter:
                case KnownOperation.RetrieveActivityReportData:
                case KnownOperation.RetrieveReportData:
                case KnownOperation.TrackingData:
                case KnownOperation.RetrieveInstanceActivityMessages:
                case KnownOperation.RetrieveInstanceMessages:
                    return true;
                default:
                    return base.CanCreateOperation(operation);
            }
        }
        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            // Each call returns a new operation object, so no operation instance is shared between
            // requests.
            switch (data.Operation)
            {
                case KnownOperation.SaveFilter:
                    return new SaveSearchFilterOperation();
                case KnownOperation.DeleteFilter:
                    return new DeleteSearchFilterOperation();
                case KnownOperation.FilterInstances:
                    return new FilterInstancesOperation();
                case KnownOperation.ExecuteTrackingQuery:
                    return new ExecuteTrackingQueryOperation();
                case KnownOperation.CloseTrackingQuery:
                    return new CloseTrackingQueryOperation();
                case KnownOperation.GetTrackingQueryResult:
                    return new GetTrackingQueryResultOperation();
                case KnownOperation.OpenTrackingQuery:
                    return new OpenTrackingQueryOperation();
                case KnownOperation.TrackingData:
                    return new TrackingDataOperation();
                case KnownOperation.RetrieveActivityReportData:
                    return new ActivityReportOperation();
                case KnownOperation.RetrieveReportData:
                    return new RetrieveReportDataOperation();
                case KnownOperation.RetrieveInstanceMessages:
                    return new RetrieveInstanceMessagesOperation();
                case KnownOperation.RetrieveInstanceActivityMessages:
                    return new RetrieveInstanceActivityMessagesOperation();
                default:
                    throw new NotSupportedException();
            }
        }
        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            // Instance data and filters take an optional Id parameter, and their handlers decide
            // what a missing Id means.
            if (data.ItemType == KnownTransfer.RetrieveWorkflowInstanceData)
            {
                Guid? id = data.GetIdParameter<Guid>();
                return RetrieveWorkflowInstanceData(data, id);
            }
            else if (data.ItemType == KnownTransfer.BinaryPastWorkflowNames)
            {
                return RetrievePastWorkflowNames(data);
            }
            else if (data.ItemType == KnownTransfer.RetrieveWorkflowInputParameters)
            {
                return RetrieveInputParameters(data);
            }
            else if (data.ItemType == KnownTransfer.RetrieveWorkflowOutputParameters)
            {
                return RetrieveOutputParameters(data);
            }
            else if (data.ItemType == KnownTransfer.Filter)
            {
                Guid? id = data.GetIdParameter<Guid>();
                return RetrieveSearchFilter(data, id);
            }
            return base.CreateDownload(data);
        }

        /// <summary>
        /// Returns a workflow instance's input parameters. An empty or missing parameter document
        /// and a caller not allowed to view the owning workflow both yield the same empty list, so
        /// the two cases look alike to the caller.
        /// </summary>
        private ItemDownloadBase RetrieveInputParameters(ItemData data)
        {
            Guid? instanceId = data.GetNullableParameter<Guid>("InstanceId");
            // A missing InstanceId fails the request before any query runs.
            if (!instanceId.HasValue)
                throw WER.NewArgumentNullException("InstanceId");
            // Flag defaults to false when absent and is passed to the query unchanged.
            bool flag = data.GetNullableParameter<bool>("Flag") ?? false;
            using (SearchQuery query = new SearchQuery())
            {
                int workflowId;
                List<ServerDataItem> items = new List<ServerDataItem>();
                // true selects input parameters; the output variant passes false. workflowId comes
                // back so the view check can run against the owning workflow.
                string parameters = query.GetInstanceParameters(instanceId.Value, true, flag, out workflowId);
                if (!string.IsNullOrEmpty(parameters) && PermissionChecker.IsAuthorizedToViewWorkflow(workflowId, data))
                {
                    WorkflowUserParameters.ParseXmlDocumentForDownload(parameters, items);
                }
                return new BinaryFileDownload(items);
            }

        }
        /// <summary>
        /// Works the same way as RetrieveInputParameters, except that it asks the query for output
        /// parameters.
        /// </summary>
        private ItemDownloadBase RetrieveOutputParameters(ItemData data)
        {
            Guid? instanceId = data.GetNullableParameter<Guid>("InstanceId");
            if (!instanceId.HasValue)
                throw WER.NewArgumentNullException("InstanceId");
            bool flag = data.GetNullableParameter<bool>("Flag") ?? false;
            using (SearchQuery query = new SearchQuery())
            {
                int workflowId;
                List<ServerDataItem> items = new List<ServerDataItem>();
                string parameters = query.GetInstanceParameters(instanceId.Value, false, flag, out workflowId);
                if (!string.IsNullOrEmpty(parameters) && PermissionChecker.IsAuthorizedToViewWorkflow(workflowId, data))
                {
                    WorkflowUserParameters.ParseXmlDocumentForDownload(parameters, items);
                }
                return new BinaryFileDownload(items);
            }
        }

        /// <summary>
        /// Id takes priority: with an Id a single Filter is returned. Otherwise a non-empty
        /// UserName lists that user's FilterInfo entries, and with neither every FilterInfo entry
        /// is listed.
        /// </summary>
        private ItemDownloadBase RetrieveSearchFilter(ItemData data, Guid? id)
        {
            var userName = data.GetParameter<string>("UserName");
            ItemDownloadBase result;
            if (id.HasValue)
            {
                using (SearchFilterProvider provider = new SearchFilterProvider())
                {
                    result = new Obnevio.Workflow.Connection.MemoryDownload<Filter>(provider.GetFilter(id.Value));
                }
            }
            else if (!string.IsNullOrEmpty(userName))
            {
                using (SearchFilterProvider provider = new SearchFilterProvider())
                {
                    // The trustee built from the name supplies both the id and the name the
                    // provider filters on.
                    var trustee = Obnevio.Workflow.Runtime.WcfTrusteeInformation.CreateUser(userName);
                    result = new Obnevio.Workflow.Connection.MemoryDownload<FilterInfo>(provider.GetFilters(trustee.UserId, trustee.UserName));
                }
            }
            else
            {
                using (SearchFilterProvider provider = new SearchFilterProvider())
                {
                    result = new Obnevio.Workflow.Connection.MemoryDownload<FilterInfo>(provider.GetFilters());
                }
            }
            return result;
        }

        /// <summary>
        /// Value chooses the shape. 'children' (any case) returns full child instance records with
        /// view URLs. 'ChildrenShort' returns only the instance id and rule name for each child.
        /// Anything else, including null, returns the single instance for Id.
        /// </summary>
        private ItemDownloadBase RetrieveWorkflowInstanceData(ItemData data, Guid? id)
        {
            // A missing Id fails every shape, including the child listings.
            if (id == null)
                throw WER.NewArgumentNullException("Id");
            string value = data.GetParameter<string>("Value");
            if (string.Equals(value, "children", StringComparison.OrdinalIgnoreCase))
            {
                using (SearchQuery query = new SearchQuery())
                {
                    List<WorkflowInstanceData> items = new List<WorkflowInstanceData>(query.RetrieveChildrenInstanceData(id.Value));
                    // Both principals are read once and reused for every child in the loop.
                    IPrincipal currentPrincipal = Thread.CurrentPrincipal;
                    IPrincipal principalFromItemData = PermissionChecker.GetPrincipalFromItemData(data);
                    // Walking backwards lets RemoveAt drop children the caller cannot view without
                    // skipping the element that shifts into the freed index.
                    for (int i = items.Count - 1; i >= 0; i--)
                    {
                        if (!PermissionChecker.IsAuthorizedToViewWorkflow(items[i].WorkflowId, currentPrincipal, principalFromItemData))
                        {
                            items.RemoveAt(i);
                            continue;
                        }
                        WorkflowInstanceData data2 = items[i];
                        data2.WorkflowViewUrl = ServerApplication.GetUrlToInstance(data2.WorkflowName, data2.InstanceId);
                        // Only records with flag 2 set also get the normal and fullscreen BP view
                        // URLs.
                        if (data2.HasFlag(2L))
                        {
                            data2.BPViewUrl = ServerApplication.GetUrlToBPInstance(data2.WorkflowName, data2.InstanceId, false);
                            data2.FullscreenBPViewUrl = ServerApplication.GetUrlToBPInstance(data2.WorkflowName, data2.InstanceId, true);
                        }
                    }
                    return new BinaryFileDownload(items);
                }
            }
            if (string.Equals(value, "ChildrenShort", StringComparison.OrdinalIgnoreCase))
            {
                using (SearchQuery query2 = new SearchQuery())
                {
                    List<WorkflowInstanceData> list2 = new List<WorkflowInstanceData>(query2.RetrieveChildrenInstanceData(id.Value));
                    List<ShortWorkflowInstanceData> items = new List<ShortWorkflowInstanceData>();
                    IPrincipal currentPrincipal = Thread.CurrentPrincipal;
                    IPrincipal principalFromItemData = PermissionChecker.GetPrincipalFromItemData(data);
                    // Iterating from the end and appending puts the short list in reverse of the
                    // query's order; for example, children A, B, C yield C, B, A.
                    for (int j = list2.Count - 1; j >= 0; j--)
                    {
                        WorkflowInstanceData data3 = list2[j];
                        if (PermissionChecker.IsAuthorizedToViewWorkflow(data3.WorkflowId, currentPrincipal, principalFromItemData))
                        {
                            items.Add(new ShortWorkflowInstanceData { InstanceId = data3.InstanceId, WorkflowRuleName = data3.WorkflowRuleName });
                        }
                    }
                    return new BinaryFileDownload(items);
                }
            }
            using (SearchQuery query3 = new SearchQuery())
            {
                WorkflowInstanceData outgoingData = query3.RetrieveInstanceData(id.Value);
                // An instance the caller may not view is returned as a null payload rather than an
                // error, the same as an instance that was not found.
                if (outgoingData != null && data != null && !PermissionChecker.IsAuthorizedToViewWorkflow(outgoingData.WorkflowId, data))
                {
                    outgoingData = null;
                }
                return new MemoryDownload<WorkflowInstanceData>(outgoingData);
            }
        }

        /// <summary>
        /// Lists past workflow names and keeps only those the caller may view, resolving each name
        /// to a workflow id for the check.
        /// </summary>
        private ItemDownloadBase RetrievePastWorkflowNames(ItemData data)
        {
            // Unlike the parameter downloads, Flag defaults to true here.
            bool flag = data.GetNullableParameter<bool>("Flag") ?? true;
            var list = new List<string>(WorkflowDbHelper.Instance.RetrievePastWorkflowNames(flag));
            var currentPri = Thread.CurrentPrincipal;
            var requestedPri = PermissionChecker.GetPrincipalFromItemData(data);
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (!PermissionChecker.IsAuthorizedToViewWorkflow(ServerApplication.Instance.GetWorkflowId(list[i]), currentPri, requestedPri))
                {
                    list.RemoveAt(i);
                }
            }
            return new Obnevio.Workflow.Connection.MemoryDownload<string>(list);
        }
    }
}
