/*
 * Wraps a repository user as an ILFUser, keeping the UserInfo for user-specific settings while the
 * base class handles trustee behaviour. One constructor uses the user itself as the trustee, and
 * the other passes a separate TrusteeInfo to the base. Update saves the user before running the
 * base update.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFUserRA : LFSecurableTrusteeRA, ILFUser
    {
        #region Fields

        private UserInfo userInfo;

        #region Properties

        protected UserInfo UserInfo
        {
            get { return userInfo; }
        }

        #endregion Properties

        #endregion Fields

        #region Constructor

        internal LFUserRA(UserInfo userInfo, LFConnection connection)
            : base(userInfo, connection)
        {
            this.userInfo = userInfo;
        }

        internal LFUserRA(UserInfo userInfo, TrusteeInfo trusteeInfo, LFConnection connection)
            : base(trusteeInfo, connection)
        {
            this.userInfo = userInfo;
        }

        #endregion

        #region LFUser

        public bool Disabled
        {
            get { return UserInfo.IsDisabled; }
            // Only changes the in-memory user; the change is persisted by Update.
            set { UserInfo.IsDisabled = value; }
        }

        public void SetAccountPassword(string oldPassword, string newPassword)
        {
            // Saved immediately, unlike Disabled, which waits for Update.
            this.UserInfo.Password = newPassword;
            this.UserInfo.Save();
        }

        #endregion

        #region LFObject

        public override void Update()
        {
            this.userInfo.Save();
            base.Update();
        }

        #endregion
    }
}
