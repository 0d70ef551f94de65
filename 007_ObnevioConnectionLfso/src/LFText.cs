namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// LFText encapsulates text stored in the Electronic Document component.
	/// </summary>
	public abstract class LFText : LFObject
	{
		/// <summary>
		/// Gets the write stream for this text element.
		/// </summary>
		/// <value>The write stream for this text element.</value>
		public abstract LFTextWriteStream WriteStream { get; }

		/// <summary>
		/// Gets the read stream for this text element.
		/// </summary>
		/// <value>The read stream for this text element.</value>
		public abstract LFTextReadStream ReadStream { get; }

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public abstract string Text { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="LFText"/> class.
		/// </summary>
		/// <param name="backingObject">The object that is wrapped by this class.</param>
		/// <param name="connection">The connection that this object is associated with.</param>
		protected LFText(object backingObject, LFConnection connection) : base(backingObject, connection) { }
	}
}
