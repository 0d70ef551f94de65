/*
 * Checks that a missed-notification body sent to one queue map's retry queue is received intact
 * through a second map opened for the same repository. Both maps are created from the same
 * machine, name and repository GUID, so they must reach the same retry queue. The body is built by
 * CreateBody and read back through the MissingNotification constructor that takes a Message.
 */
using System;
using System.Messaging;
using Obnevio.Workflow.Subscriber.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Subscriber
{
    public class MissedNotificationTests
    {
        [Fact]
        public void MissedNotificationQueuedForRetryIsReadBackFromTheRepositorysRetryQueue()
        {
            // A fresh GUID for each run keeps this test's queues apart from messages left by other
            // runs.
            string repositoryGuid = Guid.NewGuid().ToString();
            var missedAt = new DateTime(2026, 12, 14, 4, 0, 0, DateTimeKind.Utc);
            using (MessageQueueMap notificationSide = MessageQueueMap.CreateMessageQueues(".", "Repo", repositoryGuid, false))
            using (MessageQueueMap retrySide = MessageQueueMap.CreateMessageQueues(".", "Repo", repositoryGuid, false))
            {
                try
                {
                    notificationSide.RetryQueue.Send(MissingNotification.CreateBody(42, MissingNotificationFlags.SecondAttempt, missedAt), "42");

                    // Receive with a timeout throws if nothing arrives within five seconds, so a
                    // lost message fails the test instead of hanging it.
                    using (Message message = retrySide.RetryQueue.Receive(TimeSpan.FromSeconds(5)))
                    {
                        var missed = new MissingNotification(message);
                        Assert.Equal(42, missed.SequenceNumber);
                        Assert.True(missed.HasFlag(MissingNotificationFlags.SecondAttempt));
                        Assert.Equal(missedAt, missed.Timestamp);
                    }
                }
                finally
                {
                    // Purging in finally empties the queues even when an assertion fails, so no
                    // leftover message is received by a later run.
                    retrySide.PurgeAll();
                }
            }
        }
    }
}
