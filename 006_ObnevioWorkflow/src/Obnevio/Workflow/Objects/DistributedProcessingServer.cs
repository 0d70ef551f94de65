using System.Net.Sockets;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Objects
{
    /// <summary>A distributed-processing server of the workflow server as the designer reaches it: its job endpoint.</summary>
    public class DistributedProcessingServer
    {
        public DistributedProcessingServer(string name, DistributedProcessingServerProperties properties)
        {
            this.Name = name;
            this.Properties = properties;
        }

        public string Name { get; private set; }

        public DistributedProcessingServerProperties Properties { get; private set; }

        /// <summary>Opens (and closes) a connection to the server's endpoint; throws when it cannot be reached.</summary>
        public void TestConnection()
        {
            using (TcpClient client = new TcpClient())
                client.Connect(this.Properties.Host, this.Properties.Port);
        }
    }
}
