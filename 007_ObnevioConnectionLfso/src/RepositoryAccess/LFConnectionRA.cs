/*
 * Implements LFConnection over a repository Session held as the backing object. A user name and
 * password can be set before Login; Login picks the set values or the stored connection settings,
 * logs the session in, and clears the set password whether or not login succeeds. Other members
 * forward to the session or build helpers from it: a database wrapper, authorized tags, privilege
 * checks and a server serial that is fetched once and cached. Terminate logs the session out.
 */
using System;
using System.Collections.Generic;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal sealed class LFConnectionRA : LFConnection
    {

        #region Fields (2)

        /// <summary>
        /// Values supplied before Login; the password is used for one login attempt only.
        /// </summary>
        private String setUserName;
        private String setUserPassword;

        #endregion Fields

        #region Constructors (2)

        public LFConnectionRA(Session session)
            : base(session)
        {
        }

        public LFConnectionRA()
            :this(new Session())
        {
        }

        #endregion Constructors

        #region Properties (9)

        public override String ApplicationName
        {
            get { return Data.ApplicationName; }
            set { Data.ApplicationName = value; }
        }

        public override bool IsTerminated
        {
            get { return !Data.IsConnected; }
        }

        public override String UserName
        {
            // Order of precedence: the session's own user name, then the name set on this object,
            // then the configured user; before login with nothing set, this returns
            // ConnectionInformation.User.
            get 
            {
                String retVal = Data.UserName;
                if (String.IsNullOrEmpty(retVal))
                    retVal = setUserName;
                if (String.IsNullOrEmpty(retVal))
                    retVal = ConnectionInformation.User;

                return retVal; 
            }
            set { setUserName = value; }
        }


        public override String UserSID
        {
            get
            {
                return Data.UserIdentity.Value;
            }
        }

        public override Boolean Secure
        {
            get { return Data.IsSecure; }
            set { Data.IsSecure = value; }
        }

        public override Boolean Shared
        {
            get { return Data.CanShareLicense; }
            set { Data.CanShareLicense = value; }
        }

        public override int Id
        {
            get { return Data.Id; }
        }

        public override LfsoVersion Version
        {
            get { return LfsoVersion.RepositoryAccess; }
        }

        private Session Data
        {
            get { return (Session)BackingObject; }
        }
        #endregion Properties

        #region Methods (9)

        public override String FindServerName(String repositoryName)
        {
            // Names are compared ignoring case; if no registered repository matches, the result is
            // an empty string.
            foreach (RepositoryRegistration registration in Server.GetAllRepositories())
                if (String.Equals(registration.Name, repositoryName, StringComparison.OrdinalIgnoreCase))
                    return registration.ServerName;

            return String.Empty;
        }

        public override void Login()
        {
            // A password set through SetPassword takes precedence over the stored, encrypted one.
            String pwd = setUserPassword;
            if (String.IsNullOrEmpty(pwd))
                pwd = ConnectionInformation.password.Decrypt();
            
            try
            {
                // With no user name at all, LogIn is called with only the repository registration
                // and no credentials.
                if (!String.IsNullOrEmpty(UserName))
                    Data.LogIn(UserName, pwd, new RepositoryRegistration(ConnectionInformation.Server, ConnectionInformation.Repository));
                else
                    Data.LogIn(new RepositoryRegistration(ConnectionInformation.Server, ConnectionInformation.Repository));
            }
            catch
            {
                // A failed login closes the session before the exception is rethrown.
                Data.Close();
                throw;
            }            
            finally
            {
                // Runs on success and failure alike, so a set password is never reused by a later
                // Login.
                setUserPassword = null;
            }
        }

        public override LFCollection<LFTag> GetAuthorizedTags()
        {
            // The tag enumeration is copied into a list so the returned collection has a count and
            // can be enumerated repeatedly.
            List<TagInfo> tags = new List<TagInfo>(Extensions.GetSession(this).EnumAuthorizedTags());
            return new LFCollectionRA<LFTag, TagInfo>(tags, Connection);
        }

        public override void SetPassword(String password)
        {
            setUserPassword = password;
        }

        public override bool HasPrivilege(LFPrivilege privilege)
        {
            Privileges? ra = privilege.ToRA();

            // A privilege with no repository equivalent yields false without asking the session.
            return ra.HasValue && Extensions.GetSession(this).HasAllPrivileges(ra.Value);     
        }

        public override LFDatabase CreateDatabase()
        {
            Repository database = new Repository(Extensions.GetSession(this));
            return new LFDatabaseRA(database, this);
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

        protected override string GetServerSerial()
        {
            // The serial is fetched from the server only on the first call and reused afterwards.
            if (String.IsNullOrEmpty(serverSerial))
            {
                Repository repository = Extensions.GetSession(this).Repository;
                Server myServer = new Server(Extensions.GetSession(this));
                myServer.Refresh();
                serverSerial = myServer.Serial;
            }

            return serverSerial;
        }

        #endregion Methods
        #region fields
        private string serverSerial;
        #endregion fields
    }
}
