using System.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>The web services (service references) the server keeps.</summary>
    public class WebServiceSettings
    {
        private readonly WorkflowConnection connection;

        internal WebServiceSettings(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>The web service of that name; when the server has none, null or (throwIfMissing) an error.</summary>
        public WebServiceReference GetItem(string name, bool throwIfMissing = true)
        {
            var item = new ItemData(KnownTransfer.WebService);
            item.SetParameter(ParameterSet.NameParameter, name);
            ExternalObjectData found = this.connection.TransferItems<ExternalObjectData>(item).FirstOrDefault();
            if (found == null && throwIfMissing)
            {
                throw new WfsoObjectNotFoundException(WER.FormatErrorMessage(662, name));
            }
            return found == null ? null : new WebServiceReference(found.Name, found.Id) { Connection = this.connection };
        }
    }

    /// <summary>A web service of the server, by name and the server's id of it.</summary>
    public class WebServiceReference
    {
        internal WebServiceReference(string name, int id)
        {
            this.Name = name;
            this.Id = id;
        }

        public string Name { get; private set; }

        public int Id { get; private set; }

        /// <summary>The connection the web service is read through.</summary>
        public WorkflowConnection Connection { get; set; }
    }

    /// <summary>The server keeps no object of the name asked for.</summary>
    public class WfsoObjectNotFoundException : System.InvalidOperationException
    {
        public WfsoObjectNotFoundException(string message)
            : base(message)
        {
        }
    }
}
