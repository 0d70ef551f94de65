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

        /// <summary>The user of the account name; the SID is the one the name stands for.</summary>
        public static WcfTrusteeInformation CreateUser(string userName)
        {
            SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(userName).Translate(typeof(SecurityIdentifier));
            return new WcfTrusteeInformation { UserId = sid.Value, UserName = userName };
        }
    }
}
