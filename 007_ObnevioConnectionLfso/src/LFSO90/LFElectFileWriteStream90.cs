/*
 * Adapts an LFSO90Lib electronic-file write stream to the LFElectFileWriteStream base type. Each
 * member forwards to the wrapped stream, and lock types are converted through Enum90 in both
 * directions.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFElectFileWriteStream90 : LFElectFileWriteStream
    {
        internal LFElectFileWriteStream90(LFSO90Lib.LFElectFileWriteStream writeStream, LFConnection connection) : 
                base(writeStream, connection)
        {
        }

        /// <summary>
        /// Casts the base class's BackingObject to the LFSO90Lib stream on every access, so an
        /// object of another type throws InvalidCastException.
        /// </summary>
        private LFSO90Lib.LFElectFileWriteStream LFSO 
        { 
            get { return (LFSO90Lib.LFElectFileWriteStream)BackingObject;}  
        }

        public override bool IsLocked
        {
            get { return LFSO.IsLocked; }
        }

        public override bool IsWritable
        {
            get { return LFSO.IsWritable; }
        }

        public override LFLockType LockType
        {
            get
            {
                // Enum90.ParseLockType turns the backing lock type into the wrapper's LFLockType,
                // which is the reverse of the ToLFSO90 conversion that LockObject uses.
                return Enum90.ParseLockType(LFSO.LockType);
            }
        }

        public override void Close()
        {
            LFSO.Close();
        }

        public override void Import(string filepath)
        {
            LFSO.Import(filepath);
        }

        public override void LockObject(LFLockType lockType)
        {
            LFSO.LockObject(Enum90.ToLFSO90(lockType));
        }

        public override void Open(long size)
        {
            LFSO.Open(size);
        }

        public override void UnlockObject()
        {
            LFSO.UnlockObject();
        }

        public override void Update()
        {
            LFSO.Update();
        }

        public override void Write(object byteArray)
        {
            LFSO.Write(byteArray);
        }
    }
}
