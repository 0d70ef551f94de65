/*
 * Wraps a native LFSO81Lib text read stream. The backing object is held as the coclass type, and
 * every member casts it to ILFTextReadStream to reach the native length, lock state, open, close,
 * read, export and update calls.
 */
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFTextReadStream81 : LFTextReadStream
    {
        internal LFTextReadStream81(LFSO81Lib.LFTextReadStream textStream, LFConnection conn) : base (textStream, conn)
        {}

        private LFSO81Lib.LFTextReadStream LFSO
        {
            get { return (LFSO81Lib.LFTextReadStream)BackingObject; }
        }

        public override long DataLength
        {
            get { return ((LFSO81Lib.ILFTextReadStream)LFSO).DataLength; }
        }

        public override bool IsLocked
        {
            get { return ((LFSO81Lib.ILFTextReadStream)LFSO).IsLocked; }
        }

        public override void Close()
        {
            ((LFSO81Lib.ILFTextReadStream)LFSO).Close();
        }

        public override void Export(string filepath)
        {
            ((LFSO81Lib.ILFTextReadStream)LFSO).Export(filepath);
        }

        public override void Open()
        {
            ((LFSO81Lib.ILFTextReadStream)LFSO).Open();
        }

        public override object ReadData(int amountRequested)
        {
            return ((LFSO81Lib.ILFTextReadStream)LFSO).ReadData(amountRequested);
        }

        public override int ReadToBuffer(ref object buffer)
        {
            // The buffer is passed by reference, so the native call may replace the caller's
            // buffer object; the returned int comes straight from the native call.
            return ((LFSO81Lib.ILFTextReadStream)LFSO).ReadToBuffer(ref buffer);
        }

        public override void Update()
        {
            ((LFSO81Lib.ILFTextReadStream)LFSO).Update();
        }
    }
}
