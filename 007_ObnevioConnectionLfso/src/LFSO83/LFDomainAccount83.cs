/*
 * Wraps an LFSO83Lib domain account as an ILFDomainAccount. All of its trustee members come from
 * LFSecurableTrustee83, and this class adds only the typed constructor.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal class LFDomainAccount83 : LFSecurableTrustee83, ILFDomainAccount
    {
        #region ILFDomainAccount Members

        public LFDomainAccount83(LFSO83Lib.ILFDomainAccount backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        private LFSO83Lib.ILFDomainAccount LFSO
        {
            get { return (LFSO83Lib.ILFDomainAccount)BackingObject; }
        }

        #endregion
    }
}
