/*
 * Drives LFSO80Lib notification delivery through the LFNotificationManager API. Every call casts
 * the held LFNotificationManager class object to ILFNotificationManager and forwards to it.
 * SubscribeNotification converts its three enum arguments with Enum80 and unwraps the entry.
 * WaitGetNotification wraps any notification returned.
 */
using LFSO80Lib;
using Obnevio.Workflow;
namespace Obnevio.Connection.Lfso.LFSO80
{
	internal sealed class LFNotificationManager80 : LFNotificationManager
	{
		public LFNotificationManager80(LFSO80Lib.LFNotificationManager manager, LFConnection connection) : base(manager, connection)
		{
		}
		private LFSO80Lib.LFNotificationManager LFSO
		{
			get
			{
				return (LFSO80Lib.LFNotificationManager)BackingObject;
			}
		}

		public override void Connect()
		{
			((LFSO80Lib.ILFNotificationManager)LFSO).Connect();
		}
		public override void Disconnect()
		{
			((LFSO80Lib.ILFNotificationManager)LFSO).Disconnect();
		}
		public override int SubscribeNotification(LFSubscriptionType subscriptionType, ILFEntry entry, LFNotificationSubscription subscription, LFNotificationFlags flags)
		{
			LFSO80Lib.Subscription_Type type = Enum80.ParseSubscriptionType(subscriptionType);
			// The cast accepts only an LFEntry80 or null, and any other ILFEntry implementation
			// throws InvalidCastException. A null entry reaches the library as null.
			LFEntry80 lfEntry = (LFEntry80)entry;
			LFSO80Lib.Notification_Subscription subs = Enum80.ParseNotificationSubscription(subscription);
			LFSO80Lib.Notification_Flag notFlag = Enum80.ParseNotificationFlags(flags);
			// The int returned by the library is passed back unchanged.
			return ((LFSO80Lib.ILFNotificationManager)LFSO).SubscribeNotification(type, lfEntry == null ? null : (LFSO80Lib.ILFEntry)lfEntry.BackingObject, subs, notFlag);
		}
		public override void UnsubscribeNotification(int subscriptionId)
		{
			((LFSO80Lib.ILFNotificationManager)LFSO).UnsubscribeNotification(subscriptionId);
		}
		public override LFNotification WaitGetNotification(int timeoutMilliseconds)
		{
			LFSO80Lib.ILFNotification ntf = (LFSO80Lib.ILFNotification)((LFSO80Lib.ILFNotificationManager)LFSO).WaitGetNotification(timeoutMilliseconds);
			// A null result from the wait is returned as null rather than wrapped.
			if (ntf != null)
			{
				return new LFNotification80(ntf, Connection);
			}
			return null;
		}
	}
}
