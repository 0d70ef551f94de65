using System;
using Obnevio.RepositoryAccess;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO83
{
    /// <summary>
    /// This class allows interaction with an electronic file object.
    /// </summary>
    internal sealed class LFElectFile83 : LFElectFile
    {
        /// <summary>
        /// Each stream property below creates a new wrapper around the COM stream on every read.
        /// </summary>
        public LFElectFile83(LFSO83Lib.ILFElectFile electFile, LFConnection conn)
            : base(electFile, conn)
        { }

        private LFSO83Lib.LFElectFile LFSO
        {
            get
            {
                return (LFSO83Lib.LFElectFile)BackingObject;
            }
        }

        /// <summary>
        /// Gets the write stream associated with this electro file.
        /// </summary>
        public override LFElectFileWriteStream WriteStream
        {
            // Every access returns a new wrapper, so keep one reference while opening, writing and
            // closing.
            get { return new LFElectFileWriteStream83((BackingObject as LFSO83Lib.ILFElectFile).WriteStream, Connection); }
        }

        /// <summary>
        /// Gets the read stream associated with this electro file.
        /// </summary>
        public override LFElectFileReadStream ReadStream
        {
            get { return new LFElectFileReadStream83((BackingObject as LFSO83Lib.ILFElectFile).ReadStream, Connection); }
        }

        /// <summary>
        /// Gets whether the electro file is empty.
        /// </summary>
        public override bool IsEmpty
        {
            get { return (BackingObject as LFSO83Lib.ILFElectFile).IsEmpty; }
        }

        /// <summary>
        /// Gets or sets the file extension.
        /// </summary>
        public override string Extension
        {
            get
            {
                return (BackingObject as LFSO83Lib.ILFElectFile).Extension;
            }
            set
            {
                (BackingObject as LFSO83Lib.ILFElectFile).Extension = value;
            }
        }

        /// <summary>
        /// Writes the pending changes to the database.
        /// </summary>
        public override void Update()
        {
            (BackingObject as LFSO83Lib.ILFElectFile).Update();
        }

        /// <summary>
        /// Gets or sets the electfile mime type.
        /// </summary>
        public override string Mimetype
        {
            get
            {
                return (BackingObject as LFSO83Lib.ILFElectFile).MimeType;
            }
            set
            {
                (BackingObject as LFSO83Lib.ILFElectFile).MimeType = value;
            }
        }
}
    /// <summary>
    /// This class allows interaction with the electronic file object read stream.
    /// </summary>
    internal class LFElectFileReadStream83 : LFElectFileReadStream
    {
        internal LFElectFileReadStream83(LFSO83Lib.ILFElectFileReadStream backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        private LFSO83Lib.ILFElectFileReadStream LFSO
        {
            get
            {
                return (LFSO83Lib.ILFElectFileReadStream)BackingObject;
            }
        }

        #region ILFElectFileReadStream Members
        /// <summary>
        /// Gets the length.
        /// </summary>
        public override long DataLength
        {
            get
            {
                return LFSO.DataLength;
            }
        }

        /// <summary>
        /// Gets whether this stream is locked.
        /// </summary>
        public override bool IsLocked
        {
            get
            {
                return LFSO.IsLocked;
            }
        }

        /// <summary>
        /// Closes the stream.
        /// </summary>
        public override void Close()
        {
            LFSO.Close();
        }

        /// <summary>
        /// Exports the electro file associated with this stream to a physical file.
        /// </summary>
        /// <param name="filepath">The path where to store the file.</param>
        public override void Export(string filepath)
        {
            LFSO.Export(filepath);
        }

        /// <summary>
        /// Locks the stream for exclusive use and synchronization purposes.
        /// </summary>
        /// <param name="lockType"></param>
        public override void LockObject(LFLockType lockType)
        {
            LFSO.LockObject(Enum83.ToLFSO83(lockType));
        }

        /// <summary>
        /// Opens the stream for reading.
        /// </summary>
        public override void Open()
        {
            LFSO.Open();
        }

        /// <summary>
        /// Reads a specified number of bytes of data to a byte array.
        /// </summary>
        /// <param name="amountRequested">Amount of characters requested.</param>
        /// <returns>Characters returned.</returns>
        public override object ReadData(int amountRequested)
        {
            // The result is whatever the COM call returns, passed through untyped; callers cast it
            // themselves.
            return LFSO.ReadData(amountRequested);
        }

        /// <summary>
        /// Reads bytes from the stream and stores them in a variant array.
        /// </summary>
        /// <param name="buffer">a variant array</param>
        /// <returns>the actual number of bytes read</returns>
        public override int ReadToBuffer(ref Object buffer)
        {
            // The buffer is passed by reference so the COM call can replace it with the filled
            // array.
            return LFSO.ReadToBuffer(ref buffer);
        }

        /// <summary>
        /// Releases the stream lock.
        /// </summary>
        public override void UnlockObject()
        {
            LFSO.UnlockObject();
        }

        public override void Update()
        {
            LFSO.Update();
        }
        #endregion
    }

    /// <summary>
    /// This class allows interaction with the electronic file object write stream.
    /// </summary>
    internal class LFElectFileWriteStream83 : LFElectFileWriteStream
    {
        /// <summary>
        /// Wraps the write stream returned by the electronic file's WriteStream property.
        /// </summary>
        internal LFElectFileWriteStream83(LFSO83Lib.LFElectFileWriteStream writeStream, LFConnection connection)
            : base(writeStream, connection) { }

        private LFSO83Lib.LFElectFileWriteStream LFSO
        {
            get { return (LFSO83Lib.LFElectFileWriteStream)BackingObject; }
        }

        #region ILFElectFileWriteStream Members

        public override bool IsLocked
        {
            get { return (BackingObject as LFSO83Lib.ILFElectFileWriteStream).IsLocked; }
        }

        /// <summary>
        /// Gets whether the write stream is writable
        /// </summary>
        public override bool IsWritable
        {
            get { return (BackingObject as LFSO83Lib.ILFElectFileWriteStream).IsWritable; }
        }

        /// <summary>
        /// Determines the type of lock that is currently in place
        /// </summary>
        public override LFLockType LockType
        {
            // Converts the COM lock value into the common lock type.
            get { return Enum83.ParseLockType((BackingObject as LFSO83Lib.ILFElectFileWriteStream).LockType); }
        }

        public override void Close()
        {
            (BackingObject as LFSO83Lib.ILFElectFileWriteStream).Close();
        }

        /// <summary>
        /// Stores a file as the electro file.
        /// </summary>
        /// <param name="filepath">The path of the file</param>
        public override void Import(string filepath)
        {
            (BackingObject as LFSO83Lib.ILFElectFileWriteStream).Import(filepath);
        }

        /// <summary>
        /// Locks the stream for exclusive use.
        /// </summary>
        /// <param name="lockType">Specifies the type of lock to instantiate</param>
        public override void LockObject(LFLockType lockType)
        {
            (BackingObject as LFSO83Lib.ILFElectFileWriteStream).LockObject(Enum83.ToLFSO83(lockType));
        }

        /// <summary>
        /// Opens the write stream
        /// </summary>
        /// <param name="size">The number of bytes.</param>
        public override void Open(Int64 size)
        {
            (BackingObject as LFSO83Lib.ILFElectFileWriteStream).Open(size);
        }

        /// <summary>
        /// Releases the stream lock.
        /// </summary>
        public override void UnlockObject()
        {
            (BackingObject as LFSO83Lib.ILFElectFileWriteStream).UnlockObject();
        }

        /// <summary>
        /// Writes pending changes to the database.
        /// </summary>
        public override void Update()
        {
            (BackingObject as LFSO83Lib.ILFElectFileWriteStream).Update();
        }

        /// <summary>
        /// Write to this stream
        /// </summary>
        /// <param name="byteArray">An array of bytes to be written</param>
        public override void Write(Object byteArray)
        {
            (BackingObject as LFSO83Lib.ILFElectFileWriteStream).Write(byteArray);
        }
        #endregion
    }
}
