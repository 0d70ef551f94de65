/*
 * Exposes localized strings, icons and one bitmap as static read-only properties, each resolved on
 * every read. A read passes a fixed key literal and the shared resourceCulture value to
 * ResourceManager. String properties call GetString and return its result unchanged. Image
 * properties call GetObject and cast the result, to System.Drawing.Icon in most cases and to
 * System.Drawing.Bitmap for ValidationErrorMini. Nothing is cached here, so two reads of one
 * property repeat the lookup and follow whatever resourceCulture holds at that moment.
 */
namespace Obnevio.Workflow {
    internal partial class Resources {
        
        /// <summary>
        /// No string property has a backing field; the key literal alone ties it to its resource
        /// entry. Renaming the property leaves the lookup unchanged, but editing the literal points
        /// the lookup at a different entry.
        /// </summary>
        internal static string UpdateStepInstructionsActivity_Desc {
            get {
                // resourceCulture is read at call time rather than captured. For example, if it
                // changes between two reads, the second read returns text for the new culture.
                return ResourceManager.GetString("UpdateStepInstructionsActivity_Desc", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key differs from the next one only by the suffix InstructionsToUpdate. If an edit
        /// drops that suffix, both properties fetch the same entry and return identical text.
        /// </summary>
        internal static string UpdateStepInstructionsActivity_Instructions {
            get {
                return ResourceManager.GetString("UpdateStepInstructionsActivity_Instructions", resourceCulture);
            }
        }
        
        internal static string UpdateStepInstructionsActivity_InstructionsToUpdate {
            get {
                return ResourceManager.GetString("UpdateStepInstructionsActivity_InstructionsToUpdate", resourceCulture);
            }
        }
        
        internal static string UpdateStepInstructionsActivity_Name {
            get {
                return ResourceManager.GetString("UpdateStepInstructionsActivity_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// The keys in the UpdateStepInstructionsActivity group are looked up independently. A
        /// lookup that finds nothing for one of them does not stop the others from resolving.
        /// </summary>
        internal static string UpdateStepInstructionsActivity_Step {
            get {
                return ResourceManager.GetString("UpdateStepInstructionsActivity_Step", resourceCulture);
            }
        }

        /// <summary>
        /// Image entries come back from GetObject typed as object, so the cast that follows is the
        /// only point where a type mismatch shows up.
        /// </summary>
        internal static System.Drawing.Icon userGroup {
            get {
                object obj = ResourceManager.GetObject("userGroup", resourceCulture);
                // A null lookup result passes through the cast as null, so the caller receives
                // null rather than an exception. An entry holding a non-Icon object instead makes
                // this cast throw InvalidCastException on every read.
                return ((System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        /// The key is written with a leading capital, unlike userGroup above. Each literal must
        /// match its entry name as stored, because no key is derived from the property name.
        /// </summary>
        internal static System.Drawing.Icon UserManagement {
            get {
                object obj = ResourceManager.GetObject("UserManagement", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string UserToken {
            get {
                return ResourceManager.GetString("UserToken", resourceCulture);
            }
        }
        
        /// <summary>
        /// The stored format text is returned as-is, and no arguments are applied here. If a caller
        /// hands it to string.Format with fewer arguments than the text has placeholders, that call
        /// throws FormatException.
        /// </summary>
        internal static string UserTokenFullNameFormat {
            get {
                return ResourceManager.GetString("UserTokenFullNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// This entry and the one after it are separate lookups, so each message can be edited
        /// without touching the other.
        /// </summary>
        internal static string Validation_WASearchUrl_SearchNameEmpty {
            get {
                return ResourceManager.GetString("Validation_WASearchUrl_SearchNameEmpty", resourceCulture);
            }
        }
        
        internal static string Validation_WASearchUrl_SearchQueryEmpty {
            get {
                return ResourceManager.GetString("Validation_WASearchUrl_SearchQueryEmpty", resourceCulture);
            }
        }
        
        internal static string Validation_Web_NoServer {
            get {
                return ResourceManager.GetString("Validation_Web_NoServer", resourceCulture);
            }
        }
        
        internal static string Validation_Web_ServerNotFound {
            get {
                return ResourceManager.GetString("Validation_Web_ServerNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// ValidationCreate, ValidationTerminate and ValidationWarning are spread apart by
        /// alphabetical order but are read the same way. Each one depends only on its own key.
        /// </summary>
        internal static string ValidationCreate {
            get {
                return ResourceManager.GetString("ValidationCreate", resourceCulture);
            }
        }
        
        /// <summary>
        /// The format text is returned unformatted; filling its placeholders is left to whoever
        /// reads it, with the same argument-count rule as UserTokenFullNameFormat.
        /// </summary>
        internal static string ValidationError_PropertyFormat {
            get {
                return ResourceManager.GetString("ValidationError_PropertyFormat", resourceCulture);
            }
        }

        /// <summary>
        /// Unlike the Icon properties around it, this one casts to System.Drawing.Bitmap. Its entry
        /// must therefore hold a bitmap; an icon stored under this key throws InvalidCastException
        /// when read.
        /// </summary>
        internal static System.Drawing.Bitmap ValidationErrorMini {
            get {
                object obj = ResourceManager.GetObject("ValidationErrorMini", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ValidationTerminate {
            get {
                return ResourceManager.GetString("ValidationTerminate", resourceCulture);
            }
        }
        
        internal static string ValidationWarning {
            get {
                return ResourceManager.GetString("ValidationWarning", resourceCulture);
            }
        }

        /// <summary>
        /// This lower-case key names an image entry, while the VersionControl_ keys below name
        /// strings. These are distinct entries even though the words match apart from case and
        /// suffix.
        /// </summary>
        internal static System.Drawing.Icon versionControl {
            get {
                object obj = ResourceManager.GetObject("versionControl", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string VersionControl_Entry_Name {
            get {
                return ResourceManager.GetString("VersionControl_Entry_Name", resourceCulture);
            }
        }
        
        internal static string VersionControl_Options_Name {
            get {
                return ResourceManager.GetString("VersionControl_Options_Name", resourceCulture);
            }
        }
        
        internal static string VersionControlActivity_Desc {
            get {
                return ResourceManager.GetString("VersionControlActivity_Desc", resourceCulture);
            }
        }
        
        internal static string VersionControlActivity_Name {
            get {
                return ResourceManager.GetString("VersionControlActivity_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// VersionLabelAction_Append, _Clear and _Replace are three separate lookups. Adding a
        /// fourth option needs a new property and a matching entry, because no property here
        /// enumerates keys.
        /// </summary>
        internal static string VersionLabelAction_Append {
            get {
                return ResourceManager.GetString("VersionLabelAction_Append", resourceCulture);
            }
        }
        
        internal static string VersionLabelAction_Clear {
            get {
                return ResourceManager.GetString("VersionLabelAction_Clear", resourceCulture);
            }
        }
        
        internal static string VersionLabelAction_Replace {
            get {
                return ResourceManager.GetString("VersionLabelAction_Replace", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Vertical_Position_ trio follows the same pattern: one key per value, each resolved
        /// on its own read.
        /// </summary>
        internal static string Vertical_Position_Bottom {
            get {
                return ResourceManager.GetString("Vertical_Position_Bottom", resourceCulture);
            }
        }
        
        internal static string Vertical_Position_Middle {
            get {
                return ResourceManager.GetString("Vertical_Position_Middle", resourceCulture);
            }
        }
        
        internal static string Vertical_Position_Top {
            get {
                return ResourceManager.GetString("Vertical_Position_Top", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two VolumeLookupType_ keys share a prefix but not an entry. Changing the text of one
        /// leaves the other as it was.
        /// </summary>
        internal static string VolumeLookupType_ByName {
            get {
                return ResourceManager.GetString("VolumeLookupType_ByName", resourceCulture);
            }
        }
        
        internal static string VolumeLookupType_ParentVolume {
            get {
                return ResourceManager.GetString("VolumeLookupType_ParentVolume", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each WaitConditionToken_ property re-reads its entry on every access. A caller that
        /// needs the text repeatedly can keep the returned string rather than calling again.
        /// </summary>
        internal static string WaitConditionToken_Duration {
            get {
                return ResourceManager.GetString("WaitConditionToken_Duration", resourceCulture);
            }
        }
        
        internal static string WaitConditionToken_EventUser {
            get {
                return ResourceManager.GetString("WaitConditionToken_EventUser", resourceCulture);
            }
        }
        
        internal static string WaitConditionToken_InitiallySatisfied {
            get {
                return ResourceManager.GetString("WaitConditionToken_InitiallySatisfied", resourceCulture);
            }
        }

        /// <summary>
        /// WaitEntryChange_ and WaitForEntryChange_ are different key prefixes. A property has to
        /// use the exact prefix its entry was stored under.
        /// </summary>
        internal static string WaitEntryChange_Condition_Name {
            get {
                return ResourceManager.GetString("WaitEntryChange_Condition_Name", resourceCulture);
            }
        }
        
        internal static string WaitEntryChange_Desc {
            get {
                return ResourceManager.GetString("WaitEntryChange_Desc", resourceCulture);
            }
        }
        
        internal static string WaitEntryChange_Name {
            get {
                return ResourceManager.GetString("WaitEntryChange_Name", resourceCulture);
            }
        }

        internal static string WaitForEntryChange_Entry_Name {
            get {
                return ResourceManager.GetString("WaitForEntryChange_Entry_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key ends in Changed, while the neighbouring keys use Change. The literal must keep
        /// that spelling to match its entry.
        /// </summary>
        internal static string WaitForEntryChanged_EditorInstructions {
            get {
                return ResourceManager.GetString("WaitForEntryChanged_EditorInstructions", resourceCulture);
            }
        }

        internal static string Web_ManageServers {
            get {
                return ResourceManager.GetString("Web_ManageServers", resourceCulture);
            }
        }

        internal static string Web_WebService_Name {
            get {
                return ResourceManager.GetString("Web_WebService_Name", resourceCulture);
            }
        }

        /// <summary>
        /// The key webAccess starts with a lower-case letter, like the other image keys userGroup,
        /// webLink and webService. The WebAccess_ string keys below are separate entries.
        /// </summary>
        internal static System.Drawing.Icon webAccess {
            get {
                object obj = ResourceManager.GetObject("webAccess", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string WebAccess_Action {
            get {
                return ResourceManager.GetString("WebAccess_Action", resourceCulture);
            }
        }
        
        internal static string WebAccess_CreatingItem {
            get {
                return ResourceManager.GetString("WebAccess_CreatingItem", resourceCulture);
            }
        }
        
        internal static string WebAccess_SearchTokenTitle {
            get {
                return ResourceManager.GetString("WebAccess_SearchTokenTitle", resourceCulture);
            }
        }

        internal static string WebAccess_StartingUrl {
            get {
                return ResourceManager.GetString("WebAccess_StartingUrl", resourceCulture);
            }
        }
        
        internal static string WebAccess_TokenTitle {
            get {
                return ResourceManager.GetString("WebAccess_TokenTitle", resourceCulture);
            }
        }
        
        internal static string WebAccessActivity_Desc {
            get {
                return ResourceManager.GetString("WebAccessActivity_Desc", resourceCulture);
            }
        }
        
        internal static string WebAccessActivity_MobileHost {
            get {
                return ResourceManager.GetString("WebAccessActivity_MobileHost", resourceCulture);
            }
        }
        
        internal static string WebAccessActivity_Name {
            get {
                return ResourceManager.GetString("WebAccessActivity_Name", resourceCulture);
            }
        }
        
        internal static string WebAccessActivity_SearchUrls_Name {
            get {
                return ResourceManager.GetString("WebAccessActivity_SearchUrls_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// A second format entry; like the others, it is returned unformatted, so the caller
        /// supplies the values for its placeholders.
        /// </summary>
        internal static string WebAccessActivity_Summary_Format {
            get {
                return ResourceManager.GetString("WebAccessActivity_Summary_Format", resourceCulture);
            }
        }
        
        internal static string WebAccessActivity_Urls_Name {
            get {
                return ResourceManager.GetString("WebAccessActivity_Urls_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// The WebAccessLinkOption_ properties from here down to ViewVersionControl each read one
        /// entry. None of them falls back to another key when its own lookup returns nothing.
        /// </summary>
        internal static string WebAccessLinkOption_EDoc_Default {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_EDoc_Default", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_EDoc_DocViewer {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_EDoc_DocViewer", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_EDoc_Download {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_EDoc_Download", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_EDoc_OfficePlugin {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_EDoc_OfficePlugin", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_None {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_None", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_ViewDigitalSignatures {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_ViewDigitalSignatures", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_ViewFields {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_ViewFields", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_ViewLinkGroups {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_ViewLinkGroups", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_ViewLinks {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_ViewLinks", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_ViewTags {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_ViewTags", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkOption_ViewVersionControl {
            get {
                return ResourceManager.GetString("WebAccessLinkOption_ViewVersionControl", resourceCulture);
            }
        }
        
        /// <summary>
        /// The WebAccessLinkType_ keys are resolved the same way, and their order here is
        /// alphabetical. Nothing depends on that order.
        /// </summary>
        internal static string WebAccessLinkType_CheckinDocument {
            get {
                return ResourceManager.GetString("WebAccessLinkType_CheckinDocument", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkType_CheckoutDocument {
            get {
                return ResourceManager.GetString("WebAccessLinkType_CheckoutDocument", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkType_Default {
            get {
                return ResourceManager.GetString("WebAccessLinkType_Default", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkType_SearchName {
            get {
                return ResourceManager.GetString("WebAccessLinkType_SearchName", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkType_SearchQuery {
            get {
                return ResourceManager.GetString("WebAccessLinkType_SearchQuery", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkType_ViewEntry {
            get {
                return ResourceManager.GetString("WebAccessLinkType_ViewEntry", resourceCulture);
            }
        }
        
        internal static string WebAccessLinkType_ViewMetadata {
            get {
                return ResourceManager.GetString("WebAccessLinkType_ViewMetadata", resourceCulture);
            }
        }
        
        /// <summary>
        /// WebAccessURL and WebLinkURL further down are separate keys with the same URL suffix, so
        /// each entry is edited independently.
        /// </summary>
        internal static string WebAccessURL {
            get {
                return ResourceManager.GetString("WebAccessURL", resourceCulture);
            }
        }

        internal static string WebForm_CreatingItem {
            get {
                return ResourceManager.GetString("WebForm_CreatingItem", resourceCulture);
            }
        }
        
        internal static string WebForm_DefaultFieldName {
            get {
                return ResourceManager.GetString("WebForm_DefaultFieldName", resourceCulture);
            }
        }
        
        internal static string WebForm_NewPart {
            get {
                return ResourceManager.GetString("WebForm_NewPart", resourceCulture);
            }
        }
        
        internal static string WebFormActivity_AutoConfigured {
            get {
                return ResourceManager.GetString("WebFormActivity_AutoConfigured", resourceCulture);
            }
        }
        
        internal static string WebFormFieldTypesEnum_File {
            get {
                return ResourceManager.GetString("WebFormFieldTypesEnum_File", resourceCulture);
            }
        }
        
        internal static string WebFormFieldTypesEnum_MultipartMixed {
            get {
                return ResourceManager.GetString("WebFormFieldTypesEnum_MultipartMixed", resourceCulture);
            }
        }
        
        internal static string WebFormFieldTypesEnum_Text {
            get {
                return ResourceManager.GetString("WebFormFieldTypesEnum_Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is an Icon image, unlike the WebLink_ string entries that follow; the same null and
        /// cast rules as userGroup apply.
        /// </summary>
        internal static System.Drawing.Icon webLink {
            get {
                object obj = ResourceManager.GetObject("webLink", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string WebLink_CreatingItem {
            get {
                return ResourceManager.GetString("WebLink_CreatingItem", resourceCulture);
            }
        }

        internal static string WebLink_DatabaseId {
            get {
                return ResourceManager.GetString("WebLink_DatabaseId", resourceCulture);
            }
        }

        internal static string WebLink_StartingUrl {
            get {
                return ResourceManager.GetString("WebLink_StartingUrl", resourceCulture);
            }
        }
        
        internal static string WebLink_TokenTitle {
            get {
                return ResourceManager.GetString("WebLink_TokenTitle", resourceCulture);
            }
        }
        
        internal static string WebLinkActivity_Desc {
            get {
                return ResourceManager.GetString("WebLinkActivity_Desc", resourceCulture);
            }
        }
        
        internal static string WebLinkActivity_Name {
            get {
                return ResourceManager.GetString("WebLinkActivity_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// Another format entry returned unformatted, with the same placeholder rule as the other
        /// _Format keys.
        /// </summary>
        internal static string WebLinkActivity_Summary_Format {
            get {
                return ResourceManager.GetString("WebLinkActivity_Summary_Format", resourceCulture);
            }
        }
        
        internal static string WebLinkActivity_Urls_Name {
            get {
                return ResourceManager.GetString("WebLinkActivity_Urls_Name", resourceCulture);
            }
        }
        
        internal static string WebLinkURL {
            get {
                return ResourceManager.GetString("WebLinkURL", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text comes back as stored; this property does not parse it into a number or a time
        /// span.
        /// </summary>
        internal static string WebRequest_Timeout {
            get {
                return ResourceManager.GetString("WebRequest_Timeout", resourceCulture);
            }
        }
        
        /// <summary>
        /// The WebRequestAcceptType_ keys, Custom through XML, are one lookup apiece. A missing
        /// entry affects only the property that reads it.
        /// </summary>
        internal static string WebRequestAcceptType_Custom {
            get {
                return ResourceManager.GetString("WebRequestAcceptType_Custom", resourceCulture);
            }
        }
        
        internal static string WebRequestAcceptType_HTML {
            get {
                return ResourceManager.GetString("WebRequestAcceptType_HTML", resourceCulture);
            }
        }
        
        internal static string WebRequestAcceptType_JSON {
            get {
                return ResourceManager.GetString("WebRequestAcceptType_JSON", resourceCulture);
            }
        }
        
        internal static string WebRequestAcceptType_Text {
            get {
                return ResourceManager.GetString("WebRequestAcceptType_Text", resourceCulture);
            }
        }
        
        internal static string WebRequestAcceptType_XML {
            get {
                return ResourceManager.GetString("WebRequestAcceptType_XML", resourceCulture);
            }
        }
        
        internal static string WebRequestContentLengthToken {
            get {
                return ResourceManager.GetString("WebRequestContentLengthToken", resourceCulture);
            }
        }
        
        internal static string WebRequestContentToken {
            get {
                return ResourceManager.GetString("WebRequestContentToken", resourceCulture);
            }
        }
        
        /// <summary>
        /// The five WebRequestHttpMethod_ properties each fetch their own entry. Adding another
        /// option needs both a new property and a new entry.
        /// </summary>
        internal static string WebRequestHttpMethod_Delete {
            get {
                return ResourceManager.GetString("WebRequestHttpMethod_Delete", resourceCulture);
            }
        }
        
        internal static string WebRequestHttpMethod_Get {
            get {
                return ResourceManager.GetString("WebRequestHttpMethod_Get", resourceCulture);
            }
        }
        
        internal static string WebRequestHttpMethod_Patch {
            get {
                return ResourceManager.GetString("WebRequestHttpMethod_Patch", resourceCulture);
            }
        }
        
        internal static string WebRequestHttpMethod_Post {
            get {
                return ResourceManager.GetString("WebRequestHttpMethod_Post", resourceCulture);
            }
        }
        
        internal static string WebRequestHttpMethod_Put {
            get {
                return ResourceManager.GetString("WebRequestHttpMethod_Put", resourceCulture);
            }
        }
        
        /// <summary>
        /// The WebRequest...Token keys are read like any other string entry. Whatever placeholder
        /// syntax their text holds is not interpreted here.
        /// </summary>
        internal static string WebRequestResponseDescriptionToken {
            get {
                return ResourceManager.GetString("WebRequestResponseDescriptionToken", resourceCulture);
            }
        }
        
        internal static string WebRequestResponseStatusToken {
            get {
                return ResourceManager.GetString("WebRequestResponseStatusToken", resourceCulture);
            }
        }
        
        internal static string WebRequestSucceededToken {
            get {
                return ResourceManager.GetString("WebRequestSucceededToken", resourceCulture);
            }
        }

        /// <summary>
        /// Same Icon cast as the other image properties: a null result gives null, and a wrong
        /// object type throws on read.
        /// </summary>
        internal static System.Drawing.Icon webService {
            get {
                object obj = ResourceManager.GetObject("webService", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string WebServiceActivity_Authentication_Name {
            get {
                return ResourceManager.GetString("WebServiceActivity_Authentication_Name", resourceCulture);
            }
        }
        
        internal static string WebServiceActivity_Desc {
            get {
                return ResourceManager.GetString("WebServiceActivity_Desc", resourceCulture);
            }
        }
        
        internal static string WebServiceActivity_Name {
            get {
                return ResourceManager.GetString("WebServiceActivity_Name", resourceCulture);
            }
        }
        
        internal static string WebServiceActivity_Script_Name {
            get {
                return ResourceManager.GetString("WebServiceActivity_Script_Name", resourceCulture);
            }
        }

        internal static string WebServiceActivity_WebService_Name {
            get {
                return ResourceManager.GetString("WebServiceActivity_WebService_Name", resourceCulture);
            }
        }

        /// <summary>
        /// WebUrl_NameConflict and WebUrl_NoName are independent message entries, read the same
        /// way.
        /// </summary>
        internal static string WebUrl_NameConflict {
            get {
                return ResourceManager.GetString("WebUrl_NameConflict", resourceCulture);
            }
        }

        internal static string WebUrl_NoName {
            get {
                return ResourceManager.GetString("WebUrl_NoName", resourceCulture);
            }
        }

        /// <summary>
        /// Weeks and Years at the end use bare keys without a prefix. They resolve exactly like the
        /// prefixed keys.
        /// </summary>
        internal static string Weeks {
            get {
                return ResourceManager.GetString("Weeks", resourceCulture);
            }
        }

        /// <summary>
        /// WFCSharpScript, WFScriptFolder and WFVBScript all cast to Icon. Each entry therefore has
        /// to be stored as an icon, not as a bitmap.
        /// </summary>
        internal static System.Drawing.Icon WFCSharpScript {
            get {
                object obj = ResourceManager.GetObject("WFCSharpScript", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string WFScriptActivity_Desc {
            get {
                return ResourceManager.GetString("WFScriptActivity_Desc", resourceCulture);
            }
        }

        internal static string WFScriptActivity_EntryInformation_Name {
            get {
                return ResourceManager.GetString("WFScriptActivity_EntryInformation_Name", resourceCulture);
            }
        }

        internal static string WFScriptActivity_Language_Name {
            get {
                return ResourceManager.GetString("WFScriptActivity_Language_Name", resourceCulture);
            }
        }
        
        internal static string WFScriptActivity_Name {
            get {
                return ResourceManager.GetString("WFScriptActivity_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// WFScriptActivity_Script_Advanced and WFScriptActivity_Script_Name share the Script_
        /// prefix but are separate keys.
        /// </summary>
        internal static string WFScriptActivity_Script_Advanced {
            get {
                return ResourceManager.GetString("WFScriptActivity_Script_Advanced", resourceCulture);
            }
        }
        
        internal static string WFScriptActivity_Script_Name {
            get {
                return ResourceManager.GetString("WFScriptActivity_Script_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon WFScriptFolder {
            get {
                object obj = ResourceManager.GetObject("WFScriptFolder", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon WFVBScript {
            get {
                object obj = ResourceManager.GetObject("WFVBScript", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string WhileLoop_EditorInstructions {
            get {
                return ResourceManager.GetString("WhileLoop_EditorInstructions", resourceCulture);
            }
        }

        internal static string WhileLoopActivity_AdvancedOptions_Name {
            get {
                return ResourceManager.GetString("WhileLoopActivity_AdvancedOptions_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned text is not a number. No repetition limit is enforced by this property; it
        /// only supplies the entry's text.
        /// </summary>
        internal static string WhileLoopActivity_AdvancedOptions_RepetitionLimit {
            get {
                return ResourceManager.GetString("WhileLoopActivity_AdvancedOptions_RepetitionLimit", resourceCulture);
            }
        }
        
        internal static string WhileLoopActivity_AdvancedOptions_Tooltip {
            get {
                return ResourceManager.GetString("WhileLoopActivity_AdvancedOptions_Tooltip", resourceCulture);
            }
        }
        
        internal static string WhileLoopActivity_Condition_Name {
            get {
                return ResourceManager.GetString("WhileLoopActivity_Condition_Name", resourceCulture);
            }
        }
        
        internal static string WhileLoopActivity_Desc {
            get {
                return ResourceManager.GetString("WhileLoopActivity_Desc", resourceCulture);
            }
        }
        
        internal static string WhileLoopActivity_Name {
            get {
                return ResourceManager.GetString("WhileLoopActivity_Name", resourceCulture);
            }
        }

        /// <summary>
        /// The WorkflowUser_ ...Token properties through WorkingFolderToken each return one entry's
        /// text. They are independent lookups with no shared state besides resourceCulture.
        /// </summary>
        internal static string WorkflowUser_AccountToken {
            get {
                return ResourceManager.GetString("WorkflowUser_AccountToken", resourceCulture);
            }
        }

        internal static string WorkflowUser_DefaultFolderToken {
            get {
                return ResourceManager.GetString("WorkflowUser_DefaultFolderToken", resourceCulture);
            }
        }

        internal static string WorkflowUser_DisplayNameToken {
            get {
                return ResourceManager.GetString("WorkflowUser_DisplayNameToken", resourceCulture);
            }
        }

        internal static string WorkflowUser_EmailToken {
            get {
                return ResourceManager.GetString("WorkflowUser_EmailToken", resourceCulture);
            }
        }

        internal static string WorkflowUser_IdToken {
            get {
                return ResourceManager.GetString("WorkflowUser_IdToken", resourceCulture);
            }
        }

        internal static string WorkflowUser_IsGroupToken {
            get {
                return ResourceManager.GetString("WorkflowUser_IsGroupToken", resourceCulture);
            }
        }

        internal static string WorkflowUser_ManagersEmailToken {
            get {
                return ResourceManager.GetString("WorkflowUser_ManagersEmailToken", resourceCulture);
            }
        }

        internal static string WorkflowUser_QualifiedNameToken {
            get {
                return ResourceManager.GetString("WorkflowUser_QualifiedNameToken", resourceCulture);
            }
        }

        internal static string WorkflowUser_WorkingFolderToken {
            get {
                return ResourceManager.GetString("WorkflowUser_WorkingFolderToken", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every string here, the result is whatever the lookup yields for the current
        /// resourceCulture.
        /// </summary>
        internal static string XPath_ShowTest {
            get {
                return ResourceManager.GetString("XPath_ShowTest", resourceCulture);
            }
        }
        
        internal static string Years {
            get {
                // This is the final lookup in the class; a new entry needs its own property
                // following the same GetString pattern.
                return ResourceManager.GetString("Years", resourceCulture);
            }
        }
    }
}
