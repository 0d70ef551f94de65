using System;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// LFVersionData contains version information about an Entry.
	/// </summary>
	public abstract class LFVersionData : LFObject
	{
		/// <summary>
		/// Gets a value indicating whether [is latest version].
		/// </summary>
		/// <value><c>true</c> if [is latest version]; otherwise, <c>false</c>.</value>
		public abstract bool IsLatestVersion { get; }

		/// <summary>
		/// Gets the version.
		/// </summary>
		/// <value>The version.</value>
		public abstract int Version { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="LFVersionData"/> class.
		/// </summary>
		/// <param name="backingObject">The object that is wrapped by this class.</param>
		/// <param name="connection">The connection that this object is associated with.</param>
		protected LFVersionData(object backingObject, LFConnection connection) : base(backingObject, connection) { }
	}
}
