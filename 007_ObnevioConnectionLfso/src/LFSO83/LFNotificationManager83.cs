/*
 * Forwards connect, subscribe, unsubscribe and wait calls to an LFSO83Lib notification manager.
 * Shared enums and entry wrappers are converted to their COM forms on the way in, and received
 * notifications are wrapped on the way out.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Allows clients to wait for notifications of repository events.
	/// </summary>
	internal sealed class LFNotificationManager83 : LFNotificationManager
	{
		public LFNotificationManager83(LFSO83Lib.LFNotificationManager manager, LFConnection connection)
			: base(manager, connection)
		{
		}

		private LFSO83Lib.LFNotificationManager LFSO
		{
			// Typed as the coclass, so each method casts it to ILFNotificationManager to make its
			// call.
			get { return (LFSO83Lib.LFNotificationManager)BackingObject; }
		}

		#region Public Methods

		public override void Connect()
		{
			((LFSO83Lib.ILFNotificationManager)this.LFSO).Connect();
		}

		public override void Disconnect()
		{
			((LFSO83Lib.ILFNotificationManager)this.LFSO).Disconnect();
		}

		public override int SubscribeNotification(LFSubscriptionType subscriptionType, ILFEntry entry, LFNotificationSubscription subscription, LFNotificationFlags flags)
		{
			LFSO83Lib.Subscription_Type subscriptionTypeEnum = subscriptionType.ParseSubscriptionType();
			// entry must be null or an LFEntry83, since any other ILFEntry makes this cast throw;
			// a null entry is passed to COM as null.
			LFEntry83 entryBase = (LFEntry83)entry;
			LFSO83Lib.Notification_Subscription subscriptionCONST = subscription.ParseNotificationSubscription();
			LFSO83Lib.Notification_Flag flagsCONST = flags.ParseNotificationFlags();

			LFSO83Lib.ILFEntry entryCOM = entryBase != null ? (LFSO83Lib.ILFEntry)entryBase.BackingObject : null;

			return ((LFSO83Lib.ILFNotificationManager)this.LFSO).SubscribeNotification(subscriptionTypeEnum, entryCOM, subscriptionCONST, flagsCONST);
		}

		public override void UnsubscribeNotification(int subscriptionId)
		{
			((LFSO83Lib.ILFNotificationManager)this.LFSO).UnsubscribeNotification(subscriptionId);
		}

		public override LFNotification WaitGetNotification(int timeoutMilliseconds)
		{
			LFSO83Lib.LFNotification notification = ((LFSO83Lib.ILFNotificationManager)this.LFSO).WaitGetNotification(timeoutMilliseconds);
			// A null COM result is returned as null rather than wrapped, so callers must check for
			// it.
			if (notification != null)
			{
				return new LFNotification83(notification, this.Connection);
			}
			return null;
		}

		#endregion // Public Methods
	}
}
