namespace Obnevio.Workflow {
    internal partial class Resources {
        
        internal static string Metadata_AddListFieldValues {
            get {
                return ResourceManager.GetString("Metadata_AddListFieldValues", resourceCulture);
            }
        }
        
        internal static string Metadata_AddStamp {
            get {
                return ResourceManager.GetString("Metadata_AddStamp", resourceCulture);
            }
        }
        
        internal static string Metadata_AddStickyNote {
            get {
                return ResourceManager.GetString("Metadata_AddStickyNote", resourceCulture);
            }
        }
        
        internal static string Metadata_AddTextbox {
            get {
                return ResourceManager.GetString("Metadata_AddTextbox", resourceCulture);
            }
        }
        
        internal static string Metadata_Arithmetic {
            get {
                return ResourceManager.GetString("Metadata_Arithmetic", resourceCulture);
            }
        }
        
        internal static string Metadata_AssignRights {
            get {
                return ResourceManager.GetString("Metadata_AssignRights", resourceCulture);
            }
        }
        
        internal static string Metadata_AssignTags {
            get {
                return ResourceManager.GetString("Metadata_AssignTags", resourceCulture);
            }
        }
        
        internal static string Metadata_AssignTemplate {
            get {
                return ResourceManager.GetString("Metadata_AssignTemplate", resourceCulture);
            }
        }
        
        internal static string Metadata_AssociateEntry {
            get {
                return ResourceManager.GetString("Metadata_AssociateEntry", resourceCulture);
            }
        }
        
        internal static string Metadata_BusinessProcessSequenceActivity {
            get {
                return ResourceManager.GetString("Metadata_BusinessProcessSequenceActivity", resourceCulture);
            }
        }
        
        internal static string Metadata_ChangeStartingEntry {
            get {
                return ResourceManager.GetString("Metadata_ChangeStartingEntry", resourceCulture);
            }
        }
        
        internal static string Metadata_ConditionalParallel {
            get {
                return ResourceManager.GetString("Metadata_ConditionalParallel", resourceCulture);
            }
        }
        
        internal static string Metadata_ConditionalSequence {
            get {
                return ResourceManager.GetString("Metadata_ConditionalSequence", resourceCulture);
            }
        }
        
        internal static string Metadata_CopyMetadata {
            get {
                return ResourceManager.GetString("Metadata_CopyMetadata", resourceCulture);
            }
        }
        
        internal static string Metadata_CreateDateTime {
            get {
                return ResourceManager.GetString("Metadata_CreateDateTime", resourceCulture);
            }
        }
        
        internal static string Metadata_CreateEntry {
            get {
                return ResourceManager.GetString("Metadata_CreateEntry", resourceCulture);
            }
        }
        
        internal static string Metadata_CreateLink {
            get {
                return ResourceManager.GetString("Metadata_CreateLink", resourceCulture);
            }
        }
        
        internal static string Metadata_CreateToken {
            get {
                return ResourceManager.GetString("Metadata_CreateToken", resourceCulture);
            }
        }
        
        internal static string Metadata_Deadline {
            get {
                return ResourceManager.GetString("Metadata_Deadline", resourceCulture);
            }
        }
        
        internal static string Metadata_Delay {
            get {
                return ResourceManager.GetString("Metadata_Delay", resourceCulture);
            }
        }
        
        internal static string Metadata_DeleteAllShortcuts {
            get {
                return ResourceManager.GetString("Metadata_DeleteAllShortcuts", resourceCulture);
            }
        }
        
        internal static string Metadata_DeleteAnnotation {
            get {
                return ResourceManager.GetString("Metadata_DeleteAnnotation", resourceCulture);
            }
        }
        
        internal static string Metadata_DeleteDocumentSignatures {
            get {
                return ResourceManager.GetString("Metadata_DeleteDocumentSignatures", resourceCulture);
            }
        }
        
        internal static string Metadata_DeleteEntry {
            get {
                return ResourceManager.GetString("Metadata_DeleteEntry", resourceCulture);
            }
        }
        
        internal static string Metadata_DeleteLinks {
            get {
                return ResourceManager.GetString("Metadata_DeleteLinks", resourceCulture);
            }
        }
        
        internal static string Metadata_DownloadEDoc {
            get {
                return ResourceManager.GetString("Metadata_DownloadEDoc", resourceCulture);
            }
        }
        
        internal static string Metadata_Email {
            get {
                return ResourceManager.GetString("Metadata_Email", resourceCulture);
            }
        }
        
        internal static string Metadata_EndWorkflow {
            get {
                return ResourceManager.GetString("Metadata_EndWorkflow", resourceCulture);
            }
        }
        
        internal static string Metadata_EntityStepActivity {
            get {
                return ResourceManager.GetString("Metadata_EntityStepActivity", resourceCulture);
            }
        }
        
        internal static string Metadata_Escalation {
            get {
                return ResourceManager.GetString("Metadata_Escalation", resourceCulture);
            }
        }
        
        internal static string Metadata_ExportBriefcase {
            get {
                return ResourceManager.GetString("Metadata_ExportBriefcase", resourceCulture);
            }
        }
        
        internal static string Metadata_FindEntries {
            get {
                return ResourceManager.GetString("Metadata_FindEntries", resourceCulture);
            }
        }
        
        internal static string Metadata_FindEntry {
            get {
                return ResourceManager.GetString("Metadata_FindEntry", resourceCulture);
            }
        }
        
        internal static string Metadata_ForEachEntry {
            get {
                return ResourceManager.GetString("Metadata_ForEachEntry", resourceCulture);
            }
        }
        
        internal static string Metadata_ForEachFile {
            get {
                return ResourceManager.GetString("Metadata_ForEachFile", resourceCulture);
            }
        }
        
        internal static string Metadata_ForEachResult {
            get {
                return ResourceManager.GetString("Metadata_ForEachResult", resourceCulture);
            }
        }
        
        internal static string Metadata_ForEachUser {
            get {
                return ResourceManager.GetString("Metadata_ForEachUser", resourceCulture);
            }
        }
        
        internal static string Metadata_ForEachValue {
            get {
                return ResourceManager.GetString("Metadata_ForEachValue", resourceCulture);
            }
        }
        
        internal static string Metadata_formula {
            get {
                return ResourceManager.GetString("Metadata_formula", resourceCulture);
            }
        }
        
        internal static string Metadata_GenerateWebAccessURL {
            get {
                return ResourceManager.GetString("Metadata_GenerateWebAccessURL", resourceCulture);
            }
        }
        
        internal static string Metadata_GenerateWebLinkURL {
            get {
                return ResourceManager.GetString("Metadata_GenerateWebLinkURL", resourceCulture);
            }
        }
        
        internal static string Metadata_Geolocation {
            get {
                return ResourceManager.GetString("Metadata_Geolocation", resourceCulture);
            }
        }
        
        internal static string Metadata_GetDocumentSignatures {
            get {
                return ResourceManager.GetString("Metadata_GetDocumentSignatures", resourceCulture);
            }
        }
        
        internal static string Metadata_HttpWebForm {
            get {
                return ResourceManager.GetString("Metadata_HttpWebForm", resourceCulture);
            }
        }
        
        internal static string Metadata_HttpWebRequest {
            get {
                return ResourceManager.GetString("Metadata_HttpWebRequest", resourceCulture);
            }
        }
        
        internal static string Metadata_ImportBriefcase {
            get {
                return ResourceManager.GetString("Metadata_ImportBriefcase", resourceCulture);
            }
        }
        
        internal static string Metadata_ImportEDoc {
            get {
                return ResourceManager.GetString("Metadata_ImportEDoc", resourceCulture);
            }
        }
        
        internal static string Metadata_InvokeWorkflow {
            get {
                return ResourceManager.GetString("Metadata_InvokeWorkflow", resourceCulture);
            }
        }
        
        internal static string Metadata_LookupGroup {
            get {
                return ResourceManager.GetString("Metadata_LookupGroup", resourceCulture);
            }
        }
        
        internal static string Metadata_LookupManager {
            get {
                return ResourceManager.GetString("Metadata_LookupManager", resourceCulture);
            }
        }
        
        internal static string Metadata_LookupUser {
            get {
                return ResourceManager.GetString("Metadata_LookupUser", resourceCulture);
            }
        }
        
        internal static string Metadata_MigrateEntry {
            get {
                return ResourceManager.GetString("Metadata_MigrateEntry", resourceCulture);
            }
        }
        
        internal static string Metadata_MoveEntry {
            get {
                return ResourceManager.GetString("Metadata_MoveEntry", resourceCulture);
            }
        }
        
        internal static string Metadata_MovePage {
            get {
                return ResourceManager.GetString("Metadata_MovePage", resourceCulture);
            }
        }
        
        internal static string Metadata_Parallel {
            get {
                return ResourceManager.GetString("Metadata_Parallel", resourceCulture);
            }
        }
        
        internal static string Metadata_PatternMatching {
            get {
                return ResourceManager.GetString("Metadata_PatternMatching", resourceCulture);
            }
        }
        
        internal static string Metadata_ReadJson {
            get {
                return ResourceManager.GetString("Metadata_ReadJson", resourceCulture);
            }
        }
        
        internal static string Metadata_ReadXml {
            get {
                return ResourceManager.GetString("Metadata_ReadXml", resourceCulture);
            }
        }
        
        internal static string Metadata_RecordsManagement {
            get {
                return ResourceManager.GetString("Metadata_RecordsManagement", resourceCulture);
            }
        }
        
        internal static string Metadata_RenameEntry {
            get {
                return ResourceManager.GetString("Metadata_RenameEntry", resourceCulture);
            }
        }
        
        internal static string Metadata_Repeat {
            get {
                return ResourceManager.GetString("Metadata_Repeat", resourceCulture);
            }
        }
        
        internal static string Metadata_Rethrow {
            get {
                return ResourceManager.GetString("Metadata_Rethrow", resourceCulture);
            }
        }
        
        internal static string Metadata_RetrieveFieldValues {
            get {
                return ResourceManager.GetString("Metadata_RetrieveFieldValues", resourceCulture);
            }
        }
        
        internal static string Metadata_RetrieveShortcuts {
            get {
                return ResourceManager.GetString("Metadata_RetrieveShortcuts", resourceCulture);
            }
        }
        
        internal static string Metadata_RetrieveText {
            get {
                return ResourceManager.GetString("Metadata_RetrieveText", resourceCulture);
            }
        }
        
        internal static string Metadata_RetrieveVersionHistory {
            get {
                return ResourceManager.GetString("Metadata_RetrieveVersionHistory", resourceCulture);
            }
        }
        
        internal static string Metadata_RouteToFolder {
            get {
                return ResourceManager.GetString("Metadata_RouteToFolder", resourceCulture);
            }
        }
        
        internal static string Metadata_RouteToGroup {
            get {
                return ResourceManager.GetString("Metadata_RouteToGroup", resourceCulture);
            }
        }
        
        internal static string Metadata_RouteToUser {
            get {
                return ResourceManager.GetString("Metadata_RouteToUser", resourceCulture);
            }
        }
        
        internal static string Metadata_RoutingDecision {
            get {
                return ResourceManager.GetString("Metadata_RoutingDecision", resourceCulture);
            }
        }
        
        internal static string Metadata_Search {
            get {
                return ResourceManager.GetString("Metadata_Search", resourceCulture);
            }
        }
        
        internal static string Metadata_Sequence {
            get {
                return ResourceManager.GetString("Metadata_Sequence", resourceCulture);
            }
        }
        
        internal static string Metadata_SetDocumentOwner {
            get {
                return ResourceManager.GetString("Metadata_SetDocumentOwner", resourceCulture);
            }
        }
        
        internal static string Metadata_SignDocument {
            get {
                return ResourceManager.GetString("Metadata_SignDocument", resourceCulture);
            }
        }
        
        internal static string Metadata_SimpleSynchronizationSequence {
            get {
                return ResourceManager.GetString("Metadata_SimpleSynchronizationSequence", resourceCulture);
            }
        }
        
        internal static string Metadata_StreamBriefcase {
            get {
                return ResourceManager.GetString("Metadata_StreamBriefcase", resourceCulture);
            }
        }
        
        internal static string Metadata_TextAnnotation {
            get {
                return ResourceManager.GetString("Metadata_TextAnnotation", resourceCulture);
            }
        }
        
        internal static string Metadata_Throw {
            get {
                return ResourceManager.GetString("Metadata_Throw", resourceCulture);
            }
        }
        
        internal static string Metadata_ToolkitScript {
            get {
                return ResourceManager.GetString("Metadata_ToolkitScript", resourceCulture);
            }
        }
        
        internal static string Metadata_TrackToken {
            get {
                return ResourceManager.GetString("Metadata_TrackToken", resourceCulture);
            }
        }
        
        internal static string Metadata_TryCatch {
            get {
                return ResourceManager.GetString("Metadata_TryCatch", resourceCulture);
            }
        }
        
        internal static string Metadata_UpdateBusinessProcessEntityActivity {
            get {
                return ResourceManager.GetString("Metadata_UpdateBusinessProcessEntityActivity", resourceCulture);
            }
        }
        
        internal static string Metadata_UpdateParticipantsActivity {
            get {
                return ResourceManager.GetString("Metadata_UpdateParticipantsActivity", resourceCulture);
            }
        }
        
        internal static string Metadata_UpdateStepDueDateActivity {
            get {
                return ResourceManager.GetString("Metadata_UpdateStepDueDateActivity", resourceCulture);
            }
        }
        
        internal static string Metadata_UpdateStepInstructionsActivity {
            get {
                return ResourceManager.GetString("Metadata_UpdateStepInstructionsActivity", resourceCulture);
            }
        }
        
        internal static string Metadata_VersionControl {
            get {
                return ResourceManager.GetString("Metadata_VersionControl", resourceCulture);
            }
        }
        
        internal static string Metadata_WaitForEntryChange {
            get {
                return ResourceManager.GetString("Metadata_WaitForEntryChange", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon metadataCopy {
            get {
                object obj = ResourceManager.GetObject("metadataCopy", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon migrateEntry {
            get {
                object obj = ResourceManager.GetObject("migrateEntry", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string MigrateEntry_Entry_Name {
            get {
                return ResourceManager.GetString("MigrateEntry_Entry_Name", resourceCulture);
            }
        }
        
        internal static string MigrateEntryActivity_Desc {
            get {
                return ResourceManager.GetString("MigrateEntryActivity_Desc", resourceCulture);
            }
        }
        
        internal static string MigrateEntryActivity_Name {
            get {
                return ResourceManager.GetString("MigrateEntryActivity_Name", resourceCulture);
            }
        }
        
        internal static string MigrateEntryActivity_TargetVolume_Name {
            get {
                return ResourceManager.GetString("MigrateEntryActivity_TargetVolume_Name", resourceCulture);
            }
        }
        
        internal static string MimeTypes {
            get {
                return ResourceManager.GetString("MimeTypes", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap MinusBox {
            get {
                object obj = ResourceManager.GetObject("MinusBox", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }
        
        internal static string MoreItem {
            get {
                return ResourceManager.GetString("MoreItem", resourceCulture);
            }
        }
        
        internal static string MoveActionSubject_IndirectParent {
            get {
                return ResourceManager.GetString("MoveActionSubject_IndirectParent", resourceCulture);
            }
        }
        
        internal static string MoveActionSubject_Parent {
            get {
                return ResourceManager.GetString("MoveActionSubject_Parent", resourceCulture);
            }
        }
        
        internal static string MovedPagesToken {
            get {
                return ResourceManager.GetString("MovedPagesToken", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon moveEntry {
            get {
                object obj = ResourceManager.GetObject("moveEntry", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string MoveEntryAction_Copy {
            get {
                return ResourceManager.GetString("MoveEntryAction_Copy", resourceCulture);
            }
        }
        
        internal static string MoveEntryAction_CreateShortcut {
            get {
                return ResourceManager.GetString("MoveEntryAction_CreateShortcut", resourceCulture);
            }
        }
        
        internal static string MoveEntryAction_Move {
            get {
                return ResourceManager.GetString("MoveEntryAction_Move", resourceCulture);
            }
        }
        
        internal static string MoveEntryActivity_Action_Name {
            get {
                return ResourceManager.GetString("MoveEntryActivity_Action_Name", resourceCulture);
            }
        }
        
        internal static string MoveEntryActivity_Desc {
            get {
                return ResourceManager.GetString("MoveEntryActivity_Desc", resourceCulture);
            }
        }
        
        internal static string MoveEntryActivity_EntryInformation_Name {
            get {
                return ResourceManager.GetString("MoveEntryActivity_EntryInformation_Name", resourceCulture);
            }
        }
        
        internal static string MoveEntryActivity_Name {
            get {
                return ResourceManager.GetString("MoveEntryActivity_Name", resourceCulture);
            }
        }
        
        internal static string MoveEntryActivity_NewPath_Name {
            get {
                return ResourceManager.GetString("MoveEntryActivity_NewPath_Name", resourceCulture);
            }
        }
        
        internal static string MoveEntryActivity_OutputEntry_Name {
            get {
                return ResourceManager.GetString("MoveEntryActivity_OutputEntry_Name", resourceCulture);
            }
        }
        
        internal static string MoveEntryActivity_ParentFolder_Name {
            get {
                return ResourceManager.GetString("MoveEntryActivity_ParentFolder_Name", resourceCulture);
            }
        }
        
        internal static string MoveEntryActivity_SourceEntry_Name {
            get {
                return ResourceManager.GetString("MoveEntryActivity_SourceEntry_Name", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon movePage {
            get {
                object obj = ResourceManager.GetObject("movePage", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string MovePageAction_Copy {
            get {
                return ResourceManager.GetString("MovePageAction_Copy", resourceCulture);
            }
        }
        
        internal static string MovePageAction_Copy_Desc {
            get {
                return ResourceManager.GetString("MovePageAction_Copy_Desc", resourceCulture);
            }
        }
        
        internal static string MovePageAction_Move {
            get {
                return ResourceManager.GetString("MovePageAction_Move", resourceCulture);
            }
        }
        
        internal static string MovePageAction_Move_Desc {
            get {
                return ResourceManager.GetString("MovePageAction_Move_Desc", resourceCulture);
            }
        }
        
        internal static string MovePageActivity_CreateAction_Name {
            get {
                return ResourceManager.GetString("MovePageActivity_CreateAction_Name", resourceCulture);
            }
        }
        
        internal static string MovePageActivity_Desc {
            get {
                return ResourceManager.GetString("MovePageActivity_Desc", resourceCulture);
            }
        }
        
        internal static string MovePageActivity_EntryInformation_Name {
            get {
                return ResourceManager.GetString("MovePageActivity_EntryInformation_Name", resourceCulture);
            }
        }
        
        internal static string MovePageActivity_MoveAction_Name {
            get {
                return ResourceManager.GetString("MovePageActivity_MoveAction_Name", resourceCulture);
            }
        }
        
        internal static string MovePageActivity_Name {
            get {
                return ResourceManager.GetString("MovePageActivity_Name", resourceCulture);
            }
        }
        
        internal static string MovePageActivity_PageLocation_Name {
            get {
                return ResourceManager.GetString("MovePageActivity_PageLocation_Name", resourceCulture);
            }
        }
        
        internal static string MovePageActivity_TargetEntry_Name {
            get {
                return ResourceManager.GetString("MovePageActivity_TargetEntry_Name", resourceCulture);
            }
        }
        
        internal static string NewAttachment_SelectEntry {
            get {
                return ResourceManager.GetString("NewAttachment_SelectEntry", resourceCulture);
            }
        }
        
        internal static string NewAttachment_SelectFile {
            get {
                return ResourceManager.GetString("NewAttachment_SelectFile", resourceCulture);
            }
        }
        
        internal static string NewParticipant {
            get {
                return ResourceManager.GetString("NewParticipant", resourceCulture);
            }
        }
        
        internal static string NewUserName {
            get {
                return ResourceManager.GetString("NewUserName", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon NextFindResult {
            get {
                object obj = ResourceManager.GetObject("NextFindResult", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string NoActivitySelected {
            get {
                return ResourceManager.GetString("NoActivitySelected", resourceCulture);
            }
        }
        
        internal static string NoBindingsForEntries {
            get {
                return ResourceManager.GetString("NoBindingsForEntries", resourceCulture);
            }
        }
        
        internal static string NoCollectionTokensAvailable {
            get {
                return ResourceManager.GetString("NoCollectionTokensAvailable", resourceCulture);
            }
        }
        
        internal static string NoFolderAvailable {
            get {
                return ResourceManager.GetString("NoFolderAvailable", resourceCulture);
            }
        }
        
        internal static string NoImageSelected {
            get {
                return ResourceManager.GetString("NoImageSelected", resourceCulture);
            }
        }
        
        internal static string NonrepeatableHeaders {
            get {
                return ResourceManager.GetString("NonrepeatableHeaders", resourceCulture);
            }
        }
        
        internal static string NoPropertySelected {
            get {
                return ResourceManager.GetString("NoPropertySelected", resourceCulture);
            }
        }
        
        internal static string Not_Specified {
            get {
                return ResourceManager.GetString("Not_Specified", resourceCulture);
            }
        }
        
        internal static string NoTagsConfiguredForRepo {
            get {
                return ResourceManager.GetString("NoTagsConfiguredForRepo", resourceCulture);
            }
        }
        
        internal static string NoTagsInstructions {
            get {
                return ResourceManager.GetString("NoTagsInstructions", resourceCulture);
            }
        }
        
        internal static string NoTemplateAssigned {
            get {
                return ResourceManager.GetString("NoTemplateAssigned", resourceCulture);
            }
        }
        
        internal static string NoVolumeAssigned {
            get {
                return ResourceManager.GetString("NoVolumeAssigned", resourceCulture);
            }
        }
        
        internal static string OldUserName {
            get {
                return ResourceManager.GetString("OldUserName", resourceCulture);
            }
        }
        
        internal static string OpacityLbl {
            get {
                return ResourceManager.GetString("OpacityLbl", resourceCulture);
            }
        }
        
        internal static string Operation_Add {
            get {
                return ResourceManager.GetString("Operation_Add", resourceCulture);
            }
        }
        
        internal static string Operation_Average {
            get {
                return ResourceManager.GetString("Operation_Average", resourceCulture);
            }
        }
        
        internal static string Operation_Divide {
            get {
                return ResourceManager.GetString("Operation_Divide", resourceCulture);
            }
        }
        
        internal static string Operation_Multiply {
            get {
                return ResourceManager.GetString("Operation_Multiply", resourceCulture);
            }
        }
        
        internal static string Operation_Subtract {
            get {
                return ResourceManager.GetString("Operation_Subtract", resourceCulture);
            }
        }
        
        internal static string Operation_Sum {
            get {
                return ResourceManager.GetString("Operation_Sum", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon OPTDOCRE {
            get {
                object obj = ResourceManager.GetObject("OPTDOCRE", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string OptimizationAccuracyDisplayName {
            get {
                return ResourceManager.GetString("OptimizationAccuracyDisplayName", resourceCulture);
            }
        }
        
        internal static string OptimizationBalancedDisplayName {
            get {
                return ResourceManager.GetString("OptimizationBalancedDisplayName", resourceCulture);
            }
        }
        
        internal static string OptimizationSpeedDisplayName {
            get {
                return ResourceManager.GetString("OptimizationSpeedDisplayName", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon parallelConditional {
            get {
                object obj = ResourceManager.GetObject("parallelConditional", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string ParentToken {
            get {
                return ResourceManager.GetString("ParentToken", resourceCulture);
            }
        }
        
        internal static string ParticipantAccountToken {
            get {
                return ResourceManager.GetString("ParticipantAccountToken", resourceCulture);
            }
        }
        
        internal static string ParticipantEmailToken {
            get {
                return ResourceManager.GetString("ParticipantEmailToken", resourceCulture);
            }
        }
        
        internal static string ParticipantNameToken {
            get {
                return ResourceManager.GetString("ParticipantNameToken", resourceCulture);
            }
        }
        
        internal static string ParticipantsEditControl_AddParticipant {
            get {
                return ResourceManager.GetString("ParticipantsEditControl_AddParticipant", resourceCulture);
            }
        }
        
        internal static string ParticipantsEditControl_DefaultTitle {
            get {
                return ResourceManager.GetString("ParticipantsEditControl_DefaultTitle", resourceCulture);
            }
        }
        
        internal static string ParticipantsEditControl_NoRolesRemaining {
            get {
                return ResourceManager.GetString("ParticipantsEditControl_NoRolesRemaining", resourceCulture);
            }
        }
        
        internal static string ParticipantsEditControl_NoRolesToUpdate {
            get {
                return ResourceManager.GetString("ParticipantsEditControl_NoRolesToUpdate", resourceCulture);
            }
        }
        
        internal static string ParticipantsEditControl_UpdateParticipant {
            get {
                return ResourceManager.GetString("ParticipantsEditControl_UpdateParticipant", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon Paste {
            get {
                object obj = ResourceManager.GetObject("Paste", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon patternMatch {
            get {
                object obj = ResourceManager.GetObject("patternMatch", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string PatternMatching_AllMatches {
            get {
                return ResourceManager.GetString("PatternMatching_AllMatches", resourceCulture);
            }
        }
        
        internal static string PatternMatching_AllMatchesMV {
            get {
                return ResourceManager.GetString("PatternMatching_AllMatchesMV", resourceCulture);
            }
        }
        
        internal static string PatternMatching_CaseSensitive {
            get {
                return ResourceManager.GetString("PatternMatching_CaseSensitive", resourceCulture);
            }
        }
        
        internal static string PatternMatching_CreatingItem {
            get {
                return ResourceManager.GetString("PatternMatching_CreatingItem", resourceCulture);
            }
        }
        
        internal static string PatternMatching_HideTest {
            get {
                return ResourceManager.GetString("PatternMatching_HideTest", resourceCulture);
            }
        }
        
        internal static string PatternMatching_IgnoreCase {
            get {
                return ResourceManager.GetString("PatternMatching_IgnoreCase", resourceCulture);
            }
        }
        
        internal static string PatternMatching_Input {
            get {
                return ResourceManager.GetString("PatternMatching_Input", resourceCulture);
            }
        }
        
        internal static string PatternMatching_MatchCase {
            get {
                return ResourceManager.GetString("PatternMatching_MatchCase", resourceCulture);
            }
        }
        
        internal static string PatternMatching_MatchType {
            get {
                return ResourceManager.GetString("PatternMatching_MatchType", resourceCulture);
            }
        }
        
        internal static string PatternMatching_OneMatch {
            get {
                return ResourceManager.GetString("PatternMatching_OneMatch", resourceCulture);
            }
        }
        
        internal static string PatternMatching_RegEx {
            get {
                return ResourceManager.GetString("PatternMatching_RegEx", resourceCulture);
            }
        }
        
        internal static string PatternMatching_ShowTest {
            get {
                return ResourceManager.GetString("PatternMatching_ShowTest", resourceCulture);
            }
        }
        
        internal static string PatternMatchingActivity_Desc {
            get {
                return ResourceManager.GetString("PatternMatchingActivity_Desc", resourceCulture);
            }
        }
        
        internal static string PatternMatchingActivity_Name {
            get {
                return ResourceManager.GetString("PatternMatchingActivity_Name", resourceCulture);
            }
        }
        
        internal static string PatternMatchingActivity_PatternMatching_Name {
            get {
                return ResourceManager.GetString("PatternMatchingActivity_PatternMatching_Name", resourceCulture);
            }
        }
        
        internal static string PatternMatchingFields {
            get {
                return ResourceManager.GetString("PatternMatchingFields", resourceCulture);
            }
        }
        
        internal static string PlacementLbl {
            get {
                return ResourceManager.GetString("PlacementLbl", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap PlusBox {
            get {
                object obj = ResourceManager.GetObject("PlusBox", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string PreviewEditControl_BlankValueMessage {
            get {
                return ResourceManager.GetString("PreviewEditControl_BlankValueMessage", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon PreviousFindResult {
            get {
                object obj = ResourceManager.GetObject("PreviousFindResult", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string PreviousItems {
            get {
                return ResourceManager.GetString("PreviousItems", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon Properties {
            get {
                object obj = ResourceManager.GetObject("Properties", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon readJSON {
            get {
                object obj = ResourceManager.GetObject("readJSON", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string ReadJson_CreatingNew {
            get {
                return ResourceManager.GetString("ReadJson_CreatingNew", resourceCulture);
            }
        }
        
        internal static string ReadJson_EditExpression {
            get {
                return ResourceManager.GetString("ReadJson_EditExpression", resourceCulture);
            }
        }
        
        internal static string ReadJson_GenerateToken {
            get {
                return ResourceManager.GetString("ReadJson_GenerateToken", resourceCulture);
            }
        }
        
        internal static string ReadJson_JPathLabelFormat {
            get {
                return ResourceManager.GetString("ReadJson_JPathLabelFormat", resourceCulture);
            }
        }
        
        internal static string ReadJson_JsonInputProperty_Name {
            get {
                return ResourceManager.GetString("ReadJson_JsonInputProperty_Name", resourceCulture);
            }
        }
        
        internal static string ReadJson_JsonPathLabelFormat {
            get {
                return ResourceManager.GetString("ReadJson_JsonPathLabelFormat", resourceCulture);
            }
        }
        
        internal static string ReadJson_JsonStringLabelFormat {
            get {
                return ResourceManager.GetString("ReadJson_JsonStringLabelFormat", resourceCulture);
            }
        }
        
        internal static string ReadJson_ReturnFormat {
            get {
                return ResourceManager.GetString("ReadJson_ReturnFormat", resourceCulture);
            }
        }
        
        internal static string ReadJson_StoreValueInto {
            get {
                return ResourceManager.GetString("ReadJson_StoreValueInto", resourceCulture);
            }
        }
        
        internal static string ReadJson_TestingWithTokens {
            get {
                return ResourceManager.GetString("ReadJson_TestingWithTokens", resourceCulture);
            }
        }
        
        internal static string ReadJson_TokenResultFormat {
            get {
                return ResourceManager.GetString("ReadJson_TokenResultFormat", resourceCulture);
            }
        }
        
        internal static string ReadJson_TokenTitle {
            get {
                return ResourceManager.GetString("ReadJson_TokenTitle", resourceCulture);
            }
        }
        
        internal static string ReadJsonActivity_Desc {
            get {
                return ResourceManager.GetString("ReadJsonActivity_Desc", resourceCulture);
            }
        }
        
        internal static string ReadJsonActivity_Name {
            get {
                return ResourceManager.GetString("ReadJsonActivity_Name", resourceCulture);
            }
        }
        
        internal static string ReadJsonActivity_Options_Name {
            get {
                return ResourceManager.GetString("ReadJsonActivity_Options_Name", resourceCulture);
            }
        }
        
        internal static string ReadJsonValidation_TokenMustBeMV {
            get {
                return ResourceManager.GetString("ReadJsonValidation_TokenMustBeMV", resourceCulture);
            }
        }
    }
}
