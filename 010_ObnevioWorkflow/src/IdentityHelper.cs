using System.Security.Principal;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Security identifiers of the callers the server sees.
    /// </summary>
    public static class IdentityHelper
    {
        /// <summary>
        /// The SID (in its string form) of the identity: a Windows identity's own SID, else the SID
        /// its account name stands for. A caller's identity is a user, never a group.
        /// </summary>
        public static string GetSecurityIdentifierForIdentity(IIdentity identity, out bool isGroup)
        {
            isGroup = false;
            WindowsIdentity windows = identity as WindowsIdentity;
            if (windows != null && windows.User != null)
            {
                return windows.User.Value;
            }
            return ((SecurityIdentifier)new NTAccount(identity.Name).Translate(typeof(SecurityIdentifier))).Value;
        }
    }
}
