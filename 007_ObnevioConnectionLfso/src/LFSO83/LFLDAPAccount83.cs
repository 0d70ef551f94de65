namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Encapsulates an LDAP account that is a member of the Preconfigured Groups set.
	/// </summary>
	internal class LFLDAPAccount83 : LFSecurableTrustee83, ILFLDAPAccount
	{
		/// <summary>
		/// Adds nothing to LFSecurableTrustee83 but a typed view of the backing object as
		/// ILFLDAPAccount.
		/// </summary>
		public LFLDAPAccount83(LFSO83Lib.ILFLDAPAccount backingObject, LFConnection connection)
			: base((LFSO83Lib.ILFSecurableTrustee)backingObject, connection)
		{
		}

		#region Private Properties

		private LFSO83Lib.ILFLDAPAccount LFSO
		{
			get { return (LFSO83Lib.ILFLDAPAccount)BackingObject; }
		}

		#endregion // Private Properties
	}
}
