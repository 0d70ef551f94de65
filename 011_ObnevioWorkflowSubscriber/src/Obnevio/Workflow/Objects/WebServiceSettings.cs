using System.Linq;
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
            string found = this.connection.TransferItems<string>(item).FirstOrDefault();
            if (found == null && throwIfMissing)
            {
                throw WER.NewInvalidOperationException(662, new object[] { name });
            }
            return found == null ? null : new WebServiceReference(found);
        }
    }

    /// <summary>A web service of the server, by name.</summary>
    public class WebServiceReference
    {
        internal WebServiceReference(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}
