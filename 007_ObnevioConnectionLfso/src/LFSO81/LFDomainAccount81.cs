/*
 * Wraps a domain trustee object from the LFSO81 library, getting every attribute, tag and
 * group-name member from LFSecurableTrustee81 and adding no behaviour of its own.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFDomainAccount81 : LFSecurableTrustee81, ILFDomainAccount
    {
        #region Constructors

        public LFDomainAccount81(LFSO81Lib.ILFDomainAccount backingObject, LFConnection connection) :
            base((LFSO81Lib.ILFSecurableTrustee)backingObject, connection)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFDomainAccount LFSO
        {
            get { return (LFSO81Lib.ILFDomainAccount)this.BackingObject; }
        }

        #endregion Properties
    }
}
