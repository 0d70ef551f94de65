/*
 * Wraps a native LFSO81Lib text write stream, casting the stored coclass to ILFTextWriteStream for
 * the lock state and for each call to open, write, import, update and close.
 */
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFTextWriteStream81 : LFTextWriteStream
    {
        internal LFTextWriteStream81(LFSO81Lib.LFTextWriteStream writeStream, LFConnection connection) : base(writeStream, connection)
        { }

        private LFSO81Lib.LFTextWriteStream LFSO
        {
            get { return (LFSO81Lib.LFTextWriteStream)BackingObject; }
        }

        public override bool IsLocked
        {
            get { return ((LFSO81Lib.ILFTextWriteStream)LFSO).IsLocked; }
        }

        public override void Close()
        {
            ((LFSO81Lib.ILFTextWriteStream)LFSO).Close();
        }

        public override void Import(string filepath)
        {
            ((LFSO81Lib.ILFTextWriteStream)LFSO).Import(filepath);
        }

        /// <summary>
        /// The size argument is passed through unchanged, with no range check here.
        /// </summary>
        public override void Open(long size)
        {
            ((LFSO81Lib.ILFTextWriteStream)LFSO).Open(size);
        }

        public override void Update()
        {
            ((LFSO81Lib.ILFTextWriteStream)LFSO).Update();
        }

        /// <summary>
        /// The payload travels as object and goes to the native Write as is, with no conversion
        /// here.
        /// </summary>
        public override void Write(object byteArray)
        {
            ((LFSO81Lib.ILFTextWriteStream)LFSO).Write(byteArray);
        }
    }
}
