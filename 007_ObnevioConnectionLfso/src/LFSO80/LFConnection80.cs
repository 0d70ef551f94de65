/*
 * Implements LFConnection over a COM ILFConnection, with most members reading or writing the COM
 * object directly. Login finds the target database through a new COM application object. Unless
 * Windows authentication is used, it sets the user name and decrypted password. It then copies the
 * application name and creates the session against that database. Server serial and server
 * information are read through the database's server object on each call, and delegated access
 * tokens are not supported.
 */
using System;
using Obnevio.Project;
using LFSO80Lib;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFConnection80 : LFConnection
    {
        private ILFConnection LFSO
        {
            get { return (ILFConnection)BackingObject; }
        }

        /// <summary>
        /// The parameterless form creates a new COM LFConnectionClass as the backing object.
        /// </summary>
        internal LFConnection80() : this(new LFConnectionClass()) { }

        internal LFConnection80(ILFConnection connection) : base(connection) { }

        public override LFDatabase Repository
        {
            // Unlike the base property, no copy is cached: each read wraps the COM database in a
            // new LFDatabase80.
            get { return new LFDatabase80(LFSO.Database, this); }
        }

        public override bool IsTerminated
        {
            // A null backing object, such as after Destroy clears it, reads as not terminated
            // instead of throwing.
            get { return LFSO != null && LFSO.IsTerminated; }
        }

        public override string UserName
        {
            get { return LFSO.UserName; }
            set { LFSO.UserName = value; }
        }

        public override string UserSID
        {
            get { return LFSO.SID; }
        }

        public override bool Shared
        {
            get { return LFSO.Shared; }
            set { LFSO.Shared = value; }
        }

        public override bool Secure
        {
            get { return LFSO.Secure; }
            set { LFSO.Secure = value; }
        }

        public override LfsoVersion Version
        {
            get { return LfsoVersion.Lfso80; }
        }

        public override int Id
        {
            get { return LFSO.ID; }
        }

        /// <summary>
        /// Reading resolves the fallback without writing it back; Login stores the resolved name on
        /// the COM object before creating the session.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                // An empty name on the COM object falls back to DefaultApplicationName, then to
                // "Obnevio Workflow".
                string name = LFSO.ApplicationName;
                if (string.IsNullOrEmpty(name))
                {
                    if (string.IsNullOrEmpty(LFConnection.DefaultApplicationName))
                    {
                        return "Obnevio Workflow";
                    }
                    
                    return LFConnection.DefaultApplicationName;
                }

                return name;
            }
            set { LFSO.ApplicationName = value; }
        }

        public override string FindServerName(string repositoryName)
        {
            // A new COM application object lists all databases; the base helper returns the server
            // of the first case-insensitive repository match, or an empty string.
            LFApplication app = new LFApplication80(new LFApplicationClass());
            return LFConnection.FindServerName(app, repositoryName);
        }

        public override void Login()
        {
            using (LFApplication app = new LFApplication80(new LFApplicationClass()))
            {
                // Server and Repository come from ConnectionInformation, so it must be set before
                // Login is called.
                using (LFDatabase db = app.GetDatabaseByName(ConnectionInformation.Server, ConnectionInformation.Repository))
                {
                    // Only logins without Windows authentication put a user name and the decrypted
                    // password on the COM object.
                    if (ConnectionInformation.WindowsAuthentication == false)
                    {
                        this.UserName = ConnectionInformation.User; 
                        this.SetPassword(ConnectionInformation.password.Decrypt());
                        
                    }

                    // Writing the getter's result back stores the fallback name on the COM object
                    // when it had none.
                    this.LFSO.ApplicationName = this.ApplicationName;
                    // Create takes the raw COM database from BackingObject and runs while db is
                    // still undisposed inside the using block.
                    LFSO.Create(db.BackingObject);
                }
            }
        }

        public override void SetPassword(string password)
        {
            LFSO.Password = password;
        }

        public override bool HasPrivilege(LFPrivilege privilege)
        {
            Privilege? aPrivilege = privilege.ToLFSO80();
            // A privilege with no LFSO 8 counterpart, where ToLFSO80 returns null, is reported as
            // not held.
            if (aPrivilege != null)
            {
                return LFSO.get_HasPrivilege(aPrivilege.Value); 
            }

            return false;
        }

        public override LFCollection<LFTag> GetAuthorizedTags()
        {
            return new LFCollection80<LFTag>(LFSO.GetAuthorizedTags(), this.Connection);
        }

        public override LFDatabase CreateDatabase()
        {
            return new LFDatabase80(LFSO.Database, this);
        }

        protected internal override void Terminate()
        {
            LFSO.Terminate();
        }

        protected override LFVersionSupports CreateVersionSupports()
        {
            // Only LDAP support is set, to false; every other capability keeps its
            // LFVersionSupports default.
            LFVersionSupports versionSupport = new LFVersionSupports();
            versionSupport.SupportsLDAP = false;
            return versionSupport;
        }

        protected override string GetServerSerial()
        {
            ILFDatabase db = (ILFDatabase)LFSO.Database;
            ILFServer server = (ILFServer)db.Server;
            return server.Serial;
        }

        public override LFServerInformation ServerInformation
        {
            // Built fresh on each read, while the base CachedServerInformation keeps the first
            // result. The license regime is Unknown because this server object is not asked for
            // one; Port and SecurePort come from ListeningPort and SSLPort.
            get
            {
                ILFDatabase db = (ILFDatabase)LFSO.Database;
                ILFServer server = (ILFServer)db.Server;
                return new LFServerInformation(server.Version, server.Serial, LFLicenseRegime.Unknown) { Port = server.ListeningPort, SecurePort = server.SSLPort };
            }
        }

        public override LFDelegatedAccessToken GetDelegatedAccessToken(DateTime expiration, int maxUses, int privMask, bool readOnly)
        {
            // Delegated access tokens always throw NotSupportedException for this version.
            throw new NotSupportedException();
        }
    }
}
