/*
 * Translates enumeration values between the LFSO82Lib COM library and this library's own
 * LF-prefixed enums, with one static method per pair of types. Most methods read values coming out
 * of LFSO82Lib and return LF values. The subscription, notification-flag, fuzzy and outgoing
 * conflict-action methods go the other way, and the folder and document conflict actions have
 * overloads in both directions. The methods share no state and need no call order. They differ on
 * a value they do not list: some throw ArgumentException, others fall back to a fixed default, and
 * ParseNotificationSubscription builds a bit mask instead of matching one case.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal static class Enum82
    {
        /// <summary>
        /// Maps each of the four LFSO82Lib lock kinds to its LF counterpart one to one; a value
        /// outside those four, such as an integer cast to the enum, throws rather than being mapped
        /// to some lock.
        /// </summary>
        internal static LFLockType ParseLockType(LFSO82Lib.Lock_Type lockType)
        {
            switch (lockType)
            {
                case LFSO82Lib.Lock_Type.Consistent_Read:
                    return LFLockType.ConsistentRead;
                case LFSO82Lib.Lock_Type.None:
                    return LFLockType.None;
                case LFSO82Lib.Lock_Type.Write:
                    return LFLockType.Write;
                case LFSO82Lib.Lock_Type.Write_With_Check:
                    return LFLockType.WriteWithCheck;
                default:
                    // The string passed here becomes the exception's message, not its ParamName;
                    // the same pattern is used by every throwing method below.
                    throw new ArgumentException("lockType");
            }
        }

        /// <summary>
        /// Document, shortcut, folder and series map one to one; any other entry type throws
        /// ArgumentException, so an unlisted kind reported by the COM layer fails here instead of
        /// being treated as one of these four.
        /// </summary>
        internal static LFEntryType ParseEntryType(LFSO82Lib.Entry_Type entryType)
        {
            switch (entryType)
            {
                case LFSO82Lib.Entry_Type.Entry_Type_Document:
                    return LFEntryType.Document;
                case LFSO82Lib.Entry_Type.Entry_Type_Shortcut:
                    return LFEntryType.Shortcut;
                case LFSO82Lib.Entry_Type.Entry_Type_Folder:
                    return LFEntryType.Folder;
                case LFSO82Lib.Entry_Type.Entry_Type_Series:
                    return LFEntryType.Series;
                default:
                    throw new ArgumentException("entryType");
            }
        }

        /// <summary>
        /// Unlike most mappings here this one never throws: an unlisted annotation type is folded
        /// into LFAnnotationType.Unknown, the same result as the explicit Annot_Unknown case.
        /// </summary>
        internal static LFAnnotationType ParseAnnotationType(LFSO82Lib.Annotation_Type annotType)
        {
            switch (annotType)
            {
                case LFSO82Lib.Annotation_Type.Annot_Attachment: return LFAnnotationType.Attachment;
                case LFSO82Lib.Annotation_Type.Annot_Bitmap: return LFAnnotationType.Bitmap;
                case LFSO82Lib.Annotation_Type.Annot_Blackout: return LFAnnotationType.Blackout;
                case LFSO82Lib.Annotation_Type.Annot_Callout: return LFAnnotationType.Callout;
                case LFSO82Lib.Annotation_Type.Annot_Freehand: return LFAnnotationType.Freehand;
                case LFSO82Lib.Annotation_Type.Annot_Highlight: return LFAnnotationType.Highlight;
                case LFSO82Lib.Annotation_Type.Annot_Line: return LFAnnotationType.Line;
                case LFSO82Lib.Annotation_Type.Annot_Polygon: return LFAnnotationType.Polygon;
                case LFSO82Lib.Annotation_Type.Annot_Rectangle: return LFAnnotationType.Rectangle;
                case LFSO82Lib.Annotation_Type.Annot_Stamp: return LFAnnotationType.Stamp;
                case LFSO82Lib.Annotation_Type.Annot_StickyNote: return LFAnnotationType.StickyNote;
                case LFSO82Lib.Annotation_Type.Annot_Strikeout: return LFAnnotationType.Strikeout;
                case LFSO82Lib.Annotation_Type.Annot_Textbox: return LFAnnotationType.Textbox;
                case LFSO82Lib.Annotation_Type.Annot_Underline: return LFAnnotationType.Underline;
                case LFSO82Lib.Annotation_Type.Annot_Unknown: return LFAnnotationType.Unknown;
                default:
                    // Debug.Assert only fires in builds with the DEBUG symbol defined, so debug
                    // runs flag the unmapped value while release builds just return Unknown.
                    Debug.Assert(false, "Annotation_Type -> LFAnnotationType: missing case");
                    return LFAnnotationType.Unknown;
            }
        }

        /// <summary>
        /// All ten scope values, including esNone and esTotal, map one to one by name; anything
        /// else throws ArgumentException.
        /// </summary>
        internal static LFEntryAceScope ParseEntryAceScope(LFSO82Lib.EntryAce_Scope entryAceScope)
        {
            switch (entryAceScope)
            {
                case LFSO82Lib.EntryAce_Scope.esDocsOnly:
                    return LFEntryAceScope.DocsOnly;
                case LFSO82Lib.EntryAce_Scope.esEntryOnly:
                    return LFEntryAceScope.EntryOnly;
                case LFSO82Lib.EntryAce_Scope.esFolders:
                    return LFEntryAceScope.Folders;
                case LFSO82Lib.EntryAce_Scope.esFoldersOnly:
                    return LFEntryAceScope.FoldersOnly;
                case LFSO82Lib.EntryAce_Scope.esImmediate:
                    return LFEntryAceScope.Immediate;
                case LFSO82Lib.EntryAce_Scope.esImmediateChildren:
                    return LFEntryAceScope.ImmediateChildren;
                case LFSO82Lib.EntryAce_Scope.esImmediateDocs:
                    return LFEntryAceScope.ImmediateDocs;
                case LFSO82Lib.EntryAce_Scope.esNone:
                    return LFEntryAceScope.None;
                case LFSO82Lib.EntryAce_Scope.esNotEntry:
                    return LFEntryAceScope.NotEntry;
                case LFSO82Lib.EntryAce_Scope.esTotal:
                    return LFEntryAceScope.Total;
                default:
                    throw new ArgumentException("entryAceScope");
            }
        }

        /// <summary>
        /// Covers the ten LFSO82Lib field types, with the date, datetime, number, string and time
        /// variants losing their _value suffix; an unlisted type throws rather than falling back to
        /// Unknown, even though an Unknown case exists.
        /// </summary>
        internal static LFFieldType ParseFieldType(LFSO82Lib.Field_Type fieldType)
        {
            switch (fieldType)
            {
                case LFSO82Lib.Field_Type.field_type_blob:
                    return LFFieldType.Blob;
                case LFSO82Lib.Field_Type.field_type_date_value:
                    return LFFieldType.Date;
                case LFSO82Lib.Field_Type.field_type_datetime_value:
                    return LFFieldType.DateTime;
                case LFSO82Lib.Field_Type.field_type_list:
                    return LFFieldType.List;
                case LFSO82Lib.Field_Type.field_type_long:
                    return LFFieldType.Long;
                case LFSO82Lib.Field_Type.field_type_number_value:
                    return LFFieldType.Number;
                case LFSO82Lib.Field_Type.field_type_short:
                    return LFFieldType.Short;
                case LFSO82Lib.Field_Type.field_type_string_value:
                    return LFFieldType.String;
                case LFSO82Lib.Field_Type.field_type_time_value:
                    return LFFieldType.Time;
                case LFSO82Lib.Field_Type.field_type_unknown:
                    return LFFieldType.Unknown;
                default:
                    throw new ArgumentException("fieldType");
            }
        }

        /// <summary>
        /// Declared with this, so it can be called as activityType.ParseActivityType() on an
        /// LFSO82Lib value as well as statically. Each listed activity maps to the LF member of the
        /// same name without its Activity prefix, and an unlisted value throws ArgumentException.
        /// </summary>
        internal static LFActivityType ParseActivityType(this LFSO82Lib.Activity_Type activityType)
        {
            switch (activityType)
            {
                case LFSO82Lib.Activity_Type.ActivityAssignTag:
                    return LFActivityType.AssignTag;
                case LFSO82Lib.Activity_Type.ActivityAssignTemplate:
                    return LFActivityType.AssignTemplate;
                case LFSO82Lib.Activity_Type.ActivityCopyEntry:
                    return LFActivityType.CopyEntry;
                case LFSO82Lib.Activity_Type.ActivityCopyPage:
                    return LFActivityType.CopyPage;
                case LFSO82Lib.Activity_Type.ActivityCreateAnnotation:
                    return LFActivityType.CreateAnnotation;
                case LFSO82Lib.Activity_Type.ActivityCreateEntry:
                    return LFActivityType.CreateEntry;
                case LFSO82Lib.Activity_Type.ActivityCreatePage:
                    return LFActivityType.CreatePage;
                case LFSO82Lib.Activity_Type.ActivityDeleteAnnotation:
                    return LFActivityType.DeleteAnnotation;
                case LFSO82Lib.Activity_Type.ActivityDeleteEntry:
                    return LFActivityType.DeleteEntry;
                case LFSO82Lib.Activity_Type.ActivityDeletePage:
                    return LFActivityType.DeletePage;
                case LFSO82Lib.Activity_Type.ActivityDeleteTemplateField:
                    return LFActivityType.DeleteTemplateField;
                case LFSO82Lib.Activity_Type.ActivityMigrateDoc:
                    return LFActivityType.MigrateDoc;
                case LFSO82Lib.Activity_Type.ActivityModifyAnnotation:
                    return LFActivityType.ModifyAnnotation;
                case LFSO82Lib.Activity_Type.ActivityModifyDatabaseOption:
                    return LFActivityType.ModifyDatabaseOption;
                case LFSO82Lib.Activity_Type.ActivityModifyTemplateField:
                    return LFActivityType.ModifyTemplateField;
                case LFSO82Lib.Activity_Type.ActivityMoveEntry:
                    return LFActivityType.MoveEntry;
                case LFSO82Lib.Activity_Type.ActivityMovePage:
                    return LFActivityType.MovePage;
                case LFSO82Lib.Activity_Type.ActivityReleaseEntry:
                    return LFActivityType.ReleaseEntry;
                case LFSO82Lib.Activity_Type.ActivityRestoreEntry:
                    return LFActivityType.RestoreEntry;
                case LFSO82Lib.Activity_Type.ActivitySetTemplateFieldValue:
                    return LFActivityType.SetTemplateFieldValue;
                case LFSO82Lib.Activity_Type.ActivityUnassignTag:
                    return LFActivityType.UnassignTag;
                case LFSO82Lib.Activity_Type.ActivityUnknown:
                    return LFActivityType.Unknown;
                case LFSO82Lib.Activity_Type.ActivityUnsetTemplateFieldValue:
                    return LFActivityType.UnsetTemplateFieldValue;
                case LFSO82Lib.Activity_Type.ActivityWriteEdoc:
                    return LFActivityType.WriteEdoc;
                case LFSO82Lib.Activity_Type.ActivityWritePage:
                    return LFActivityType.WritePage;
                case LFSO82Lib.Activity_Type.ActivityDeleteDocumentSignature:
                    return LFActivityType.DeleteDocumentSignature;
                case LFSO82Lib.Activity_Type.ActivityCreateDocumentSignature:
                    return LFActivityType.CreateDocumentSignature;
                case LFSO82Lib.Activity_Type.ActivityMoveAnnotation:
                    return LFActivityType.MoveAnnotation;
                case LFSO82Lib.Activity_Type.ActivityWriteAltEdoc:
                    return LFActivityType.WriteAltEdoc;
                default:
                    throw new ArgumentException("activityType");
            }
        }

        /// <summary>
        /// Converts a combined LF subscription mask into the LFSO82Lib mask member by member, so
        /// several events can be requested at once; for example CreateEntry | MoveEntry yields
        /// Ntfy_CreateEntry | Ntfy_MoveEntry.
        /// </summary>
        internal static LFSO82Lib.Notification_Subscription ParseNotificationSubscription(LFNotificationSubscription subscription)
        {
            // An exact match on All short-circuits to Ntfy_All and skips the loop.
            if (subscription == LFNotificationSubscription.All)
                return LFSO82Lib.Notification_Subscription.Ntfy_All;
            // Starts from an empty mask; if no member's bits are all present in the input, this
            // zero value is what gets returned.
            LFSO82Lib.Notification_Subscription ret = 0; // NotificationNone
            // Enum.GetValues visits every declared member of LFNotificationSubscription, composite
            // ones included, so the result is rebuilt from members rather than by copying raw
            // bits.
            foreach (LFNotificationSubscription value in Enum.GetValues(typeof(LFNotificationSubscription)))
            {
                // A member counts only when all of its bits are set in the input; input bits that
                // belong to no declared member are dropped, and a member with value 0 would always
                // pass this test but has no case below, so it adds nothing.
                if ((subscription & value) == value)
                {
                    switch (value)
                    {
                        case LFNotificationSubscription.CreateEntry:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_CreateEntry;
                            break;
                        case LFNotificationSubscription.DeleteEntry:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_DeleteEntry;
                            break;
                        case LFNotificationSubscription.CopyEntry:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_CopyEntry;
                            break;
                        case LFNotificationSubscription.MoveEntry:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_MoveEntry;
                            break;
                        case LFNotificationSubscription.PropDelete:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_PropDelete;
                            break;
                        case LFNotificationSubscription.PropModify:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_PropModify;
                            break;
                        case LFNotificationSubscription.DBOptionModify:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_DbOptionModify;
                            break;
                        case LFNotificationSubscription.ReleaseEntry:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_ReleaseEntry;
                            break;
                        case LFNotificationSubscription.RestoreEntry:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_RestoreEntry;
                            break;
                        // Reached only when the input holds every bit of All plus extra bits,
                        // since an input exactly equal to All already returned above.
                        case LFNotificationSubscription.All:
                            ret = ret | LFSO82Lib.Notification_Subscription.Ntfy_All;
                            break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Maps the three LF subscription scopes to their Ntfy_Subscribe counterparts; any other
        /// value throws ArgumentException.
        /// </summary>
        internal static LFSO82Lib.Subscription_Type ParseSubscriptionType(LFSubscriptionType subscriptionType)
        {
            switch (subscriptionType)
            {
                case LFSubscriptionType.All:
                    return LFSO82Lib.Subscription_Type.Ntfy_SubscribeAll;
                case LFSubscriptionType.FolderChildren:
                    return LFSO82Lib.Subscription_Type.Ntfy_SubscribeFolderChildren;
                case LFSubscriptionType.Entry:
                    return LFSO82Lib.Subscription_Type.Ntfy_SubscribeEntry;
                default:
                    throw new ArgumentException("subscriptionType");
            }
        }

        internal static LFSO82Lib.Notification_Flag ParseNotificationFlags(LFNotificationFlags flags)
        {
            // Matches the whole value against three members, so only those exact values are
            // accepted; a bitwise combination that equals none of them throws ArgumentException
            // rather than being split into parts as ParseNotificationSubscription does.
            switch (flags)
            {
                case LFNotificationFlags.Default:
                    return LFSO82Lib.Notification_Flag.NTFY_F_Default;
                case LFNotificationFlags.OtherConnectionsOnly:
                    return LFSO82Lib.Notification_Flag.NTFY_F_OtherConnectionsOny;
                case LFNotificationFlags.IndexEntriesOnly:
                    return LFSO82Lib.Notification_Flag.NTFY_F_IndexEntreisOnly;
                default:
                    throw new ArgumentException("flags");
            }
        }

        /// <summary>
        /// Never throws: None and any unlisted value both become Fuzzy_NO_MATCH, so an out-of-range
        /// setting quietly yields the no-match setting.
        /// </summary>
        internal static LFSO82Lib.Fuzzy_Type ParseFuzzyType(LFFuzzyType fuzzyType)
        {
            switch (fuzzyType)
            {
                case LFFuzzyType.Percentage:
                    return LFSO82Lib.Fuzzy_Type.Fuzzy_Threshold_Pct;
                case LFFuzzyType.LetterNumber:
                    return LFSO82Lib.Fuzzy_Type.Fuzzy_Threshold_Letter_Number;
                case LFFuzzyType.None:
                default:
                    return LFSO82Lib.Fuzzy_Type.Fuzzy_NO_MATCH;
            }
        }

        /// <summary>
        /// Domain and LDAP trustees map by name; LF and every unlisted value fall back to
        /// LFTrusteeType.LF, so this never throws.
        /// </summary>
        internal static LFTrusteeType GetTrusteeType(LFSO82Lib.Trustee_Type trustee_Type)
        {
            switch (trustee_Type)
            {
                case LFSO82Lib.Trustee_Type.DOMAIN:
                    return LFTrusteeType.Domain;
                case LFSO82Lib.Trustee_Type.LDAP:
                    return LFTrusteeType.LDAP;
                case LFSO82Lib.Trustee_Type.LF:
                default:
                    return LFTrusteeType.LF;
            }
        }

        /// <summary>
        /// Reads a folder conflict action coming from LFSO82Lib; an unlisted value is treated as
        /// NewName, the same default the reverse overload below uses.
        /// </summary>
        internal static LFFolderConflictAction ParseFolderConflictOption(LFSO82Lib.Folder_Conflict_Action value)
        {
            switch (value)
            {
                case LFSO82Lib.Folder_Conflict_Action.FolderMerge:
                    return LFFolderConflictAction.Merge;
                case LFSO82Lib.Folder_Conflict_Action.Folder_Fail:
                    return LFFolderConflictAction.Fail;
                case LFSO82Lib.Folder_Conflict_Action.Folder_NewName:
                    return LFFolderConflictAction.NewName;
                default:
                    return LFFolderConflictAction.NewName;
            }
        }

        /// <summary>
        /// Reverse of the overload above, chosen by parameter type; together they round-trip Merge,
        /// Fail and NewName, and any other LF value is sent as Folder_NewName.
        /// </summary>
        internal static LFSO82Lib.Folder_Conflict_Action ParseFolderConflictOption(LFFolderConflictAction value)
        {
            switch (value)
            {
                case LFFolderConflictAction.Merge:
                    return LFSO82Lib.Folder_Conflict_Action.FolderMerge;
                case LFFolderConflictAction.Fail:
                    return LFSO82Lib.Folder_Conflict_Action.Folder_Fail;
                case LFFolderConflictAction.NewName:
                default:
                    return LFSO82Lib.Folder_Conflict_Action.Folder_NewName;
            }
        }

        /// <summary>
        /// Maps the briefcase request kinds one to one; REQ_Wait and any unlisted request both
        /// become Wait, so an unknown request never throws.
        /// </summary>
        internal static LFBriefcaseRequestType ParseLFBriefcaseRequestType(LFSO82Lib.Briefcase_Request_Type value)
        {
            switch (value)
            {
                case LFSO82Lib.Briefcase_Request_Type.REQ_Data:
                    return LFBriefcaseRequestType.Data;
                case LFSO82Lib.Briefcase_Request_Type.REQ_Finished:
                    return LFBriefcaseRequestType.Finished;
                case LFSO82Lib.Briefcase_Request_Type.REQ_MatchTemplates:
                    return LFBriefcaseRequestType.MatchTemplates;
                case LFSO82Lib.Briefcase_Request_Type.REQ_SetPassword:
                    return LFBriefcaseRequestType.SetPassword;
                case LFSO82Lib.Briefcase_Request_Type.REQ_Seek:
                    return LFBriefcaseRequestType.Seek;
                case LFSO82Lib.Briefcase_Request_Type.REQ_TellPosition:
                    return LFBriefcaseRequestType.TellPosition;
                case LFSO82Lib.Briefcase_Request_Type.REQ_Wait:
                default:
                    return LFBriefcaseRequestType.Wait;
            }
        }

        /// <summary>
        /// SK_Current and SK_End map by name; SK_Set and any unlisted origin fall back to Set.
        /// </summary>
        internal static LFSeekOrigin ParseSeekOrigin(LFSO82Lib.Seek_Origin value)
        {
            switch (value)
            {
                case LFSO82Lib.Seek_Origin.SK_Current:
                    return LFSeekOrigin.Current;
                case LFSO82Lib.Seek_Origin.SK_End:
                    return LFSeekOrigin.End;
                case LFSO82Lib.Seek_Origin.SK_Set:
                default:
                    return LFSeekOrigin.Set;
            }
        }

        /// <summary>
        /// Fail, Overwrite and Skip map by name; Doc_Conflict_Newname and anything unlisted become
        /// NewName.
        /// </summary>
        internal static LFDocumentConflictAction ParseDocumentConflictOption(LFSO82Lib.Document_Conflict_Action value)
        {
            switch (value)
            {
                case LFSO82Lib.Document_Conflict_Action.Doc_Conflict_Fail:
                    return LFDocumentConflictAction.Fail;
                case LFSO82Lib.Document_Conflict_Action.Doc_Conflict_Overwrite:
                    return LFDocumentConflictAction.Overwrite;
                case LFSO82Lib.Document_Conflict_Action.Doc_Conflict_Skip:
                    return LFDocumentConflictAction.Skip;
                case LFSO82Lib.Document_Conflict_Action.Doc_Conflict_Newname:
                default:
                    return LFDocumentConflictAction.NewName;
            }
        }

        /// <summary>
        /// Reverse of the overload above; the two round-trip all four document conflict actions,
        /// and an unlisted LF value is sent as Doc_Conflict_Newname.
        /// </summary>
        internal static LFSO82Lib.Document_Conflict_Action ParseDocumentConflictOption(LFDocumentConflictAction value)
        {
            switch (value)
            {
                case LFDocumentConflictAction.Fail:
                    return LFSO82Lib.Document_Conflict_Action.Doc_Conflict_Fail;
                case LFDocumentConflictAction.Overwrite:
                    return LFSO82Lib.Document_Conflict_Action.Doc_Conflict_Overwrite;
                case LFDocumentConflictAction.Skip:
                    return LFSO82Lib.Document_Conflict_Action.Doc_Conflict_Skip;
                case LFDocumentConflictAction.NewName:
                default:
                    return LFSO82Lib.Document_Conflict_Action.Doc_Conflict_Newname;
            }
        }
    }
}
