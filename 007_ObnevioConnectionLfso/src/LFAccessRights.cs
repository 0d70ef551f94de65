using System;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Defines a collection of access control entries
	/// </summary>
	public abstract class LFAccessRights : LFObject, System.Collections.Generic.IEnumerable<LFAccessControlEntry>
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="conn">The connection associated with this object</param>
		protected LFAccessRights(object backingObject, LFConnection conn) : base(backingObject, conn)
		{
		}

		#region Implementation

		/// <summary>True to disable propagation to child folders, false to propagate to child folders</summary>
		public abstract bool ApplyRecursively { set; }

		/// <summary>Adds a new ACE for a specified trustee.</summary>
		/// <param name="trustee">
		/// The trustee to add. This parameter must be in the format of 
		/// domain\user or domain\group. DOMAIN\everyone is a special value
		/// that represents everyone.
		/// </param>
		/// <param name="scope">The scope (RPN only) for the ACE.</param>
		public abstract LFAccessControlEntry AddAccessControlEntryByName(string trustee, LFEntryAceScope scope);

		/// <summary>Gets the number of ACEs in the list</summary>
		public abstract int Count { get; }

		/// <summary>Determines if this object is inheriting the rights of its parent entry. Setting this to FALSE imports a copy of the parent's ACL. LFAccessRights Interface</summary>
		public abstract bool InheritsRights { get; set; }

		/// <summary>Indexer for the collection</summary>
		/// <param name="index">Index of the collection</param>
		public abstract LFAccessControlEntry GetItem(int index);

		/// <summary>Enumerate the list</summary>
		public abstract System.Collections.Generic.IEnumerator<LFAccessControlEntry> GetEnumerator();

		/// <summary>Removes an ACE from the access control list.</summary>
		/// <param name="ace">The ACE representing the user or group that should be removed from the access control list.</param>
		public abstract void RemoveAccessControlEntry(LFAccessControlEntry ace);

		/// <summary>Retrieves the ACE corresponding to the specified trustee for the entry.</summary>
		/// <param name="trustee">
		/// The trustee to retrieve. This parameter must be in the 
		/// domain\user or domain\group format. DOMAIN\everyone is a special value
		/// that represents everyone.
		/// </param>
		/// <param name="scope">The scope to match (RPN only).</param>
		/// <param name="obj">Placeholder, not used.</param>
		/// <returns>New created ACE. Throws an exception if the ACE if not found.</returns>
		public abstract LFAccessControlEntry RetrieveAccessControlEntryByName(string trustee, LFEntryAceScope scope, object obj);

		/// <summary>Updates the access rights of the entry</summary>
		public abstract void Update();
	
		/// <summary>
		/// IEnumerable&lt;T&gt; inherits the non-generic IEnumerable, so this explicit
		/// implementation is required. It forwards to the abstract generic GetEnumerator, which
		/// keeps that method the single override point. A non-generic foreach, or LINQ's Cast and
		/// OfType, therefore walks the same sequence of ACEs as a typed foreach.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The IEnumerator<LFAccessControlEntry> returned here already implements the
			// non-generic IEnumerator, so it is returned unwrapped.
			return GetEnumerator();
		}
		#endregion
	}
}
