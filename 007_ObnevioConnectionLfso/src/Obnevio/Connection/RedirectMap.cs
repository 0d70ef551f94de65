using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Connection
{
    [Serializable]
    public class RedirectMap
    {
        internal class IDComparer : IComparer<int>
        {
            //We want the highest number at the bottom of the list for loading reasons
            public int Compare(int x, int y)
            {
                return (-1) * x.CompareTo(y);
            }
        }

        /// <summary>
        ///     Gets or sets the redirect connection from server.
        /// </summary>
        public string SourceServer { get; set; }

        /// <summary>
        ///     Gets or sets the to server.
        /// </summary>
        public string TargetServer { get; set; }

        /// <summary>
        ///     Gets or sets the redirect from repository.
        /// </summary>
        public string SourceRepository { get; set; }

        /// <summary>
        ///     Gets or sets the redirect to repository.
        /// </summary>
        public string TargetRepository { get; set; }

        /// <summary>
        /// Rewrites connectionInformation in place and returns true if it did. Names are compared
        /// ordinally, ignoring case.
        /// </summary>
        internal bool ApplyRedirect(ConnectionInfo connectionInformation)
        {
            string connectionServerName = connectionInformation.Server;
            // "localhost" is treated as this machine's name, so a redirect can name the host
            // explicitly.
            if (string.Equals(connectionServerName, "localhost", StringComparison.OrdinalIgnoreCase))
                connectionServerName = Environment.MachineName;

            // When both source names are set, the server and the repository must both match, and
            // both are replaced.
            if (!string.IsNullOrEmpty(SourceServer) && !string.IsNullOrEmpty(SourceRepository))
            {
                if ((string.Equals(SourceServer, connectionServerName, StringComparison.OrdinalIgnoreCase)) &&
                    (string.Equals(SourceRepository, connectionInformation.Repository, StringComparison.OrdinalIgnoreCase)))
                {
                    connectionInformation.Server = TargetServer;
                    connectionInformation.Repository = TargetRepository;
                    return true;
                }
            }
            else if (!string.IsNullOrEmpty(SourceServer) && string.Equals(SourceServer, connectionServerName, StringComparison.OrdinalIgnoreCase))
            {
                connectionInformation.Server = TargetServer;
                return true;
            }

            return false;
        }
    }
}
