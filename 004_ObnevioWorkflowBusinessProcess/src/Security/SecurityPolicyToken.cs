using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Security
{
    /// <summary>
    /// Represents the Security information as it relates to a process and a user.
    /// </summary>
    [ComVisible(false)]
    public class SecurityPolicyToken : ISecurityPolicyToken
    {
        /// <summary>
        /// Plain data holder filled by SecurityPolicyEvaluator.
        /// </summary>
        public SecurityPolicyAccessType PolicyAccessType { get; set; }

        public string TrusteeSecurityIdentifier { get; set; }

        public bool IsAuthorized { get; set; }

        public string[] RequiredEntryRights { get; set; }

        /// <summary>
        /// RequiredEntryRights joined with no separator, in HashSet order.
        /// </summary>
        public string EntryRightsString { get; set; }
    }
}
