/*
 * Adapts a 90-library text write stream to LFTextWriteStream, casting the held class-typed object
 * to ILFTextWriteStream for every call. Opening with a size, writing, importing a file and closing
 * all reach the same library stream.
 */
namespace Obnevio.Connection.Lfso.LFSO90
{
    class LFTextWriteStream90 : LFTextWriteStream
    {
        internal LFTextWriteStream90(LFSO90Lib.LFTextWriteStream writeStream, LFConnection connection)
            : base(writeStream, connection)
        {
        }

        LFSO90Lib.LFTextWriteStream LFSO
        {
            get { return (LFSO90Lib.LFTextWriteStream)BackingObject; }
        }

        public override bool IsLocked
        {
            get { return ((LFSO90Lib.ILFTextWriteStream)LFSO).IsLocked; }
        }

        public override void Close()
        {
            ((LFSO90Lib.ILFTextWriteStream)LFSO).Close();
        }

        public override void Import(string filepath)
        {
            ((LFSO90Lib.ILFTextWriteStream)LFSO).Import(filepath);
        }

        public override void Open(long size)
        {
            ((LFSO90Lib.ILFTextWriteStream)LFSO).Open(size);
        }

        public override void Update()
        {
            ((LFSO90Lib.ILFTextWriteStream)LFSO).Update();
        }

        /// <summary>
        /// The data goes over as a plain object, and any check of its shape is left to the library.
        /// </summary>
        public override void Write(object byteArray)
        {
            ((LFSO90Lib.ILFTextWriteStream)LFSO).Write(byteArray);
        }
    }
}
