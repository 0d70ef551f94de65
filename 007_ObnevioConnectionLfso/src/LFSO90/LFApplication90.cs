/*
 * Wraps the LFSO90 application object to reach servers and repositories, and offers static helpers
 * that list servers, repositories and a server's version without an open connection. The instance
 * methods open a server by name, over SSL when asked, and wrap the database it returns. The
 * listing helpers create their own LFApplicationClass, walk the COM collection by index and
 * release each item as they go with Marshal.ReleaseComObject, returning plain name strings.
 */
using System;
using System.Collections.Generic;
using LFSO90Lib;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFApplication90 : LFApplication
    {
        internal LFApplication90(object backingObject)
            : base(backingObject)
        { }

        public override LFCollection<LFDatabase> GetAllDatabases()
        {
            // Passes true to the COM GetAllDatabases and uses the collection constructor without a
            // connection, unlike the connection-bound collections elsewhere.
            return new LFCollection90<LFDatabase>(LFSO.GetAllDatabases(true));
        }

        public override LFDatabase GetDatabaseByName(string server, string database)
        {
            // The server object is only needed to look up the database, so the finally releases it
            // once the database wrapper has been built, even if the lookup throws; the wrapper is
            // given a null connection.
            ILFServer serverObj = LFSO.GetServerByName(server);
            try
            {
                return new LFDatabase90(serverObj.GetDatabaseByName(database), null);
            }
            finally
            {
                ReleaseCOMObject(serverObj);
            }
        }

        public override LFDatabase GetDatabaseByName(string server, string database, bool secure)
        {
            // secure picks the SSL lookup; the rest matches the two-argument overload, including
            // releasing the server object afterwards.
            ILFServer serverObj = (secure) ? LFSO.GetSSLServerByName(server) : LFSO.GetServerByName(server);
            try
            {
                return new LFDatabase90(serverObj.GetDatabaseByName(database), null);
            }
            finally
            {
                ReleaseCOMObject(serverObj);
            }
        }

        private ILFApplication LFSO
        {
            get { return (ILFApplication)BackingObject; }
        }

        internal static IEnumerable<string> GetAllServers(bool scanNetwork)
        {
            List<string> servers = new List<string>();
            LFSO90Lib.LFApplication lfsoApp = new LFApplicationClass();
            ILFCollection serversCollection = ((ILFApplication)lfsoApp).GetAllServers(scanNetwork);
            // COM collections here are indexed from 1 to Count inclusive; each server is released
            // right after its name is copied so no reference is held per item.
            for (int server = 1; server <= serversCollection.Count; ++server)
            {
                ILFServer lfsoServer = (ILFServer)serversCollection[server];
                servers.Add(lfsoServer.Name);
                if (Marshal.IsComObject(lfsoServer)) Marshal.ReleaseComObject(lfsoServer);
            }
            if (Marshal.IsComObject(lfsoApp)) Marshal.ReleaseComObject(lfsoApp);
            if (Marshal.IsComObject(serversCollection)) Marshal.ReleaseComObject(serversCollection);
            // Sorted with the default string comparer, so callers get names in order regardless of
            // how the COM collection listed them.
            servers.Sort();
            return servers;
        }

        internal static IEnumerable<string> GetAllRepositories(bool scanNetwork)
        {
            List<string> repositories = new List<string>();
            LFSO90Lib.LFApplication lfsoApp = new LFApplicationClass();
            ILFCollection databasesCollection = ((ILFApplication)lfsoApp).GetAllDatabases(scanNetwork);
            for (int db = 1; db <= databasesCollection.Count; ++db)
            {
                ILFDatabase lfsoDb = (ILFDatabase)databasesCollection[db];
                repositories.Add(lfsoDb.Name);
                if (Marshal.IsComObject(lfsoDb)) Marshal.ReleaseComObject(lfsoDb);
            }
            if (Marshal.IsComObject(lfsoApp)) Marshal.ReleaseComObject(lfsoApp);
            if (Marshal.IsComObject(databasesCollection)) Marshal.ReleaseComObject(databasesCollection);
            repositories.Sort();
            return repositories;
        }

        internal static IEnumerable<string> GetServerRepositories(string serverName)
        {
            List<string> repositoryNames = new List<string>();
            try
            {
                ILFApplication app = new LFApplicationClass();

                ILFServer server = app.GetServerByName(serverName);
                ILFCollection repositories = server.GetAllDatabases();
                // The Count check only skips the loop when empty; the loop bound alone would
                // already give zero passes.
                if (repositories.Count > 0)
                {
                    for (int i = 1; i <= repositories.Count; i++)
                    {
                        ILFDatabase repository = repositories[i] as ILFDatabase;
                        repositoryNames.Add(repository.Name);
                        if (Marshal.IsComObject(repository)) Marshal.ReleaseComObject(repository);
                        repository = null;
                    }
                }
                if (Marshal.IsComObject(repositories)) Marshal.ReleaseComObject(repositories);
                if (Marshal.IsComObject(server)) Marshal.ReleaseComObject(server);
                if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
            }
            catch (Exception e)
            {
                // On any failure the names gathered so far are returned, so the result may be
                // empty or partial rather than an exception.
                ExceptionHandler.DiagnosticException(e);
                // ignore exception mostly likely server not running
            }
            return repositoryNames;
        }

        internal static Version GetServerVersion(string serverName)
        {
            ILFApplication app = new LFApplicationClass();
            ILFServer server = app.GetServerByName(serverName);
            string serverVersion = server.Version;
            // Pulls the major and minor numbers that follow the word Server; for example a version
            // string containing "Server 9.2.1" matches "Server 9.2" and yields Version 9.2.
            string regexPattern = "Server (\\d+)\\.(\\d+)";
            Match versionMatches = Regex.Match(serverVersion, regexPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            // A Groups.Count of 3 means the whole match plus both captured numbers.
            if (versionMatches != null && versionMatches.Success && versionMatches.Groups.Count == 3)
            {
                serverVersion = String.Format("{0}.{1}", versionMatches.Groups[1], versionMatches.Groups[2]);
                return new Version(serverVersion);
            }
            return new Version(8, 0, 0, 0);
        }
    }
}
