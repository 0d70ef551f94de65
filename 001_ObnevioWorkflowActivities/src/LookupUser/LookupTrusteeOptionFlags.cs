using System;
using Obnevio.RepositoryAccess;

namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// The bits may be combined. Value 64 is skipped, which leaves a gap between CreateManagerToken
    /// (32) and GetGroupMembers (128).
    /// </summary>
    [Serializable]
    [Flags]
    public enum LookupTrusteeOptionFlags
    {
        None = 0,
        /// <summary>
        /// Looks up user by name.
        /// </summary>
        RetrieveUser = 1,
        /// <summary>
        /// Looks up group by name.
        /// </summary>
        RetrieveGroup = 2,
        /// <summary>
        /// Looks up managers of the user retrieved in the lookup.
        /// </summary>
        RetrieveManagers = 4,
        /// <summary>
        /// Looks up user id to get both parts of qualified name.
        /// </summary>
        QualifiedNameSearch = 8,
        /// <summary>
        /// Should append qualified name, email address, and members to group names passed back via token.
        /// </summary>
        CreateGroupEmailToken = 16,
        /// <summary>
        /// Creates a Manager property with the trustee's manager's name.
        /// </summary>
        CreateManagerToken = 32,
        /// <summary>
        /// Should get each member of any groups retrieved in the lookup.
        /// </summary>
        GetGroupMembers = 128,
        /// <summary>
        /// Should return a directoryID of the first user found with a valid folder ACL.
        /// </summary>
        ReturnUserWithValidFolderOnly = 256,
        /// <summary>
        /// Should create a Round Robin activity instance that can be invoked from the UI to assign a directoryID from the LookupUser output in a round-robin manner in the next iteration of the task process.
        /// </summary>
        RoundRobinRouting = 512,
        /// <summary>
        /// The name provided is actually an integer representing the user or group's trustee ID.
        /// </summary>
        TrusteeIdLookup = 1024,
        /// <summary>
        /// The name provided is actually an integer representing the user's directory ID.
        /// </summary>
        DirectoryIdLookup = 2048
    }
}
