/*
 * Adapts a 90-library text read stream to LFTextReadStream. The backing object is held as the
 * LFTextReadStream class type, and each member casts it to the ILFTextReadStream interface before
 * forwarding. Opening, reading, exporting and closing therefore all act on one library stream, in
 * whatever order the caller uses them.
 */
namespace Obnevio.Connection.Lfso.LFSO90
{
    class LFTextReadStream90 : LFTextReadStream
    {
        internal LFTextReadStream90(LFSO90Lib.LFTextReadStream textStream, LFConnection conn)
            : base(textStream, conn)
        {
        }

        LFSO90Lib.LFTextReadStream LFSO
        {
            get { return (LFSO90Lib.LFTextReadStream)BackingObject; }
        }

        public override long DataLength
        {
            get { return ((LFSO90Lib.ILFTextReadStream)LFSO).DataLength; }
        }

        public override bool IsLocked
        {
            get { return ((LFSO90Lib.ILFTextReadStream)LFSO).IsLocked; }
        }

        public override void Close()
        {
            ((LFSO90Lib.ILFTextReadStream)LFSO).Close();
        }

        public override void Export(string filepath)
        {
            ((LFSO90Lib.ILFTextReadStream)LFSO).Export(filepath);
        }

        public override void Open()
        {
            ((LFSO90Lib.ILFTextReadStream)LFSO).Open();
        }

        public override object ReadData(int amountRequested)
        {
            return ((LFSO90Lib.ILFTextReadStream)LFSO).ReadData(amountRequested);
        }

        /// <summary>
        /// The buffer is passed by reference so the library can replace it. The returned count
        /// comes straight from the library.
        /// </summary>
        public override int ReadToBuffer(ref object buffer)
        {
            return ((LFSO90Lib.ILFTextReadStream)LFSO).ReadToBuffer(ref buffer);
        }

        public override void Update()
        {
            ((LFSO90Lib.ILFTextReadStream)LFSO).Update();
        }
    }
}
