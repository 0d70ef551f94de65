namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies which group members to retrieve during a RetrieveDomainAccount dialog handler invocation.
    /// </summary>
    public enum RetrieveDomainAccountOption
    {
        /// <summary>
        /// Retrieve direct users
        /// </summary>
        DirectUsersOnly,
        /// <summary>
        /// Retrieve users and direct members
        /// </summary>
        DirectUsersAndGroups,
        /// <summary>
        /// Retrieve all user
        /// </summary>
        AllUsers,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Directly,
        Recursively,
        /// <summary>
        /// The users that the group's domain accounts manage (direct users).
        /// </summary>
        ManagedUsers
    }
}
