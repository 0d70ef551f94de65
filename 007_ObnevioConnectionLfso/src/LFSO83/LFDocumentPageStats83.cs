/*
 * Exposes a document's page, image, text, location and thumbnail counts by reading each one from
 * the wrapped LFSO83Lib page-stats object on every get, with nothing cached.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFDocumentPageStats83 : LFDocumentPageStats
    {
        #region ILFDocumentPageStats Members
       public LFDocumentPageStats83(LFSO83Lib.ILFDocumentPageStats pageStats, LFConnection conn)
            : base(pageStats, conn)
        {
        }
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
        /// Casts the stored BackingObject back to the LFSO83Lib interface on each access, so an
        /// object of any other type makes every count getter throw InvalidCastException.
        /// </summary>
        private LFSO83Lib.ILFDocumentPageStats LFSO
        {
            get
            {
                return (LFSO83Lib.ILFDocumentPageStats)BackingObject;
            }
        }
        #endregion
    }
}
