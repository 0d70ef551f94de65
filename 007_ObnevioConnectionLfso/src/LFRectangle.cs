namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// A rectangle that is defined by its bottum, top, left, and right values.
	/// </summary>
	/// <remarks>
	/// The LFRectangle object is a rectangle that is defined by the Top, Left, Bottom, and 
	/// Right member variables. The Width and Height are calculated based on these values.
	/// </remarks>
	public abstract class LFRectangle : LFObject
	{
		/// <summary>
		/// Gets or sets the bottom.
		/// </summary>
		/// <value>The bottom value.</value>
		public abstract int Bottom { get; set; }

		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <value>The height.</value>
		public abstract int Height { get; }

		/// <summary>
		/// Gets or sets the left.
		/// </summary>
		/// <value>The left value.</value>
		public abstract int Left { get; set; }

		/// <summary>
		/// Gets or sets the right.
		/// </summary>
		/// <value>The right.</value>
		public abstract int Right { get; set; }

		/// <summary>
		/// Gets or sets the top.
		/// </summary>
		/// <value>The top.</value>
		public abstract int Top { get; set; }

		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <value>The width.</value>
		public abstract int Width { get; }

		/// <summary>
		/// Subclasses pass in the COM object they wrap. Only Top, Left, Bottom and Right can be
		/// set, because Width and Height are read-only and derived from those four.
		/// </summary>
		protected LFRectangle(object backingObject, LFConnection conn) : base(backingObject, conn) { }
	}
}
