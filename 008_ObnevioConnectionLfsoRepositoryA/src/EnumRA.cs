/*
 * Converts enum values between the Obnevio.RepositoryAccess types (aliased as Factories) and the
 * LF-prefixed and other local types used by this connection layer, in both directions. Every
 * member is a stateless static function, so calls can be made in any order. Most conversions are a
 * switch with one case per value. A few cast the underlying integer directly, and a few check
 * Enum.IsDefined or a numeric range and return null when the value falls outside it. Many mappings
 * are lossy, collapsing several inputs into one output or sending unknown input to a fallback, so
 * converting a value one way and back does not always return the original.
 */
using System;
using System.Linq;
using Factories = Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Many methods here share the name Parse or ParseXxx and differ only in parameter type, so the
    /// argument's static type picks the direction of the conversion. Some members are extension
    /// methods, and others must be called as EnumRA.Method(value).
    /// </summary>
    internal static class EnumRA
    {
        #region To

        /// <summary>
        /// Only Read maps to a lock. None and any unlisted value become Unlocked. Parse(LFLockType)
        /// further down maps both Read and Write back to Read, so an LF Write lock comes back here
        /// as Read.
        /// </summary>
        internal static LFLockType ParseLockType(Obnevio.RepositoryAccess.LockType lockType)
        {
            switch (lockType)
            {
                // The alias and the fully qualified Obnevio.RepositoryAccess name in the signature
                // refer to the same enum.
                case Factories.LockType.Read:
                    return LFLockType.Read;
                case Factories.LockType.None:
                // The default shares the None arm, so an out-of-range cast value quietly yields
                // Unlocked instead of failing.
                default:
                    return LFLockType.Unlocked;
            }
        }

        /// <summary>
        /// Unlike most converters here, this one has no fallback. Any value outside the seven
        /// listed cases throws.
        /// </summary>
        internal static LFEntryType ParseEntryType(this Obnevio.RepositoryAccess.EntryType entryType)
        {
            switch (entryType)
            {
                case Factories.EntryType.None:
                    return LFEntryType.None;
                case Factories.EntryType.Document:
                    return LFEntryType.Document;
                case Factories.EntryType.Shortcut:
                    return LFEntryType.Shortcut;
                case Factories.EntryType.Series:
                    return LFEntryType.Series;
                case Factories.EntryType.TrusteeList:
                    return LFEntryType.TrusteeList;
                case Factories.EntryType.Folder:
                    return LFEntryType.Folder;
                case Factories.EntryType.ShortcutFolder:
                    return LFEntryType.ShortcutFolder;
                default:
                    // The string "entryType" is passed as the exception's message.
                    throw new ArgumentException("entryType");
            }
        }

        /// <summary>
        /// Maps from the LF annotation set to the Factories set, and several inputs collapse.
        /// RectangleHighlight and SelectionHotspot both become RectangleHighlight, and
        /// LFAnnotationType.Unknown or any unlisted value becomes Pencil. Sending Unknown through
        /// here and back through the reverse overload therefore gives Pencil, not Unknown.
        /// </summary>
        internal static Obnevio.RepositoryAccess.AnnotationType ParseAnnotationType(LFAnnotationType type)
        {
            switch (type)
            {
                case LFAnnotationType.Text:
                    return Factories.AnnotationType.Text;
                case LFAnnotationType.Redaction:
                    // LF Redaction pairs with RedactionDeprecated, and the reverse overload maps
                    // it back to Redaction. RedactionLayer is a separate value on both sides.
                    return Factories.AnnotationType.RedactionDeprecated;
                case LFAnnotationType.Nail:
                    return Factories.AnnotationType.Nail;
                case LFAnnotationType.Rubber:
                    return Factories.AnnotationType.Rubber;
                case LFAnnotationType.Pencil:
                    return Factories.AnnotationType.Pencil;
                case LFAnnotationType.Line:
                    return Factories.AnnotationType.Line;
                case LFAnnotationType.Arrow:
                    return Factories.AnnotationType.Arrow;
                case LFAnnotationType.RectangleHotspot:
                    return Factories.AnnotationType.RectangleHotspot;
                case LFAnnotationType.EllipseHighlight:
                    return Factories.AnnotationType.EllipseHighlight;
                case LFAnnotationType.Stamp:
                    return Factories.AnnotationType.Stamp;
                case LFAnnotationType.PreviousVersionHotspot:
                    return Factories.AnnotationType.PreviousVersionHotspot;
                case LFAnnotationType.RedactionLayer:
                    return Factories.AnnotationType.RedactionLayer;
                case LFAnnotationType.ChildDocumentHotspot:
                    return Factories.AnnotationType.ChildDocumentHotspot;
                case LFAnnotationType.RectangleHighlight:
                // SelectionHotspot has no counterpart in the Factories enum. It is folded into
                // RectangleHighlight, and the reverse overload returns RectangleHighlight for it.
                case LFAnnotationType.SelectionHotspot:
                    return Factories.AnnotationType.RectangleHighlight;
                default:
                    // Unrecognised LF types are reported as Pencil rather than failing.
                    return Factories.AnnotationType.Pencil;
            }
        }

        /// <summary>
        /// This is the reverse of the overload above, chosen when the argument is a Factories
        /// AnnotationType. Each listed value maps to the LF member of the same name except
        /// RedactionDeprecated, which maps to Redaction. Any other value becomes
        /// LFAnnotationType.Unknown.
        /// </summary>
        internal static LFAnnotationType ParseAnnotationType(Obnevio.RepositoryAccess.AnnotationType annotationType)
        {
            switch (annotationType)
            {
                case Factories.AnnotationType.Stamp:
                    return LFAnnotationType.Stamp;
                case Factories.AnnotationType.RedactionDeprecated:
                    return LFAnnotationType.Redaction;
                case Factories.AnnotationType.RectangleHighlight:
                    return LFAnnotationType.RectangleHighlight;
                case Factories.AnnotationType.ChildDocumentHotspot:
                    return LFAnnotationType.ChildDocumentHotspot;
                case Factories.AnnotationType.Text:
                    return LFAnnotationType.Text;
                case Factories.AnnotationType.PreviousVersionHotspot:
                    return LFAnnotationType.PreviousVersionHotspot;
                case Factories.AnnotationType.Nail:
                    return LFAnnotationType.Nail;
                case Factories.AnnotationType.RectangleHotspot:
                    return LFAnnotationType.RectangleHotspot;
                case Factories.AnnotationType.Pencil:
                    return LFAnnotationType.Pencil;
                case Factories.AnnotationType.Line:
                    return LFAnnotationType.Line;
                case Factories.AnnotationType.RedactionLayer:
                    return LFAnnotationType.RedactionLayer;
                case Factories.AnnotationType.Rubber:
                    return LFAnnotationType.Rubber;
                case Factories.AnnotationType.Arrow:
                    return LFAnnotationType.Arrow;
                case Factories.AnnotationType.EllipseHighlight:
                    return LFAnnotationType.EllipseHighlight;
                default:
                    return LFAnnotationType.Unknown;
            }
        }

        /// <summary>
        /// Most scopes map to the LF member of the same name, but two are renamed.
        /// ThisEntryWithAllDescendants becomes ChildDocumentsAndAllDescendantFolders, and
        /// ThisEntryOnly becomes CurrentEntryOnly, which is different from CurrentEntry. Unlisted
        /// values yield LFEntryAceScope.Unknown. No reverse conversion for this enum is defined in
        /// this class.
        /// </summary>
        internal static LFEntryAceScope ParseEntryAceScope(Obnevio.RepositoryAccess.EntryAccessScope entryAceScope)
        {
            switch (entryAceScope)
            {
                case Factories.EntryAccessScope.CurrentEntry:
                    return LFEntryAceScope.CurrentEntry;
                case Factories.EntryAccessScope.ThisEntryWithAllDescendants:
                    // This pairing is by position, not by name. Any change to either enum's
                    // meaning must keep the two in step.
                    return LFEntryAceScope.ChildDocumentsAndAllDescendantFolders;
                case Factories.EntryAccessScope.ThisEntryOnly:
                    return LFEntryAceScope.CurrentEntryOnly;
                case Factories.EntryAccessScope.ChildDocumentsAndSubfolders:
                    return LFEntryAceScope.ChildDocumentsAndSubfolders;
                case Factories.EntryAccessScope.ChildDocumentsOnly:
                    return LFEntryAceScope.ChildDocumentsOnly;
                case Factories.EntryAccessScope.SubfoldersAndAllDescendants:
                    return LFEntryAceScope.SubfoldersAndAllDescendants;
                case Factories.EntryAccessScope.SubfoldersAndAllDescendantDocuments:
                    return LFEntryAceScope.SubfoldersAndAllDescendantDocuments;
                case Factories.EntryAccessScope.SubfoldersOnly:
                    return LFEntryAceScope.SubfoldersOnly;
                case Factories.EntryAccessScope.AllDescendants:
                    return LFEntryAceScope.AllDescendants;
                default:
                    return LFEntryAceScope.Unknown;
            }
        }

        /// <summary>
        /// Maps Factories field types to LF field types. Double becomes FPNumber, Long becomes
        /// Number, and StringList becomes List, and any unlisted value becomes LFFieldType.None.
        /// The reverse ParseFieldType turns None into String, so an unknown type comes back as
        /// String after a round trip.
        /// </summary>
        internal static LFFieldType ParseFieldType(Obnevio.RepositoryAccess.FieldType fieldType)
        {
            switch (fieldType)
            {
                case Factories.FieldType.Boolean:
                    return LFFieldType.Boolean;
                case Factories.FieldType.Date:
                    return LFFieldType.Date;
                case Factories.FieldType.Double:
                    return LFFieldType.FPNumber;
                case Factories.FieldType.Long:
                    return LFFieldType.Number;
                case Factories.FieldType.String:
                    return LFFieldType.String;
                case Factories.FieldType.Time:
                    return LFFieldType.Time;
                case Factories.FieldType.UserType:
                    return LFFieldType.UserType;
                case Factories.FieldType.Sound:
                    return LFFieldType.Sound;
                case Factories.FieldType.Dollars:
                    return LFFieldType.Dollars;
                case Factories.FieldType.StringList:
                    return LFFieldType.List;
                default:
                    // Factories.FieldType.None, if it exists, would also land here, since it has
                    // no explicit case.
                    return LFFieldType.None;
            }
        }

        /// <summary>
        /// This is a raw numeric cast with no validation, so any integer in the LF value, defined
        /// or not, passes through unchanged. It relies on both enums using the same numbers for the
        /// same rights. Parse(LFAccessRight) below does the same conversion but returns null for
        /// undefined values.
        /// </summary>
        internal static Factories.EntryRights ToRA(this LFAccessRight right)
        {
            return (Factories.EntryRights)right;
        }

        /// <summary>
        /// This is the unchecked inverse of ToRA, and the same numeric-equality assumption applies
        /// in this direction.
        /// </summary>
        internal static LFAccessRight FromRA(this Factories.EntryRights right)
        {
            return (LFAccessRight)right;
        }

        /// <summary>
        /// This is a name-for-name mapping with two renames. SetDocFldValFormTableEntry becomes
        /// SetDocumentFieldValueFormTableEntry, and UploadAnnotations becomes LoadAnnotations. Any
        /// unlisted value falls back to LFActivityType.None, not Unknown, even though Unknown is a
        /// listed case. The reverse overload below takes the LF enum and mirrors these pairs.
        /// </summary>
        internal static LFActivityType ParseActivityType(Obnevio.RepositoryAccess.Activity.ActivityType activityType)
        {
            switch (activityType)
            {
                case Factories.Activity.ActivityType.None:
                    return LFActivityType.None;
                case Factories.Activity.ActivityType.MoveDocumentToFolder:
                    return LFActivityType.MoveDocumentToFolder;
                case Factories.Activity.ActivityType.MoveFolderToFolder:
                    return LFActivityType.MoveFolderToFolder;
                case Factories.Activity.ActivityType.RenameVolume:
                    return LFActivityType.RenameVolume;
                case Factories.Activity.ActivityType.UpdateDocumentPages:
                    return LFActivityType.UpdateDocumentPages;
                case Factories.Activity.ActivityType.ChangeDocumentTemplate:
                    return LFActivityType.ChangeDocumentTemplate;
                case Factories.Activity.ActivityType.MoveDocumentFolderToRecycle:
                    return LFActivityType.MoveDocumentFolderToRecycle;
                case Factories.Activity.ActivityType.AddDocument:
                    return LFActivityType.AddDocument;
                case Factories.Activity.ActivityType.UpdateDocAnnotations:
                    return LFActivityType.UpdateDocAnnotations;
                case Factories.Activity.ActivityType.MoveDocumentFromRecycle:
                    return LFActivityType.MoveDocumentFromRecycle;
                case Factories.Activity.ActivityType.AddVoiceAnnotation:
                    return LFActivityType.AddVoiceAnnotation;
                case Factories.Activity.ActivityType.ExportText:
                    return LFActivityType.ExportText;
                case Factories.Activity.ActivityType.RenameDocumentFormTableEntry:
                    return LFActivityType.RenameDocumentFormTableEntry;
                case Factories.Activity.ActivityType.SetDocFldValFormTableEntry:
                    return LFActivityType.SetDocumentFieldValueFormTableEntry;
                case Factories.Activity.ActivityType.AddDocumentLink:
                    return LFActivityType.AddDocumentLink;
                case Factories.Activity.ActivityType.LoadSegment:
                    return LFActivityType.LoadSegment;
                case Factories.Activity.ActivityType.UploadSegment:
                    return LFActivityType.UploadSegment;
                case Factories.Activity.ActivityType.VolumeFullyBackedUp:
                    return LFActivityType.VolumeFullyBackedUp;
                case Factories.Activity.ActivityType.DocumentFieldVal:
                    return LFActivityType.DocumentFieldVal;
                case Factories.Activity.ActivityType.DocumentFieldValForm:
                    return LFActivityType.DocumentFieldValForm;
                case Factories.Activity.ActivityType.Unknown:
                    return LFActivityType.Unknown;
                case Factories.Activity.ActivityType.UploadAnnotations:
                    // The names differ, but the overload further down maps LoadAnnotations back to
                    // UploadAnnotations, so the pair round-trips.
                    return LFActivityType.LoadAnnotations;
                case Factories.Activity.ActivityType.AddFolder:
                    return LFActivityType.AddFolder;
                case Factories.Activity.ActivityType.RenameDocument:
                    return LFActivityType.RenameDocument;
                case Factories.Activity.ActivityType.RenameFolder:
                    return LFActivityType.RenameFolder;
                case Factories.Activity.ActivityType.MoveFolderToRecycle:
                    return LFActivityType.MoveFolderToRecycle;
                case Factories.Activity.ActivityType.MoveFolderFromRecycle:
                    return LFActivityType.MoveFolderFromRecycle;
                case Factories.Activity.ActivityType.DocumentFieldValFormTableEntry:
                    return LFActivityType.DocumentFieldValFormTableEntry;
                case Factories.Activity.ActivityType.MoveDocumentToRecycle:
                    return LFActivityType.MoveDocumentToRecycle;
                case Factories.Activity.ActivityType.MoveFolderAndDocToRecycle:
                    return LFActivityType.MoveFolderAndDocToRecycle;
                default:
                    return LFActivityType.None;
            }
        }

        /// <summary>
        /// Builds a Factories flag set bit by bit. For each LF single-activity flag present in the
        /// input, the matching Factories flag is ORed into result. For example, CreateEntry |
        /// MoveEntry becomes NotificationActivityCreateEntry | NotificationActivityMoveEntry, and
        /// PropDelete becomes NotificationActivityTagPropDelete.
        /// </summary>
        internal static Obnevio.RepositoryAccess.Activity.NotificationActivities ParseNotificationSubscription(this LFNotificationSubscription subscription)
        {
            var result = Factories.Activity.NotificationActivities.None;
            // All must be handled before the loop because the switch has no case for it. Without
            // this early return, All would yield only the union of the mapped single flags instead
            // of NotificationActivities.All. Only an exact match returns here, so All combined
            // with an extra bit goes through the loop.
            if (subscription == LFNotificationSubscription.All)
            {
                return Factories.Activity.NotificationActivities.All;
            }

            // Enum.GetValues also yields composite members such as All and any zero-valued member.
            // A zero member always passes the mask test, and a composite passes only when all its
            // bits are set, but neither matches a case below, so the default arm drops them. Only
            // the single-activity flags listed here reach the result, and any other bits in the
            // input are ignored.
            foreach (LFNotificationSubscription sub in Enum.GetValues(typeof(LFNotificationSubscription)))
            {
                // The test passes only when every bit of sub is present in the input. With
                // subscription = CreateEntry | DeleteEntry, the CreateEntry and DeleteEntry
                // members pass and CopyEntry fails.
                if ((subscription & sub) == sub)
                {
                    switch (sub)
                    {
                        case LFNotificationSubscription.CreateEntry:
                            result |= Factories.Activity.NotificationActivities.NotificationActivityCreateEntry;
                            break;
                        case LFNotificationSubscription.DeleteEntry:
                            result |= Factories.Activity.NotificationActivities.NotificationActivityDeleteEntry;
                            break;
                        case LFNotificationSubscription.CopyEntry:
                            result |= Factories.Activity.NotificationActivities.NotificationActivityCopyEntry;
                            break;
                        case LFNotificationSubscription.MoveEntry:
                            result |= Factories.Activity.NotificationActivities.NotificationActivityMoveEntry;
                            break;
                        case LFNotificationSubscription.PropDelete:
                            result |= Factories.Activity.NotificationActivities.NotificationActivityTagPropDelete;
                            break;
                        case LFNotificationSubscription.PropModify:
                            result |= Factories.Activity.NotificationActivities.NotificationActivityTagPropModify;
                            break;
                        case LFNotificationSubscription.DBOptionModify:
                            result |= Factories.Activity.NotificationActivities.NotificationActivityDBOptionModify;
                            break;
                        case LFNotificationSubscription.ReleaseEntry:
                            result |= Factories.Activity.NotificationActivities.NotificationActivityReleaseEntry;
                            break;
                        case LFNotificationSubscription.RestoreEntry:
                            result |= Factories.Activity.NotificationActivities.NotificationActivityRestoreEntry;
                            break;
                        case LFNotificationSubscription.DocumentCheckedInToRepository:
                            result |= Factories.Activity.NotificationActivities.DocumentCheckedInToRepository;
                            break;
                        case LFNotificationSubscription.DocumentCheckedOut:
                            result |= Factories.Activity.NotificationActivities.DocumentCheckedOut;
                            break;
                        case LFNotificationSubscription.DocumentCheckedOutForEdit:
                            result |= Factories.Activity.NotificationActivities.DocumentCheckedOutForEdit;
                            break;
                        case LFNotificationSubscription.UndoCheckout:
                            result |= Factories.Activity.NotificationActivities.UndoCheckout;
                            break;
                        case LFNotificationSubscription.DocumentMovedToRecycle:
                            result |= Factories.Activity.NotificationActivities.DocumentMovedToRecycle;
                            break;
                        case LFNotificationSubscription.DocumentMovedFromRecycle:
                            result |= Factories.Activity.NotificationActivities.DocumentMovedFromRecycle;
                            break;
                        case LFNotificationSubscription.FolderMovedToRecycle:
                            result |= Factories.Activity.NotificationActivities.FolderMovedToRecycle;
                            break;
                        case LFNotificationSubscription.FolderMovedFromRecycle:
                            result |= Factories.Activity.NotificationActivities.FolderMovedFromRecycle;
                            break;
                        case LFNotificationSubscription.EntryDeleted:
                            result |= Factories.Activity.NotificationActivities.EntryDeleted;
                            break;
                        default:
                            break;
                    }
                }
            }

            // An input with none of the listed bits set, such as zero, returns
            // NotificationActivities.None.
            return result;
        }

        /// <summary>
        /// There is no fallback here. Any scope other than the six listed throws
        /// ArgumentException.
        /// </summary>
        internal static Obnevio.RepositoryAccess.Activity.NotificationSubscriptionScope ParseSubscriptionType(
            this LFSubscriptionType subscriptionType)
        {
            // Each LF scope maps to one Factories scope. The first three gain a
            // NotificationSubscription prefix, and the last three keep their names.
            switch (subscriptionType)
            {
                case LFSubscriptionType.All:
                    return Factories.Activity.NotificationSubscriptionScope.NotificationSubscriptionAll;
                case LFSubscriptionType.FolderChildren:
                    return Factories.Activity.NotificationSubscriptionScope.NotificationSubscriptionFolderChildren;
                case LFSubscriptionType.Entry:
                    return Factories.Activity.NotificationSubscriptionScope.NotificationSubscriptionEntry;
                case LFSubscriptionType.CurrentEntryAndDescendants:
                    return Factories.Activity.NotificationSubscriptionScope.CurrentEntryAndDescendants;
                case LFSubscriptionType.ThisEntryOnly:
                    return Factories.Activity.NotificationSubscriptionScope.ThisEntryOnly;
                case LFSubscriptionType.ChildEntriesOnly:
                    return Factories.Activity.NotificationSubscriptionScope.ChildEntriesOnly;
                default:
                    throw new ArgumentException("subscriptionType");
            }
        }

        /// <summary>
        /// The switch compares the whole value, not individual bits. Any input other than exactly
        /// None, EmailInOneBatch or SendEmailAtOwnTime throws, including an OR of two of them.
        /// </summary>
        internal static Obnevio.RepositoryAccess.Activity.NotificationSubscriptionOptions ParseNotificationFlags(this LFNotificationFlags flags)
        {
            switch (flags)
            {
                case LFNotificationFlags.None:
                    return Factories.Activity.NotificationSubscriptionOptions.None;
                case LFNotificationFlags.EmailInOneBatch:
                    return Factories.Activity.NotificationSubscriptionOptions.EmailInOneBatch;
                case LFNotificationFlags.SendEmailAtOwnTime:
                    return Factories.Activity.NotificationSubscriptionOptions.SendEmailAtOwnTime;
                default:
                    throw new ArgumentException("flags");
            }
        }

        /// <summary>
        /// Only Soundex and Metaphone select a fuzzy search type. None and any unlisted value mean
        /// no fuzzy matching.
        /// </summary>
        internal static Obnevio.RepositoryAccess.FuzzyType ParseFuzzyType(LFFuzzyType fuzzyType)
        {
            switch (fuzzyType)
            {
                case LFFuzzyType.Soundex:
                    return Obnevio.RepositoryAccess.FuzzyType.Soundex;
                case LFFuzzyType.Metaphone:
                    return Obnevio.RepositoryAccess.FuzzyType.Metaphone;
                case LFFuzzyType.None:
                default:
                    return Obnevio.RepositoryAccess.FuzzyType.None;
            }
        }

        /// <summary>
        /// Several trustee kinds fold into User. Domain has no LF counterpart and maps to User, and
        /// so does any unlisted value. Only Group, Role and Unknown keep a distinct LF type, so a
        /// Domain trustee cannot be told apart from a User after this call.
        /// </summary>
        internal static LFTrusteeType GetTrusteeType(this Obnevio.RepositoryAccess.TrusteeType trusteeType)
        {
            switch (trusteeType)
            {
                case Factories.TrusteeType.User:
                case Factories.TrusteeType.Domain:
                    return LFTrusteeType.User;
                case Factories.TrusteeType.Group:
                    return LFTrusteeType.Group;
                case Factories.TrusteeType.Role:
                    return LFTrusteeType.Role;
                case Factories.TrusteeType.Unknown:
                    return LFTrusteeType.Unknown;
                default:
                    return LFTrusteeType.User;
            }
        }

        /// <summary>
        /// Overwrite, Cancel and Prompt keep their names. Append and any unlisted action become
        /// Append, so an out-of-range value behaves as an append rather than failing.
        /// </summary>
        internal static Obnevio.RepositoryAccess.DocumentConflictStrategy ParseDocumentConflictStrategy(LFDocumentConflictAction value)
        {
            switch (value)
            {
                case LFDocumentConflictAction.Overwrite:
                    return Factories.DocumentConflictStrategy.Overwrite;
                case LFDocumentConflictAction.Cancel:
                    return Factories.DocumentConflictStrategy.Cancel;
                case LFDocumentConflictAction.Prompt:
                    return Factories.DocumentConflictStrategy.Prompt;
                case LFDocumentConflictAction.Append:
                default:
                    return Factories.DocumentConflictStrategy.Append;
            }
        }

        /// <summary>
        /// This is the inverse of ParseDocumentConflictStrategy, with every strategy other than the
        /// three named ones returning Append. The two directions have different method names,
        /// unlike the folder pair below, which shares one.
        /// </summary>
        internal static LFDocumentConflictAction ParseDocumentConflictOption(Obnevio.RepositoryAccess.DocumentConflictStrategy value)
        {
            switch (value)
            {
                case Factories.DocumentConflictStrategy.Overwrite:
                    return LFDocumentConflictAction.Overwrite;
                case Factories.DocumentConflictStrategy.Cancel:
                    return LFDocumentConflictAction.Cancel;
                case Factories.DocumentConflictStrategy.Prompt:
                    return LFDocumentConflictAction.Prompt;
                default:
                    return LFDocumentConflictAction.Append;
            }
        }

        /// <summary>
        /// Both directions of the folder conversion are named ParseFolderConflictOption and are
        /// told apart by parameter type. Here Merge and Cancel are kept, and Prompt or anything
        /// else becomes Prompt.
        /// </summary>
        internal static Obnevio.RepositoryAccess.FolderConflictStrategy ParseFolderConflictOption(LFFolderConflictAction value)
        {
            switch (value)
            {
                case LFFolderConflictAction.Merge:
                    return Factories.FolderConflictStrategy.Merge;
                case LFFolderConflictAction.Cancel:
                    return Factories.FolderConflictStrategy.Cancel;
                case LFFolderConflictAction.Prompt:
                default:
                    return Factories.FolderConflictStrategy.Prompt;
            }
        }

        /// <summary>
        /// This is the mirror of the overload above. Merge and Cancel round-trip exactly, and every
        /// other strategy maps to Prompt.
        /// </summary>
        internal static LFFolderConflictAction ParseFolderConflictOption(Obnevio.RepositoryAccess.FolderConflictStrategy value)
        {
            switch (value)
            {
                case Factories.FolderConflictStrategy.Merge:
                    return LFFolderConflictAction.Merge;
                case Factories.FolderConflictStrategy.Cancel:
                    return LFFolderConflictAction.Cancel;
                case Factories.FolderConflictStrategy.Prompt:
                default:
                    return LFFolderConflictAction.Prompt;
            }
        }

        /// <summary>
        /// Translates the standard System.IO.SeekOrigin. Begin becomes Start, and Current and End
        /// keep their names. SeekOrigin defines only those three members, so the default arm is
        /// reached only by a cast of an out-of-range integer, which is then treated as Start.
        /// </summary>
        internal static LFSeekOrigin ParseSeekOrigin(System.IO.SeekOrigin value)
        {
            switch (value)
            {
                case System.IO.SeekOrigin.Current:
                    return LFSeekOrigin.Current;
                case System.IO.SeekOrigin.End:
                    return LFSeekOrigin.End;
                case System.IO.SeekOrigin.Begin:
                default:
                    return LFSeekOrigin.Start;
            }
        }

        /// <summary>
        /// The six named request types map one-to-one, and None maps to LF Unknown. An unlisted
        /// value becomes Publish rather than Unknown, so an unrecognised request is sent on as a
        /// publish request.
        /// </summary>
        internal static LFBriefcaseRequestType ParseBriefcaseRequestType(Obnevio.RepositoryAccess.BriefcaseRequestType value)
        {
            switch (value)
            {
                case Factories.BriefcaseRequestType.New:
                    return LFBriefcaseRequestType.New;
                case Factories.BriefcaseRequestType.Synchronize:
                    return LFBriefcaseRequestType.Synchronize;
                case Factories.BriefcaseRequestType.Import:
                    return LFBriefcaseRequestType.Import;
                case Factories.BriefcaseRequestType.Upload:
                    return LFBriefcaseRequestType.Upload;
                case Factories.BriefcaseRequestType.Publish:
                    return LFBriefcaseRequestType.Publish;
                case Factories.BriefcaseRequestType.PublishAll:
                    return LFBriefcaseRequestType.PublishAll;
                case Factories.BriefcaseRequestType.None:
                    return LFBriefcaseRequestType.Unknown;
                default:
                    return LFBriefcaseRequestType.Publish;
            }
        }

        /// <summary>
        /// This gives the same result as Parse(LFPrivilege) below. The number is kept only when it
        /// is a named member of Privileges, otherwise the result is null. IsDefined matches single
        /// named values only, so a bitwise combination of privileges that is not itself a named
        /// member also returns null.
        /// </summary>
        internal static Factories.Privileges? ToRA(this LFPrivilege privilege)
        {
            // Enum.IsDefined throws if the boxed value's type differs from the enum's underlying
            // type, so passing an int assumes Privileges is int-based.
            var temp = (int)privilege;
            if (Enum.IsDefined(typeof(Obnevio.RepositoryAccess.Privileges), temp))
            {
                return (Factories.Privileges)temp;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Any column number from 0 to 113 inclusive is cast straight to SystemColumn, and values
        /// outside that range give null. For example, 113 is returned as SystemColumn 113, while
        /// 114 or -1 give null. There is no IsDefined check, so a number inside the range without a
        /// named SystemColumn member is still returned.
        /// </summary>
        internal static Factories.SystemColumn? Parse(LFColumnType columnType)
        {
            int temp = (int)columnType;
            if (temp >= 0 &&
                temp <= 113)
            {
                return (Factories.SystemColumn)temp;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This is an unchecked numeric cast in the opposite direction, with no range test. It
        /// relies on both enums sharing the same numbers for the same columns.
        /// </summary>
        internal static LFColumnType Parse(Factories.SystemColumn column)
        {
            return (LFColumnType)column;
        }

        /// <summary>
        /// The eight named filters map one-to-one. Anything else becomes Abstracts, which is also a
        /// listed case, so an unknown filter cannot be told apart from an explicit Abstracts
        /// request.
        /// </summary>
        internal static LFEntryFilter Parse(Factories.EntryTypeFilter value)
        {
            switch (value)
            {
                case Factories.EntryTypeFilter.Shortcuts:
                    return LFEntryFilter.Shortcuts;
                case Factories.EntryTypeFilter.Folders:
                    return LFEntryFilter.Folders;
                case Factories.EntryTypeFilter.ShortcutFolderAndDocuments:
                    return LFEntryFilter.ShortcutFolderAndDocuments;
                case Factories.EntryTypeFilter.Documents:
                    return LFEntryFilter.Documents;
                case Factories.EntryTypeFilter.Abstracts:
                    return LFEntryFilter.Abstracts;
                case Factories.EntryTypeFilter.FolderAndDocuments:
                    return LFEntryFilter.FolderAndDocuments;
                case Factories.EntryTypeFilter.ShortcutFolders:
                    return LFEntryFilter.ShortcutFolders;
                case Factories.EntryTypeFilter.FolderAndShortcutFolders:
                    return LFEntryFilter.FolderAndShortcutFolders;
                default:
                    return LFEntryFilter.Abstracts;
            }
        }

        /// <summary>
        /// This is the inverse of the overload above. The same eight filters map back by name, and
        /// any unlisted value also becomes Abstracts, so the two directions agree on the fallback.
        /// </summary>
        internal static Factories.EntryTypeFilter Parse(LFEntryFilter value)
        {
            switch (value)
            {
                case LFEntryFilter.Abstracts:
                    return Factories.EntryTypeFilter.Abstracts;
                case LFEntryFilter.Folders:
                    return Factories.EntryTypeFilter.Folders;
                case LFEntryFilter.Documents:
                    return Factories.EntryTypeFilter.Documents;
                case LFEntryFilter.Shortcuts:
                    return Factories.EntryTypeFilter.Shortcuts;
                case LFEntryFilter.ShortcutFolderAndDocuments:
                    return Factories.EntryTypeFilter.ShortcutFolderAndDocuments;
                case LFEntryFilter.FolderAndDocuments:
                    return Factories.EntryTypeFilter.FolderAndDocuments;
                case LFEntryFilter.ShortcutFolders:
                    return Factories.EntryTypeFilter.ShortcutFolders;
                case LFEntryFilter.FolderAndShortcutFolders:
                    return Factories.EntryTypeFilter.FolderAndShortcutFolders;
                default:
                    return Obnevio.RepositoryAccess.EntryTypeFilter.Abstracts;
            }
        }

        /// <summary>
        /// The parameter type is the unqualified SignatureVerificationFlags, which is distinct from
        /// the Factories type it is converted to. The result always contains General, and each
        /// recognised input flag adds one output flag. For example, Advanced | CheckRevocation
        /// gives General | Advanced | CheckRevocation, and an input with none of the three gives
        /// General alone.
        /// </summary>
        internal static Obnevio.RepositoryAccess.SignatureVerificationFlags Parse(SignatureVerificationFlags verificationFlags)
        {
            var result = Factories.SignatureVerificationFlags.General;

            if (verificationFlags.HasFlag(SignatureVerificationFlags.Advanced))
            {
                result |= Factories.SignatureVerificationFlags.Advanced;
            }

            // The names differ here: RequireSignatureConfirmation on input turns on AutoConfirm on
            // output.
            if (verificationFlags.HasFlag(SignatureVerificationFlags.RequireSignatureConfirmation))
            {
                result |= Factories.SignatureVerificationFlags.AutoConfirm;
            }

            if (verificationFlags.HasFlag(SignatureVerificationFlags.CheckRevocation))
            {
                result |= Factories.SignatureVerificationFlags.CheckRevocation;
            }

            return result;
        }

        /// <summary>
        /// SignedDocumentCorrupted and DocumentAndSignatureBlobCorrupted are both reported as
        /// DocumentAndSignatureBlobCorrupted. Any status without a case, such as a future one, is
        /// reported as NoSignatureFound, so a caller sees it as an unsigned document.
        /// </summary>
        internal static SignatureVerificationStatus Parse(Factories.VerificationStatus status)
        {
            switch (status)
            {
                case Factories.VerificationStatus.NoSignatureFound:
                    return SignatureVerificationStatus.NoSignatureFound;
                case Factories.VerificationStatus.DocumentUnmodified:
                    return SignatureVerificationStatus.DocumentUnmodified;
                case Factories.VerificationStatus.SignedDocumentCorrupted:
                case Factories.VerificationStatus.DocumentAndSignatureBlobCorrupted:
                    return SignatureVerificationStatus.DocumentAndSignatureBlobCorrupted;
                case Factories.VerificationStatus.SignatureBlobCorrupted:
                    return SignatureVerificationStatus.SignatureBlobCorrupted;
                default:
                    return SignatureVerificationStatus.NoSignatureFound;
            }
        }

        #endregion

        #region From

        /// <summary>
        /// Both LF Read and Write locks become Factories Read, because the Factories side shown
        /// here offers only Read and None. Unlocked and any unlisted value become None.
        /// ParseLockType then maps Read back to LF Read, so a Write lock does not round-trip.
        /// </summary>
        internal static Factories.LockType Parse(LFLockType lockType)
        {
            switch (lockType)
            {
                case LFLockType.Read:
                case LFLockType.Write:
                    return Factories.LockType.Read;
                case LFLockType.Unlocked:
                default:
                    return Factories.LockType.None;
            }
        }

        /// <summary>
        /// This is the inverse of ParseActivityType above, picked by the LF parameter type. The
        /// same two renamed pairs apply, SetDocumentFieldValueFormTableEntry with
        /// SetDocFldValFormTableEntry and LoadAnnotations with UploadAnnotations. Any unlisted
        /// value falls back to None.
        /// </summary>
        internal static Factories.Activity.ActivityType ParseActivityType(LFActivityType activityType)
        {
            switch (activityType)
            {
                case LFActivityType.None:
                    return Factories.Activity.ActivityType.None;
                case LFActivityType.MoveDocumentToFolder:
                    return Factories.Activity.ActivityType.MoveDocumentToFolder;
                case LFActivityType.MoveFolderToFolder:
                    return Factories.Activity.ActivityType.MoveFolderToFolder;
                case LFActivityType.RenameVolume:
                    return Factories.Activity.ActivityType.RenameVolume;
                case LFActivityType.UpdateDocumentPages:
                    return Factories.Activity.ActivityType.UpdateDocumentPages;
                case LFActivityType.ChangeDocumentTemplate:
                    return Factories.Activity.ActivityType.ChangeDocumentTemplate;
                case LFActivityType.AddDocument:
                    return Factories.Activity.ActivityType.AddDocument;
                case LFActivityType.UpdateDocAnnotations:
                    return Factories.Activity.ActivityType.UpdateDocAnnotations;
                case LFActivityType.MoveDocumentFromRecycle:
                    return Factories.Activity.ActivityType.MoveDocumentFromRecycle;
                case LFActivityType.AddVoiceAnnotation:
                    return Factories.Activity.ActivityType.AddVoiceAnnotation;
                case LFActivityType.ExportText:
                    return Factories.Activity.ActivityType.ExportText;
                case LFActivityType.RenameDocumentFormTableEntry:
                    return Factories.Activity.ActivityType.RenameDocumentFormTableEntry;
                case LFActivityType.SetDocumentFieldValueFormTableEntry:
                    return Factories.Activity.ActivityType.SetDocFldValFormTableEntry;
                case LFActivityType.AddDocumentLink:
                    return Factories.Activity.ActivityType.AddDocumentLink;
                case LFActivityType.LoadSegment:
                    return Factories.Activity.ActivityType.LoadSegment;
                case LFActivityType.UploadSegment:
                    return Factories.Activity.ActivityType.UploadSegment;
                case LFActivityType.VolumeFullyBackedUp:
                    return Factories.Activity.ActivityType.VolumeFullyBackedUp;
                case LFActivityType.DocumentFieldVal:
                    return Factories.Activity.ActivityType.DocumentFieldVal;
                case LFActivityType.DocumentFieldValForm:
                    return Factories.Activity.ActivityType.DocumentFieldValForm;
                case LFActivityType.Unknown:
                    return Factories.Activity.ActivityType.Unknown;
                case LFActivityType.LoadAnnotations:
                    // This pairs with the UploadAnnotations to LoadAnnotations case in the other
                    // direction.
                    return Factories.Activity.ActivityType.UploadAnnotations;
                case LFActivityType.AddFolder:
                    return Factories.Activity.ActivityType.AddFolder;
                case LFActivityType.RenameDocument:
                    return Factories.Activity.ActivityType.RenameDocument;
                case LFActivityType.RenameFolder:
                    return Factories.Activity.ActivityType.RenameFolder;
                case LFActivityType.MoveFolderToRecycle:
                    return Factories.Activity.ActivityType.MoveFolderToRecycle;
                case LFActivityType.MoveFolderFromRecycle:
                    return Factories.Activity.ActivityType.MoveFolderFromRecycle;
                case LFActivityType.DocumentFieldValFormTableEntry:
                    return Factories.Activity.ActivityType.DocumentFieldValFormTableEntry;
                case LFActivityType.MoveDocumentToRecycle:
                    return Factories.Activity.ActivityType.MoveDocumentToRecycle;
                case LFActivityType.MoveDocumentFolderToRecycle:
                    return Factories.Activity.ActivityType.MoveDocumentFolderToRecycle;
                case LFActivityType.MoveFolderAndDocToRecycle:
                    return Factories.Activity.ActivityType.MoveFolderAndDocToRecycle;
                default:
                    return Factories.Activity.ActivityType.None;
            }
        }

        /// <summary>
        /// Converts Factories line styles to BorderStyle. CheckeredBackground becomes Checkered,
        /// and VertialStripes becomes SolidThick. Solid and any unlisted style become Solid.
        /// </summary>
        internal static BorderStyle Parse(Factories.LineStyle lineStyle)
        {
            switch (lineStyle)
            {
                case Factories.LineStyle.HorizontalStripes:
                    return BorderStyle.HorizontalStripes;
                case Factories.LineStyle.CheckeredBackground:
                    return BorderStyle.Checkered;
                case Factories.LineStyle.VertialStripes:
                    // The reverse overload maps SolidThick back to VertialStripes, so the two stay
                    // consistent, and any edit to one arm must be mirrored in the other.
                    return BorderStyle.SolidThick;
                case Factories.LineStyle.DiagonalStripes:
                    return BorderStyle.DiagonalStripes;
                default:
                    return BorderStyle.Solid;
            }
        }

        /// <summary>
        /// Each named BorderStyle maps back to the line style the overload above produces for it.
        /// Unlisted values become Solid, which matches that overload's default.
        /// </summary>
        internal static Factories.LineStyle Parse(BorderStyle value)
        {
            switch (value)
            {
                case BorderStyle.Solid:
                    return Factories.LineStyle.Solid;
                case BorderStyle.HorizontalStripes:
                    return Factories.LineStyle.HorizontalStripes;
                case BorderStyle.Checkered:
                    return Factories.LineStyle.CheckeredBackground;
                case BorderStyle.SolidThick:
                    return Factories.LineStyle.VertialStripes;
                case BorderStyle.DiagonalStripes:
                    return Factories.LineStyle.DiagonalStripes;
                default:
                    return Factories.LineStyle.Solid;
            }
        }

        /// <summary>
        /// Maps the LF field types back to Factories types, with Number becoming Long, FPNumber
        /// becoming Double and List becoming StringList. LF String has no case of its own and
        /// reaches the default, which returns String, as do None and any unlisted value.
        /// </summary>
        internal static Factories.FieldType ParseFieldType(LFFieldType value)
        {
            switch (value)
            {
                case LFFieldType.Number:
                    return Factories.FieldType.Long;
                case LFFieldType.FPNumber:
                    return Factories.FieldType.Double;
                case LFFieldType.Sound:
                    return Factories.FieldType.Sound;
                case LFFieldType.Time:
                    return Factories.FieldType.Time;
                case LFFieldType.Date:
                    return Factories.FieldType.Date;
                case LFFieldType.Dollars:
                    return Factories.FieldType.Dollars;
                case LFFieldType.UserType:
                    return Factories.FieldType.UserType;
                case LFFieldType.Boolean:
                    return Factories.FieldType.Boolean;
                case LFFieldType.List:
                    return Factories.FieldType.StringList;
                case LFFieldType.None:
                default:
                    return Factories.FieldType.String;
            }
        }

        /// <summary>
        /// This is the checked form of ToRA(LFAccessRight). The number is returned as EntryRights
        /// only when it is a named member, otherwise the result is null. Because IsDefined matches
        /// named values only, a combination of rights that is not itself a named member yields
        /// null, while ToRA would pass it through.
        /// </summary>
        internal static Factories.EntryRights? Parse(LFAccessRight right)
        {
            int temp = (int)right;
            if (Enum.IsDefined(typeof(Factories.EntryRights), temp))
            {
                return (Factories.EntryRights)temp;
            }

            return null;
        }

        /// <summary>
        /// This behaves exactly like ToRA(LFPrivilege) above: a named Privileges member is
        /// returned, and anything else gives null.
        /// </summary>
        internal static Factories.Privileges? Parse(LFPrivilege privilege)
        {
            int temp = (int)privilege;
            if (Enum.IsDefined(typeof(Factories.Privileges), temp))
            {
                return (Factories.Privileges)temp;
            }

            return null;
        }

        /// <summary>
        /// This is an unchecked cast, so every integer, including bits with no named
        /// LFBusinessProcessFlags member, is kept in the result.
        /// </summary>
        internal static LFBusinessProcessFlags ParseBusinessProcessFlags(int value)
        {
            return (LFBusinessProcessFlags)value;
        }

        /// <summary>
        /// This is the exact numeric inverse of the overload above, and the two are chosen by
        /// parameter type. A value passed through both comes back unchanged.
        /// </summary>
        internal static int ParseBusinessProcessFlags(LFBusinessProcessFlags value)
        {
            return (int)value;
        }

        #endregion
    }
}
