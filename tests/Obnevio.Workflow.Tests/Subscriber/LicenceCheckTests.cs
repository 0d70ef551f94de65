using System;
using System.Linq;
using System.ServiceModel;
using Obnevio.Connection;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Subscriber;
using Obnevio.Workflow.Subscriber.Runtime;
using Obnevio.Workflow.Subscriber.Runtime.Commands;
using Obnevio.Workflow.Subscriber.Runtime.Threads;
using Xunit;

namespace Obnevio.Workflow.Tests.Subscriber
{
    // The subscriber monitors only the repositories that the workflow server's licence covers: of the
    // two repositories linked to it, it takes the profile of the licensed one only, and keeps monitoring it
    // with one set of threads when the server names it by another id.
    public class LicenceCheckTests
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        class WorkflowServer : IManageWorkflow, IWorkflowServerApi
        {
            /// <summary>What the server's ids of the repositories (their UniqueRepositoryId) start with, and the subscriber options it gives them.</summary>
            public string Key = "guid-", OptionsXml;
            // The linked profiles as the server keeps them: each refresh hands out the same password cipher.
            readonly string[] profileXml = Enumerable.Range(0, 3).Select(id => new ConnectionProfile("profile" + id, "localhost", "Repo" + id, "admin", "secret").ToXML()).ToArray();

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
                        download = new MemoryDownload<MonitoredRepositoryData>(new MonitoredRepositoryData { Server = "localhost", Repository = "Repo" + id, UniqueRepositoryId = Key + id, SubscriberOptionsXml = OptionsXml, IsLicensed = id == 2, LicenseStatus = id == 2 ? 1 : 0 });
                        break;
                    case KnownTransfer.ObnevioSubscriberProfile:
                        download = new MemoryDownload<string>(profileXml[id]);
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
            /// <summary>Runs <paramref name="run"/> while <paramref name="server"/> answers at <paramref name="address"/>.</summary>
            static T Hosted<T>(WorkflowServer server, string address, Func<WorkflowServerRegistration, T> run)
            {
                var registration = new WorkflowServerRegistration(address);
                var host = new ServiceHost(server);
                // One binding per endpoint: of two endpoints sharing an HTTP binding, Mono serves only the first.
                host.AddServiceEndpoint(typeof(IManageWorkflow), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, registration.ManagementAddress);
                host.AddServiceEndpoint(typeof(IWorkflowServerApi), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new Uri(registration.ManagementAddress, "Api"));
                host.Open();
                try
                {
                    return run(registration);
                }
                finally
                {
                    host.Close();
                }
            }

            public string[] MonitoredRepositories()
            {
                return Hosted(new WorkflowServer(), "localhost:18732", registration =>
                {
                    var command = new RetrieveMonitoredRepositoriesCommand();
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, ConnectionOptions.SubscriberApplicationName))
                    {
                        connection.Connect();
                        command.Run(connection, null);
                    }
                    return command.Profiles.Select(p => p.Key + "=" + p.Value.Repository).Concat(command.Options.Keys).ToArray();
                });
            }

            /// <summary>The subscriber's running notification threads, each with its repository and stall timeout, after the
            /// server, on the subscriber's next refresh, names the monitored repository by another id and gives it new options.</summary>
            public string[] NotificationThreadsAfterTheRepositorysIdChanged()
            {
                var server = new WorkflowServer { Key = Guid.NewGuid() + "-" };
                return Hosted(server, "localhost:18860", registration =>
                {
                    Server.Open("localhost").CreateRepository("Repo2", "admin", "secret");
                    ObnevioSubscriber82 subscriber = ObnevioSubscriber82.Instance;
                    WorkflowApplication.Default.Registration = registration;
                    ObnevioSubscriber82.Configuration.MonitoredRepositoryUpdateTime = 0;
                    var handler = new MonitoredRepositoryHandler();
                    try
                    {
                        // The subscriber's loop: one pass asks the server for the repositories, the next takes its answer.
                        handler.DoWork(subscriber);
                        handler.DoWork(subscriber);
                        server.Key = Guid.NewGuid() + "-";
                        server.OptionsXml = "<SubscriberRepositoryOptions><StallTimeoutInSeconds>120</StallTimeoutInSeconds></SubscriberRepositoryOptions>";
                        handler.DoWork(subscriber);
                        handler.DoWork(subscriber);
                        return ThreadBase.Threads.OfType<NotificationThread>().Where(t => t.IsRunning).Select(t => t.Profile.Repository + " " + t.Options.StallTimeout.TotalSeconds).ToArray();
                    }
                    finally
                    {
                        ObnevioSubscriber82.ShutdownAll();
                    }
                });
            }
        }

        // The domain stays loaded: unloading it under Mono's closing WCF listener threads crashes the run now and then.
        static IsolatedRun InDomain() => (IsolatedRun)AppDomain.CreateDomain("Subscriber", null, AppDomain.CurrentDomain.SetupInformation)
            .CreateInstanceAndUnwrap(typeof(IsolatedRun).Assembly.FullName, typeof(IsolatedRun).FullName);

        [Fact]
        public void UnlicensedRepositoryIsNotMonitored()
        {
            // The profile and options of the licensed repository only.
            Assert.Equal(new[] { "guid-2=Repo2", "guid-2" }, InDomain().MonitoredRepositories());
        }

        // The repository keeps its one notification thread, which takes the new options.
        [Fact]
        public void RepositoryNamedByAnotherIdKeepsItsOneWorkerAndTakesTheNewOptions()
        {
            Assert.Equal(new[] { "Repo2 120" }, InDomain().NotificationThreadsAfterTheRepositorysIdChanged());
        }
    }
}
