/*
 * Wraps an LFSO80Lib text read stream; each member casts the stored class object to
 * ILFTextReadStream and calls the same member there.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFTextReadStream80 : LFTextReadStream
    {
        internal LFTextReadStream80(LFSO80Lib.LFTextReadStream textStream, LFConnection conn)
            : base(textStream, conn)
        {
        }

        private LFSO80Lib.LFTextReadStream LFSO
        {
            // Stored as the COM class type, so members cast to the interface before calling.
            get { return (LFSO80Lib.LFTextReadStream)BackingObject; }
        }

        #region public methods

        public override long DataLength
        {
            get { return ((ILFTextReadStream)LFSO).DataLength; }
        }

        public override bool IsLocked
        {
            get { return ((ILFTextReadStream)LFSO).IsLocked; }
        }

        public override void Close()
        {
            ((ILFTextReadStream)LFSO).Close();
        }

        public override void Export(string filepath)
        {
            ((ILFTextReadStream)LFSO).Export(filepath);
        }

        public override void Open()
        {
            ((ILFTextReadStream)LFSO).Open();
        }

        public override object ReadData(int amountRequested)
        {
            // Returns whatever the COM stream gives as an object; no conversion is done here.
            return ((ILFTextReadStream)LFSO).ReadData(amountRequested);
        }

        public override int ReadToBuffer(ref object buffer)
        {
            // The buffer goes by reference so the COM call can replace it; the count returned
            // comes from that call.
            return ((ILFTextReadStream)LFSO).ReadToBuffer(ref buffer);
        }

        public override void Update()
        {
            ((ILFTextReadStream)LFSO).Update();
        }
        #endregion
    }

}
