using System;
using System.Linq;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Object that wraps the Obnevio.Server.NotificationManager class which is used to subscribe for entry
    /// activity notifications from a Obnevio repository.  Use this class to subscribe to an entry and listen
    /// for notifications of activities that occur in the repository for that entry.
    /// </summary>
    public abstract class LFNotificationManager : LFObject
    {
        /// <summary>
        /// Constructs a new NotificationManager.
        /// </summary>
        /// <param name="backingObject">The object that should back this object.  Argument cannot be null.</param>
        protected LFNotificationManager(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        /// <summary>
        /// Establishes a queue connection for the current LFNotificationManager.
        /// Connect and Disconnect use a queue based pairing mechanism for LFNotificationManagers. The LFNotificationManager also keeps track of the connection status.
        /// Clients are unable to call Connect if connected. Connect cannot be called on a Disposed LFNotificationManager.
        /// </summary>
        public abstract void Connect();

        /// <summary>
        /// Terminates the queue connection for the current LFNotificationManager.
        /// Connect and Disconnect use a queue based pairing mechanism for LFNotificationManagers. The Server doesn't keep track of how many times a LFNotificationManager is connected.
        /// Clients are unable to call Disconnect if not connected or if Disposed.
        /// </summary>
        public abstract void Disconnect();

        /// <summary>
        /// Adds the specified entry to the list of entries that are subscribed to by the current LFNotificationManager.
        /// </summary>
        /// <param name="subscriptionType">Whether to subscribe to the specified entry as a folder or document.</param>
        /// <param name="entry">The LFEntry to be subscribed to.</param>
        /// <param name="subscription">A LFNotificationSubscription object with connection specific details.</param>
        /// <param name="flags">Flags for subscribing to an entry. If the entry the current LFNotificationManager tries to Subscribe to is already subscribed to, then the Subscription results in a no-op.</param>
        /// <returns>An integer representing a locally unique identification number that can be used to remove the 
        /// subscription in the subsequent call to UnsubscribeNotification</returns>
        /// <exception cref="LFError">Specified entry doesn't exist.</exception>
        public abstract int SubscribeNotification(LFSubscriptionType subscriptionType, ILFEntry entry, LFNotificationSubscription subscription, LFNotificationFlags flags);

        /// <summary>
        /// Unsubscribes a subscription, temporary or permanent on the current NotificationManager.
        /// </summary>
        /// <param name="subscriptionId">Integer representing a locally unique identification number.</param>
        /// <exception cref="LFError">Specified subscription id doesn't exist.</exception>
        public abstract void UnsubscribeNotification(int subscriptionId);

        /// <summary>
        /// Waits for a notification to a subscribed Entry on a Obnevio repository. A NotificationManager must connect before <code>WaitGetNotification</code> can be used. 
        /// </summary>
        /// <param name="timeoutMilliseconds">Starts a timer for the specified amount of milliseconds to wait on the queue.  0 will make LFNotificationManager return immediately if no Notification is queued.</param>
        /// <returns>A notification or null.</returns>
        public abstract LFNotification WaitGetNotification(int timeoutMilliseconds);

        /// <summary>
        /// Waits for a notification to a subscribed Entry on a Obnevio repository. A NotificationManager must connect before <code>WaitGetNotification</code> can be used. <code>LFNotificationManager::Disconnect</code>
        /// called from another thread will also cause <code>WaitGetNotification</code> to stop its wait.
        /// </summary>
        /// <param name="timeout">The maximum time to wait for a notification.  0 will make LFNotificationManager return immediately if no Notification is queued.</param>
        /// <returns>A notification or null.</returns>
        public virtual LFNotification WaitGetNotification(TimeSpan timeout)
        {
            // TotalMilliseconds is a double and the cast drops the fraction. A 1.9 ms timeout
            // therefore waits 1 ms, and anything under 1 ms becomes 0, which returns at once if no
            // notification is queued. TimeSpan.Zero maps to 0 as well. This overload only
            // forwards, so the int overload decides all wait behaviour, including the need to
            // connect first.
            return this.WaitGetNotification((int)timeout.TotalMilliseconds);
        }

    }
}
