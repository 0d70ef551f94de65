namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// A read stream used to retrieve binary data from an LFText.
	/// </summary>
	public abstract class LFTextReadStream : LFObject
	{
		/// <summary>
		/// Gets the length of the data.
		/// </summary>
		/// <value>The length of the data.</value>
		public abstract long DataLength { get; }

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
		/// Exports the specified filepath.
		/// </summary>
		/// <param name="filepath">The filepath.</param>
		public abstract void Export(string filepath);

		/// <summary>
		/// Opens this instance.
		/// </summary>
		public abstract void Open();

		/// <summary>
		/// Reads the data.
		/// </summary>
		/// <param name="amountRequested">The amount requested.</param>
		/// <returns></returns>
		public abstract object ReadData(int amountRequested);

		/// <summary>
		/// Reads to buffer.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <returns></returns>
		public abstract int ReadToBuffer(ref object buffer);


		/// <summary>
		/// Updates this instance.
		/// </summary>
		public abstract void Update();

		/// <summary>
		/// Initializes a new instance of the <see cref="LFTextReadStream"/> class.
		/// </summary>
		/// <param name="backingObject">The object that is wrapped by this class.</param>
		/// <param name="connection">The connection that this object is associated with.</param>
		protected LFTextReadStream(object backingObject, LFConnection connection) : base(backingObject, connection) { }
	}
}
