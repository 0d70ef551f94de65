/*
 * Wraps an LFSO82 electronic file. Extension and MIME type reads and writes go straight to the COM
 * object, and ReadStream and WriteStream hand out new stream wrappers bound to the same
 * connection. Update forwards to the COM object's Update.
 */
namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// Defines a Obnevio Electronic File object.
    /// </summary>
    sealed internal class LFElectFile82 : LFElectFile
    {
        #region Constructors

        public LFElectFile82(LFSO82Lib.ILFElectFile electFile, LFConnection conn) : base(electFile, conn) { }

        #endregion Constructors

        #region Properties

        private LFSO82Lib.LFElectFile LFSO
        {
            get { return (LFSO82Lib.LFElectFile)BackingObject; }
        }

        public override LFElectFileWriteStream WriteStream
        {
            // Each read creates a new wrapper around the COM object's WriteStream; ReadStream
            // below behaves the same way with ReadStream.
            get { return new LFElectFileWriteStream82(LFSO.WriteStream, Connection); }
        }

        public override LFElectFileReadStream ReadStream
        {
            get { return new LFElectFileReadStream82(LFSO.ReadStream, Connection); }
        }

        public override bool IsEmpty
        {
            get { return LFSO.IsEmpty; }
        }
        public override string Extension
        {
            get { return LFSO.Extension; }
            set { LFSO.Extension = value; }
        }

        #endregion Properties

        #region Methods

        public override void Update()
        {
            LFSO.Update();
        }

        #endregion Methods

        #region Properties

        public override string Mimetype { get { return LFSO.MimeType; } set { LFSO.MimeType = value; } }

        #endregion
    }
}
