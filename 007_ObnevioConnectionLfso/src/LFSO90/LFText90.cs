/*
 * Wraps 90-library text content as LFText, giving direct access to the text and to stream wrappers
 * for reading and writing it.
 */
using Obnevio.Connection.Properties;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO90
{
    sealed class LFText90 : LFText
    {
        public LFText90(LFSO90Lib.ILFText backingObject, LFConnection conn)
            : base(backingObject, conn)
        {
        }

        LFSO90Lib.ILFText LFSO
        {
            get { return (LFSO90Lib.ILFText)BackingObject; }
        }

        public override LFTextReadStream ReadStream
        {
            // Each access fetches the library's ReadStream again and wraps it in a new
            // LFTextReadStream90. WriteStream works the same way.
            get { return new LFTextReadStream90(this.LFSO.ReadStream, this.Connection); }
        }

        public override LFTextWriteStream WriteStream
        {
            get { return new LFTextWriteStream90(this.LFSO.WriteStream, this.Connection); }
        }

        public override string Text
        {
            get
            {
                return this.LFSO.Text;
            }
            set
            {
                this.LFSO.Text = value;
            }
        }
    }
}
