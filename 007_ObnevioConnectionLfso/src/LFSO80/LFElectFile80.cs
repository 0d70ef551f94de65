/*
 * Wraps a document's electronic file from LFSO80Lib behind LFElectFile. Emptiness, extension and
 * MIME type are forwarded to the library object, and version-specific read and write stream
 * wrappers are handed out. The backing object is held as the LFSO80Lib.LFElectFile class and cast
 * to ILFElectFile for every member it uses. Update is passed straight to the library.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFElectFile80 : LFElectFile
    {
        #region Constructors

        public LFElectFile80(LFSO80Lib.ILFElectFile electFile, LFConnection conn)
            : base(electFile, conn)
        {
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Each read asks the library for its write stream and returns a new
        /// LFElectFileWriteStream80 around it. The result is cast to the
        /// LFSO80Lib.LFElectFileWriteStream class, the type that wrapper's constructor takes.
        /// </summary>
        public override LFElectFileWriteStream WriteStream
        {
            get
            {
                return new LFElectFileWriteStream80((LFSO80Lib.LFElectFileWriteStream)((LFSO80Lib.ILFElectFile)LFSO).WriteStream, Connection);
            }
        }

        /// <summary>
        /// As with WriteStream, a new LFElectFileReadStream80 is built on every access, here around
        /// the ILFElectFileReadStream interface.
        /// </summary>
        public override LFElectFileReadStream ReadStream
        {
            get
            {
                return new LFElectFileReadStream80((LFSO80Lib.ILFElectFileReadStream)((LFSO80Lib.ILFElectFile)LFSO).ReadStream, Connection);
            }
        }

        public override bool IsEmpty
        {
            get
            {
                return ((LFSO80Lib.ILFElectFile)LFSO).IsEmpty;
            }
        }

        public override string Extension
        {
            get
            {
                return ((LFSO80Lib.ILFElectFile)LFSO).Extension;
            }
            set
            {
                ((LFSO80Lib.ILFElectFile)LFSO).Extension = value;
            }
        }

        #endregion

        #region Methods

        public override void Update()
        {
            ((LFSO80Lib.ILFElectFile)LFSO).Update();
        }

        #endregion

        #region Private Members

        private LFSO80Lib.LFElectFile LFSO
        {
            get { return (LFSO80Lib.LFElectFile)BackingObject; }
        }
        #endregion

        /// <summary>
        /// Maps to the library's MimeType member, which differs from this property's name only in
        /// casing.
        /// </summary>
        public override string Mimetype
        {
            get
            {
                return ((LFSO80Lib.ILFElectFile)LFSO).MimeType;
            }
            set
            {
                ((LFSO80Lib.ILFElectFile)LFSO).MimeType = value;
            }
        }
    }
}
