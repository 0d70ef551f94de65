using System;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Threading;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Subscriber.Runtime;
using Obnevio.Workflow.Subscriber.Runtime.Threads;
using Xunit;

namespace Obnevio.Workflow.Tests.Subscriber
{
    // The notification thread that the subscriber starts for a repository it monitors (one the licence covers), with
    // the repository version it takes by default (the .NET client, RepositoryAccess102), in a domain that reads the
    // repository folder (OBNEVIO_REPOSITORY_ROOT): an entry that another domain, as another process would, creates,
    // renames and moves reaches the starting-rule queue each time, and the parent-condition queue with the folder it was
    // created or renamed in, and with both folders of its move.
    public class NotificationThreadTests
    {
        static readonly ConnectionProfile Profile = new ConnectionProfile("notices", "localhost", "SubscriberNotices", "admin", "secret");

        public class OtherProcess : MarshalByRefObject
        {
            public void MakeFolders()
            {
                Server.Open("localhost").CreateRepository(Profile.Repository, "admin", "secret");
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

            /// <summary>The entries of three starting-rule items, the entries and folders of four parent-condition items,
            /// and the events counted.</summary>
            public string[] Queued()
            {
                try
                {
                    var queued = Enumerable.Range(0, 7).Select(i =>
                    {
                        try
                        {
                            using (Message message = (i < 3 ? context.MessageQueueMap.StartingRuleQueue : context.MessageQueueMap.ParentWaitConditionQueue).Receive(TimeSpan.FromSeconds(5)))
                            {
                                var item = new EvaluationItem(message);
                                item.Load();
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
                finally
                {
                    thread.Stop(5000);
                    context.MessageQueueMap.PurgeAll();
                }
            }
        }

        [Fact]
        public void EntryCreatedRenamedAndMovedInAnotherProcessReachesTheQueues()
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
                int id = other.CreateRenameAndMove();
                Assert.Equal(new[] { id + " ", id + " ", id + " ", id + " \\Inbox", id + " \\Inbox", id + " \\Archive", id + " \\Inbox",
                    "EntryCreated=1", "EntryMoved=1", "MetadataChanged=1" }, subscriber.Queued());
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", null);
                Directory.Delete(dir, true);
            }
        }
    }
}
