/*
 * Adapts an LFSO81 notification manager. Connect, Disconnect and UnsubscribeNotification are
 * forwarded unchanged. SubscribeNotification converts each library-neutral argument to its LFSO81
 * enum and unwraps the entry before subscribing. WaitGetNotification wraps whatever notification
 * the backing manager returns.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFNotificationManager81 : LFNotificationManager
    {
        #region Constructors

        public LFNotificationManager81(LFSO81Lib.LFNotificationManager manager, LFConnection connection)
            : base(manager, connection)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.LFNotificationManager LFSO
        {
            get { return (LFSO81Lib.LFNotificationManager)this.BackingObject; }
        }

        #endregion Properties

        #region Method overrides

        public override void Connect()
        {
            this.LFSO.Connect();
        }

        public override void Disconnect()
        {
            this.LFSO.Disconnect();
        }

        public override int SubscribeNotification(LFSubscriptionType subscriptionType, ILFEntry entry, LFNotificationSubscription subscription, LFNotificationFlags flags)
        {
            LFSO81Lib.Subscription_Type subscriptionType81 = subscriptionType.ParseSubscriptionType();
            // A null entry casts to null and is passed on as null, while an entry that is not an
            // LFEntry81 makes the cast throw InvalidCastException.
            LFEntry81 entry81 = (LFEntry81)entry;
            LFSO81Lib.Notification_Subscription subscription81 = subscription.ParseNotificationSubscription();
            LFSO81Lib.Notification_Flag flags81 = flags.ParseNotificationFlags();

            return this.LFSO.SubscribeNotification(subscriptionType81, entry81 == null ? null : (LFSO81Lib.ILFEntry)entry81.BackingObject, subscription81, flags81);
        }

        public override void UnsubscribeNotification(int subscriptionId)
        {
            this.LFSO.UnsubscribeNotification(subscriptionId);
        }

        public override LFNotification WaitGetNotification(int timeoutMilliseconds)
        {
            // A null from the backing manager is returned as null, so callers must check the
            // result. Any other notification is wrapped with this manager's connection.
            LFSO81Lib.LFNotification notification = this.LFSO.WaitGetNotification(timeoutMilliseconds);
            if (notification != null)
                return new LFNotification81(notification, this.Connection);
            else
                return null;
        }

        #endregion Method overrides
    }
}
