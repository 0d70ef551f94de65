namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// This class defines a Obnevio Electronic File object read stream.
    /// Although this class can be instantiated, since there is no way to attach the read stream to
    /// an existing Electronic File object, this class will typically be used only when a read stream
    /// is needed in a Obnevio data source activity.
    /// </summary>
    internal class LFElectFileReadStream82 : LFElectFileReadStream
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="backingObject">The masked COM object</param>
        /// <param name="connection">Pointer to parent LFConnection.</param>
        internal LFElectFileReadStream82(LFSO82Lib.ILFElectFileReadStream backingObject, LFConnection connection) : base(backingObject, connection) { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Typed view of BackingObject; the constructor only accepts ILFElectFileReadStream.
        /// </summary>
        private LFSO82Lib.ILFElectFileReadStream LFSO
        {
            get { return (LFSO82Lib.ILFElectFileReadStream)BackingObject; }
        }

        /// <summary>
        /// Read-only property which returns the length, in bytes, of the data being read.
        /// </summary>
        public override long DataLength
        {
            get { return LFSO.DataLength; }
        }

        /// <summary>
        /// Read-only property which returns a Boolean flag indicating if this object is currently locked by another process.
        /// </summary>
        public override bool IsLocked
        {
            get { return LFSO.IsLocked; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Closes an Electronic File Read Stream.
        /// </summary>
        public override void Close()
        {
            LFSO.Close();
        }

        /// <summary>
        /// Writes electronic file data to disk using the filename and path specified.
        /// </summary>
        /// <param name="filepath">Full path to disk file.</param>
        public override void Export(string filepath)
        {
            LFSO.Export(filepath);
        }

        /// <summary>
        /// Implements exclusive lock on a electronic file read stream object.
        /// </summary>
        /// <param name="lockType">The type lock to be created.</param>
        public override void LockObject(LFLockType lockType)
        {
            // The shared lock type is converted to the 8.2 enum before the call.
            LFSO.LockObject(lockType.ToLFSO82());
        }

        /// <summary>
        /// Opens an Electronic File Read Stream.
        /// </summary>
        public override void Open()
        {
            LFSO.Open();
        }

        /// <summary>
        /// Reads an amount of electronic file data into a varient and returns the varient.
        /// </summary>
        /// <param name="amountRequested">Amount of data request.</param>
        /// <returns>Data read.</returns>
        public override object ReadData(int amountRequested)
        {
            // Returns a COM variant holding up to amountRequested bytes; the caller has to cast
            // it.
            return LFSO.ReadData(amountRequested);
        }

        /// <summary>
        /// Reads an amount of electronic file data into a varient buffer and returns the amount read.
        /// </summary>
        /// <param name="buffer">System.Object that data will be read into.</param>
        /// <returns>Data size read.</returns>
        public override int ReadToBuffer(ref object buffer)
        {
            // Data goes into buffer by reference; the return value is the number of bytes actually
            // read, which the caller can use to spot the end of the data.
            return LFSO.ReadToBuffer(ref buffer);
        }

        /// <summary>
        /// Removes exclusive lock on a field object.
        /// </summary>
        public override void UnlockObject()
        {
            LFSO.UnlockObject();
        }

        /// <summary>
        /// Internal cache is flushed and current connection is released.
        /// </summary>
        public override void Update()
        {
            LFSO.Update();
        }

        #endregion Methods
    }
}
