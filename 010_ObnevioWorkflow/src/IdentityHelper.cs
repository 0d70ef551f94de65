using System.IO;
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
            return AccountSid(identity.Name).Value;
        }

        /// <summary>
        /// The SID the account name stands for. Where the system maps none (Mono maps only the
        /// well-known names), a user of this machine's account database (/etc/passwd) has the
        /// Unix-user SID S-1-22-1-&lt;uid&gt;, as Samba names these accounts.
        /// </summary>
        public static SecurityIdentifier AccountSid(string name)
        {
            try
            {
                return (SecurityIdentifier)new NTAccount(name).Translate(typeof(SecurityIdentifier));
            }
            catch (IdentityNotMappedException)
            {
                string user = name.Substring(name.LastIndexOf('\\') + 1);
                if (File.Exists("/etc/passwd"))
                {
                    foreach (string line in File.ReadLines("/etc/passwd"))
                    {
                        string[] fields = line.Split(':');
                        if (fields.Length > 2 && fields[0] == user)
                        {
                            return new SecurityIdentifier("S-1-22-1-" + fields[2]);
                        }
                    }
                }
                throw;
            }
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
