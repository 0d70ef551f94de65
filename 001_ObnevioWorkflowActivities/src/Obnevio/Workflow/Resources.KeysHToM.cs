/*
 * Exposes localized strings, icons and one byte array as static read-only properties on the
 * partial Resources class. Each getter fetches its value from ResourceManager by a fixed key,
 * passing resourceCulture along. Nothing is cached, so every read repeats the lookup, and a change
 * to resourceCulture between two reads changes what the second read returns. String properties
 * call GetString; the Icon properties and the byte array property call GetObject and cast the
 * result, so a null result stays null while an object of another type throws InvalidCastException
 * at the cast. Each key literal is spelled exactly like its property name, including casing.
 */
namespace Obnevio.Workflow
{
    internal partial class Resources
    {
        /// <summary>
        /// Reading this property is the whole operation: the getter passes the literal key and
        /// resourceCulture to ResourceManager.GetString and returns the text as it comes back. The
        /// literal must stay identical to the resource entry name. Renaming the property alone is
        /// harmless, but renaming the key alone leaves the lookup with nothing to find.
        /// </summary>
        internal static string Html_ConditionalSequence
        {
            get
            {
                // GetString runs on every read and its result is never stored in a field. A caller
                // that reads this property inside a loop repeats the lookup each time, and sees a
                // new culture as soon as resourceCulture changes.
                return ResourceManager.GetString("Html_ConditionalSequence", resourceCulture);
            }
        }

        /// <summary>
        /// Follows the same shape as every other Html_ entry: a static getter with no setter, whose
        /// key literal equals the property name. A new entry in this family needs both a property
        /// of this shape and a resource with the same name.
        /// </summary>
        internal static string Html_CopyMetadata
        {
            get
            {
                return ResourceManager.GetString("Html_CopyMetadata", resourceCulture);
            }
        }

        /// <summary>
        /// Html_CreateCheckpoint, Html_CreateDateTime, Html_CreateEntry, Html_CreateLink and
        /// Html_CreateToken are five separate keys. Editing the stored text of one leaves the
        /// others unchanged, even though their names share the Create stem.
        /// </summary>
        internal static string Html_CreateCheckpoint
        {
            get
            {
                return ResourceManager.GetString("Html_CreateCheckpoint", resourceCulture);
            }
        }

        internal static string Html_CreateDateTime
        {
            get
            {
                return ResourceManager.GetString("Html_CreateDateTime", resourceCulture);
            }
        }

        internal static string Html_CreateEntry
        {
            get
            {
                return ResourceManager.GetString("Html_CreateEntry", resourceCulture);
            }
        }

        internal static string Html_CreateLink
        {
            get
            {
                return ResourceManager.GetString("Html_CreateLink", resourceCulture);
            }
        }

        internal static string Html_CreateToken
        {
            get
            {
                return ResourceManager.GetString("Html_CreateToken", resourceCulture);
            }
        }

        /// <summary>
        /// Html_Deadline, Html_DeadlineBranch and Html_DeadlinePrimaryBranch are three independent
        /// entries. Sharing a prefix links none of them in code, so each must exist on its own in
        /// the resources for its getter to return text.
        /// </summary>
        internal static string Html_Deadline
        {
            get
            {
                // For System.Resources.ResourceManager, a key that is missing for the given
                // culture and its fallbacks makes GetString return null rather than throw. A
                // reader that formats or concatenates this text therefore receives null, not an
                // empty string, when the entry is absent.
                return ResourceManager.GetString("Html_Deadline", resourceCulture);
            }
        }

        internal static string Html_DeadlineBranch
        {
            get
            {
                return ResourceManager.GetString("Html_DeadlineBranch", resourceCulture);
            }
        }

        internal static string Html_DeadlinePrimaryBranch
        {
            get
            {
                return ResourceManager.GetString("Html_DeadlinePrimaryBranch", resourceCulture);
            }
        }

        internal static string Html_Delay
        {
            get
            {
                return ResourceManager.GetString("Html_Delay", resourceCulture);
            }
        }

        /// <summary>
        /// Html_DeleteAllShortcuts and the Html_Delete entries below it are plain text lookups.
        /// Reading one deletes nothing; the getter only returns the stored string for the current
        /// resourceCulture.
        /// </summary>
        internal static string Html_DeleteAllShortcuts
        {
            get
            {
                return ResourceManager.GetString("Html_DeleteAllShortcuts", resourceCulture);
            }
        }

        internal static string Html_DeleteAnnotation
        {
            get
            {
                return ResourceManager.GetString("Html_DeleteAnnotation", resourceCulture);
            }
        }

        internal static string Html_DeleteDocumentSignatures
        {
            get
            {
                return ResourceManager.GetString("Html_DeleteDocumentSignatures", resourceCulture);
            }
        }

        internal static string Html_DeleteEntry
        {
            get
            {
                return ResourceManager.GetString("Html_DeleteEntry", resourceCulture);
            }
        }

        internal static string Html_DeleteLinks
        {
            get
            {
                return ResourceManager.GetString("Html_DeleteLinks", resourceCulture);
            }
        }

        /// <summary>
        /// The key is written with EDoc, capital D. The ImportEdoc icon and the ImportEdoc_ strings
        /// further down use Edoc instead. Unless the ResourceManager is set to ignore case, these
        /// spellings name different entries and one cannot reach the other's value.
        /// </summary>
        internal static string Html_DownloadEDoc
        {
            get
            {
                return ResourceManager.GetString("Html_DownloadEDoc", resourceCulture);
            }
        }

        /// <summary>
        /// A single-word key like Html_Email is still matched on the whole literal, prefix
        /// included. A lookup for Email alone would address a different entry.
        /// </summary>
        internal static string Html_Email
        {
            get
            {
                return ResourceManager.GetString("Html_Email", resourceCulture);
            }
        }

        /// <summary>
        /// Each getter in this file is independent, so reading Html_EndWorkflow before or after any
        /// other property has no effect on either result. No call order is required.
        /// </summary>
        internal static string Html_EndWorkflow
        {
            get
            {
                return ResourceManager.GetString("Html_EndWorkflow", resourceCulture);
            }
        }

        internal static string Html_EntityStepActivity
        {
            get
            {
                return ResourceManager.GetString("Html_EntityStepActivity", resourceCulture);
            }
        }

        /// <summary>
        /// Html_Escalation, Html_EscalationBranch and Html_EscalationPrimaryBranch follow the same
        /// three-key pattern as the Deadline entries above. Each resolves separately, so a culture
        /// can supply any subset of them.
        /// </summary>
        internal static string Html_Escalation
        {
            get
            {
                return ResourceManager.GetString("Html_Escalation", resourceCulture);
            }
        }

        internal static string Html_EscalationBranch
        {
            get
            {
                return ResourceManager.GetString("Html_EscalationBranch", resourceCulture);
            }
        }

        internal static string Html_EscalationPrimaryBranch
        {
            get
            {
                return ResourceManager.GetString("Html_EscalationPrimaryBranch", resourceCulture);
            }
        }

        /// <summary>
        /// Html_FindEntries and Html_FindEntry differ only by a plural ending, and that ending is
        /// part of the key. Swapping the two literals would silently return each other's text
        /// rather than fail.
        /// </summary>
        internal static string Html_FindEntries
        {
            get
            {
                return ResourceManager.GetString("Html_FindEntries", resourceCulture);
            }
        }

        internal static string Html_FindEntry
        {
            get
            {
                return ResourceManager.GetString("Html_FindEntry", resourceCulture);
            }
        }

        internal static string Html_FindGroup
        {
            get
            {
                return ResourceManager.GetString("Html_FindGroup", resourceCulture);
            }
        }

        internal static string Html_FindManager
        {
            get
            {
                return ResourceManager.GetString("Html_FindManager", resourceCulture);
            }
        }

        internal static string Html_FindUser
        {
            get
            {
                return ResourceManager.GetString("Html_FindUser", resourceCulture);
            }
        }

        /// <summary>
        /// The five Html_ForEach entries (Entry, File, Result, User, Value) are separate lookups
        /// with no shared state. Their text can be localized per culture without touching this
        /// code.
        /// </summary>
        internal static string Html_ForEachEntry
        {
            get
            {
                return ResourceManager.GetString("Html_ForEachEntry", resourceCulture);
            }
        }

        internal static string Html_ForEachFile
        {
            get
            {
                return ResourceManager.GetString("Html_ForEachFile", resourceCulture);
            }
        }

        internal static string Html_ForEachResult
        {
            get
            {
                return ResourceManager.GetString("Html_ForEachResult", resourceCulture);
            }
        }

        internal static string Html_ForEachUser
        {
            get
            {
                return ResourceManager.GetString("Html_ForEachUser", resourceCulture);
            }
        }

        internal static string Html_ForEachValue
        {
            get
            {
                return ResourceManager.GetString("Html_ForEachValue", resourceCulture);
            }
        }

        /// <summary>
        /// Html_GenerateWebAccessURL ends in URL in capitals, and both the property and the key
        /// keep that casing. With a case-sensitive lookup, a key written as Url would miss.
        /// </summary>
        internal static string Html_GenerateWebAccessURL
        {
            get
            {
                return ResourceManager.GetString("Html_GenerateWebAccessURL", resourceCulture);
            }
        }

        internal static string Html_GenerateWebLinkURL
        {
            get
            {
                return ResourceManager.GetString("Html_GenerateWebLinkURL", resourceCulture);
            }
        }

        internal static string Html_GetDocumentSignatures
        {
            get
            {
                return ResourceManager.GetString("Html_GetDocumentSignatures", resourceCulture);
            }
        }

        /// <summary>
        /// Html_HttpWebForm and Html_HttpWebRequest sit in the Html_ group. The HttpWebForm_ and
        /// HttpWebRequest_ keys further down are a different family, and no key is shared between
        /// the two groups.
        /// </summary>
        internal static string Html_HttpWebForm
        {
            get
            {
                return ResourceManager.GetString("Html_HttpWebForm", resourceCulture);
            }
        }

        internal static string Html_HttpWebRequest
        {
            get
            {
                return ResourceManager.GetString("Html_HttpWebRequest", resourceCulture);
            }
        }

        /// <summary>
        /// Capital D again, matching Html_DownloadEDoc above but not the ImportEdoc entries below.
        /// Keeping each spelling exactly as stored is what makes the lookup succeed.
        /// </summary>
        internal static string Html_ImportEDoc
        {
            get
            {
                return ResourceManager.GetString("Html_ImportEDoc", resourceCulture);
            }
        }

        internal static string Html_InvokeWorkflow
        {
            get
            {
                return ResourceManager.GetString("Html_InvokeWorkflow", resourceCulture);
            }
        }

        internal static string Html_MigrateEntry
        {
            get
            {
                return ResourceManager.GetString("Html_MigrateEntry", resourceCulture);
            }
        }

        internal static string Html_MoveEntry
        {
            get
            {
                return ResourceManager.GetString("Html_MoveEntry", resourceCulture);
            }
        }

        internal static string Html_MovePage
        {
            get
            {
                return ResourceManager.GetString("Html_MovePage", resourceCulture);
            }
        }

        /// <summary>
        /// Each read of Html_Parallel performs one GetString call on the calling thread. Concurrent
        /// reads from several threads each perform their own lookup, and none of them writes to
        /// anything in this class.
        /// </summary>
        internal static string Html_Parallel
        {
            get
            {
                return ResourceManager.GetString("Html_Parallel", resourceCulture);
            }
        }

        internal static string Html_PatternMatching
        {
            get
            {
                return ResourceManager.GetString("Html_PatternMatching", resourceCulture);
            }
        }

        internal static string Html_ReadJson
        {
            get
            {
                return ResourceManager.GetString("Html_ReadJson", resourceCulture);
            }
        }

        internal static string Html_ReadXml
        {
            get
            {
                return ResourceManager.GetString("Html_ReadXml", resourceCulture);
            }
        }

        internal static string Html_RenameEntry
        {
            get
            {
                return ResourceManager.GetString("Html_RenameEntry", resourceCulture);
            }
        }

        internal static string Html_Repeat
        {
            get
            {
                return ResourceManager.GetString("Html_Repeat", resourceCulture);
            }
        }

        /// <summary>
        /// Html_Rethrow and Html_Throw further down are unrelated keys despite the shared word.
        /// Reading either returns text only and raises nothing; an exception can only come from the
        /// lookup itself.
        /// </summary>
        internal static string Html_Rethrow
        {
            get
            {
                return ResourceManager.GetString("Html_Rethrow", resourceCulture);
            }
        }

        /// <summary>
        /// The four Html_Retrieve entries (FieldValues, Shortcuts, Text, VersionHistory) each map
        /// one property to one key. They repeat the same getter body with only the literal changed.
        /// </summary>
        internal static string Html_RetrieveFieldValues
        {
            get
            {
                return ResourceManager.GetString("Html_RetrieveFieldValues", resourceCulture);
            }
        }

        internal static string Html_RetrieveShortcuts
        {
            get
            {
                return ResourceManager.GetString("Html_RetrieveShortcuts", resourceCulture);
            }
        }

        internal static string Html_RetrieveText
        {
            get
            {
                return ResourceManager.GetString("Html_RetrieveText", resourceCulture);
            }
        }

        internal static string Html_RetrieveVersionHistory
        {
            get
            {
                return ResourceManager.GetString("Html_RetrieveVersionHistory", resourceCulture);
            }
        }

        /// <summary>
        /// Html_RouteToFolder, Html_RouteToGroup and Html_RouteToUser are three entries.
        /// Html_RoutingDecision and Html_RoutingDecisionBranch follow as a separate pair, so each
        /// of the five needs its own stored text.
        /// </summary>
        internal static string Html_RouteToFolder
        {
            get
            {
                return ResourceManager.GetString("Html_RouteToFolder", resourceCulture);
            }
        }

        internal static string Html_RouteToGroup
        {
            get
            {
                return ResourceManager.GetString("Html_RouteToGroup", resourceCulture);
            }
        }

        internal static string Html_RouteToUser
        {
            get
            {
                return ResourceManager.GetString("Html_RouteToUser", resourceCulture);
            }
        }

        internal static string Html_RoutingDecision
        {
            get
            {
                return ResourceManager.GetString("Html_RoutingDecision", resourceCulture);
            }
        }

        internal static string Html_RoutingDecisionBranch
        {
            get
            {
                return ResourceManager.GetString("Html_RoutingDecisionBranch", resourceCulture);
            }
        }

        /// <summary>
        /// Html_Script and Html_ToolkitScript, further down, are distinct keys. Whatever text is
        /// stored under either is returned without any processing, so markup inside it reaches the
        /// caller exactly as written in the resources.
        /// </summary>
        internal static string Html_Script
        {
            get
            {
                return ResourceManager.GetString("Html_Script", resourceCulture);
            }
        }

        internal static string Html_Sequence
        {
            get
            {
                return ResourceManager.GetString("Html_Sequence", resourceCulture);
            }
        }

        internal static string Html_SetDocumentOwner
        {
            get
            {
                return ResourceManager.GetString("Html_SetDocumentOwner", resourceCulture);
            }
        }

        internal static string Html_SignDocument
        {
            get
            {
                return ResourceManager.GetString("Html_SignDocument", resourceCulture);
            }
        }

        /// <summary>
        /// Html_SimpleSynchronizationSequence is a long single key. Its full length must match the
        /// stored name, and a shortened form would address nothing.
        /// </summary>
        internal static string Html_SimpleSynchronizationSequence
        {
            get
            {
                return ResourceManager.GetString("Html_SimpleSynchronizationSequence", resourceCulture);
            }
        }

        internal static string Html_StreamBriefcase
        {
            get
            {
                return ResourceManager.GetString("Html_StreamBriefcase", resourceCulture);
            }
        }

        internal static string Html_Throw
        {
            get
            {
                return ResourceManager.GetString("Html_Throw", resourceCulture);
            }
        }

        internal static string Html_ToolkitScript
        {
            get
            {
                return ResourceManager.GetString("Html_ToolkitScript", resourceCulture);
            }
        }

        internal static string Html_TrackToken
        {
            get
            {
                return ResourceManager.GetString("Html_TrackToken", resourceCulture);
            }
        }

        /// <summary>
        /// Html_TryCatch, Html_TryCatchCatchBranch and Html_TryCatchTryBranch are three entries.
        /// The two branch keys end in different words, so swapping their literals would exchange
        /// their texts without any error.
        /// </summary>
        internal static string Html_TryCatch
        {
            get
            {
                return ResourceManager.GetString("Html_TryCatch", resourceCulture);
            }
        }

        internal static string Html_TryCatchCatchBranch
        {
            get
            {
                return ResourceManager.GetString("Html_TryCatchCatchBranch", resourceCulture);
            }
        }

        internal static string Html_TryCatchTryBranch
        {
            get
            {
                return ResourceManager.GetString("Html_TryCatchTryBranch", resourceCulture);
            }
        }

        /// <summary>
        /// The four Html_Update entries below each end in Activity, and that suffix is part of the
        /// stored key. Dropping it from the literal would break the lookup even though the property
        /// would still compile.
        /// </summary>
        internal static string Html_UpdateBusinessProcessEntityActivity
        {
            get
            {
                return ResourceManager.GetString("Html_UpdateBusinessProcessEntityActivity", resourceCulture);
            }
        }

        internal static string Html_UpdateParticipantsActivity
        {
            get
            {
                return ResourceManager.GetString("Html_UpdateParticipantsActivity", resourceCulture);
            }
        }

        internal static string Html_UpdateStepDueDateActivity
        {
            get
            {
                return ResourceManager.GetString("Html_UpdateStepDueDateActivity", resourceCulture);
            }
        }

        internal static string Html_UpdateStepInstructionsActivity
        {
            get
            {
                return ResourceManager.GetString("Html_UpdateStepInstructionsActivity", resourceCulture);
            }
        }

        internal static string Html_VersionControl
        {
            get
            {
                return ResourceManager.GetString("Html_VersionControl", resourceCulture);
            }
        }

        /// <summary>
        /// Last of the Html_ group. Past this point the keys change prefix, but the getter pattern
        /// is the same throughout.
        /// </summary>
        internal static string Html_WaitForEntryChange
        {
            get
            {
                return ResourceManager.GetString("Html_WaitForEntryChange", resourceCulture);
            }
        }

        /// <summary>
        /// The getter returns only the message text and performs no check on form data itself. Any
        /// test for an empty value belongs to the code that decides to show this text.
        /// </summary>
        internal static string HttpWebForm_FormDataEmptyString
        {
            get
            {
                return ResourceManager.GetString("HttpWebForm_FormDataEmptyString", resourceCulture);
            }
        }

        internal static string HttpWebForm_Validation_FileTokenNotAlone
        {
            get
            {
                return ResourceManager.GetString("HttpWebForm_Validation_FileTokenNotAlone", resourceCulture);
            }
        }

        /// <summary>
        /// The HttpWebFormActivityProxy_ entries (Desc, FormData, Name) form a set. They are still
        /// three independent lookups, so a culture that lacks one still returns the other two.
        /// </summary>
        internal static string HttpWebFormActivityProxy_Desc
        {
            get
            {
                return ResourceManager.GetString("HttpWebFormActivityProxy_Desc", resourceCulture);
            }
        }

        internal static string HttpWebFormActivityProxy_FormData
        {
            get
            {
                return ResourceManager.GetString("HttpWebFormActivityProxy_FormData", resourceCulture);
            }
        }

        internal static string HttpWebFormActivityProxy_Name
        {
            get
            {
                return ResourceManager.GetString("HttpWebFormActivityProxy_Name", resourceCulture);
            }
        }

        internal static string HttpWebRequest_CookiesDialogTitle
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_CookiesDialogTitle", resourceCulture);
            }
        }

        internal static string HttpWebRequest_CookiesNoBindings
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_CookiesNoBindings", resourceCulture);
            }
        }

        internal static string HttpWebRequest_CookiesNotSelected
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_CookiesNotSelected", resourceCulture);
            }
        }

        /// <summary>
        /// The text comes back raw. If the stored value contains composite-format placeholders,
        /// string.Format has to be applied by the reader; this getter never fills them in.
        /// </summary>
        internal static string HttpWebRequest_ErrorDateTimeNotParseable
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_ErrorDateTimeNotParseable", resourceCulture);
            }
        }

        internal static string HttpWebRequest_ErrorHostHeader
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_ErrorHostHeader", resourceCulture);
            }
        }

        /// <summary>
        /// Holds only message text. Reading it performs no uniqueness test on tokens or anything
        /// else; it is just GetString on the key HttpWebRequest_ErrorTokenNotUnique.
        /// </summary>
        internal static string HttpWebRequest_ErrorTokenNotUnique
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_ErrorTokenNotUnique", resourceCulture);
            }
        }

        internal static string HttpWebRequest_FailedRequestWarning
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_FailedRequestWarning", resourceCulture);
            }
        }

        internal static string HttpWebRequest_HeaderEmptyString
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_HeaderEmptyString", resourceCulture);
            }
        }

        internal static string HttpWebRequest_ResponseHeaderEmptyString
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_ResponseHeaderEmptyString", resourceCulture);
            }
        }

        internal static string HttpWebRequest_ResponseToken
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_ResponseToken", resourceCulture);
            }
        }

        /// <summary>
        /// The key name is long and mixes several words, and it has to match the stored entry
        /// character for character. Under case-sensitive lookup, even Nonrepeatable written as
        /// NonRepeatable would miss.
        /// </summary>
        internal static string HttpWebRequest_WarningNonrepeatableHeaderMultiple
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequest_WarningNonrepeatableHeaderMultiple", resourceCulture);
            }
        }

        /// <summary>
        /// Uses GetObject rather than GetString because the stored value is an object, then applies
        /// an explicit reference cast to System.Drawing.Icon. If the entry holds an Icon, that Icon
        /// is returned. If GetObject returns null, the cast yields null. If the entry holds some
        /// other type, such as a Bitmap, the cast throws InvalidCastException on read.
        /// </summary>
        internal static global::System.Drawing.Icon HttpWebRequestActivity
        {
            get
            {
                // The obj local only splits the fetch from the cast. It performs no type test, so
                // a mismatched type is not caught or converted here.
                object obj = ResourceManager.GetObject("HttpWebRequestActivity", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        /// The HttpWebRequestActivityProxy_ strings run from AdvancedOptions to WebService. Each
        /// one is read on its own, and the Icon property HttpWebRequestActivity above is a separate
        /// entry of a different type.
        /// </summary>
        internal static string HttpWebRequestActivityProxy_AdvancedOptions
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_AdvancedOptions", resourceCulture);
            }
        }

        internal static string HttpWebRequestActivityProxy_Cookies
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_Cookies", resourceCulture);
            }
        }

        /// <summary>
        /// The _Inst suffix is part of the key. HttpWebRequestActivityProxy_Cookies and
        /// HttpWebRequestActivityProxy_Cookies_Inst are two entries with two separate texts.
        /// </summary>
        internal static string HttpWebRequestActivityProxy_Cookies_Inst
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_Cookies_Inst", resourceCulture);
            }
        }

        internal static string HttpWebRequestActivityProxy_Desc
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_Desc", resourceCulture);
            }
        }

        internal static string HttpWebRequestActivityProxy_Name
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_Name", resourceCulture);
            }
        }

        internal static string HttpWebRequestActivityProxy_RequestOptions
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_RequestOptions", resourceCulture);
            }
        }

        internal static string HttpWebRequestActivityProxy_ResultFile
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_ResultFile", resourceCulture);
            }
        }

        internal static string HttpWebRequestActivityProxy_ResultOptions
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_ResultOptions", resourceCulture);
            }
        }

        internal static string HttpWebRequestActivityProxy_WebRequestHeaders
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_WebRequestHeaders", resourceCulture);
            }
        }

        internal static string HttpWebRequestActivityProxy_WebResponseHeaders
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_WebResponseHeaders", resourceCulture);
            }
        }

        internal static string HttpWebRequestActivityProxy_WebService
        {
            get
            {
                return ResourceManager.GetString("HttpWebRequestActivityProxy_WebService", resourceCulture);
            }
        }

        /// <summary>
        /// IfElseBranchActivity_Condition_Inst and IfElseBranchActivity_Condition_Name differ only
        /// in their last segment. The getter passes the whole literal, so each resolves to its own
        /// text.
        /// </summary>
        internal static string IfElseBranchActivity_Condition_Inst
        {
            get
            {
                return ResourceManager.GetString("IfElseBranchActivity_Condition_Inst", resourceCulture);
            }
        }

        internal static string IfElseBranchActivity_Condition_Name
        {
            get
            {
                return ResourceManager.GetString("IfElseBranchActivity_Condition_Name", resourceCulture);
            }
        }

        /// <summary>
        /// The ImportBriefcase_ entries and the ImportBriefcaseActivity_ entries a few properties
        /// down are two distinct key prefixes. Moving a text from one to the other means renaming
        /// both the resource and the literal.
        /// </summary>
        internal static string ImportBriefcase_DestinationPath_Inst
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcase_DestinationPath_Inst", resourceCulture);
            }
        }

        internal static string ImportBriefcase_DestinationPath_Name
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcase_DestinationPath_Name", resourceCulture);
            }
        }

        internal static string ImportBriefcase_ImportPath_Name
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcase_ImportPath_Name", resourceCulture);
            }
        }

        /// <summary>
        /// The three ImportBriefcase_Summary_ keys (Destination, ImportPath, Volume) are fetched
        /// separately. The getters do not combine them, so any joining into one sentence happens in
        /// the reading code.
        /// </summary>
        internal static string ImportBriefcase_Summary_Destination
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcase_Summary_Destination", resourceCulture);
            }
        }

        internal static string ImportBriefcase_Summary_ImportPath
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcase_Summary_ImportPath", resourceCulture);
            }
        }

        internal static string ImportBriefcase_Summary_Volume
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcase_Summary_Volume", resourceCulture);
            }
        }

        internal static string ImportBriefcase_Volume_Name
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcase_Volume_Name", resourceCulture);
            }
        }

        internal static string ImportBriefcaseActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcaseActivity_Desc", resourceCulture);
            }
        }

        internal static string ImportBriefcaseActivity_Name
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcaseActivity_Name", resourceCulture);
            }
        }

        internal static string ImportBriefcaseActivity_ParentEntry_Name
        {
            get
            {
                return ResourceManager.GetString("ImportBriefcaseActivity_ParentEntry_Name", resourceCulture);
            }
        }

        /// <summary>
        /// An Icon entry whose key is exactly ImportEdoc, with no suffix, unlike the ImportEdoc_
        /// strings that follow. The cast behaves as described for HttpWebRequestActivity: null
        /// passes through and a wrong type throws.
        /// </summary>
        internal static global::System.Drawing.Icon ImportEdoc
        {
            get
            {
                object obj = ResourceManager.GetObject("ImportEdoc", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string ImportEdoc_AdditionalOptions_Instructions
        {
            get
            {
                return ResourceManager.GetString("ImportEdoc_AdditionalOptions_Instructions", resourceCulture);
            }
        }

        internal static string ImportEdoc_AdditionalOptions_Name
        {
            get
            {
                return ResourceManager.GetString("ImportEdoc_AdditionalOptions_Name", resourceCulture);
            }
        }

        internal static string ImportEdoc_Entry_Name
        {
            get
            {
                return ResourceManager.GetString("ImportEdoc_Entry_Name", resourceCulture);
            }
        }

        internal static string ImportEdoc_Filepath_Name
        {
            get
            {
                return ResourceManager.GetString("ImportEdoc_Filepath_Name", resourceCulture);
            }
        }

        /// <summary>
        /// This is the first of three ImportEdocConflictResolution_ texts. Each is a separate
        /// lookup, and none of them chooses or applies a resolution.
        /// </summary>
        internal static string ImportEdocConflictResolution_DoNotOverride
        {
            get
            {
                return ResourceManager.GetString("ImportEdocConflictResolution_DoNotOverride", resourceCulture);
            }
        }

        /// <summary>
        /// The key spells OverrideandWarn with a lowercase a, and that spelling is part of both the
        /// property and the key. Under case-sensitive lookup, a literal written as OverrideAndWarn
        /// would fail to match.
        /// </summary>
        internal static string ImportEdocConflictResolution_OverrideandWarn
        {
            get
            {
                return ResourceManager.GetString("ImportEdocConflictResolution_OverrideandWarn", resourceCulture);
            }
        }

        internal static string ImportEdocConflictResolution_OverrideNoWarning
        {
            get
            {
                return ResourceManager.GetString("ImportEdocConflictResolution_OverrideNoWarning", resourceCulture);
            }
        }

        internal static string ImportEdocProxy_Desc
        {
            get
            {
                return ResourceManager.GetString("ImportEdocProxy_Desc", resourceCulture);
            }
        }

        internal static string ImportEdocProxy_Name
        {
            get
            {
                return ResourceManager.GetString("ImportEdocProxy_Name", resourceCulture);
            }
        }

        /// <summary>
        /// Another GetObject and Icon cast pair, keyed InfoTag. Like every Icon getter here, it
        /// returns whatever GetObject yields cast to Icon, with no fallback image when the entry is
        /// missing.
        /// </summary>
        internal static global::System.Drawing.Icon InfoTag
        {
            get
            {
                object obj = ResourceManager.GetObject("InfoTag", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string InitiatorDefaultFolder
        {
            get
            {
                return ResourceManager.GetString("InitiatorDefaultFolder", resourceCulture);
            }
        }

        internal static string InputEntryConditionTarget
        {
            get
            {
                return ResourceManager.GetString("InputEntryConditionTarget", resourceCulture);
            }
        }

        /// <summary>
        /// InstructionsToken, IsOverDueToken, IterationToken and LastNameToken, further down, are
        /// plain strings despite the Token suffix. Each getter returns the stored text and does
        /// nothing else with it.
        /// </summary>
        internal static string InstructionsToken
        {
            get
            {
                return ResourceManager.GetString("InstructionsToken", resourceCulture);
            }
        }

        internal static string InvalidCellValue
        {
            get
            {
                return ResourceManager.GetString("InvalidCellValue", resourceCulture);
            }
        }

        /// <summary>
        /// The key and property both start with a lowercase i, unlike the InvokeWorkflowActivity_
        /// strings that follow. Under case-sensitive lookup, that casing must match the stored name
        /// for the icon to be found.
        /// </summary>
        internal static global::System.Drawing.Icon invokeWorkflow
        {
            get
            {
                object obj = ResourceManager.GetObject("invokeWorkflow", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string InvokeWorkflowActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("InvokeWorkflowActivity_Desc", resourceCulture);
            }
        }

        internal static string InvokeWorkflowActivity_EntryRefresh_Name
        {
            get
            {
                return ResourceManager.GetString("InvokeWorkflowActivity_EntryRefresh_Name", resourceCulture);
            }
        }

        internal static string InvokeWorkflowActivity_Name
        {
            get
            {
                return ResourceManager.GetString("InvokeWorkflowActivity_Name", resourceCulture);
            }
        }

        internal static string InvokeWorkflowActivity_PassedEntry_Name
        {
            get
            {
                return ResourceManager.GetString("InvokeWorkflowActivity_PassedEntry_Name", resourceCulture);
            }
        }

        /// <summary>
        /// InvokeWorkflowActivity_Summary and InvokeWorkflowActivity_Summary2 are two independent
        /// keys, and the trailing 2 is part of the literal. Nothing here chooses between them.
        /// </summary>
        internal static string InvokeWorkflowActivity_Summary
        {
            get
            {
                return ResourceManager.GetString("InvokeWorkflowActivity_Summary", resourceCulture);
            }
        }

        internal static string InvokeWorkflowActivity_Summary2
        {
            get
            {
                return ResourceManager.GetString("InvokeWorkflowActivity_Summary2", resourceCulture);
            }
        }

        internal static string InvokeWorkflowActivity_SyncMode_Name
        {
            get
            {
                return ResourceManager.GetString("InvokeWorkflowActivity_SyncMode_Name", resourceCulture);
            }
        }

        internal static string InvokeWorkflowActivity_Workflow_Name
        {
            get
            {
                return ResourceManager.GetString("InvokeWorkflowActivity_Workflow_Name", resourceCulture);
            }
        }

        internal static string InvokeWorkflowActivity_WorkflowServer_Name
        {
            get
            {
                return ResourceManager.GetString("InvokeWorkflowActivity_WorkflowServer_Name", resourceCulture);
            }
        }

        internal static string IsOverDueToken
        {
            get
            {
                return ResourceManager.GetString("IsOverDueToken", resourceCulture);
            }
        }

        internal static string IterationToken
        {
            get
            {
                return ResourceManager.GetString("IterationToken", resourceCulture);
            }
        }

        internal static string JPath_ShowTest
        {
            get
            {
                return ResourceManager.GetString("JPath_ShowTest", resourceCulture);
            }
        }

        /// <summary>
        /// Returns the object fetched under the key named key, cast to byte[]. A null result stays
        /// null and any other stored type throws InvalidCastException. The getter does not inspect
        /// or copy the array; whether repeated reads share one array is decided inside GetObject.
        /// </summary>
        internal static byte[] key
        {
            get
            {
                object obj = ResourceManager.GetObject("key", resourceCulture);
                return ((byte[])(obj));
            }
        }

        /// <summary>
        /// KnownRequestHeaders and KnownResponseHeaders, below, are each returned as one string.
        /// The getter splits nothing, so any list held in the text has to be parsed by the reader.
        /// </summary>
        internal static string KnownRequestHeaders
        {
            get
            {
                return ResourceManager.GetString("KnownRequestHeaders", resourceCulture);
            }
        }

        internal static string KnownResponseHeaders
        {
            get
            {
                return ResourceManager.GetString("KnownResponseHeaders", resourceCulture);
            }
        }

        internal static string LastNameToken
        {
            get
            {
                return ResourceManager.GetString("LastNameToken", resourceCulture);
            }
        }

        /// <summary>
        /// LookupGroup is an Icon property, while the LookupGroup_ entries that follow are strings.
        /// They are different resource entries that only share a prefix, read with GetObject and
        /// GetString respectively.
        /// </summary>
        internal static global::System.Drawing.Icon LookupGroup
        {
            get
            {
                object obj = ResourceManager.GetObject("LookupGroup", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string LookupGroup_Description
        {
            get
            {
                return ResourceManager.GetString("LookupGroup_Description", resourceCulture);
            }
        }

        internal static string LookupGroup_DisplayName
        {
            get
            {
                return ResourceManager.GetString("LookupGroup_DisplayName", resourceCulture);
            }
        }

        internal static string LookupGroup_Group
        {
            get
            {
                return ResourceManager.GetString("LookupGroup_Group", resourceCulture);
            }
        }

        internal static string LookupGroup_GroupEmail
        {
            get
            {
                return ResourceManager.GetString("LookupGroup_GroupEmail", resourceCulture);
            }
        }

        internal static string LookupGroup_GroupMembers
        {
            get
            {
                return ResourceManager.GetString("LookupGroup_GroupMembers", resourceCulture);
            }
        }

        /// <summary>
        /// LookupGroup_ResultCount, LookupManager_ResultCount and LookupTrustee_ResultsFound are
        /// three separate texts. Any count inserted into them is supplied by whoever formats the
        /// returned string.
        /// </summary>
        internal static string LookupGroup_ResultCount
        {
            get
            {
                return ResourceManager.GetString("LookupGroup_ResultCount", resourceCulture);
            }
        }

        internal static string LookupGroup_RetrieveGroupMembers
        {
            get
            {
                return ResourceManager.GetString("LookupGroup_RetrieveGroupMembers", resourceCulture);
            }
        }

        internal static string LookupGroup_RetrieveGroupMembers_Instructions
        {
            get
            {
                return ResourceManager.GetString("LookupGroup_RetrieveGroupMembers_Instructions", resourceCulture);
            }
        }

        internal static string LookupManager_Description
        {
            get
            {
                return ResourceManager.GetString("LookupManager_Description", resourceCulture);
            }
        }

        internal static string LookupManager_DisplayName
        {
            get
            {
                return ResourceManager.GetString("LookupManager_DisplayName", resourceCulture);
            }
        }

        internal static string LookupManager_Manager
        {
            get
            {
                return ResourceManager.GetString("LookupManager_Manager", resourceCulture);
            }
        }

        internal static string LookupManager_Managers
        {
            get
            {
                return ResourceManager.GetString("LookupManager_Managers", resourceCulture);
            }
        }

        internal static string LookupManager_ResultCount
        {
            get
            {
                return ResourceManager.GetString("LookupManager_ResultCount", resourceCulture);
            }
        }

        /// <summary>
        /// LookupManagers is plural, while the LookupManager_ strings above are singular. The two
        /// spellings address different entries, and this one is fetched as an Icon.
        /// </summary>
        internal static global::System.Drawing.Icon LookupManagers
        {
            get
            {
                object obj = ResourceManager.GetObject("LookupManagers", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string LookupTrustee_FolderOptions
        {
            get
            {
                return ResourceManager.GetString("LookupTrustee_FolderOptions", resourceCulture);
            }
        }

        internal static string LookupTrustee_Options
        {
            get
            {
                return ResourceManager.GetString("LookupTrustee_Options", resourceCulture);
            }
        }

        internal static string LookupTrustee_ResultsFound
        {
            get
            {
                return ResourceManager.GetString("LookupTrustee_ResultsFound", resourceCulture);
            }
        }

        /// <summary>
        /// The LookupTrusteeEC_ keys are split by trustee kind: Group, Manager and User. Each
        /// combination of kind and suffix is its own entry, and the Manager kind has no Exact,
        /// FindBy or Search key here.
        /// </summary>
        internal static string LookupTrusteeEC_Group_Exact
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_Group_Exact", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_Group_FindBy
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_Group_FindBy", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_Group_FolderInstructions
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_Group_FolderInstructions", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_Group_Instructions
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_Group_Instructions", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_Group_Search
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_Group_Search", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_Manager_FolderInstructions
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_Manager_FolderInstructions", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_Manager_Instructions
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_Manager_Instructions", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_User_Exact
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_User_Exact", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_User_FindBy
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_User_FindBy", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_User_FolderInstructions
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_User_FolderInstructions", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_User_Instructions
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_User_Instructions", resourceCulture);
            }
        }

        internal static string LookupTrusteeEC_User_Search
        {
            get
            {
                return ResourceManager.GetString("LookupTrusteeEC_User_Search", resourceCulture);
            }
        }

        /// <summary>
        /// A lowercase l begins both the property and the key, as with invokeWorkflow. The
        /// LookupUser_ strings that follow start with a capital L and are separate entries.
        /// </summary>
        internal static global::System.Drawing.Icon lookupUser
        {
            get
            {
                object obj = ResourceManager.GetObject("lookupUser", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string LookupUser_Description
        {
            get
            {
                return ResourceManager.GetString("LookupUser_Description", resourceCulture);
            }
        }

        internal static string LookupUser_DisplayName
        {
            get
            {
                return ResourceManager.GetString("LookupUser_DisplayName", resourceCulture);
            }
        }

        internal static string LookupUser_User
        {
            get
            {
                return ResourceManager.GetString("LookupUser_User", resourceCulture);
            }
        }

        /// <summary>
        /// LoopCheckType_After and LoopCheckType_Before are independent getters. Adding another
        /// option means adding a new property with a matching new key; neither getter lists the
        /// options.
        /// </summary>
        internal static string LoopCheckType_After
        {
            get
            {
                return ResourceManager.GetString("LoopCheckType_After", resourceCulture);
            }
        }

        internal static string LoopCheckType_Before
        {
            get
            {
                return ResourceManager.GetString("LoopCheckType_Before", resourceCulture);
            }
        }

        /// <summary>
        /// The last Icon property in this group. It uses the same GetObject lookup and Icon cast,
        /// so its null and wrong-type behavior matches the other Icon getters.
        /// </summary>
        internal static global::System.Drawing.Icon LowPriority
        {
            get
            {
                object obj = ResourceManager.GetObject("LowPriority", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static string ManageRoles_Instructions
        {
            get
            {
                return ResourceManager.GetString("ManageRoles_Instructions", resourceCulture);
            }
        }

        internal static string ManageRoles_Title
        {
            get
            {
                return ResourceManager.GetString("ManageRoles_Title", resourceCulture);
            }
        }

        /// <summary>
        /// ManageServers and ManageTrusteeDirectories have no suffix, while ManageRoles_ splits
        /// into _Instructions and _Title. The key names stay inconsistent in form, and each must
        /// match its stored entry exactly.
        /// </summary>
        internal static string ManageServers
        {
            get
            {
                return ResourceManager.GetString("ManageServers", resourceCulture);
            }
        }

        internal static string ManageTrusteeDirectories
        {
            get
            {
                return ResourceManager.GetString("ManageTrusteeDirectories", resourceCulture);
            }
        }

        internal static string MergingLbl
        {
            get
            {
                return ResourceManager.GetString("MergingLbl", resourceCulture);
            }
        }

        /// <summary>
        /// The five MergingOptionsTooltip_ keys (Append, Cascade, None, Replace, ReplaceAnnotation)
        /// are each looked up alone. ReplaceAnnotation is a separate entry and does not extend or
        /// fall back to Replace.
        /// </summary>
        internal static string MergingOptionsTooltip_Append
        {
            get
            {
                return ResourceManager.GetString("MergingOptionsTooltip_Append", resourceCulture);
            }
        }

        internal static string MergingOptionsTooltip_Cascade
        {
            get
            {
                return ResourceManager.GetString("MergingOptionsTooltip_Cascade", resourceCulture);
            }
        }

        internal static string MergingOptionsTooltip_None
        {
            get
            {
                return ResourceManager.GetString("MergingOptionsTooltip_None", resourceCulture);
            }
        }

        internal static string MergingOptionsTooltip_Replace
        {
            get
            {
                return ResourceManager.GetString("MergingOptionsTooltip_Replace", resourceCulture);
            }
        }

        internal static string MergingOptionsTooltip_ReplaceAnnotation
        {
            get
            {
                return ResourceManager.GetString("MergingOptionsTooltip_ReplaceAnnotation", resourceCulture);
            }
        }

        /// <summary>
        /// Last property in this part of the class. A new key added after it follows the same
        /// pattern: a static getter whose literal equals the property name, paired with a resource
        /// entry of that name.
        /// </summary>
        internal static string Metadata_AddJournalEntry
        {
            get
            {
                return ResourceManager.GetString("Metadata_AddJournalEntry", resourceCulture);
            }
        }
    }
}
