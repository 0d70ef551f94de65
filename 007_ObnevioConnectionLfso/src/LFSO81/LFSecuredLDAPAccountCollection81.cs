namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// Read-only view over an 8.1 collection of secured LDAP accounts.
    /// </summary>
    internal class LFSecuredLDAPAccountCollection81 : LFSecuredLDAPAccountCollection
    {
        internal LFSecuredLDAPAccountCollection81(LFSO81Lib.ILFSecuredLDAPAccountCollection backingObject, LFConnection connection)
            : base(backingObject, connection)
        { }

        private LFSO81Lib.ILFSecuredLDAPAccountCollection LFSO
        {
            get { return (LFSO81Lib.ILFSecuredLDAPAccountCollection)BackingObject; }
        }

        /// <summary>
        /// Gets the number of trustees.
        /// </summary>
        public override int Count { get { return LFSO.Count; } }

        /// <summary>
        /// Gets an item from the collection by index.
        /// </summary>
        /// <param name="index">The index to find.</param>
        /// <returns>The trustee at the given index.</returns>
        public override ILFSecurableTrustee this[int index]
        {
            get
            {
                // Each item is cast to a securable trustee and wrapped by the factory; the native
                // collection handles an out-of-range index.
                LFSO81Lib.ILFSecurableTrustee nativeTrustee = (LFSO81Lib.ILFSecurableTrustee)LFSO[index];
    
                return LFSecurableTrustee81.CreateTrustee(nativeTrustee, Connection);
            }
        }
    }
}
