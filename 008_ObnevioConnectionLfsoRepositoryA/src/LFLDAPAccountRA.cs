/*
 * Exposes an LDAP account as a securable trustee. Both constructors pass their info straight to
 * LFSecurableTrusteeRA, and the class adds no members of its own.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFLDAPAccountRA : LFSecurableTrusteeRA, ILFLDAPAccount
    {
        #region Constructor
        internal LFLDAPAccountRA(TrusteeInfo ldapAccount,              
            LFConnection connection):base(ldapAccount, connection)
        {

        }

        internal LFLDAPAccountRA(AccountInfo info, LFConnection connection)
            : base(info, connection)
        {
        }
        #endregion
    }
}
