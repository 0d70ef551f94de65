using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Obnevio.RepositoryAccess;
using Obnevio.Serialization;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Base class to represent a connection to a Obnevio Repository. Encapsulates COM object <see cref="LFSO.LFConnection"/>
    /// </summary>
    public abstract class LFConnection : LFObject
    {
        // Static Properties

        /// <summary>
        /// List of server names from the cached list of repositories
        /// </summary>
        public static List<string> Servers
        {
            get { return ObnevioObjectsCollection.CachedServers; }
        }

        /// <summary>
        /// List of repository names from the cached list of repositories
        /// </summary>
        public static List<string> Repositories
        {
            get { return ObnevioObjectsCollection.CachedRepositories; }
        }

        /// <summary>
        /// Get the repositories for a specific LF servername provided
        /// </summary>
        /// <param name="server">Name of the server</param>
        /// <returns>List of strings representing repository names in the server</returns>
        public static List<string> GetServerRepositories(string server)
        {
            return ObnevioObjectsCollection.GetServerRepositories(server);
        }

        /// <summary>
        /// Default application name, used to identify process running on a LF server
        /// </summary>
        public static string DefaultApplicationName { get; set; }

        // Instance Properties

        /// <summary>
        /// Provides DirectOperations for this connection
        /// </summary>
        public LFDirectOperations DirectOperations
        {
            get
            {
                // Created lazily and cached. The base implementation throws NotSupportedException,
                // so the first access fails unless a subclass overrides CreateDirectOperations.
                if (directOperations == null)
                {
                    directOperations = this.CreateDirectOperations();
                }
                return directOperations;
            }
        }

        /// <summary>
        /// Returns a list of all errors encountered when connecting to this server across
        /// all the servers that we attempted to connect to
        /// </summary>
        public IList<LFConnectionError> ConnectionErrors
        {
            get
            {
                return this.connectionErrors;
            }
        }

        /// <summary>
        /// Connection information for this object
        /// </summary>
        public virtual ConnectionInfo ConnectionInformation
        {
            get
            {
                return this.connectionInformation;
            }
            internal set
            {
                this.connectionInformation = value;
            }
        }

        /// <summary>
        /// Cached server information for this connection and its servers
        /// </summary>
        public virtual LFServerInformation CachedServerInformation
        {
            get
            {
                // Filled from ServerInformation on first use and never refreshed for the life of
                // this connection.
                if (cachedServerInformation == null)
                {
                    cachedServerInformation = ServerInformation;
                }

                return cachedServerInformation;
            }
        }

        /// <summary>
        /// Database name of this connection (name of the LF repository)
        /// </summary>
        public virtual string DatabaseName
        {
            get
            {
                // Computed once from Repository and cached. If the repository is null or the name
                // is empty, it is looked up again on the next read.
                if (string.IsNullOrEmpty(databaseName))
                {
                    LFDatabase db = this.Repository;
                    if (db != null)
                    {
                        this.databaseName = db.DatabaseName;
                    }
                }
                return databaseName;
            }
        }

        /// <summary>
        /// Flag to terminate connection on disconnect
        /// </summary>
        public virtual bool TerminateOnClose
        {
            get { return this.terminateOnClose; }
            set { this.terminateOnClose = value; }
        }

        /// <summary>
        /// LF Repository for this connection
        /// </summary>
        public override LFDatabase Repository
        {
            get
            {
                // The database is rebuilt when its COM object has been released, not only on first
                // use.
                if (this.cachedDatabase == null || this.cachedDatabase.BackingObject == null)
                {
                    cachedDatabase = CreateDatabase();
                }
                return cachedDatabase;
            }
        }

        /// <summary>
        /// Server name for this connection
        /// </summary>
        public virtual string ServerName
        {
            get
            {
                if (string.IsNullOrEmpty(this.serverName))
                {
                    LFDatabase db = this.Repository;
                    if (db != null)
                    {
                        this.serverName = db.ServerName;
                    }
                }
                return this.serverName;
            }
        }

        /// <summary>
        /// Server serial for this connection's server
        /// </summary>
        public virtual string Serial
        {
            get
            {
                if (string.IsNullOrEmpty(this.serial))
                {
                    this.serial = this.GetServerSerial();
                }

                return this.serial;
            }
        }

        /// <summary>
        /// Authentication Token String for this connection
        /// </summary>
        public virtual string Token
        {
            get { return this.token; }
            set { this.token = value; }
        }

        /// <summary>
        /// Version support capabilities
        /// </summary>
        public virtual LFVersionSupports VersionSupports
        {
            get
            {
                // A subclass that returns null still yields a default LFVersionSupports, so this
                // property never returns null.
                if (this.versionSupport == null)
                {
                    this.versionSupport = CreateVersionSupports();
                }

                if (this.versionSupport == null)
                {
                    this.versionSupport = new LFVersionSupports();
                }

                return this.versionSupport;
            }
        }

        /// <summary>
        /// Flag indicating if this connection is closed
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return this.closed;
            }
        }

        /// <summary>
        /// Parses and returns the server's name.
        /// </summary>
        /// <param name="serverName">The server's name.</param>
        /// <returns></returns>
        public static string RetrieveSimpleServerName(string serverName)
        {
            return ObnevioObjectsCollection.RetrieveSimpleServerName(serverName);
        }

        // Instance Methods

        /// <summary>
        /// Closes a connection to a LF server
        /// </summary>
        public virtual void Close()
        {
            // Close does nothing when the COM object has already been released.
            if (this.BackingObject != null)
            {
                // Without ConnectionInfo, ConnectionManager knows nothing about this connection,
                // so it is released directly.
                if (this.connectionInformation == null)
                {
                    // I'm a randomly created instance that wasn't opened using ConnectionManager
                    this.Destroy();
                    return;
                }

                if (this.terminateOnClose)
                {
                    // When terminateOnClose is set, the manager closes by instance id, and the
                    // closed flag is left unchanged.
                    ConnectionManager.CloseConnectionOnClose(this.connectionInformation.InstanceId);
                }
                else
                {
                    // The closed flag keeps CloseConnection from running twice for the same
                    // connection.
                    if (!this.closed)
                    {
                        this.closed = true;
                        ConnectionManager.CloseConnection(this.connectionInformation);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        public virtual void Resurrect()
        {
            // Only a connection that Close marked closed is reopened. It counts as reopened only
            // when the manager returns this same instance.
            if (this.closed)
            {
                LFConnection con = ConnectionManager.OpenConnection(this.connectionInformation);
                // If we got the same connection instance back, we reopened the connection
                if (con == this)
                {
                    this.closed = false;
                }
            }
        }

        /// <summary>
        /// Releases the cached repository and the backing COM object
        /// </summary>
        internal void Destroy()
        {
            // The cached repository is disposed before the connection COM object is released, and
            // both fields are nulled so that repeated calls do nothing.
            if (this.cachedDatabase != null)
            {
                this.cachedDatabase.Dispose();
                this.cachedDatabase = null;
            }

            if (this.BackingObject != null)
            {
                ReleaseCOMObject(this.BackingObject);
                this.BackingObject = null;
            }
        }

        /// <summary>
        /// Disposing a connection closes it
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposing only calls Close. It does not call Destroy, so a managed connection's COM
            // object stays with ConnectionManager.
            this.Close();
        }

        /// <summary>
        /// Create the DirectOperations for this connection
        /// </summary>
        /// <returns>New LFDirectOperations</returns>
        protected virtual LFDirectOperations CreateDirectOperations()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Using <paramref name="info"/> to create and open a connection to Obnevio
        /// </summary>
        /// <returns>New Connection</returns>
        /// <param name="info">ConnectionInfo used to create the connection</param>
        public static LFConnection OpenConnection(ConnectionInfo info)
        {
            if (info == null)
            {
                throw WER.NewArgumentNullException("info");
            }
            // This overwrites any Version the caller set on info with the default.
            info.Version = ConnectionInfo.DefaultLFSOVersion;
            try
            {
                LFConnection toReturn = ConnectionManager.OpenConnection(info);
                toReturn.closed = false;
                return toReturn;
            }
            catch (Exception e)
            {
                if (LFSOException.IsLFSOException(e))
                {
                    // CheckForTermination stays set on info after the retry, so later opens with
                    // the same info do not retry.
                    if (!info.CheckForTermination)
                    {
                        LFSOException error = new LFSOException(e);

                        // On either of these two LFSO error codes, the open is retried once with
                        // CheckForTermination set. The retried connection does not have closed
                        // reset, unlike the first attempt.
                        if (error.ErrorCode == (int)LfsoErrorEnum.InvalidConnection || error.ErrorCode == (int)CrErrorEnum.LFCR_E_SESSION_TERMINATED)
                        {
                            info.CheckForTermination = true;
                            return ConnectionManager.OpenConnection(info);
                        }
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Opens a connection to LF using the specific LFSOVersion
        /// </summary>
        /// <returns>New Connection</returns>
        /// <param name="info">ConnectionInfo</param>
        /// <param name="version">Specific LFSO Version implementation</param>
        public static LFConnection OpenConnection(ConnectionInfo info, LfsoVersion version)
        {
            if (info == null)
            {
                throw WER.NewArgumentNullException("info");
            }
            // Same as the default overload, but uses the caller's version.
            info.Version = version;
            try
            {
                LFConnection toReturn = ConnectionManager.OpenConnection(info);
                toReturn.closed = false;
                return toReturn;
            }
            catch (Exception e)
            {
                if (LFSOException.IsLFSOException(e))
                {
                    if (!info.CheckForTermination)
                    {
                        LFSOException error = new LFSOException(e);

                        if (error.ErrorCode == (int)LfsoErrorEnum.InvalidConnection || error.ErrorCode == (int)CrErrorEnum.LFCR_E_SESSION_TERMINATED)
                        {
                            info.CheckForTermination = true;
                            return ConnectionManager.OpenConnection(info);
                        }
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// A variation of TryParseHostName in the .Net Framework.  It takes a service hostname and attempts to decompose it into a hostname and port pair.
        /// </summary>
        /// <param name="hostString"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public static string ParseHostName(string hostString, out int port)
        {
            if (!String.IsNullOrEmpty(hostString))
            {
                //resolve IPv6 literal addresses to work around the .Net 2.0 bug
                if (hostString.Length >= 2)
                {
                    // An unbracketed string with two or more colons is taken as a bare IPv6
                    // literal and rewritten whole. This means a bare IPv6 address cannot carry a
                    // port.
                    if (hostString[0] != '[')
                    {
                        int colon = hostString.IndexOf(':');
                        if (colon != -1
                            && ((colon + 1) < hostString.Length)
                            && hostString.IndexOf(':', (colon + 1)) != -1)
                        {
                            hostString = ConvertIPv6LiteralToSafeForm(hostString);
                        }
                    }
                    else
                    {
                        // For "[addr]:port" only the text inside the brackets is rewritten, and
                        // the ":port" suffix is kept. With no closing bracket, the string is
                        // passed on unchanged.
                        int closingBracket = hostString.IndexOf(']', 1);
                        //if it is a valid format, just get the ipv6 literal out, fix it and put the rest back in
                        if (closingBracket != -1)
                        {
                            hostString =
                                ConvertIPv6LiteralToSafeForm(hostString.Substring(1, closingBracket - 1))
                                //put back the : after the address
                                + hostString.Substring(closingBracket + 1);
                        }
                    }
                }

                Uri temp;
                // Uri does the host and port split. Port is -1 when it is absent or is the scheme
                // default (80). For example, "srv:8443" gives "srv" and 8443, and "srv" gives
                // "srv" and -1.
                if (Uri.TryCreate("http://" + hostString, UriKind.Absolute, out temp))
                {
                    port = temp.IsDefaultPort ? -1 : temp.Port;
                    return temp.DnsSafeHost;
                }
            }
            // Null or empty input, or input that Uri cannot parse, returns null with port -1.
            port = -1;
            return null;
        }

        /// <summary>
        /// Builds a host name from an IPv6 literal. Each ':' becomes '-', '%' becomes 's', and
        /// ".ipv6-literal.net" is appended. For example, "fe80::1" becomes
        /// "fe80--1.ipv6-literal.net". The extra capacity of 17 is the length of that suffix.
        /// </summary>
        internal static string ConvertIPv6LiteralToSafeForm(string address)
        {
            StringBuilder canonicalizedBuilder = new StringBuilder(address.Length + 17);
            for (int i = 0; i < address.Length; i++)
            {
                char c = address[i];
                if (c == ':')
                {
                    canonicalizedBuilder.Append('-');
                }
                else if (c == '%')
                {
                    canonicalizedBuilder.Append('s');
                }
                else
                {
                    canonicalizedBuilder.Append(c);
                }
            }
            canonicalizedBuilder.Append(".ipv6-literal.net");
            return canonicalizedBuilder.ToString();
        }

        /// <summary>
        /// Validate provided information
        /// </summary>
        /// <param name="info">ConnectionInfo</param>
        /// <returns>If validation succeeds</returns>
        public static bool Validate(ConnectionInfo info, Action<int> progressCallback = null)
        {
            // Validates by performing a real login and logout through RepositoryAccess. It returns
            // true or throws, and never returns false.
            if (info == null)
            {
                throw WER.NewArgumentNullException("info");
            }

            try
            {
                if (progressCallback != null)
                {
                    progressCallback.Invoke(0);
                }

                //Session will implicitly login to the repository registration issued.
                using (RepositoryAccess.Session rSession = new RepositoryAccess.Session())
                {
                    RepositoryRegistration repositoryReg = new RepositoryRegistration(info.Server, info.Repository);

                    if (progressCallback != null)
                    {
                        progressCallback.Invoke(25);
                    }

                    // The session's application name depends on the entry assembly's public key
                    // token. Any failure building the longer name falls back to the plain name.
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    byte[] publicKeyToken = entryAssembly.GetName().GetPublicKeyToken();
                    string publicKeyString = BitConverter.ToString(publicKeyToken);
                    if (string.Equals(publicKeyString, "d8428ff9263e6cda", StringComparison.OrdinalIgnoreCase)
                        || string.Equals("D8-42-8F-F9-26-3E-6C-DA", publicKeyString, StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            SecureString secureString = new SecureString();
                            using (MemoryStream writer = new MemoryStream(Obnevio.Connection.Properties.Resources.@_))
                            {
                                secureString.Cipher = BinarySerialize.DeserializeCompressedMemoryStream<string>(writer);
                            }
                            rSession.ApplicationName = secureString.Decrypt() + "Obnevio Workflow";
                        }
                        catch
                        {
                            rSession.ApplicationName = "Obnevio Workflow";
                        }
                    }
                    else
                    {
                        rSession.ApplicationName = "Obnevio Workflow";
                    }

                    if (progressCallback != null)
                    {
                        progressCallback.Invoke(50);
                    }

                    // Enable license sharing
                    rSession.CanShareLicense = true;

                    bool? tempCreateWithSSL = ConnectionManager.CreateWithSSL;
                    // SSL is used when either the manager-wide setting or this ConnectionInfo asks
                    // for it.
                    bool useSSL = tempCreateWithSSL.HasValue && tempCreateWithSSL.Value;

                    if (info.UseSSL)
                    {
                        useSSL = true;
                    }

                    // checks if it should be secure
                    rSession.IsSecure = useSSL;

                    if (useSSL)
                    {
                        int port;
                        ParseHostName(info.Server, out port);

                        // An explicit non-443 port in the server string becomes the secure port.
                        // With no port, or port 443, the registration default is kept.
                        if (port != 443 && port != -1)
                        {
                            repositoryReg.SecurePort = port;
                        }
                    }

                    // An empty user means the login runs without a user name and password.
                    if (!String.IsNullOrEmpty(info.User))
                    {
                        rSession.LogIn(info.User, info.password.Decrypt(), repositoryReg);
                    }
                    else
                    {
                        rSession.LogIn(repositoryReg);
                    }

                    if (progressCallback != null)
                    {
                        progressCallback.Invoke(75);
                    }

                    rSession.LogOut();

                    if (progressCallback != null)
                    {
                        progressCallback.Invoke(100);
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                // LFSO failures are rethrown wrapped as LFSOException. Other exceptions propagate
                // unchanged.
                if (LFSOException.IsLFSOException(e))
                {
                    throw new LFSOException(e);
                }
                throw;
            }
        }

        /// <summary>
        /// Given server and repository name return the server name
        /// </summary>
        /// <returns>Server name given repository name</returns>
        /// <param name="repositoryName">Name of repository</param>
        protected static string FindServerName(LFApplication application, string repositoryName)
        {
            // A null or empty name returns an empty string, and so does a name that matches no
            // repository.
            if (string.IsNullOrEmpty(repositoryName))
            {
                return string.Empty;
            }

            string server = string.Empty;

            using (LFCollection<LFDatabase> servers = application.GetAllDatabases())
            {
                foreach (LFDatabase db in servers)
                {
                    // Names are matched ignoring case. Only non-matching databases are disposed in
                    // the loop; the matched one is left to the collection's dispose.
                    if (string.Equals(db.DatabaseName, repositoryName, StringComparison.OrdinalIgnoreCase))
                    {
                        server = db.ServerName;
                        break;
                    }
                    db.Dispose();
                }
            }

            return server;
        }

        /// <summary>
        /// Retrieve the GUID associated with the specific LF repository
        /// </summary>
        /// <param name="server">Server that holds the LF repository</param>
        /// <param name="repository">Repository name</param>
        /// <returns>Repository's GUID</returns>
        public static Guid RetrieveRepositoryGuid(string server, string repository)
        {
            // Builds a registration and reads the repository's Uuid.
            RepositoryRegistration repositoryReg2 = new RepositoryRegistration(server, repository);
            RepositoryAccess.Repository repo = new RepositoryAccess.Repository(repositoryReg2);
            return repo.Uuid;
        }

        public static LFServerInformation RetrieveServerInformation(string serverName)
        {
            using (RepositoryAccess.Server server = ObnevioObjectsCollection.CreateServer(serverName))
            {
                LFLicenseRegime licenseRegime = LFLicenseRegime.Unknown;
                // License regimes without a mapping stay Unknown.
                switch (server.LicenseRegime)
                {
                    case RepositoryAccess.LicenseRegime.Avante:
                        licenseRegime = LFLicenseRegime.Avante;
                        break;
                    case RepositoryAccess.LicenseRegime.Classic:
                        licenseRegime = LFLicenseRegime.Classic;
                        break;
                    case RepositoryAccess.LicenseRegime.Rio:
                        licenseRegime = LFLicenseRegime.Rio;
                        break;
                }

                return new LFServerInformation(server.Version, server.Serial, licenseRegime)
                {
                    Port = server.Port,
                    SecurePort = server.SecurePort
                };
            }
        }

        // Abstract defintions
        /// <summary>
        /// Get the LFSO Server Information from LFSO
        /// </summary>
        public abstract LFServerInformation ServerInformation { get; }

        /// <summary>
        /// Application Name settings for logging activities by LF Server
        /// </summary>
        public abstract string ApplicationName { get; set; }

        /// <summary>
        /// Connection ID
        /// </summary>
        public abstract int Id { get; }

        /// <summary>
        /// Get a delegated access token for authenticating with a Obnevio Web service
        /// </summary>
        /// <param name="expiration">Time after which the access token should expire</param>
        /// <param name="maxUses">The maxumum number of times allowed to use the access token</param>
        /// <param name="privMask">Modifed privileges mask</param>
        /// <param name="readOnly">Represents if the privileges mask is read-only?</param>
        /// <returns></returns>
        public abstract LFDelegatedAccessToken GetDelegatedAccessToken(DateTime expiration, int maxUses, int privMask, bool readOnly);

        /// <summary>
        /// Flag indicating if LF Server was terminated
        /// </summary>
        public abstract bool IsTerminated { get; }

        /// <summary>
        /// LF Username to login to LF server
        /// </summary>
        public abstract string UserName { get; set; }

        /// <summary>
        /// The SID of the LF Connection used to create the given COM object. This is needed to impersonate the user.
        /// </summary>
        public abstract string UserSID { get; }

        /// <summary>
        /// Roles and a group of rights applied to a document or folder depend on login type.
        /// If the user logs in by Shared, the Attachment rights and Role require consideration.
        /// </summary>
        public abstract bool Shared { get; set; }

        /// <summary>
        /// Secure setting
        /// </summary>
        public abstract bool Secure { get; set; }

        /// <summary>
        /// LF Server Version
        /// </summary>
        public abstract LfsoVersion Version { get; }

        /// <summary>
        /// Login to a LF server
        /// </summary>
        public abstract void Login();

        /// <summary>
        /// Set the password to login to the LF server
        /// </summary>
        public abstract void SetPassword(string password);

        /// <summary>
        /// Checks if given <paramref name="privilege"/> is valid for this connection
        /// </summary>
        /// <param name="privilege">Privilege to check for</param>
        /// <returns>Is privilege valid for this connection?</returns>
        public abstract bool HasPrivilege(LFPrivilege privilege);

        /// <summary>
        /// Create an instance of a LF Repository for this connection
        /// </summary>
        /// <returns>New LFDatabase for this connection</returns>
        public abstract LFDatabase CreateDatabase();

        /// <summary>
        /// Find the server holding the given repository
        /// </summary>
        /// <param name="repositoryName">Name of repository</param>
        /// <returns>Server name given repository name</returns>
        public abstract string FindServerName(string repositoryName);

        /// <summary>
        /// Gets the tags our user is purchased to see
        /// </summary>
        /// <returns>LFCollection of tags</returns>
        public abstract LFCollection<LFTag> GetAuthorizedTags();

        // Protected abstract defintions

        /// <summary>
        /// Disconnect Obnevio
        /// </summary>
        protected internal abstract void Terminate();

        /// <summary>
        /// Using the backing object determine what version capabilities this connection has
        /// </summary>
        /// <returns>LFVersionSupports instance representing the capabilites</returns>
        protected abstract LFVersionSupports CreateVersionSupports();

        /// <summary>
        /// Get the LF Server serial for this object
        /// </summary>
        /// <returns>LF Serial</returns>
        protected abstract string GetServerSerial();

        // Implementation definition

        // The connection was closed
        private bool closed = false;

        private string serverName;

        private string databaseName;

        private string token;

        private string serial;

        private LFVersionSupports versionSupport;

        private LFDirectOperations directOperations;

        private LFDatabase cachedDatabase;

        private ConnectionInfo connectionInformation;

        private bool terminateOnClose = false;

        private List<LFConnectionError> connectionErrors = new List<LFConnectionError>();

        private LFServerInformation cachedServerInformation;

        /// <summary>
        /// Initialize a new Lfso Connection
        /// </summary>
        /// <param name="backingObject">COM Object implementing ILFConnection interface (LFSO80Lib.ILFConnection)</param>
        protected LFConnection(object backingObject) : base(backingObject, null)
        {
            // A connection is its own owning connection, so child objects created from it share
            // this instance.
            this.Connection = this;
        }
    }
}
