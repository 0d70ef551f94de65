
/*
 * Read-only view of one request returned by the 8.1 briefcase importer. Numeric fields are read
 * straight from the library object on each access. SeekOrigin and Type are converted through
 * Enum81 into this library's own enum types on every read.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFBriefcaseRequest81 : LFBriefcaseRequest
    {
        internal LFBriefcaseRequest81(LFSO81Lib.ILFBriefcaseRequest request, LFConnection connection)
            : base(request, connection)
        { }

        public override int DataAmount =>
            this.Request.DataAmount;

        public override int ProcessingProgress =>
            this.Request.ProcessingProgress;

        public override long SeekOffset =>
            this.Request.SeekOffset;

        public override LFSeekOrigin SeekOrigin =>
            Enum81.ParseSeekOrigin(this.Request.SeekOrigin);

        public override LFBriefcaseRequestType Type =>
            Enum81.ParseLFBriefcaseRequestType(this.Request.Type);

        private LFSO81Lib.ILFBriefcaseRequest Request =>
            (LFSO81Lib.ILFBriefcaseRequest)this.BackingObject;
    }
}
