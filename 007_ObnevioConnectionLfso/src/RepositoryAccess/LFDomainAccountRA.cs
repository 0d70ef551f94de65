using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    /// <summary>
    /// Implementation of ILFDomainAccount for RA
    /// </summary>
    internal class LFDomainAccountRA : LFSecurableTrusteeRA, ILFDomainAccount
    {
        /// <summary>
        /// Constructs the object
        /// </summary>
        internal LFDomainAccountRA(TrusteeInfo domainAccount, LFConnection connection) : base(domainAccount, connection) { }
    }
}
