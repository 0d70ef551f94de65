using System;
using System.Collections.Generic;
using System.Globalization;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects.Instances;

namespace Obnevio.Workflow.Objects
{
    /// <summary>The server's tracking of workflow instances and the searches saved over it (<see cref="WorkflowDatabase.Tracking"/>).</summary>
    public class WorkflowTracking
    {
        private readonly WorkflowConnection connection;

        internal WorkflowTracking(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>The searches the user saved on the server (by account name).</summary>
        public List<SearchFilter> GetUserSearchFilters(string userName)
        {
            ItemData data = new ItemData(KnownTransfer.Filter);
            data.SetParameter("UserName", userName);
            return this.connection.TransferItems<FilterInfo>(data).ConvertAll(information => new SearchFilter(information));
        }

        /// <summary>A search to save (Create), with a new id and empty criteria.</summary>
        public SearchFilter ConstructNewSearchFilter()
        {
            return SearchFilter.CreateNew();
        }

        /// <summary>The saved search of the id, or null when the server has none.</summary>
        public SearchFilter GetSearchFilter(Guid filterId)
        {
            ItemData data = new ItemData(KnownTransfer.Filter);
            data.SetParameter(ParameterSet.IdParameter, filterId);
            List<Filter> found = this.connection.TransferItems<Filter>(data);
            return found.Count == 0 || found[0] == null ? null : new SearchFilter(found[0]);
        }

        /// <summary>
        /// The instances the server's tracking finds for the criteria (its FilterInstances search, in this
        /// user's time zone and culture); those the user may not see are left out.
        /// </summary>
        public List<WorkflowInstance> SearchInstances(SearchFilterOptions options)
        {
            OperationCommand command = new OperationCommand(KnownOperation.FilterInstances);
            command.SetParameter("Value", options.ToFilterOptions());
            command.SetParameter("TimeZone", TimeZoneInfo.Local.ToSerializedString());
            command.SetParameter("Culture", CultureInfo.CurrentCulture.LCID);
            OperationResult result = this.connection.ExecuteCommand(command);
            if (result == null || !result.PendingDownload.HasValue)
            {
                return new List<WorkflowInstance>();
            }
            return this.connection.TransferItems<FilterResult>(new ItemData { TransferId = result.PendingDownload.Value })
                .ConvertAll(found => new WorkflowInstance(found.InstanceData));
        }

        /// <summary>What the server's tracking recorded of the instance's activities, in the order they started.</summary>
        public List<WorkflowInstanceMessage> RetrieveInstanceMessages(Guid instanceId)
        {
            OperationCommand command = new OperationCommand(KnownOperation.RetrieveInstanceActivityMessages);
            command.SetParameter(ParameterSet.IdParameter, instanceId);
            OperationResult result = this.connection.ExecuteCommand(command);
            if (result == null || !result.PendingDownload.HasValue)
            {
                return new List<WorkflowInstanceMessage>();
            }
            return this.connection.TransferItems<ActivityDetail>(new ItemData { TransferId = result.PendingDownload.Value })
                .ConvertAll(detail => (WorkflowInstanceMessage)new WorkflowInstanceActivityStatusMessage(detail));
        }

        /// <summary>
        /// The instance as the server tracks it. One the server does not have (or does not show
        /// this user) is null, or with mustExist an error.
        /// </summary>
        public WorkflowInstance RetrieveWorkflowInstance(Guid instanceId, bool mustExist)
        {
            ItemData data = new ItemData(KnownTransfer.RetrieveWorkflowInstanceData);
            data.SetParameter(ParameterSet.IdParameter, instanceId);
            List<WorkflowInstanceData> found = this.connection.TransferItems<WorkflowInstanceData>(data);
            if (found.Count == 0 || found[0] == null)
            {
                if (mustExist)
                    throw WER.NewInvalidOperationException(WFErr.ObjectNotFound, KnownTransfer.RetrieveWorkflowInstanceData, instanceId);
                return null;
            }
            return new WorkflowInstance(found[0]);
        }
    }
}
