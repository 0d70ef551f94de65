/*
 * Exposes an LFSO80Lib collection of secured domain accounts as an indexed list of trustees,
 * wrapping each element only when it is read.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFSecuredDomainAccountCollection80 : LFSecuredDomainAccountCollection
    {
        internal LFSecuredDomainAccountCollection80(ILFSecuredDomainAccountCollection backingObject,
            LFConnection connection)
            :base(backingObject, connection)
        {
        }

        private ILFSecuredDomainAccountCollection LFSO
        {
            get { return (ILFSecuredDomainAccountCollection)BackingObject; }
        }

        public override int Count
        {
            get { return LFSO.Count; }
        }

        public override ILFSecurableTrustee this[int index]
        {
            get
            {
                // Each indexed read casts the COM item to the trustee interface and passes it to
                // LFSecurableTrustee80.CreateTrustee with this connection; index bounds are left
                // to the COM collection.
                LFSO80Lib.ILFSecurableTrustee trustee = (LFSO80Lib.ILFSecurableTrustee)LFSO[index];
                return LFSecurableTrustee80.CreateTrustee(trustee, Connection);
            }
        }
    }
}
