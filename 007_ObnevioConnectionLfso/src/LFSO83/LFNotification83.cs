/*
 * Wraps an LFSO83Lib notification, exposing its sequence number and the activity it carries.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Represents a notification.
	/// </summary>
	/// <seealso cref="LFNotificationManager83.WaitGetNotification"/>
	internal sealed class LFNotification83 : LFNotification
	{
		public LFNotification83(LFSO83Lib.ILFNotification notification, LFConnection conn)
			: base(notification, conn)
		{
		}

		private LFSO83Lib.ILFNotification LFSO
		{
			get { return (LFSO83Lib.ILFNotification)BackingObject; }
		}

		#region Public Properties

		public override LFActivity Activity
		{
			get
			{
				// Each read builds a new activity object through LFActivity83.Create, from the COM
				// activity cast to ILFActivity.
				return LFActivity83.Create((LFSO83Lib.ILFActivity)this.LFSO.Activity, this.Connection);
			}
		}

		public override long SequenceNumber
		{
			get
			{
				return this.LFSO.SequenceNumber;
			}
		}

		#endregion // Public Properties
	}
}
