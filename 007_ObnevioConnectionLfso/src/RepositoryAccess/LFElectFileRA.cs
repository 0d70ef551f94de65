using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Class that wraps the DocumentInfo class with electronic document for Obnevio 8.
    /// </summary>
    internal class LFElectFileRA : LFElectFile
    {
        /// <summary>
        /// This method initializes an instance of LFElectFileRA.
        /// </summary>
        /// <param name="entry">
        /// EntryInfo object that has already been instantiated.
        /// </param>
        internal LFElectFileRA(EntryInfo entry, LFConnection connection)
            : base(entry, connection) { }

        /// <summary>
        /// This property returns the native extension of the electronic document.
        /// </summary>
        public override string Extension
        {
            get 
            {
                // Reads and writes go straight to the document info; they are not persisted until
                // Update is called.
                return this.Info.Extension;
            }
            set
            {
                this.Info.Extension = value;
            }
        }

        /// <summary>
        /// This property returns the mimetype of the MIME element.
        /// </summary>
        public override string Mimetype
        {
            get 
            {
                return this.Info.MimeType;
            }
            set
            {
                this.Info.MimeType = value;
            }
        }

        /// <summary>
        /// This property returns an LFElectFileWriteStream which can be used to write data to this electronic document.
        /// </summary>
        public override LFElectFileWriteStream WriteStream
        {
            get
            {
                // Each read returns a new, unopened stream wrapper, so the caller must open, close
                // and dispose it.
                return new LFElectFileWriteStreamRA(this.Info, this.Connection);
            }
        }

        /// <summary>
        /// This property returns an LFElectFileReadStream which can be used to read data from this electronic document.
        /// </summary>
        public override LFElectFileReadStream ReadStream
        {
            get 
            {
                // A new wrapper is made on every read; the property does not hand out a shared
                // stream.
                return new LFElectFileReadStreamRA(this.Info, this.Connection); 
            }
        }

        /// <summary>
        /// This property indicates whether the document has no electronic file.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                // True when the document has no electronic part.
                return !Info.IsElectronicDocument;
            }
        }

        private DocumentInfo Info
        {
            get { return (DocumentInfo)this.BackingObject; }
        }

        /// <summary>
        /// This method updates the backing object to the repository.
        /// </summary>
        public override void Update()
        {
           // Saves the pending Extension and Mimetype changes.
           Info.Save();
        }
    }
}
