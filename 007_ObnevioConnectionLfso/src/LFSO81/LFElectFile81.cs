/*
 * Adapts an LFSO81 electronic file to the LFElectFile base. Each property and Update are forwarded
 * to the backing object, and its read and write streams are wrapped in the 81-level stream
 * adapters, which share this file's connection.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFElectFile81 : LFElectFile
    {
        #region Constructors

        public LFElectFile81(LFSO81Lib.ILFElectFile electFile, LFConnection conn)
            : base(electFile, conn)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.LFElectFile LFSO
        {
            get { return (LFSO81Lib.LFElectFile)this.BackingObject; }
        }

        /// <summary>
        /// Each read of this property builds a new wrapper around the stream the backing object
        /// returns, so two reads give two distinct wrapper objects; ReadStream behaves the same
        /// way.
        /// </summary>
        public override LFElectFileWriteStream WriteStream
        {
            get { return new LFElectFileWriteStream81(this.LFSO.WriteStream, this.Connection); }
        }

        public override LFElectFileReadStream ReadStream
        {
            get { return new LFElectFileReadStream81(this.LFSO.ReadStream, this.Connection); }
        }

        public override bool IsEmpty
        {
            get { return this.LFSO.IsEmpty; }
        }

        public override string Extension
        {
            get { return this.LFSO.Extension; }
            set { this.LFSO.Extension = value; }
        }

        #endregion Properties

        #region Methods

        public override void Update()
        {
            this.LFSO.Update();
        }

        #endregion Methods

        #region Mimetype

        /// <summary>
        /// Maps the base class's Mimetype spelling onto the backing object's MimeType property for
        /// both reading and writing.
        /// </summary>
        public override string Mimetype
        {
            get
            {
                return this.LFSO.MimeType;
            }
            set
            {
                this.LFSO.MimeType = value;
            }
        }

        #endregion Mimetype
    }
}
