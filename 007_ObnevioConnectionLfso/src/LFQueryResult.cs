namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// A query result returned by performing a query on the Repository.
	/// </summary>
	public abstract class LFQueryResult : LFObject
	{
		/// <summary>
		/// Gets the number or results.
		/// </summary>
		/// <value>The number of results.</value>
		public abstract int Count { get; }

		/// <summary>
		/// Gets the result column value at the specified index.
		/// </summary>
		/// <param name="index">The index of the column for the current result.</param>
		/// <returns>The value of the column.</returns>
		public abstract string GetColumnByIndexAsString(int index);

		/// <summary>
        /// Gets the result column value at the specified index.
        /// </summary>
        /// <param name="index">The index of the column for the current result.</param>
        /// <returns>The value of the column.</returns>
		public abstract int GetColumnByIndexAsInt(int index);

		/// <summary>
		/// Moves to next query result in the result set.
		/// </summary>
		/// <returns></returns>
		public abstract bool MoveNext();

		/// <summary>
		/// Initializes a new instance of the <see cref="LFQueryResult"/> class.
		/// </summary>
		/// <param name="backingObject">The object that is wrapped by this class.</param>
		/// <param name="connection">The connection that this object is associated with.</param>
		protected LFQueryResult(object backingObject, LFConnection connection) : base(backingObject, connection) { }
	}
}
