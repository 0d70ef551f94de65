/*
 * Forwards reading of an electronic file's content to an LFSO80Lib read stream behind the
 * LFElectFileReadStream base. Open, read, export, close, lock and update calls each go straight to
 * the library object. No buffering or position is kept here, so the order of opening, reading and
 * closing is whatever the library requires.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFElectFileReadStream80 : LFElectFileReadStream
    {
        #region Constructors

        internal LFElectFileReadStream80(LFSO80Lib.ILFElectFileReadStream backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion

        #region Native

        private LFSO80Lib.ILFElectFileReadStream LFSO
        {
            get { return (LFSO80Lib.ILFElectFileReadStream)BackingObject; }
        }

        #endregion

        #region General

        public override long DataLength
        {
            get
            {
                return LFSO.DataLength;
            }
        }
       
        public override bool IsLocked
        {
            get
            {
                return LFSO.IsLocked;
            }
        }

        #region Methods

        public override void Close()
        {
            LFSO.Close();
        }

        public override void Export(string filepath)
        {
            LFSO.Export(filepath);
        }

        /// <summary>
        /// The lock type is converted with ToLFSO80 before being forwarded.
        /// </summary>
        public override void LockObject(LFLockType lockType)
        {
            LFSO.LockObject(lockType.ToLFSO80());
        }

        public override void Open()
        {
            LFSO.Open();
        }

        /// <summary>
        /// amountRequested is passed through, and the library's result comes back as a plain object
        /// without conversion.
        /// </summary>
        public override object ReadData(int amountRequested)
        {
            return LFSO.ReadData(amountRequested);
        }

        /// <summary>
        /// buffer is passed by reference, so the library may replace the caller's object. The
        /// returned int comes straight from the library.
        /// </summary>
        public override int ReadToBuffer(ref object buffer)
        {
            return LFSO.ReadToBuffer(ref buffer);
        }

        public override void UnlockObject()
        {
            LFSO.UnlockObject();
        }

        public override void Update()
        {
            LFSO.Update();
        }

        #endregion
        #endregion
    }
}
