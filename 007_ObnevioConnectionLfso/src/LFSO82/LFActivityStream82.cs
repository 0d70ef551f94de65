/*
 * Wraps an LFSO82Lib activity stream: Eof is read straight from the library, and each read of Next
 * pulls the library's next activity and turns it into a typed wrapper through LFActivity82.Create.
 */
using LFSO = LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFActivityStream82 : LFActivityStream
    {
        
        public LFActivityStream82(LFSO.ILFActivityStream stream, LFConnection conn)
            : base(stream, conn)
        {
        }

        private LFSO.ILFActivityStream LFSO
        {
            get { return (LFSO.ILFActivityStream)this.BackingObject; }
        }

        public override bool Eof
        {
            get { return LFSO.Eof; }
        }

        public override LFActivity Next
        {
            get
            {
                // Every get reads the library's Next once and builds a new wrapper, so the wrapper
                // class follows that activity's type.
                LFSO.ILFActivity activity = (LFSO.ILFActivity)LFSO.Next;
                return LFActivity82.Create(activity, this.Connection);
            }
        }
    }
}
