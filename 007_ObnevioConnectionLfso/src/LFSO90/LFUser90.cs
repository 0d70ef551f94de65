/*
 * Wraps a 90-library user as ILFUser. Trustee behaviour comes from LFSecurableTrustee90, and this
 * class adds the disabled flag and a password change.
 */
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO90
{
    sealed class LFUser90 : LFSecurableTrustee90, ILFUser
    {
        public LFUser90(LFSO90Lib.ILFUser backingObject, LFConnection connection)
            : base((LFSO90Lib.ILFSecurableTrustee)backingObject, connection)
        {
        }

        public bool Disabled
        {
            get
            {
                return LFSO.Disabled;
            }
            set
            {
                LFSO.Disabled = value;
            }
        }

        LFSO90Lib.ILFUser LFSO
        {
            get { return (LFSO90Lib.ILFUser)BackingObject; }
        }

        /// <summary>
        /// Both the old and the new password go to the library's AccountPassword setter in one
        /// call; this class does no checking of its own.
        /// </summary>
        public void SetAccountPassword(string oldPassword, string newPassword)
        {
            this.LFSO.set_AccountPassword(oldPassword, newPassword);
        }
    }
}
