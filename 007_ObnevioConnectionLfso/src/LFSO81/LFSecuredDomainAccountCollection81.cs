using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// Read-only view over an 8.1 collection of secured domain accounts.
    /// </summary>
    internal class LFSecuredDomainAccountCollection81 :
        LFSecuredDomainAccountCollection
    {
        internal LFSecuredDomainAccountCollection81(
            LFSO81Lib.ILFSecuredDomainAccountCollection backingObject,
            LFConnection connection)
            : base(backingObject, connection)
        { }

        private LFSO81Lib.ILFSecuredDomainAccountCollection LFSO
        {
            get { return (LFSO81Lib.ILFSecuredDomainAccountCollection)BackingObject; }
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
                // Each item is cast to a securable trustee, and the factory chooses the concrete
                // trustee wrapper; index range checks are left to the native collection.
                LFSO81Lib.ILFSecurableTrustee nativeTrustee = (LFSO81Lib.ILFSecurableTrustee)LFSO[index];
    
                return LFSecurableTrustee81.CreateTrustee(nativeTrustee, Connection);
            }
        }
    }
}
