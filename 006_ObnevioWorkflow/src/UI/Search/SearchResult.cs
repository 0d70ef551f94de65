using System;
using System.Collections.Generic;
using Obnevio.Workflow.Objects.Instances;

namespace Obnevio.Workflow.UI.Search
{
    /// <summary>One workflow instance that an instance search found.</summary>
    public class SearchResult
    {
        public SearchResult(WorkflowInstance instance)
        {
            this.WorkflowInstance = instance;
        }

        public WorkflowInstance WorkflowInstance { get; private set; }

        /// <summary>Reads the instance again from the server; one the server no longer shows stays as it was.</summary>
        public void Refresh()
        {
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                this.WorkflowInstance = connection.Database.Tracking.RetrieveWorkflowInstance(this.WorkflowInstance.InstanceId, false) ?? this.WorkflowInstance;
            }
        }
    }

    /// <summary>A view that lists the results of an instance search (the designer's results pane).</summary>
    public interface ISearchResults
    {
        IEnumerable<SearchResult> SelectedResults { get; }

        int SelectionCount { get; }

        /// <summary>Shows the results again as they are now.</summary>
        void Refresh();
    }

    /// <summary>A view that shows one workflow instance (the instance menu acts on it).</summary>
    public interface IContainWorkflowInstance
    {
        /// <summary>Whether the view holds an instance; the other members need one.</summary>
        bool IsValid { get; }

        Guid InstanceId { get; }

        string WorkflowType { get; }

        WorkflowInstanceStatus CurrentStatus { get; }

        /// <summary>Reads the instance again from the server and shows it.</summary>
        void RefreshInstance();
    }
}
