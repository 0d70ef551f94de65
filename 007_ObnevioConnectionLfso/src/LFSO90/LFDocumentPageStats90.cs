using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
  /// <summary>
  /// A Obnevio SDK version 9.0 implementation of a ILFDocumentPageStats object.
  /// </summary>
  internal sealed class LFDocumentPageStats90 : LFDocumentPageStats
  {
    /// <summary>
    /// Initializes an instance of the LFDocumentPageStats object
    /// </summary>
    /// <param name="pageStats">The Obnevio COM API object that backs all functionality for this object</param>
    public LFDocumentPageStats90(LFSO90Lib.ILFDocumentPageStats pageStats, LFConnection conn) : base(pageStats, conn) { }

    /// <summary>
    /// The number of pages associated with the document.
    /// </summary>
    public override int PageCount
    { get { return this.LFSO.PageCount; } }

    /// <summary>
    /// The number of images in a document.
    /// </summary>
    public override int ImageCount
    { get { return this.LFSO.ImageCount; } }

    /// <summary>
    /// The number of files stored in the Obnevio system that contain text, but no annotations, in a document.
    /// </summary>
    public override int TextCount
    { get { return this.LFSO.TextCount; } }

    /// <summary>
    /// The number of location files stored in the Obnevio system, but no annotations, in a document.
    /// </summary>
    public override int LocationCount
    { get { return this.LFSO.LocationCount; } }

    /// <summary>
    /// The number of thumbnails in a document.
    /// </summary>
    public override int ThumbnailCount
    { get { return this.LFSO.ThumbnailCount; } }

    /// <summary>
    /// Casts the stored backing object on every access, so it must be an ILFDocumentPageStats; any
    /// other object makes every count property throw.
    /// </summary>
    private LFSO90Lib.ILFDocumentPageStats LFSO
    { get { return (LFSO90Lib.ILFDocumentPageStats)this.BackingObject; } }
  }
}
