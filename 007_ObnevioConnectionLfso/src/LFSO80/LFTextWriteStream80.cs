/*
 * Wraps an LFSO80Lib text write stream; every member casts the stored class object to
 * ILFTextWriteStream and forwards the call.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFTextWriteStream80 : LFTextWriteStream
    {
        internal LFTextWriteStream80(LFSO80Lib.LFTextWriteStream writeStream, LFConnection connection)
            : base(writeStream, connection)
        {
        }

        private LFSO80Lib.LFTextWriteStream LFSO
        {
            get { return (LFSO80Lib.LFTextWriteStream)BackingObject; }
        }
        
        public override bool IsLocked
        {
            get
            {
                return ((ILFTextWriteStream)LFSO).IsLocked;
            }
        }

        public override void Close()
        {
            ((ILFTextWriteStream)LFSO).Close();
        }

        public override void Import(string filepath)
        {
            ((ILFTextWriteStream)LFSO).Import(filepath);
        }

        /// <summary>
        /// The size is handed to the COM Open unchanged; nothing here checks it against later
        /// writes.
        /// </summary>
        public override void Open(long size)
        {
            ((ILFTextWriteStream)LFSO).Open(size);
        }

        public override void Update()
        {
            ((ILFTextWriteStream)LFSO).Update();
        }

        /// <summary>
        /// Takes an object rather than a byte array and passes it unchanged to the COM Write.
        /// </summary>
        public override void Write(object byteArray)
        {
            ((ILFTextWriteStream)LFSO).Write(byteArray);
        }
    }
}
