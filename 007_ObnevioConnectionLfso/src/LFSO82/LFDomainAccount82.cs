/*
 * Represents a domain trustee. All of its behaviour comes from LFSecurableTrustee82, whose
 * CreateTrustee builds this type when the trustee type is Trustee_AD.
 */
namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFDomainAccount82 : LFSecurableTrustee82, ILFDomainAccount
    {
        #region Constructors

        public LFDomainAccount82(LFSO82Lib.ILFDomainAccount backingObject, LFConnection connection) : base((LFSO82Lib.ILFSecurableTrustee)backingObject, connection) { }

        #endregion Constructors

        #region Properties

        private LFSO82Lib.ILFDomainAccount LFSO
        {
            get { return (LFSO82Lib.ILFDomainAccount)BackingObject; }
        }

        #endregion Properties
    }
}
