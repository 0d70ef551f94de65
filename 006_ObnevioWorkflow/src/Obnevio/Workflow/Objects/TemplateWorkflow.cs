using System.IO;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A workflow template kept on the workflow server, which a new workflow starts from
    /// (<see cref="WorkflowDatabase.GetTemplateWorkflows"/>).
    /// </summary>
    public class TemplateWorkflow : WorkflowObject
    {
        internal TemplateWorkflow(WorkflowConnection connection, WorkflowInformation information)
            : base(connection, information)
        {
        }

        /// <summary>The template's workflow file, fetched over a new connection to the server it was listed by.</summary>
        public override StreamWrapper DownloadXml()
        {
            using (var download = new WorkflowConnection(this.Connection.Application, this.Connection.Server, this.Connection.ApplicationName))
            {
                download.Connect();
                var data = new ItemData(KnownTransfer.TemplateXml);
                data.SetParameter(ParameterSet.IdParameter, this.Id);
                return new StreamWrapper(new MemoryStream(download.Transfer(data).Content, false));
            }
        }
    }
}
