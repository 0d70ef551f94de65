/*
 * Translates enumeration values between the LFSO90Lib interop types and the connection library's
 * own LF-prefixed enums, one static method per enum and direction. The Parse-named methods go both
 * ways, so the parameter type, not the name, tells which way a method converts; every ToLFSO90
 * overload produces an LFSO90Lib value, and ToWorkflow goes the other way. No state is kept
 * between calls: each method is a self-contained switch or a numeric cast. Methods differ in how
 * they treat a value with no case: some throw ArgumentException, others fall back to a fixed
 * member such as Unknown, None, All, NewName or Wait, and the privilege conversion returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Connection.Lfso.LFSO90
{
    /// <summary>
    /// Being a non-nested static class lets the methods whose first parameter carries this act as
    /// extension methods on those enums, so call sites can write value.ToLFSO90(); internal keeps
    /// every conversion inside this assembly.
    /// </summary>
    internal static class Enum90
    {
        /// <summary>
        /// Parses a LFSO90 <see cref="LFSO90Lib.Lock_Type"/> into a <see cref="LFLockType"/>.
        /// </summary>
        /// <param name="lockType">The Lock_Type.</param>
        /// <exception cref="ArgumentException">If the Lock_Type enumeration value is unknown.</exception>
        internal static LFLockType ParseLockType(LFSO90Lib.Lock_Type lockType)
        {
            // Each of the four LFSO90Lib lock types has one LFLockType counterpart, and only
            // Consistent changes its name, becoming ConsistentRead. Any other value, such as an
            // integer cast to Lock_Type that matches no member, reaches default and throws, with
            // the parameter name passed as the exception's message.
            switch (lockType)
            {
                case LFSO90Lib.Lock_Type.Consistent:
                    return LFLockType.ConsistentRead;
                case LFSO90Lib.Lock_Type.None:
                    return LFLockType.None;
                case LFSO90Lib.Lock_Type.Write:
                    return LFLockType.Write;
                case LFSO90Lib.Lock_Type.Write_With_Check:
                    return LFLockType.WriteWithCheck;
                default: throw new ArgumentException(nameof(lockType));
            }
        }

        /// <summary>
        /// Parses a LFSO90 <see cref="LFSO90Lib.Entry_Type"/> into a <see cref="LFEntryType"/>.
        /// </summary>
        /// <param name="entryType">The Entry_Type.</param>
        /// <exception cref="ArgumentException">If the Entry_Type enumeration value is unknown.</exception>
        internal static LFEntryType ParseEntryType(LFSO90Lib.Entry_Type entryType)
        {
            // Only the four listed entry kinds convert; a value outside them throws instead of
            // yielding a fallback, so a caller reading an entry of another kind has to handle
            // ArgumentException.
            switch (entryType)
            {
                case LFSO90Lib.Entry_Type.Document: return LFEntryType.Document;
                case LFSO90Lib.Entry_Type.Shortcut: return LFEntryType.Shortcut;
                case LFSO90Lib.Entry_Type.Folder: return LFEntryType.Folder;
                case LFSO90Lib.Entry_Type.Series: return LFEntryType.Series;
                default: throw new ArgumentException(nameof(entryType));
            }
        }

        /// <summary>
        /// Parses a LFSO90 <see cref="LFSO90Lib.Annotation_Type"/> into a <see cref="LFAnnotationType"/>.
        /// </summary>
        /// <param name="annotType">The Annotation_Type.</param>
        internal static LFAnnotationType ParseAnnotationType(LFSO90Lib.Annotation_Type annotType)
        {
            // Unlike the lock and entry conversions, this one never throws: the explicit Unknown
            // member and any value with no case both map to LFAnnotationType.Unknown, so an
            // unrecognised annotation is reported as Unknown rather than failing the read.
            switch (annotType)
            {
                case LFSO90Lib.Annotation_Type.Attachment:
                    return LFAnnotationType.Attachment;
                case LFSO90Lib.Annotation_Type.Bitmap:
                    return LFAnnotationType.Bitmap;
                case LFSO90Lib.Annotation_Type.Blackout:
                    return LFAnnotationType.Blackout;
                case LFSO90Lib.Annotation_Type.Callout:
                    return LFAnnotationType.Callout;
                case LFSO90Lib.Annotation_Type.Highlight:
                    return LFAnnotationType.Highlight;
                case LFSO90Lib.Annotation_Type.Line:
                    return LFAnnotationType.Line;
                case LFSO90Lib.Annotation_Type.Polygon:
                    return LFAnnotationType.Polygon;
                case LFSO90Lib.Annotation_Type.Rectangle:
                    return LFAnnotationType.Rectangle;
                case LFSO90Lib.Annotation_Type.Stamp:
                    return LFAnnotationType.Stamp;
                case LFSO90Lib.Annotation_Type.Stickynote:
                    return LFAnnotationType.StickyNote;
                case LFSO90Lib.Annotation_Type.Strikeout:
                    return LFAnnotationType.Strikeout;
                case LFSO90Lib.Annotation_Type.Textbox:
                    return LFAnnotationType.Textbox;
                case LFSO90Lib.Annotation_Type.Underline:
                    return LFAnnotationType.Underline;
                case LFSO90Lib.Annotation_Type.Unknown:
                    return LFAnnotationType.Unknown;
                case LFSO90Lib.Annotation_Type.Freehand:
                    return LFAnnotationType.Freehand;
                default: return LFAnnotationType.Unknown;
            }
        }

        /// <summary>
        /// Parses a LFSO90 <see cref="LFSO90Lib.EntryAce_Scope"/> into a <see cref="LFEntryAceScope"/>.
        /// </summary>
        /// <param name="entryAceScope">The EntryAce_Scope.</param>
        /// <exception cref="ArgumentException">If the EntryAce_Scope enumeration value is unknown.</exception>
        internal static LFEntryAceScope ParseEntryAceScope(LFSO90Lib.EntryAce_Scope entryAceScope)
        {
            // The ten scope members share their names in both enums, and ToLFSO90(LFEntryAceScope)
            // further down is the exact inverse over the same ten, so a scope read and written
            // back keeps its value; both directions throw on anything else.
            switch (entryAceScope)
            {
                case LFSO90Lib.EntryAce_Scope.DocsOnly: return LFEntryAceScope.DocsOnly;
                case LFSO90Lib.EntryAce_Scope.EntryOnly: return LFEntryAceScope.EntryOnly;
                case LFSO90Lib.EntryAce_Scope.Folders: return LFEntryAceScope.Folders;
                case LFSO90Lib.EntryAce_Scope.FoldersOnly: return LFEntryAceScope.FoldersOnly;
                case LFSO90Lib.EntryAce_Scope.Immediate: return LFEntryAceScope.Immediate;
                case LFSO90Lib.EntryAce_Scope.ImmediateChildren: return LFEntryAceScope.ImmediateChildren;
                case LFSO90Lib.EntryAce_Scope.ImmediateDocs: return LFEntryAceScope.ImmediateDocs;
                case LFSO90Lib.EntryAce_Scope.None: return LFEntryAceScope.None;
                case LFSO90Lib.EntryAce_Scope.NotEntry: return LFEntryAceScope.NotEntry;
                case LFSO90Lib.EntryAce_Scope.Total: return LFEntryAceScope.Total;
                default: throw new ArgumentException(nameof(entryAceScope));
            }
        }

        /// <summary>
        /// Parses a LFSO90 <see cref="LFSO90Lib.Field_Type"/> into a <see cref="LFFieldType"/>.
        /// </summary>
        /// <param name="fieldType">The Field_Type.</param>
        /// <exception cref="ArgumentException">If the Field_Type enumeration value is unknown.</exception>
        internal static LFFieldType ParseFieldType(LFSO90Lib.Field_Type fieldType)
        {
            // Datetime maps to DateTime and every other member keeps its name. Unknown is a real
            // member with its own case, so only a value that is none of the ten listed members
            // throws.
            switch (fieldType)
            {
                case LFSO90Lib.Field_Type.Blob: return LFFieldType.Blob;
                case LFSO90Lib.Field_Type.Date: return LFFieldType.Date;
                case LFSO90Lib.Field_Type.Datetime: return LFFieldType.DateTime;
                case LFSO90Lib.Field_Type.List: return LFFieldType.List;
                case LFSO90Lib.Field_Type.Long: return LFFieldType.Long;
                case LFSO90Lib.Field_Type.Number: return LFFieldType.Number;
                case LFSO90Lib.Field_Type.Short: return LFFieldType.Short;
                case LFSO90Lib.Field_Type.String: return LFFieldType.String;
                case LFSO90Lib.Field_Type.Time: return LFFieldType.Time;
                case LFSO90Lib.Field_Type.Unknown: return LFFieldType.Unknown;
                default: throw new ArgumentException(nameof(fieldType));
            }
        }

        /// <summary>
        /// Parses a LFSO90 <see cref="LFSO90Lib.Activity_Type"/> into a <see cref="LFActivityType"/>.
        /// </summary>
        /// <param name="activityType">The activity type.</param>
        /// <exception cref="ArgumentException">If the Activity_Type enumeration value is unknown.</exception>
        internal static LFActivityType ParseActivityType(this LFSO90Lib.Activity_Type activityType)
        {
            // Declared with this, so it can be called as activityType.ParseActivityType().
            // LFSO90Lib's Doc-named activities map to Entry-named members, for example Copy_Doc to
            // CopyEntry and Delete_Doc to DeleteEntry, while TField becomes TemplateField, DocSig
            // becomes DocumentSignature and DbOption becomes DatabaseOption; Migrate_Doc keeps Doc
            // as MigrateDoc.
            switch (activityType)
            {
                case LFSO90Lib.Activity_Type.Assign_Tag: return LFActivityType.AssignTag;
                case LFSO90Lib.Activity_Type.Assign_Template: return LFActivityType.AssignTemplate;
                case LFSO90Lib.Activity_Type.Copy_Doc: return LFActivityType.CopyEntry;
                case LFSO90Lib.Activity_Type.Copy_Page: return LFActivityType.CopyPage;
                case LFSO90Lib.Activity_Type.Create_Annotation: return LFActivityType.CreateAnnotation;
                case LFSO90Lib.Activity_Type.Create_Doc: return LFActivityType.CreateEntry;
                case LFSO90Lib.Activity_Type.Create_Page: return LFActivityType.CreatePage;
                case LFSO90Lib.Activity_Type.Delete_Annotation: return LFActivityType.DeleteAnnotation;
                case LFSO90Lib.Activity_Type.Delete_Doc: return LFActivityType.DeleteEntry;
                case LFSO90Lib.Activity_Type.Delete_Page: return LFActivityType.DeletePage;
                case LFSO90Lib.Activity_Type.Delete_TField: return LFActivityType.DeleteTemplateField;
                case LFSO90Lib.Activity_Type.Migrate_Doc: return LFActivityType.MigrateDoc;
                case LFSO90Lib.Activity_Type.Modify_Annotation: return LFActivityType.ModifyAnnotation;
                case LFSO90Lib.Activity_Type.Modify_DbOption: return LFActivityType.ModifyDatabaseOption;
                case LFSO90Lib.Activity_Type.Modify_TField: return LFActivityType.ModifyTemplateField;
                case LFSO90Lib.Activity_Type.Move_Doc: return LFActivityType.MoveEntry;
                case LFSO90Lib.Activity_Type.Move_Page: return LFActivityType.MovePage;
                case LFSO90Lib.Activity_Type.Release_Doc: return LFActivityType.ReleaseEntry;
                case LFSO90Lib.Activity_Type.Restore_Doc: return LFActivityType.RestoreEntry;
                case LFSO90Lib.Activity_Type.Set_TFieldValue: return LFActivityType.SetTemplateFieldValue;
                case LFSO90Lib.Activity_Type.Unassign_Tag: return LFActivityType.UnassignTag;
                case LFSO90Lib.Activity_Type.Unknown: return LFActivityType.Unknown;
                case LFSO90Lib.Activity_Type.Unset_TFieldValue: return LFActivityType.UnsetTemplateFieldValue;
                case LFSO90Lib.Activity_Type.Write_Edoc: return LFActivityType.WriteEdoc;
                case LFSO90Lib.Activity_Type.Write_Page: return LFActivityType.WritePage;
                case LFSO90Lib.Activity_Type.Delete_DocSig: return LFActivityType.DeleteDocumentSignature;
                case LFSO90Lib.Activity_Type.Create_DocSig: return LFActivityType.CreateDocumentSignature;
                case LFSO90Lib.Activity_Type.Move_Annotation: return LFActivityType.MoveAnnotation;
                case LFSO90Lib.Activity_Type.Write_AltEdoc: return LFActivityType.WriteAltEdoc;
                // Activity_Type_Versioning drops its prefix and becomes Versioning;
                // ToLFSO90(LFActivityType) holds the reverse of every one of the thirty cases in
                // this switch.
                case LFSO90Lib.Activity_Type.Activity_Type_Versioning: return LFActivityType.Versioning;
                // Unlike ToLFSO90(LFActivityType), which falls back to Unknown, an unlisted
                // LFSO90Lib activity throws here.
                default: throw new ArgumentException(nameof(activityType));
            }
        }

        /// <summary>
        /// Parses a <see cref="LFNotificationSubscription"/> into a <see cref="LFSO90Lib.Notification_Subscription"/>.
        /// </summary>
        /// <param name="subscription">The notification subscription.</param>
        internal static LFSO90Lib.Notification_Subscription ParseNotificationSubscription(this LFNotificationSubscription subscription)
        {
            // Checked before the bit loop, so an input exactly equal to All returns the library's
            // combined Notification_Subscription_All value directly instead of being built up from
            // individual flags.
            if (subscription == LFNotificationSubscription.All)
            {
                return LFSO90Lib.Notification_Subscription.Notification_Subscription_All;
            }
            // Starts from the zero value, so an input containing none of the mapped members' bits
            // yields an empty LFSO90Lib subscription rather than an error.
            LFSO90Lib.Notification_Subscription result = (LFSO90Lib.Notification_Subscription)0;
            // Enum.GetValues returns every member defined on LFNotificationSubscription, so the
            // loop tests each named flag, All included, against the input.
            var allVals = Enum.GetValues(typeof(LFNotificationSubscription));
            foreach (LFNotificationSubscription value in allVals)
            {
                // A member counts as selected only when all of its bits are set in the input, so a
                // member with several bits matches only if the input holds every one of them, and
                // a member whose value is zero would pass for any input. Example: CreateEntry |
                // MoveEntry passes the test for CreateEntry and MoveEntry, so result gains
                // Create_Doc and Move_Doc and nothing else.
                if ((subscription & value) == value)
                {
                    // A member without a case here is tested but adds nothing, so a new
                    // LFNotificationSubscription flag stays out of the LFSO90Lib value until this
                    // switch gets a case for it.
                    switch (value)
                    {
                        case LFNotificationSubscription.CreateEntry: result |= LFSO90Lib.Notification_Subscription.Create_Doc; break;
                        case LFNotificationSubscription.DeleteEntry: result |= LFSO90Lib.Notification_Subscription.Delete_Doc; break;
                        case LFNotificationSubscription.CopyEntry: result |= LFSO90Lib.Notification_Subscription.Copy_Doc; break;
                        case LFNotificationSubscription.MoveEntry: result |= LFSO90Lib.Notification_Subscription.Move_Doc; break;
                        case LFNotificationSubscription.PropDelete: result |= LFSO90Lib.Notification_Subscription.Delete_Prop; break;
                        case LFNotificationSubscription.PropModify: result |= LFSO90Lib.Notification_Subscription.Set_Prop; break;
                        case LFNotificationSubscription.DBOptionModify: result |= LFSO90Lib.Notification_Subscription.Set_Db_Option; break;
                        case LFNotificationSubscription.ReleaseEntry: result |= LFSO90Lib.Notification_Subscription.Release_Doc; break;
                        case LFNotificationSubscription.RestoreEntry: result |= LFSO90Lib.Notification_Subscription.Restore_Doc; break;
                        // Reached only when the input holds every bit of All yet is not equal to
                        // it, that is All combined with bits outside All, since an exact All
                        // already returned above.
                        case LFNotificationSubscription.All: result |= LFSO90Lib.Notification_Subscription.Notification_Subscription_All; break;
                    }
                }
            }
            // The OR of the library flags for every matched member; no exception is raised here,
            // whatever bits came in.
            return result;
        }

        /// <summary>
        /// Parses a <see cref="LFSubscriptionType"/> into a <see cref="LFSO90Lib.Subscription_Type"/>.
        /// </summary>
        /// <param name="subscriptionType">The subscription type.</param>
        /// <exception cref="ArgumentException">If the LFSubscriptionType enumeration value is unknown.</exception>
        internal static LFSO90Lib.Subscription_Type ParseSubscriptionType(this LFSubscriptionType subscriptionType)
        {
            // The three LF subscription scopes map one to one, with FolderChildren becoming
            // Child_Subscription and Entry becoming Entry_Subscription; any other value throws.
            switch (subscriptionType)
            {
                case LFSubscriptionType.All: return LFSO90Lib.Subscription_Type.All_Subscription;
                case LFSubscriptionType.FolderChildren: return LFSO90Lib.Subscription_Type.Child_Subscription;
                case LFSubscriptionType.Entry: return LFSO90Lib.Subscription_Type.Entry_Subscription;
                default: throw new ArgumentException(nameof(subscriptionType));
            }
        }

        /// <summary>
        /// Parses a <see cref="LFNotificationFlags"/> into a <see cref="LFSO90Lib.Notification_Flag"/>.
        /// </summary>
        /// <param name="flags">The notification flags.</param>
        /// <exception cref="ArgumentException">If the LFNotificationFlags enumeration value is unknown.</exception>
        internal static LFSO90Lib.Notification_Flag ParseNotificationFlags(this LFNotificationFlags flags)
        {
            // The switch compares the whole value against the three members, so only an input
            // exactly equal to one of them converts; any other value, including an OR of two
            // members that equals none of the three, throws.
            switch (flags)
            {
                case LFNotificationFlags.Default: return LFSO90Lib.Notification_Flag.Notification_Flag_Default;
                case LFNotificationFlags.OtherConnectionsOnly: return LFSO90Lib.Notification_Flag.Other_Conns_Only;
                // IndexEntriesOnly is sent as Index_Change, the one pair in this switch whose
                // names do not line up.
                case LFNotificationFlags.IndexEntriesOnly: return LFSO90Lib.Notification_Flag.Index_Change;
                default: throw new ArgumentException(nameof(flags));
            }
        }

        /// <summary>
        /// Converts the fuzzy search mode sent to LFSO90Lib; Percentage and LetterNumber map to
        /// their Fuzzy_ members, and None and any value without a case both yield Fuzzy_None rather
        /// than throwing.
        /// </summary>
        internal static LFSO90Lib.Fuzzy_Type ParseFuzzyType(LFFuzzyType fuzzyType)
        {
            switch (fuzzyType)
            {
                case LFFuzzyType.Percentage: return LFSO90Lib.Fuzzy_Type.Fuzzy_Percentage;
                case LFFuzzyType.LetterNumber: return LFSO90Lib.Fuzzy_Type.Fuzzy_LetterNumber;
                // The stacked case None and default labels share one return: the None label names
                // the member explicitly while default catches everything else.
                case LFFuzzyType.None:
                default: return LFSO90Lib.Fuzzy_Type.Fuzzy_None;
            }
        }

        /// <summary>
        /// Reads a trustee's type from LFSO90Lib; Domain and LDAP map by name, and LF together with
        /// any value that has no case becomes LFTrusteeType.LF, so this method never throws.
        /// </summary>
        internal static LFTrusteeType GetTrusteeType(LFSO90Lib.Trustee_Type trustee_Type)
        {
            switch (trustee_Type)
            {
                case LFSO90Lib.Trustee_Type.Domain:
                    return LFTrusteeType.Domain;
                case LFSO90Lib.Trustee_Type.LDAP:
                    return LFTrusteeType.LDAP;
                case LFSO90Lib.Trustee_Type.LF:
                default:
                    return LFTrusteeType.LF;
            }
        }

        /// <summary>
        /// Reads a folder conflict action from LFSO90Lib; the overload below takes the LF enum and
        /// converts the other way, so the argument's type alone picks the direction. Merge and Fail
        /// map by name and NewName is the fallback for anything else.
        /// </summary>
        internal static LFFolderConflictAction ParseFolderConflictOption(LFSO90Lib.Folder_Conflict_Action value)
        {
            switch (value)
            {
                case LFSO90Lib.Folder_Conflict_Action.Merge:
                    return LFFolderConflictAction.Merge;
                case LFSO90Lib.Folder_Conflict_Action.Fail:
                    return LFFolderConflictAction.Fail;
                case LFSO90Lib.Folder_Conflict_Action.NewName:
                default:
                    return LFFolderConflictAction.NewName;
            }
        }

        /// <summary>
        /// Reverse of the overload above with the same NewName fallback, so every
        /// LFFolderConflictAction value, named or not, yields an LFSO90Lib action, and a round trip
        /// of Merge, Fail or NewName returns the same member.
        /// </summary>
        internal static LFSO90Lib.Folder_Conflict_Action ParseFolderConflictOption(LFFolderConflictAction value)
        {
            switch (value)
            {
                case LFFolderConflictAction.Merge:
                    return LFSO90Lib.Folder_Conflict_Action.Merge;
                case LFFolderConflictAction.Fail:
                    return LFSO90Lib.Folder_Conflict_Action.Fail;
                case LFFolderConflictAction.NewName:
                default:
                    return LFSO90Lib.Folder_Conflict_Action.NewName;
            }
        }

        /// <summary>
        /// Reads a briefcase request type from LFSO90Lib; the six named kinds Data, Finished,
        /// MatchTemplates, SetPassword, Seek and TellPosition map by name, while Wait and any
        /// unlisted value map to Wait, so an unexpected request type comes back as Wait instead of
        /// raising an exception.
        /// </summary>
        internal static LFBriefcaseRequestType ParseLFBriefcaseRequestType(LFSO90Lib.Briefcase_Request_Type value)
        {
            switch (value)
            {
                case LFSO90Lib.Briefcase_Request_Type.Data:
                    return LFBriefcaseRequestType.Data;
                case LFSO90Lib.Briefcase_Request_Type.Finished:
                    return LFBriefcaseRequestType.Finished;
                case LFSO90Lib.Briefcase_Request_Type.MatchTemplates:
                    return LFBriefcaseRequestType.MatchTemplates;
                case LFSO90Lib.Briefcase_Request_Type.SetPassword:
                    return LFBriefcaseRequestType.SetPassword;
                case LFSO90Lib.Briefcase_Request_Type.Seek:
                    return LFBriefcaseRequestType.Seek;
                case LFSO90Lib.Briefcase_Request_Type.TellPosition:
                    return LFBriefcaseRequestType.TellPosition;
                case LFSO90Lib.Briefcase_Request_Type.Wait:
                default:
                    return LFBriefcaseRequestType.Wait;
            }
        }

        /// <summary>
        /// End and Current map by name; Set and any other value map to LFSeekOrigin.Set, so the
        /// result is always one of these three members and the method never throws.
        /// </summary>
        internal static LFSeekOrigin ParseSeekOrigin(LFSO90Lib.Seek_Origin value)
        {
            switch (value)
            {
                case LFSO90Lib.Seek_Origin.End:
                    return LFSeekOrigin.End;
                case LFSO90Lib.Seek_Origin.Current:
                    return LFSeekOrigin.Current;
                case LFSO90Lib.Seek_Origin.Set:
                default:
                    return LFSeekOrigin.Set;
            }
        }

        /// <summary>
        /// Reads a document conflict action; Fail, Overwrite and Skip map by name and NewName is
        /// the fallback, following the folder conversion but with Overwrite and Skip as extra
        /// members.
        /// </summary>
        internal static LFDocumentConflictAction ParseDocumentConflictOption(LFSO90Lib.Document_Conflict_Action value)
        {
            switch (value)
            {
                case LFSO90Lib.Document_Conflict_Action.Fail:
                    return LFDocumentConflictAction.Fail;
                case LFSO90Lib.Document_Conflict_Action.Overwrite:
                    return LFDocumentConflictAction.Overwrite;
                case LFSO90Lib.Document_Conflict_Action.Skip:
                    return LFDocumentConflictAction.Skip;
                case LFSO90Lib.Document_Conflict_Action.NewName:
                default:
                    return LFDocumentConflictAction.NewName;
            }
        }

        /// <summary>
        /// Inverse of the previous overload with the same NewName fallback; the pair round-trips
        /// all four named members unchanged.
        /// </summary>
        internal static LFSO90Lib.Document_Conflict_Action ParseDocumentConflictOption(LFDocumentConflictAction value)
        {
            switch (value)
            {
                case LFDocumentConflictAction.Fail:
                    return LFSO90Lib.Document_Conflict_Action.Fail;
                case LFDocumentConflictAction.Overwrite:
                    return LFSO90Lib.Document_Conflict_Action.Overwrite;
                case LFDocumentConflictAction.Skip:
                    return LFSO90Lib.Document_Conflict_Action.Skip;
                case LFDocumentConflictAction.NewName:
                default:
                    return LFSO90Lib.Document_Conflict_Action.NewName;
            }
        }

        /// <summary>
        /// An extension named just Parse, so call sites read entryFilter.Parse() and only the
        /// parameter type ties it to Entry_Filter. DocShortcuts becomes DocumentShortcuts, the
        /// other seven members map by name, and any other value falls back to All.
        /// </summary>
        internal static LFEntryFilter Parse(this LFSO90Lib.Entry_Filter value)
        {
            switch (value)
            {
                case LFSO90Lib.Entry_Filter.All:
                    return LFEntryFilter.All;
                case LFSO90Lib.Entry_Filter.AllShortcuts:
                    return LFEntryFilter.AllShortcuts;
                case LFSO90Lib.Entry_Filter.Documents:
                    return LFEntryFilter.Documents;
                case LFSO90Lib.Entry_Filter.DocShortcuts:
                    return LFEntryFilter.DocumentShortcuts;
                case LFSO90Lib.Entry_Filter.Folders:
                    return LFEntryFilter.Folders;
                case LFSO90Lib.Entry_Filter.FolderShortcuts:
                    return LFEntryFilter.FolderShortcuts;
                case LFSO90Lib.Entry_Filter.NotDocuments:
                    return LFEntryFilter.NotDocuments;
                case LFSO90Lib.Entry_Filter.NotFolders:
                    return LFEntryFilter.NotFolders;
                default:
                    return LFEntryFilter.All;
            }
        }

        /// <summary>
        /// Inverse of Parse above over the same eight members, listed in a different order, which
        /// does not matter in a switch. Unlisted values also fall back to All, so this direction
        /// never throws either.
        /// </summary>
        internal static LFSO90Lib.Entry_Filter ToLFSO90(this LFEntryFilter value)
        {
            switch (value)
            {
                case LFEntryFilter.All:
                    return LFSO90Lib.Entry_Filter.All;
                case LFEntryFilter.Documents:
                    return LFSO90Lib.Entry_Filter.Documents;
                case LFEntryFilter.Folders:
                    return LFSO90Lib.Entry_Filter.Folders;
                case LFEntryFilter.DocumentShortcuts:
                    return LFSO90Lib.Entry_Filter.DocShortcuts;
                case LFEntryFilter.FolderShortcuts:
                    return LFSO90Lib.Entry_Filter.FolderShortcuts;
                case LFEntryFilter.NotDocuments:
                    return LFSO90Lib.Entry_Filter.NotDocuments;
                case LFEntryFilter.NotFolders:
                    return LFSO90Lib.Entry_Filter.NotFolders;
                case LFEntryFilter.AllShortcuts:
                    return LFSO90Lib.Entry_Filter.AllShortcuts;
                default:
                    return LFSO90Lib.Entry_Filter.All;
            }
        }

        /// <summary>
        /// Inverse of ParseLockType, but where ParseLockType throws on an unknown value this
        /// direction falls back to Lock_Type.None; a round trip of the four named members gives
        /// back the same member.
        /// </summary>
        internal static LFSO90Lib.Lock_Type ToLFSO90(this LFLockType lockType)
        {
            switch (lockType)
            {
                case LFLockType.ConsistentRead:
                    return LFSO90Lib.Lock_Type.Consistent;
                case LFLockType.None:
                    return LFSO90Lib.Lock_Type.None;
                case LFLockType.Write:
                    return LFSO90Lib.Lock_Type.Write;
                case LFLockType.WriteWithCheck:
                    return LFSO90Lib.Lock_Type.Write_With_Check;
                default:
                    return LFSO90Lib.Lock_Type.None;
            }
        }

        /// <summary>
        /// Like ToLFSO90(LFFieldType), this throws ArgumentException for a value with no case; the
        /// other switch-based ToLFSO90 overloads in this class fall back to a default instead.
        /// </summary>
        internal static LFSO90Lib.EntryAce_Scope ToLFSO90(this LFEntryAceScope scope)
        {
            switch (scope)
            {
                case LFEntryAceScope.DocsOnly:
                    return LFSO90Lib.EntryAce_Scope.DocsOnly;
                case LFEntryAceScope.EntryOnly:
                    return LFSO90Lib.EntryAce_Scope.EntryOnly;
                case LFEntryAceScope.Folders:
                    return LFSO90Lib.EntryAce_Scope.Folders;
                case LFEntryAceScope.FoldersOnly:
                    return LFSO90Lib.EntryAce_Scope.FoldersOnly;
                case LFEntryAceScope.Immediate:
                    return LFSO90Lib.EntryAce_Scope.Immediate;
                case LFEntryAceScope.ImmediateChildren:
                    return LFSO90Lib.EntryAce_Scope.ImmediateChildren;
                case LFEntryAceScope.ImmediateDocs:
                    return LFSO90Lib.EntryAce_Scope.ImmediateDocs;
                case LFEntryAceScope.None:
                    return LFSO90Lib.EntryAce_Scope.None;
                case LFEntryAceScope.NotEntry:
                    return LFSO90Lib.EntryAce_Scope.NotEntry;
                case LFEntryAceScope.Total:
                    return LFSO90Lib.EntryAce_Scope.Total;
                default:
                    throw new ArgumentException(nameof(scope));
            }
        }

        /// <summary>
        /// Returns a nullable because LFPrivilege.None and any unlisted privilege have no LFSO90Lib
        /// counterpart here; both give null, so callers need to handle null before passing the
        /// result on.
        /// </summary>
        internal static LFSO90Lib.Privilege? ToLFSO90(this LFPrivilege privilege)
        {
            switch (privilege)
            {
                case LFPrivilege.None:
                    return null;
                case LFPrivilege.Trustee:
                    return LFSO90Lib.Privilege.Trustee;
                case LFPrivilege.Volume:
                    return LFSO90Lib.Privilege.Volume;
                // Property maps to the library's Proper member; further down, the other pairs
                // whose names differ are BypassPropertyPasswords to Proper_Password,
                // ConfigureAudit to ConfAudit, ConfigureSettings to ConfSetup, ConfigureSearch to
                // ConfSearch and DeleteRevision to DeleteVersionRev.
                case LFPrivilege.Property:
                    return LFSO90Lib.Privilege.Proper;
                case LFPrivilege.EntryAccess:
                    return LFSO90Lib.Privilege.EntryAccess;
                case LFPrivilege.ReadAccess:
                    return LFSO90Lib.Privilege.ReadAccess;
                case LFPrivilege.RecordManager:
                    return LFSO90Lib.Privilege.RecordManager;
                case LFPrivilege.Connection:
                    return LFSO90Lib.Privilege.Connection;
                case LFPrivilege.ViewAudit:
                    return LFSO90Lib.Privilege.ViewAudit;
                case LFPrivilege.BypassPropertyPasswords:
                    return LFSO90Lib.Privilege.Proper_Password;
                case LFPrivilege.ConfigureAudit:
                    return LFSO90Lib.Privilege.ConfAudit;
                case LFPrivilege.ConfigureSettings:
                    return LFSO90Lib.Privilege.ConfSetup;
                case LFPrivilege.ConfigureSearch:
                    return LFSO90Lib.Privilege.ConfSearch;
                case LFPrivilege.SetPrivileges:
                    return LFSO90Lib.Privilege.SetPrivileges;
                case LFPrivilege.ViewActivityLog:
                    return LFSO90Lib.Privilege.ViewActivityLog;
                case LFPrivilege.PurgeEntries:
                    return LFSO90Lib.Privilege.PurgeEntries;
                case LFPrivilege.BypassFilters:
                    return LFSO90Lib.Privilege.BypassFilters;
                case LFPrivilege.ExternalTable:
                    return LFSO90Lib.Privilege.ExternalTable;
                case LFPrivilege.BypassBrowse:
                    return LFSO90Lib.Privilege.BypassBrowse;
                case LFPrivilege.SeeAllUserAreas:
                    return LFSO90Lib.Privilege.SeeAllUserAreas;
                case LFPrivilege.ModifyAllUserAreas:
                    return LFSO90Lib.Privilege.ModifyAllUserAreas;
                case LFPrivilege.Stamp:
                    return LFSO90Lib.Privilege.Stamp;
                case LFPrivilege.FilterExpressions:
                    return LFSO90Lib.Privilege.FilterExpressions;
                case LFPrivilege.Tag:
                    return LFSO90Lib.Privilege.Tag;
                case LFPrivilege.CreateField:
                    return LFSO90Lib.Privilege.CreateField;
                case LFPrivilege.EntryLink:
                    return LFSO90Lib.Privilege.EntryLink;
                case LFPrivilege.RepositoryProperties:
                    return LFSO90Lib.Privilege.RepositoryProperties;
                case LFPrivilege.Certificates:
                    return LFSO90Lib.Privilege.Certificates;
                case LFPrivilege.SetEntryComment:
                    return LFSO90Lib.Privilege.SetEntryComment;
                case LFPrivilege.DeleteRevision:
                    return LFSO90Lib.Privilege.DeleteVersionRev;
                case LFPrivilege.Discussions:
                    return LFSO90Lib.Privilege.Discussions;
                case LFPrivilege.SearchTrusteeName:
                    return LFSO90Lib.Privilege.SearchTrusteeName;
                // The switch compares whole values, so only an input exactly equal to All reaches
                // this case; an OR of several privileges that equals no single member matches no
                // case and yields null.
                case LFPrivilege.All:
                    return LFSO90Lib.Privilege.Privilege_All;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A direct numeric cast with no switch: the result carries the input's underlying integer,
        /// so each LFAccessRight value, and any OR of values, becomes the Access_Right with the
        /// same number. The conversion is correct only as far as the two enums give matching rights
        /// equal numbers.
        /// </summary>
        internal static LFSO90Lib.Access_Right ToLFSO90(this LFAccessRight accessRight)
        {
            return (LFSO90Lib.Access_Right)accessRight;
        }

        /// <summary>
        /// Reverse of ParseActivityType for all thirty members; the difference is the fallback,
        /// since an unlisted LFActivityType becomes Activity_Type.Unknown here instead of throwing.
        /// </summary>
        internal static LFSO90Lib.Activity_Type ToLFSO90(this LFActivityType activityType)
        {
            switch (activityType)
            {
                case LFActivityType.AssignTag: return LFSO90Lib.Activity_Type.Assign_Tag;
                case LFActivityType.AssignTemplate: return LFSO90Lib.Activity_Type.Assign_Template;
                case LFActivityType.CopyEntry: return LFSO90Lib.Activity_Type.Copy_Doc;
                case LFActivityType.CopyPage: return LFSO90Lib.Activity_Type.Copy_Page;
                case LFActivityType.CreateAnnotation: return LFSO90Lib.Activity_Type.Create_Annotation;
                case LFActivityType.CreateEntry: return LFSO90Lib.Activity_Type.Create_Doc;
                case LFActivityType.CreatePage: return LFSO90Lib.Activity_Type.Create_Page;
                case LFActivityType.DeleteAnnotation: return LFSO90Lib.Activity_Type.Delete_Annotation;
                case LFActivityType.DeleteEntry: return LFSO90Lib.Activity_Type.Delete_Doc;
                case LFActivityType.DeletePage: return LFSO90Lib.Activity_Type.Delete_Page;
                case LFActivityType.DeleteTemplateField: return LFSO90Lib.Activity_Type.Delete_TField;
                case LFActivityType.MigrateDoc: return LFSO90Lib.Activity_Type.Migrate_Doc;
                case LFActivityType.ModifyAnnotation: return LFSO90Lib.Activity_Type.Modify_Annotation;
                case LFActivityType.ModifyDatabaseOption: return LFSO90Lib.Activity_Type.Modify_DbOption;
                case LFActivityType.ModifyTemplateField: return LFSO90Lib.Activity_Type.Modify_TField;
                case LFActivityType.MoveEntry: return LFSO90Lib.Activity_Type.Move_Doc;
                case LFActivityType.MoveAnnotation: return LFSO90Lib.Activity_Type.Move_Annotation;
                case LFActivityType.MovePage: return LFSO90Lib.Activity_Type.Move_Page;
                case LFActivityType.ReleaseEntry: return LFSO90Lib.Activity_Type.Release_Doc;
                case LFActivityType.RestoreEntry: return LFSO90Lib.Activity_Type.Restore_Doc;
                case LFActivityType.SetTemplateFieldValue: return LFSO90Lib.Activity_Type.Set_TFieldValue;
                case LFActivityType.UnassignTag: return LFSO90Lib.Activity_Type.Unassign_Tag;
                case LFActivityType.Unknown: return LFSO90Lib.Activity_Type.Unknown;
                case LFActivityType.UnsetTemplateFieldValue: return LFSO90Lib.Activity_Type.Unset_TFieldValue;
                case LFActivityType.WriteEdoc: return LFSO90Lib.Activity_Type.Write_Edoc;
                case LFActivityType.WritePage: return LFSO90Lib.Activity_Type.Write_Page;
                case LFActivityType.CreateDocumentSignature: return LFSO90Lib.Activity_Type.Create_DocSig;
                case LFActivityType.DeleteDocumentSignature: return LFSO90Lib.Activity_Type.Delete_DocSig;
                case LFActivityType.Versioning: return LFSO90Lib.Activity_Type.Activity_Type_Versioning;
                case LFActivityType.WriteAltEdoc: return LFSO90Lib.Activity_Type.Write_AltEdoc;
                default: return LFSO90Lib.Activity_Type.Unknown;
            }
        }

        /// <summary>
        /// Reverse of ParseFieldType(Field_Type) over the same ten members, throwing
        /// ArgumentException on anything else; ParseFieldType(LFFieldType) at the end of the class
        /// returns the same results as an ordinary static method.
        /// </summary>
        internal static LFSO90Lib.Field_Type ToLFSO90(this LFFieldType fieldType)
        {
            switch (fieldType)
            {
                case LFFieldType.Blob: return LFSO90Lib.Field_Type.Blob;
                case LFFieldType.Date: return LFSO90Lib.Field_Type.Date;
                case LFFieldType.DateTime: return LFSO90Lib.Field_Type.Datetime;
                case LFFieldType.List: return LFSO90Lib.Field_Type.List;
                case LFFieldType.Long: return LFSO90Lib.Field_Type.Long;
                case LFFieldType.Number: return LFSO90Lib.Field_Type.Number;
                case LFFieldType.Short: return LFSO90Lib.Field_Type.Short;
                case LFFieldType.String: return LFSO90Lib.Field_Type.String;
                case LFFieldType.Time: return LFSO90Lib.Field_Type.Time;
                case LFFieldType.Unknown: return LFSO90Lib.Field_Type.Unknown;
                default: throw new ArgumentException(nameof(fieldType));
            }
        }

        /// <summary>
        /// Three named statuses map to their Sig_Verification_ counterparts, UntrustedSignature
        /// going to the library's untrusted-certificate member, and every other status becomes
        /// Sig_Verification_Unknown, so this never throws.
        /// </summary>
        internal static LFSO90Lib.Signature_Verification_Status ToLFSO90(this SignatureVerificationStatus statusType)
        {
            switch (statusType)
            {
                case SignatureVerificationStatus.Success: return LFSO90Lib.Signature_Verification_Status.Sig_Verification_Success;
                case SignatureVerificationStatus.InvalidSignature: return LFSO90Lib.Signature_Verification_Status.Sig_Verification_Inavlid_Signature;
                case SignatureVerificationStatus.UntrustedSignature: return LFSO90Lib.Signature_Verification_Status.Sig_Verification_Untrusted_Cert_Error;
                default: return LFSO90Lib.Signature_Verification_Status.Sig_Verification_Unknown;
            }
        }
        /// <summary>
        /// A plain cast that carries the input's underlying integer into Column_Type; the declared
        /// return type is nullable, yet this body always returns a value and never null.
        /// </summary>
        internal static LFSO90Lib.Column_Type? ToLfso90(this LFColumnType columnType)
        {
            return (LFSO90Lib.Column_Type)columnType;
        }
        /// <summary>
        /// Converts an LFSO90Lib status to SignatureVerificationStatus by numeric cast rather than
        /// by the switch used in ToLFSO90(SignatureVerificationStatus); the two directions agree
        /// only where the enums give matching members the same integer, and an integer with no
        /// matching member comes through unchanged rather than as a fallback.
        /// </summary>
        internal static SignatureVerificationStatus ToWorkflow(this LFSO90Lib.Signature_Verification_Status lfso)
        {
            return (SignatureVerificationStatus)lfso;
        }

        /// <summary>
        /// Reverse of ParseAnnotationType with one extra member: LFAnnotationType.Vector has no
        /// LFSO90Lib case of its own and is sent as Unknown, so a Vector read back through
        /// ParseAnnotationType comes out as Unknown, not Vector. Any unlisted value is also sent as
        /// Unknown, so this never throws.
        /// </summary>
        internal static LFSO90Lib.Annotation_Type ToLFSO90(this LFAnnotationType annotType)
        {
            switch (annotType)
            {
                case LFAnnotationType.Attachment: return LFSO90Lib.Annotation_Type.Attachment;
                case LFAnnotationType.Bitmap: return LFSO90Lib.Annotation_Type.Bitmap;
                case LFAnnotationType.Blackout: return LFSO90Lib.Annotation_Type.Blackout;
                case LFAnnotationType.Callout: return LFSO90Lib.Annotation_Type.Callout;
                case LFAnnotationType.Highlight: return LFSO90Lib.Annotation_Type.Highlight;
                case LFAnnotationType.Line: return LFSO90Lib.Annotation_Type.Line;
                case LFAnnotationType.Rectangle: return LFSO90Lib.Annotation_Type.Rectangle;
                case LFAnnotationType.Stamp: return LFSO90Lib.Annotation_Type.Stamp;
                case LFAnnotationType.StickyNote: return LFSO90Lib.Annotation_Type.Stickynote;
                case LFAnnotationType.Strikeout: return LFSO90Lib.Annotation_Type.Strikeout;
                case LFAnnotationType.Textbox: return LFSO90Lib.Annotation_Type.Textbox;
                case LFAnnotationType.Underline: return LFSO90Lib.Annotation_Type.Underline;
                case LFAnnotationType.Unknown: return LFSO90Lib.Annotation_Type.Unknown;
                case LFAnnotationType.Vector: return LFSO90Lib.Annotation_Type.Unknown;
                case LFAnnotationType.Freehand: return LFSO90Lib.Annotation_Type.Freehand;
                case LFAnnotationType.Polygon: return LFSO90Lib.Annotation_Type.Polygon;
                default: return LFSO90Lib.Annotation_Type.Unknown;
            }
        }

        /// <summary>
        /// Gives the same result as ToLFSO90(LFFieldType), case for case, but as an ordinary static
        /// method rather than an extension. It overloads ParseFieldType(Field_Type) by parameter
        /// type, so ParseFieldType with an LFFieldType argument converts toward LFSO90Lib while the
        /// Field_Type version converts away from it.
        /// </summary>
        internal static LFSO90Lib.Field_Type ParseFieldType(LFFieldType fieldType)
        {
            switch (fieldType)
            {
                case LFFieldType.Blob: return LFSO90Lib.Field_Type.Blob;
                case LFFieldType.Date: return LFSO90Lib.Field_Type.Date;
                case LFFieldType.DateTime: return LFSO90Lib.Field_Type.Datetime;
                case LFFieldType.List: return LFSO90Lib.Field_Type.List;
                case LFFieldType.Long: return LFSO90Lib.Field_Type.Long;
                case LFFieldType.Number: return LFSO90Lib.Field_Type.Number;
                case LFFieldType.Short: return LFSO90Lib.Field_Type.Short;
                case LFFieldType.String: return LFSO90Lib.Field_Type.String;
                case LFFieldType.Time: return LFSO90Lib.Field_Type.Time;
                case LFFieldType.Unknown: return LFSO90Lib.Field_Type.Unknown;
                default: throw new ArgumentException(nameof(fieldType));
            }
        }
    }
}
