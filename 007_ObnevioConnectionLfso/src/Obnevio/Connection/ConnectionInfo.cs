using System;

namespace Obnevio.Connection
{
    /// <summary>
    /// What a repository connection is opened with: server, repository, user and password, the library version, and
    /// the cache instance that shares it. Two infos that compare equal may share one cached connection.
    /// </summary>
    [Serializable]
    public class ConnectionInfo : ICloneable, IComparable<ConnectionInfo>
    {
        /// <summary>The library version that <see cref="Lfso.LFConnection.OpenConnection(ConnectionInfo)"/> uses.</summary>
        public static LfsoVersion DefaultLFSOVersion { get; set; } = LfsoVersion.LatestSDK;

        internal SecureString password = new SecureString();
        private string instanceId;

        public ConnectionInfo()
        {
            Version = DefaultLFSOVersion;
        }

        public ConnectionInfo(string server, string repository, string user, SecureString password, bool windowsAuthentication, bool useSSL)
            : this()
        {
            Server = server;
            Repository = repository;
            User = user;
            if (!object.ReferenceEquals(password, null))
                this.password = password.Clone();
            WindowsAuthentication = windowsAuthentication;
            UseSSL = useSSL;
        }

        public string Server { get; set; }

        public string Repository { get; set; }

        public string User { get; set; }

        public bool WindowsAuthentication { get; set; }

        public bool UseSSL { get; set; }

        public bool Shared { get; set; }

        public string AppName { get; set; }

        public LfsoVersion Version { get; set; }

        /// <summary>Whether the connection is opened for reading only.</summary>
        public bool ReadOnly { get; set; }

        /// <summary>Set after a connection was lost, so that a cached connection is checked before it is handed out.</summary>
        public bool CheckForTermination { get; set; }

        /// <summary>The cache instance whose connections this info may share.</summary>
        public string InstanceId
        {
            get { return instanceId; }
        }

        public void SetInstanceId(string id)
        {
            instanceId = id;
        }

        /// <summary>Sets the password from its cipher text.</summary>
        public void SetPassword(string cipher)
        {
            password = new SecureString();
            password.Cipher = cipher;
        }

        /// <summary>The key of server, repository and user that redirects are filed under.</summary>
        public string GetConnectionKey()
        {
            return string.Format("{0}|{1}|{2}", Server, Repository, WindowsAuthentication ? string.Empty : User);
        }

        public void Assign(ConnectionInfo other)
        {
            Server = other.Server;
            Repository = other.Repository;
            User = other.User;
            password = other.password.Clone();
            WindowsAuthentication = other.WindowsAuthentication;
            UseSSL = other.UseSSL;
            Shared = other.Shared;
            AppName = other.AppName;
            Version = other.Version;
            ReadOnly = other.ReadOnly;
            CheckForTermination = other.CheckForTermination;
            instanceId = other.instanceId;
        }

        public object Clone()
        {
            ConnectionInfo clone = new ConnectionInfo();
            clone.Assign(this);
            return clone;
        }

        /// <summary>0 when both open the same connection: same server, repository, user, password, sign-in and SSL.</summary>
        public int CompareTo(ConnectionInfo other)
        {
            if (other == null)
                return 1;
            int result = string.Compare(Server, other.Server, StringComparison.OrdinalIgnoreCase);
            if (result == 0)
                result = string.Compare(Repository, other.Repository, StringComparison.OrdinalIgnoreCase);
            if (result == 0)
                result = WindowsAuthentication.CompareTo(other.WindowsAuthentication);
            if (result == 0 && !WindowsAuthentication)
                result = string.Compare(User, other.User, StringComparison.OrdinalIgnoreCase);
            if (result == 0 && !WindowsAuthentication)
                result = string.CompareOrdinal(password.Decrypt(), other.password.Decrypt());
            if (result == 0)
                result = UseSSL.CompareTo(other.UseSSL);
            return result;
        }
    }
}
