/*
 * Extension helpers that unwrap the library objects behind this layer's wrapper types: each casts
 * the wrapper to LFObject and its BackingObject to the expected library type. If the backing
 * object has a different type, the cast throws InvalidCastException; it never returns null. One
 * more helper turns a security identifier into a readable trustee name.
 */
using Obnevio.RepositoryAccess;
using System.Security.Principal;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal static class Extensions
    {
        /// <summary>
        /// The session comes from the backing object of the object's connection, not from the
        /// object itself, so every object on one connection resolves to the same Session.
        /// </summary>
        internal static Session GetSession(this LFObject connectedObject)
        {
            return (Session)((LFObject)connectedObject.Connection).BackingObject;
        }

        internal static EntryInfo GetEntryInfo(this ILFEntry entry)
        {
            return (EntryInfo)((LFObject)entry).BackingObject;
        }

        internal static VolumeInfo GetVolumeInfo(this LFVolume volume)
        {
            return (VolumeInfo)((LFObject)volume).BackingObject;
        }

        internal static DocumentInfo GetDocumentInfo(this ILFDocument entry)
        {
            return (DocumentInfo)((LFObject)entry).BackingObject;
        }

        internal static FolderInfo GetFolderInfo(this ILFFolder entry)
        {
            return (FolderInfo)((LFObject)entry).BackingObject;
        }

        internal static ShortcutInfo GetShortcutInfo(this ILFEntry entry)
        {
            return (ShortcutInfo)((LFObject)entry).BackingObject;
        }

        internal static ShortcutInfo GetShortcutInfo(this ILFShortcut shortcut)
        {
            return (ShortcutInfo)((LFObject)shortcut).BackingObject;
        }

        /// <summary>
        /// The SID string is the starting value and is replaced by the account name whenever that
        /// name is non-empty.
        /// </summary>
        internal static string GetTrusteeDisplayName(this SecurityIdentifier sid, Session session)
        {
            string displayName = sid.Value;
            AccountReference account = new AccountReference(sid, session);
            if (account != null && !string.IsNullOrEmpty(account.AccountName))
            {
                displayName = account.AccountName;
            }

            // The LDAP lookup runs only when the value chosen so far is blank or whitespace, for
            // example an account name made only of spaces. The friendly name is tried first and
            // the distinguished name only if the friendly name is also blank.
            if (string.IsNullOrWhiteSpace(displayName))
            {
                TrusteeInfo trusteeInfo = Trustee.GetInfo(sid, session);
                displayName = trusteeInfo.LdapFriendlyName;
                if (string.IsNullOrWhiteSpace(displayName))
                {
                    displayName = trusteeInfo.LdapDistinguishedName;
                }
            }

            return displayName;
        }
    }
}
