/*
 * Wraps the version-specific COM connection object behind the common LFConnection API. It passes
 * user name, SSL, sharing and application-name settings through to that object and opens sessions
 * against a repository. Every instance member reaches the COM object through the private LFSO
 * property, which casts the BackingObject given to the base constructor. Login looks up the
 * repository named in ConnectionInformation, copies credentials and the resolved application name
 * onto the connection, then calls Create. The static ValidateImpl repeats those steps on fresh COM
 * objects, reports progress, ends the trial session and releases what it acquired, while the
 * server-information members map license regime and ports.
 */
using System;
using Obnevio.Serialization;
using System.Reflection;
using Obnevio.Workflow;
using Obnevio.Connection.Lfso.LFSO83;
using System.IO;
using Obnevio.Connection.Properties;
using System.Runtime.InteropServices;
using LFSO83Lib;

namespace Obnevio.Connection.Lfso.LFSO83
{
    /// <summary>
    /// Represents a connection from an integration application to a Obnevio Server.
    /// </summary>
    sealed class LFConnection83 : LFConnection
    {
        /// <summary>
        /// Creates a fresh COM connection class, so an instance built this way always has a backing
        /// object for LFSO to cast.
        /// </summary>
        internal LFConnection83() : this(new LFSO83Lib.LFConnectionClass()) { }

        /// <summary>
        /// The given COM object becomes the BackingObject that every member below reads through
        /// LFSO.
        /// </summary>
        internal LFConnection83(LFSO83Lib.ILFConnection connection)
            : base(connection)
        { }

        /// <summary>
        /// Indicates whether or not a connection has been terminated.
        /// </summary>
        public override bool IsTerminated
        {
            get
            {
                // When no COM object is attached, LFSO yields null and this getter reports false
                // instead of throwing.
                if (this.LFSO != null)
                {
                    return this.LFSO.IsTerminated;
                }
                return false;
            }
        }

        /// <summary>
        /// User Name used by the Connection. Must be set before calling <see cref="LFConnection.Create"/>.
        /// </summary>
        public override string UserName
        {
            get
            {
                return LFSO.UserName;
            }
            set
            {
                LFSO.UserName = value;
            }
        }

        /// <summary>
        /// SID of the connected user.
        /// </summary>
        public override string UserSID
        {
            get
            {
                return LFSO.SID;
            }
        }

        /// <summary>
        /// Allows the Connection to use a shared server socket rather than opening a new server socket.
        /// </summary>
        public override bool Shared
        {
            get
            {
                return LFSO.Shared;
            }
            set
            {
                LFSO.Shared = value;
            }
        }

        /// <summary>
        /// Allows the Connection to use secure SSL protocol to communicate with the server.
        /// </summary>
        public override bool Secure
        {
            get
            {
                return LFSO.Secure;
            }
            set
            {
                LFSO.Secure = value;
            }
        }

        public override LfsoVersion Version { get { return LfsoVersion.Lfso83; } }

        /// <summary>
        /// A locally unique identifier for the Connection, which is incremented whenever a Connection is created.
        /// </summary>
        public override int Id
        {
            get
            {
                // Returns -1 as a sentinel when no COM object is attached, instead of throwing.
                if (this.LFSO != null)
                {
                    return this.LFSO.ID;
                }
                return -1;
            }
        }

        public override string ApplicationName
        {
            get
            {
                // The name is resolved in this order: the name already set on the COM connection,
                // then ConnectionInformation.AppName, then the static DefaultApplicationName, and
                // finally the literal fallback. An empty string counts the same as null at each
                // step. For example, with no name on the connection, no ConnectionInformation and
                // an empty DefaultApplicationName, the getter returns "Obnevio Workflow", so the
                // result is never empty.
                string nameFromConnection = LFSO.ApplicationName;
                if (string.IsNullOrEmpty(nameFromConnection))
                {
                    if (this.ConnectionInformation != null && !string.IsNullOrEmpty(this.ConnectionInformation.AppName))
                    {
                        return this.ConnectionInformation.AppName;
                    }
                    if (string.IsNullOrEmpty(LFConnection.DefaultApplicationName))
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
                    return nameFromConnection;
                }
            }

            set
            {
                // Writes only to the COM object; the getter's fallbacks still apply whenever the
                // written value is null or empty.
                LFSO.ApplicationName = value;
            }
        }

        private LFSO83Lib.ILFConnection LFSO
        {
            get
            {
                // A direct cast throws InvalidCastException if BackingObject is some other type,
                // but it yields null when BackingObject is null, which the null checks in
                // IsTerminated and Id depend on.
                return (LFSO83Lib.ILFConnection)this.BackingObject;
            }
        }

        public override void Login()
        {
            // The application and repository wrappers are both disposed when Login returns or
            // throws; only the repository's backing COM object is handed on to Create.
            using (LFApplication app = new LFApplication83(new LFApplicationClass()))
            {
                using (LFDatabase repository = app.GetDatabaseByName(this.ConnectionInformation.Server, this.ConnectionInformation.Repository))
                {
                    // With Windows authentication the user name and password on the COM object are
                    // left untouched.
                    if (!this.ConnectionInformation.WindowsAuthentication)
                    {
                        this.UserName = this.ConnectionInformation.User;
                        // The stored password is decrypted here, just before it is handed to the
                        // COM object.
                        this.SetPassword(this.ConnectionInformation.password.Decrypt());
                    }
                    // The getter's fallback chain is resolved and written back, so Create always
                    // runs with a non-empty application name even when none was set.
                    LFSO.ApplicationName = this.ApplicationName;
                    // Create needs the raw COM database, so the wrapper's BackingObject is cast;
                    // it opens the session with every setting assigned above, so those assignments
                    // must come first.
                    LFSO.Create((LFSO83Lib.LFDatabase)repository.BackingObject);
                    ConfigureLocale(this.LFSO.Locale);
                }
            }
        }

        private void ConfigureLocale(LFSO83Lib.LFLocale locale)
        {
        }

        public override LFCollection<LFTag> GetAuthorizedTags()
        {
            return new LFCollection83<LFTag>(this.LFSO.GetAuthorizedTags(), this.Connection);
        }

        /// <summary>
        /// Sets the password of the connection. To be used instead of the <see cref="LFConnection.Password"/>
        /// </summary>
        /// <param name="password">User password. Can be null.</param>
        public override void SetPassword(string password)
        {
            // The value, including null, goes straight to the COM object and is not kept on this
            // wrapper.
            this.LFSO.Password = password;
        }

        public override bool HasPrivilege(LFPrivilege privilege)
        {
            // A privilege with no counterpart in the COM enumeration maps to null, and it is then
            // reported as not held without querying the COM object.
            LFSO83Lib.Privilege? viaPrivilege = Enum83.ToLFSO83(privilege);
            return viaPrivilege.HasValue && this.LFSO.get_HasPrivilege(viaPrivilege.Value);
        }

        public override LFDatabase CreateDatabase()
        {
            // Each call builds a new wrapper around the COM connection's current Database, tied to
            // this connection.
            return new LFDatabase83(this.LFSO.Database, this);
        }

        public override string FindServerName(string repositoryName)
        {
            // Uses a new COM application object and hands the search to the base overload that
            // takes one.
            LFApplication83 app = new LFApplication83(new LFApplicationClass());
            return FindServerName(app, repositoryName);
        }

        protected internal override void Terminate()
        {
            this.LFSO.Terminate();
        }

        protected override LFVersionSupports CreateVersionSupports()
        {
            // LDAP support is switched off for this version; every other flag keeps
            // LFVersionSupports' default.
            LFVersionSupports support = new LFVersionSupports();
            support.SupportsLDAP = false;
            return support;
        }

        protected override void OnBackingObjectChanged()
        {
            base.OnBackingObjectChanged();
        }

        protected override string GetServerSerial()
        {
            // Walks from the connection to its database and on to the owning server to read the
            // serial.
            return ((LFSO83Lib.ILFServer)((LFSO83Lib.ILFDatabase)LFSO.Database).Server).Serial;
        }

        /// <summary>
        /// Proves that a ConnectionInfo works by opening and then terminating a real shared session
        /// on fresh COM objects. It returns true on success and otherwise throws, so false is never
        /// returned. The optional callback receives 0, 25, 50, 75 and 100 as the server lookup,
        /// repository lookup, session creation and termination complete.
        /// </summary>
        internal static bool ValidateImpl(ConnectionInfo info, Action<int> callback = null)
        {
            if (info == null)
            {
                throw Obnevio.Workflow.WER.NewArgumentNullException("info");
            }

            // These are declared outside the try block so that the finally block can release
            // whichever of them were created before a failure.
            LFSO83Lib.ILFApplication app = null;
            LFSO83Lib.ILFServer server = null;
            LFSO83Lib.LFDatabase repository = null;
            LFSO83Lib.ILFConnection connection = null;

            try
            {
                if (callback != null)
                {
                    callback(0);
                }

                app = new LFSO83Lib.LFApplicationClass();
                server = app.GetServerByName(info.Server);
                if (callback != null)
                {
                    callback(25);
                }

                repository = server.GetDatabaseByName(info.Repository);
                if (callback != null)
                {
                    callback(50);
                }

                connection = new LFSO83Lib.LFConnectionClass();
                // Shared lets the trial session use an existing server socket instead of opening
                // its own.
                connection.Shared = true;

                // The entry assembly's public key token is rendered by BitConverter as
                // dash-separated hex and compared case-insensitively with a fixed token. On a
                // match, a prefix is read from an embedded compressed resource, decrypted and
                // placed before the standard application name. Any failure in that step, or any
                // other assembly, gives the plain name.
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                byte[] publicKeyBytes = entryAssembly.GetName().GetPublicKeyToken();
                string publicKeyString = BitConverter.ToString(publicKeyBytes);
                if (string.Equals(publicKeyString, "d8428ff9263e6cda", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals("D8-42-8F-F9-26-3E-6C-DA", publicKeyString, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        SecureString name = new SecureString();
                        using (MemoryStream compressedCiphertextMemoryStream = new MemoryStream(Obnevio.Connection.Properties.Resources.@_))
                        {
                            name.Cipher = BinarySerialize.DeserializeCompressedMemoryStream<string>(compressedCiphertextMemoryStream);
                        }
                        connection.ApplicationName = name.Decrypt() + "Obnevio Workflow";
                    }
                    catch (Exception)
                    {
                        connection.ApplicationName = "Obnevio Workflow";
                    }
                }
                else
                {
                    connection.ApplicationName = "Obnevio Workflow";
                }

                // SSL is on if ConnectionManager.CreateWithSSL is true or the ConnectionInfo asks
                // for it, and an unset global value counts as false. For example, CreateWithSSL
                // null with UseSSL true gives Secure true.
                bool ssl = ConnectionManager.CreateWithSSL ?? false;
                if (!ssl && info.UseSSL) ssl = true;
                connection.Secure = ssl;
                connection.UserName = info.User;
                connection.Password = info.password.Decrypt();
                connection.Create(repository);
                if (callback != null)
                {
                    callback(75);
                }

                // The session exists only to prove the settings work, so it is terminated right
                // after Create succeeds.
                connection.Terminate();
                if (callback != null)
                {
                    callback(100);
                }

                return true;
            }
            catch (COMException e)
            {
                // COM errors that LFSOException recognises are rethrown wrapped; any other COM
                // error propagates unchanged through the bare throw, keeping its stack trace.
                if (LFSOException.IsLFSOException(e))
                {
                    throw new LFSOException(e);
                }

                throw;
            }
            finally
            {
                // Objects are released in reverse order of creation, and the IsComObject checks
                // keep ReleaseComObject from being called on a non-COM object.
                if (connection != null)
                {
                    if (Marshal.IsComObject(connection)) Marshal.ReleaseComObject(connection);
                }
                if (repository != null)
                {
                    if (Marshal.IsComObject(repository)) Marshal.ReleaseComObject(repository);
                }
                if (server != null)
                {
                    if (Marshal.IsComObject(server)) Marshal.ReleaseComObject(server);
                }
                if (app != null)
                {
                    if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
                }
            }
        }

        /// <summary>
        /// Opens the named server through a new COM application object without logging in. License
        /// regimes other than Avante, Classic and Rio map to Unknown.
        /// </summary>
        internal static LFServerInformation GetServerInformation(string serverName)
        {
            LFSO83Lib.ILFApplication app = new LFSO83Lib.LFApplicationClass();
            LFSO83Lib.ILFServer server = app.GetServerByName(serverName);

            var reg = LFLicenseRegime.Unknown;
            if (server.LicenseRegime == LFSO83Lib.License_Regime.Avante)
                reg = LFLicenseRegime.Avante;
            else if (server.LicenseRegime == LFSO83Lib.License_Regime.Classic)
                reg = LFLicenseRegime.Classic;
            else if (server.LicenseRegime == LFSO83Lib.License_Regime.Rio)
                reg = LFLicenseRegime.Rio;
            LFServerInformation serverInformation = new LFServerInformation(server.Version, server.Serial, reg);
            serverInformation.Port = server.ListeningPort;
            serverInformation.SecurePort = server.SSLPort;

            return serverInformation;
        }

        public override LFServerInformation ServerInformation
        {
            get
            {
                // Uses the same mapping as GetServerInformation, but for the server behind this
                // connection's database, and it is read afresh on every get.
                LFSO83Lib.ILFDatabase db = this.LFSO.Database;
                LFSO83Lib.ILFServer server = db.Server;

                var reg = LFLicenseRegime.Unknown;
                if (server.LicenseRegime == LFSO83Lib.License_Regime.Avante)
                    reg = LFLicenseRegime.Avante;
                else if (server.LicenseRegime == LFSO83Lib.License_Regime.Classic)
                    reg = LFLicenseRegime.Classic;
                else if (server.LicenseRegime == LFSO83Lib.License_Regime.Rio)
                    reg = LFLicenseRegime.Rio;
                LFServerInformation serverInformation = new LFServerInformation(server.Version, server.Serial, reg);
                serverInformation.Port = server.ListeningPort;
                serverInformation.SecurePort = server.SSLPort;

                return serverInformation;
            }
        }

        /// <summary>
        /// Delegated access tokens are not available through this connection type; every call
        /// throws NotSupportedException.
        /// </summary>
        public override LFDelegatedAccessToken GetDelegatedAccessToken(DateTime expiration, int maxUses, int privMask, bool readOnly)
        {
            throw new NotSupportedException();
        }
    }
}
