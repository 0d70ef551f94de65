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
            SecurityIdentifier sid = UserSid(identity);
            if (sid != null)
            {
                return sid.Value;
            }
            return ((SecurityIdentifier)new NTAccount(identity.Name).Translate(typeof(SecurityIdentifier))).Value;
        }

        /// <summary>
        /// A Windows identity's own SID; null for other identities and under Mono, whose Windows
        /// identities carry no SID (it throws NotImplementedException).
        /// </summary>
        public static SecurityIdentifier UserSid(IIdentity identity)
        {
            WindowsIdentity windows = identity as WindowsIdentity;
            try
            {
                return windows == null ? null : windows.User;
            }
            catch (System.NotImplementedException)
            {
                return null;
            }
        }
    }
}
