/*
 * Adapts an LFSO80Lib text object to LFText, giving direct Text access and stream wrappers for
 * reading and writing it.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFText80 : LFText
    {
        public LFText80(ILFText backingObject, LFConnection conn)
            : base(backingObject, conn)
        {
        }

        private ILFText LFSO
        {
            get { return (ILFText)BackingObject; }
        }

        public override LFTextReadStream ReadStream
        {
            // Each read of ReadStream or WriteStream wraps the COM stream in a new wrapper on the
            // same connection.
            get { return new LFTextReadStream80((LFSO80Lib.LFTextReadStream)LFSO.ReadStream, this.Connection); }
        }

        public override LFTextWriteStream WriteStream
        {
            get { return new LFTextWriteStream80((LFSO80Lib.LFTextWriteStream)LFSO.WriteStream, this.Connection); }
        }

        public override string Text
        {
            get { return LFSO.Text; }
            set { LFSO.Text = value; }
        }
    }
}
