/*
 * Implements LFConnection through LFReflectedSessionWrapperRA, which reaches session members by
 * name for the LfsoVersion given. The wrapper is stored as the base backing object, while the
 * public BackingObject returns the wrapper's underlying instance. Login follows the same
 * precedence rules for user name and password as the direct connection and clears the set password
 * afterwards. Members that need types not reached through the wrapper throw a not-supported
 * exception.
 */
using System;

namespace Obnevio.Connection.Lfso.Reflected
{
    internal class LFConnectionReflectedRA : LFConnection
    {
        #region fields
        private String setUserName;
        private String setUserPassword;
        #endregion fields
        #region constructors
        public LFConnectionReflectedRA(LfsoVersion version)
            : this(new LFReflectedSessionWrapperRA(version))
        { }

        private LFConnectionReflectedRA(LFReflectedSessionWrapperRA session)
            : base(session)
        { }
        #endregion Constructors
        #region Properties

        public override string ApplicationName
        {
            get { return Data.GetProperty<string>("ApplicationName"); }
            set { Data.SetProperty("ApplicationName", value); }
        }

        /// <summary>
        /// Callers see the reflected session instance itself, while the Data property reads
        /// base.BackingObject to get the wrapper; the setter replaces only the base value.
        /// </summary>
        public override object BackingObject
        {
            get
            {
                return Data.Instance;
            }
            set
            {
                base.BackingObject = value;
            }
        }

        public override bool IsTerminated
        {
            // Properties are read by name through the wrapper, so a renamed member surfaces only
            // when it is accessed.
            get { return !Data.GetProperty<bool>("IsConnected"); }
        }

        public override String UserName
        {
            get
            {
                // Same precedence as elsewhere: session name, then the name set here, then the
                // configured user.
                String retVal = Data.UserName;
                if (String.IsNullOrEmpty(retVal))
                    retVal = setUserName;
                if (String.IsNullOrEmpty(retVal))
                    retVal = ConnectionInformation.User;

                return retVal;
            }
            set { setUserName = value; }
        }

        public override Boolean Secure
        {
            get { return Data.IsSecure; }
            set { Data.IsSecure = value; }
        }

        public override Boolean Shared
        {
            get { return Data.GetProperty<bool>("CanShareLicense"); }
            set { Data.SetProperty("CanShareLicense", value); }
        }

        public override int Id
        {
            get { return Data.Id; }
        }

        public override LfsoVersion Version
        {
            get { return LfsoVersion.RepositoryAccess; }
        }

        public override string UserSID
        {
            get { return Data.GetProperty<System.Security.Principal.SecurityIdentifier>("UserIdentity").Value; }
        }

        /// <summary>
        /// The members below need library types that are not reached by reflection here; the
        /// version-specific connections (RepositoryAccess102 and later) provide them.
        /// </summary>
        public override LFServerInformation ServerInformation
        {
            get { throw Obnevio.Workflow.WER.NewNotSupportedException(); }
        }

        public override string FindServerName(string repositoryName)
        {
            throw Obnevio.Workflow.WER.NewNotSupportedException();
        }

        public override LFCollection<LFTag> GetAuthorizedTags()
        {
            throw Obnevio.Workflow.WER.NewNotSupportedException();
        }

        public override bool HasPrivilege(LFPrivilege privilege)
        {
            throw Obnevio.Workflow.WER.NewNotSupportedException();
        }

        protected override string GetServerSerial()
        {
            throw Obnevio.Workflow.WER.NewNotSupportedException();
        }

        private LFReflectedSessionWrapperRA Data
        {
            get { return (LFReflectedSessionWrapperRA)base.BackingObject; }
        }
        #endregion Properties

        #region Methods
        public override void Login()
        {
            String pwd = setUserPassword;
            if (String.IsNullOrEmpty(pwd))
                pwd = ConnectionInformation.password.Decrypt();

            try
            {
                // The user name is passed even when empty; server and repository come from the
                // stored connection settings.
                Data.LogIn(UserName, pwd, ConnectionInformation.Server, ConnectionInformation.Repository);
            }
            catch
            {
                // A failure while closing is swallowed so the original login exception is the one
                // rethrown.
                try
                {
                    Data.Close();
                }
                catch
                { }
                throw;
            }
            finally
            {
                // Cleared in every case so a set password serves one attempt only.
                setUserPassword = null;
            }
        }

        public override void SetPassword(String password)
        {
            setUserPassword = password;
        }

        public override LFDatabase CreateDatabase()
        {
            // The database gets the wrapper, not the raw session instance.
            return new LFDatabaseReflectedRA(Data, this);
        }

        protected override internal void Terminate()
        {
            Data.LogOut();
        }

        protected override LFVersionSupports CreateVersionSupports()
        {
            LFVersionSupports retVal = new LFVersionSupports();
            retVal.SupportsLDAP = true;

            return retVal;
        }
        #endregion Methods
        #region IConnection Members

		public override LFDelegatedAccessToken GetDelegatedAccessToken(DateTime expiration, int maxUses, int privMask, bool readOnly)
		{
			// Delegated access tokens are not supported on this connection, whatever the
			// arguments.
			throw new NotSupportedException();
		}

        #endregion
    }
}
