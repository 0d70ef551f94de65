namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// This class defines a Obnevio Electronic File object write stream.
    /// Although this class can be instantiated, since there is no way to attach the write stream to
    /// an existing Electronic File object, this class will typically be used only when a write stream
    /// is needed in a Obnevio data source activity.
    /// </summary>
    internal class LFElectFileWriteStream82 : LFElectFileWriteStream
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="writeStream">The masked COM object</param>
        /// <param name="connection">Pointer to parent LFConnection.</param>
        internal LFElectFileWriteStream82(LFSO82Lib.LFElectFileWriteStream writeStream, LFConnection connection) : base(writeStream, connection) { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Stored as the coclass, so every member below casts to ILFElectFileWriteStream to reach
        /// the interface members.
        /// </summary>
        private LFSO82Lib.LFElectFileWriteStream LFSO
        {
            get { return (LFSO82Lib.LFElectFileWriteStream)BackingObject; }
        }

        /// <summary>
        /// Read-only property which returns a Boolean flag indicating if this object is currently locked by another process.
        /// </summary>
        public override bool IsLocked
        {
            get { return ((LFSO82Lib.ILFElectFileWriteStream)LFSO).IsLocked; }
        }

        /// <summary>
        /// Indicates whether this <see cref="LFElectFileWriteStream"/> is writable
        /// </summary>
        public override bool IsWritable
        {
            get { return ((LFSO82Lib.ILFElectFileWriteStream)LFSO).IsWritable; }
        }

        /// <summary>
        /// Gets the <see cref="LFLockType"/> of this object.
        /// </summary>
        public override LFLockType LockType
        {
            // The COM lock type is mapped back to the shared LFLockType through Enum82.
            get { return Enum82.ParseLockType(((LFSO82Lib.ILFElectFileWriteStream)LFSO).LockType); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Closes an Electronic File Write Stream.
        /// </summary>
        public override void Close()
        {
            ((LFSO82Lib.ILFElectFileWriteStream)LFSO).Close();
        }

        /// <summary>
        /// Reads electronic file data from disk using the filename and path specified and stores it in the Electronic File object.
        /// </summary>
        /// <param name="filepath">Full path to disk file.</param>
        public override void Import(string filepath)
        {
            ((LFSO82Lib.ILFElectFileWriteStream)LFSO).Import(filepath);
        }

        /// <summary>
        /// Implements exclusive lock on a field object write stream.
        /// </summary>
        /// <param name="lockType">The type lock to be created.</param>
        public override void LockObject(LFLockType lockType)
        {
            ((LFSO82Lib.ILFElectFileWriteStream)LFSO).LockObject(lockType.ToLFSO82());
        }

        /// <summary>
        /// Allocates space in the Electronic File Write Stream.
        /// </summary>
        /// <param name="size">Size of electronic file data that will be written.</param>
        public override void Open(long size)
        {
            ((LFSO82Lib.ILFElectFileWriteStream)LFSO).Open(size);
        }

        /// <summary>
        /// Removes exclusive lock on a field object write stream.
        /// </summary>
        public override void UnlockObject()
        {
            ((LFSO82Lib.ILFElectFileWriteStream)LFSO).UnlockObject();
        }

        /// <summary>
        /// Internal cache is flushed and current connection is released.
        /// </summary>
        public override void Update()
        {
            ((LFSO82Lib.ILFElectFileWriteStream)LFSO).Update();
        }

        /// <summary>
        /// Writes electronic file data.
        /// </summary>
        /// <param name="byteArray">Binary data to be written.</param>
        public override void Write(object byteArray)
        {
            ((LFSO82Lib.ILFElectFileWriteStream)LFSO).Write(byteArray);
        }

        #endregion Methods
    }
}
