using System;
using System.ServiceModel;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Subscriber.Runtime.Commands;
using Xunit;

namespace Obnevio.Workflow.Tests.Subscriber
{
    // The subscriber monitors only the repositories that the workflow server's licence covers: of the
    // two repositories linked to it, it takes the profile of the licensed one only.
    public class LicenceCheckTests
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        class WorkflowServer : IManageWorkflow, IWorkflowServerApi
        {
            public ConnectionResults Connect(ConnectionOptions options) { return new ConnectionResults { SessionId = Guid.NewGuid(), ServerName = "localhost", ServerVersion = "10.4" }; }
            public void Disconnect() { }
            public void Ping() { }
            public OperationResult ExecuteCommand(OperationCommand data) { throw new NotSupportedException(); }

            public TransferData TransferDataFromServer(ItemData data)
            {
                ItemDownloadBase download;
                int id = data.ItemType == KnownTransfer.ServerOption || data.ItemType == KnownTransfer.ObnevioSubscriberLink ? 0 : data.GetParameter<int>(ParameterSet.IdParameter);
                switch (data.ItemType)
                {
                    case KnownTransfer.ObnevioSubscriberLink:
                        download = new MemoryDownload<ObnevioSubscriberLinkData>(new[] { new ObnevioSubscriberLinkData { Name = "localhost", ConnectionId = 1 }, new ObnevioSubscriberLinkData { Name = "localhost", ConnectionId = 2 } });
                        break;
                    case KnownTransfer.MonitoredRepository:
                        download = new MemoryDownload<MonitoredRepositoryData>(new MonitoredRepositoryData { Server = "localhost", Repository = "Repo" + id, UniqueRepositoryId = "guid-" + id, IsLicensed = id == 2, LicenseStatus = id == 2 ? 1 : 0 });
                        break;
                    case KnownTransfer.ObnevioSubscriberProfile:
                        download = new MemoryDownload<string>(new ConnectionProfile("profile" + id, "localhost", "Repo" + id, "admin", "secret").ToXML());
                        break;
                    default:
                        download = new MemoryDownload<bool>(false);
                        break;
                }
                return new TransferData { ItemType = data.ItemType, Content = download.GetContent() };
            }
        }

        [Fact]
        public void UnlicensedRepositoryIsNotMonitored()
        {
            var host = new ServiceHost(new WorkflowServer());
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
            var registration = new WorkflowServerRegistration("localhost:18732");
            host.AddServiceEndpoint(typeof(IManageWorkflow), binding, registration.ManagementAddress);
            host.AddServiceEndpoint(typeof(IWorkflowServerApi), binding, registration.ManagementAddress + "/Api");
            host.Open();
            try
            {
                using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, ConnectionOptions.SubscriberApplicationName))
                {
                    connection.Connect();
                    var command = new RetrieveMonitoredRepositoriesCommand();
                    command.Run(connection, null);

                    Assert.Equal(new[] { "guid-2" }, command.Profiles.Keys);
                    Assert.Equal("Repo2", command.Profiles["guid-2"].Repository);
                    Assert.False(command.Options.ContainsKey("guid-1"));
                }
            }
            finally
            {
                host.Close();
            }
        }
    }
}
