using System;
using System.Net.Sockets;
using System.Collections.Generic;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection
{
    /// <summary>
    /// Lists of server and repository names, with static caches for network and local lookups.
    /// </summary>
    public class ObnevioObjectsCollection : List<string>
    {
        #region Static Methods
        static ObnevioObjectsCollection servers = null;
        static ObnevioObjectsCollection thunkedServers = null;
        static ObnevioObjectsCollection repositories = null;
        static ObnevioObjectsCollection thunkedRepositories = null;

        static bool scanNetworkForServers = true;

        public static bool ScanNetworkForServers
        {
            get { return scanNetworkForServers; }
            set
            {
                scanNetworkForServers = value;
                // Turning the scan on forces the local server list and the repository list to
                // rebuild on the next read. The network server list is never reset.
                if (value)
                {
                    resetServerCache = true;
                    resetRepositoryCache = true;
                }
            }
        }
        static bool resetServerCache = false;
        static bool resetRepositoryCache = false;

        public static ObnevioObjectsCollection CachedServers
        {
            get
            {
                // Built once and never reset. If the build fails, nothing is cached and the local
                // list is returned, so the next read tries again.
                if (servers == null)
                {
                    try
                    {
                        servers = CreateServerList(scanNetworkForServers);
                    }
                    catch { return ThunkedServers; }
                }
                return servers;
            }
        }

        public static ObnevioObjectsCollection ThunkedServers
        {
            get
            {
                if (thunkedServers == null || resetServerCache)
                {
                    try
                    {
                        thunkedServers = CreateServerList(false);
                    }
                    catch { return new ObnevioObjectsCollection(); }
                    resetServerCache = false;
                }
                return thunkedServers;
            }
        }

        public static ObnevioObjectsCollection CachedRepositories
        {
            get
            {
                if (repositories == null || resetRepositoryCache)
                {
                    try
                    {
                        // Uses the current scan setting. If it fails, the local repository list is
                        // returned and the reset flag stays set.
                        repositories = CreateRepositoryList(ScanNetworkForServers);
                    }
                    catch { return ThunkedRepositories; }
                    resetRepositoryCache = false;
                }
                return repositories;
            }
        }

        public static ObnevioObjectsCollection ThunkedRepositories
        {
            get
            {
                if (thunkedRepositories == null)
                {
                    try
                    {
                        thunkedRepositories = CreateRepositoryList(false);
                    }
                    catch { return new ObnevioObjectsCollection(); }
                }
                return thunkedRepositories;
            }
        }

        public static ObnevioObjectsCollection CreateServerList(bool scanNetwork = true)
        {
            ObnevioObjectsCollection listOfServers = new ObnevioObjectsCollection();

            ServerCollection serverList = null;
            if (scanNetwork)
                serverList = Server.GetAllServers();
            else
                serverList = Server.GetLocalServers();

            foreach (Server server in serverList)
            {
                listOfServers.Add(server.Name);
                // Each Server is disposed as soon as its name is copied. Only the strings survive.
                server.Dispose();
            }
            return listOfServers;
        }

        public static ObnevioObjectsCollection CreateRepositoryList(bool scanNetwork = true)
        {
            ObnevioObjectsCollection listOfRepos = new ObnevioObjectsCollection();

            RepositoryRegistrationCollection socketArray = null;
            if (scanNetwork)
                socketArray = Server.GetAllRepositories(TimeSpan.FromMinutes(1));
            else
                socketArray = Server.GetLocalRepositories();

            foreach (RepositoryRegistration repository in socketArray)
            {
                listOfRepos.Add(repository.Name);
            }
            return listOfRepos;
        }

        public static ObnevioObjectsCollection GetServerRepositories(string serverName)
        {
            ObnevioObjectsCollection listOfRepos = new ObnevioObjectsCollection();
            // A null or empty server name returns an empty list without connecting.
            if (!string.IsNullOrEmpty(serverName))
            {
                using (Server server = CreateServer(serverName))
                {
                    foreach (RepositoryRegistration repository in server.GetRepositories())
                    {
                        listOfRepos.Add(repository.Name);
                    }
                }
            }
            return listOfRepos;
        }

        internal static Server CreateServer(string serverName)
        {
            // A null SSL setting means no SSL.
            bool useSSL = (ConnectionManager.CreateWithSSL ?? false);
            int port = -1;
            if (ConnectionManager.CreateWithSSL ?? false)
            {
                // A port is parsed out of the name only when SSL is on. Without SSL, the name is
                // passed through as it is.
                serverName = Lfso.LFConnection.ParseHostName(serverName, out port);
            }
            // A negative port means none was given, so the constructor that picks the default port
            // is used.
            if (port < 0)
            {
                return new Server(serverName) { IsConnectionSecure = useSSL };
            }
            else
            {
                return new Server(serverName, port, useSSL);
            }
        }

        public static Version GetServerVersion(string serverName)
        {
            using (Server server = CreateServer(serverName))
            {
                string versionString = server.Version;
                //
                //Engine 8.0.0.0890
                //Server 8.0.0.0890 (EWR)
                //
                string versionPattern = @"Server (\d+)\.(\d+)";
                System.Text.RegularExpressions.Match versionMatch = System.Text.RegularExpressions.Regex.Match(versionString, versionPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);

                // Match never returns null. When there is no match, Groups.Count is still 3, so
                // success is checked before the parts are used.
                if (versionMatch != null && versionMatch.Success && versionMatch.Groups.Count == 3)
                {
                    versionString = string.Format("{0}.{1}", versionMatch.Groups[1], versionMatch.Groups[2]);
                    return new Version(versionString);
                }
                //version not found on server name.  Assume version 8.0
                return new Version(8, 0, 0, 0);
            }
        }

        public static string RetrieveSimpleServerName(string name)
        {
            // Keeps the text before the first dot, so "srv.example.com" becomes "srv". Null or
            // empty input is returned as it is.
            if (string.IsNullOrEmpty(name))
                return name;
            if (name.Contains("."))
            {
                string[] parts = name.Split('.');
                return parts[0];
            }
            return name;
        }

        #endregion
    }
}
