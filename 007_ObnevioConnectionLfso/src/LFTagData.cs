using Obnevio.ComponentModel;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// LFTagData represents the tags and notes applied to an Entry.
	/// </summary>
	public abstract class LFTagData : LFObject, IEnumerable<LFTag>
	{
		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public abstract int Count { get; }

		/// <summary>
		/// Adds a tag to the collection.
		/// </summary>
		/// <param name="tag">The tag to add to the collection.</param>
		/// <param name="notes">The notes text that goes with the tag.</param>
		public abstract void AddTag(LFTag tag, string notes);

		/// <summary>
		/// Gets a tag based on a numerical index.
		/// </summary>
		/// <param name="index">The index of the tag.</param>
		/// <returns>The selected tag.</returns>
		public abstract LFTag GetTag(int index);

		/// <summary>
		/// Gets the notes text associated with a tag.
		/// </summary>
		/// <param name="tag">The tag whose notes should be retrived.</param>
		/// <returns>The notes text associated with the tag.</returns>
		public abstract string GetNotes(LFTag tag);

		/// <summary>
		/// Gets the tag enumerator.
		/// </summary>
		/// <returns>An enumerator containing all the tags.</returns>
		public abstract IEnumerator<LFTag> GetEnumerator();

		/// <summary>
		/// Removes the tag.
		/// </summary>
		/// <param name="tag">The tag to be removed.</param>
		public abstract void RemoveTag(LFTag tag);

		/// <summary>
		/// Sets the notes for a tag.
		/// </summary>
		/// <param name="tag">The tag to have its notes changed.</param>
		/// <param name="value">The value of the notes</param>
		public abstract void SetNotes(LFTag tag, string value);

		/// <summary>
		/// Updates this instance.
		/// </summary>
		public abstract void Update();

		/// <summary>
		/// Initializes a new instance of the <see cref="LFTagData"/> class.
		/// </summary>
		/// <param name="backingObject">The object that is wrapped by this class.</param>
		/// <param name="conn">The connection that this object is associated with.</param>
		protected LFTagData(object backingObject, LFConnection conn) : base(backingObject, conn) { }

		#region IEnumerable Members

		/// <summary>
		/// The non-generic IEnumerable must hand back the same LFTag sequence as the generic
		/// GetEnumerator. Forwarding keeps one enumeration path, so foreach over either interface
		/// gives the same tags in the same order. The order is whatever the subclass defines.
		/// Removing this would leave the interface unimplemented.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}
}
