/*
 * Adapts an LFSO81 read stream for an electronic file to the LFElectFileReadStream base, and every
 * member forwards to the backing stream. Lock types are converted with ToLFSO81 before being
 * passed on. Opening, reading, exporting and closing are all carried out by the backing stream, so
 * the wrapper keeps no state beyond the backing object and connection.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal class LFElectFileReadStream81 : LFElectFileReadStream
    {
        #region Constructors

        internal LFElectFileReadStream81(LFSO81Lib.ILFElectFileReadStream backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFElectFileReadStream LFSO
        {
            get { return (LFSO81Lib.ILFElectFileReadStream)this.BackingObject; }
        }

        public override long DataLength
        {
            get { return this.LFSO.DataLength; }
        }

        public override bool IsLocked
        {
            get { return this.LFSO.IsLocked; }
        }

        #endregion Properties

        #region Methods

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
            this.LFSO.LockObject(lockType.ToLFSO81());
        }

        public override void Open()
        {
            this.LFSO.Open();
        }

        /// <summary>
        /// Returns whatever object the backing stream yields for the requested amount, with no
        /// conversion or length check here.
        /// </summary>
        public override object ReadData(int amountRequested)
        {
            return this.LFSO.ReadData(amountRequested);
        }

        /// <summary>
        /// The buffer is passed by reference so the backing stream can replace it, and the int it
        /// returns is handed back unchanged.
        /// </summary>
        public override int ReadToBuffer(ref object buffer)
        {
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

        #endregion Methods
    }
}
