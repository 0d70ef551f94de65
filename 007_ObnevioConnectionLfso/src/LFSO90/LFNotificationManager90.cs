namespace Obnevio.Connection.Lfso.LFSO90
{
	/// <summary>
	/// Allows clients to wait for notifications of repository events.
	/// </summary>
	internal sealed class LFNotificationManager90 : LFNotificationManager
	{
		/// <summary>
		/// The manager is kept as the coclass; each method casts it to ILFNotificationManager.
		/// </summary>
		public LFNotificationManager90(LFSO90Lib.LFNotificationManager manager, LFConnection connection)
			: base(manager, connection)
		{
		}

		private LFSO90Lib.LFNotificationManager LFSO
		{
			get { return (LFSO90Lib.LFNotificationManager)BackingObject; }
		}

		#region Public Methods

		public override void Connect()
		{
			((LFSO90Lib.ILFNotificationManager)this.LFSO).Connect();
		}

		public override void Disconnect()
		{
			((LFSO90Lib.ILFNotificationManager)this.LFSO).Disconnect();
		}

		/// <summary>
		/// A null entry subscribes without an entry; a non-null entry must be an LFEntry90, or the
		/// cast throws.
		/// </summary>
		public override int SubscribeNotification(LFSubscriptionType subscriptionType, ILFEntry entry, LFNotificationSubscription subscription, LFNotificationFlags flags)
		{
			LFSO90Lib.Subscription_Type subscriptionTypeEnum = subscriptionType.ParseSubscriptionType();
			LFEntry90 entryBase = (LFEntry90)entry;
			LFSO90Lib.Notification_Subscription subscriptionCONST = subscription.ParseNotificationSubscription();
			LFSO90Lib.Notification_Flag flagsCONST = flags.ParseNotificationFlags();

			LFSO90Lib.ILFEntry entryCOM = entryBase != null ? (LFSO90Lib.ILFEntry)entryBase.BackingObject : null;

			// Returns the subscription ID that UnsubscribeNotification later takes.
			return ((LFSO90Lib.ILFNotificationManager)this.LFSO).SubscribeNotification(subscriptionTypeEnum, entryCOM, subscriptionCONST, flagsCONST);
		}

		public override void UnsubscribeNotification(int subscriptionId)
		{
			((LFSO90Lib.ILFNotificationManager)this.LFSO).UnsubscribeNotification(subscriptionId);
		}

		/// <summary>
		/// Returns null when the COM call gives no notification, so callers must check for null.
		/// </summary>
		public override LFNotification WaitGetNotification(int timeoutMilliseconds)
		{
			LFSO90Lib.LFNotification notification = ((LFSO90Lib.ILFNotificationManager)this.LFSO).WaitGetNotification(timeoutMilliseconds);
			if (notification != null)
			{
				return new LFNotification90(notification, this.Connection);
			}
			return null;
		}

		#endregion // Public Methods
	}
}
