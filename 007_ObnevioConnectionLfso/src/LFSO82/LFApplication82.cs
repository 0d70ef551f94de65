/*
 * Entry points to the LFSO82Lib application object. Static helpers list server names, all
 * repository names and one server's repository names, and parse a server's version. Instance
 * methods open a database on a named server. The static helpers create their own LFApplication COM
 * instance, walk the library collections from 1 to Count, copy out the names, and call
 * Marshal.ReleaseComObject on the COM objects they obtained. The instance methods wrap the
 * database in an LFDatabase82 with a null connection and release the server object in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Obnevio;
using LFSO = LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFApplication82 : LFApplication
    {
        internal LFApplication82(object backingObject)
            : base(backingObject)
        { }

        private LFSO.ILFApplication LFSO
        {
            get { return (LFSO.ILFApplication)BackingObject; }
        }

        internal static IEnumerable<string> GetAllServers(bool scanNetwork)
        {
            List<string> servers = new List<string>();
            LFSO82Lib.LFApplication app = new LFSO82Lib.LFApplication();
            LFSO82Lib.ILFCollection allServers = ((LFSO82Lib.ILFApplication)app).GetAllServers(scanNetwork);
            // The loop runs from 1 to Count inclusive, matching the 1-based indexing of the
            // library collection; starting at 0 would address an invalid item.
            for (int i = 1; i <= allServers.Count; i++)
            {
                LFSO82Lib.ILFServer server = (LFSO82Lib.ILFServer)allServers[i];
                servers.Add(server.Name);
                // Each server is released as soon as its name has been copied, so references are
                // not held for the whole loop.
                if (System.Runtime.InteropServices.Marshal.IsComObject(server)) System.Runtime.InteropServices.Marshal.ReleaseComObject(server);
            }
            if (System.Runtime.InteropServices.Marshal.IsComObject(app)) System.Runtime.InteropServices.Marshal.ReleaseComObject(app);
            if (System.Runtime.InteropServices.Marshal.IsComObject(allServers)) System.Runtime.InteropServices.Marshal.ReleaseComObject(allServers);
            // The list is sorted with the default string comparer, which is culture-sensitive.
            servers.Sort();
            return servers;
        }

        internal static IEnumerable<string> GetAllRepositories(bool scanNetwork)
        {
            List<string> repositories = new List<string>();
            LFSO82Lib.LFApplication app = new LFSO82Lib.LFApplication();
            LFSO82Lib.ILFCollection allRepositories = ((LFSO82Lib.ILFApplication)app).GetAllDatabases(scanNetwork);
            for (int i = 1; i <= allRepositories.Count; i++)
            {
                LFSO82Lib.ILFDatabase repo = (LFSO82Lib.ILFDatabase)allRepositories[i];
                repositories.Add(repo.Name);
                if (System.Runtime.InteropServices.Marshal.IsComObject(repo)) System.Runtime.InteropServices.Marshal.ReleaseComObject(repo);
            }
            if (System.Runtime.InteropServices.Marshal.IsComObject(app)) System.Runtime.InteropServices.Marshal.ReleaseComObject(app);
            if (System.Runtime.InteropServices.Marshal.IsComObject(allRepositories)) System.Runtime.InteropServices.Marshal.ReleaseComObject(allRepositories);
            repositories.Sort();
            return repositories;
        }

        /// <summary>
        /// Any exception is passed to ExceptionHandler.DiagnosticException and swallowed. The
        /// method then returns the names gathered before the failure, possibly none, and unlike the
        /// other two helpers it does not sort them.
        /// </summary>
        internal static IEnumerable<string> GetServerRepositories(string serverName)
        {
            List<string> repositories = new List<string>();
            try
            {
                LFSO82Lib.ILFApplication lfApp = new LFSO82Lib.LFApplication();
                LFSO82Lib.ILFServer server = lfApp.GetServerByName(serverName);

                LFSO82Lib.ILFCollection serverRepositories = server.GetAllDatabases();
                if (serverRepositories.Count > 0)
                {
                    for (int i = 1; i <= serverRepositories.Count; i++)
                    {
                        LFSO82Lib.ILFDatabase repo = (LFSO82Lib.ILFDatabase)serverRepositories[i];
                        repositories.Add(repo.Name);
                        if (System.Runtime.InteropServices.Marshal.IsComObject(repo)) System.Runtime.InteropServices.Marshal.ReleaseComObject(repo);
                        repo = null;
                    }
                }
                if (System.Runtime.InteropServices.Marshal.IsComObject(serverRepositories)) System.Runtime.InteropServices.Marshal.ReleaseComObject(serverRepositories);
                if (System.Runtime.InteropServices.Marshal.IsComObject(server)) System.Runtime.InteropServices.Marshal.ReleaseComObject(server);
                if (System.Runtime.InteropServices.Marshal.IsComObject(lfApp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(lfApp);
            }
            catch (Exception ex)
            {
                ExceptionHandler.DiagnosticException(ex);
            }

            return repositories;
        }

        public override LFCollection<LFDatabase> GetAllDatabases()
        {
            // Passes true for the flag that the static helpers expose as scanNetwork.
            return new LFCollection82<LFDatabase>(LFSO.GetAllDatabases(true));
        }

        public override LFDatabase GetDatabaseByName(string server, string database)
        {
            LFSO.ILFServer lfServer = LFSO.GetServerByName(server);
            try
            {
                // The return value is built before the finally block releases the server, and the
                // server is released even when the lookup throws.
                return new LFDatabase82(lfServer.GetDatabaseByName(database), null);
            }
            finally
            {
                ReleaseCOMObject(lfServer);
            }
        }

        public override LFDatabase GetDatabaseByName(string server, string database, bool secure)
        {
            // When secure is true, the server is resolved through GetSSLServerByName; otherwise it
            // goes through the plain lookup.
            LFSO.ILFServer lfServer = secure ? LFSO.GetSSLServerByName(server) : LFSO.GetServerByName(server);
            try
            {
                return new LFDatabase82(lfServer.GetDatabaseByName(database), null);
            }
            finally
            {
                ReleaseCOMObject(lfServer);
            }
        }

        internal static Version GetServerVersion(string serverName)
        {
            LFSO82Lib.ILFApplication lfApp = new LFSO82Lib.LFApplication();
            LFSO82Lib.ILFServer server = lfApp.GetServerByName(serverName);
            string serverVersion = server.Version;
            // The pattern matches text such as "Server 8.2", case-insensitively: group 1 holds the
            // major number and group 2 the minor, so Groups.Count is 3 on a match, counting the
            // whole match.
            string pattern = @"Server (\d+)\.(\d+)";
            Match regexMatch = Regex.Match(serverVersion, pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (regexMatch != null && regexMatch.Success && regexMatch.Groups.Count == 3)
            {
                // For example, "Server 8.2" becomes "8.2", and then a Version with Major 8 and
                // Minor 2.
                serverVersion = string.Format("{0}.{1}", regexMatch.Groups[1], regexMatch.Groups[2]);
                return new Version(serverVersion);
            }
            else
            {
                // When the version string has no "Server X.Y" part, the method reports 8.0.0.0.
                return new Version(8, 0, 0, 0);
            }
        }
    }
}
