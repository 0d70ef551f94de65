/*
 * Translates Repository Access enum values into the library's LF enums and back, and provides
 * extension methods that unwrap LF wrapper objects into their Repository Access backing objects.
 * Every EnumRA method is a self-contained switch with no shared state. Most of them fall back to a
 * default member when given a value they do not list. ParseEntryType, ParseSubscriptionType and
 * ParseNotificationFlags throw ArgumentException instead. ParseNotificationSubscription is the
 * only method that combines flag bits rather than mapping one value to one value. The extension
 * casts throw InvalidCastException when a backing object is of another type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.RepositoryAccess;
using System.Security.AccessControl;
using System.Security.Permissions;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    #region Enumerations

    /// <summary>
    /// Summary description for EnumRA.
    /// </summary>
    internal static class EnumRA
    {
        /// <summary>
        /// Maps a server lock type to the two lock kinds the library exposes. LFLT_READ becomes
        /// ConsistentRead and LFLT_WRITECHECK becomes WriteWithCheck.
        /// </summary>
        internal static LFLockType ParseLockType(LockType lockType)
        {
            switch (lockType)
            {
                case LockType.LFLT_READ:
                    return LFLockType.ConsistentRead;
                case LockType.LFLT_WRITECHECK:
                    return LFLockType.WriteWithCheck;
                // Any other server lock type is reported as ConsistentRead, so an unlisted lock is
                // never shown as a write lock.
                default:
                    return LFLockType.ConsistentRead;
            }
        }

        /// <summary>
        /// Maps a server entry type to the four kinds LFEntryType offers: document, shortcut,
        /// folder and series.
        /// </summary>
        internal static LFEntryType ParseEntryType(EntryType entryType)
        {
            // Matching is done on the underlying integers, so any EntryType whose number equals
            // one of the four listed members maps the same way.
            switch ((int)entryType)
            {
                case (int)EntryType.Document:
                    return LFEntryType.Document;
                case (int)EntryType.Shortcut:
                    return LFEntryType.Shortcut;
                case (int)EntryType.Folder:
                    return LFEntryType.Folder;
                case (int)EntryType.Series:
                    return LFEntryType.Series;
                default:
                    // An unlisted entry type is an error rather than a default. The exception's
                    // message is the text "entryType".
                    throw new ArgumentException("entryType");
            }
        }

        /// <summary>
        /// Mirrors Enum82.ParseAnnotationType for the Repository Access backend, so both backends
        /// report the same LFAnnotationType for equivalent annotations. The names differ in places:
        /// Image becomes Bitmap, BlackBox becomes Blackout, and Text becomes Textbox.
        /// </summary>
        internal static LFAnnotationType ParseAnnotationType(Obnevio.RepositoryAccess.AnnotationType annotationType)
        {
            switch (annotationType)
            {
                case Obnevio.RepositoryAccess.AnnotationType.Attachment:
                    return LFAnnotationType.Attachment;
                case Obnevio.RepositoryAccess.AnnotationType.Image:
                    return LFAnnotationType.Bitmap;
                case Obnevio.RepositoryAccess.AnnotationType.Callout:
                    return LFAnnotationType.Callout;
                case Obnevio.RepositoryAccess.AnnotationType.Freehand:
                    return LFAnnotationType.Freehand;
                case Obnevio.RepositoryAccess.AnnotationType.Highlight:
                    return LFAnnotationType.Highlight;
                case Obnevio.RepositoryAccess.AnnotationType.Line:
                    return LFAnnotationType.Line;
                // Repository Access calls sticky notes Note. This case is what maps them to
                // LFAnnotationType.StickyNote.
                case AnnotationType.Note:
                    return LFAnnotationType.StickyNote;
                case AnnotationType.Polygon:
                    return LFAnnotationType.Polygon;
                case Obnevio.RepositoryAccess.AnnotationType.Rectangle:
                    return LFAnnotationType.Rectangle;
                case Obnevio.RepositoryAccess.AnnotationType.BlackBox:
                    return LFAnnotationType.Blackout;
                case AnnotationType.Stamp:
                    return LFAnnotationType.Stamp;
                case Obnevio.RepositoryAccess.AnnotationType.StrikeOut:
                    return LFAnnotationType.Strikeout;
                case Obnevio.RepositoryAccess.AnnotationType.Text:
                    return LFAnnotationType.Textbox;
                case Obnevio.RepositoryAccess.AnnotationType.Underline:
                    return LFAnnotationType.Underline;
                // Annotation types outside the fourteen listed become Unknown instead of throwing.
                default:
                    return LFAnnotationType.Unknown;
            }
        }

        /// <summary>
        /// Maps a server ACE scope to LFEntryAceScope. LFAccessControlEntryRA.Scope reads its value
        /// through this method.
        /// </summary>
        internal static LFEntryAceScope ParseEntryAceScope(EntryAccessScope entryAceScope)
        {
            switch (entryAceScope)
            {
                case (EntryAccessScope.IncludeFoldersAndFiles):
                    // Several names differ between the two enums. IncludeFoldersAndFiles becomes
                    // Total, IncludeFilesOnly becomes DocsOnly, ImmediateFilesOnly becomes
                    // ImmediateDocs, NoInheritance becomes NotEntry, and CurrentEntryOnly becomes
                    // EntryOnly.
                    return LFEntryAceScope.Total;
                case (EntryAccessScope.IncludeFilesOnly):
                    return LFEntryAceScope.DocsOnly;
                // The server's Default scope is reported as Folders, not as None.
                case (EntryAccessScope.Default):
                    return LFEntryAceScope.Folders;
                case EntryAccessScope.IncludeFoldersOnly:
                    return LFEntryAceScope.FoldersOnly;
                case EntryAccessScope.Immediate:
                    return LFEntryAceScope.Immediate;
                case EntryAccessScope.ImmediateChildren:
                    return LFEntryAceScope.ImmediateChildren;
                case EntryAccessScope.ImmediateFilesOnly:
                    return LFEntryAceScope.ImmediateDocs;
                case EntryAccessScope.NoInheritance:
                    return LFEntryAceScope.NotEntry;
                case EntryAccessScope.CurrentEntryOnly:
                    return LFEntryAceScope.EntryOnly;
                // Only scopes missing from the list above come back as None.
                default:
                    return LFEntryAceScope.None;
            }
        }

        /// <summary>
        /// Maps a server field type to LFFieldType. StringList becomes List and Double becomes
        /// Number; the other names match.
        /// </summary>
        internal static LFFieldType ParseFieldType(FieldType fieldType)
        {
            switch (fieldType)
            {
                case Obnevio.RepositoryAccess.FieldType.Blob:
                    return LFFieldType.Blob;
                case Obnevio.RepositoryAccess.FieldType.Date:
                    return LFFieldType.Date;
                case Obnevio.RepositoryAccess.FieldType.DateTime:
                    return LFFieldType.DateTime;
                case Obnevio.RepositoryAccess.FieldType.StringList:
                    return LFFieldType.List;
                case Obnevio.RepositoryAccess.FieldType.Long:
                    return LFFieldType.Long;
                case Obnevio.RepositoryAccess.FieldType.Double:
                    return LFFieldType.Number;
                case Obnevio.RepositoryAccess.FieldType.Short:
                    return LFFieldType.Short;
                case Obnevio.RepositoryAccess.FieldType.String:
                    return LFFieldType.String;
                case Obnevio.RepositoryAccess.FieldType.Time:
                    return LFFieldType.Time;

                // An unlisted field type is reported as Unknown instead of raising an error.
                default:
                    return LFFieldType.Unknown;
            }
        }

        /// <summary>
        /// Declared with this, so it is an extension method and can be called as
        /// activityType.ParseActivityType(). Each listed server activity maps to the LF member of
        /// the same name.
        /// </summary>
        internal static LFActivityType ParseActivityType(this Obnevio.RepositoryAccess.Activity.ActivityType activityType)
        {
            switch (activityType)
            {

                case Obnevio.RepositoryAccess.Activity.ActivityType.AssignTag:
                    return LFActivityType.AssignTag;
                case Obnevio.RepositoryAccess.Activity.ActivityType.AssignTemplate:
                    return LFActivityType.AssignTemplate;
                case Obnevio.RepositoryAccess.Activity.ActivityType.CopyEntry:
                    return LFActivityType.CopyEntry;
                case Obnevio.RepositoryAccess.Activity.ActivityType.CopyPage:
                    return LFActivityType.CopyPage;
                case Obnevio.RepositoryAccess.Activity.ActivityType.CreateAnnotation:
                    return LFActivityType.CreateAnnotation;
                case Obnevio.RepositoryAccess.Activity.ActivityType.CreateDocumentSignature:
                    return LFActivityType.CreateDocumentSignature;
                case Obnevio.RepositoryAccess.Activity.ActivityType.CreateEntry:
                    return LFActivityType.CreateEntry;
                case Obnevio.RepositoryAccess.Activity.ActivityType.CreatePage:
                    return LFActivityType.CreatePage;
                case Obnevio.RepositoryAccess.Activity.ActivityType.DeleteAnnotation:
                    return LFActivityType.DeleteAnnotation;
                case Obnevio.RepositoryAccess.Activity.ActivityType.DeleteDocumentSignature:
                    return LFActivityType.DeleteDocumentSignature;
                case Obnevio.RepositoryAccess.Activity.ActivityType.DeleteEntry:
                    return LFActivityType.DeleteEntry;
                case Obnevio.RepositoryAccess.Activity.ActivityType.DeletePage:
                    return LFActivityType.DeletePage;
                case Obnevio.RepositoryAccess.Activity.ActivityType.DeleteTemplateField:
                    return LFActivityType.DeleteTemplateField;
                case Obnevio.RepositoryAccess.Activity.ActivityType.MigrateDoc:
                    return LFActivityType.MigrateDoc;
                case Obnevio.RepositoryAccess.Activity.ActivityType.ModifyAnnotation:
                    return LFActivityType.ModifyAnnotation;
                case Obnevio.RepositoryAccess.Activity.ActivityType.ModifyDatabaseOption:
                    return LFActivityType.ModifyDatabaseOption;
                case Obnevio.RepositoryAccess.Activity.ActivityType.ModifyTemplateField:
                    return LFActivityType.ModifyTemplateField;
                case Obnevio.RepositoryAccess.Activity.ActivityType.MoveAnnotation:
                    return LFActivityType.MoveAnnotation;
                case Obnevio.RepositoryAccess.Activity.ActivityType.MoveEntry:
                    return LFActivityType.MoveEntry;
                case Obnevio.RepositoryAccess.Activity.ActivityType.MovePage:
                    return LFActivityType.MovePage;
                case Obnevio.RepositoryAccess.Activity.ActivityType.ReleaseEntry:
                    return LFActivityType.ReleaseEntry;
                case Obnevio.RepositoryAccess.Activity.ActivityType.RestoreEntry:
                    return LFActivityType.RestoreEntry;
                case Obnevio.RepositoryAccess.Activity.ActivityType.SetTemplateFieldValue:
                    return LFActivityType.SetTemplateFieldValue;
                case Obnevio.RepositoryAccess.Activity.ActivityType.UnassignTag:
                    return LFActivityType.UnassignTag;
                // The server's own Unknown and every unlisted activity both give
                // LFActivityType.Unknown, so callers cannot tell these two cases apart.
                case Obnevio.RepositoryAccess.Activity.ActivityType.Unknown:
                    return LFActivityType.Unknown;
                case Obnevio.RepositoryAccess.Activity.ActivityType.UnsetTemplateFieldValue:
                    return LFActivityType.UnsetTemplateFieldValue;
                case Obnevio.RepositoryAccess.Activity.ActivityType.WriteEdoc:
                    return LFActivityType.WriteEdoc;
                case Obnevio.RepositoryAccess.Activity.ActivityType.WritePage:
                    return LFActivityType.WritePage;
                default:
                    return LFActivityType.Unknown;
            }
        }

        /// <summary>
        /// Converts an LF subscription bit set into the server's NotificationActivities bits. For
        /// example, CreateEntry | MoveEntry becomes NotificationActivityCreateEntry |
        /// NotificationActivityMoveEntry.
        /// </summary>
        internal static Obnevio.RepositoryAccess.Activity.NotificationActivities ParseNotificationSubscription(LFNotificationSubscription subscription)
        {
            // Only an exact All short-circuits to NotificationActivityAll. Any other value is
            // built up bit by bit below.
            if (subscription == LFNotificationSubscription.All)
            {
                return Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityAll;
            }

            // The result starts empty, so an input with none of the listed bits returns
            // NotificationActivityNone.
            Obnevio.RepositoryAccess.Activity.NotificationActivities activities = Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityNone;
            // Walks every member defined on LFNotificationSubscription rather than the bits of the
            // input, so a bit with no named member is dropped.
            foreach (LFNotificationSubscription item in Enum.GetValues(typeof(LFNotificationSubscription)))
            {
                // A member passes when all of its bits are set in the input. A member equal to
                // zero passes for every input but lands in the default case, so it adds nothing.
                if ((subscription & item) == item)
                {
                    switch (item)
                    {
                        case LFNotificationSubscription.CreateEntry:
                            activities |= Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityCreateEntry;
                            // Inside the foreach, continue moves to the next enum member, which
                            // has the same effect as break here.
                            continue;
                        case LFNotificationSubscription.DeleteEntry:
                            activities |= Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityDeleteEntry;
                            continue;
                        case LFNotificationSubscription.CopyEntry:
                            activities |= Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityCopyEntry;
                            continue;
                        case LFNotificationSubscription.MoveEntry:
                            activities |= Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityMoveEntry;
                            continue;
                        case LFNotificationSubscription.PropDelete:
                            activities |= Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityTagPropDelete;
                            continue;
                        case LFNotificationSubscription.PropModify:
                            activities |= Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityTagPropModify;
                            continue;
                        case LFNotificationSubscription.DBOptionModify:
                            activities |= Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityDBOptionModify;
                            continue;
                        case LFNotificationSubscription.ReleaseEntry:
                            activities |= Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityReleaseEntry;
                            continue;
                        case LFNotificationSubscription.RestoreEntry:
                            activities |= Obnevio.RepositoryAccess.Activity.NotificationActivities.NotificationActivityRestoreEntry;
                            continue;
                        // Members without a server counterpart, such as composite members, pass
                        // the mask test but add no bits.
                        default:
                            continue;
                    }
                }
            }
            return activities;
        }

        /// <summary>
        /// Maps the scope of a subscription: all entries, a folder's children, or a single entry.
        /// </summary>
        internal static Obnevio.RepositoryAccess.Activity.NotificationSubscriptionScope ParseSubscriptionType(LFSubscriptionType subscriptionType)
        {
            switch (subscriptionType)
            {
                case LFSubscriptionType.All:
                    return Obnevio.RepositoryAccess.Activity.NotificationSubscriptionScope.NotificationSubscriptionAll;
                case LFSubscriptionType.FolderChildren:
                    return Obnevio.RepositoryAccess.Activity.NotificationSubscriptionScope.NotificationSubscriptionFolderChildren;
                case LFSubscriptionType.Entry:
                    return Obnevio.RepositoryAccess.Activity.NotificationSubscriptionScope.NotificationSubscriptionEntry;
                // Any other subscription type throws, with the text "subscriptionType" as the
                // message.
                default:
                    throw new ArgumentException("subscriptionType");
            }
        }

        /// <summary>
        /// Maps notification options to the three server option values.
        /// </summary>
        internal static Obnevio.RepositoryAccess.Activity.NotificationSubscriptionOptions ParseNotificationFlags(LFNotificationFlags flags)
        {
            // Matching is on exact value, so a value that is not exactly Default,
            // OtherConnectionsOnly or IndexEntriesOnly, including a bitwise combination of them,
            // reaches the default case and throws.
            switch (flags)
            {
                case LFNotificationFlags.Default:
                    return Obnevio.RepositoryAccess.Activity.NotificationSubscriptionOptions.NotificationOptionDefault;
                case LFNotificationFlags.OtherConnectionsOnly:
                    return Obnevio.RepositoryAccess.Activity.NotificationSubscriptionOptions.NotificationOptionOtherConnections;
                case LFNotificationFlags.IndexEntriesOnly:
                    return Obnevio.RepositoryAccess.Activity.NotificationSubscriptionOptions.NotificationOptionIndexEntries;
                default:
                    throw new ArgumentException("flags");
            }
        }

        /// <summary>
        /// Maps the search fuzziness kind. LetterNumber becomes MismatchedLetters, and Percentage
        /// keeps its name.
        /// </summary>
        internal static Obnevio.RepositoryAccess.FuzzyType ParseFuzzyType(LFFuzzyType fuzzyType)
        {
            switch (fuzzyType)
            {
                case LFFuzzyType.Percentage:
                    return FuzzyType.Percentage;
                case LFFuzzyType.LetterNumber:
                    return FuzzyType.MismatchedLetters;
                // None shares the default branch, so LFSearchOptions' default FuzzyLevel of None,
                // and any unlisted value, becomes FuzzyType.Default.
                case LFFuzzyType.None:
                default:
                    return FuzzyType.Default;
            }
        }

        /// <summary>
        /// Collapses server trustee types into three LF kinds.
        /// </summary>
        internal static LFTrusteeType GetTrusteeType(Obnevio.RepositoryAccess.TrusteeType trusteeType)
        {
            switch (trusteeType)
            {
                // Repository users and LFAD trustees are both reported as LF, as is any type not
                // listed below.
                case Obnevio.RepositoryAccess.TrusteeType.LFUser:
                case Obnevio.RepositoryAccess.TrusteeType.LFAD:
                    return LFTrusteeType.LF;
                case Obnevio.RepositoryAccess.TrusteeType.LDAP:
                    return LFTrusteeType.LDAP;
                case Obnevio.RepositoryAccess.TrusteeType.Domain:
                    return LFTrusteeType.Domain;
                default:
                    return LFTrusteeType.LF;
            }
        }
    }
    #endregion

    #region Extensions

    internal static class Extensions
    {
        /// <summary>
        /// Reaches the Session through the object's connection, so every wrapper built on the same
        /// connection gets the same session. LFAccessRightsRA uses it to resolve account names.
        /// </summary>
        internal static Session GetSession(this LFObject connectedObject)
        {
            return (Session)connectedObject.Connection.BackingObject;
        }

        /// <summary>
        /// Casts the interface to LFObject and then its backing object to EntryInfo. Both casts
        /// throw InvalidCastException on a mismatch.
        /// </summary>
        internal static EntryInfo GetEntryInfo(this ILFEntry entry)
        {
            return (EntryInfo)((LFObject)entry).BackingObject;
        }

        /// <summary>
        /// Same pattern as GetEntryInfo, expecting a DocumentInfo backing object.
        /// </summary>
        internal static DocumentInfo GetDocumentInfo(this ILFDocument entry)
        {
            return (DocumentInfo)((LFObject)entry).BackingObject;
        }

        /// <summary>
        /// Same pattern as GetEntryInfo, expecting a FolderInfo backing object.
        /// </summary>
        internal static FolderInfo GetFolderInfo(this ILFFolder entry)
        {
            return (FolderInfo)((LFObject)entry).BackingObject;
        }

        /// <summary>
        /// Lets a caller holding only an ILFEntry get shortcut data without first casting to
        /// ILFShortcut. The cast fails unless the entry is really backed by a ShortcutInfo.
        /// </summary>
        internal static ShortcutInfo GetShortcutInfo(this ILFEntry entry)
        {
            return (ShortcutInfo)((LFObject)entry).BackingObject;
        }

        /// <summary>
        /// Overload for callers whose static type is already ILFShortcut. It performs the same two
        /// casts as the ILFEntry version.
        /// </summary>
        internal static ShortcutInfo GetShortcutInfo(this ILFShortcut shortcut)
        {
            return (ShortcutInfo)((LFObject)shortcut).BackingObject;
        }
    }

    #endregion Extensions
}
