using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Messaging;
using System.ServiceModel;
using System.Threading;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Subscriber.Runtime;
using Obnevio.Workflow.Subscriber.Runtime.Evaluators;
using Obnevio.Workflow.Subscriber.Runtime.Threads;
using Xunit;

namespace Obnevio.Workflow.Tests.Subscriber
{
    // A repository notification goes through the subscriber's starting-rule evaluation: the rule's
    // condition is checked against the event's entry, and a satisfied rule sends its start to the
    // server's creation queue (here a creation service on localhost that keeps what it gets).
    public class StartingRuleTests
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        internal class CreationQueue : ICreationService, IDisposable
        {
            public readonly BlockingCollection<WorkflowCreationDetails> Received = new BlockingCollection<WorkflowCreationDetails>();
            private ServiceHost host;

            /// <summary>A creation queue that a creation service at the address fills until it is disposed.</summary>
            public static CreationQueue Open(string address)
            {
                var queue = new CreationQueue();
                queue.host = new ServiceHost(queue);
                queue.host.AddServiceEndpoint(typeof(ICreationService), new BasicHttpBinding(), address);
                queue.host.Open();
                return queue;
            }

            public void Dispose() { host.Close(); }
            public void CreateWorkflow(InstanceCreationData instanceCreationData) { }
            public void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails) { Received.Add(workflowCreationDetails); }
            public void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails, Guid instanceId) { Received.Add(workflowCreationDetails); }
        }

        /// <summary>The rule that starts "Approve invoice" on an entry added in \Inbox.</summary>
        static WorkflowStartingRuleInfo InboxRule() => new WorkflowStartingRuleInfo
        {
            Name = "Invoices", WorkflowId = 7, WorkflowName = "Approve invoice", IsActive = true, TriggerOnEntry = true,
            CreationTrigger = CreationTriggers.AddEntry,
            ConditionXml = "<Composite Conjunction=\"true\" Negated=\"false\"><Condition Operator=\"Equals\" Value=\"\\Inbox\" Type=\"Path\" /></Composite>",
        };

        /// <summary>A document "Invoice" created in a new folder of the name, and the notification of its creation that the notification thread queues.</summary>
        static Message Filed(LFDatabase db, Obnevio.RepositoryServer.Repository repository, string folderName)
        {
            ILFFolder folder = LFEntryHelper.CreateFolder(db, db.RootFolder, folderName, false, true, null);
            var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
            doc.Create("Invoice", folder, null, false);
            return new Message(EvaluationItem.CreateMessageBody(repository.LastSequence, repository.Name, doc.ID, LFEntryType.Document), MessageQueueMap.Formatter);
        }

        [Fact]
        public void EntryAddedUnderTheRulesFolderStartsItsWorkflowThroughTheCreationQueue()
        {
            var repository = Server.Open("localhost").CreateRepository("SubscriberRules", "admin", "secret");
            var profile = new ConnectionProfile("rules", "localhost", "SubscriberRules", "admin", "secret");
            string address = "http://localhost:18731/Workflow/CreationService";
            using (var queue = CreationQueue.Open(address))
            {
                var rules = new List<ConditionStartingRule> { new ConditionStartingRule(InboxRule(), address) };

                using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
                using (var tracker = new SubscriberUsageTracker(true, "SubscriberRules"))
                {
                    foreach (string folderName in new[] { "Inbox", "Archive" })
                    {
                        var item = new EvaluationItem(Filed(connection.Repository, repository, folderName));
                        item.Load();
                        new StartingRuleEvaluator(connection, profile, item, rules, tracker) { TraceConditions = false }.Run();
                        Assert.True(item.Processed);
                    }
                }

                Assert.True(queue.Received.TryTake(out WorkflowCreationDetails started, TimeSpan.FromSeconds(10)));
                Assert.Equal(7, started.WorkflowId);
                Assert.Equal("Invoices", started.RuleName);
                Assert.Equal("\\Inbox\\Invoice", started.Parameters["LfEntryPath"]);
                Assert.Equal("admin", started.Parameters["LfUser"]);
                // The entry filed under \Archive does not satisfy the rule: nothing else is started.
                Assert.False(queue.Received.TryTake(out started, TimeSpan.FromSeconds(2)));
            }
        }

        // The workflow server the subscriber reaches, on a machine of its own whose clock runs an hour behind the
        // subscriber's: it tells when its rules last changed, by its clock, and hands out its starting rules.
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        class RuleServer : IManageWorkflow, IWorkflowServerApi
        {
            public string CreationAddress;
            public readonly ManualResetEventSlim RulesRead = new ManualResetEventSlim();
            readonly List<WorkflowStartingRuleInfo> rules = new List<WorkflowStartingRuleInfo>();
            DateTime rulesLastModified = DateTime.UtcNow.AddHours(-1);

            /// <summary>A workflow published with its rule: the rules changed now, by the server's clock.</summary>
            public void Publish(WorkflowStartingRuleInfo rule)
            {
                lock (rules)
                {
                    rules.Add(rule);
                    rulesLastModified = DateTime.UtcNow.AddHours(-1);
                }
            }

            public ConnectionResults Connect(ConnectionOptions options) { return new ConnectionResults { SessionId = Guid.NewGuid(), ServerName = "localhost", ServerVersion = "10.4", CreationQueueAddress = CreationAddress }; }
            public void Disconnect() { }
            public void Ping() { }
            public OperationResult ExecuteCommand(OperationCommand data) { throw new NotSupportedException(); }

            public TransferData TransferDataFromServer(ItemData data)
            {
                ItemDownloadBase download;
                lock (rules)
                {
                    if (data.ItemType == KnownTransfer.PublishingStats)
                        download = new MemoryDownload<DateTime>(rulesLastModified);
                    else if (data.ItemType == KnownTransfer.SubscriberRules)
                        download = new MemoryDownload<WorkflowStartingRuleInfo>(rules);
                    else
                        download = new MemoryDownload<bool>(false);
                }
                if (data.ItemType == KnownTransfer.SubscriberRules)
                    RulesRead.Set();
                return new TransferData { ItemType = data.ItemType, Content = download.GetContent() };
            }
        }

        // The subscriber's starting-rule manager thread of a repository, in a domain of its own (the subscriber's
        // connection to its server is one per process), with the server and the creation queue.
        public class SubscriberRun : MarshalByRefObject
        {
            /// <summary>
            /// The rule name of the start that an entry added in \Inbox gets, the rule published once the thread had
            /// loaded the server's rules; null for none.
            /// </summary>
            public string StartAfterPublish()
            {
                string name = "Published" + Guid.NewGuid().ToString("N"), repositoryGuid = Guid.NewGuid().ToString();
                var repository = Server.Open("localhost").CreateRepository(name, "admin", "secret");
                var context = new RepositoryContext(new ConnectionProfile(name, "localhost", name, "admin", "secret"), repositoryGuid);
                context.MessageQueueMap = MessageQueueMap.CreateMessageQueues(".", name, repositoryGuid);
                var registration = new WorkflowServerRegistration("localhost:18820");
                WorkflowApplication.Default.Registration = registration;
                var server = new RuleServer { CreationAddress = "http://localhost:18821/Workflow/CreationService" };
                var host = new ServiceHost(server);
                host.AddServiceEndpoint(typeof(IManageWorkflow), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, registration.ManagementAddress);
                host.AddServiceEndpoint(typeof(IWorkflowServerApi), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new Uri(registration.ManagementAddress, "Api"));
                host.Open();
                var thread = new StartingRuleManagerThread(context, 1, context.MessageQueueMap);
                try
                {
                    using (var queue = CreationQueue.Open(server.CreationAddress))
                    {
                        thread.Start();
                        if (!server.RulesRead.Wait(TimeSpan.FromSeconds(30)))
                            return "no rules read";
                        server.Publish(InboxRule());
                        // The thread's refresh (every 30 seconds) reads the rules again.
                        if (!SpinWait.SpinUntil(() => thread.CloneLatestStartingRules()?.Count == 1, TimeSpan.FromSeconds(60)))
                            return "not refreshed";
                        using (LFConnection connection = LFConnection.OpenConnection(context.Profile.ToConnectionInfo(), context.LfsoVersion))
                            context.MessageQueueMap.StartingRuleQueue.Send(Filed(connection.Repository, repository, "Inbox"));
                        return queue.Received.TryTake(out WorkflowCreationDetails started, TimeSpan.FromSeconds(20)) ? started.RuleName : null;
                    }
                }
                finally
                {
                    thread.Dispose();
                    host.Close();
                    context.MessageQueueMap.PurgeAll();
                }
            }
        }

        // A workflow published while the subscriber runs starts on the entries its rule takes, though the
        // server's clock runs behind the subscriber's.
        [Fact]
        public void RulePublishedWhileTheSubscriberRunsStartsItsWorkflow()
        {
            // The domain stays loaded, as in LicenceCheckTests.
            AppDomain domain = AppDomain.CreateDomain("Subscriber rules", null, AppDomain.CurrentDomain.SetupInformation);
            var run = (SubscriberRun)domain.CreateInstanceAndUnwrap(typeof(SubscriberRun).Assembly.FullName, typeof(SubscriberRun).FullName);
            Assert.Equal("Invoices", run.StartAfterPublish());
        }
    }
}
