/*
 * Holds the settings for reaching a repository server and builds the ConnectionInfo objects used
 * to open connections. These settings are the server, repository, user, password, Windows
 * authentication flag, SSL flag, application name and a profile name. The profile serializes
 * itself through IXmlSerializable as two nested layers of Triple DES encryption. WriteXml
 * generates two random keys: it encrypts the connection fields with the first, then encrypts the
 * profile name, the first key and that inner cipher with the second, and writes only the second
 * key in plain form. ReadXml peels the same layers in reverse order and rejects data whose inner
 * IntegrityCheck does not match. Profiles compare and sort by ProfileName alone.
 */
namespace Obnevio.Connection
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing.Design;
    using System.IO;
    using System.Resources;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Obnevio;
    using Obnevio.ComponentModel;
    using Obnevio.Configuration;
    using Obnevio.Serialization;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Provides a connection profile to a Obnevio Server
    /// </summary>
    [Serializable]
    [Editor(typeof(ConnectionProfileTypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(SortableTypeConverter))]
    [DesignerSerializer(typeof(ConnectionProfileSerializer), typeof(CodeDomSerializer))]
    public class ConnectionProfile : IXmlSerializable, IComparable<ConnectionProfile>, IComparable
    {
        private string server;
        private string repository;
        private string user;
        private bool useWindowsAuthentication;
        private string applicationName;
        private bool useSSL;

        /// <summary>
        /// Static secret used only by Decrypt for Version 1 data: it is concatenated with the
        /// ProfileId read from the XML and hashed to form the Triple DES key.
        /// </summary>
        private static string key = "{LEGACY-PROFILE-KEY-PLACEHOLDER}";
        /// <summary>
        /// When true (the default), the Password getter returns the SecureString's ToString()
        /// result instead of the decrypted text; only the six-argument string constructor can set
        /// it to false.
        /// </summary>
        private bool securePassword = true;
        /// <summary>
        /// The initializer gives every instance a non-null password object, so Password, Assign,
        /// ToConnectionInfo and InternalXml can use it without null checks, even when a constructor
        /// is given a null SecureString.
        /// </summary>
        private SecureString password = new SecureString();
        /// <summary>
        /// Every constructor overwrites this value, so the initializer only matters if a new
        /// constructor forgets to set it.
        /// </summary>
        private string connectionProfile = CommonWorkflowStrings.DefaultName_ConnectionProfile;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ConnectionProfile()
        {
            this.server = string.Empty;
            this.repository = string.Empty;
            this.connectionProfile = string.Empty;
            // A default profile uses a named user rather than Windows authentication, which is
            // what EntryResolver relies on when it fills in user and password afterwards.
            this.useWindowsAuthentication = false;
            this.user = string.Empty;
            this.useSSL = false;
        }

        /// <summary>
        /// Initializes a new instance of the ProfileConnectionInfo with a server and a repository.
        /// </summary>
        public ConnectionProfile(string server, string repository)
        {
            this.server = server;
            this.repository = repository;
            this.connectionProfile = string.Empty;
            // Supplying only server and repository implies Windows authentication, so User stays
            // empty.
            this.useWindowsAuthentication = true;
            this.user = string.Empty;
            this.useSSL = false;
        }

        /// <summary>
        /// Initializes a new instance of ProfileConnectionInfo
        /// </summary>
        /// <param name="profile">Profile name</param>
        public ConnectionProfile(string profile)
        {
            // Leaves useSSL unassigned, which keeps the field's default of false.
            this.connectionProfile = profile;
            this.useWindowsAuthentication = false;
            this.server = string.Empty;
            this.repository = string.Empty;
            this.user = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of ProfileConnectionInfo
        /// </summary>
        /// <param name="copy">Connection profile to copy</param>
        public ConnectionProfile(ConnectionProfile copy)
        {
            // Copies every field except applicationName and securePassword; on the copy
            // ApplicationName starts null and securePassword keeps its default of true.
            this.server = copy.server;
            this.repository = copy.repository;
            this.connectionProfile = copy.connectionProfile;
            this.useWindowsAuthentication = copy.useWindowsAuthentication;
            this.user = copy.user;
            this.useSSL = copy.useSSL;
            // Stores a Clone of the source's password object instead of the same reference.
            this.AssignPassword(copy);
        }

        /// <summary>
        /// Initializes a new instance of ConnectionProfile
        /// </summary>
        /// <param name="profile">Profile name</param>
        /// <param name="server">Server name</param>
        /// <param name="repository">Repository name</param>
        public ConnectionProfile(string profile, string server, string repository)
        {
            this.server = server;
            this.repository = repository;
            this.connectionProfile = profile;
            // Same as the server/repository constructor with a profile name added: Windows
            // authentication on and an empty user.
            this.useWindowsAuthentication = true;
            this.user = string.Empty;
            this.useSSL = false;
        }

        /// <summary>
        /// Initializes a new instance of ConnectionProfile
        /// </summary>
        /// <param name="profile">Profile name</param>
        /// <param name="server">Server name</param>
        /// <param name="repository">Repository name</param>
        /// <param name="user">User name</param>
        /// <param name="password">Password</param>
        public ConnectionProfile(string profile, string server, string repository, string user, string password)
        {
            this.server = server;
            this.repository = repository;
            this.connectionProfile = profile;
            this.useWindowsAuthentication = false;
            this.user = user;
            // Sets the plain-text value on the object created by the field initializer.
            this.password.Value = password;
            this.useSSL = false;
        }

        /// <summary>
        /// Initializes a new instance of ConnectionProfile
        /// </summary>
        /// <param name="profile">Profile name</param>
        /// <param name="server">Server name</param>
        /// <param name="repository">Repository name</param>
        /// <param name="user">User name</param>
        /// <param name="password">Password</param>
        /// <param name="securePassword">Whether or not to hide the password</param>
        public ConnectionProfile(string profile, string server, string repository, string user, string password, bool securePassword)
            : this(profile, server, repository, user, password)
        {
            // Runs after the five-argument constructor has already stored the password, so this
            // only changes how the Password getter presents it.
            this.securePassword = securePassword;
        }

        /// <summary>
        /// Initializes a new instance of ConnectionProfile
        /// </summary>
        /// <param name="profile">Profile name</param>
        /// <param name="server">Server name</param>
        /// <param name="repository">Repository name</param>
        /// <param name="user">User name</param>
        /// <param name="password">Password</param>
        /// <param name="windowsAuthentication"><value>True</value> to use Windows Authentication</param>
        public ConnectionProfile(string profile, string server, string repository, string user, SecureString password, bool windowsAuthentication)
        {
            this.server = server;
            this.repository = repository;
            this.connectionProfile = profile;
            this.useWindowsAuthentication = windowsAuthentication;
            this.user = user;
            // A null password keeps the empty object from the field initializer; otherwise a Clone
            // of the argument is stored, not the caller's instance.
            if (!object.ReferenceEquals(password, null))
            {
                this.password = password.Clone();
            }
        }

        /// <summary>
        /// Gets or sets the name of the Obnevio Server (nved)  to connect to
        /// </summary>
        /// <value>Obnevio Server name</value>
        [Browsable(true)]
        [Sortable(2)]
        [SRDisplayName("ServerDisplayName")]
        [SRDescription("ServerDescription")]
        [TypeConverter(typeof(ObnevioServerTypeConverter))]
        public string Server
        {
            get { return this.server; }
            set { this.server = value; }
        }

        /// <summary>
        /// Gets or sets the name of the Obnevio repository to connect to
        /// </summary>
        /// <value>Repository name</value>
        [Browsable(true)]
        [Sortable(3)]
        [SRDisplayName("RepositoryDisplayName")]
        [SRDescription("RepositoryDescription")]
        public string Repository
        {
            get { return this.repository; }
            set { this.repository = value; }
        }

        /// <summary>
        /// Gets or sets the username used to connect to the Obnevio repository
        /// </summary>
        /// <value>User name</value>
        [Browsable(true)]
        [Sortable(4)]
        [SRDisplayName("UserDisplayName")]
        [SRDescription("UserDescription")]
        public string User
        {
            get { return this.user; }
            set { this.user = value; }
        }

        /// <summary>
        /// Gets or sets the password for the user used to connected to the repository
        /// </summary>
        /// <value>Current user's password</value>
        [Browsable(true)]
        [Sortable(5)]
        [SRDisplayName("PasswordDisplayName")]
        [SRDescription("PasswordDescription")]
        [PasswordPropertyText(true)]
        public string Password
        {
            get
            {
                // With securePassword true, callers get the SecureString's own ToString() text,
                // not the decrypted password; ToConnectionInfo passes the password object itself,
                // so connections are unaffected.
                if (this.securePassword)
                {
                    return this.password.ToString();
                }
                return this.password.Decrypt();
            }
            set
            {
                // Assigning a value equal to the stored one leaves the password object untouched.
                if (this.password.Value != value)
                {
                    this.password.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the password used to connect to the repository by cipher text
        /// </summary>
        /// <value>The password.</value>
        [Browsable(false)]
        public string PasswordCipher
        {
            // Reads or writes the password object's Cipher form directly, bypassing the plain-text
            // Value.
            get { return this.password.Cipher; }
            set { this.password.Cipher = value; }
        }

        /// <summary>
        /// Additional information about the application used to open the repository connection
        /// </summary>
        public string ApplicationName
        {
            get { return this.applicationName; }
            set { this.applicationName = value; }
        }

        /// <summary>
        /// Gets or sets the internal name of the profile
        /// </summary>
        /// <value>Profile name</value>
        [Browsable(false)]
        public string ProfileName
        {
            get { return this.connectionProfile; }
            set { this.connectionProfile = value; }
        }

        /// <summary>
        /// Gets or sets whether to use Windows Authentication to log in to the repository
        /// </summary>
        /// <value>Whether to use Windows Authentication</value>
        [Sortable(6)]
        [SRDisplayName("WindowsAuthenticationDisplayName")]
        [SRDescription("WindowsAuthenticationDescription")]
        [DefaultValue(false)]
        public bool WindowsAuthentication
        {
            get { return this.useWindowsAuthentication; }
            set { this.useWindowsAuthentication = value; }
        }

        /// <summary>
        /// The profile name for simple profiles (i.e. those without __@) and the specified part (if any) for 
        /// complex (i.e. those with __@) profiles
        /// </summary>
        [Browsable(true)]
        [SRDisplayName("ProfileDisplayName")]
        [Sortable(1)]
        [SRDescription("ProfileDescription")]
        [ReadOnly(true)]
        public string SimpleProfileName
        {
            get
            {
                string name = this.ProfileName;
                // Only the text after the first "__@" is kept; for example "group__@Sales" gives
                // beginIndex 5 and endIndex 8, so the result is "Sales", while "Sales" alone is
                // returned unchanged.
                if (name.Contains("__@"))
                {
                    int beginIndex = name.IndexOf("__@");
                    int endIndex = beginIndex + "__@".Length;
                    name = name.Substring(endIndex);
                }
                return name;
            }
        }

        /// <summary>
        /// Gets or sets whether to use SSL
        /// </summary>
        /// <value>true to use SSL; otherwise false</value>
        [Sortable(7)]
        [Browsable(true)]
        public bool UseSSL
        {
            get { return this.useSSL; }
            set { this.useSSL = value; }
        }

        /// <summary>
        /// Get profile with updated user and user token
        /// </summary>
        /// <param name="profile"><see cref="ConnectionProfile"/></param>
        /// <param name="userTokenXml">User Token XML</param>
        /// <returns>New <see cref="ConnectionProfile"/> with updated user and user token</returns>
        public static ConnectionProfile FromProfileAndUserToken(ConnectionProfile profile, string userTokenXml)
        {
            // Works on a copy made with the copy constructor, so the passed profile is never
            // changed and the result has no ApplicationName.
            ConnectionProfile toReturn = new ConnectionProfile(profile);
            using (StringReader sr = new StringReader(userTokenXml))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    // Read the user token
                    if (reader.ReadToFollowing("usertoken"))
                    {
                        // Only the first usertoken element is read; its username attribute
                        // replaces User and its token attribute becomes the password, e.g.
                        // username="bob" token="abc" gives User "bob" and Password "abc".
                        toReturn.User = reader.GetAttribute("username");
                        toReturn.Password = reader.GetAttribute("token");
                        // Tested after Password has already been set on the copy, so a blank
                        // username rejects the whole token.
                        if (string.IsNullOrEmpty(toReturn.user))
                        {
                            throw WER.NewArgumentException(WFErr.BlankUserName, "username");
                        }
                    }
                    else
                    {
                        // Reached when the XML has no usertoken element at all; the error is
                        // reported through XmlUtility instead of returning the unchanged copy.
                        XmlUtility.ThrowUnexpectedElementError(reader, "usertoken", false);
                    }
                }
            }
            return toReturn; 
        }

        /// <summary>
        /// Assigns the specified ConnectionProfile to this instance
        /// </summary>
        /// <param name="profile">ConnectionProfile to assign</param>
        public void Assign(ConnectionProfile profile)
        {
            // Unlike the copy constructor, this also copies applicationName, and it leaves this
            // instance's securePassword flag as it was.
            if (profile == null)
            {
                throw WER.NewArgumentNullException("cp");
            }
            // Copies the password by decrypted value into this instance's existing password
            // object, so the two profiles never share one.
            this.password.Value = profile.password.Decrypt();
            this.user = profile.user;
            this.server = profile.server;
            this.repository = profile.repository;
            this.connectionProfile = profile.connectionProfile;
            this.useWindowsAuthentication = profile.useWindowsAuthentication;
            this.applicationName = profile.applicationName;
            this.useSSL = profile.useSSL;
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        /// <returns>Not implemented</returns>
        public XmlSchema GetSchema()
        {
            throw WER.NewNotImplementedException();
        }

        /// <summary>
        /// Reads the XML to initialize the object
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw WER.NewArgumentNullException("reader");
            }

            string integrityCheck = string.Empty;
            string guid = string.Empty;

            // Version stays 2 when the reader is not positioned on a ConnectionProfile element. On
            // that element, a missing Version attribute means 1, so old files without the
            // attribute use the MD5-derived key path in Decrypt.
            int version = 2; // For backwards compatibility
            if (reader.Name == "ConnectionProfile")
            {
                version = XmlUtility.GetAttributeAsInt32(reader, "Version", 1);
                // Steps from the ConnectionProfile start tag onto its first child so the following
                // Name checks see ProfileId and EncryptedData.
                reader.Read();
            }

            // ProfileId holds the Base64 outer key written by WriteXml; if the element is absent
            // the key stays empty and decryption of the outer layer fails.
            if (reader.Name == "ProfileId")
            {
                guid = reader.ReadElementContentAsString();
            }

            if (reader.Name == "EncryptedData")
            {
                // The two Read calls step into EncryptedData and then CipherData, landing on the
                // CipherValue element whose text is the outer cipher.
                reader.Read();
                if (reader.Name == "CipherData")
                {
                    reader.Read();
                    string cipher = reader.ReadElementContentAsString();
                    // First layer: decrypts with the ProfileId key, giving the InternalProfile XML
                    // made by InternalXml2.
                    cipher = Decrypt(cipher, version == 1, guid);
                    // Sets ProfileName, returns the inner cipher and outputs the IntegrityCheck
                    // value, which is also the key for the inner layer.
                    cipher = ReadInternalXML(cipher, out integrityCheck);
                    // Second layer: the IntegrityCheck value serves both as the decryption key and
                    // as the value ReadInternalXML2 must find inside the decrypted ConnectionInfo.
                    this.ReadInternalXML2(Decrypt(cipher, version == 1, integrityCheck), integrityCheck);
                    // Closes CipherData, then EncryptedData, then ConnectionProfile, in the
                    // nesting order WriteXml produced.
                    reader.ReadEndElement();
                }
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes the XML
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw WER.NewArgumentNullException("writer");
            }

            // Writes the complete element, start tag included, so callers such as ToXML must not
            // open a ConnectionProfile element themselves.
            writer.WriteStartElement("ConnectionProfile", "http:\\obnevio\\workflow\\connection");
            string guid = Guid.NewGuid().ToString();
            string key1 = guid.ToString();
            string key2 = Guid.NewGuid().ToString();
            // Generate a Triple DES key and IV 
            using (TripleDESCryptoServiceProvider cryptor = new TripleDESCryptoServiceProvider())
            {
                // Produces two random Triple DES keys, Base64-encoded: key2 protects the outer
                // layer and is written as ProfileId; key1 protects the inner layer and travels
                // only inside the outer cipher.
                cryptor.GenerateIV();
                cryptor.GenerateKey();
                key2 = Convert.ToBase64String(cryptor.Key);
                cryptor.GenerateIV();
                cryptor.GenerateKey();
                key1 = Convert.ToBase64String(cryptor.Key);
            }
            // Always marks new output as Version 2, so ReadXml uses the Base64 keys directly
            // instead of the legacy hashed key.
            XmlUtility.WriteAttributeString(writer, "Version", 2);
            writer.WriteElementString("ProfileId", key2);
            // Builds the layers innermost first: ConnectionInfo XML with key1 as its
            // IntegrityCheck, encrypted with key1, wrapped in InternalProfile with the profile
            // name and key1, then encrypted with key2.
            string cipher = this.InternalXml(key1);
            cipher = Encrypt(cipher, key1);
            cipher = this.InternalXml2(cipher, key1);
            cipher = Encrypt(cipher, key2);
            writer.WriteStartElement("EncryptedData", "http://www.w3/.org/2001/04/xmlenc#");
            writer.WriteStartElement("CipherData");
            writer.WriteElementString("CipherValue", cipher);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Converts this ConnectionInfo into a ConnectionInfo
        /// </summary>
        /// <returns>ConnectionInfo</returns>
        public ConnectionInfo ToConnectionInfo()
        {
            // Passes the password object itself, not the Password property, so the securePassword
            // flag has no effect on the connection.
            ConnectionInfo ccReturn = new ConnectionInfo(this.Server, this.Repository, this.User, this.password, this.WindowsAuthentication, this.useSSL);

            // An empty or null applicationName leaves AppName at whatever ConnectionInfo sets by
            // default; the overloads below always assign, even null.
            if (!string.IsNullOrEmpty(this.applicationName))
            {
                ccReturn.AppName = this.applicationName;
            }
            return ccReturn;
        }

        /// <summary>
        /// Xonverts this ConnectionInfo into a ConnectionInfo
        /// </summary>
        /// <param name="applicationName">The application name to use for the connection</param>
        /// <returns>ConnectionInfo</returns>
        public ConnectionInfo ToConnectionInfo(string applicationName)
        {
            ConnectionInfo ccReturn = new ConnectionInfo(this.Server, this.Repository, this.User, this.password, this.WindowsAuthentication, this.useSSL);
            // Sets the caller's name instead of this profile's ApplicationName, even when it is
            // null.
            ccReturn.AppName = applicationName;
            return ccReturn;
        }

        /// <summary>
        /// Converts this ConnectionInfo into a ConnectionInfo
        /// </summary>
        /// <param name="applicationName">The application name to use for the connection</param>
        /// <param name="readOnly">if <value>true</value>, the connection will be opened for read only</param>
        /// <returns>ConnectionInfo</returns>
        public ConnectionInfo ToConnectionInfo(string applicationName, bool readOnly)
        {
            ConnectionInfo ccReturn = new ConnectionInfo(this.Server, this.Repository, this.User, this.password, this.WindowsAuthentication, this.useSSL);
            ccReturn.AppName = applicationName;
            ccReturn.ReadOnly = readOnly;
            return ccReturn;
        }

        /// <summary>
        /// Converts this ConnectionInfo into a ConnectionInfo
        /// </summary>
        /// <param name="applicationName">The application name to use for the connection</param>
        /// <param name="readOnly">if <value>true</value>, the connection will be opened for read only</param>
        /// <param name="instanceId">An ID that is unique for this connection. Make sure that you loop instanceid(s), deallocate each one, and then reallocate a new one before reusing
        /// for a new connection. Otherwise, the instance ID may still be in use.
        /// </param>
        /// <returns><see cref="ConnectionInfo"/></returns>
        public ConnectionInfo ToConnectionInfo(string applicationName, bool readOnly, string instanceId)
        {
            ConnectionInfo ccReturn = new ConnectionInfo(this.Server, this.Repository, this.User, this.password, this.WindowsAuthentication, this.useSSL);
            ccReturn.AppName = applicationName;
            ccReturn.ReadOnly = readOnly;
            // The instance ID is applied last, after AppName and ReadOnly, on a fresh
            // ConnectionInfo for every call.
            ccReturn.SetInstanceId(instanceId);
            return ccReturn;
        }

        /// <summary>
        /// Returns profile.ToString()
        /// </summary>
        /// <returns>Profile name if no Obnevio repository name or no user; Extended profile name otherwise</returns>
        public override string ToString()
        {
            // An unnamed profile displays the shared default profile name, whatever its connection
            // fields hold.
            if (string.IsNullOrEmpty(this.connectionProfile))
            {
                return CommonWorkflowStrings.DefaultName_ConnectionProfile;
            }

            // IsEmpty already covers empty repository or user, so the extra checks add nothing;
            // Windows-authentication profiles have an empty user and therefore show the raw
            // profile name.
            if (this.IsEmpty() || string.IsNullOrEmpty(this.Repository) || string.IsNullOrEmpty(this.User))
            {
                return this.connectionProfile;
            }

            // For example ProfileName "group__@Sales", Repository "Main" and User "bob" give
            // "Sales   (Main; bob)".
            return string.Format("{0}   ({1}; {2})", this.SimpleProfileName, this.Repository, this.User).Trim();
        }

        /// <summary>
        /// Serializes this object to an XML string
        /// </summary>
        /// <returns>The serialized XML string</returns>
        public string ToXML()
        {
            StringBuilder sb = new StringBuilder();
            // The writer is disposed before reading the builder so all buffered output has been
            // flushed into it.
            using (XmlWriter xWriter = XmlUtility.CreateXmlWriter(sb, true))
            {
                this.WriteXml(xWriter);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Deserializes this object from an XML string
        /// </summary>
        /// <param name="xml">The XML string</param>
        public void FromXML(string xml)
        {
            using (StringReader sr = new StringReader(xml))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    // Positions the reader on the ConnectionProfile element so ReadXml reads its
                    // Version attribute instead of defaulting to 2.
                    reader.ReadToFollowing("ConnectionProfile");
                    this.ReadXml(reader);
                }
            }
        }

        /// <summary>
        /// Returns whether profile is empty
        /// </summary>
        /// <returns>Whether server, repository or user is null or empty</returns>
        public bool IsEmpty()
        {
            // True when any of the three is null or empty, so a Windows-authentication profile
            // with an empty user counts as empty.
            return (string.IsNullOrEmpty(this.server) || string.IsNullOrEmpty(this.repository) || string.IsNullOrEmpty(this.user));
        }

        /// <summary>
        /// Compares this instance to a specified object and returns an indication of their relative values
        /// </summary>
        /// <param name="obj">null or an object to compare to</param>
        /// <returns>A negative value if this instance is less than value; Zero if this instances is equal to value; a positive value if this instance is greater than value</returns>
        public int CompareTo(object obj)
        {
            ConnectionProfile other = obj as ConnectionProfile;
            if (other == null)
            {
                // Any null or non-profile object returns -1, so this profile orders before it.
                return -1;
            }
            return this.CompareTo(other);
        }

        /// <summary>
        /// Compares this instance to a ConnectionProfile and returns an indication of their relative values
        /// </summary>
        /// <param name="other">ConnectionProfile</param>
        /// <returns>A negative value if this instance is less than value; Zero if this instances is equal to value; a positive value if this instance is greater than value</returns>
        public int CompareTo(ConnectionProfile other)
        {
            if (other == null)
            {
                throw WER.NewArgumentNullException("other");
            }
            // Ordering and equality use only ProfileName through a culture-sensitive comparison;
            // two profiles with the same name compare as 0 whatever their servers or users.
            return string.Compare(this.ProfileName, other.ProfileName);
        }

        /// <summary>
        /// Internal assign method
        /// </summary>
        /// <param name="profile">ConnectionProfile to assign</param>
        internal void AssignPassword(ConnectionProfile profile)
        {
            // Replaces the reference with a Clone of the source's password object instead of
            // sharing it.
            this.password = profile.password.Clone();
        }

        /// <summary>
        /// Internal assign method
        /// </summary>
        /// <param name="password">Password to assign</param>
        internal void AssignPassword(SecureString password)
        {
            // A null argument resets to a fresh empty password object, so the field never becomes
            // null.
            if (object.ReferenceEquals(password, null))
            {
                this.password = new SecureString();
            }
            else
            {
                this.password = password.Clone();
            }
        }

        private static string Encrypt(string stringToEncrypt, string encryptionKey)
        {
            if (stringToEncrypt == null)
            {
                // A null input encrypts as an empty string and yields a one-block cipher made only
                // of padding.
                stringToEncrypt = string.Empty;
            }
            // The key arrives Base64-encoded, as produced in WriteXml from a generated Triple DES
            // key.
            byte[] key = Convert.FromBase64String(encryptionKey);
            byte[] inputBytes = UTF8Encoding.UTF8.GetBytes(stringToEncrypt);
            using (TripleDESCryptoServiceProvider cryptor = new TripleDESCryptoServiceProvider())
            {
                cryptor.Key = key;
                // ECB mode with PKCS7 padding uses no IV, so Decrypt needs only the key to reverse
                // this.
                cryptor.Mode = CipherMode.ECB;
                cryptor.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform encryptor = cryptor.CreateEncryptor())
                {
                    byte[] result = encryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
                    cryptor.Clear();
                    return Convert.ToBase64String(result, 0, result.Length);
                }
            }
        }

        /// <summary>
        /// Reverses Encrypt and returns UTF-8 text. useLegacyMD5Hash is true only for Version 1
        /// data; otherwise encryptionKey must be the Base64 key that Encrypt used.
        /// </summary>
        private static string Decrypt(string cipherString, bool useLegacyMD5Hash, string encryptionKey)
        {
            byte[] key;
            byte[] inputBytes = Convert.FromBase64String(cipherString);
            if (useLegacyMD5Hash)
            {
                using(FIPSUtil.OverrideForDecryptions())
                {                
                    // Legacy support
                    MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
                    // The MD5 hash yields 16 bytes, which Triple DES accepts as a two-part key;
                    // the same text must be hashed here as when Version 1 data was written.
                    key = hasher.ComputeHash(UTF8Encoding.UTF8.GetBytes(ConnectionProfile.key + encryptionKey));
                    hasher.Clear();
                }
            }
            else
            {
                // Version 2 keys are the Base64 strings generated in WriteXml, used directly.
                key = Convert.FromBase64String(encryptionKey);
            }

            using (TripleDESCryptoServiceProvider cryptor = new TripleDESCryptoServiceProvider())
            {
                cryptor.Key = key;
                cryptor.Mode = CipherMode.ECB;
                cryptor.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform decryptor = cryptor.CreateDecryptor())
                {
                    byte[] result = decryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
                    cryptor.Clear();
                    return UTF8Encoding.UTF8.GetString(result);
                }
            }
        }

        private void ReadInternalXML2(string body, string integrity)
        {
            using (StringReader sr = new StringReader(body))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    // Fields are read by position, not by element name, so the element order
                    // written in InternalXml must not change; the Read moves from ConnectionInfo
                    // onto its first child.
                    reader.ReadToFollowing("ConnectionInfo");
                    reader.Read();
                    this.server = reader.ReadElementContentAsString();
                    this.repository = reader.ReadElementContentAsString();
                    // This third element is written as "uer" by InternalXml; only its position
                    // matters here.
                    this.user = reader.ReadElementContentAsString();
                    this.password.ReadXml(reader);
                    // Only the exact text "1" turns Windows authentication on; any other value,
                    // including "true", leaves it off.
                    this.useWindowsAuthentication = reader.ReadElementString() == "1";
                    if (this.useWindowsAuthentication)
                    {
                        // Windows-authentication profiles never keep a user name, matching
                        // InternalXml, which writes an empty one.
                        this.user = string.Empty;
                    }
                    string guid = reader.ReadElementContentAsString();
                    // The IntegrityCheck inside the decrypted data must equal the one in the outer
                    // layer; if the two layers do not belong together, the load fails even though
                    // both decrypted.
                    if (integrity != guid)
                    {
                        throw WER.NewInvalidOperationException(WFErr.ConnectionProfileXmlNotValid, this.ProfileName);
                    }

                    // UseSSL is optional so data written without it still loads, leaving useSSL
                    // unchanged.
                    if (reader.Name == "UseSSL")
                    {
                        this.useSSL = reader.ReadElementContentAsBoolean();
                    }
                }
            }
        }

        private string ReadInternalXML(string body, out string integrity)
        {
            using (StringReader sr = new StringReader(body))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    // Reads ProfileName and IntegrityCheck in order, then the two Read calls step
                    // into EncryptedData and CipherData to reach CipherValue; the order must match
                    // InternalXml2.
                    reader.ReadToFollowing("InternalProfile");
                    reader.Read();
                    this.ProfileName = reader.ReadElementContentAsString();
                    integrity = reader.ReadElementContentAsString();
                    reader.Read();
                    reader.Read();
                    return reader.ReadElementContentAsString();
                }
            }
        }

        private string InternalXml(string guid)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlUtility.CreateXmlWriter(sb, false))
            {
                // Element order here is the order ReadInternalXML2 relies on: server, repository,
                // uer, password, WA, IntegrityCheck, UseSSL.
                writer.WriteStartElement("ConnectionInfo");
                writer.WriteElementString("server", this.Server);
                writer.WriteElementString("repository", this.Repository);
                // With Windows authentication the user name is written as empty, so it is not
                // stored with the profile.
                if (this.WindowsAuthentication)
                {
                    writer.WriteElementString("uer", string.Empty);
                }
                else
                {
                    writer.WriteElementString("uer", this.User);
                }
                this.password.WriteXml(writer);
                if (this.WindowsAuthentication)
                {
                    XmlUtility.WriteElementString(writer, "WA", 1);
                }
                else
                {
                    XmlUtility.WriteElementString(writer, "WA", 0);
                }
                // Holds key1, the inner-layer key, which ReadInternalXML2 compares against the
                // copy in InternalProfile.
                writer.WriteElementString("IntegrityCheck", guid);
                XmlUtility.WriteElementString(writer, "UseSSL", this.useSSL);
                writer.WriteEndElement();
            }
            return sb.ToString();
        }

        private string InternalXml2(string xml, string guid)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlUtility.CreateXmlWriter(sb, false))
            {
                writer.WriteStartElement("InternalProfile");
                writer.WriteElementString("ProfileName", this.ProfileName);
                // The same key1 is stored next to the profile name so ReadXml can decrypt the
                // inner CipherValue after removing the outer layer.
                writer.WriteElementString("IntegrityCheck", guid);
                writer.WriteStartElement("EncryptedData", "http://www.w3/.org/2001/04/xmlenc#");
                writer.WriteStartElement("CipherData");
                writer.WriteElementString("CipherValue", xml);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return sb.ToString();
        }
    }
}
