using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects.Instances
{
    /// <summary>An instance's state as the server tracks it (the values of its WorkflowStatusProxy).</summary>
    public enum WorkflowInstanceStatus
    {
        Running = WorkflowStatusProxy.Running,
        Idle = WorkflowStatusProxy.Idle,
        Suspended = WorkflowStatusProxy.Suspended,
        Completed = WorkflowStatusProxy.Completed,
        Terminated = WorkflowStatusProxy.Terminated,
    }

    /// <summary>A workflow instance as the server's tracking shows it (<see cref="WorkflowTracking.RetrieveWorkflowInstance"/>).</summary>
    public class WorkflowInstance
    {
        private readonly WorkflowInstanceData data;

        internal WorkflowInstance(WorkflowInstanceData data)
        {
            this.data = data;
        }

        public Guid InstanceId
        {
            get { return this.data.InstanceId; }
        }

        public string WorkflowName
        {
            get { return this.data.WorkflowName; }
        }

        /// <summary>The published workflow the instance runs.</summary>
        public int WorkflowId
        {
            get { return this.data.WorkflowId; }
        }

        /// <summary>The version of the workflow the instance runs.</summary>
        public int Version
        {
            get { return this.data.Version; }
        }

        /// <summary>
        /// The entry the instance started on (an empty entry when it started on none); the tracking
        /// gives its folder's path and its name apart.
        /// </summary>
        public StartingEntry StartingEntry
        {
            get
            {
                string path = this.data.StartingEntryPath ?? string.Empty;
                string fullPath = path.EndsWith(@"\") ? path + this.data.StartingEntryName : path + @"\" + this.data.StartingEntryName;
                return new StartingEntry(this.data.StartingEntryId, fullPath, this.data.StartingEntryGuid, this.data.StartingEntryRepository, this.data.StartingEntryServer);
            }
        }

        public WorkflowInstanceStatus Status
        {
            get { return (WorkflowInstanceStatus)this.data.InstanceStatus; }
        }
    }
}
