/*
 * Wraps an LFSO80Lib notification, giving its sequence number and the activity it carries.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFNotification80 : LFNotification
    {
        public LFNotification80(LFSO80Lib.ILFNotification notification, LFConnection conn) : base(notification, conn)
        {
		}
		private LFSO80Lib.ILFNotification LFSO
		{
			get
			{
				return (LFSO80Lib.ILFNotification)BackingObject;
			}
		}

		public override LFActivity Activity
		{
			get
			{
				// LFActivity80.CreateActivity builds a fresh activity wrapper on each read.
				return LFActivity80.CreateActivity((LFSO80Lib.ILFActivity)LFSO.Activity, Connection);
			}
		}
		public override long SequenceNumber
		{
			get
			{
				return LFSO.SequenceNumber;
			}
		}
	}
}
