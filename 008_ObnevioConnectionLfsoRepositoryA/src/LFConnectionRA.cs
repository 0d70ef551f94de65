using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Represents the Obnevio connection object via RA library. This class cannot be inherited.
    /// </summary>
    internal sealed class LFConnectionRA : LFConnection
    {
        /// <summary>
        /// The set user name used during the login. This variable can be empty.
        /// </summary>
        string setUserName;

        /// <summary>
        /// The set user password that only used during the login and then cleared.
        /// </summary>
        string setUserPassword;

        /// <summary>
        /// The current server serial
        /// </summary>
        string serverSerial;

        /// <summary>
        /// Set only by Login and never cleared here; once set, IsTerminated also treats a lost
        /// authentication as terminated, not just a dropped connection.
        /// </summary>
        bool hasLoggedIn;

        /// <summary>
        /// Construct the <see cref="LFConnectionRA" /> object with new <see cref="Obnevio.RepositoryAccess.Session" />.
        /// </summary>
        public LFConnectionRA()
            : this(new Obnevio.RepositoryAccess.Session())
        {
        }

        /// <summary>
        /// Construct the <see cref="LFConnectionRA" /> object.
        /// </summary>
        /// <param name="session">The RA session.</param>
        public LFConnectionRA(Obnevio.RepositoryAccess.Session session)
            : base(session)
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the name of the application that is connecting to the Obnevio Server.
        /// </summary>
        /// <value></value>
        /// <returns>The name of the application that is connecting to the Obnevio Server.</returns>
        /// <remarks>The default value is "(LFRA/LFSO)". This property is cached as an optimization.
        /// It does not need to be called when the connection is
        /// terminated or unauthenticated.</remarks>
        public override string ApplicationName
        {
            get
            {
                // A name that is empty or still starts with "(LFRA/" is treated as unset, so the
                // caller-facing name falls back to the connection information, then the class
                // default, then "Obnevio Workflow".
                string name = Data.ApplicationName;
                if (string.IsNullOrEmpty(name) || name.StartsWith("(LFRA/", StringComparison.Ordinal))
                {
                    if (ConnectionInformation != null && !string.IsNullOrEmpty(ConnectionInformation.AppName))
                    {
                        return ConnectionInformation.AppName;
                    }
                    else if (LFConnection.DefaultApplicationName == null ||
                        LFConnection.DefaultApplicationName.Length == 0)
                    {
                        // Reached only when neither the connection information nor
                        // LFConnection.DefaultApplicationName supplies a non-empty name.
                        return "Obnevio Workflow";
                    }
                    else
                    {
                        return LFConnection.DefaultApplicationName;
                    }
                }
                else
                {
                    return Data.ApplicationName;
                }
            }
            set { Data.ApplicationName = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the connection is still alive.
        /// </summary>
        /// <value></value>
        /// <returns><see langword="true" /> if this instance is terminated; otherwise, <see langword="false" />.</returns>
        public override bool IsTerminated
        {
            get
            {
                // Before any login only the connection state counts, so a connected but not yet
                // authenticated session is not reported as terminated.
                bool ret = !Data.IsConnected;
                // After a login, losing authentication ends the connection even if the transport
                // is still connected.
                if (hasLoggedIn && !Data.IsAuthenticated)
                    ret = true;
                return ret;
            }
        }

        /// <summary>
        /// Gets or sets the name of the current user that is logged in. It is not available in anonymous logins.
        /// </summary>
        /// <value></value>
        /// <returns>The name of the current user that is logged in.</returns>
        /// <remarks>This property does not need to be called when the connection is terminated or unauthenticated.</remarks>
        public override string UserName
        {
            get
            {
                // The session name is preferred; the name set before login is used only while the
                // session reports none, for example before login or for a Windows login.
                var ret = Data.UserName;
                if (string.IsNullOrEmpty(ret))
                {
                    ret = setUserName;
                }
                if (string.IsNullOrEmpty(ret))
                {
                    // Each IFsoConnection is created with a specified username. In the case of guest log in, the
                    // username is not returned by Fso.UserName. This is a behavior that when we connect, we know who
                    // we are logging in as.
                    ret = ConnectionInformation.User;
                }
                return ret;
            }
            set { setUserName = value; }
        }

        /// <summary>
        /// Gets the string of the logged-in user's SID, or null if the user is a guest or 
        /// if <see cref="Obnevio.Connection.Lfso.LFConnection.IsTerminated"/> is <see langword="true" />.
        /// </summary>
        /// <value></value>
        /// <returns>The logged in user's SID.</returns>
        /// <remarks>This property does not need to be called when the connection is terminated or unauthenticated.</remarks>
        public override string UserSID
        {
            // Reads the identity straight from the session with no null check, so it depends on
            // the session having a UserIdentity.
            get { return Data.UserIdentity.Value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the HTTPS connection is enable in the logging.
        /// </summary>
        /// <value></value>
        /// <returns>if <see langword="true" />, use secure connection to communicate with the Obnevio Server; 
        /// if <see langword="false" />, use regular HTTP.</returns>
        /// <remarks>This property is cached as an optimization. It does not need to be
        /// called when the connection is terminated or unauthenticated.</remarks>
        public override bool Secure
        {
            get { return Data.IsSecure; }
            set { Data.IsSecure = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Obnevio Server connection is opened in "shared" mode.
        /// </summary>
        /// <value></value>
        /// <returns>if <see langword="false" />, the connection will not be in shared mode; otherwise, 
        /// it will be in shared mode.</returns>
        public override bool Shared
        {
            get { return Data.CanShareLicense; }
            set { Data.CanShareLicense = value; }
        }

        /// <summary>
        /// Gets the session Id of the current Obnevio Server connection.
        /// </summary>
        /// <value></value>
        /// <returns>The session Id of the current Obnevio Server connection.</returns>
        public override int Id
        {
            get { return Data.Id; }
        }

        /// <summary>
        /// Gets the version of the Obnevio Server connection instance.
        /// </summary>
        /// <value></value>
        /// <returns>The version of the Obnevio Server connection instance.</returns>
        public override LfsoVersion Version
        {
            get { return LfsoVersion.RepositoryAccess91; }
        }

        /// <summary>
        /// Gets the version, serial number and license type of the Obnevio Server currently 
        /// connected to this Fso.
        /// </summary>
        /// <value></value>
        /// <returns>The Obnevio server information.</returns>
        /// <remarks>You need to be connected to the server to retrieve the server information.</remarks>
        public override LFServerInformation ServerInformation
        {
            get
            {
                // The session and repository locals are not used below; the Server object is built
                // from a fresh GetSession call.
                Session session = this.GetSession();
                Repository rep = session.Repository;
                Obnevio.RepositoryAccess.Server server = new Obnevio.RepositoryAccess.Server(this.GetSession());
                // Refresh is needed before Serial, Version and ports are read; the serial is
                // cached here so GetServerSerial can skip its own server round trip.
                server.Refresh();
                this.serverSerial = server.Serial;
                Obnevio.Connection.Lfso.LFLicenseRegime regime;
                switch (server.LicenseRegime)
                {
                    // The library's Gold regime is reported as Evaluation and Retail as
                    // Commercial; any regime not listed maps to Unknown instead of throwing.
                    case RepositoryAccess.LicenseRegime.Gold:
                        regime = LFLicenseRegime.Evaluation;
                        break;
                    case RepositoryAccess.LicenseRegime.Retail:
                        regime = LFLicenseRegime.Commercial;
                        break;
                    case RepositoryAccess.LicenseRegime.Trial:
                        regime = LFLicenseRegime.Trial;
                        break;
                    default:
                        regime = LFLicenseRegime.Unknown;
                        break;
                }
                LFServerInformation ret = new LFServerInformation(server.Version, server.Serial, regime);
                ret.Port = server.Port;
                ret.SecurePort = server.SecurePort;
                return ret;
            }
        }

        /// <summary>
        /// Gets the RA session backing this connection.
        /// </summary>
        Session Data
        {
            get { return (Session) BackingObject; }
        }

        #endregion

        #region ILFConnection Members

        /// <summary>
        /// Finds the server containing a specified repository.
        /// </summary>
        /// <param name="repositoryName">The name of the repository.</param>
        /// <returns>The name of the server containing the repository if found; otherwise, empty string.</returns>
        public override string FindServerName(string repositoryName)
        {
            // Null or empty names return empty without querying the server registry.
            if (string.IsNullOrEmpty(repositoryName))
                return string.Empty;

            // Repository names are compared case-insensitively and the first registration that
            // matches wins, so duplicate names across servers resolve to whichever the library
            // lists first.
            ReadOnlyCollection<RepositoryRegistration> regs = Obnevio.RepositoryAccess.Server.GetAllRepositories();

            foreach (RepositoryRegistration reg in regs)
            {
                if (string.Compare(reg.Name, repositoryName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return reg.ServerName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Logs in the Fso object. Must be called after the <see cref="Obnevio.Connection.Lfso.LFConnection.ApplicationName" /> 
        /// is set. If the username and password are specified through this Fso object, 
        /// they will be used to directly authenticate the session; otherwise, it will look for current domain user 
        /// or a pop-up window will be shown for user to enter a valid username/password combination.
        /// </summary>
        /// <remarks>
        /// As a bare minimum, you must specify the repository database and server name via the <see cref="Obnevio.Connection.Lfso.LFConnection.DatabaseName" /> 
        /// and <see cref="Obnevio.Connection.Lfso.LFConnection.ServerName" /> properties. 
        /// Additionally, you can specify the user name and password using the <see cref="Obnevio.Connection.Lfso.LFConnection.UserName" /> 
        /// and <see cref="Obnevio.Connection.Lfso.LFConnection.SetPassword(System.String)" />.
        /// <para></para>
        /// The <see cref="Obnevio.Connection.Lfso.LFConnection.ApplicationName" /> is a required property unless it has been set on this Fso object
        /// before. Obnevio Server uses this name to identify and audit connections. In addition, setting the <see cref="Obnevio.Connection.Lfso.LFConnection.ApplicationName" /> 
        /// property prior to logging in will activate Obnevio Server connections ability to use Obnevio metadata schema from the repository specified (except an activity registration). 
        /// Only pass the application name without any variables such as version, etc. If no application name is given, the Repository Access Library version and the name of the 
        /// Obnevio Server will be used as the name.
        /// <para></para>
        /// The Obnevio Server domain name which must be set to not use credentials imbedded on the HTML page (in order
        /// to allow users to use the default login in Obnevio Web Client)
        /// </remarks>
        public override void Login()
        {
            // Built from the stored server text, which for secure logins may carry a ":port"
            // suffix that is split off below.
            RepositoryRegistration reg = new RepositoryRegistration(ConnectionInformation.Server, ConnectionInformation.Repository);

            // Only secure logins parse the host name, so a port in the server text is left in
            // place for plain logins.
            if (Data.IsSecure)
            {
                int port;
                reg.ServerName = LFConnection.ParseHostName(ConnectionInformation.Server, out port);
                // Port 443 and an absent port are left at the registration's default; only a
                // non-standard port is applied as SecurePort.
                if (port > 0 && port != 443)
                {
                    reg.SecurePort = port;
                }
            }

            // if no username is given, log in with the Windows credentials.
            if (string.IsNullOrEmpty(UserName))
            {
                Data.LogIn(reg);
            }
            else
            {
                string password = setUserPassword;
                // A password set through SetPassword takes precedence over the stored encrypted
                // one, which is decrypted only when needed.
                if (string.IsNullOrEmpty(password))
                {
                    password = ConnectionInformation.password.Decrypt();
                }
                Data.LogIn(UserName, password, reg);
            }

            // The password is cleared and hasLoggedIn set only if LogIn did not throw; after a
            // failed login the set password stays for a retry.
            setUserPassword = null;
            hasLoggedIn = true;
        }

        /// <summary>
        /// Gets a collection of all <see cref="Obnevio.Connection.Lfso.LFTag"/> that are authorized to be viewed
        /// by the currently logged-in user.
        /// </summary>
        /// <returns>A collection of all <see cref="Obnevio.Connection.Lfso.LFTag"/> that are authorized to be viewed
        /// by the currently logged-in user.</returns>
        public override LFCollection<LFTag> GetAuthorizedTags()
        {
            // The enumeration is copied into a list first so the returned collection no longer
            // depends on the server enumerator.
            var tags = new List<TagInfo>(this.GetSession().EnumAuthorizedTags());
            return new LFCollectionRA<LFTag, TagInfo>(tags, Connection);
        }

        /// <summary>
        /// Sets the password to be used in the login session, which will override the current password.
        /// </summary>
        /// <param name="password">The password to be used for logging in this Fso.</param>
        /// <remarks>The password will be cleared after the login is attempted.</remarks>
        public override void SetPassword(string password)
        {
            setUserPassword = password;
        }

        /// <summary>
        /// Return Whether the current logged in user have the specified privilege. 
        /// Always returns <see langword="false" /> in anonymous login case.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <returns>
        /// <see langword="true"/> current logged in user has the specified privilege; otherwise <see langword="false" />.
        /// </returns>
        public override bool HasPrivilege(LFPrivilege privilege)
        {
            // A privilege with no library equivalent parses to null and yields false instead of an
            // exception.
            Privileges? privs = EnumRA.Parse(privilege);
            return privs != null && this.GetSession().HasAllPrivileges((Privileges) privs);
        }

        /// <summary>
        /// Creates a Obnevio repository reference object. It represents the connection to a Obnevio repository.
        /// </summary>
        /// <returns>A Obnevio repository reference object.</returns>
        public override LFDatabase CreateDatabase()
        {
            return new LFDatabaseRA(Data.Repository, this);
        }

        #endregion

        #region Custom internal methods

        /// <summary>
        /// Unconditionally disconnect this Fso and any <see cref="Obnevio.Connection.Lfso.LFDatabase"/> objects
        /// referencing it.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Called when the session is no longer needed. This method is intended to be called by Garbage Collection. 
        /// It can also be called directly by a user, if you want to ensure the session is terminated.
        /// </para>
        /// <para>
        /// You should always call <see cref="Obnevio.Connection.Lfso.LFConnection.LogOut"/> instead of Terminate 
        /// when closing the connection.
        /// </para>
        /// <para>
        /// The connection might still be in use, even if the <see cref="Obnevio.Connection.Lfso.LFConnection.LoggedIn"/> 
        /// property returns <see langword="false" />. For instance, entries can still reference this Connection object.
        /// </para>
        /// <para>
        /// Entries uses an circular reference to the Fso with it to prevent Garbage Collection. When the Fso._finalize 
        /// is invoked, <see cref="Obnevio.Connection.Lfso.LFConnection.Terminate()" /> should be called to break the 
        /// circular reference. This allows the Fso and the Entry objects to be collected when there is no more references.
        /// </para>
        /// </remarks>
        protected internal override void Terminate()
        {
            // Failures are only logged, so Terminate never throws, which matters when it runs
            // during finalization.
            try
            {
                // make sure we logout
                if (Data.IsAuthenticated)
                {
                    Data.LogOut();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.DiagnosticException(e);
            }
        }

        /// <summary>
        /// Advertises LDAP, volume-by-name and direct operations for this library version; callers
        /// check these flags before using those features.
        /// </summary>
        protected override LFVersionSupports CreateVersionSupports()
        {
            LFVersionSupports support = new LFVersionSupports();
            support.SupportsLDAP = true;
            support.SupportsVolumeByName = true;
            support.DirectOperations = true;
            return support;
        }

        protected override LFDirectOperations CreateDirectOperations()
        {
            return new LFDirectOperationsRA(this);
        }
        protected override string GetServerSerial()
        {
            // The serial is fetched once and then reused; the ServerInformation getter also fills
            // this cache.
            if (string.IsNullOrEmpty(this.serverSerial))
            {
                Session session = this.GetSession();
                Repository rep = session.Repository;
                using (Obnevio.RepositoryAccess.Server server = new Obnevio.RepositoryAccess.Server(this.GetSession()))
                {
                    server.Refresh();
                    this.serverSerial = server.Serial;
                }
            }
            return this.serverSerial;
        }

        #endregion

        #region LFConnection Members

        /// <summary>
        ///  Generate a new delegated access token for the current user.
        /// </summary>
        /// <param name="expiration">When the token to be expired.</param>
        /// <param name="maxUses">How many times could the token be used.</param>
        /// <param name="privMask">The new privileged mask for the current user. Use values defined in DelegatedAccessPrivileges.</param>
        /// <param name="readOnly">Whether to set the token to be read-only.</param>
        /// <returns>The delegated access token used.</returns>
        public override LFDelegatedAccessToken GetDelegatedAccessToken(DateTime expiration, int maxUses, int privMask, bool readOnly)
        {
            // privMask is cast straight to library privilege flags with no validation, so it must
            // use the values that match the library's Privileges.
            var token = Data.GetDelegatedAccessToken(expiration, maxUses, (Privileges) privMask, readOnly);
            return new LFDelegatedAccessToken(token.UserName, token.Password, Connection);
        }

        #endregion
    }
}
