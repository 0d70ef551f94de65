/*
 * Reads an activity stream from LFSO83Lib, passing each item through LFActivity83.Create so
 * callers receive the wrapper subclass that matches the activity's type.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFActivityStream83 : LFActivityStream
    {
        public LFActivityStream83(LFSO83Lib.ILFActivityStream stream, LFConnection conn) : base(stream, conn) { }

        private LFSO83Lib.ILFActivityStream LFSO
        {
            get { return (LFSO83Lib.ILFActivityStream)BackingObject; }
        }

        public override bool Eof
        {
            get { return LFSO.Eof; }
        }

        public override LFActivity Next
        {
            get { return LFActivity83.Create((LFSO83Lib.ILFActivity)LFSO.Next, Connection); }
        }
    }
}
