using System;
using System.Xml.Serialization;
using System.Security.Principal;
using Obnevio.RepositoryAccess;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection
{
    /// <summary>
    /// Describes a redirect of a server and repository connection to a connection profile.
    /// </summary>
    [Serializable]
    public class ConnectionRedirect
    {
        /// <summary>
        ///     Parameterless constructor.
        /// </summary>
        public ConnectionRedirect()
        {
        }

        /// <summary>
        /// Sets only ID and Profile. The source and target names stay null until they are set
        /// separately.
        /// </summary>
        public ConnectionRedirect(int ID, ConnectionProfile profile)
        {
            this.ID = ID;
            Profile = profile;
        }

        /// <summary>
        ///     Gets or sets the designated ID for the connection.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        ///     Gets or sets the redirect connection from server.
        /// </summary>
        public string FromServer { get; set; }

        /// <summary>
        ///     Gets or sets the redirect from repository.
        /// </summary>
        public string FromRepository { get; set; }

        /// <summary>
        ///     Gets or sets the redirect to repository.
        /// </summary>
        public string ToRepository { get; set; }

        /// <summary>
        ///     Gets or sets the connection profile.
        /// </summary>
        public ConnectionProfile Profile { get; set; }
    }
}
