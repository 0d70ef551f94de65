/*
 * Represents a domain account on a connection by passing trustee or account info unchanged to the
 * securable-trustee base.
 */
using Ra = Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFDomainAccountRA : LFSecurableTrusteeRA, ILFDomainAccount
    {
        internal LFDomainAccountRA(Ra.TrusteeInfo domainAccount, LFConnection connection)
            : base(domainAccount, connection)
        {
        }
        /// <summary>
        /// Account-info overload; neither constructor adds logic beyond forwarding.
        /// </summary>
        internal LFDomainAccountRA(Ra.AccountInfo info, LFConnection connection)
            : base(info, connection)
        {
        }
    }
}
