/*
 * Wraps an LFSO81 LDAP account as a securable trustee. All attribute, tag and group-name behaviour
 * comes from LFSecurableTrustee81, whose CreateTrustee builds this type for trustees of LDAP type.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal class LFLDAPAccount81 : LFSecurableTrustee81, ILFLDAPAccount
    {
        #region Constructors

        public LFLDAPAccount81(LFSO81Lib.ILFLDAPAccount backingObject, LFConnection connection) :
            base((LFSO81Lib.ILFSecurableTrustee)backingObject, connection)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFLDAPAccount LFSO
        {
            get { return (LFSO81Lib.ILFLDAPAccount)this.BackingObject; }
        }

        #endregion Properties
    }
}
