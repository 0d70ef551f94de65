/*
 * Wraps an LFSO90Lib notification and exposes its sequence number and its activity, which
 * LFActivity90.Create wraps anew on each read.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFNotification90 : LFNotification
    {
        public LFNotification90(LFSO90Lib.ILFNotification notification, LFConnection conn) :
            base(notification, conn)
        {
        }

        private LFSO90Lib.ILFNotification LFSO
        {
            get { return (LFSO90Lib.ILFNotification)this.BackingObject; }
        }

        public override LFActivity Activity
        {
            get
            {
                // The backing Activity is cast to ILFActivity before wrapping, so another type
                // throws InvalidCastException.
                return LFActivity90.Create((LFSO90Lib.ILFActivity)LFSO.Activity, this.Connection);
            }
        }

        public override long SequenceNumber
        {
            get { return LFSO.SequenceNumber; }
        }
    }
}
