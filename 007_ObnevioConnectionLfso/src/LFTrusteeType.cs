namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Describes the different ways in which a trustee type is defined.
    /// </summary>
    public enum LFTrusteeType
    {
        /// <summary>
        /// Trustee is defined by the Obnevio Server.
        /// </summary>
        LF = 0,
        /// <summary>
        /// Trustee is defined by a Windows Domain Controller.
        /// </summary>
        Domain = 1,
        /// <summary>
        /// Trustee is provided by a Lightweight Active Directory.
        /// </summary>
        LDAP = 2,
        /// <summary>
        /// Trustee is provided by the Obnevio Directory Server.
        /// </summary>
        LFDS = 3,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Group = 4,
        Role = 5,
        Unknown = 6,
        User = 7,
        Alias = 8
    }
}
