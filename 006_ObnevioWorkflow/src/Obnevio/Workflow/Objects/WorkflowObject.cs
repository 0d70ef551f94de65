using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>A workflow the workflow server keeps, published or as a template, as the server lists it (id, name, description, version).</summary>
    public abstract class WorkflowObject
    {
        internal WorkflowObject(WorkflowConnection connection, WorkflowInformation information)
        {
            this.Connection = connection;
            this.Information = information;
        }

        public WorkflowConnection Connection { get; }

        internal WorkflowInformation Information { get; }

        public int Id
        {
            get { return this.Information.WorkflowId; }
        }

        public string Name
        {
            get { return this.Information.Name; }
        }

        public string Description
        {
            get { return this.Information.Description; }
        }

        public int Version
        {
            get { return this.Information.Version; }
        }

        /// <summary>The workflow's file (its XML) as the server keeps it.</summary>
        public abstract StreamWrapper DownloadXml();
    }
}
