namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Capability flags for a connected server; they can be set only from within this assembly.
    /// </summary>
    public class LFVersionSupports
    {
        /// <summary>
        /// Whether LDAP is supported.
        /// </summary>
        public bool SupportsLDAP { get; internal set; }

        /// <summary>
        /// Whether volume by name is supported.
        /// </summary>
        public bool SupportsVolumeByName { get; internal set; }

        /// <summary>
        /// Whether direct operations are supported.  Direct operations enable users to connect and manage repositories on a server without installing additional software on workstations.
        /// </summary>
        public bool DirectOperations { get; internal set; }
    }
}
