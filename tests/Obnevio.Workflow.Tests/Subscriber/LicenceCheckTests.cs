using System;
using System.Linq;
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

        // Runs server and subscriber side in a domain of their own, apart from the other tests' WCF hosts and
        // statics. (It was first for Mono's net.tcp channels, which left a completed TransactionScope on their
        // threads; the test now runs over HTTP.)
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] MonitoredRepositories()
            {
                var registration = new WorkflowServerRegistration("localhost:18732");
                var host = new ServiceHost(new WorkflowServer());
                // One binding per endpoint: of two endpoints sharing an HTTP binding, Mono serves only the first.
                host.AddServiceEndpoint(typeof(IManageWorkflow), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, registration.ManagementAddress);
                host.AddServiceEndpoint(typeof(IWorkflowServerApi), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new Uri(registration.ManagementAddress, "Api"));
                host.Open();
                try
                {
                    var command = new RetrieveMonitoredRepositoriesCommand();
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, ConnectionOptions.SubscriberApplicationName))
                    {
                        connection.Connect();
                        command.Run(connection, null);
                    }
                    return command.Profiles.Select(p => p.Key + "=" + p.Value.Repository).Concat(command.Options.Keys).ToArray();
                }
                finally
                {
                    host.Close();
                }
            }
        }

        [Fact]
        public void UnlicensedRepositoryIsNotMonitored()
        {
            // The domain stays loaded: unloading it under Mono's closing WCF listener threads crashes the run now and then.
            AppDomain domain = AppDomain.CreateDomain("Subscriber", null, AppDomain.CurrentDomain.SetupInformation);
            var run = (IsolatedRun)domain.CreateInstanceAndUnwrap(typeof(IsolatedRun).Assembly.FullName, typeof(IsolatedRun).FullName);
            // The profile and options of the licensed repository only.
            Assert.Equal(new[] { "guid-2=Repo2", "guid-2" }, run.MonitoredRepositories());
        }
    }
}
