namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// A tag that is defined on the server.
	/// </summary>
	public abstract class LFTag : LFObject
	{
		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public abstract string Description { get; set; }

		/// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>The ID.</value>
		public abstract int ID { get; }

		/// <summary>
		/// Gets or sets whether or not the tag is secure.
		/// </summary>
		/// <value><c>true</c> if the tag is secure; otherwise, <c>false</c>.</value>
		public abstract bool IsSecure { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public abstract string Name { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="LFTag"/> class.
		/// </summary>
		/// <param name="backingObject">The object that is wrapped by this class.</param>
		/// <param name="conn">The connection that this object is associated with.</param>
		protected LFTag(object backingObject, LFConnection conn) : base(backingObject, conn) { }
	}
}
