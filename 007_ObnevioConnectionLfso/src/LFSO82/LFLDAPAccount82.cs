/*
 * Presents an 8.2 LDAP account as a securable trustee. All trustee behaviour comes from
 * LFSecurableTrustee82, and this class adds only a typed view of the backing object.
 */
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFLDAPAccount82 : LFSecurableTrustee82, ILFLDAPAccount
    {
        public LFLDAPAccount82(LFSO82Lib.ILFLDAPAccount backingObject, LFConnection connection) : base(backingObject, connection)
        {
        }

        private LFSO82Lib.ILFLDAPAccount LFSO
        {
            get
            {
                return ((LFSO82Lib.ILFLDAPAccount)this.BackingObject);
            }
        }
    }
}
