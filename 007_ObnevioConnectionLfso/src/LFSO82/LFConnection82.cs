/*
 * Adapts an LFSO82Lib connection. Login opens a temporary application and database from
 * ConnectionInformation, sets the credentials (unless Windows authentication is used) and the
 * resolved application name, and then creates the session on that database. ServerInformation and
 * GetServerSerial reach the server through the connection's current Database. Delegated access
 * tokens throw NotSupportedException, and LDAP support is reported as false.
 */
using System;
using LFSO = LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFConnection82 : LFConnection
    {
        /// <summary>
        /// The parameterless form creates a new library connection object and passes it to the
        /// other constructor.
        /// </summary>
        internal LFConnection82() : this((LFSO82Lib.ILFConnection)new LFSO82Lib.LFConnection())
        {
        }

        internal LFConnection82(LFSO.ILFConnection connection)
            : base(connection)
        {
        }

        private LFSO.ILFConnection LFSO
        {
            get { return (LFSO82Lib.ILFConnection)BackingObject; }
        }

        public override bool IsTerminated
        {
            // Reports false rather than throwing when there is no backing object.
            get { return (LFSO != null) && LFSO.IsTerminated; }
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
            get { return LfsoVersion.Lfso82; }
        }

        public override int Id
        {
            get { return LFSO.ID; }
        }

        public override string ApplicationName
        {
            get
            {
                // check if the application name is set on the backing object
                string appName = LFSO.ApplicationName;
                // The name is resolved in order: the backing object, then
                // ConnectionInformation.AppName, then LFConnection.DefaultApplicationName, then
                // the literal. For example, with all three empty the result is "Obnevio Workflow".
                if (string.IsNullOrEmpty(appName))
                {
                    // if not set on the connection, check if we have a connection info object
                    if ((ConnectionInformation != null) &&
                        !string.IsNullOrEmpty(ConnectionInformation.AppName))
                    {
                        return ConnectionInformation.AppName;
                    }
                    else if (string.IsNullOrEmpty(LFConnection.DefaultApplicationName))
                    {
                        return "Obnevio Workflow";
                    }
                    else
                    {
                        return LFConnection.DefaultApplicationName;
                    }
                }
                else
                {
                    return appName;
                }
            }
            set
            {
                LFSO.ApplicationName = value;
            }
        }

        /// <summary>
        /// Credentials and the application name are set on the library connection before Create
        /// runs on the database. Writing this.ApplicationName back pins the resolved fallback onto
        /// the backing object, so later reads return it directly. The application and database
        /// wrappers are disposed once Login returns.
        /// </summary>
        public override void Login()
        {
            using (LFApplication lfApp = new LFApplication82(new LFSO.LFApplication()))
            {
                // Uses the two-argument GetDatabaseByName, which looks the server up with
                // GetServerByName, not the SSL variant.
                using (LFDatabase repo = lfApp.GetDatabaseByName(ConnectionInformation.Server, ConnectionInformation.Repository))
                {
                    // if not windows authenticated
                    if (!ConnectionInformation.WindowsAuthentication)
                    {
                        // set the instance username and password
                        this.UserName = ConnectionInformation.User;
                        // The stored password is decrypted only at this point, right before it is
                        // handed to the library.
                        this.SetPassword(ConnectionInformation.password.Decrypt());
                    }

                    // apply context info to connection
                    LFSO.ApplicationName = this.ApplicationName;
                    // login to the repository specified
                    LFSO.Create(((LFSO.LFDatabase)repo.BackingObject));
                    // configure the current locale
                    ConfigureLocale(LFSO.Locale);
                }
            }
        }

        private void ConfigureLocale(LFSO.LFLocale locale)
        {
            // nothing to set at this point
        }

        public override LFCollection<LFTag> GetAuthorizedTags()
        {
            return new LFCollection82<LFTag>(LFSO.GetAuthorizedTags(), this.Connection);
        }

        public override void SetPassword(string password)
        {
            LFSO.Password = password;
        }

        public override bool HasPrivilege(LFPrivilege privilege)
        {
            // ToLFSO82 returns null for privileges that have no LFSO82Lib counterpart; those
            // report false without asking the library.
            LFSO.Privilege? p = privilege.ToLFSO82();
            return (p != null) && LFSO.get_HasPrivilege(p.Value);
        }

        public override LFDatabase CreateDatabase()
        {
            // Wraps the connection's current library database together with this connection,
            // unlike LFApplication82, which passes null.
            return new LFDatabase82(LFSO.Database, this);
        }

        public override string FindServerName(string repositoryName)
        {
            // A new application wrapper is built for each call and handed to the shared
            // LFConnection.FindServerName.
            LFApplication82 app = new LFApplication82(new LFSO82Lib.LFApplication());
            return LFConnection.FindServerName(app, repositoryName);
        }

        /// <summary>
        /// Terminates the connection
        /// </summary>
        protected internal override void Terminate()
        {
            LFSO.Terminate();
        }

        protected override LFVersionSupports CreateVersionSupports()
        {
            LFVersionSupports supports = new LFVersionSupports();
            supports.SupportsLDAP = false;
            return supports;
        }

        protected override void OnBackingObjectChanged()
        {
            base.OnBackingObjectChanged();
        }

        protected override string GetServerSerial()
        {
            return ((LFSO82Lib.ILFServer)(((LFSO.ILFDatabase)this.LFSO.Database).Server)).Serial;
        }

        public override LFServerInformation ServerInformation
        {
            get 
            {
                LFSO82Lib.ILFDatabase database = LFSO.Database;
                LFSO82Lib.ILFServer server = database.Server;
                LFLicenseRegime regime = LFLicenseRegime.Unknown;
                // License regimes not listed here stay LFLicenseRegime.Unknown.
                switch (server.LicenseRegime)
                {
                    case LFSO82Lib.License_Regime.LR_AVANTE:
                        regime = LFLicenseRegime.Avante;
                        break;
                    case LFSO82Lib.License_Regime.LR_CLASSIC:
                        regime = LFLicenseRegime.Classic;
                        break;
                    case LFSO82Lib.License_Regime.LR_RIO:
                        regime = LFLicenseRegime.Rio;
                        break;
                }
                // A new LFServerInformation is built on every read, from the server's raw version
                // string, serial and ports.
                LFServerInformation serverInformation = new LFServerInformation(server.Version, server.Serial, regime);
                serverInformation.Port = server.ListeningPort;
                serverInformation.SecurePort = server.SSLPort;
                return serverInformation;
            }
        }

        public override LFDelegatedAccessToken GetDelegatedAccessToken(DateTime expiration, int maxUses, int privMask, bool readOnly)
        {
            // Always throws, whatever the arguments.
            throw new NotSupportedException();
        }
    }
}
