
/*
 * Reads activities from an LFSO81 activity stream. Eof forwards the stream's end flag, and each
 * read of Next fetches the stream's next object and wraps it through LFActivity81.CreateActivity.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    using LFSO81 = LFSO81Lib;

    internal sealed class LFActivityStream81 : LFActivityStream
    {
        public LFActivityStream81(LFSO81.ILFActivityStream stream, LFConnection conn) : base(stream, conn) { }

        private LFSO81.ILFActivityStream LFSO
        {
            get
            {
                return (LFSO81.ILFActivityStream)BackingObject;
            }
        }

        public override bool Eof
        {
            get { return LFSO.Eof; }
        }

        public override LFActivity Next
        {
            // Each get calls the COM object's Next and builds a fresh wrapper, casting the result
            // to ILFActivity before dispatching on its type.
            get { return LFActivity81.CreateActivity((LFSO81.ILFActivity)LFSO.Next, this.Connection); }
        }
    }
}
