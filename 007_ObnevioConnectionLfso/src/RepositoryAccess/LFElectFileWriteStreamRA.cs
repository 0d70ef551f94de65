using System.Linq;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// This class wraps the electronic document write stream so data can be written to the repository.
    /// </summary>
    internal class LFElectFileWriteStreamRA : LFElectFileWriteStream
    {
        /// <summary>
        /// Set by Open; Write does nothing while it is null.
        /// </summary>
        private System.IO.Stream writeStream;

        /// <summary>
        /// This method initializes an instance from an EntryInfo object and an LFConnection object.
        /// </summary>
        /// <param name="entryInfo">
        /// The document to create a write stream from.
        /// </param>
        /// <param name="connection">
        /// The LFConnection to be used internally.
        /// </param>
        internal LFElectFileWriteStreamRA(EntryInfo entryInfo, LFConnection connection) : base(entryInfo, connection) { }

        /// <summary>
        /// This property determines whether there are any reads pending on this document.
        /// </summary>
        public override bool IsLocked
        {
            get { return Info.IsLocked; }
        }

        /// <summary>
        /// This property determines whether data can be written to the retrieved LFElectFileWriteStream object.
        /// </summary>
        public override bool IsWritable
        {
            // Always writable; the lock state is not checked.
            get { return true; }
        }

        /// <summary>
        /// This property returns the type of lock that was created on the retrieved LFElectFileWriteStream.
        /// </summary>
        public override LFLockType LockType
        {
            // A fixed value, not the lock actually taken through LockObject.
            get { return LFLockType.ConsistentRead; }
        }

        private DocumentInfo Info { get { return (DocumentInfo)this.BackingObject; } }

        /// <summary>
        /// This method closes the LFElectFileWriteStream.
        /// </summary>
        public override void Close()
        {
            if (writeStream != null)
            {
                writeStream.Close();
            }
        }

        /// <summary>
        /// This method copys the bytes from a file on to the local disk to the write in this LFElectFileWriteStream.
        /// </summary>
        /// <param name="filepath">The path to import the file from.</param>
        public override void Import(string filepath)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(filepath);
            // A missing file is ignored without an error.
            if (file.Exists)
            {
                byte[] bytes = new byte[4096];

                using (System.IO.Stream reader = file.OpenRead())
                using (System.IO.Stream writer = this.Info.WriteEdoc(this.Info.Extension, file.Length))
                {
                    int eaten = reader.Read(bytes, 0, bytes.Length);
                    // Copies in 4096-byte blocks until Read returns 0.
                    while (eaten != 0)
                    {
                        writer.Write(bytes, 0, eaten);
                        eaten = reader.Read(bytes, 0, bytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// This method locks the electronic document object using a lock type.
        /// </summary>
        /// <param name="lockType">The lock type to lock the electronic document object with.</param>
        public override void LockObject(LFLockType lockType)
        {
            Info.Lock(lockType.ToLFSORA());
        }

        /// <summary>
        /// This method opens the LFElectFileWriteStream.
        /// </summary>
        public override void Open(long size)
        {
            // Replaces any earlier writeStream without closing it; the size should match the total
            // bytes written afterwards.
            writeStream = Info.WriteEdoc(Info.Extension, size);
        }

        /// <summary>
        /// This method unlocks the electronic document object, assuming it was locked.
        /// </summary>
        public override void UnlockObject()
        {
            Info.Unlock();
        }

        /// <summary>
        /// This method updates the backing object to the repository.
        /// </summary>
        public override void Update()
        {
            Info.Save();
        }

        /// <summary>
        /// This method writes a block of bytes into the LFElectFileWriteStream from a byte array.
        /// </summary>
        /// <param name="byteArray">An object containing a byte array to read data from.</param>
        public override void Write(object byteArray)
        {
            if (writeStream != null && byteArray is byte[])
            {
                // Writes the whole array; a non-byte-array argument is ignored.
                writeStream.Write((byte[])byteArray, 0, ((byte[])byteArray).Length);
            }
        }

        protected override void Dispose(bool disposing)
        {
            this.Close();
            base.Dispose(disposing);
        }
    }
}
