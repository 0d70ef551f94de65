namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Represents a Obnevio Access Control Entry
	/// </summary>
	public abstract class LFAccessControlEntry : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="conn">The connection associated with this object</param>
		protected LFAccessControlEntry(object backingObject, LFConnection conn) : base(backingObject, conn)
		{
		}

		#region Implementation

		/// <summary>Optional. Scope of the ACE.</summary>
		public abstract LFEntryAceScope Scope { get; set; }

		/// <summary>
		/// Sets or removes all permissions for this ACE.
		/// </summary>
		/// <param name="set">If true, sets all permissions. If false, removes all permissions. </param>
		public abstract void AllowAll(bool set);

		/// <summary>
		/// Sets or unsets the deny rights for all available access rights.
		/// </summary>
		/// <param name="set">True sets all deny permissions, false unsets all deny permissions.</param>
		public abstract void DenyAll(bool set);

		/// <summary>Determines if a specified right is allowed for the trustee. This does not include deny rights.</summary>
		/// <param name="right">The right to check</param>
		/// <returns>True if the specified access right is allowed for the ACE.</returns>
		public abstract bool GetIsAllowed(LFAccessRight right);

		/// <summary>Determines if a specified right is denied for the trustee. This does not include allow rights.</summary>
		/// <param name="right">The right to check</param>
		/// <returns>True if the specified access right is denied for the ACE.</returns>
		public abstract bool GetIsDenied(LFAccessRight right);

		/// <summary>Set if a access right is allowed for the trustee.</summary>
		/// <param name="right">The right to set.</param>
		/// <param name="allowed">Set to allow or disallowed</param>
		public abstract void SetIsAllowed(LFAccessRight right, bool allowed);

		/// <summary>Set if a access right is denied for the trustee.</summary>
		/// <param name="right">The right to set.</param>
		/// <param name="denied">Set to deny or not deny</param>
		public abstract void SetIsDenied(LFAccessRight right, bool denied);

		/// <summary>Gets the trustee for this ACE. Trustee will return in DOMAIN\user format.</summary>
		public abstract string TrusteeName { get; }

		#endregion
	}
}
