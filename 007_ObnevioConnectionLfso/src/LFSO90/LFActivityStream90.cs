/*
 * Wraps an LFSO90 activity stream: Eof reads the COM stream's end flag, and each read of Next
 * calls the COM Next and passes the result to LFActivity90.Create, so every item comes back as the
 * wrapper matching its activity type.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    using ILFActivity = LFSO90Lib.ILFActivity;

    internal sealed class LFActivityStream90 : LFActivityStream
    {
        public LFActivityStream90(ILFActivityStream stream, LFConnection conn)
            : base(stream, conn)
        { }

        private ILFActivityStream LFSO
        {
            get { return (ILFActivityStream)BackingObject; }
        }

        #region ILFActivityStream Members

        public override bool Eof
        {
            get { return LFSO.Eof; }
        }

        public override LFActivity Next
        {
            get { return LFActivity90.Create((ILFActivity)LFSO.Next, Connection); }
        }

        #endregion
    }
}
