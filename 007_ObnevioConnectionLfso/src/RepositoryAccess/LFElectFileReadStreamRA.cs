using System;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// This class wraps the electronic document read stream so the data of an electronic document can be read from the repository.
    /// </summary>
    internal class LFElectFileReadStreamRA : LFElectFileReadStream
    {
        /// <summary>
        /// Null until Open is called; ReadData and ReadToBuffer return null or 0 while it is unset.
        /// </summary>
        private System.IO.Stream readStream;

        /// <summary>
        /// This method initializes an instance of the LFElectFileReadStreamRA class from an EntryInfo and an LFConnection object.
        /// <param name='entryInfo'>
        /// The document to create a read stream from.
        /// </param>
        /// </summary>
        internal LFElectFileReadStreamRA(EntryInfo entryInfo, LFConnection connection) : base(entryInfo, connection) { }

        /// <summary>
        /// This property returns the size in byte of the data from LFElectFileReadStream.
        /// </summary>
        public override long DataLength
        {
            get
            {
                return Info.ElecDocumentSize;
            }
        }

        /// <summary>
        ///  This method determines whether there are any reads pending on this document.
        /// </summary>
        public override bool IsLocked
        {
            get
            {
                return Info.IsLocked;
            }
        }

        private DocumentInfo Info
        {
            get { return (DocumentInfo)BackingObject; }
        }

        /// <summary>
        /// This method closes the LFElectFileReadStream.
        /// </summary>
        public override void Close()
        {
            // Close can be called repeatedly and before Open; the field is not cleared afterwards.
            if (readStream != null)
            {
                readStream.Close();
            }
        }

        /// <summary>
        /// This method copys the bytes read by this LFElectFileReadStream to a file on the local disk.
        /// </summary>
        /// <param name="filepath">The path to export the file to.</param>
        public override void Export(string filepath)
        {
            String directory = System.IO.Path.GetDirectoryName(filepath);

            // Creates a missing parent folder so the FileStream can be made. A bare file name
            // gives an empty directory, which needs no folder to be created.
            if (!String.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            // FileMode.Create truncates any existing file. The sharing flags let other processes
            // read, write or delete it while the export runs.
            using (System.IO.FileStream fs = new System.IO.FileStream(filepath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete))
            {
                string mimetype;
                // This opens its own repository stream, apart from Open, so Export works whether
                // or not the wrapper is open.
                using (ObnevioReadStream read = this.Info.ReadEdoc(out mimetype))
                {
                    byte[] bytes = new byte[4096];
                    int eaten = read.Read(bytes, 0, bytes.Length);
                    // A Read result of 0 marks the end of the stream; any partial block is written
                    // with only the bytes that were read.
                    while (eaten != 0)
                    {
                        fs.Write(bytes, 0, eaten);
                        eaten = read.Read(bytes, 0, bytes.Length);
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
        /// This method opens the LFElectFileReadStream.
        /// </summary>
        public override void Open()
        {
            // Closes any earlier stream first so reopening does not leave it open.
            this.Close();
            string mimetype;
            readStream = Info.ReadEdoc(out mimetype);
        }

        /// <summary>
        /// This method reads a fixed amount of data into an object returned by this method.
        /// </summary>
        /// <param name="amountRequested">The amount of data requested.</param>
        /// <returns>An object containing data that has been read.</returns>
        public override object ReadData(int amountRequested)
        {
            // The buffer is trimmed to the number of bytes actually read, so after a short read
            // it holds only valid bytes.
            byte[] portion = new byte[amountRequested];
            if (readStream != null)
            {
                int read = readStream.Read(portion, 0, amountRequested);
                if (read < amountRequested)
                {
                    Array.Resize(ref portion, read);
                }
                return portion;
            }

            return null;
        }

        /// <summary>
        /// This method reads a specfic amount of data into a buffer from the ElectFile stream.
        /// </summary>
        /// <param name="buffer">The buffer to read the data into.</param>
        /// <returns>The amount of data read.</returns>
        public override int ReadToBuffer(ref object buffer)
        {
            // Any buffer that is not a byte array is ignored and the method returns 0.
            byte[] byteBuffer = buffer as byte[];

            if (byteBuffer != null && readStream != null)
            {
                // Reads at most the buffer length; 0 means end of stream.
                return readStream.Read(byteBuffer, 0, byteBuffer.Length);
            }

            return 0;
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

        protected override void Dispose(bool disposing)
        {
            this.Close();
            base.Dispose(disposing);
        }
    }
}
