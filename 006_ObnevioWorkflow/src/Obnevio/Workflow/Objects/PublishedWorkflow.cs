using System;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Objects.Instances;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A workflow published on the workflow server, as the server lists it to a client
    /// (<see cref="WorkflowDatabase.GetPublishedWorkflows"/>).
    /// </summary>
    public class PublishedWorkflow
    {
        private readonly WorkflowConnection connection;
        private readonly WorkflowInformation information;

        internal PublishedWorkflow(WorkflowConnection connection, WorkflowInformation information)
        {
            this.connection = connection;
            this.information = information;
        }

        public int Id
        {
            get { return this.information.WorkflowId; }
        }

        public string Name
        {
            get { return this.information.Name; }
        }

        public string Description
        {
            get { return this.information.Description; }
        }

        public int Version
        {
            get { return this.information.Version; }
        }

        public DateTime LastUpdated
        {
            get { return this.information.LastUpdated; }
        }

        /// <summary>An instance as the server tracks it, over the connection that listed this workflow (see <see cref="WorkflowTracking.RetrieveWorkflowInstance"/>).</summary>
        public WorkflowInstance GetWorkflowInstance(Guid instanceId, bool mustExist)
        {
            return this.connection.Database.Tracking.RetrieveWorkflowInstance(instanceId, mustExist);
        }
    }
}
