/*
 * Read-only page statistics for a document from the 8.1 library. Each of the five counts is
 * fetched from the library object on every read, with nothing cached.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFDocumentPageStats81 : LFDocumentPageStats
    {
        public LFDocumentPageStats81(LFSO81Lib.ILFDocumentPageStats pageStats, LFConnection conn)
            : base(pageStats, conn)
        { }

        public override int PageCount =>
            this.LFSO.PageCount;

        public override int ImageCount =>
            this.LFSO.ImageCount;

        public override int TextCount =>
            this.LFSO.TextCount;

        public override int LocationCount =>
            this.LFSO.LocationCount;

        public override int ThumbnailCount =>
            this.LFSO.ThumbnailCount;

        private LFSO81Lib.ILFDocumentPageStats LFSO =>
            (LFSO81Lib.ILFDocumentPageStats)this.BackingObject;
    }
}
