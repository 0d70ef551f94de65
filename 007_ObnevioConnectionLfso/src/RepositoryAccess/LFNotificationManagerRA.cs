using System;
using Obnevio.Workflow;
using Obnevio.RepositoryAccess.Activity;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Wraps a repository notification manager and maps the product's subscription types onto it.
    /// </summary>
    internal class LFNotificationManagerRA : LFNotificationManager
    {
        internal LFNotificationManagerRA(NotificationManager manager, LFConnection connection)
            : base(manager, connection) { }

        private NotificationManager Manager
        {
            get { return (NotificationManager)this.BackingObject; }
        }

        /// <summary>
        /// This method initiates the connection to notifications
        /// </summary>
        public override void Connect()
        {
            this.Manager.Connect();
        }

        /// <summary>
        /// This method disconnects the notification stream.
        /// </summary>
        public override void Disconnect()
        {
            this.Manager.Disconnect();
        }

        /// <summary>
        /// This method adds a subscription to notifications.
        /// </summary>
        /// <param name="subscriptionType">Allows you to pick the node level and children.</param>
        /// <param name="entry">The entry to receive notifications for.</param>
        /// <param name="subscription">The type of changes to receive notifications for.</param>
        /// <param name="flags">Additional flags for the subscription notifications.</param>
        public override int SubscribeNotification(LFSubscriptionType subscriptionType, ILFEntry entry, LFNotificationSubscription subscription, LFNotificationFlags flags)
        {
            // The entry must be an LFEntryRA; any other implementation throws
            // InvalidCastException. No entry (null) subscribes to the whole repository.
            LFEntryRA lfEntry = (LFEntryRA)entry;
            NotificationActivities activities = subscription.ParseNotificationSubscription();
            NotificationSubscriptionScope scope = subscriptionType.ParseSubscriptionType();
            NotificationSubscriptionOptions options = flags.ParseNotificationFlags();
            var info = Manager.Subscribe((EntryInfo)lfEntry?.BackingObject, scope, activities, options);
            // Callers keep this ID to unsubscribe later.
            return info.Id;
        }

        /// <summary>
        /// This method unsubscribes from notifications.
        /// </summary>
        /// <param name="subscriptionId">ID of the entry that has previously subscribed to notifications.</param>
        public override void UnsubscribeNotification(int subscriptionId)
        {
            this.Manager.Unsubscribe(subscriptionId);
        }

        /// <summary>
        /// This method waits for a notification and returns it.
        /// </summary>
        /// <param name="timeoutMilliseconds">The length of time to wait.</param>
        /// <returns>Returns LFNotification once it is recieved.</returns>
        public override LFNotification WaitGetNotification(int timeoutMilliseconds)
        {
            // Values under 10 are treated as seconds: 5 becomes 5000 ms, and 0 stays 0.
            if (timeoutMilliseconds < 10)
            {
                timeoutMilliseconds = timeoutMilliseconds * 1000;
            }

            Notification notification = this.Manager.WaitForNotification(timeoutMilliseconds);
            if (notification != null)
            {
                return new LFNotificationRA(notification, this.Connection);
            }

            // No notification within the timeout gives null.
            return null;
        }
    }
}
