/*
 * Drives notification subscriptions on an 8.2 notification manager, forwarding each step to the
 * backing manager. Callers connect, subscribe to an entry using neutral enums that Enum82 converts
 * to the 8.2 ones, then poll WaitGetNotification. They then unsubscribe with the returned ID and
 * disconnect.
 */
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFNotificationManager82 : LFNotificationManager
    {
        public LFNotificationManager82(LFSO82Lib.LFNotificationManager manager, LFConnection connection) : base(manager, connection)
        {
        }

        private LFSO82Lib.LFNotificationManager LFSO
        {
            get
            {
                return (LFSO82Lib.LFNotificationManager)BackingObject;
            }
        }

        public override void Connect()
        {
            LFSO.Connect();
        }

        public override void Disconnect()
        {
            LFSO.Disconnect();
        }

        /// <summary>
        /// The entry must be an LFEntry82 or null. Any other ILFEntry type makes the cast throw
        /// InvalidCastException, while null is passed to the backing call as null.
        /// </summary>
        public override int SubscribeNotification(LFSubscriptionType subscriptionType, ILFEntry entry, LFNotificationSubscription subscription, LFNotificationFlags flags)
        {
            LFSO82Lib.Subscription_Type type = Enum82.ParseSubscriptionType(subscriptionType);
            var entry82 = (LFEntry82)entry;
            LFSO82Lib.Notification_Subscription sub = Enum82.ParseNotificationSubscription(subscription);
            LFSO82Lib.Notification_Flag flag = Enum82.ParseNotificationFlags(flags);

            return LFSO.SubscribeNotification(type,
                entry82 == null ? null : (LFSO82Lib.ILFEntry)entry82.BackingObject, sub, flag);
        }

        public override void UnsubscribeNotification(int subscriptionId)
        {
            LFSO.UnsubscribeNotification(subscriptionId);
        }

        /// <summary>
        /// A null from the backing wait is returned as null; only an actual notification is
        /// wrapped.
        /// </summary>
        public override LFNotification WaitGetNotification(int timeoutMilliseconds)
        {
            LFSO82Lib.LFNotification notification = LFSO.WaitGetNotification(timeoutMilliseconds);

            return notification == null ? null : new LFSO82.LFNotification82(notification, this.Connection);
        }
    }
}
