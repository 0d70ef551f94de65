/*
 * Reports a document's page statistics (counts of pages, images, text, locations and thumbnails)
 * by reading each count from the wrapped LFSO82 page-stats COM object whenever a property is read,
 * with no caching.
 */
namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFDocumentPageStats82 : LFDocumentPageStats
    {
        public LFDocumentPageStats82(LFSO82Lib.ILFDocumentPageStats pageStats, LFConnection conn) : base(pageStats, conn) { }

        public override int PageCount
        {
            get { return LFSO.PageCount; }
        }
        public override int ImageCount
        {
            get { return LFSO.ImageCount; }
        }
        public override int TextCount
        {
            get { return LFSO.TextCount; }
        }
        public override int LocationCount
        {
            get { return LFSO.LocationCount; }
        }
        public override int ThumbnailCount
        {
            get { return LFSO.ThumbnailCount; }
        }

        /// <summary>
        /// Single cast point from BackingObject to the LFSO82 interface, used by every count
        /// property above.
        /// </summary>
        private LFSO82Lib.ILFDocumentPageStats LFSO
        {
            get { return (LFSO82Lib.ILFDocumentPageStats)BackingObject; }
        }
    }
}
