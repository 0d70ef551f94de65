/*
 * Adapts an LFSO81 write stream for an electronic file to the LFElectFileWriteStream base,
 * forwarding Open, Write, Import, locking, Update and Close to the backing stream. Lock types
 * cross in both directions: LockObject converts with ToLFSO81, and LockType converts back with
 * ParseLockType.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal class LFElectFileWriteStream81 : LFElectFileWriteStream
    {
        #region Constructors

        internal LFElectFileWriteStream81(LFSO81Lib.LFElectFileWriteStream writeStream, LFConnection connection)
            : base(writeStream, connection)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.LFElectFileWriteStream LFSO
        {
            get { return (LFSO81Lib.LFElectFileWriteStream)this.BackingObject; }
        }

        public override bool IsLocked
        {
            get
            {
                return this.LFSO.IsLocked;
            }
        }

        public override bool IsWritable
        {
            get
            {
                return this.LFSO.IsWritable;
            }
        }

        /// <summary>
        /// Read from the backing stream on every access rather than cached, then translated into
        /// the library-neutral LFLockType.
        /// </summary>
        public override LFLockType LockType
        {
            get { return this.LFSO.LockType.ParseLockType(); }
        }

        #endregion Properties

        #region Methods

        public override void Close()
        {
            this.LFSO.Close();
        }

        public override void Import(string filepath)
        {
            this.LFSO.Import(filepath);
        }

        public override void LockObject(LFLockType lockType)
        {
            this.LFSO.LockObject(lockType.ToLFSO81());
        }

        /// <summary>
        /// The size is handed to the backing stream unchanged, and no range check is made here.
        /// </summary>
        public override void Open(long size)
        {
            this.LFSO.Open(size);
        }

        public override void UnlockObject()
        {
            this.LFSO.UnlockObject();
        }

        public override void Update()
        {
            this.LFSO.Update();
        }

        /// <summary>
        /// The data is passed as object, so this wrapper does not check that it is actually a byte
        /// array.
        /// </summary>
        public override void Write(object byteArray)
        {
            this.LFSO.Write(byteArray);
        }

        #endregion Methods
    }
}
