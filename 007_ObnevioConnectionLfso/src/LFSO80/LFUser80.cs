/*
 * Adapts an LFSO80Lib user as ILFUser on top of LFSecurableTrustee80, adding the disabled flag and
 * the password change.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFUser80 : LFSecurableTrustee80, ILFUser
    {
        public LFUser80(LFSO80Lib.ILFUser backingObject, LFConnection connection)
            :base((LFSO80Lib.ILFSecurableTrustee)backingObject, connection)
        {
        }

        public bool Disabled
        {
            get	{ return LFSO.Disabled; }
            set	{ LFSO.Disabled = value; }
        }

        public void SetAccountPassword(string oldPassword, string newPassword)
        {
            // Both passwords go unchecked to the COM set_AccountPassword accessor in one call.
            LFSO.set_AccountPassword(oldPassword, newPassword);
        }

        private LFSO80Lib.ILFUser LFSO
        {
            get { return (LFSO80Lib.ILFUser)BackingObject; }
        }
    }
}
