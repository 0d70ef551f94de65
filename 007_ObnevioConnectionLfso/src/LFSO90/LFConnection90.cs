/*
 * Implements the common-layer connection over an LFSO90 connection object. Login finds the
 * database named in ConnectionInformation, sets credentials unless Windows authentication is used,
 * fixes the application name and then creates the session on that database. Most properties
 * forward to the library object, and server details are reached through the connection's Database.
 * The static ValidateImpl checks a ConnectionInfo by opening and terminating a separate session,
 * reporting progress and releasing the COM objects it created. GetServerInformation and
 * ServerInformation both map a server's license regime and ports into LFServerInformation; the
 * first looks the server up by name, and the second goes through the live connection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFConnection90 : LFConnection
    {
        internal LFConnection90() : this(new LFSO90Lib.LFConnectionClass()) { }

        internal LFConnection90(LFSO90Lib.ILFConnection connection)
            : base(connection) { }

        /// <summary>
        /// A missing backing object counts as not terminated.
        /// </summary>
        public override bool IsTerminated { get { return this.LFSO != null && this.LFSO.IsTerminated; } }

        public override string UserName { get { return this.LFSO.UserName; } set { this.LFSO.UserName = value; } }
        public override string UserSID { get { return this.LFSO.SID; } }
        public override bool Shared { get { return this.LFSO.Shared; } set { this.LFSO.Shared = value; } }
        public override bool Secure { get { return this.LFSO.Secure; } set { this.LFSO.Secure = value; } }
        public override LfsoVersion Version { get { return LfsoVersion.Lfso90; } }
        /// <summary>
        /// -1 stands for a connection with no backing library object.
        /// </summary>
        public override int Id { get { return this.LFSO == null ? -1 : this.LFSO.ID; } }
        /// <summary>
        /// The name is resolved in this order: the name set on the library connection, then a
        /// nonempty AppName in ConnectionInformation, then DefaultApplicationName, and finally the
        /// fixed "Obnevio Workflow".
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                string appName = this.LFSO.ApplicationName;

                if (string.IsNullOrEmpty(appName))
                {
                    bool usingLegacyWebServiceConnectionInformationClass = (ConnectionInformation != null
                        && !string.IsNullOrEmpty(ConnectionInformation.AppName));
                    if (usingLegacyWebServiceConnectionInformationClass)
                        return ConnectionInformation.AppName;

                    if (string.IsNullOrEmpty(DefaultApplicationName))
                        return "Obnevio Workflow";
                    return DefaultApplicationName;
                }
                return appName;
            }
            set { this.LFSO.ApplicationName = value; }
        }

        private LFSO90Lib.ILFConnection LFSO { get { return (LFSO90Lib.ILFConnection)this.BackingObject; } }

		public override void Login()
		{
			// The application and database wrappers are used only to find the database, and both
			// are disposed when Login returns.
			using (LFApplication app = new LFApplication90(new LFSO90Lib.LFApplicationClass()))
			using (LFDatabase db = app.GetDatabaseByName(
				this.ConnectionInformation.Server,
				this.ConnectionInformation.Repository))
			{
				// Credentials are set only for non-Windows logins. The stored password is
				// decrypted just before it is handed to the library.
				if (!this.ConnectionInformation.WindowsAuthentication)
				{
					this.UserName = this.ConnectionInformation.User;
					this.SetPassword(this.ConnectionInformation.password.Decrypt());
				}

				// The getter's fallback chain is resolved here and written back, so the library
				// connection carries an explicit name before Create.
				LFSO.ApplicationName = this.ApplicationName;
				LFSO.Create((LFSO90Lib.LFDatabase)db.BackingObject);
				this.ConfigureLocale(this.LFSO.Locale);
			}
		}

		private void ConfigureLocale(LFSO90Lib.LFLocale locale)
		{
		}

		public override LFCollection<LFTag> GetAuthorizedTags()
		{
			return new LFCollection90<LFTag>(this.LFSO.GetAuthorizedTags(), this.Connection);
		}

		public override LFDelegatedAccessToken GetDelegatedAccessToken(System.DateTime expiration, int maxUses, int privMask, bool readOnly)
		{
            // The library returns the token as a string array, and its first two elements become
            // the token's two parts. An array with fewer than two elements throws
            // IndexOutOfRangeException.
            string[] token = (string[])this.LFSO.GetDelegatedAccessToken(expiration, maxUses, privMask, readOnly);
            return new LFDelegatedAccessToken(token[0], token[1], this.Connection);
		}

        public override void SetPassword(string password)
        {
            this.LFSO.Password = password;
        }

        public override bool HasPrivilege(LFPrivilege privilege)
        {
            // A privilege with no LFSO90 equivalent maps to null and is reported as not held,
            // without asking the library.
            LFSO90Lib.Privilege? p = Enum90.ToLFSO90(privilege);
            return p.HasValue && this.LFSO.get_HasPrivilege(p.Value);
        }

        public override LFDatabase CreateDatabase()
        {
            // Each call builds a new database wrapper around the connection's current library
            // database.
            return new LFDatabase90(this.LFSO.Database, this);
        }

        public override string FindServerName(string repositoryName)
        {
            // A new library application is created on every call, and the lookup itself is done by
            // the two-argument FindServerName overload.
            LFApplication90 app = new LFApplication90(new LFSO90Lib.LFApplicationClass());
            return FindServerName(app, repositoryName);
        }

        protected internal override void Terminate()
        {
            this.LFSO.Terminate();
        }

        protected override LFVersionSupports CreateVersionSupports()
        {
            LFVersionSupports supports = new LFVersionSupports();
            // LDAP support is reported as off for this library version.
            supports.SupportsLDAP = false;
            return supports;
        }

		protected override void OnBackingObjectChanged()
		{
			base.OnBackingObjectChanged();
		}     

        protected override string GetServerSerial()
        {
            return this.LFSO.Database.Server.Serial;
        }

		/// <summary>
		/// Validate the ConnectionInfo against the repository.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="callback"></param>
		/// <returns>True if validation succedes, else false</returns>
		internal static bool ValidateImpl(ConnectionInfo info, Action<int> callback = null)
		{
			if (info == null)
				throw Obnevio.Workflow.WER.NewArgumentNullException("info");

			// The four COM references are declared outside the try, so the finally block can
			// release whichever of them were created before a failure.
			LFSO90Lib.ILFApplication app = null;
			LFSO90Lib.ILFServer server = null;
			LFSO90Lib.LFDatabase db = null;
			LFSO90Lib.ILFConnection conn = null;

			try
			{
				// Progress is reported at 0 before any work starts, at 25 once the server is
				// found, at 50 once the database is found, at 75 after the session is created and
				// at 100 after it is terminated.
				if (callback != null)
					callback(0);

				app = new LFSO90Lib.LFApplicationClass();
				server = app.GetServerByName(info.Server);

				if (callback != null)
					callback(25);

				db = server.GetDatabaseByName(info.Repository);

				if (callback != null)
					callback(50);

				conn = new LFSO90Lib.LFConnectionClass();
				conn.Shared = true;

				// The application name depends on the entry assembly's public key token. If the
				// token matches a fixed value in either of two spellings, a decrypted prefix read
				// from an embedded resource is placed before "Obnevio Workflow". Any failure
				// there, or any other token, gives the plain name.
				var assembly = Assembly.GetEntryAssembly();
				var bytes = assembly.GetName().GetPublicKeyToken();
				var publicKeyToken = BitConverter.ToString(bytes);

				if (string.Equals(publicKeyToken, "d8428ff9263e6cda", StringComparison.OrdinalIgnoreCase)
					|| string.Equals("D8-42-8F-F9-26-3E-6C-DA", publicKeyToken, StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						var secret = new SecureString();
						using (var stream = new System.IO.MemoryStream(Properties.Resources.@_))
						{
							secret.Cipher = Obnevio.Serialization.BinarySerialize.DeserializeCompressedMemoryStream<string>(stream);
						}
						conn.ApplicationName = secret.Decrypt() + "Obnevio Workflow";
					}
					catch
					{
						conn.ApplicationName = "Obnevio Workflow";
					}
				}
				else
				{
					conn.ApplicationName = "Obnevio Workflow";
				}


				// SSL is used when ConnectionManager.CreateWithSSL is true or the info asks for
				// it. A null setting counts as false.
				bool createWithSSL = ConnectionManager.CreateWithSSL ?? false;
				if (!createWithSSL && info.UseSSL)
					createWithSSL = true;

				conn.Secure = createWithSSL;
				conn.UserName = info.User;
				conn.Password = info.password.Decrypt();

				conn.Create(db);

				if (callback != null)
					callback(75);

				// The session only proves that the server, repository and credentials work, so it
				// is terminated right after creation.
				conn.Terminate();

				if (callback != null)
					callback(100);

				return true;
			}
			catch (COMException ex)
			{
				// COM errors recognised as LFSO errors are rethrown as LFSOException. Other COM
				// errors rethrow unchanged, keeping their stack trace.
				if (LFSOException.IsLFSOException(ex))
					throw new LFSOException(ex);
				throw;
			}
			finally
			{
				// Released in reverse order of creation. The IsComObject checks skip any reference
				// that is not a runtime-callable wrapper.
				if (conn != null)
					if (Marshal.IsComObject(conn)) Marshal.ReleaseComObject(conn);
				if (db != null)
					if (Marshal.IsComObject(db)) Marshal.ReleaseComObject(db);
				if (server != null)
					if (Marshal.IsComObject(server)) Marshal.ReleaseComObject(server);
				if (app != null)
					if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
			}
		}

		/// <summary>
		/// Gets the information of the specified server.
		/// </summary>
		/// <param name="serverName">Name of the server. </param>
		/// <returns></returns>
		internal static LFServerInformation GetServerInformation(string serverName)
		{
			// Needs no connection: a new application object looks the server up by name.
			LFSO90Lib.ILFApplication app = new LFSO90Lib.LFApplicationClass();

			LFSO90Lib.ILFServer server = app.GetServerByName(serverName);

			LFLicenseRegime licenseRegime = LFLicenseRegime.Unknown;

			// Any license regime other than the three listed stays Unknown.
			switch (server.LicenseRegime)
			{
				case License_Regime.LFS_AVANTE_LICENSE_REGIME:
					licenseRegime = LFLicenseRegime.Avante;
					break;
				case License_Regime.LFS_CLASSIC_LICENSE_REGIME:
					licenseRegime = LFLicenseRegime.Classic;
					break;
				case License_Regime.LFS_RIO_LICENSE_REGIME:
					licenseRegime = LFLicenseRegime.Rio;
					break;
			}

			return new LFServerInformation(server.Version, server.Serial, licenseRegime)
			{
				Port = server.ListeningPort,
				SecurePort = server.SSLPort
			};
		}

		public override LFServerInformation ServerInformation
		{
			get
			{
				// Uses the same mapping as GetServerInformation, but the server is taken from the
				// database of this connection's session.
				LFSO90Lib.ILFDatabase db = this.LFSO.Database;
				LFSO90Lib.ILFServer server = db.Server;

				LFLicenseRegime licenseRegime = LFLicenseRegime.Unknown;

				switch (server.LicenseRegime)
				{
					case License_Regime.LFS_AVANTE_LICENSE_REGIME:
						licenseRegime = LFLicenseRegime.Avante;
						break;
					case License_Regime.LFS_CLASSIC_LICENSE_REGIME:
						licenseRegime = LFLicenseRegime.Classic;
						break;
					case License_Regime.LFS_RIO_LICENSE_REGIME:
						licenseRegime = LFLicenseRegime.Rio;
						break;
				}

				return new LFServerInformation(server.Version, server.Serial, licenseRegime)
				{
					Port = server.ListeningPort,
					SecurePort = server.SSLPort
				};
			}
		}
    }
}
