/*
 * Adds user-specific members to the securable trustee wrapper: the native ILFUser is passed to the
 * base as a trustee, and LFSO recasts the stored backing object to ILFUser for Disabled and
 * password changes.
 */
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFUser81 : LFSecurableTrustee81, ILFUser
    {
        public LFUser81(LFSO81Lib.ILFUser backingObject, LFConnection connection) : base((LFSO81Lib.ILFSecurableTrustee)backingObject, connection)
        { }

        public bool Disabled
        {
            get { return LFSO.Disabled; }
            set { LFSO.Disabled = value; }
        }

        private LFSO81Lib.ILFUser LFSO
        {
            get { return (LFSO81Lib.ILFUser)BackingObject; }
        }

        public void SetAccountPassword(string oldPassword, string newPassword)
        {
            LFSO.set_AccountPassword(oldPassword, newPassword);
        }
    }
}
