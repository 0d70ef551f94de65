using System.IO;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A workflow template kept on the workflow server, which a new workflow starts from
    /// (<see cref="WorkflowDatabase.GetTemplateWorkflows"/>).
    /// </summary>
    public class TemplateWorkflow
    {
        private readonly WorkflowInformation information;
        private readonly WorkflowConnection connection;

        internal TemplateWorkflow(WorkflowConnection connection, WorkflowInformation information)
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

        /// <summary>The template's workflow file, fetched over a new connection to the server it was listed by.</summary>
        public StreamWrapper DownloadXml()
        {
            using (var download = new WorkflowConnection(this.connection.Application, this.connection.Server, this.connection.ApplicationName))
            {
                download.Connect();
                var data = new ItemData(KnownTransfer.TemplateXml);
                data.SetParameter(ParameterSet.IdParameter, this.Id);
                return new StreamWrapper(new MemoryStream(download.Transfer(data).Content, false));
            }
        }
    }
}
