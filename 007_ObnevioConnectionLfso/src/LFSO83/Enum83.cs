/*
 * Converts enumeration values between the LFSO83Lib types and the connection's own LF-prefixed
 * types, with one static switch per pair and no shared state or required call order. Most methods
 * named Parse read a library value into an LF value. ToLFSO83, ToLfso83 and
 * ParseNotificationSubscription, ParseSubscriptionType, ParseNotificationFlags and ParseFuzzyType
 * go from LF types toward the library, as do the LF-typed overloads of the conflict-option
 * parsers. Many are extension methods, so callers can write value.ToLFSO83(). Each method handles
 * unmapped input its own way: some throw ArgumentException, others fall back to a neutral member
 * or to null, and two cast numeric values straight across.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LFSO83Lib;


namespace Obnevio.Connection.Lfso.LFSO83
{
    internal static class Enum83
    {
		/// <summary>
		/// Maps a library lock to an LF lock. Any value outside the four listed members throws
		/// ArgumentException carrying the parameter name. The reverse ToLFSO83(LFLockType) instead
		/// falls back to LFSO_LOCK_NONE.
		/// </summary>
		internal static LFLockType ParseLockType(Lock_Type lockType)
		{
			switch (lockType)
			{
				case Lock_Type.LFSO_LOCK_CONSISTENT_READ: return LFLockType.ConsistentRead;
				case Lock_Type.LFSO_LOCK_NONE: return LFLockType.None;
				case Lock_Type.LFSO_LOCK_WRITE: return LFLockType.Write;
				case Lock_Type.LFSO_LOCK_WRITE_WITH_CHECK: return LFLockType.WriteWithCheck;
				default: throw new ArgumentException("lockType");
			}
		}

		/// <summary>
		/// Maps a library entry kind to LFEntryType by its raw integer, not by member names. The
		/// result therefore depends on the numeric values the library assigns to Entry_Type. Any
		/// raw value outside -2 through 1 reaches the default and throws ArgumentException.
		/// </summary>
		internal static LFEntryType ParseEntryType(this Entry_Type entryType)
        {
            // Subtracting -2 adds 2. Raw -2 becomes 0 (Document), -1 becomes 1 (Shortcut), 0
            // becomes 2 (Folder) and 1 becomes 3 (Series).
            switch ((int)entryType -(-2))
            {
                case 0: return LFEntryType.Document;
                case 1: return LFEntryType.Shortcut;
                case 2: return LFEntryType.Folder;
				case 3: return LFEntryType.Series;
				default: throw new ArgumentException("entryType");
            }
        }
		/// <summary>
		/// Each listed library annotation kind has its own LF counterpart. The explicit UNKNOWN
		/// case and the default both yield Unknown, so this conversion never throws.
		/// </summary>
		internal static LFAnnotationType ParseAnnotationType(Annotation_Type annotType)
		{
			switch (annotType)
			{
				case Annotation_Type.LFSO_ANNOTATION_TYPE_ATTACHMENT: return LFAnnotationType.Attachment;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_BITMAP: return LFAnnotationType.Bitmap;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_BLACKOUT: return LFAnnotationType.Blackout;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_CALLOUT: return LFAnnotationType.Callout;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_FREEHAND: return LFAnnotationType.Freehand;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_HIGHLIGHT: return LFAnnotationType.Highlight;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_LINE: return LFAnnotationType.Line;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_POLYGON: return LFAnnotationType.Polygon;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_RECTANGLE: return LFAnnotationType.Rectangle;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_STAMP: return LFAnnotationType.Stamp;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_STICKY_NOTE: return LFAnnotationType.StickyNote;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_STRIKEOUT: return LFAnnotationType.Strikeout;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_TEXTBOX: return LFAnnotationType.Textbox;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_UNDERLINE: return LFAnnotationType.Underline;
				case Annotation_Type.LFSO_ANNOTATION_TYPE_UNKNOWN: return LFAnnotationType.Unknown;
				// Any Annotation_Type value not named above lands here, so undefined or unlisted
				// numbers come back as Unknown instead of raising an exception.
				default: return LFAnnotationType.Unknown;
			}
		}

		/// <summary>
		/// Maps each of the ten ACE scopes one-to-one. ToLFSO83(LFEntryAceScope) is its exact
		/// inverse over the same ten members, and both throw ArgumentException for anything else.
		/// </summary>
		internal static LFEntryAceScope ParseEntryAceScope(EntryAce_Scope entryAceScope)
        {
            switch (entryAceScope)
            {
				case EntryAce_Scope.LFSO_ACE_SCOPE_DOCS_ONLY: return LFEntryAceScope.DocsOnly;
				case EntryAce_Scope.LFSO_ACE_SCOPE_ENTRY_ONLY: return LFEntryAceScope.EntryOnly;
				case EntryAce_Scope.LFSO_ACE_SCOPE_FOLDERS: return LFEntryAceScope.Folders;
				case EntryAce_Scope.LFSO_ACE_SCOPE_FOLDERS_ONLY: return LFEntryAceScope.FoldersOnly;
				case EntryAce_Scope.LFSO_ACE_SCOPE_IMMEDIATE: return LFEntryAceScope.Immediate;
				case EntryAce_Scope.LFSO_ACE_SCOPE_IMMEDIATE_CHILDREN: return LFEntryAceScope.ImmediateChildren;
				case EntryAce_Scope.LFSO_ACE_SCOPE_IMMEDIATE_DOCS: return LFEntryAceScope.ImmediateDocs;
				case EntryAce_Scope.LFSO_ACE_SCOPE_NONE: return LFEntryAceScope.None;
				case EntryAce_Scope.LFSO_ACE_SCOPE_NOT_ENTRY: return LFEntryAceScope.NotEntry;
				case EntryAce_Scope.LFSO_ACE_SCOPE_TOTAL: return LFEntryAceScope.Total;
				default: throw new ArgumentException("entryAceScope");
            }
        }

		/// <summary>
		/// Maps a library field type to an LF field type. LFSO_FIELD_TYPE_UNKNOWN is a real case
		/// here, so only values outside the ten listed members throw. ToLFSO83(LFFieldType) covers
		/// the same ten members in reverse and throws in the same way.
		/// </summary>
		internal static LFFieldType ParseFieldType(this Field_Type fieldType)
        {
            switch (fieldType)
            {
                case Field_Type.LFSO_FIELD_TYPE_BLOB: return LFFieldType.Blob;
                case Field_Type.LFSO_FIELD_TYPE_DATE: return LFFieldType.Date;
                case Field_Type.LFSO_FIELD_TYPE_DATE_TIME: return LFFieldType.DateTime;
                case Field_Type.LFSO_FIELD_TYPE_LIST: return LFFieldType.List;
                case Field_Type.LFSO_FIELD_TYPE_LONG: return LFFieldType.Long;
                case Field_Type.LFSO_FIELD_TYPE_NUMBER: return LFFieldType.Number;
                case Field_Type.LFSO_FIELD_TYPE_SHORT: return LFFieldType.Short;
                case Field_Type.LFSO_FIELD_TYPE_STRING: return LFFieldType.String;
                case Field_Type.LFSO_FIELD_TYPE_TIME: return LFFieldType.Time;
				case Field_Type.LFSO_FIELD_TYPE_UNKNOWN: return LFFieldType.Unknown;
                default: throw new ArgumentException("fieldType");
            }
        }

        /// <summary>
        /// Converts an activity reported by the library. Unlisted values throw here, whereas
        /// ToLFSO83(LFActivityType) sends unlisted LF values to LFSO_ACTIVITY_TYPE_UNKNOWN.
        /// </summary>
        internal static LFActivityType ParseActivityType(this Activity_Type activityType)
        {
            switch (activityType)
            {
                case Activity_Type.LFSO_ACTIVITY_TYPE_ASSIGN_TAG: return LFActivityType.AssignTag;
                case Activity_Type.LFSO_ACTIVITY_TYPE_ASSIGN_TEMPLATE: return LFActivityType.AssignTemplate;
                case Activity_Type.LFSO_ACTIVITY_TYPE_COPY_ENTRY: return LFActivityType.CopyEntry;
                case Activity_Type.LFSO_ACTIVITY_TYPE_COPY_PAGE: return LFActivityType.CopyPage;
                case Activity_Type.LFSO_ACTIVITY_TYPE_CREATE_ANNOTATION: return LFActivityType.CreateAnnotation;
                case Activity_Type.LFSO_ACTIVITY_TYPE_CREATE_ENTRY: return LFActivityType.CreateEntry;
                case Activity_Type.LFSO_ACTIVITY_TYPE_CREATE_PAGE: return LFActivityType.CreatePage;
                case Activity_Type.LFSO_ACTIVITY_TYPE_DELETE_ANNOTATION: return LFActivityType.DeleteAnnotation;
                case Activity_Type.LFSO_ACTIVITY_TYPE_DELETE_ENTRY: return LFActivityType.DeleteEntry;
                case Activity_Type.LFSO_ACTIVITY_TYPE_DELETE_PAGE: return LFActivityType.DeletePage;
                case Activity_Type.LFSO_ACTIVITY_TYPE_DELETE_TEMPLATE_FIELD: return LFActivityType.DeleteTemplateField;
                case Activity_Type.LFSO_ACTIVITY_TYPE_MIGRATE_DOC: return LFActivityType.MigrateDoc;
                case Activity_Type.LFSO_ACTIVITY_TYPE_MODIFY_ANNOTATION: return LFActivityType.ModifyAnnotation;
                case Activity_Type.LFSO_ACTIVITY_TYPE_MODIFY_DATABASE_OPTION: return LFActivityType.ModifyDatabaseOption;
                case Activity_Type.LFSO_ACTIVITY_TYPE_MODIFY_TEMPLATE_FIELD: return LFActivityType.ModifyTemplateField;
                case Activity_Type.LFSO_ACTIVITY_TYPE_MOVE_ENTRY: return LFActivityType.MoveEntry;
                case Activity_Type.LFSO_ACTIVITY_TYPE_MOVE_PAGE: return LFActivityType.MovePage;
				case Activity_Type.LFSO_ACTIVITY_TYPE_RELEASE_ENTRY: return LFActivityType.ReleaseEntry;
				case Activity_Type.LFSO_ACTIVITY_TYPE_RESTORE_ENTRY: return LFActivityType.RestoreEntry;
				case Activity_Type.LFSO_ACTIVITY_TYPE_SET_TEMPLATE_FIELD_VALUE: return LFActivityType.SetTemplateFieldValue;
                case Activity_Type.LFSO_ACTIVITY_TYPE_UNASSIGN_TAG: return LFActivityType.UnassignTag;
                case Activity_Type.LFSO_ACTIVITY_TYPE_UNKNOWN: return LFActivityType.Unknown;
                case Activity_Type.LFSO_ACTIVITY_TYPE_UNSET_TEMPLATE_FIELD_VALUE: return LFActivityType.UnsetTemplateFieldValue;
                // The signing names differ between the two enums: SIGN_EDOC becomes
                // CreateDocumentSignature and UNSIGN_EDOC becomes DeleteDocumentSignature. The
                // reverse mapping pairs them the same way.
                case Activity_Type.LFSO_ACTIVITY_TYPE_SIGN_EDOC: return LFActivityType.CreateDocumentSignature;
                case Activity_Type.LFSO_ACTIVITY_TYPE_UNSIGN_EDOC: return LFActivityType.DeleteDocumentSignature;
				case Activity_Type.LFSO_ACTIVITY_TYPE_WRITE_EDOC: return LFActivityType.WriteEdoc;
				case Activity_Type.LFSO_ACTIVITY_TYPE_WRITE_PAGE: return LFActivityType.WritePage;
				case Activity_Type.LFSO_ACTIVITY_TYPE_MOVE_ANNOTATION: return LFActivityType.MoveAnnotation;
				case Activity_Type.LFSO_ACTIVITY_TYPE_WRITE_ALT_EDOC: return LFActivityType.WriteAltEdoc;
				case Activity_Type.LFSO_ACTIVITY_TYPE_VERSIONING: return LFActivityType.Versioning;
                default: throw new ArgumentException("activityType");
            }
        }

        /// <summary>
        /// Builds the library flag set member by member instead of casting. The result therefore
        /// does not rely on the two enums sharing numeric values.
        /// </summary>
        internal static Notification_Subscription ParseNotificationSubscription(this LFNotificationSubscription subscription)
        {
            // All is returned directly as LFSO_NOTIFY_ALL, skipping the loop.
            if (subscription == LFNotificationSubscription.All)
            {
                return Notification_Subscription.LFSO_NOTIFY_ALL;
            }

            // Starts from an empty library flag set. If no listed member is contained in the
            // input, this zero value is returned as is.
            Notification_Subscription lfSubscription = 0x0000;

            // Enum.GetValues yields every declared member of LFNotificationSubscription, including
            // any combined or zero-valued ones.
            foreach (LFNotificationSubscription type in Enum.GetValues(typeof(LFNotificationSubscription)))
            {
                // A member matches when all of its bits are set in the input, not only on
                // equality. For CreateEntry | MoveEntry, both members match and the result is
                // LFSO_NOTIFY_CREATE_ENTRY | LFSO_NOTIFY_MOVE_ENTRY. A zero-valued member matches
                // every input but, unless it is listed below, falls to the default and adds
                // nothing.
                if ((subscription & type) == type)
                {
                    switch (type)
                    {
                        case LFNotificationSubscription.CreateEntry: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_CREATE_ENTRY; break;
                        case LFNotificationSubscription.DeleteEntry: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_DELETE_ENTRY; break;
                        case LFNotificationSubscription.CopyEntry: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_COPY_ENTRY; break;
                        case LFNotificationSubscription.MoveEntry: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_MOVE_ENTRY; break;
                        case LFNotificationSubscription.PropDelete: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_PROP_DELETE; break;
                        case LFNotificationSubscription.PropModify: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_PROP_MODIFY; break;
                        case LFNotificationSubscription.DBOptionModify: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_OPTION_MODIFY; break;
                        case LFNotificationSubscription.ReleaseEntry: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_RELEASE_ENTRY; break;
                        case LFNotificationSubscription.RestoreEntry: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_RESTORE_ENTRY; break;
                        // This case runs only when the input contains every bit of All yet is not
                        // equal to it, because the exact value was already returned above.
                        case LFNotificationSubscription.All: lfSubscription |= LFSO83Lib.Notification_Subscription.LFSO_NOTIFY_ALL; break;
                        // Members without a library counterpart still match the containment test
                        // but contribute no bits.
                        default: break;
                    }
                }
            }

            return lfSubscription;
        }

        /// <summary>
        /// Maps the three LF subscription scopes by exact value to library subscription types.
        /// Anything else throws ArgumentException.
        /// </summary>
        internal static Subscription_Type ParseSubscriptionType(this LFSubscriptionType subscriptionType)
        {
            switch (subscriptionType)
            {
                case LFSubscriptionType.All: return Subscription_Type.LFSO_SUBSCRIBE_ALL_ENTRIES;
                case LFSubscriptionType.FolderChildren: return Subscription_Type.LFSO_SUBSCRIBE_FOLDER_CHILDREN;
                case LFSubscriptionType.Entry: return Subscription_Type.LFSO_SUBSCRIBE_ENTRY;
                default: throw new ArgumentException("subscriptionType");
            }
        }

        /// <summary>
        /// Compares the whole value against single members, so only Default, OtherConnectionsOnly
        /// or IndexEntriesOnly on its own is accepted. Any value equal to none of them, such as two
        /// of them combined when their bits differ, throws ArgumentException.
        /// </summary>
        internal static Notification_Flag ParseNotificationFlags(this LFNotificationFlags flags)
        {
            switch (flags)
            {
                case LFNotificationFlags.Default: return Notification_Flag.LFSO_FLAG_NONE;
                case LFNotificationFlags.OtherConnectionsOnly: return Notification_Flag.LFSO_FLAG_OTHER_USERS_IN_SAME_CONN;
                case LFNotificationFlags.IndexEntriesOnly: return Notification_Flag.LFSO_FLAG_INDEX_ENTRIES;
                default: throw new ArgumentException("flags");
            }
        }

        /// <summary>
        /// Maps an LF fuzzy type to the library fuzzy type. None and any unlisted value both become
        /// LFSO_FUZZY_TYPE_NONE, so this never throws.
        /// </summary>
        internal static Fuzzy_Type ParseFuzzyType(LFFuzzyType fuzzyType)
        {
			switch (fuzzyType)
			{
				case LFFuzzyType.Percentage: return LFSO83Lib.Fuzzy_Type.LFSO_FUZZY_TYPE_PERCENTAGE;
				case LFFuzzyType.LetterNumber: return LFSO83Lib.Fuzzy_Type.LFSO_FUZZY_TYPE_LETTER_NUM_RATIO;
				case LFFuzzyType.None: 
				default: return LFSO83Lib.Fuzzy_Type.LFSO_FUZZY_TYPE_NONE;
			}
        }

		/// <summary>
		/// Maps a library trustee kind to an LF trustee kind. LFSO_TRUSTEE_LF and anything unlisted
		/// both yield LF.
		/// </summary>
		internal static LFTrusteeType GetTrusteeType(Trustee_Type trustee_Type)
		{
			switch(trustee_Type)
			{
				case Trustee_Type.LFSO_TRUSTEE_DOMAIN: return LFTrusteeType.Domain;
				case Trustee_Type.LFSO_TRUSTEE_LDAP: return LFTrusteeType.LDAP;
				case Trustee_Type.LFSO_TRUSTEE_LF: 
				default:
					return LFTrusteeType.LF;
			}
		}

		/// <summary>
		/// Maps a library folder conflict action to an LF action. This overload and the next share
		/// a name and differ only by parameter type, so the argument's type decides the direction.
		/// Both fall back to NewName, so an unknown value on either side becomes a rename.
		/// </summary>
		internal static LFFolderConflictAction ParseFolderConflictOption(Folder_Conflict_Action value)
		{
			switch (value)
			{
				case Folder_Conflict_Action.LFSO_FLDR_CONF_ACT_MERGE: return LFFolderConflictAction.Merge;
				case Folder_Conflict_Action.LFSO_FLDR_CONF_ACT_FAIL: return LFFolderConflictAction.Fail;
				case Folder_Conflict_Action.LFSO_FLDR_CONF_ACT_NEW_NAME:
				default:
					return LFFolderConflictAction.NewName;
			}
		}

		/// <summary>
		/// Maps an LF folder conflict action to the library. Merge and Fail pass through; every
		/// other value, NewName included, becomes LFSO_FLDR_CONF_ACT_NEW_NAME.
		/// </summary>
		internal static Folder_Conflict_Action ParseFolderConflictOption(LFFolderConflictAction value)
		{
			switch (value)
			{
				case LFFolderConflictAction.Merge: return Folder_Conflict_Action.LFSO_FLDR_CONF_ACT_MERGE;
				case LFFolderConflictAction.Fail: return Folder_Conflict_Action.LFSO_FLDR_CONF_ACT_FAIL;
				case LFFolderConflictAction.NewName:
				default:
					return Folder_Conflict_Action.LFSO_FLDR_CONF_ACT_NEW_NAME;
			}
		}

		/// <summary>
		/// Maps a library briefcase request to an LF request. WAIT and any unlisted value share the
		/// Wait fallback, so an unrecognized request is never rejected here.
		/// </summary>
		internal static LFBriefcaseRequestType ParseLFBriefcaseRequestType(Briefcase_Request_Type value)
		{
			switch (value)
			{
				case Briefcase_Request_Type.LFSO_BRCASE_REQ_DATA: return LFBriefcaseRequestType.Data;
				case Briefcase_Request_Type.LFSO_BRCASE_REQ_FINISHED: return LFBriefcaseRequestType.Finished;
				case Briefcase_Request_Type.LFSO_BRCASE_REQ_MATCH_TEMPLATES: return LFBriefcaseRequestType.MatchTemplates;
				case Briefcase_Request_Type.LFSO_BRCASE_REQ_SET_PASSWORD: return LFBriefcaseRequestType.SetPassword;
				case Briefcase_Request_Type.LFSO_BRCASE_REQ_SEEK: return LFBriefcaseRequestType.Seek;
				case Briefcase_Request_Type.LFSO_BRCASE_REQ_TELL_POSITION: return LFBriefcaseRequestType.TellPosition;
				case Briefcase_Request_Type.LFSO_BRCASE_REQ_WAIT:
				default:
					return LFBriefcaseRequestType.Wait;
			}
		}

		/// <summary>
		/// Maps a library seek origin to an LF origin. SET and any unlisted value map to Set, so an
		/// unknown origin never causes an exception.
		/// </summary>
		internal static LFSeekOrigin ParseSeekOrigin(Seek_Origin value)
		{
			switch (value)
			{
				case Seek_Origin.LFSO_SEEK_CUR: return LFSeekOrigin.Current;
				case Seek_Origin.LFSO_SEEK_END: return LFSeekOrigin.End;
				case Seek_Origin.LFSO_SEEK_SET:
				default:
					return LFSeekOrigin.Set;
			}
		}

		/// <summary>
		/// Maps a library document conflict action to an LF action, paired with the overload below
		/// by parameter type. Both directions default to NewName for values they don't list.
		/// </summary>
		internal static LFDocumentConflictAction ParseDocumentConflictOption(Document_Conflict_Action value)
		{
			switch (value)
			{
				case Document_Conflict_Action.LFSO_DOC_CONFLICT_FAIL: return LFDocumentConflictAction.Fail;
				case Document_Conflict_Action.LFSO_DOC_CONFLICT_OVERWRITE: return LFDocumentConflictAction.Overwrite;
				case Document_Conflict_Action.LFSO_DOC_CONFLICT_SKIP: return LFDocumentConflictAction.Skip;
				case Document_Conflict_Action.LFSO_DOC_CONFLICT_NEW_NAME:
				default:
					return LFDocumentConflictAction.NewName;
			}
		}

		/// <summary>
		/// Maps an LF document conflict action to the library. Fail, Overwrite and Skip pass
		/// through; NewName and anything unlisted become LFSO_DOC_CONFLICT_NEW_NAME.
		/// </summary>
		internal static Document_Conflict_Action ParseDocumentConflictOption(LFDocumentConflictAction value)
		{
			switch (value)
			{
				case LFDocumentConflictAction.Fail: return Document_Conflict_Action.LFSO_DOC_CONFLICT_FAIL;
				case LFDocumentConflictAction.Overwrite: return Document_Conflict_Action.LFSO_DOC_CONFLICT_OVERWRITE;
				case LFDocumentConflictAction.Skip: return Document_Conflict_Action.LFSO_DOC_CONFLICT_SKIP;
				case LFDocumentConflictAction.NewName:
				default:
					return Document_Conflict_Action.LFSO_DOC_CONFLICT_NEW_NAME;
			}
		}

		/// <summary>
		/// Maps a library entry filter to an LF filter. Unlisted values widen to All instead of
		/// throwing. Together with ToLFSO83(LFEntryFilter) below, each of the eight listed members
		/// round-trips to itself.
		/// </summary>
		internal static LFEntryFilter Parse(this Entry_Filter value)
		{
			switch (value)
			{
				case Entry_Filter.LFSO_FILTER_ALL: return LFEntryFilter.All;
				case Entry_Filter.LFSO_FILTER_ALL_SHORTCUTS: return LFEntryFilter.AllShortcuts;
				case Entry_Filter.LFSO_FILTER_DOCS: return LFEntryFilter.Documents;
				case Entry_Filter.LFSO_FILTER_DOC_SHORTCUTS: return LFEntryFilter.DocumentShortcuts;
				case Entry_Filter.LFSO_FILTER_FOLDERS: return LFEntryFilter.Folders;
				case Entry_Filter.LFSO_FILTER_FOLDER_SHORTCUTS: return LFEntryFilter.FolderShortcuts;
				case Entry_Filter.LFSO_FILTER_NOT_DOCS: return LFEntryFilter.NotDocuments;
				case Entry_Filter.LFSO_FILTER_NOT_FOLDERS: return LFEntryFilter.NotFolders;
				default: return LFEntryFilter.All;
			}
		}

		/// <summary>
		/// Inverse of Parse(Entry_Filter). Its default likewise sends unlisted LF values to
		/// LFSO_FILTER_ALL.
		/// </summary>
		internal static Entry_Filter ToLFSO83(this LFEntryFilter value)
		{
			switch (value)
			{
				case LFEntryFilter.All: return Entry_Filter.LFSO_FILTER_ALL;
				case LFEntryFilter.Documents: return Entry_Filter.LFSO_FILTER_DOCS;
				case LFEntryFilter.Folders: return Entry_Filter.LFSO_FILTER_FOLDERS;
				case LFEntryFilter.DocumentShortcuts: return Entry_Filter.LFSO_FILTER_DOC_SHORTCUTS;
				case LFEntryFilter.FolderShortcuts: return Entry_Filter.LFSO_FILTER_FOLDER_SHORTCUTS;
				case LFEntryFilter.NotDocuments: return Entry_Filter.LFSO_FILTER_NOT_DOCS;
				case LFEntryFilter.NotFolders: return Entry_Filter.LFSO_FILTER_NOT_FOLDERS;
				case LFEntryFilter.AllShortcuts: return Entry_Filter.LFSO_FILTER_ALL_SHORTCUTS;
				default: return Entry_Filter.LFSO_FILTER_ALL;
			}
		}

		/// <summary>
		/// Maps an LF lock to a library lock. An unlisted value becomes LFSO_LOCK_NONE, whereas
		/// ParseLockType throws in the opposite direction.
		/// </summary>
		internal static Lock_Type ToLFSO83(this LFLockType lockType)
		{

			switch (lockType)
			{
				case LFLockType.ConsistentRead : return Lock_Type.LFSO_LOCK_CONSISTENT_READ;
				case LFLockType.None : return Lock_Type.LFSO_LOCK_NONE;
				case LFLockType.Write : return Lock_Type.LFSO_LOCK_WRITE;
				case LFLockType.WriteWithCheck : return Lock_Type.LFSO_LOCK_WRITE_WITH_CHECK;
				default: return Lock_Type.LFSO_LOCK_NONE;
			}
		}

		/// <summary>
		/// Inverse of ParseEntryAceScope over the same ten members. The default throws
		/// ArgumentException carrying "scope".
		/// </summary>
		internal static EntryAce_Scope ToLFSO83(this LFEntryAceScope scope)
		{
			switch (scope)
			{
				case LFEntryAceScope.DocsOnly: return EntryAce_Scope.LFSO_ACE_SCOPE_DOCS_ONLY;
				case LFEntryAceScope.EntryOnly: return EntryAce_Scope.LFSO_ACE_SCOPE_ENTRY_ONLY;
				case LFEntryAceScope.Folders: return EntryAce_Scope.LFSO_ACE_SCOPE_FOLDERS;
				case LFEntryAceScope.FoldersOnly: return EntryAce_Scope.LFSO_ACE_SCOPE_FOLDERS_ONLY;
				case LFEntryAceScope.Immediate: return EntryAce_Scope.LFSO_ACE_SCOPE_IMMEDIATE;
				case LFEntryAceScope.ImmediateChildren: return EntryAce_Scope.LFSO_ACE_SCOPE_IMMEDIATE_CHILDREN;
				case LFEntryAceScope.ImmediateDocs: return EntryAce_Scope.LFSO_ACE_SCOPE_IMMEDIATE_DOCS;
				case LFEntryAceScope.None: return EntryAce_Scope.LFSO_ACE_SCOPE_NONE;
				case LFEntryAceScope.NotEntry: return EntryAce_Scope.LFSO_ACE_SCOPE_NOT_ENTRY;						
				case LFEntryAceScope.Total: return EntryAce_Scope.LFSO_ACE_SCOPE_TOTAL;						
				default: throw new ArgumentException("scope");
			}
		}

		/// <summary>
		/// Returns a nullable so that "no privilege" can be expressed. None and any unlisted value
		/// yield null, which callers must check before passing the result on. All maps to
		/// LFSO_PRIVILEGE_ALL, and every other case is one named privilege. Because the switch
		/// compares the whole value, any value that is not exactly one listed member comes back
		/// null.
		/// </summary>
		internal static Privilege? ToLFSO83(this LFPrivilege privilege)
		{
			switch (privilege)
			{
				case LFPrivilege.None: return null;
				case LFPrivilege.Trustee: return Privilege.LFSO_PRIVILEGE_CONFIGURE_TRUSTEES;
				case LFPrivilege.Volume: return Privilege.LFSO_PRIVILEGE_CONFIGURE_VOLUMES;
				case LFPrivilege.Property: return Privilege.LFSO_PRIVILEGE_CONFIGURE_PROPS;
				case LFPrivilege.EntryAccess: return Privilege.LFSO_PRIVILEGE_ENTRY_ACCESS;
				case LFPrivilege.ReadAccess: return Privilege.LFSO_PRIVILEGE_READ_ACCESS;
				case LFPrivilege.RecordManager: return Privilege.LFSO_PRIVILEGE_RECORD_MANAGER;
				case LFPrivilege.Connection: return Privilege.LFSO_PRIVILEGE_CONFIGURE_CONNS;
				case LFPrivilege.ViewAudit: return Privilege.LFSO_PRIVILEGE_VIEW_AUDIT;
				case LFPrivilege.BypassPropertyPasswords: return Privilege.LFSO_PRIVILEGE_BYPASS_PROP_PASSWS;
				case LFPrivilege.ConfigureAudit: return Privilege.LFSO_PRIVILEGE_CONFIGURE_AUDIT;
				case LFPrivilege.ConfigureSettings: return Privilege.LFSO_PRIVILEGE_CONFIGURE_SETTINGS;
				case LFPrivilege.ConfigureSearch: return Privilege.LFSO_PRIVILEGE_CONFIGURE_SEARCH;
				case LFPrivilege.SetPrivileges: return Privilege.LFSO_PRIVILEGE_SET_PRIVILEGES;
				case LFPrivilege.ViewActivityLog: return Privilege.LFSO_PRIVILEGE_VIEW_ACTIVITY_LOG;
				case LFPrivilege.PurgeEntries: return Privilege.LFSO_PRIVILEGE_PURGE_ENTRIES;
				case LFPrivilege.BypassFilters: return Privilege.LFSO_PRIVILEGE_BYPASS_FILTERS;
				case LFPrivilege.ExternalTable: return Privilege.LFSO_PRIVILEGE_EXTERN_TABLE;
				case LFPrivilege.BypassBrowse: return Privilege.LFSO_PRIVILEGE_BYPASS_BROWSE;
				case LFPrivilege.SeeAllUserAreas: return Privilege.LFSO_PRIVILEGE_ALL_USER_AREAS;
				case LFPrivilege.ModifyAllUserAreas: return Privilege.LFSO_PRIVILEGE_MOD_ALL_USER_AREAS;
				case LFPrivilege.Stamp: return Privilege.LFSO_PRIVILEGE_CONFIGURE_STAMP;
				case LFPrivilege.FilterExpressions: return Privilege.LFSO_PRIVILEGE_CONFIGURE_FILT_EXPRS;
				case LFPrivilege.Tag: return Privilege.LFSO_PRIVILEGE_CONFIGURE_TAG;
				case LFPrivilege.CreateField: return Privilege.LFSO_PRIVILEGE_CREATE_FIELDS;
				case LFPrivilege.EntryLink: return Privilege.LFSO_PRIVILEGE_CONFIGURE_ENTRY_LINK;
				case LFPrivilege.RepositoryProperties:return Privilege.LFSO_PRIVILEGE_CONFIGURE_REP_PROPS;
				case LFPrivilege.Certificates:return Privilege.LFSO_PRIVILEGE_CONFIGURE_CERTIFICATES;
				case LFPrivilege.SetEntryComment:return Privilege.LFSO_PRIVILEGE_CONFIGURE_SET_ENTRY_COMMENT;
				case LFPrivilege.DeleteRevision:return Privilege.LFSO_PRIVILEGE_CONFIGURE_DELETE_REVISION;
				case LFPrivilege.Discussions:return Privilege.LFSO_PRIVILEGE_CONFIGURE_DISCUSSIONS;
				case LFPrivilege.All: return Privilege.LFSO_PRIVILEGE_ALL;
				default: return null;
			}
		}

		/// <summary>
		/// Casts through int with no switch, so the mapping is correct only where both enums hold
		/// the same number for each right. Any bit pattern, defined or not, passes through
		/// unchanged and unchecked.
		/// </summary>
		internal static Access_Right ToLFSO83(this LFAccessRight accessRight)
		{
            return (Access_Right)(int)accessRight;
		}

		/// <summary>
		/// Maps an LF activity to a library activity. Unlisted values fall back to
		/// LFSO_ACTIVITY_TYPE_UNKNOWN, unlike ParseActivityType, which throws.
		/// </summary>
		internal static Activity_Type ToLFSO83(this LFActivityType activityType)
		{
			switch (activityType)
			{
				case LFActivityType.AssignTag: return Activity_Type.LFSO_ACTIVITY_TYPE_ASSIGN_TAG;
				case LFActivityType.AssignTemplate: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_ASSIGN_TEMPLATE;
				case LFActivityType.CopyEntry: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_COPY_ENTRY;
				case LFActivityType.CopyPage: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_COPY_PAGE;
				case LFActivityType.CreateAnnotation: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_CREATE_ANNOTATION;
				case LFActivityType.CreateEntry: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_CREATE_ENTRY;
				case LFActivityType.CreatePage: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_CREATE_PAGE;
				case LFActivityType.DeleteAnnotation: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_DELETE_ANNOTATION;
				case LFActivityType.DeleteEntry: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_DELETE_ENTRY;
				case LFActivityType.DeletePage: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_DELETE_PAGE;
				case LFActivityType.DeleteTemplateField: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_DELETE_TEMPLATE_FIELD;
				case LFActivityType.MigrateDoc: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_MIGRATE_DOC;
				case LFActivityType.ModifyAnnotation: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_MODIFY_ANNOTATION;
				case LFActivityType.ModifyDatabaseOption: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_MODIFY_DATABASE_OPTION;
				case LFActivityType.ModifyTemplateField: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_MODIFY_TEMPLATE_FIELD;
				case LFActivityType.MoveEntry: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_MOVE_ENTRY;
                case LFActivityType.MoveAnnotation: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_MOVE_ANNOTATION;
				case LFActivityType.MovePage: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_MOVE_PAGE;
				case LFActivityType.ReleaseEntry: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_RELEASE_ENTRY;
				case LFActivityType.RestoreEntry: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_RESTORE_ENTRY;
				case LFActivityType.SetTemplateFieldValue: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_SET_TEMPLATE_FIELD_VALUE;
				case LFActivityType.UnassignTag: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_UNASSIGN_TAG;
				case LFActivityType.Unknown: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_UNKNOWN;
				case LFActivityType.UnsetTemplateFieldValue: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_UNSET_TEMPLATE_FIELD_VALUE;
				case LFActivityType.CreateDocumentSignature: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_SIGN_EDOC;
				case LFActivityType.DeleteDocumentSignature: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_UNSIGN_EDOC;
                case LFActivityType.WriteEdoc: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_WRITE_EDOC;
				case LFActivityType.WritePage: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_WRITE_PAGE;
                case LFActivityType.Versioning: return Activity_Type.LFSO_ACTIVITY_TYPE_VERSIONING;
				case LFActivityType.WriteAltEdoc: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_WRITE_ALT_EDOC;
				default: return LFSO83Lib.Activity_Type.LFSO_ACTIVITY_TYPE_UNKNOWN;
			}
		}

		/// <summary>
		/// Maps an LF field type to the library type. It covers the same ten members as
		/// ParseFieldType and throws ArgumentException for any other value.
		/// </summary>
		internal static Field_Type ToLFSO83(this LFFieldType fieldType)
		{
			switch(fieldType)
			{
				case LFFieldType.Blob: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_BLOB;
				case LFFieldType.Date: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_DATE;
				case LFFieldType.DateTime: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_DATE_TIME;
				case LFFieldType.List: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_LIST;
				case LFFieldType.Long: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_LONG;
				case LFFieldType.Number: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_NUMBER;
				case LFFieldType.Short: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_SHORT;
				case LFFieldType.String: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_STRING;
				case LFFieldType.Time: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_TIME;
				case LFFieldType.Unknown: return LFSO83Lib.Field_Type.LFSO_FIELD_TYPE_UNKNOWN;
				default: throw new ArgumentException("fieldType");

			}
		}

        /// <summary>
        /// Maps an LF signature status to the library status. Success, InvalidSignature and
        /// UntrustedSignature map directly; anything else, including Unknown, becomes
        /// LFSO_SIGNATURE_VALID_STATUS_UNKNOWN.
        /// </summary>
        internal static Signature_Verification_Status ToLFSO83(this SignatureVerificationStatus statusType)
        {
            switch (statusType)
            {
                case SignatureVerificationStatus.Success: return Signature_Verification_Status.LFSO_SIGNATURE_VALID;
                case SignatureVerificationStatus.InvalidSignature: return Signature_Verification_Status.LFSO_SIGNATURE_INVALID_SIGNATURE;
                case SignatureVerificationStatus.UntrustedSignature: return Signature_Verification_Status.LFSO_SIGNATURE_UNTRUSTED;
                default: return Signature_Verification_Status.LFSO_SIGNATURE_VALID_STATUS_UNKNOWN;
            }

        }

		// Assume that the input is the same object for Column_Type and LFColumnType
		internal static Column_Type? ToLfso83(this LFColumnType columnType)
		{
			// A plain numeric cast that checks no member, so an undefined number passes through
			// unchanged. The nullable result always carries a value and is never null.
			return (Column_Type)columnType;
		}

        /// <summary>
        /// Inverse of the signature mapping above. LFSO_SIGNATURE_VALID_STATUS_UNKNOWN and any
        /// unlisted status become Unknown. Combined with the method above, Success,
        /// InvalidSignature, UntrustedSignature and Unknown each round-trip to themselves.
        /// </summary>
        internal static SignatureVerificationStatus ToWorkflow(this Signature_Verification_Status lfso)
        {
            switch (lfso)
            {
                case Signature_Verification_Status.LFSO_SIGNATURE_VALID: return SignatureVerificationStatus.Success;
                case Signature_Verification_Status.LFSO_SIGNATURE_INVALID_SIGNATURE: return SignatureVerificationStatus.InvalidSignature;
                case Signature_Verification_Status.LFSO_SIGNATURE_UNTRUSTED: return SignatureVerificationStatus.UntrustedSignature;
                default: return SignatureVerificationStatus.Unknown;
            }
        }

		/// <summary>
		/// Maps an LF annotation kind to the library kind. Unlisted values become
		/// LFSO_ANNOTATION_TYPE_UNKNOWN instead of throwing.
		/// </summary>
		internal static Annotation_Type ToLFSO83(this LFAnnotationType annotType)
		{
			switch (annotType)
			{
				case LFAnnotationType.Attachment: return Annotation_Type.LFSO_ANNOTATION_TYPE_ATTACHMENT;
				case LFAnnotationType.Bitmap: return Annotation_Type.LFSO_ANNOTATION_TYPE_BITMAP;
				case LFAnnotationType.Blackout: return Annotation_Type.LFSO_ANNOTATION_TYPE_BLACKOUT;
				case LFAnnotationType.Callout: return Annotation_Type.LFSO_ANNOTATION_TYPE_CALLOUT;
				case LFAnnotationType.Highlight: return Annotation_Type.LFSO_ANNOTATION_TYPE_HIGHLIGHT;
				case LFAnnotationType.Line: return Annotation_Type.LFSO_ANNOTATION_TYPE_LINE;
				case LFAnnotationType.Rectangle: return Annotation_Type.LFSO_ANNOTATION_TYPE_RECTANGLE;
				case LFAnnotationType.Stamp: return Annotation_Type.LFSO_ANNOTATION_TYPE_STAMP;
				case LFAnnotationType.StickyNote: return Annotation_Type.LFSO_ANNOTATION_TYPE_STICKY_NOTE;
				case LFAnnotationType.Strikeout: return Annotation_Type.LFSO_ANNOTATION_TYPE_STRIKEOUT;
				case LFAnnotationType.Textbox: return Annotation_Type.LFSO_ANNOTATION_TYPE_TEXTBOX;
				case LFAnnotationType.Underline: return Annotation_Type.LFSO_ANNOTATION_TYPE_UNDERLINE;
				case LFAnnotationType.Unknown: return Annotation_Type.LFSO_ANNOTATION_TYPE_UNKNOWN;
				// Vector has no library counterpart and is sent to UNKNOWN. Reading it back
				// through ParseAnnotationType therefore returns Unknown, not Vector.
				case LFAnnotationType.Vector: return Annotation_Type.LFSO_ANNOTATION_TYPE_UNKNOWN;
				case LFAnnotationType.Freehand: return Annotation_Type.LFSO_ANNOTATION_TYPE_FREEHAND;
				case LFAnnotationType.Polygon: return Annotation_Type.LFSO_ANNOTATION_TYPE_POLYGON;

				default: return Annotation_Type.LFSO_ANNOTATION_TYPE_UNKNOWN;
			}
		}
    }
}
