using System;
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
    // the repository version it takes by default (the .NET client, RepositoryAccess102): it subscribes to all of
    // the repository, and an entry that another session moves reaches the repository's starting-rule queue.
    public class NotificationThreadTests
    {
        [Fact]
        public void EntryMovedInAnotherSessionReachesTheStartingRuleQueue()
        {
            Server.Open("localhost").CreateRepository("SubscriberNotices", "admin", "secret");
            var profile = new ConnectionProfile("notices", "localhost", "SubscriberNotices", "admin", "secret");
            string repositoryGuid = Guid.NewGuid().ToString();
            using (var context = new RepositoryContext(profile, repositoryGuid))
            {
                context.MessageQueueMap = MessageQueueMap.CreateMessageQueues(".", profile.Repository, repositoryGuid);
                Assert.Equal(LfsoVersion.RepositoryAccess102, context.LfsoVersion);
                using (var thread = new NotificationThread(context, profile, context.MessageQueueMap, new NotificationThreadOptions()))
                {
                    try
                    {
                        thread.Start();
                        // The thread has subscribed and waits for notifications.
                        Assert.True(SpinWait.SpinUntil(() => thread.Tracker.Notifications.LastEventProcessed == -1, TimeSpan.FromSeconds(10)));

                        int entryId;
                        using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.RepositoryAccess102))
                        {
                            LFDatabase db = connection.Repository;
                            ILFFolder inbox = LFEntryHelper.CreateFolder(db, db.RootFolder, "Inbox", false, true, null);
                            ILFFolder archive = LFEntryHelper.CreateFolder(db, db.RootFolder, "Archive", false, true, null);
                            var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                            doc.Create("Invoice", inbox, null, false);
                            entryId = doc.ID;
                            doc.Move(archive, false);
                        }

                        using (Message message = context.MessageQueueMap.StartingRuleQueue.Receive(TimeSpan.FromSeconds(10)))
                        {
                            var item = new EvaluationItem(message);
                            item.Load();
                            Assert.Equal(entryId, item.EntryId);
                            Assert.Equal("SubscriberNotices", item.Repository);
                        }
                    }
                    finally
                    {
                        thread.Stop(5000);
                        context.MessageQueueMap.PurgeAll();
                    }
                }
            }
        }
    }
}
