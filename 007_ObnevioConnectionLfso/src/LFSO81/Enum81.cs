/*
 * Translates between the LFSO81 library's enumerations and the connection layer's own LF*
 * enumerations, one static method per enumeration and direction, each testing the input against
 * named members in an if/else chain. Most methods map LFSO81 values to wrapper values;
 * ParseNotificationSubscription, ParseSubscriptionType, ParseNotificationFlags, ParseFuzzyType and
 * one overload each of ParseFolderConflictOption and ParseDocumentConflictOption map the other
 * way. The methods differ on unmatched input: the lock, entry, annotation, ACE scope, field,
 * activity, subscription and notification-flag conversions throw ArgumentException, while the rest
 * fall back to a fixed default. Methods declared with this can also be called as extension methods
 * on the value, and no state is shared, so calls need no order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Connection.Lfso.LFSO81
{
    using LFSO81 = LFSO81Lib;

    /// <summary>
    /// Must be static and non-generic because it declares extension methods alongside the plain
    /// static converters.
    /// </summary>
    internal static class Enum81
    {
        /// <summary>
        /// Maps the three known lock types one-to-one. Any other value throws ArgumentException,
        /// whose message is just the parameter name "lockType" rather than a description.
        /// </summary>
        internal static LFLockType ParseLockType(this LFSO81.Lock_Type lockType)
        {
            LFSO81.Lock_Type x = lockType;
            if (x == LFSO81.Lock_Type.LockTypeConsistentRead)
            {
                return LFLockType.ConsistentRead;
            }
            else if (x == LFSO81.Lock_Type.LockTypeNone)
            {
                return LFLockType.None;
            }
            else if (x == LFSO81.Lock_Type.LockTypeWrite)
            {
                return LFLockType.Write;
            }
            else throw new ArgumentException("lockType");
        }


        /// <summary>
        /// EntryTypeSubFolder becomes Folder and EntryTypeShortCut becomes Shortcut, the only
        /// renamed cases. Any value outside the four matched members throws ArgumentException.
        /// </summary>
        internal static LFEntryType ParseEntryType(this LFSO81.Entry_Type entryType)
        {
            LFSO81.Entry_Type x = entryType;
            if (x == LFSO81.Entry_Type.EntryTypeDocument)
                return LFEntryType.Document;
            else if (x == LFSO81.Entry_Type.EntryTypeShortCut)
                return LFEntryType.Shortcut;
            else if (x == LFSO81.Entry_Type.EntryTypeSubFolder)
                return LFEntryType.Folder;
            else if (x == LFSO81.Entry_Type.EntryTypeSeries)
                return LFEntryType.Series;
            else throw new ArgumentException("entryType");
        }


        /// <summary>
        /// Not an extension method, so callers write Enum81.ParseAnnotationType(x), as
        /// LFAnnotation81.Type does. Fifteen members are mapped: AnnotationTypeText becomes
        /// Textbox, AnnotationTypeVectorFreehand becomes Freehand and AnnotationTypeVectorPolygon
        /// becomes Polygon. AnnotationTypeUnknown maps to Unknown rather than being rejected, so
        /// only values outside these fifteen throw.
        /// </summary>
        internal static LFAnnotationType ParseAnnotationType(LFSO81.Annotation_Type annotType)
        {
            LFSO81.Annotation_Type x = annotType;
            if (x == LFSO81.Annotation_Type.AnnotationTypeAttachment)
                return LFAnnotationType.Attachment;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeBitmap)
                return LFAnnotationType.Bitmap;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeBlackout)
                return LFAnnotationType.Blackout;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeCallout)
                return LFAnnotationType.Callout;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeHighlight)
                return LFAnnotationType.Highlight;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeLine)
                return LFAnnotationType.Line;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeRectangle)
                return LFAnnotationType.Rectangle;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeStamp)
                return LFAnnotationType.Stamp;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeStickyNote)
                return LFAnnotationType.StickyNote;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeStrikeout)
                return LFAnnotationType.Strikeout;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeText)
                return LFAnnotationType.Textbox;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeUnderline)
                return LFAnnotationType.Underline;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeUnknown)
                return LFAnnotationType.Unknown;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeVectorFreehand)
                return LFAnnotationType.Freehand;
            else if (x == LFSO81.Annotation_Type.AnnotationTypeVectorPolygon)
                return LFAnnotationType.Polygon;
            else throw new ArgumentException("annotType");
        }

        /// <summary>
        /// Used by the getter of LFAccessControlEntry81.Scope. Ten scopes are mapped;
        /// EntryAceScopeEntry becomes EntryOnly and the rest keep their suffix. Any other value
        /// throws ArgumentException.
        /// </summary>
        internal static LFEntryAceScope ParseEntryAceScope(LFSO81.EntryAce_Scope entryAceScope)
        {
            LFSO81.EntryAce_Scope x = entryAceScope;
            if (x == LFSO81.EntryAce_Scope.EntryAceScopeDocsOnly)
                return LFEntryAceScope.DocsOnly;
            else if (x == LFSO81.EntryAce_Scope.EntryAceScopeEntry)
                return LFEntryAceScope.EntryOnly;
            else if (x == LFSO81.EntryAce_Scope.EntryAceScopeFolders)
                return LFEntryAceScope.Folders;
            else if (x == LFSO81.EntryAce_Scope.EntryAceScopeFoldersOnly)
                return LFEntryAceScope.FoldersOnly;
            else if (x == LFSO81.EntryAce_Scope.EntryAceScopeImmediate)
                return LFEntryAceScope.Immediate;
            else if (x == LFSO81.EntryAce_Scope.EntryAceScopeImmediateChildren)
                return LFEntryAceScope.ImmediateChildren;
            else if (x == LFSO81.EntryAce_Scope.EntryAceScopeImmediateDocs)
                return LFEntryAceScope.ImmediateDocs;
            else if (x == LFSO81.EntryAce_Scope.EntryAceScopeNone)
                return LFEntryAceScope.None;
            else if (x == LFSO81.EntryAce_Scope.EntryAceScopeNotEntry)
                return LFEntryAceScope.NotEntry;
            else if (x == LFSO81.EntryAce_Scope.EntryAceScopeTotal)
                return LFEntryAceScope.Total;
            else throw new ArgumentException("entryAceScope");
        }

        /// <summary>
        /// Maps ten field types one-to-one by suffix, FieldTypeUnknown included. Other values throw
        /// ArgumentException.
        /// </summary>
        internal static LFFieldType ParseFieldType(this LFSO81.Field_Type fieldType)
        {
            LFSO81.Field_Type x = fieldType;
            if (x == LFSO81.Field_Type.FieldTypeBlob)
                return LFFieldType.Blob;
            else if (x == LFSO81.Field_Type.FieldTypeDate)
                return LFFieldType.Date;
            else if (x == LFSO81.Field_Type.FieldTypeDateTime)
                return LFFieldType.DateTime;
            else if (x == LFSO81.Field_Type.FieldTypeList)
                return LFFieldType.List;
            else if (x == LFSO81.Field_Type.FieldTypeLong)
                return LFFieldType.Long;
            else if (x == LFSO81.Field_Type.FieldTypeNumber)
                return LFFieldType.Number;
            else if (x == LFSO81.Field_Type.FieldTypeShort)
                return LFFieldType.Short;
            else if (x == LFSO81.Field_Type.FieldTypeString)
                return LFFieldType.String;
            else if (x == LFSO81.Field_Type.FieldTypeTime)
                return LFFieldType.Time;
            else if (x == LFSO81.Field_Type.FieldTypeUnknown)
                return LFFieldType.Unknown;
            else throw new ArgumentException("fieldType");
        }

        /// <summary>
        /// Used by LFActivity81.Type. Each of the 25 matched members maps to the wrapper member
        /// with the same name minus its ActivityType prefix, ActivityTypeUnknown included. Any
        /// value outside these throws ArgumentException, so Type throws rather than reporting
        /// Unknown.
        /// </summary>
        internal static LFActivityType ParseActivityType(LFSO81.Activity_Type activityType)
        {
            LFSO81.Activity_Type x = activityType;
            if (x == LFSO81.Activity_Type.ActivityTypeAssignTag)
            {
                return LFActivityType.AssignTag;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeAssignTemplate)
            {
                return LFActivityType.AssignTemplate;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeCopyEntry)
            {
                return LFActivityType.CopyEntry;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeCopyPage)
            {
                return LFActivityType.CopyPage;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeCreateAnnotation)
            {
                return LFActivityType.CreateAnnotation;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeCreateEntry)
            {
                return LFActivityType.CreateEntry;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeCreatePage)
            {
                return LFActivityType.CreatePage;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeDeleteAnnotation)
            {
                return LFActivityType.DeleteAnnotation;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeDeleteEntry)
            {
                return LFActivityType.DeleteEntry;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeDeletePage)
            {
                return LFActivityType.DeletePage;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeDeleteTemplateField)
            {
                return LFActivityType.DeleteTemplateField;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeMigrateDoc)
            {
                return LFActivityType.MigrateDoc;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeModifyAnnotation)
            {
                return LFActivityType.ModifyAnnotation;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeModifyDatabaseOption)
            {
                return LFActivityType.ModifyDatabaseOption;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeModifyTemplateField)
            {
                return LFActivityType.ModifyTemplateField;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeMoveEntry)
            {
                return LFActivityType.MoveEntry;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeMovePage)
            {
                return LFActivityType.MovePage;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeReleaseEntry)
            {
                return LFActivityType.ReleaseEntry;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeRestoreEntry)
            {
                return LFActivityType.RestoreEntry;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeSetTemplateFieldValue)
            {
                return LFActivityType.SetTemplateFieldValue;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeUnassignTag)
            {
                return LFActivityType.UnassignTag;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeUnknown)
            {
                return LFActivityType.Unknown;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeUnsetTemplateFieldValue)
            {
                return LFActivityType.UnsetTemplateFieldValue;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeWriteEdoc)
            {
                return LFActivityType.WriteEdoc;
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeWritePage)
            {
                return LFActivityType.WritePage;
            }
            else throw new ArgumentException("activityType");
        }

        /// <summary>
        /// Builds an LFSO81 subscription mask from a wrapper flags value. An exact All
        /// short-circuits to NotificationSubscriptionAllMask. Otherwise each declared member whose
        /// bits are all present in subscription adds its LFSO81 counterpart with |=. For example,
        /// CreateEntry | MoveEntry makes the loop OR NotificationSubscriptionCreateEntry and
        /// NotificationSubscriptionMoveEntry and return their union.
        /// </summary>
        internal static LFSO81.Notification_Subscription ParseNotificationSubscription(this LFNotificationSubscription subscription)
        {
            if (subscription == LFNotificationSubscription.All) return LFSO81.Notification_Subscription.NotificationSubscriptionAllMask;

            // Starts from no bits. If no handled member is contained in subscription, 0 is
            // returned rather than an exception.
            LFSO81.Notification_Subscription lfso = 0;
            // Enum.GetValues yields every declared member, including combined ones such as All, so
            // each member is tested whether or not it is a single bit.
            foreach (LFNotificationSubscription s in System.Enum.GetValues(typeof(LFNotificationSubscription)))
            {

                // Tests containment, not equality: s is taken when every one of its bits is set in
                // subscription.
                if ((subscription & s) == s)
                {
                    LFNotificationSubscription x = s;
                    // Each branch ORs exactly one LFSO81 member, so the order of branches does not
                    // affect the result. A contained member that matches none of these branches
                    // contributes nothing.
                    if (x == LFNotificationSubscription.CreateEntry)
                    {
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionCreateEntry;
                    }
                    else if (x == LFNotificationSubscription.DeleteEntry)
                    {
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionDeleteEntry;
                    }
                    else if (x == LFNotificationSubscription.CopyEntry)
                    {
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionCopyEntry;
                    }
                    else if (x == LFNotificationSubscription.MoveEntry)
                    {
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionMoveEntry;
                    }
                    else if (x == LFNotificationSubscription.PropDelete)
                    {
                        // PropDelete maps to the template-field delete subscription. PropModify
                        // and DBOptionModify below are likewise mapped to differently named LFSO81
                        // members, not matched by name.
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionTemplateFieldDelete;
                    }
                    else if (x == LFNotificationSubscription.PropModify)
                    {
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionTemplateFieldModify;
                    }
                    else if (x == LFNotificationSubscription.DBOptionModify)
                    {
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionDatabaseOptionModify;
                    }
                    else if (x == LFNotificationSubscription.ReleaseEntry)
                    {
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionReleaseEntry;
                    }
                    else if (x == LFNotificationSubscription.RestoreEntry)
                    {
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionRestoreEntry;
                    }
                    else if (x == LFNotificationSubscription.All)
                    {
                        // Reached only when subscription holds all of All's bits without equalling
                        // All, that is, when it carries extra bits; the full LFSO81 mask is then
                        // ORed in.
                        lfso |= LFSO81.Notification_Subscription.NotificationSubscriptionAllMask;
                    }
                }
            }

            // The result is built only from named LFSO81 members; the wrapper's own numeric bit
            // values are never copied across.
            return lfso;
        }

        /// <summary>
        /// Exact-match conversion of the three subscription scopes. Any other value, a combination
        /// included, throws ArgumentException.
        /// </summary>
        internal static LFSO81.Subscription_Type ParseSubscriptionType(this LFSubscriptionType subscriptionType)
        {
            LFSubscriptionType x = subscriptionType;
            if (x == LFSubscriptionType.All)
            {
                return LFSO81.Subscription_Type.SubscriptionTypeAll;
            }
            else if (x == LFSubscriptionType.FolderChildren)
            {
                return LFSO81.Subscription_Type.SubscriptionTypeFolderChildren;
            }
            else if (x == LFSubscriptionType.Entry)
            {
                return LFSO81.Subscription_Type.SubscriptionTypeEntry;
            }
            else throw new ArgumentException("subscriptionType");
        }

        /// <summary>
        /// Compares with ==, so only the three listed values convert. A value equal to none of
        /// them, such as an OR of two members that is not itself a member, throws ArgumentException
        /// instead of being combined the way ParseNotificationSubscription combines bits.
        /// </summary>
        internal static LFSO81.Notification_Flag ParseNotificationFlags(this LFNotificationFlags flags)
        {
            LFNotificationFlags x = flags;
            if (x == LFNotificationFlags.Default)
            {
                return LFSO81.Notification_Flag.NotificationFlagDefault;
            }
            else if (x == LFNotificationFlags.OtherConnectionsOnly)
            {
                return LFSO81.Notification_Flag.NotificationFlagNotifyOtherConnectionsOnly;
            }
            else if (x == LFNotificationFlags.IndexEntriesOnly)
            {
                return LFSO81.Notification_Flag.NotificationFlagIndexEntriesOnly;
            }
            else throw new ArgumentException("flags");
        }

        /// <summary>
        /// Never throws: Percentage and LetterNumber map to their LFSO81 members, and every other
        /// value becomes FuzzyTypeDefault.
        /// </summary>
        internal static LFSO81.Fuzzy_Type ParseFuzzyType(LFFuzzyType fuzzyType)
        {
            LFFuzzyType x = fuzzyType;
            if (x == LFFuzzyType.Percentage)
            {
                return LFSO81.Fuzzy_Type.FuzzyTypePercentage;
            }
            else if (x == LFFuzzyType.LetterNumber)
            {
                return LFSO81.Fuzzy_Type.FuzzyTypeLettersNumbers;
            }
            else { return LFSO81.Fuzzy_Type.FuzzyTypeDefault; }
        }

        /// <summary>
        /// Never throws: Domain and LDAP are matched, and any other trustee type is reported as LF.
        /// </summary>
        internal static LFTrusteeType GetTrusteeType(LFSO81.Trustee_Type trustee_Type)
        {
            LFSO81.Trustee_Type x = trustee_Type;
            if (x == LFSO81.Trustee_Type.TrusteeTypeDomain)
                return LFTrusteeType.Domain;
            else if (x == LFSO81.Trustee_Type.TrusteeTypeLDAP)
                return LFTrusteeType.LDAP;
            else return LFTrusteeType.LF;
        }

        /// <summary>
        /// Merge maps to Merge. NewName and every unmatched value map to NewName, so this never
        /// throws.
        /// </summary>
        internal static LFFolderConflictAction ParseFolderConflictOption(LFSO81.Folder_Conflict_Action value)
        {
            LFSO81.Folder_Conflict_Action x = value;
            if (x == LFSO81.Folder_Conflict_Action.FolderConflictActionMerge)
                return LFFolderConflictAction.Merge;
            else if (x == LFSO81.Folder_Conflict_Action.FolderConflictActionNewName)
                return LFFolderConflictAction.NewName;
            else return LFFolderConflictAction.NewName;
        }
        /// <summary>
        /// Inverse of the overload above, with the same NewName fallback. Overload resolution picks
        /// between the two by argument type: the wrapper enum here, the LFSO81 enum above.
        /// </summary>
        internal static LFSO81.Folder_Conflict_Action ParseFolderConflictOption(LFFolderConflictAction value)
        {
            LFFolderConflictAction x = value;
            if (x == LFFolderConflictAction.Merge)
                return LFSO81.Folder_Conflict_Action.FolderConflictActionMerge;
            else if (x == LFFolderConflictAction.NewName)
                return LFSO81.Folder_Conflict_Action.FolderConflictActionNewName;
            else return LFSO81.Folder_Conflict_Action.FolderConflictActionNewName;
        }

        /// <summary>
        /// Five request types are matched by name. Every other value becomes Wait rather than
        /// throwing.
        /// </summary>
        internal static LFBriefcaseRequestType ParseLFBriefcaseRequestType(LFSO81.Briefcase_Request_Type value)
        {
            LFSO81.Briefcase_Request_Type x = value;
            if (x == LFSO81.Briefcase_Request_Type.BriefcaseRequestTypeData)
                return LFBriefcaseRequestType.Data;
            else if (x == LFSO81.Briefcase_Request_Type.BriefcaseRequestTypeFinished)
                return LFBriefcaseRequestType.Finished;
            else if (x == LFSO81.Briefcase_Request_Type.BriefcaseRequestTypeMatchTemplates)
                return LFBriefcaseRequestType.MatchTemplates;
            else if (x == LFSO81.Briefcase_Request_Type.BriefcaseRequestTypeSeek)
                return LFBriefcaseRequestType.Seek;
            else if (x == LFSO81.Briefcase_Request_Type.BriefcaseRequestTypeTellPosition)
                return LFBriefcaseRequestType.TellPosition;
            else return LFBriefcaseRequestType.Wait;
        }

        /// <summary>
        /// SeekOriginSet and any unmatched value both yield Set, so the explicit Set branch and the
        /// fallback give the same result.
        /// </summary>
        internal static LFSeekOrigin ParseSeekOrigin(LFSO81.Seek_Origin value)
        {
            LFSO81.Seek_Origin x = value;
            if (x == LFSO81.Seek_Origin.SeekOriginCurrent)
                return LFSeekOrigin.Current;
            else if (x == LFSO81.Seek_Origin.SeekOriginEnd)
                return LFSeekOrigin.End;
            else if (x == LFSO81.Seek_Origin.SeekOriginSet)
                return LFSeekOrigin.Set;
            else return LFSeekOrigin.Set;
        }

        /// <summary>
        /// The LFSO81 member is spelled DocumentConflictActionOvewrite and is matched as it stands.
        /// SpecifyNewName becomes NewName, which is also the fallback for unmatched values.
        /// </summary>
        internal static LFDocumentConflictAction ParseDocumentConflictOption(LFSO81.Document_Conflict_Action value)
        {
            LFSO81.Document_Conflict_Action x = value;
            if (x == LFSO81.Document_Conflict_Action.DocumentConflictActionFail)
                return LFDocumentConflictAction.Fail;
            else if (x == LFSO81.Document_Conflict_Action.DocumentConflictActionOvewrite)
                return LFDocumentConflictAction.Overwrite;
            else if (x == LFSO81.Document_Conflict_Action.DocumentConflictActionSkip)
                return LFDocumentConflictAction.Skip;
            else if (x == LFSO81.Document_Conflict_Action.DocumentConflictActionSpecifyNewName)
                return LFDocumentConflictAction.NewName;
            else return LFDocumentConflictAction.NewName;
        }

        /// <summary>
        /// Reverse direction with the same fallback, so an unmatched wrapper value is sent to
        /// LFSO81 as DocumentConflictActionSpecifyNewName rather than failing.
        /// </summary>
        internal static LFSO81.Document_Conflict_Action ParseDocumentConflictOption(LFDocumentConflictAction value)
        {
            LFDocumentConflictAction x = value;
            if (x == LFDocumentConflictAction.Fail)
                return LFSO81.Document_Conflict_Action.DocumentConflictActionFail;
            else if (x == LFDocumentConflictAction.Overwrite)
                return LFSO81.Document_Conflict_Action.DocumentConflictActionOvewrite;
            else if (x == LFDocumentConflictAction.Skip)
                return LFSO81.Document_Conflict_Action.DocumentConflictActionSkip;
            else if (x == LFDocumentConflictAction.NewName)
                return LFSO81.Document_Conflict_Action.DocumentConflictActionSpecifyNewName;
            else return LFSO81.Document_Conflict_Action.DocumentConflictActionSpecifyNewName;
        }
    }
}
