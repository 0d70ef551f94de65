/*
 * Converts enumeration values between the LFSO80Lib type library and this library's own LF* enums,
 * in both directions, for the 8.0 wrapper classes that read or write backing-object properties.
 * Some methods throw ArgumentException on a value with no case: lock, entry, annotation, ACE
 * scope, field and activity types, subscription type and notification flags. The others return a
 * fixed default member instead. No method keeps any state, so call order does not matter. The
 * Parse prefix does not show the direction, so check each signature.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO80
{
	internal static class Enum80
	{
		/// <summary>
		/// Maps a library lock type to LFLockType. Only ConsistentRead, None and Write are
		/// accepted; any other value, such as a number cast into the enum, throws an
		/// ArgumentException whose message is the parameter name.
		/// </summary>
		internal static LFLockType ParseLockType( LFSO80Lib.Lock_Type lockType )
		{
			switch ( lockType )
			{
				case LFSO80Lib.Lock_Type.ConsistentRead:
					return LFLockType.ConsistentRead;
				case LFSO80Lib.Lock_Type.None:
					return LFLockType.None;
				case LFSO80Lib.Lock_Type.Write:
					return LFLockType.Write;
				default:
					throw new ArgumentException( "lockType" );
			}
		}

		/// <summary>
		/// Accepts only Document, Shortcut, Folder and Series. Any other library value throws
		/// ArgumentException rather than being mapped to a guessed kind.
		/// </summary>
		internal static LFEntryType ParseEntryType( LFSO80Lib.Entry_Type entryType )
		{
			switch ( entryType )
			{
				case LFSO80Lib.Entry_Type.Document:
					return LFEntryType.Document;
				case LFSO80Lib.Entry_Type.Shortcut:
					return LFEntryType.Shortcut;
				case LFSO80Lib.Entry_Type.Folder:
					return LFEntryType.Folder;
				case LFSO80Lib.Entry_Type.Series:
					return LFEntryType.Series;
				default:
					throw new ArgumentException( "entryType" );
			}
		}

		/// <summary>
		/// Fourteen annotation kinds map one to one, Unknown included. A library Unknown comes back
		/// as LFAnnotationType.Unknown, and only values outside these cases throw.
		/// </summary>
		internal static LFAnnotationType ParseAnnotationType( LFSO80Lib.Annotation_Type annotType )
		{
			switch ( annotType )
			{
				case LFSO80Lib.Annotation_Type.Attachment:
					return LFAnnotationType.Attachment;
				case LFSO80Lib.Annotation_Type.Bitmap:
					return LFAnnotationType.Bitmap;
				case LFSO80Lib.Annotation_Type.Blackout:
					return LFAnnotationType.Blackout;
				case LFSO80Lib.Annotation_Type.Callout:
					return LFAnnotationType.Callout;
				case LFSO80Lib.Annotation_Type.Highlight:
					return LFAnnotationType.Highlight;
				case LFSO80Lib.Annotation_Type.Line:
					return LFAnnotationType.Line;
				case LFSO80Lib.Annotation_Type.Rectangle:
					return LFAnnotationType.Rectangle;
				case LFSO80Lib.Annotation_Type.Stamp:
					return LFAnnotationType.Stamp;
				case LFSO80Lib.Annotation_Type.StickyNote:
					return LFAnnotationType.StickyNote;
				case LFSO80Lib.Annotation_Type.Strikeout:
					return LFAnnotationType.Strikeout;
				case LFSO80Lib.Annotation_Type.Textbox:
					return LFAnnotationType.Textbox;
				case LFSO80Lib.Annotation_Type.Underline:
					return LFAnnotationType.Underline;
				case LFSO80Lib.Annotation_Type.Unknown:
					return LFAnnotationType.Unknown;
				case LFSO80Lib.Annotation_Type.Vector:
					return LFAnnotationType.Vector;
				default:
					throw new ArgumentException( "annotType" );
			}
		}

		/// <summary>
		/// Ten scopes map one to one and anything else throws ArgumentException.
		/// LFAccessControlEntry80.Scope reads through here, so an unmapped scope fails in that
		/// getter, while its setter uses a separate conversion.
		/// </summary>
		internal static LFEntryAceScope ParseEntryAceScope( LFSO80Lib.EntryAce_Scope entryAceScope )
		{
			switch ( entryAceScope )
			{
				case LFSO80Lib.EntryAce_Scope.DocsOnly:
					return LFEntryAceScope.DocsOnly;
				case LFSO80Lib.EntryAce_Scope.EntryOnly:
					return LFEntryAceScope.EntryOnly;
				case LFSO80Lib.EntryAce_Scope.Folders:
					return LFEntryAceScope.Folders;
				case LFSO80Lib.EntryAce_Scope.FoldersOnly:
					return LFEntryAceScope.FoldersOnly;
				case LFSO80Lib.EntryAce_Scope.Immediate:
					return LFEntryAceScope.Immediate;
				case LFSO80Lib.EntryAce_Scope.ImmediateChildren:
					return LFEntryAceScope.ImmediateChildren;
				case LFSO80Lib.EntryAce_Scope.ImmediateDocs:
					return LFEntryAceScope.ImmediateDocs;
				case LFSO80Lib.EntryAce_Scope.None:
					return LFEntryAceScope.None;
				case LFSO80Lib.EntryAce_Scope.NotEntry:
					return LFEntryAceScope.NotEntry;
				case LFSO80Lib.EntryAce_Scope.Total:
					return LFEntryAceScope.Total;
				default:
					throw new ArgumentException( "entryAceScope" );
			}
		}

		/// <summary>
		/// Ten field types map one to one, Unknown included. A value outside them throws
		/// ArgumentException instead of falling back to Unknown.
		/// </summary>
		internal static LFFieldType ParseFieldType( LFSO80Lib.Field_Type fieldType )
		{
			switch ( fieldType )
			{
				case LFSO80Lib.Field_Type.Blob:
					return LFFieldType.Blob;
				case LFSO80Lib.Field_Type.Date:
					return LFFieldType.Date;
				case LFSO80Lib.Field_Type.DateTime:
					return LFFieldType.DateTime;
				case LFSO80Lib.Field_Type.List:
					return LFFieldType.List;
				case LFSO80Lib.Field_Type.Long:
					return LFFieldType.Long;
				case LFSO80Lib.Field_Type.Number:
					return LFFieldType.Number;
				case LFSO80Lib.Field_Type.Short:
					return LFFieldType.Short;
				case LFSO80Lib.Field_Type.String:
					return LFFieldType.String;
				case LFSO80Lib.Field_Type.Time:
					return LFFieldType.Time;
				case LFSO80Lib.Field_Type.Unknown:
					return LFFieldType.Unknown;
				default:
					throw new ArgumentException( "fieldType" );
			}
		}

		/// <summary>
		/// Twenty-five activity types map one to one, Unknown included. LFActivity80.Type reads
		/// through here, so an unlisted value throws ArgumentException from that property.
		/// </summary>
		internal static LFActivityType ParseActivityType( LFSO80Lib.Activity_Type activityType )
		{
			switch ( activityType )
			{
				case LFSO80Lib.Activity_Type.AssignTag:
					return LFActivityType.AssignTag;
				case LFSO80Lib.Activity_Type.AssignTemplate:
					return LFActivityType.AssignTemplate;
				case LFSO80Lib.Activity_Type.CopyEntry:
					return LFActivityType.CopyEntry;
				case LFSO80Lib.Activity_Type.CopyPage:
					return LFActivityType.CopyPage;
				case LFSO80Lib.Activity_Type.CreateAnnotation:
					return LFActivityType.CreateAnnotation;
				case LFSO80Lib.Activity_Type.CreateEntry:
					return LFActivityType.CreateEntry;
				case LFSO80Lib.Activity_Type.CreatePage:
					return LFActivityType.CreatePage;
				case LFSO80Lib.Activity_Type.DeleteAnnotation:
					return LFActivityType.DeleteAnnotation;
				case LFSO80Lib.Activity_Type.DeleteEntry:
					return LFActivityType.DeleteEntry;
				case LFSO80Lib.Activity_Type.DeletePage:
					return LFActivityType.DeletePage;
				case LFSO80Lib.Activity_Type.DeleteTemplateField:
					return LFActivityType.DeleteTemplateField;
				case LFSO80Lib.Activity_Type.MigrateDoc:
					return LFActivityType.MigrateDoc;
				case LFSO80Lib.Activity_Type.ModifyAnnotation:
					return LFActivityType.ModifyAnnotation;
				case LFSO80Lib.Activity_Type.ModifyDatabaseOption:
					return LFActivityType.ModifyDatabaseOption;
				case LFSO80Lib.Activity_Type.ModifyTemplateField:
					return LFActivityType.ModifyTemplateField;
				case LFSO80Lib.Activity_Type.MoveEntry:
					return LFActivityType.MoveEntry;
				case LFSO80Lib.Activity_Type.MovePage:
					return LFActivityType.MovePage;
				case LFSO80Lib.Activity_Type.ReleaseEntry:
					return LFActivityType.ReleaseEntry;
				case LFSO80Lib.Activity_Type.RestoreEntry:
					return LFActivityType.RestoreEntry;
				case LFSO80Lib.Activity_Type.SetTemplateFieldValue:
					return LFActivityType.SetTemplateFieldValue;
				case LFSO80Lib.Activity_Type.UnassignTag:
					return LFActivityType.UnassignTag;
				case LFSO80Lib.Activity_Type.Unknown:
					return LFActivityType.Unknown;
				case LFSO80Lib.Activity_Type.UnsetTemplateFieldValue:
					return LFActivityType.UnsetTemplateFieldValue;
				case LFSO80Lib.Activity_Type.WriteEdoc:
					return LFActivityType.WriteEdoc;
				case LFSO80Lib.Activity_Type.WritePage:
					return LFActivityType.WritePage;
				default:
					throw new ArgumentException( "activityType" );
			}
		}

		/// <summary>
		/// Converts the other way, from a local flag set to the library's flag set. It works bit by
		/// bit rather than through one switch, because the input may combine several members.
		/// </summary>
		internal static LFSO80Lib.Notification_Subscription ParseNotificationSubscription( LFNotificationSubscription subscription )
		{
			// An exact All returns the library's All directly and skips the loop.
			if ( subscription == LFNotificationSubscription.All )
			{
				return LFSO80Lib.Notification_Subscription.lfNS_All;
			}
			else
			{
				// Starts with no bits set; each member found in the input is ORed in one at a
				// time.
				LFSO80Lib.Notification_Subscription subscrip = 0;

				// Each LFNotificationSubscription member is tested, and it counts only if all of
				// its bits are present in the input. Example with distinct bits: CreateEntry |
				// MoveEntry matches CreateEntry and MoveEntry and yields lfNS_CreateEntry |
				// lfNS_MoveEntry.
				foreach ( LFNotificationSubscription value in Enum.GetValues( typeof( LFNotificationSubscription ) ) )
				{
					if ( ( subscription & value ) == value )
					{
						switch ( value )
						{
							case LFNotificationSubscription.CreateEntry:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_CreateEntry;
								break;
							case LFNotificationSubscription.DeleteEntry:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_DeleteEntry;
								break;
							case LFNotificationSubscription.CopyEntry:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_CopyEntry;
								break;
							case LFNotificationSubscription.MoveEntry:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_MoveEntry;
								break;
							case LFNotificationSubscription.PropDelete:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_PropDelete;
								break;
							case LFNotificationSubscription.PropModify:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_PropModify;
								break;
							case LFNotificationSubscription.DBOptionModify:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_DBOptionModify;
								break;
							case LFNotificationSubscription.ReleaseEntry:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_ReleaseEntry;
								break;
							case LFNotificationSubscription.RestoreEntry:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_RestoreEntry;
								break;
							// Reached only when the input holds every bit of All plus more, since
							// an exact All already returned above.
							case LFNotificationSubscription.All:
								subscrip |= LFSO80Lib.Notification_Subscription.lfNS_All;
								break;
						}
					}
				}

				return subscrip;
			}
		}

		/// <summary>
		/// Converts local to library. All, FolderChildren and Entry are the only accepted values;
		/// anything else throws ArgumentException.
		/// </summary>
		internal static LFSO80Lib.Subscription_Type ParseSubscriptionType( LFSubscriptionType subscriptionType )
		{
			switch ( subscriptionType )
			{
				case LFSubscriptionType.All:
					return LFSO80Lib.Subscription_Type.lfST_All;
				case LFSubscriptionType.FolderChildren:
					return LFSO80Lib.Subscription_Type.lfST_FolderChildren;
				case LFSubscriptionType.Entry:
					return LFSO80Lib.Subscription_Type.lfST_Entry;
				default:
					throw new ArgumentException( "subscriptionType)" );
			}
		}

		/// <summary>
		/// Matched as a whole value, not bit by bit like ParseNotificationSubscription. Only
		/// Default, OtherConnectionsOnly or IndexEntriesOnly on its own is accepted. Any other
		/// value, including a combination equal to none of them, throws ArgumentException.
		/// </summary>
		internal static LFSO80Lib.Notification_Flag ParseNotificationFlags( LFNotificationFlags flags )
		{
			switch ( flags )
			{
				case LFNotificationFlags.Default:
					return LFSO80Lib.Notification_Flag.lfNF_Default;
				case LFNotificationFlags.OtherConnectionsOnly:
					return LFSO80Lib.Notification_Flag.lfNF_OtherConnectionsOnly;
				case LFNotificationFlags.IndexEntriesOnly:
					return LFSO80Lib.Notification_Flag.lfNF_IndexEntriesOnly;
				default:
					throw new ArgumentException( "flags)" );
			}
		}

		/// <summary>
		/// Converts local to library and never throws. Percentage and LetterNumber map across,
		/// while None and any unlisted value become lfFT_None.
		/// </summary>
		internal static LFSO80Lib.Fuzzy_Type ParseFuzzyType( LFFuzzyType fuzzyType )
		{
			switch ( fuzzyType )
			{
				case LFFuzzyType.Percentage:
					return LFSO80Lib.Fuzzy_Type.lfFT_Percentage;
				case LFFuzzyType.LetterNumber:
					return LFSO80Lib.Fuzzy_Type.lfFT_LetterNumber;
				case LFFuzzyType.None:
				default:
					return LFSO80Lib.Fuzzy_Type.lfFT_None;
			}
		}

		/// <summary>
		/// Only a Domain trustee maps to Domain; LF and every other library value become LF.
		/// </summary>
		internal static LFTrusteeType GetTrusteeType( LFSO80Lib.Trustee_Type trustee_Type )
		{
			switch ( trustee_Type )
			{
				case LFSO80Lib.Trustee_Type.lfTT_Domain:
					return LFTrusteeType.Domain;
				case LFSO80Lib.Trustee_Type.lfTT_LF:
				default:
					return LFTrusteeType.LF;
			}
		}

		/// <summary>
		/// Converts library to local. Merge and NewName map across, and any other value also
		/// becomes NewName rather than throwing.
		/// </summary>
		internal static LFFolderConflictAction ParseFolderConflictOption( LFSO80Lib.Folder_Conflict_Action value )
		{
			switch ( value )
			{
				case LFSO80Lib.Folder_Conflict_Action.Merge:
					return LFFolderConflictAction.Merge;
				case LFSO80Lib.Folder_Conflict_Action.NewName:
					return LFFolderConflictAction.NewName;
				default:
					return LFFolderConflictAction.NewName;
			}
		}

		/// <summary>
		/// Overload for the opposite direction, chosen by parameter type. A round trip keeps Merge
		/// and turns every other value into NewName.
		/// </summary>
		internal static LFSO80Lib.Folder_Conflict_Action ParseFolderConflictOption( LFFolderConflictAction value )
		{
			switch ( value )
			{
				case LFFolderConflictAction.Merge:
					return LFSO80Lib.Folder_Conflict_Action.Merge;
				case LFFolderConflictAction.NewName:
				default:
					return LFSO80Lib.Folder_Conflict_Action.NewName;
			}
		}

		/// <summary>
		/// Five request types map by name. Wait has no case of its own and is the result for every
		/// other library value.
		/// </summary>
		internal static LFBriefcaseRequestType ParseLFBriefcaseRequestType( LFSO80Lib.Briefcase_Request_Type value )
		{
			switch ( value )
			{
				case ( LFSO80Lib.Briefcase_Request_Type.Data ):
					return LFBriefcaseRequestType.Data;
				case ( LFSO80Lib.Briefcase_Request_Type.Finished ):
					return LFBriefcaseRequestType.Finished;
				case ( LFSO80Lib.Briefcase_Request_Type.MatchTemplates ):
					return LFBriefcaseRequestType.MatchTemplates;
				case ( LFSO80Lib.Briefcase_Request_Type.Seek ):
					return LFBriefcaseRequestType.Seek;
				case ( LFSO80Lib.Briefcase_Request_Type.TellPosition ):
					return LFBriefcaseRequestType.TellPosition;
				default:
					return LFBriefcaseRequestType.Wait;
			}
		}

		/// <summary>
		/// Current and End map across; Set and any other value become LFSeekOrigin.Set.
		/// </summary>
		internal static LFSeekOrigin ParseSeekOrigin( LFSO80Lib.Seek_Origin value )
		{
			switch ( value )
			{
				case ( LFSO80Lib.Seek_Origin.Current ):
					return LFSeekOrigin.Current;
				case ( LFSO80Lib.Seek_Origin.End ):
					return LFSeekOrigin.End;

				case ( LFSO80Lib.Seek_Origin.Set ):
				default:
					return LFSeekOrigin.Set;
			}
		}

		/// <summary>
		/// Fail, Overwrite and Skip map across; NewName and any unlisted value become NewName.
		/// </summary>
		internal static LFDocumentConflictAction ParseDocumentConflictOption( LFSO80Lib.Document_Conflict_Action value )
		{
			switch ( value )
			{
				case ( LFSO80Lib.Document_Conflict_Action.Fail ):
					return LFDocumentConflictAction.Fail;
				case ( LFSO80Lib.Document_Conflict_Action.Overwrite ):
					return LFDocumentConflictAction.Overwrite;
				case ( LFSO80Lib.Document_Conflict_Action.Skip ):
					return LFDocumentConflictAction.Skip;
				case ( LFSO80Lib.Document_Conflict_Action.NewName ):
				default:
					return LFDocumentConflictAction.NewName;
			}
		}

		/// <summary>
		/// Reverse overload. Both directions default to NewName, so an unlisted value in either
		/// enum ends up as NewName after a round trip.
		/// </summary>
		internal static LFSO80Lib.Document_Conflict_Action ParseDocumentConflictOption( LFDocumentConflictAction value )
		{
			switch ( value )
			{
				case LFDocumentConflictAction.Fail:
					return LFSO80Lib.Document_Conflict_Action.Fail;
				case LFDocumentConflictAction.Overwrite:
					return LFSO80Lib.Document_Conflict_Action.Overwrite;
				case LFDocumentConflictAction.Skip:
					return LFSO80Lib.Document_Conflict_Action.Skip;
				case LFDocumentConflictAction.NewName:
				default:
					return LFSO80Lib.Document_Conflict_Action.NewName;
			}
		}
	}
}
