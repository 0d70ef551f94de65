/*
 * Wraps a version 9.0 COM read stream behind the shared LFElectFileReadStream type. Each member
 * forwards to the backing object, and only the lock type is translated, through Enum90, before it
 * is passed on.
 */
using System;
using Obnevio.Connection.Lfso.LFSO90;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    /// <summary>
    /// A Obnevio SDK version 9.0 implementation of a ILFElectFileReadStream object.
    /// </summary>
    internal class LFElectFileReadStream90 : LFElectFileReadStream
    {
        internal LFElectFileReadStream90(LFSO90Lib.ILFElectFileReadStream backingObject, LFConnection connection) : base(backingObject, connection) { }
        private LFSO90Lib.ILFElectFileReadStream LFSO { get { return (LFSO90Lib.ILFElectFileReadStream)this.BackingObject; } }
        public override System.Int64 DataLength
        {
            get { return this.LFSO.DataLength; }
        }
        public override bool IsLocked
        {
            get { return this.LFSO.IsLocked; }
        }
        public override void Close()
        {
            this.LFSO.Close();
        }

        public override void Export(string filepath)
        {
            this.LFSO.Export(filepath);
        }

        public override void LockObject(LFLockType lockType)
        {
            // The shared LFLockType value goes through Enum90.ToLFSO90, so the backing object
            // receives the matching version 9.0 enum rather than the shared one.
            this.LFSO.LockObject(Enum90.ToLFSO90(lockType));
        }

        public override void Open()
        {
            this.LFSO.Open();
        }

        public override object ReadData(System.Int32 amountRequested)
        {
            return this.LFSO.ReadData(amountRequested);
        }

        public override int ReadToBuffer(ref object buffer)
        {
            // The buffer is passed by reference, so the backing object may replace it, and the
            // returned int comes straight from that call.
            return this.LFSO.ReadToBuffer(ref buffer);
        }

        public override void UnlockObject()
        {
            this.LFSO.UnlockObject();
        }

        public override void Update()
        {
            this.LFSO.Update();
        }
    }
}
