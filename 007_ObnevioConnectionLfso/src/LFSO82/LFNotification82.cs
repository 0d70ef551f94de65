/*
 * Wraps one 8.2 notification, giving its sequence number and the activity it carries. Activity
 * goes through LFActivity82.Create on every read, so that factory, not this class, chooses the
 * concrete activity wrapper.
 */
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFNotification82 : LFNotification
    {
        public LFNotification82(LFSO82Lib.ILFNotification notification, LFConnection conn) : base(notification, conn)
        {
        }

        private LFSO82Lib.ILFNotification LFSO
        {
            get
            {
                return (LFSO82Lib.ILFNotification)this.BackingObject;
            }
        }

        public override LFActivity Activity
        {
            get
            {
                return LFActivity82.Create(LFSO.Activity, this.Connection);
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
