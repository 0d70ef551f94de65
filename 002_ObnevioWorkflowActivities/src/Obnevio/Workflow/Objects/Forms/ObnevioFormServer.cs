using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects.Forms
{
    /// <summary>A forms server that the workflow server knows as a web service.</summary>
    public class ObnevioFormServer
    {
        private readonly WorkflowConnection connection;
        private readonly WebServiceReference reference;

        public ObnevioFormServer(WorkflowConnection connection, WebServiceReference reference)
        {
            this.connection = connection;
            this.reference = reference;
        }

        /// <summary>The server's business processes, as the workflow server lists them from it.</summary>
        public IEnumerable<ObnevioFormBusinessProcess> GetAllBusinessProcesses()
        {
            ItemData item = new ItemData(KnownTransfer.FormListing);
            item.SetParameter(ParameterSet.IdParameter, this.reference.Id);
            return this.connection.TransferItems<ObnevioFormBusinessProcessData>(item)
                .Select(data => new ObnevioFormBusinessProcess(this.connection, data.ProcessId, data.ProcessName, this.reference)).ToList();
        }
    }
}
