namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Tally of pages, images per page, service attributes for each page, and
	/// location references per page.
	/// </summary>
	public abstract class LFDocumentPageStats : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="conn">The connection associated with this object</param>
		protected LFDocumentPageStats(object backingObject, LFConnection conn) : base(backingObject, conn)
		{
		}

		#region Implementation

		/// <summary>The total number of pages in the document version.</summary>
		public abstract int PageCount { get; }

		/// <summary>The number of page layers that an image has if it was imported using the Page Importer.</summary>
		public abstract int ImageCount { get; }

		/// <summary>Gets the number of OCR text files associated with the entry.</summary>
		public abstract int TextCount { get; }

		/// <summary>Gets the number of location references (stored paths) associated with the entry.</summary>
		public abstract int LocationCount { get; }

		/// <summary>Gets the number of thumbnails associated with the entry.</summary>
		public abstract int ThumbnailCount { get; }

		#endregion
	}
}
