using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Messaging;
using System.ServiceModel;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Subscriber.Runtime;
using Obnevio.Workflow.Subscriber.Runtime.Evaluators;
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

        [Fact]
        public void EntryAddedUnderTheRulesFolderStartsItsWorkflowThroughTheCreationQueue()
        {
            var repository = Server.Open("localhost").CreateRepository("SubscriberRules", "admin", "secret");
            var profile = new ConnectionProfile("rules", "localhost", "SubscriberRules", "admin", "secret");
            string address = "http://localhost:18731/Workflow/CreationService";
            using (var queue = CreationQueue.Open(address))
            {
                var info = new WorkflowStartingRuleInfo
                {
                    Name = "Invoices", WorkflowId = 7, WorkflowName = "Approve invoice", IsActive = true, TriggerOnEntry = true,
                    CreationTrigger = CreationTriggers.AddEntry,
                    ConditionXml = "<Composite Conjunction=\"true\" Negated=\"false\"><Condition Operator=\"Equals\" Value=\"\\Inbox\" Type=\"Path\" /></Composite>",
                };
                var rules = new List<ConditionStartingRule> { new ConditionStartingRule(info, address) };

                using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
                using (var tracker = new SubscriberUsageTracker(true, "SubscriberRules"))
                {
                    LFDatabase db = connection.Repository;
                    foreach (string folderName in new[] { "Inbox", "Archive" })
                    {
                        ILFFolder folder = LFEntryHelper.CreateFolder(db, db.RootFolder, folderName, false, true, null);
                        var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                        doc.Create("Invoice", folder, null, false);
                        var item = new EvaluationItem(new Message(EvaluationItem.CreateMessageBody(repository.LastSequence, "SubscriberRules", doc.ID, LFEntryType.Document)));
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
    }
}
