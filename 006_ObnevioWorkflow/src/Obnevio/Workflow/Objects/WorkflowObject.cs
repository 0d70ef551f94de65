using System.Collections.Generic;
using System.IO;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>A workflow the workflow server keeps, published or as a template, as the server lists it (id, name, description, version).</summary>
    public abstract class WorkflowObject
    {
        internal WorkflowObject(WorkflowConnection connection, WorkflowInformation information)
        {
            this.connection = connection;
            this.Information = information;
        }

        private readonly WorkflowConnection connection;

        /// <summary>
        /// The connection the object was listed over, connected again when it has been closed since: the designer keeps
        /// the objects (a published workflow, its rules and options) after the connection that listed them is disposed.
        /// </summary>
        public WorkflowConnection Connection
        {
            get
            {
                if (!this.connection.IsConnected)
                    this.connection.Connect();
                return this.connection;
            }
        }

        internal WorkflowInformation Information { get; private set; }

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
    
        /// <summary>
        /// Publishes the workflow file in the stream to the server: over this workflow when the server has it, else as a
        /// new one (the server takes the name from the file). Afterwards the object is the server's new version.
        /// </summary>
        public void Create(Obnevio.Serialization.TempFileStream source)
        {
            bool isTemplate = this is TemplateWorkflow;
            var command = new OperationCommand(KnownOperation.PublishDefinition);
            if (this.Id > 0)
                command.SetParameter(ParameterSet.IdParameter, this.Id);
            command.SetParameter("IsTemplate", isTemplate);
            source.Position = 0;
            var content = new MemoryStream();
            source.CopyTo(content);
            var uploads = new Dictionary<string, BinaryFileUpload>
            {
                { "Source", new BinaryFileUpload { FileName = Path.GetFileName(source.FilePath), Content = content.ToArray() } }
            };
            int id = ((WorkflowPublishResults)this.Connection.ExecuteCommand(command, uploads).Value).WorkflowId;

            List<WorkflowInformation> listed = this.Connection.TransferItems<WorkflowInformation>(new ItemData(isTemplate ? KnownTransfer.Template : KnownTransfer.Workflow));
            this.Information = listed.Find(information => information.WorkflowId == id) ?? new WorkflowInformation { WorkflowId = id };
        }

        /// <summary>The workflow's file (its XML) as the server keeps it.</summary>
        public abstract StreamWrapper DownloadXml();
    }
}
