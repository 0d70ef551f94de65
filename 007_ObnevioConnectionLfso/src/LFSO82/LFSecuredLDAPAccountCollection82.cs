/*
 * Gives indexed access to the LDAP accounts held in an 8.2 secured-account collection, turning
 * each item into a trustee wrapper when it is read.
 */
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;


namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFSecuredLDAPAccountCollection82 : LFSecuredLDAPAccountCollection
    {
        internal LFSecuredLDAPAccountCollection82(LFSO82Lib.ILFSecuredLDAPAccountCollection backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }
        private LFSO82Lib.ILFSecuredLDAPAccountCollection LFSO
        {
            get
            {
                return ((LFSO82Lib.ILFSecuredLDAPAccountCollection)this.BackingObject);
            }
        }

        public override int Count
        {
            get
            {
                return this.LFSO.Count;
            }
        }

        /// <summary>
        /// The index goes to the backing collection unchanged, so that collection decides its base
        /// and range. The item is cast to the 8.2 trustee interface, and
        /// LFSecurableTrustee82.CreateTrustee chooses the wrapper type.
        /// </summary>
        public override ILFSecurableTrustee this[int index]
        {
            get
            {
                LFSO82Lib.ILFSecurableTrustee trustee =  (LFSO82Lib.ILFSecurableTrustee)LFSO[index];
                return LFSecurableTrustee82.CreateTrustee(trustee, this.Connection);
            }
        }
    }
}
