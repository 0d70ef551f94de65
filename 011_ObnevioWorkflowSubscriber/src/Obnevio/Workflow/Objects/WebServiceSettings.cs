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
            return found == null ? null : new WebServiceReference(found.Name, found.Id) { Connection = this.connection, Value = found.Value };
        }

        /// <summary>Has the server reach the service with these settings; an error when it does not answer.</summary>
        public void TestServiceReference(Options.WebServiceOptions options)
        {
            // Only SharePoint references are tested from the client (CreateSharePointListItemActivityValidator).
            var command = new OperationCommand(KnownOperation.SharePointTestServer);
            command.SetParameter("Value", options.Value);
            this.connection.ExecuteCommand(command);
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

        /// <summary>The service's settings as the server keeps them (WebServiceProperties XML).</summary>
        internal string Value { get; set; }

        public Options.WebServiceOptions GetWebServiceOptions()
        {
            return new Options.WebServiceOptions { Value = this.Value };
        }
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
