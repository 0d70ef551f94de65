using System;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A workflow published on the workflow server, as the server lists it to a client
    /// (<see cref="WorkflowDatabase.GetPublishedWorkflows"/>).
    /// </summary>
    public class PublishedWorkflow
    {
        private readonly WorkflowInformation information;

        internal PublishedWorkflow(WorkflowInformation information)
        {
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
    }
}
