/*
 * Presents a document's page statistics as LFDocumentPageStats, reading each count from the
 * DocumentStatistics backing object on every access.
 */
using Obnevio.RepositoryAccess;
using System;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFDocumentPageStatsRA : LFDocumentPageStats
      {
        internal LFDocumentPageStatsRA(DocumentStatistics documentStatistics, LFConnection connection)
            : base(documentStatistics, connection)
        {
        }

        public override Int32 PageCount
        {
            get { return Info.PageCount; }
        }

        public override Int32 ImageCount
        {
            // The image count comes from ImagePageCount, and the text and location counts below
            // come from their own per-page fields.
            get { return Info.ImagePageCount; }
        }

        public override Int32 TextCount
        {
            get { return Info.TextPageCount; }
        }

        public override Int32 LocationCount
        {
            get { return Info.LocationsPageCount; }
        }

        public override Int32 ThumbnailCount
        {
            get { return Info.ThumbnailCount; }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the backing object is not a DocumentStatistics.
        /// </summary>
        private DocumentStatistics Info
        {
            get { return (DocumentStatistics)BackingObject; }
        }
    }
}
