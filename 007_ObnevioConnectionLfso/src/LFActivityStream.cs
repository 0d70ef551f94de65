using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Represents the result of a query for activities.
	/// </summary>
	public abstract class LFActivityStream : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="conn">The connection associated with this object</param>
		protected LFActivityStream(object backingObject, LFConnection conn) : base(backingObject, conn) { }

		#region Implementation

		/// <summary>
		/// True when there are no more activities in the stream; otherwise, False.
		/// </summary>
		public abstract bool Eof { get; }

		/// <summary>
		/// Gets the next activity and returns the object shell (typed activity object).
		/// </summary>
		/// <returns>When Eof is False, this property returns the activity shell that corresponds to the next activity.</returns>
		public abstract LFActivity Next { get; }

		#endregion
	}
}
