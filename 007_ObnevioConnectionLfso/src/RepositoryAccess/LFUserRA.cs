/*
 * Exposes a repository user through the ILFUser interface. Trustee behaviour comes from
 * LFSecurableTrusteeRA, and the user-specific state is read from and written to the wrapped
 * UserInfo.
 */
using System;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    class LFUserRA : LFSecurableTrusteeRA, ILFUser, ILFSecurableTrustee, IDisposable
    {
        Obnevio.RepositoryAccess.UserInfo userInfo;

        /// <summary>
        /// This overload gets the trustee info from the user itself and passes it to the two-info
        /// constructor.
        /// </summary>
        internal LFUserRA(Obnevio.RepositoryAccess.UserInfo userInfo, LFConnection connection)
            : this(userInfo, userInfo.GetTrusteeInfo(), connection)
        {
        }

        internal LFUserRA(Obnevio.RepositoryAccess.UserInfo userInfo, Obnevio.RepositoryAccess.TrusteeInfo trusteeInfo, LFConnection connection)
            : base(trusteeInfo, connection)
        {
            this.userInfo = userInfo;
        }

        protected Obnevio.RepositoryAccess.UserInfo UserInfo
        {
            get
            {
                return userInfo;
            }
        }

        /// <summary>
        /// The getter and setter go directly to UserInfo.IsDisabled. This class does not save the
        /// change, so persisting it depends on a later Update call.
        /// </summary>
        public bool Disabled
        {
            get
            {
                return UserInfo.IsDisabled;
            }
            set
            {
                UserInfo.IsDisabled = value;
            }
        }

        public void SetAccountPassword(string oldPassword, string newPassword)
        {
        }
    }
}
