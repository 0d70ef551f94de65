/*
 * Wraps an LFSO90Lib LDAP account as a securable trustee. The account is passed to the base as
 * ILFSecurableTrustee, and a typed accessor for the account interface is kept.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFLDAPAccount90 : LFSecurableTrustee90, ILFLDAPAccount
    {
        public LFLDAPAccount90(LFSO90Lib.ILFLDAPAccount backingObject, LFConnection connection) :
            base((LFSO90Lib.ILFSecurableTrustee)backingObject, connection)
        {
        }
       
        private LFSO90Lib.ILFLDAPAccount LFSO
        {
            get { return (LFSO90Lib.ILFLDAPAccount)BackingObject; }
        }
   
    }
}
