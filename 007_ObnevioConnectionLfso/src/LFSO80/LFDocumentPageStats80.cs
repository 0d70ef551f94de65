/*
 * Exposes the page, image, text, location and thumbnail counts of a document through the
 * LFDocumentPageStats base by reading them from the wrapped LFSO80Lib object. Each getter asks the
 * library object again on every read, so the values match what it reports at that moment, because
 * nothing is cached here.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFDocumentPageStats80 : LFDocumentPageStats
    {
        public LFDocumentPageStats80(LFSO80Lib.ILFDocumentPageStats pageStats, LFConnection conn) : base(pageStats, conn)
        {
        }

        public override int PageCount
        {
            get
            {
                return LFSO.PageCount;
            }
        }

        public override int ImageCount
        {
            get
            {
                return LFSO.ImageCount;
            }
        }

        public override int TextCount
        {
            get
            {
                return LFSO.TextCount;
            }
        }

        public override int LocationCount
        {
            get
            {
                return LFSO.LocationCount;
            }
        }

        public override int ThumbnailCount
        {
            get
            {
                return LFSO.ThumbnailCount;
            }
        }

        /// <summary>
        /// Casts the base class's BackingObject on every access, relying on it still holding the
        /// ILFDocumentPageStats given to the constructor.
        /// </summary>
        private LFSO80Lib.ILFDocumentPageStats LFSO
        {
            get
            {
                return (LFSO80Lib.ILFDocumentPageStats)BackingObject;
            }
        }
    }
}
