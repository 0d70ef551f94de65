using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Messaging;
using System.ServiceModel;
using System.Threading;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;
using Obnevio.Workflow.Conditions.Proxies;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Subscriber.Runtime;
using Obnevio.Workflow.Subscriber.Runtime.Evaluators;
using Obnevio.Workflow.Subscriber.Runtime.Threads;
using Xunit;

namespace Obnevio.Workflow.Tests.Subscriber
{
    // The notification thread that the subscriber starts for a repository it monitors (one the licence covers), with
    // the repository version it takes by default (the .NET client, RepositoryAccess102), in a domain that reads the
    // repository folder (OBNEVIO_REPOSITORY_ROOT): an entry that another domain, as another process would, creates,
    // renames and moves reaches the starting-rule queue each time, and the parent-condition queue with the folder it was
    // created or renamed in, and with both folders of its move; a save of its template and field values reaches them once,
    // and a starting rule on a changed entry starts on it.
    public class NotificationThreadTests
    {
        static readonly ConnectionProfile Profile = new ConnectionProfile("notices", "localhost", "SubscriberNotices", "admin", "secret");

        public class OtherProcess : MarshalByRefObject
        {
            public void MakeFolders()
            {
                var repository = Server.Open("localhost").CreateRepository(Profile.Repository, "admin", "secret");
                repository.AddField("Customer", 1);
                repository.AddTemplate("Invoice", "Customer");
                repository.AddTag("Approved", false);
                using (LFConnection connection = LFConnection.OpenConnection(Profile.ToConnectionInfo(), LfsoVersion.RepositoryAccess102))
                {
                    LFDatabase db = connection.Repository;
                    LFEntryHelper.CreateFolder(db, db.RootFolder, "Inbox", false, true, null);
                    LFEntryHelper.CreateFolder(db, db.RootFolder, "Archive", false, true, null);
                }
            }

            public int CreateRenameAndMove()
            {
                using (LFConnection connection = LFConnection.OpenConnection(Profile.ToConnectionInfo(), LfsoVersion.RepositoryAccess102))
                {
                    LFDatabase db = connection.Repository;
                    var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                    doc.Create("Invoice", (ILFFolder)db.GetEntryByPath("\\Inbox"), null, false);
                    doc.Name = "Bill";
                    doc.Move((ILFFolder)db.GetEntryByPath("\\Archive"), false);
                    return doc.ID;
                }
            }

            public int CreateAndFill()
            {
                using (LFConnection connection = LFConnection.OpenConnection(Profile.ToConnectionInfo(), LfsoVersion.RepositoryAccess102))
                    return CreateInvoice(connection.Repository, "Fielded").ID;
            }

            /// <summary>\Inbox\Match: an Invoice of the customer Acme, tagged Approved; \Inbox\Plain: none of these.</summary>
            public int CreateMatchAndPlain()
            {
                using (LFConnection connection = LFConnection.OpenConnection(Profile.ToConnectionInfo(), LfsoVersion.RepositoryAccess102))
                {
                    LFDatabase db = connection.Repository;
                    ILFDocument match = CreateInvoice(db, "Match");
                    match.TagData.AddTag(db.GetTagByName("Approved"), "");
                    var plain = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                    plain.Create("Plain", (ILFFolder)db.GetEntryByPath("\\Inbox"), null, false);
                    return match.ID;
                }
            }

            /// <summary>A document of the name in \Inbox, saved as an Invoice of the customer Acme.</summary>
            static ILFDocument CreateInvoice(LFDatabase db, string name)
            {
                var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                doc.Create(name, (ILFFolder)db.GetEntryByPath("\\Inbox"), null, false);
                LFFieldData fields = doc.FieldData;
                fields.Template = db.GetTemplateByName("Invoice");
                fields.SetFieldValue("Customer", "Acme");
                fields.Update();
                return doc;
            }
        }

        public class SubscriberSide : MarshalByRefObject
        {
            RepositoryContext context;
            NotificationThread thread;

            public bool Listen()
            {
                string repositoryGuid = Guid.NewGuid().ToString();
                context = new RepositoryContext(Profile, repositoryGuid);
                context.MessageQueueMap = MessageQueueMap.CreateMessageQueues(".", Profile.Repository, repositoryGuid);
                thread = new NotificationThread(context, Profile, context.MessageQueueMap, new NotificationThreadOptions());
                thread.Start();
                // The thread has subscribed and waits for notifications.
                return context.LfsoVersion == LfsoVersion.RepositoryAccess102
                    && SpinWait.SpinUntil(() => thread.Tracker.Notifications.LastEventProcessed == -1, TimeSpan.FromSeconds(10));
            }

            /// <summary>The entries of <paramref name="starting"/> starting-rule items, each evaluated against the rules (by default
            /// one that starts on a changed entry in \Inbox; their creation service at <paramref name="address"/>), the entries and
            /// folders of <paramref name="parent"/> parent-condition items, and the events counted.</summary>
            public string[] Queued(int starting, int parent, string address = null, params WorkflowStartingRuleInfo[] rules)
            {
                var changed = new WorkflowStartingRuleInfo
                {
                    Name = "Changed", WorkflowId = 8, WorkflowName = "Review change", IsActive = true, TriggerOnEntry = true, CreationTrigger = CreationTriggers.MetadataChanged,
                    ConditionXml = "<Composite Conjunction=\"true\" Negated=\"false\"><Condition Operator=\"Equals\" Value=\"\\Inbox\" Type=\"Path\" /></Composite>",
                };
                try
                {
                    using (LFConnection connection = LFConnection.OpenConnection(Profile.ToConnectionInfo(), context.LfsoVersion))
                    using (var tracker = new SubscriberUsageTracker(true, Profile.Repository))
                    {
                        var queued = Enumerable.Range(0, starting + parent).Select(i =>
                        {
                            try
                            {
                                using (Message message = (i < starting ? context.MessageQueueMap.StartingRuleQueue : context.MessageQueueMap.ParentWaitConditionQueue).Receive(TimeSpan.FromSeconds(5)))
                                {
                                    var item = new EvaluationItem(message);
                                    item.Load();
                                    if (i < starting && address != null)
                                        new StartingRuleEvaluator(connection, Profile, item, (rules.Length == 0 ? new[] { changed } : rules).Select(rule => new ConditionStartingRule(rule, address)).ToList(), tracker) { TraceConditions = false }.Run();
                                    return item.EntryId + " " + item.ParentPath;
                                }
                            }
                            catch (MessageQueueException)
                            {
                                return "none";
                            }
                        }).ToList();
                        return queued.Concat(thread.Tracker.Notifications.Events.OrderBy(e => e.Key).Select(e => e.Key + "=" + e.Value)).ToArray();
                    }
                }
                finally
                {
                    thread.Stop(5000);
                    context.MessageQueueMap.PurgeAll();
                }
            }
        }

        /// <summary>Another domain, as another process would, makes the folders, the subscriber's domain listens, and the other
        /// makes its <paramref name="change"/> (the entry's id given back).</summary>
        static void Notified(Func<OtherProcess, int> change, Action<SubscriberSide, int> check)
        {
            string dir = Path.Combine(Path.GetTempPath(), "notices-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", dir);
            try
            {
                // The domains stay loaded, as in LicenceCheckTests.
                T In<T>(string name) => (T)AppDomain.CreateDomain(name, null, AppDomain.CurrentDomain.SetupInformation).CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
                var other = In<OtherProcess>("other process");
                other.MakeFolders();
                var subscriber = In<SubscriberSide>("subscriber");
                Assert.True(subscriber.Listen());
                check(subscriber, change(other));
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", null);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void EntryCreatedRenamedAndMovedInAnotherProcessReachesTheQueues()
        {
            Notified(other => other.CreateRenameAndMove(), (subscriber, id) =>
                Assert.Equal(new[] { id + " ", id + " ", id + " ", id + " \\Inbox", id + " \\Inbox", id + " \\Archive", id + " \\Inbox",
                    "EntryCreated=1", "EntryMoved=1", "MetadataChanged=1" }, subscriber.Queued(3, 4)));
        }

        [Fact]
        public void FieldsSavedInAnotherProcessStartTheRuleOnAChangedEntry()
        {
            string address = "http://localhost:19979/Workflow/CreationService";
            using (var queue = StartingRuleTests.CreationQueue.Open(address))
            {
                // The creation and the save each queue one starting-rule item and one parent-condition item for \Inbox.
                Notified(other => other.CreateAndFill(), (subscriber, id) =>
                    Assert.Equal(new[] { id + " ", id + " ", "none", id + " \\Inbox", id + " \\Inbox", "none", "EntryCreated=1", "MetadataChanged=1" },
                        subscriber.Queued(3, 3, address)));
                Assert.True(queue.Received.TryTake(out WorkflowCreationDetails started, TimeSpan.FromSeconds(10)));
                Assert.Equal("\\Inbox\\Fielded", started.Parameters["LfEntryPath"]);
                Assert.False(queue.Received.TryTake(out started, TimeSpan.FromSeconds(2)));
            }
        }

        /// <summary>A rule that starts on an entry's creation when its condition holds, made as the publishing wizard's editor makes it
        /// (<paramref name="set"/> sets the rest of the condition's values, as the editor's property grid does).</summary>
        static WorkflowStartingRuleInfo Rule(string name, Type kind, EntryConditionOperator op, string value, Action<ConditionEx> set = null)
        {
            var factory = new RuleFactory { IsCreationEvent = true };
            CompositeConditionEx root = factory.CreateRootCondition();
            ConditionEx condition = factory.CreateCondition(kind, factory.CreateBlankCondition());
            condition.Operator = op;
            condition.Value = value;
            set?.Invoke(condition);
            root.Add(condition);
            return new WorkflowStartingRuleInfo { Name = name, WorkflowId = 9, WorkflowName = name, IsActive = true, TriggerOnEntry = true,
                CreationTrigger = CreationTriggers.AddEntry, ConditionXml = ConditionSerializer.SaveCondition(root) };
        }

        // Rules on the creation of an entry in another process, made in the publishing wizard's editor: what the subscriber
        // reads of the entry decides which of them start on it.
        [Fact]
        public void TemplateFieldAndTagDecideTheRulesThatStartOnEntriesCreatedInAnotherProcess()
        {
            string address = "http://localhost:19605/Workflow/CreationService";
            using (var queue = StartingRuleTests.CreationQueue.Open(address))
            {
                // Match's creation and its save each queue one starting-rule item, Plain's creation one.
                Notified(other => other.CreateMatchAndPlain(), (subscriber, id) => subscriber.Queued(3, 0, address,
                    Rule("Invoice", typeof(EntryTemplateConditionProxy), EntryConditionOperator.Equals, "Invoice"),
                    Rule("Other", typeof(EntryTemplateConditionProxy), EntryConditionOperator.DoesNotEqual, "Invoice"),
                    Rule("Acme", typeof(EntryFieldConditionProxy), EntryConditionOperator.Equals, "Acme", field => ((EntryFieldConditionProxy)field).FieldName = "Customer"),
                    Rule("Approved", typeof(EntryTagConditionProxy), EntryConditionOperator.Equals, null, tag => ((EntryTagConditionProxy)tag).TagName = "Approved")));
                var started = new List<string>();
                while (queue.Received.TryTake(out WorkflowCreationDetails start, TimeSpan.FromSeconds(5)))
                    started.Add(start.RuleName + " " + start.Parameters["LfEntryPath"]);
                Assert.Equal(new[] { "Acme \\Inbox\\Match", "Approved \\Inbox\\Match", "Invoice \\Inbox\\Match", "Other \\Inbox\\Plain" }, started.OrderBy(start => start, StringComparer.Ordinal));
            }
        }
    }
}
