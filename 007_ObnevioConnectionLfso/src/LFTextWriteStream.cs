namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// A write stream used to store binary data in an LFText.
	/// </summary>
	public abstract class LFTextWriteStream : LFObject
	{
		/// <summary>
		/// Gets a value indicating whether this instance is locked.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is locked; otherwise, <c>false</c>.
		/// </value>
		public abstract bool IsLocked { get; }

		/// <summary>
		/// Closes this instance.
		/// </summary>
		public abstract void Close();

		/// <summary>
		/// Imports the specified filepath.
		/// </summary>
		/// <param name="filepath">The filepath.</param>
		public abstract void Import(string filepath);


		/// <summary>
		/// Opens the specified size.
		/// </summary>
		/// <param name="size">The size.</param>
		public abstract void Open(long size);

		/// <summary>
		/// Updates this instance.
		/// </summary>
		public abstract void Update();

		/// <summary>
		/// Writes the specified byte array.
		/// </summary>
		/// <param name="byteArray">The byte array.</param>
		public abstract void Write(object byteArray);


		/// <summary>
		/// Initializes a new instance of the <see cref="LFTextWriteStream"/> class.
		/// </summary>
		/// <param name="backingObject">The object that is wrapped by this class.</param>
		/// <param name="connection">The connection that this object is associated with.</param>
		protected LFTextWriteStream(object backingObject, LFConnection connection) : base(backingObject, connection) { }
	}
}
