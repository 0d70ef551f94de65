/*
 * Adapts a native LFSO81Lib text object to LFText: Text reads and writes the native string, and
 * each read of ReadStream or WriteStream wraps the native stream in a new LFSO81 stream wrapper
 * that shares this connection.
 */
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFText81 : LFText
    {
        public LFText81(LFSO81Lib.ILFText backingObject, LFConnection conn)
            : base(backingObject, conn)
        { }

        private LFSO81Lib.ILFText LFSO
        {
            get { return (LFSO81Lib.ILFText)BackingObject; }
        }

        public override LFTextReadStream ReadStream
        {
            get { return new LFTextReadStream81(LFSO.ReadStream, Connection); }
        }

        public override LFTextWriteStream WriteStream
        {
            get { return new LFTextWriteStream81(LFSO.WriteStream, Connection); }
        }

        public override string Text
        {
            get { return LFSO.Text; }
            set { LFSO.Text = value; }
        }
    }
}
