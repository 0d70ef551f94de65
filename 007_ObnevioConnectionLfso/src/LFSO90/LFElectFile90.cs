/*
 * Wraps a version 9.0 COM electronic-file object behind the shared LFElectFile type. Every member
 * reads, writes or calls straight through to the backing object, and the two stream properties
 * wrap what it returns in version 9.0 stream types that carry the same connection.
 */
using LFSO90Lib;
using Obnevio.Connection.Lfso.LFSO90;

namespace Obnevio.Connection.Lfso.LFSO90
{
    /// <summary>
    /// A Obnevio SDK version 9.0 implementation of a ILFElectFile object.
    /// </summary>
    internal sealed class LFElectFile90 : LFElectFile
    {
        public LFElectFile90(LFSO90Lib.ILFElectFile electFile, LFConnection conn) : base(electFile, conn) { }

        private LFSO90Lib.LFElectFile LFSO { get { return (LFSO90Lib.LFElectFile)this.BackingObject; } }

        public override LFElectFileWriteStream WriteStream
        {
            // Each read builds a new wrapper around the stream the backing object returns, so two
            // reads give two distinct wrapper objects.
            get { return new LFElectFileWriteStream90(LFSO.WriteStream, this.Connection); }
        }

        public override LFElectFileReadStream ReadStream
        {
            get { return new LFElectFileReadStream90(LFSO.ReadStream, this.Connection); }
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

        public override void Update()
        {
            LFSO.Update();
        }
        
        public override string Mimetype
        {
            get { return this.LFSO.MimeType; }
            set { this.LFSO.MimeType = value; }
        }
    }
}
