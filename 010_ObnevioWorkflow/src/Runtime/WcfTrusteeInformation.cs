using System.Security.Principal;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// A user as the server's operations key it: the account's SID (string form) and its name.
    /// </summary>
    public sealed class WcfTrusteeInformation
    {
        public string UserId { get; private set; }

        public string UserName { get; private set; }

        /// <summary>
        /// The user of the account name; the id is the SID the name stands for, or the name itself where the system
        /// maps no account (Mono maps none), as PermissionChecker keys a caller without a SID.
        /// </summary>
        public static WcfTrusteeInformation CreateUser(string userName)
        {
            string userId;
            try
            {
                userId = ((SecurityIdentifier)new NTAccount(userName).Translate(typeof(SecurityIdentifier))).Value;
            }
            catch (IdentityNotMappedException)
            {
                userId = userName;
            }
            return new WcfTrusteeInformation { UserId = userId, UserName = userName };
        }
    }
}
