/*
 * Wraps the LFSO83Lib application object to find servers and repositories. The instance methods
 * resolve a server by name and take one database from it. They release the server COM object in a
 * finally block, while the database lives on inside an LFDatabase83 with no connection. The static
 * helpers each create their own LFApplicationClass instance and return plain strings or a Version.
 * The list helpers copy names out of the 1-based collections and release the COM objects they
 * obtained once the names are copied.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFApplication83 : LFApplication
    {
        internal LFApplication83(object backingObject) : base(backingObject) { }

        public override LFCollection<LFDatabase> GetAllDatabases()
        {
            // Passes true for the same argument that GetAllRepositories forwards as scanNetwork,
            // and wraps the raw collection without a connection.
            return new LFCollection83<LFDatabase>(LFSO.GetAllDatabases(true));
        }

        public override LFDatabase GetDatabaseByName(string server, string database)
        {
            LFSO83Lib.ILFServer serverObject = LFSO.GetServerByName(server);
            try
            {
                return new LFDatabase83(serverObject.GetDatabaseByName(database), null);
            }
            finally
            {
                // The finally block releases the server whether or not the database lookup throws.
                ReleaseCOMObject(serverObject);
            }
        }

        public override LFDatabase GetDatabaseByName(string server, string database, bool secure)
        {
            // secure chooses the SSL lookup; everything after is the same as in the two-argument
            // overload.
            LFSO83Lib.ILFServer serverObject = secure ? LFSO.GetSSLServerByName(server) : LFSO.GetServerByName(server);
            try
            {
                return new LFDatabase83(serverObject.GetDatabaseByName(database), null);
            }
            finally
            {
                ReleaseCOMObject(serverObject);
            }
        }

        private LFSO83Lib.ILFApplication LFSO
        {
            get { return (LFSO83Lib.ILFApplication)BackingObject; }
        }

        internal static IEnumerable<string> GetAllServers(bool scanNetwork)
        {
            List<string> result = new List<string>();
            LFSO83Lib.LFApplication app = new LFSO83Lib.LFApplicationClass();
            LFSO83Lib.ILFCollection coll = ((LFSO83Lib.ILFApplication)app).GetAllServers(scanNetwork);
            // The loop reads indexes 1 through Count inclusive, matching the collection's 1-based
            // indexing; each server is released right after its name is copied.
            for (int i = 1; i <= coll.Count; i++)
            {
                LFSO83Lib.ILFServer server = (LFSO83Lib.ILFServer)coll[i];
                result.Add(server.Name);
                if (Marshal.IsComObject(server)) Marshal.ReleaseComObject(server);
            }
            if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
            if (Marshal.IsComObject(coll)) Marshal.ReleaseComObject(coll);
            // Names are sorted with the default culture-sensitive string comparison before
            // returning.
            result.Sort();
            return result;
        }

        internal static IEnumerable<string> GetAllRepositories(bool scanNetwork)
        {
            List<string> result = new List<string>();
            LFSO83Lib.LFApplication app = new LFSO83Lib.LFApplicationClass();
            // Same steps as GetAllServers, but collects the names from the application's database
            // list.
            LFSO83Lib.ILFCollection coll = ((LFSO83Lib.ILFApplication)app).GetAllDatabases(scanNetwork);
            for (int i = 1; i <= coll.Count; i++)
            {
                LFSO83Lib.ILFDatabase db = (LFSO83Lib.ILFDatabase)coll[i];
                result.Add(db.Name);
                if (Marshal.IsComObject(db)) Marshal.ReleaseComObject(db);
            }
            if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
            if (Marshal.IsComObject(coll)) Marshal.ReleaseComObject(coll);
            result.Sort();
            return result;
        }

        internal static IEnumerable<string> GetServerRepositories(string serverName)
        {
            List<string> repositories = new List<string>();
            // Any failure is logged through the diagnostic handler, and the names gathered so far,
            // possibly none, are returned instead of an exception.
            try
            {
                LFSO83Lib.LFApplication app = new LFSO83Lib.LFApplicationClass();
                LFSO83Lib.ILFServer server = app.GetServerByName(serverName);
                LFSO83Lib.ILFCollection coll = server.GetAllDatabases();
                if (coll.Count > 0)
                {
                    for (int i = 1; i <= coll.Count; i++)
                    {
                        LFSO83Lib.ILFDatabase db = (LFSO83Lib.ILFDatabase)coll[i];
                        repositories.Add(db.Name);
                        if (Marshal.IsComObject(db)) Marshal.ReleaseComObject(db);
                        db = null;
                    }
                }
                if (Marshal.IsComObject(coll)) Marshal.ReleaseComObject(coll);
                if (Marshal.IsComObject(server)) Marshal.ReleaseComObject(server);
                if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
            }
            catch (Exception ex)
            {
                Obnevio.ExceptionHandler.DiagnosticException(ex);
            }
            return repositories;
        }

        internal static Version GetServerVersion(string serverName)
        {
            LFSO83Lib.LFApplication app = new LFSO83Lib.LFApplicationClass();
            LFSO83Lib.ILFServer server = app.GetServerByName(serverName);
            // Example: version text containing "Server 8.3" becomes "8.3" and then Version 8.3.
            // The match ignores case, and only the first two numbers after "Server" are kept, so
            // "Server 8.3.1" also gives 8.3.
            string serverVersion = server.Version;
            string pattern = @"Server (\d+)\.(\d+)";
            Match m = Regex.Match(serverVersion, pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            // A failed match still has three groups, so success is checked before the parts are
            // used.
            if (m != null && m.Success && m.Groups.Count == 3)
            {
                serverVersion = string.Format("{0}.{1}", m.Groups[1], m.Groups[2]);
                return new Version(serverVersion);
            }
            // Reached when the version text does not match the pattern.
            return new Version(8, 0, 0, 0);
        }
    }
}
