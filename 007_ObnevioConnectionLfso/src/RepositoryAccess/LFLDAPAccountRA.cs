using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    /// <summary>
    /// Implementation of ILFLDAPAccount for RA
    /// </summary>
    internal class LFLDAPAccountRA : LFSecurableTrusteeRA, ILFLDAPAccount
    {
        /// <summary>
        /// Constructs the object
        /// </summary>
        internal LFLDAPAccountRA(TrusteeInfo ldapAccount, LFConnection connection) : base(ldapAccount, connection) { }
    }
}
