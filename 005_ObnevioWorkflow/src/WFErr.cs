using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Reflection;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Central table of numeric error codes shared by the server and the designer tools. The values
    /// travel between services in WorkflowError.ErrorNumber, so an existing number must never be
    /// renumbered or reused for another meaning. Numbering has gaps, for example 118 and 121 to 131
    /// have no constant here. Keep new codes unique and avoid guessing that a gap is free. Each
    /// summary records the message template for its code. Codes 100 to 112 use "#0" and "#1"
    /// placeholders. From 113 on the templates use "{0}" style, which matches composite formatting.
    /// Keep a code's placeholder count in step with the arguments its callers pass. Because these
    /// are const fields, their values are copied into every assembly that uses them at compile
    /// time. Changing a value therefore only takes effect in callers after they are rebuilt.
    /// </summary>
    public class WFErr
    {
        ///<summary>
        ///100: Can not call #0 on a null instance.
        ///</summary>
        public const int Null = 100;
        ///<summary>
        ///101: #0 not supported by #1.
        ///</summary>
        public const int NotSupported = 101;
        ///<summary>
        ///102: #0 not implemented.
        ///</summary>
        public const int NotImplemented = 102;
        ///<summary>
        ///103: #0 cannot be empty.
        ///</summary>
        public const int ArgumentNull = 103;
        ///<summary>
        ///104: The value given for the argument is invalid.
        ///</summary>
        public const int ArgumentOutOfRangeDefault = 104;

        /// <summary>
        /// 105: '#0' is not a valid property key. 
        /// </summary>
        public const int KeyNotFound = 105;
        /// <summary>
        /// 106: Index #0 is out of range.
        /// </summary>
        public const int IndexOutOfRange = 106;
        /// <summary>
        /// 107: Object (#0) has been disposed.
        /// </summary>
        public const int ObjectDisposed = 107;
        /// <summary>
        /// 108: Invalid operation.
        /// </summary>
        public const int GenericInvalidOperation = 108;
        /// <summary>
        /// 109: Invalid Operation: #0
        /// </summary>
        public const int GenericInvalidOperationWithInfo = 109;
        /// <summary>
        /// 110: An unexpected error has been encountered
        /// </summary>
        public const int UnexpectedError = 110;

        /// <summary>
        /// 111: Argument does not contain valid data.
        /// </summary>
        public const int InvalidArgumentFormat = 111;
        /// <summary>
        /// 112: Argument (#0) is not valid.
        /// </summary>
        public const int ArgumentInvalid = 112;

        /// <summary>
        /// 113: Error message of: {0}
        /// </summary>
        public const int ErrorFormatString = 113;
        /// <summary>
        /// 114: Error publishing rule {0}. {1}
        /// </summary>
        public const int PublishRule = 114;
        /// <summary>
        /// 115: Error publishing workflow {0}. {1}
        /// </summary>
        public const int PublishWorkflow = 115;
        /// <summary>
        /// 116: {0} has not been found: {1}
        /// </summary>
        public const int ObjectNotFound = 116;
        /// <summary>
        /// 117: {0} links are not supported for this operation.
        /// </summary>
        public const int DoNotSupportLink = 117;

        /// <summary>
        /// 119: Default language for user interface not found.
        /// </summary>
        public const int DefaultError = 119;
        /// <summary>
        /// 120: Unknown condition operator.
        /// </summary>
        public const int UnknownConditionOperator = 120;

        /// <summary>
        /// 132: Errors found while validating wfx file. This file cannot be opened. Wfx file path: {0}
        /// </summary>
        public const int InvalidWfxFile = 132;
        /// <summary>
        /// 133: Failed to determine the name of a workflow with GUID of {0}
        /// </summary>
        public const int GetWorkflowError_Name = 133;

        /// <summary>
        /// 135: Failed to retrieve workflow settings from the configuration database. Is the database available?: {0}
        /// </summary>
        public const int RetrieveDefinitions = 135;

        /// <summary>
        /// 142: This rule (Name:{0}, Version:{1}) appears to already exist in the workflow database and cannot be reinserted.
        /// </summary>
        public const int RuleNotUnique = 142;

        /// <summary>
        /// 143: Failed to insert new item.
        /// </summary>
        public const int WorkflowInsertFailed = 143;

        /// <summary>
        /// 147: This workflow (Name:{0}, Version:{1}) appears to already exist in the workflow database and cannot be reinserted.
        /// </summary>
        public const int WorkflowNotUnique = 147;
        /// <summary>
        /// 148: A workflow is attempting to re-create a workflow, but the settings don't match:  Current Name: '{0}', Requested Name: '{1}', Current Version: '{2}', Requested Version: '{3}'
        /// </summary>
        public const int WorkflowLinkNotUnique = 148;

        /// <summary>
        /// 152: Fail to create the group routing request.
        /// </summary>
        public const int GroupRoutingErrorCreate = 152;
        /// <summary>
        /// 153: Errors occurred while setting users for the group routing request.
        /// </summary>
        public const int GroupRoutingErrorRequest = 153;
        /// <summary>
        /// 154: Errors occurred while updating users to the group routing request.
        /// </summary>
        public const int GroupRoutingErrorUpdate = 154;
        /// <summary>
        /// 155: Cannot find any user belongs to this group.
        /// </summary>
        public const int EmptyGroup = 155;

        /// <summary>
        /// 158: Failed to load assembly {0}. Make sure the assembly was deployed correctly.
        /// </summary>
        public const int WorkflowAssemblyLoadError = 158;

        /// <summary>
        /// 171: Failed to get information about all users.
        /// </summary>
        public const int GetAllUsersFailed = 171;

        /// <summary>
        /// 177: The license that activated the workflow server (used by another machine) has been revoked as more than one machine has attempted to use it.Check the license and start the server on another machine.
        /// </summary>
        public const int ConflictingServerLicense = 177;
        /// <summary>
        /// 178: Failed to deleted instances for workflow.
        /// </summary>
        public const int CanNotDeleteWorkflow = 178;

        /// <summary>
        /// 187: Failed to deleted instances for workflow version {0}.
        /// </summary>
        public const int CanNotDeleteWorkflowVersion = 187;

        /// <summary>
        /// 188: Multiple publishing errors have occured. Please check the log file for more information.
        /// </summary>
        public const int MultiplePublishingErrors = 188;

        /// <summary>
        /// 189: Current database driver allows maximum {0} simultaneous connection(s)
        /// </summary>
        public const int MaxADOConnections = 189;

        /// <summary>
        /// 191: {0} failed to setup UI.
        /// </summary>
        public const int EventCode_UiSetupFailure = 191;

        /// <summary>
        /// 192: Failed to open/create user settings file : {0}
        /// </summary>
        public const int EventCode_SettingsFile = 192;

        /// <summary>
        /// 193: Failed to generate {0} config file: {1}
        /// </summary>
        public const int EventCode_ConfigFileFailure = 193;

        /// <summary>
        /// 194: Root node is getting deleted not creating {0}
        /// </summary>
        public const int EventCode_RootNodeFailure = 194;

        /// <summary>
        /// 195: Error in setting the language of the UI to the specified local
        /// </summary>
        public const int EventCode_ErrorSettingLanguage = 195;

        /// <summary>
        /// 196: Error occurred while loading the user settings file.
        /// </summary>
        public const int EventCode_LoadingUserConfiguration = 196;

        /// <summary>
        /// 197: Error occurred while saving the user settings file.
        /// </summary>
        public const int EventCode_SavingUserConfiguration = 197;

        /// <summary>
        /// 198: The ConnectionString is not valid
        /// </summary>
        public const int InvalidConnectionString = 198;

        /// <summary>
        /// 200: No lfwfproc.exe process could be found with Id: '{0}'
        /// </summary>
        public const int NoProcessToKill = 200;

        /// <summary>
        /// 201: Task type ({0}) is not supported.
        /// </summary>
        public const int TaskTypeNotSupported = 201;

        /// <summary>
        /// 202: Task type ({0}) is supported but no task executor can be found.
        /// </summary>
        public const int TaskExecutorNotFound = 202;

        /// <summary>
        /// 203: Failed to insert connection to WorkflowConnections table.
        /// </summary>
        public const int InsertConnectionFailed = 203;

        /// <summary>
        /// 204: Failed to update connection from WorkflowConnections table.
        /// </summary>
        public const int UpdateConnectionFailed = 204;

        /// <summary>
        /// 205: Failed to delete connection from the WorkflowConnections table.
        /// </summary>
        public const int DeleteConnectionFailed = 205;

        /// <summary>
        /// 206: Failed to insert subscriber link to WorkflowSubscribers table.
        /// </summary>
        public const int InsertSubscriberLinkFailed = 206;

        /// <summary>
        /// 207: Failed to update subscriber link from WorkflowSubscribers table.
        /// </summary>
        public const int UpdateSubscriberLinkFailed = 207;

        /// <summary>
        /// 208: Failed to delete subscriber link from the WorkflowSubscribers table.
        /// </summary>
        public const int DeleteSubscriberLinkFailed = 208;

        /// <summary>
        /// 209: This Repository Access task is not licensed for the specified user name and repository.
        /// </summary>
        public const int RepositoryIsNotLicensedForUser = 209;

        /// <summary>
        /// 210: Failed to insert subscriber to WorkflowRegisteredSubscribers table.
        /// </summary>
        public const int InsertRegisteredSubscriberFailed = 210;

        /// <summary>
        /// 211: Failed to delete subscriber to WorkflowRegisteredSubscribers table.
        /// </summary>
        public const int DeleteRegisteredSubscriberFailed = 211;

        /// <summary>
        /// 212: Inner database exception: {0}
        /// </summary>
        public const int DatabaseExceptionWrapper = 212;

        /// <summary>
        /// 213: User '{0}' does not have sufficient rights to perform this action.
        /// </summary>
        public const int AccessIsDenied = 213;

        /// <summary>
        /// 214: User '{0}' does not have sufficient rights to perform this action.
        /// </summary>
        public const int AccessIsDenied_UserOnly = 214;
        /// <summary>
        /// 215: You do not have sufficient rights to manage trustees.
        /// </summary>
        public const int AccessIsDenied_ManageTrustees = 215;

        /// <summary>
        /// 216: You do not have sufficient rights to create rules.
        /// </summary>
        public const int AccessIsDenied_CreateRule = 216;
        /// <summary>
        /// 217: You do not have sufficient rights to delete rules.
        /// </summary>
        public const int AccessIsDenied_DeleteRule = 217;
        /// <summary>
        /// 218: You do not have sufficient rights to view rules.
        /// </summary>
        public const int AccessIsDenied_ViewRule = 218;
        /// <summary>
        /// 219: You do not have sufficient rights to publish workflows.
        /// </summary>
        public const int AccessIsDenied_PublishWorkflow = 219;
        /// <summary>
        /// 220: You do not have sufficient rights to change or delete workflows.
        /// </summary>
        public const int AccessIsDenied_UpdateWorkflow = 220;
        /// <summary>
        /// 221: You do not have sufficient rights to download workflows.
        /// </summary>
        public const int AccessIsDenied_DownloadWorkflow = 221;
        /// <summary>
        /// 222: You do not have sufficient rights to delete workflows.
        /// </summary>
        public const int AccessIsDenied_DeleteWorkflow = 222;
        /// <summary>
        /// 223: You do not have sufficient rights to view workflows.
        /// </summary>
        public const int AccessIsDenied_ViewWorkflow = 223;
        /// <summary>
        /// 224: You do not have sufficient rights to search workflows.
        /// </summary>
        public const int AccessIsDenied_SearchWorkflow = 224;
        /// <summary>
        /// 225: You do not have sufficient rights to modify the designer settings.
        /// </summary>
        public const int AccessIsDenied_ModifySettings = 225;
        /// <summary>
        /// 226: You do not have sufficient rights to create an ADO connection string.
        /// </summary>
        public const int AccessIsDenied_ADOAccess = 226;

        /// <summary>
        /// 227: You do not have sufficient rights to change schedule.
        /// </summary>
        public const int AccessIsDenied_ChangeSchedule = 227;
        /// <summary>
        /// 228: You do not have sufficient rights to create schedule.
        /// </summary>
        public const int AccessIsDenied_CreateSchedule = 228;
        /// <summary>
        /// 229: You do not have sufficient rights to delete schedule.
        /// </summary>
        public const int AccessIsDenied_DeleteSchedule = 229;
        /// <summary>
        /// 230: You do not have sufficient rights to view schedule.
        /// </summary>
        public const int AccessIsDenied_ViewSchedule = 230;
        /// <summary>
        /// 231: You do not have sufficient rights to view invalid schedule.
        /// </summary>
        public const int AccessIsDenied_InvalidSchedule = 231;
        /// <summary>
        /// 232: You do not have sufficient rights to apply unauthorized scripting reference.
        /// </summary>
        public const int AccessIsDenied_UnauthorizedScriptingReference = 232;
        /// <summary>
        /// 233: The entry is currently locked and cannot be modified.
        /// </summary>

        public const int LinkedObjectInUse = 233;

        /// <summary>
        /// 234: The script {0} is a system script and cannot be removed from the category {1}.
        /// </summary>
        public const int CantDeleteSystemAssembly = 234;

        /// <summary>
        /// 235: The script {0} cannot be removed to the Root Category.  It must be removed to a category.
        /// </summary>
        public const int CantAddToRootCategory = 235;

        /// <summary>
        /// 236: Unable to find or create entry path for new file.
        /// </summary>
        public const int FindOrCreateEntryFolderFailed = 236;

        /// <summary>
        /// 237: Tokens can not be used when running with ADO.
        /// </summary>
        public const int TokenNotSet = 237;

        /// <summary>
        /// 238: Unable to convert a {0} to a {1}.
        /// </summary>
        public const int ValueConversionFailed = 238;
        /// <summary>
        /// 239: Argument under question:{0}
        /// </summary>
        public const int ArgumentNotValid = 239;


        /// <summary>
        /// 240: {0} Service not found {1}
        /// </summary>
        public const int ServiceMissing = 240;
        /// <summary>
        /// 241: Server could not be found. Application: {0}
        /// </summary>
        public const int ServerNotFound = 241;
        /// <summary>
        /// 242: Cannot select a machine when authenticating with guest id.
        /// </summary>
        public const int InvokeWorkflow_ValidationError_InvalidMachine = 242;
        /// <summary>
        /// 243: This workflow was not started by another workflow; EndWorkflow can only be used to end a child workflow.
        /// </summary>
        public const int EndWorkflowNoParent = 243;
        /// <summary>
        /// 244: Page Range must be in the format of 1-10  or 10-1
        /// </summary>
        public const int PageRangeError = 244;
        /// <summary>
        /// 245: Warning: User {0} does not have any home folder assigned.
        /// </summary>
        public const int UserHadNoFolder = 245;
        /// <summary>
        /// 247: Failed to lookup user with {0} of : {1}; MatchingUsers: {2}
        /// </summary>
        public const int LookupUserFailed = 247;
        /// <summary>
        /// 248: The process failed due to no valid folders assigned to users.
        /// </summary>
        public const int NoValidFolders = 248;
        /// <summary>
        /// 250: Group could not be found: {0}
        /// </summary>
        public const int RoutingOptionsDialog_GroupCouldNotBeFound = 250;
        /// <summary>
        /// 251: Group Not Set: {0}
        /// </summary>
        public const int RoutingOptionsDialog_GroupNotSet = 251;
        /// <summary>
        /// 252: User could not be found: {0}
        /// </summary>
        public const int RoutingOptionsDialog_UserCouldNotBeFound = 252;
        /// <summary>
        /// 253: User Not Set: {0}
        /// </summary>
        public const int RoutingOptionsDialog_UserNotSet = 253;
        /// <summary>
        /// 254: Could not reolve user: {0}
        /// </summary>
        public const int RoutingOptions_CouldNotResolveUser = 254;
        /// <summary>
        /// 255: The selected email server [{0}] is not configured in Workflow Designer.
        /// </summary>
        public const int NoEmailServerConfigured = 255;

        /// <summary>
        /// 256: Token is not evaluated to a number.
        /// </summary>
        public const int NotNumberToken = 256;

        /// <summary>
        /// 258: The {0} page does not exist in the document.
        /// </summary>
        public const int PageNotExist = 258;

        /// <summary>
        /// 260: The source document has no page matched the page range.
        /// </summary>
        public const int NoPageMatched = 260;

        /// <summary>
        /// 261: Cannot find source document entry: {0}
        /// </summary>
        public const int MovePageSourceEntryNotFound = 261;

        /// <summary>
        /// 262: Cannot find destination entry: {0}
        /// </summary>
        public const int MovePageTargetEntryNotFound = 262;

        /// <summary>
        /// 263: No entry has been specified.
        /// </summary>
        public const int NoEntrySpecified = 263;

        /// <summary>
        /// 264: Failed to create a link type '{0}'
        /// </summary>
        public const int CreateLinkFailed = 264;

        /// <summary>
        /// 265: Field value found, but it is impossible to set due to error: {0}
        /// </summary>
        public const int InvalidFieldDataWarning = 265;

        /// <summary>
        /// 266: The provided Entry ID does not represent a single unique entry.  The provided entry ID: {0} may identify more than one entry.
        /// </summary>
        public const int ScriptEntryAmbiguous = 266;

        /// <summary>
        /// 267: Failed to get a result with ID: {0}.
        /// </summary>
        public const int ScriptEntryNotFound = 267;

        /// <summary>
        /// 268: Failed to get results from repository for the query
        /// </summary>
        public const int FailedToGetResults = 268;

        /// <summary>
        /// 270: The date {0} is out of the valid date range of {1} -  {2}.
        /// </summary>
        public const int DateOutOfRange = 270;

        /// <summary>
        /// 271: The date {0} is out of the valid Hijri date range of {1} -  {2}.
        /// </summary>
        public const int DateOutOfRangeHijri = 271;

        /// <summary>
        /// 272: The date {0} is out of the valid UmmAlQura date range of {1} -  {2}.
        /// </summary>
        public const int DateOutOfRangeUmAlQura = 272;

        /// <summary>
        /// 274: {0} doesn't match the UserValidity field mask, use (8)c to specify a case-sensitive field mask.
        /// </summary>
        public const int ErrorValidatingMask = 274;

        /// <summary>
        /// 275: {0} doesn't match the field mask {1}.
        /// </summary>
        public const int ErrorValidatingMaskCustom = 275;

        /// <summary>
        /// 276: The value: [{0}] is not a number.
        /// </summary>
        public const int FieldNotANumber = 276;

        /// <summary>
        /// 279: The length value {0} is greater than the maximum of {1}.
        /// </summary>
        public const int FieldTooLong = 279;

        /// <summary>
        /// 280: The date: {0} is not in the format: {1}
        /// </summary>
        public const int InvalidDate = 280;

        /// <summary>
        /// 281: The long value {0} is too large. The maximum is: {1}
        /// </summary>
        public const int LongOutOfRange = 281;

        /// <summary>
        /// 282: The value {0} is not in the pick list {1}.
        /// </summary>
        public const int NotInList = 282;

        /// <summary>
        /// 283: The short value {0} is too large. The maximum is {1}
        /// </summary>
        public const int ShortOutOfRange = 283;

        /// <summary>
        /// 284: Link Type Does Not Exist: {0}
        /// </summary>
        public const int LinkTypeNotExist = 284;

        /// <summary>
        /// 285: The page index specified: {0} is invalid.
        /// </summary>
        public const int PageIndexInvalid = 285;

        /// <summary>
        /// 286: Annotations and redactions must have dimensions greater than zero to ensure they will be visible in the Obnevio Client.
        /// </summary>
        public const int AnnotationPositionWarning = 286;

        /// <summary>
        /// 287: Source entry does not correspond to a document.  {0}
        /// </summary>
        public const int SourceEntryIsNotDocument = 287;

        /// <summary>
        /// 288: Target entry does not correspond to a document.  {0}
        /// </summary>
        public const int TargetEntryIsNotDocument = 288;

        /// <summary>
        /// 290: No profile was specified.
        /// </summary>
        public const int NoProfileSpecified = 290;

        /// <summary>
        /// 292: Failed to validate the folder structure. Default value returned.: {0}
        /// </summary>
        public const int FailedToValidateFolderStructure_Default = 292;

        /// <summary>
        /// 293: The specified entry is not a document. Annotations can only be added to documents.
        /// </summary>
        public const int AnnotationCanOnlyBeAddedToDocuments = 293;

        /// <summary>
        /// 294: An annotation page could not be determined.
        /// </summary>
        public const int AnnotationPageCouldNotBeDetermined = 294;

        /// <summary>
        /// Code 295 sits between 294 and 296 in the annotation page and position group. Unlike its
        /// neighbours it carries no summary template.
        /// </summary>
        public const int AnnotationPositionNoCustomPoints = 295;

        /// <summary>
        /// 296: Error parsing {0} as annotation position values. Three or more values are required separated by a comma. Example: start_x, start_y, &lt;origin&gt;[, end_x, end_y]
        /// </summary>
        public const int AnnotationPositionValueParseError = 296;

        /// <summary>
        /// 297: The specified entry has no pages.
        /// </summary>
        public const int AnnotationDocumentHasNoPages = 297;

        /// <summary>
        /// 298: Failed to validate the folder structure. Folder {0} created.
        /// </summary>
        public const int FailedToValidateFolderStructure_CreatedFolder = 298;

        /// <summary>
        /// 299:Duplicate folder name: {0}.
        /// </summary>
        public const int DuplicateFolder = 299;

        /// <summary>
        /// 300: Failed to set the activity name to {0}. Activity names can not be empty.
        /// </summary>
        public const int ActivityNameMustHaveAlphaNumericCharacters = 300;

        /// <summary>
        /// 301: Already an activity with the name '{0}' within this canvas.  All activity names must be unique.
        /// </summary>
        public const int ActivityNameNotUnique = 301;

        /// <summary>
        /// 302: Failed to set the activity name to {0}. Identifier '{1}' may not be used for an activity name.
        /// </summary>
        public const int ActivityNameSameAsProxyType = 302;

        /// <summary>
        /// 303: Failed to set the activity name to '{0}'. Activity names can not be longer than {1} characters.
        /// </summary>
        public const int ActivityNameTooLong = 303;

        /// <summary>
        /// 304: Failed to set the activity name to {0}. Identifier '{1}' is already in use.
        /// </summary>
        public const int ActivityNameCannotBeName = 304;

        /// <summary>
        /// 307: Serialization to XML can be performed only if a type variable provider is made available.
        /// </summary>
        public const int CodeDomSerializer_ITypeVariableProviderRequired = 307;

        /// <summary>
        /// Code 308 belongs to the condition edit control group with 309 and has no summary
        /// template.
        /// </summary>
        public const int ConditionEditControl_InvalidRegexControl = 308;

        /// <summary>
        /// 309: Condition custom controls must implement IValued
        /// </summary>
        public const int ConditionEditControl_MustBeIValued = 309;

        /// <summary>
        /// 314: Failed to initialize object: {0}; Reason: {1}
        /// </summary>
        public const int FailedToInitializeObject = 314;

        /// <summary>
        /// 315: Failed to resolve entry: {0}; Reason: {1}
        /// </summary>
        public const int FailedToResolveEntry = 315;

        /// <summary>
        /// 317: One of the two activities is already in the manager.
        /// </summary>
        public const int ManagerAdd_AlreadyAManager = 317;
        /// <summary>
        /// 318: New activity calls {0} and is circular.
        /// </summary>
        public const int ManagerAdd_CircularOneStep = 318;
        /// <summary>
        /// 319: ManagerAdd did not check for a current manager. This is an internal error.
        /// </summary>
        public const int ManagerAdd_NoUserValidation = 319;
        /// <summary>
        /// 320: ActivityMananger can not be added to itself.
        /// </summary>
        public const int ManagerAdd_Self = 320;

        /// <summary>
        /// 321: Proxies must set the ProxyForAttribute before being initialized.
        /// </summary>
        public const int MustHaveProxyForAttribute = 321;
        /// <summary>
        /// 324: Publishing - Method not found {0}
        /// </summary>
        public const int Publishing_MethodNotFound = 324;
        /// <summary>
        /// 325: Publishing - Type '{0}' not supported for this call.
        /// </summary>
        public const int Publishing_TypeNotSupported = 325;

        /// <summary>
        /// 332: Type must derive from {0}
        /// </summary>
        public const int TypeMustDerive = 332;
        /// <summary>
        /// 333: Type must implement {0}
        /// </summary>
        public const int TypeMustImplement = 333;

        /// <summary>
        /// 334: Error occcurred while applying changes.
        /// </summary>
        public const int UserSearch_ApplyChangesError = 334;
        /// <summary>
        /// 335 - Invalid view selection.
        /// </summary>
        public const int UserSearch_InvalidViewSelection = 335;
        /// <summary>
        /// 336: Error occurred while loading user data.
        /// </summary>
        public const int UserSearch_LoadUserError = 336;
        /// <summary>
        /// 337 - Please enter search text.
        /// </summary>
        public const int UserSearch_NoSearchText = 337;
        /// <summary>
        /// 338 - No user selected.
        /// </summary>
        public const int UserSearch_NoUserSelectedForView = 338;
        /// <summary>
        /// 339: Error occurred while searching for users.
        /// </summary>
        public const int UserSearchGenericError = 339;
        /// <summary>
        /// 340 - No User Provider selected
        /// </summary>
        public const int UserSearchNoProviderSelected = 340;
        /// <summary>
        /// 341: Error occcurred while validating workflow xml file. This file may have been modified or does not appear to be a valid wfx file. The file cannot be opened.
        /// </summary>
        public const int XmlReadError = 341;
        /// <summary>
        /// 342: Error occurred while generating workflow xml.
        /// </summary>
        public const int XmlWriteError = 342;
        /// <summary>
        /// 343: Error occcurred while saving design canvas: '{0}'.
        /// </summary>
        public const int SaveCanvasError = 343;
        /// <summary>
        /// Code 344 follows 343 in the designer canvas and activity group and has no summary
        /// template.
        /// </summary>
        public const int CouldNotResolveActivityType = 344;
        /// <summary>
        /// Code 346 has no summary template. The number 345 has no constant in this class.
        /// </summary>
        public const int CouldNotResolveWorkflowUIType = 346;
        /// <summary>
        /// 347: Failed to copy activity: {0}
        /// </summary>
        public const int FailedToCopyActivity = 347;
        /// <summary>
        /// 348: Failed to create activity type '{0}'
        /// </summary>
        public const int FailedToCreateActivity = 348;
        /// <summary>
        /// 349: Failed to create activity user interface
        /// </summary>
        public const int FailedToCreateWorkflowUI = 349;
        /// <summary>
        /// 350: Failed to read workflow xml: {0}
        /// </summary>
        public const int FailedToReadWorkflowFromXML = 350;
        /// <summary>
        /// 354: An error occcurred while activating selected activity of type: '{0}'
        /// </summary>
        public const int ToolboxItemActivatedFailed = 354;
        /// <summary>
        /// 355: Failed to create Printable Canvas
        /// </summary>
        public const int FailedToCreatePrintableCanvas = 355;
        /// <summary>
        /// 356: Activity Name has invalid characters in it for a Windows file.
        /// </summary>
        public const int ActivityNameHasInvalidFileChars = 356;
        /// <summary>
        /// 357: Unable to continue auto save operation for rule: {0}
        /// </summary>
        public const int AutoSaveError = 357;
        /// <summary>
        /// 358: Invalid Condition Load: {0}
        /// </summary>
        public const int LoadingConditionError = 358;
        /// <summary>
        /// 359: Error occurred while loading the trigger
        /// </summary>
        public const int LoadingScheduleTriggerError = 359;
        /// <summary>
        /// 360: An error occurred while changing the rule state (enable/disable)
        /// </summary>
        public const int CouldNotToggleRuleState = 360;
        /// <summary>
        /// 361: An error occurred while deleting the rule.
        /// </summary>
        public const int RuleDeletionError = 361;
        /// <summary>
        /// 362: The rule {0} requires migration.
        /// </summary>
        public const int WorkflowRequiresMigration = 362;
        /// <summary>
        /// 363: Failed to set the activity name to {0}. Identifier '{1}' may not be used for an activity name.
        /// </summary>
        public const int ActivityNameSameAsWorkflowName = 363;
        /// <summary>
        /// 364: Failed to edit the workflow name to {0}. Identifier '{1}' may not be used for a workflow name.
        /// </summary>
        public const int WorkflowNameSameAsActivityName = 364;
        /// <summary>
        /// 369: User provider does not have sufficient rights.
        /// </summary>
        public const int UserProviderLacksSufficientRights = 369;
        /// <summary>
        /// 370: Instance was not properly flagged as being terminated.
        /// </summary>
        public const int InstanceWasTerminated = 370;
        /// <summary>
        /// 371: File operations are not allowed from this activity.
        /// </summary>
        public const int FileAccessNotAllowed = 371;
        /// <summary>
        /// 372: Scripts are not allowed in this activity.
        /// </summary>
        public const int ScriptNotAllowed = 372;
        /// <summary>
        /// 373: Script execution exceeded the maximum time allowed.
        /// </summary>
        public const int ScriptTimeout = 373;
        /// <summary>
        /// 379: LiveUpdate: Failed to open design canvas for ({0}) Please re-open the instance to view the workflow diagram.
        /// </summary>
        public const int CouldNotLoadInstanceCanvas = 379;
        /// <summary>
        /// 381: Failed to delete audosaved file after save error.
        /// </summary>
        public const int DeleteAutoSaveFileError = 381;

        /// <summary>
        /// 383: Assembly '{0}' was not loaded and could not be dynamically loaded. Load this assembly manually to continue.
        /// </summary>
        public const int DependencyMissing = 383;
        /// <summary>
        /// 385: Error completing search. Please check the Server Log file for more information.
        /// </summary>
        public const int ErrorCompletingSearch = 385;
        /// <summary>
        /// 387: Failed to load settings. {0} Using default server URLs. Working Folder and Repository.
        /// </summary>
        public const int ErrorLoadingSettings = 387;
        /// <summary>
        /// 391: Error Retrieving Instance Details: Can not find Web Form instance details for the entry {0} inside {1}
        /// </summary>
        public const int ErrorRetrievingInstanceDetails_NoDetails = 391;
        /// <summary>
        /// 392: Error Saving Canvas: Name must be specified.
        /// </summary>
        public const int ErrorSavingCanvas_NameBad = 392;
        /// <summary>
        /// 395: Failed to create a new canvas.
        /// </summary>
        public const int FailedToCreateCanvas = 395;
        /// <summary>
        /// 396: Failed to create the MiniMap: {0}
        /// </summary>
        public const int FailedToCreateMinimap = 396;
        /// <summary>
        /// 397: Failed to create PropertiesView: {0}
        /// </summary>
        public const int FailedToCreatePropertiesView = 397;
        /// <summary>
        /// 398: Failed to create a new RuleView.
        /// </summary>
        public const int FailedToCreateRule = 398;
        /// <summary>
        /// 399: Failed to create a new RuleManager.
        /// </summary>
        public const int FailedToCreateRuleManager = 399;
        /// <summary>
        /// 400: Failed to create a find window: {0}
        /// </summary>
        public const int FailedToCreateSearchWindow = 400;
        /// <summary>
        /// 401: Failed to create the Toolbox: {0}
        /// </summary>
        public const int FailedToCreateToolboxContainer = 401;
        /// <summary>
        /// 402: Failed to create TrackingResultsForm.
        /// </summary>
        public const int FailedToCreateTrackingResults = 402;
        /// <summary>
        /// 403: Failed to load the canvas.
        /// </summary>
        public const int FailedToLoadCanvas = 403;
        /// <summary>
        /// 404: Unable to load toolbox items. Please ensure the toolbox wfctbx file exists in the application directory and follows the proper format.
        /// </summary>
        public const int FailedToLoadToolboxItems = 404;
        /// <summary>
        /// 405: Failed to open a new canvas of type: {0}
        /// </summary>
        public const int FailedToOpenCanvas = 405;
        /// <summary>
        /// 407: Argument ({0}) type is ({1}), expected type is ({2}).
        /// </summary>
        public const int InvalidArgument_WrongType = 407;
        /// <summary>
        /// 411: Publishing Error: {0}
        /// </summary>
        public const int PublishingError = 411;
        /// <summary>
        /// 414: Publish to server failed.
        /// </summary>
        public const int PublishToServerFailed = 414;
        /// <summary>
        /// 421: Error: Window Layout failed to load: {0}
        /// </summary>
        public const int WindowLayoutFailedToLoad_Design = 421;
        /// <summary>
        /// 425: Failed to load Layout Manager configuration. A valid Layout Manager will be created.
        /// </summary>
        public const int LayoutManagerFailedToLoad = 425;
        /// <summary>
        /// 426: Failed to load Options. Options will be reset.
        /// </summary>
        public const int OptionsFailedToLoad = 426;
        /// <summary>
        /// 427: Failed to load toolbar layout. The toolbar's layout will be reset.
        /// </summary>
        public const int ToolbarLayoutFailedToLoad = 427;
        /// <summary>
        /// 428: Failed to load the toolbox layout. The Toolbox's layout will be reset.
        /// </summary>
        public const int ToolboxLayoutFailedToLoad = 428;
        /// <summary>
        /// 429: Error: Search Window layout failed to load: {0}
        /// </summary>
        public const int WindowLayoutFailedToLoad_Search = 429;
        /// <summary>
        /// 430: Failed to load toolbox theme.
        /// </summary>
        public const int ThemesFailedToLoad = 430;
        /// <summary>
        /// 434: An error occurred while creating a new workflow.
        /// </summary>
        public const int FailedToCreateNewWorkflow = 434;
        /// <summary>
        /// 435: The designer failed to open the downloaded process.
        /// </summary>
        public const int FailedToOpenDownloadedWorkflow = 435;
        /// <summary>
        /// 436: The designer failed to open the downloaded process.
        /// </summary>
        public const int FailedToOpenDownloadedWorkflow_NoName = 436;
        /// <summary>
        /// 437: Failed to import activity {0}.
        /// </summary>
        public const int ToolboxImportActivityFailed = 437;
        /// <summary>
        /// 438: Failed to load workflow instance {0}.  It is possible that additional script libraries need to be added to the Workflow Designer.
        /// </summary>
        public const int FailedToLoadWorkflowInstance = 438;
        /// <summary>
        /// 450: Error
        /// </summary>
        public const int ServerError = 450;
        /// <summary>
        /// 451: {0}
        /// </summary>
        public const int Error = 451;
        /// <summary>
        /// 452: Could not find the specified data source: {0}
        /// </summary>
        public const int DataSourceNotFound = 452;
        /// <summary>
        /// 453: Could not find the specified file {0}
        /// </summary>
        public const int FileNotFound = 453;
        /// <summary>
        /// 454: The specified directory does not exist {0}
        /// </summary>
        public const int DirectoryNotFound = 454;
        /// <summary>
        /// 455: The specified file name or path exceeds the system-defined maximum length. {0}
        /// </summary>
        public const int PathTooLong = 455;
        /// <summary>
        /// 456: Error while attempting to close server connection.
        /// </summary>
        public const int CloseConnectionError = 456;
        /// <summary>
        /// 457:  Failed to retrieve Workflow Connection xml
        /// </summary>
        public const int ConnectionProfileXmlNotValid = 457;
        /// <summary>
        /// 458: Cannot connect to {URL} - Please verify your server and username.
        /// </summary>
        public const int ConnectionValidationError = 458;
        /// <summary>
        /// 459: Your current Windows credentials cannot be used to connect to {URL} - Please verify your server and/or disable Windows intergrated security.
        /// </summary>
        public const int ConnectionValidationError_Windows = 459;
        /// <summary>
        /// 466: A profile with the name: '{0}' already exists.
        /// </summary>
        public const int ProfileNameDuplication = 466;
        /// <summary>
        /// 467:  This machine is not licensed to support this server type
        /// </summary>
        public const int UnsupportedEntryType = 467;
        /// <summary>
        /// 468: The server Serial is not authorized to start Obnevio Workflow 7 or above.
        /// </summary>
        public const int ServerSerialNotAuthorized = 468;
        /// <summary>
        /// 469: User name must not be blank
        /// </summary>
        public const int BlankUserName = 469;
        /// <summary>
        /// 471:  Workflow started with an unknown repository
        /// </summary>
        public const int WorkflowStartedWithUnknownRepository = 471;
        /// <summary>
        /// 472: Entry not found
        /// </summary>
        public const int EntryNotFound = 472;
        /// <summary>
        /// 473: Duplicate Name: {0}
        /// </summary>
        public const int DuplicateName = 473;
        /// <summary>
        /// 485: This operation is not supported with entry type '{0}'.
        /// </summary>
        public const int EntryTypeNotSupported = 485;
        /// <summary>
        /// 492: Script Execution Error ({0}) {1}
        /// </summary>
        public const int ToolkitScriptExecuteError_Entry = 492;
        /// <summary>
        /// 495: Error ending completed parent workflow.
        /// </summary>
        public const int FailToEndCompletedParentWorkflow = 495;
        /// <summary>
        /// 498: Method {0} override failed because the method is not virtual.
        /// </summary>
        public const int MethodNotVirtual = 498;
        /// <summary>
        /// 499: Property {0} override failed because the Property GETTER method is not virtual.
        /// </summary>
        public const int PropertyGetterNotVirtual = 499;
        /// <summary>
        /// 500: Property {0} override failed because the Property SETTER method is not virtual.
        /// </summary>
        public const int PropertySetterNotVirtual = 500;
        /// <summary>
        /// 501: Failed to generate a field while creating activity: {0}
        /// </summary>
        public const int FailedToGenerateField = 501;
        /// <summary>
        /// 502: Failed to generate properties for activity {0}: {1}
        /// </summary>
        public const int FailedToGenerateProperty = 502;
        /// <summary>
        /// 503: Failed to get properties for user {0}: {1}
        /// </summary>
        public const int FailedToGetProperties = 503;
        /// <summary>
        /// 504: Failed to get property info for user {0}: {1}
        /// </summary>
        public const int FailedToGetPropertyInfo = 504;
        /// <summary>
        /// 505: General Error: {0}
        /// </summary>
        public const int GeneralError = 505;
        /// <summary>
        /// 506: Failed to load previous configuration file. Continuing with defaults.
        /// </summary>
        public const int FailedToLoadPreviousConfiguration = 506;
        /// <summary>
        /// 507: Script activities that use a direct ADO connection string are not allowed when ADO access is disabled. Recreate the activity in another process or disreguard this warning.
        /// </summary>
        public const int ADODisabled = 507;
        /// <summary>
        /// 508: Script activities that use a direct ADO connection string are not allowed when ADO access is not configured. Recreate the activity in another process or disreguard this warning.
        /// </summary>
        public const int ADONotConfigured = 508;
        /// <summary>
        /// 509: The ADO Connection with the ID {0} could not be found return a full connection string for. More than 1 ADO connection with a matching id may have been found.
        /// </summary>
        public const int ADOConnectionNotFound = 509;
        /// <summary>
        /// 510: Failed to create a find window.
        /// </summary>
        public const int FailedToCreateFindWindow = 510;
        /// <summary>
        /// 511: Failed to resolve tokens.
        /// </summary>
        public const int FailedToResolveToken = 511;
        /// <summary>
        /// 512: Failed to find service.
        /// </summary>
        public const int FailedToFindService = 512;
        /// <summary>
        /// 513: It is not possible to use link type links from server {0} with the repository access task.
        /// </summary>
        public const int EntryDoesNotMatchProfile = 513;
        /// <summary>
        /// 514: The password specified was not valid.
        /// </summary>
        public const int InvalidPassword = 514;
        /// <summary>
        /// 515: A password is required to access this template.
        /// </summary>
        public const int ImproperPassword = 515;
        /// <summary>
        /// 516: The specified workflow does not exist.
        /// </summary>
        public const int WorkflowDoesNotExist = 516;
        /// <summary>
        /// 517: The specified template does not exist.
        /// </summary>
        public const int TemplateDoesNotExist = 517;
        /// <summary>
        /// 518: Trustee directory could not be found.
        /// </summary>
        public const int TrusteeDirectoryDoesNotExist = 518;
        /// <summary>
        /// 519: Transferred instance not found.
        /// </summary>
        public const int PersistedInstanceNotFoundException = 519;
        /// <summary>
        /// 520: There was an error downloading the PDF file.
        /// </summary>
        public const int ErrorDownloadingPDFFile = 520;
        /// <summary>
        /// 521: Attachment {0} is required to have a .pdf extension.
        /// </summary>
        public const int AttachmentDoesNotHaveAPDFExtension = 521;
        /// <summary>
        /// 522: Could not find activity type: {0}
        /// </summary>
        public const int ActivityTypeNotFound = 522;
        /// <summary>
        /// 523: ActivityType: {0} , AssemblyName: {1}
        /// </summary>
        public const int ActivityTypeNotFound_Details = 523;
        /// <summary>
        /// 524: Invalid workflow selected.
        /// </summary>
        public const int ErrorInvalidWorkflow = 524;
        /// <summary>
        /// 525: An error occurred while reading the entry {0}.
        /// </summary>
        public const int EntryGrid_EntryError = 525;
        /// <summary>
        /// 526: Failed to add workflow script tools assembly to project.
        /// </summary>
        public const int Scripting_FailedToAddCommonScript = 526;
        /// <summary>
        /// 527: Failed to add scripting reference for {0}.
        /// </summary>
        public const int Scripting_FailedToAddReference = 527;
        /// <summary>
        /// 528: Failed to add library to project.
        /// </summary>
        public const int Scripting_FailedToAddScript = 528;
        /// <summary>
        /// 529: Editing for this Web Form has been disabled. A new version of the Web Form exists and will be opened.
        /// </summary>
        public const int ErrorReadOnlyWorkflow = 529;
        /// <summary>
        /// 530: One or more Workflow(s) have failed to publish the following Workflow: {0}.  This is due to a problem while saving one of the design canvases.  Please see the server logs for more details.
        /// </summary>
        public const int PublishAllReport_CanvasesWithErrors = 530;
        /// <summary>
        /// 531: One or more Workflow(s) failed to publish.  Please see the server logs for more details.
        /// </summary>
        public const int PublishAllReport_FailedToPublishCanvases = 531;
        /// <summary>
        /// 532: Publish All cancelled due to corrupt workflow.
        /// </summary>
        public const int SaveSkippedBecauseWorkflowHasProxyStubs = 532;
        /// <summary>
        /// 533: The server has reached its maximum number of simultaneous searches.
        /// </summary>
        public const int SearchResultRetryMessage = 533;
        /// <summary>
        /// 534: Failed attempting to resolve and load activities for assembly {0}: {1}
        /// </summary>
        public const int Toolbox_GetTypesFailed = 534;
        /// <summary>
        /// 535: Failed attempting to resolve assembly name for following assembly: {0}
        /// </summary>
        public const int Toolbox_ResolveAssemblyNameFailed = 535;
        /// <summary>
        /// 536: Failed attempting to resolve assembly path for following assembly: {0}
        /// </summary>
        public const int Toolbox_ResolveAssemblyPathFailed = 536;
        /// <summary>
        /// 537: There was a problem detected while interacting with the workflow database.
        /// </summary>
        public const int MainDatabaseError = 537;
        /// <summary>
        /// 538: There was a problem detected while interacting with the workflow reporting database.
        /// </summary>
        public const int SearchDatabaseError = 538;
        /// <summary>
        /// 539: The rule {0} previously published cannot by migrated.  Please migrate the source rule.
        /// </summary>
        public const int DefaultMigrationError = 539;
        /// <summary>
        /// 540: The rule {0} previously migrated cannot be remigrated when there is a change in the type of conversion upgrade.
        /// </summary>
        public const int MigrationErrorFormat = 540;
        /// <summary>
        /// 541: {0} length must be less than or equal to {1}.
        /// </summary>
        public const int StringLengthError = 541;
        /// <summary>
        /// 542: {0} is not licensed.
        /// </summary>
        public const int ObnevioServerIsNotLicensed = 542;
        /// <summary>
        /// 543: Workflow server needs license to connect to a Obnevio {0} Server.
        /// </summary>
        public const int WorkflowServerNeedsLicense = 543;
        /// <summary>
        /// 544: Failed to connect to server '{0}' on port {1}; Reason: {2}
        /// </summary>
        public const int ConditionEditor_ConnectionFailed = 544;
        /// <summary>
        /// 545:  Details: [{0}]  Repository: {1}  Server: {2}  User:{3}
        /// </summary>
        public const int ConditionEditor_ConnectionFailedDetails = 545;
        /// <summary>
        /// 546: An error occured while copying data to clipboard: {0}
        /// </summary>
        public const int ConditionEditor_CopyContextError = 546;
        /// <summary>
        /// 547: Copy Context To Clipboard Error
        /// </summary>
        public const int ConditionEditor_CopyContextErrorTitle = 547;
        /// <summary>
        /// 548: InvalidCommand line argument {0}.
        /// </summary>
        public const int InvalidCommandLineArgument = 548;
        /// <summary>
        /// 549: The specified server was not listed as an argument: {0}
        /// </summary>
        public const int ServerNotListedAsArgument = 549;
        /// <summary>
        /// 550: Cannot change server while there is a search is in progress. Please cancel the search to change the server.
        /// </summary>
        public const int CanNotChangeServerWhileSearching = 550;

        /// <summary>
        /// Codes 551 to 553 carry no summary templates. 552 and 553 open the trustee directory
        /// migration group that continues with 554.
        /// </summary>
        public const int PDF_DynamicXfaNotSupported = 551;
        public const int Migration_TrusteeDirectoryPropertyNotFound = 552;
        public const int Migration_TrusteeDirectoryPropertyChanged = 553;
        /// <summary>
        /// 554: Could not find trustee properties for '{0}'. If the directory or user is not in the server, please deconfigure and subsequently reconfigure it. Otherwise, please configure the trustee property manually.
        /// </summary>
        public const int Migration_CouldNotFindTrustee = 554;
        /// <summary>
        /// 555: Could not update the working folder for user '{0}' because it has been mapped to an unknown property.  Please check this user's working folder in the Obnevio Administration Console.
        /// </summary>
        public const int Migration_CouldNotUpdateWorkingFolder = 555;
        /// <summary>
        /// 556: Workflow trustee directory '{0}' maps to more than one value.  When configuring this directory during migration please check the folder desired for each user.
        /// </summary>
        public const int Migration_TrusteeDirectoryPropertyNames = 556;
        /// <summary>
        /// 557: Could not configure '{0}'. Please make sure the trustee property contians valid user names and add the properties to the data type.
        /// </summary>
        public const int Migration_FailedToConfigureTrusteeProperty = 557;
        /// <summary>
        /// 558: Can not flag repository '{0}' as migrated because the bad password(s) are still present.  Please update the database passwords and allow migration to complete.
        /// </summary>
        public const int Migration_CannotMigrateRepositoryDueToBadPassword = 558;
        /// <summary>
        /// 559: Could not load culture resources for culture '{0}'. Using expected culture '{1}'.
        /// </summary>
        public const int CultureResourcesAreNotAvailable = 559;
        /// <summary>
        /// 560: The specified mail server is disabled: {0}.
        /// </summary>
        public const int EmailServerDisabled = 560;
        /// <summary>
        /// 561: Unable to find directory: {0}.
        /// </summary>
        public const int ActivityDirectoryNotFound = 561;
        /// <summary>
        /// 562: An external object with the name: '{0}' already exists.
        /// </summary>
        public const int ExternalObjectAlreadyExists = 562;
        /// <summary>
        /// 563: A certificate with the name: '{0}' already exists.
        /// </summary>
        public const int CertificateAlreadyExists = 563;
        /// <summary>
        /// 564: A directory with the name: '{0}' already exists.
        /// </summary>
        public const int DirectoryAlreadyExists = 564;
        /// <summary>
        /// 565: A data source with the name: '{0}' already exists.
        /// </summary>
        public const int DataSourceAlreadyExists = 565;
        /// <summary>
        /// 566: A mail server with the name: '{0}' already exists.
        /// </summary>
        public const int EmailServerAlreadyExists = 566;
        /// <summary>
        /// 567: A holiday set with the name: '{0}' already exists.
        /// </summary>
        public const int HolidayAlreadyExists = 567;
        /// <summary>
        /// 568: An attachment with the name: '{0}' already exists.
        /// </summary>
        public const int AttachmentAlreadyExists = 568;
        /// <summary>
        /// 569: Index token '{0}' is attempting to bind to a non-numberic field.  Please bind this token to a Number field.
        /// </summary>
        public const int IndexTokenIsNotANumber = 569;
        /// <summary>
        /// 570: The starting Entry of {0} was not found.
        /// </summary>
        public const int StartingEntryNotFound = 570;
        /// <summary>
        /// 571: An entry has been specified but no entry exists with ID or Path = {0}
        /// </summary>
        public const int BoundEntryNotFound = 571;
        /// <summary>
        /// 572: Property type {0} not supported by the MapBind method, please try binding an ID, String, or Number token.
        /// </summary>
        public const int BoundPropertyTypeNotSupported = 572;
        /// <summary>
        /// 573: Specified entry is not a PDF.
        /// </summary>
        public const int PDF_NotPDF = 573;
        /// <summary>
        /// 574: This workflow subscriber is not configured properly.  Please reconfigure this subscriber and choose a set of items to listen for (using the repository access tool).
        /// </summary>
        public const int SubscriberNotConfigured_WorkflowServerIsNotSet = 574;
        /// <summary>
        /// 575: This workflow subscriber is not configured properly.  Please reconfigure this subscriber (see Designer tool help on Workflow task types).
        /// </summary>
        public const int SubscriberNotConfigured_SubcriberNameIsNotSet = 575;
        /// <summary>
        /// 576: Entry not found. Please ensure the entry you specified is in Path format (\\ParentFolder\\SubFolderWhereFileResides\\File.doc).
        /// </summary>
        public const int InvalidEntrySpecified = 576;
        /// <summary>
        /// 577: The GUID '{0}' is a valid GUID but it isn't a Workflow Key.  Please use a valid Workflow Key instead.
        /// </summary>
        public const int NotAWorkflowKey = 577;
        /// <summary>
        /// 578: Option type '{0}' cannot be defined, please use a correct type instead.
        /// </summary>
        public const int OptionTypeNotDefined = 578;
        /// <summary>
        /// 579: Workflow server option type '{0}' has not supported yet, please use the corresponding activity type instead.
        /// </summary>
        public const int WorkflowOptionTypeNotSupported = 579;
        /// <summary>
        /// 580: Workflow subscriber option type '{0}' has not supported yet, please use the corresponding activity type instead.
        /// </summary>
        public const int SubscriberOptionTypeNotSupported = 580;
        /// <summary>
        /// 581: Invalid email address: '{0}'.  Email will not be sent to this address.
        /// </summary>
        public const int EmailAddressNotSpecified = 581;
        /// <summary>
        /// 582: Attachment with ID: '{0}' could not be copied from {1} to {2} as the ID was not in a valid format.
        /// </summary>
        public const int CouldNotParseId = 582;
        /// <summary>
        /// 583: The certificate '{0}' does not have a private key.  Please use a certificate with an associated private key.
        /// </summary>
        public const int CertificateDoesNotHavePrivateKey = 583;
        /// <summary>
        /// 584: A certificate with serial number '{0}' was not found in any certificate stores available.
        /// </summary>
        public const int CertificateWasNotFoundInStore = 584;
        /// <summary>
        /// 585: Download of image for certificate: '{0}' failed unexpectedly.  Signature will be empty.
        /// </summary>
        public const int ErrorDownloadingCertificateImage = 585;
        /// <summary>
        /// 586: No signature or certification event could be found with the tag name of '{0}'.
        /// </summary>
        public const int SignatureEventCouldNotBeFound = 586;
        /// <summary>
        /// 587: Binding for activity {0}({1}) Not Found
        /// </summary>
        public const int ActivityBoundEntryNotFound = 587;
        /// <summary>
        /// 588: Unrecognized type was loaded {0}.  Internal info: MasterXml {1} SearchLocal {2}
        /// </summary>
        public const int UnknownCustomActivity = 588;
        /// <summary>
        /// 589: Trustee directory '{0}' could not be found.
        /// </summary>
        public const int TrusteeDirectoryNotFound = 589;
        /// <summary>
        /// 590: User with ID '{0}' could not be found on '{1}'.
        /// </summary>
        public const int TrusteeDirectoryIdNotFound = 590;
        /// <summary>
        /// 591: Property '{0}' could not be found on trustee directory '{1}'.
        /// </summary>
        public const int TrusteeDirectoryPropertyNotFound = 591;
        /// <summary>
        /// 592: Value type '{0}' not recognized. Value of type '{1}' expected.
        /// </summary>
        public const int TrusteeDirectoryTypeNotRecognized = 592;
        /// <summary>
        /// 593: Assembly {0} load failed for task option type {1}
        /// </summary>
        public const int TaskOptionClassImproperModule = 593;
        /// <summary>
        /// 594: The 'Module' property must be specified for custom task option type {0}
        /// </summary>
        public const int TaskOptionClassMissingModule = 594;
        /// <summary>
        /// 595: Security Permission \"{0}\" cannot be found, please use the server administration console to view valid security permissions.
        /// </summary>
        public const int SecurityPermissionActionMissing = 595;
        /// <summary>
        /// 596: Security Right \"{0}\" is not valid for these workflow tasks, please use the server administration console to view valid security rights.
        /// </summary>
        public const int SecurityRightActionMissing = 596;
        /// <summary>
        /// 597: Resources for {0}.{1} can not be loaded from assembly {0}.
        /// </summary>
        public const int WorkflowScriptAssemblyMissing = 597;
        /// <summary>
        /// 598: Invalid LicenseActivationTool commandline passed in: {0}
        /// </summary>
        public const int InvalidLicenseToolCommandLine = 598;
        /// <summary>
        /// 599: License activation tool failed with error code: {0}
        /// </summary>
        public const int LicenseActivationToolFailed = 599;
        /// <summary>
        /// 600: License activation tool failed with unknown error code: {0}
        /// </summary>
        public const int UnknownLicenseActivationError = 600;
        /// <summary>
        /// 601: License activation tool failed logging results to database. Check wflicact.exe.log file for details.
        /// </summary>
        public const int LicenseActivityToolLoggingFailure = 601;
        /// <summary>
        /// 602: Failed to update the query in the DuringUpgrade rule in time. Query execution timed out.
        /// </summary>
        public const int StartingRuleUpdateQueryTimedOut = 602;
        /// <summary>
        /// 603: Unsupported migration version.  Migration must occur from Workflow 7 to 8 or from Workflow 8 to 8.1
        /// </summary>
        public const int UnsupportedMigrationVersion = 603;
        /// <summary>
        /// 604: Workflow conditions failed to migrate: {0}
        /// </summary>
        public const int ConditionMigrationFailed = 604;
        /// <summary>
        /// 605: Unable to find Obnevio Workflow License Activation Tool. Obnevio Workflow has been successfully installed. Please start a Obnevio Workflow program to complete activation.
        /// </summary>
        public const int TheLicenseActivationToolCouldNotBeFound = 605;
        /// <summary>
        /// 606: Failed to acquire a lock on the download row after zero retries.
        /// </summary>
        public const int TransferDownloadLockCouldNotBeAcquired = 606;
        /// <summary>
        /// 607: Download was aborted because the attachment could not be found for the attachment row.  This may have been caused by a modification to the attachment or it's row in subscriber database tables.
        /// </summary>
        public const int DownloadTransferAborted = 607;
        /// <summary>
        /// 608: Invalid directory configuration element.
        /// </summary>
        public const int InvalidDirectoryConfigurationElement = 608;
        /// <summary>
        /// 609: '{0}' not replaced in Workflow configuration file.
        /// </summary>
        public const int ConfigurationMigrationError_MissingElement = 609;
        /// <summary>
        /// Code 610 follows the configuration migration code 609 and has no summary template.
        /// </summary>
        public const int Workflow8NotInstalled = 610;
        /// <summary>
        /// 611: Failed to create a default or unique rule name to: {0}
        /// </summary>
        public const int RuleAutoNameFailed = 611;
        /// <summary>
        /// 612: Failed to communicate to commandline tool communication service: {0}
        /// </summary>
        public const int CommunicationIdentityFailed = 612;
        /// <summary>
        /// 613: Status Date of {0} is invalid.
        /// </summary>
        public const int InvalidStatusDate_NotValidDate = 613;
        /// <summary>
        /// 614: Status Date of {0} is after the current date.
        /// </summary>
        public const int InvalidStatusDate_GreaterThan = 614;
        /// <summary>
        /// 615: Status Date of {0} is before {1}.
        /// </summary>
        public const int InvalidStatusDate_LessThan = 615;
        /// <summary>
        ///  616: Start Date of {0} is invalid.
        /// </summary>
        public const int InvalidStartDate_NotValidDate = 616;
        /// <summary>
        /// 617: Start date of {0} is after the current time.
        /// </summary>
        public const int InvalidStartDate_GreaterThan = 617;
        /// <summary>
        /// Code 618 completes the start date trio with 616 and 617, in the same order as the status
        /// date codes 613 to 615. It has no summary template.
        /// </summary>
        public const int InvalidStartDate_LessThan = 618;
        /// <summary>
        /// 619: A secured user with the same name already exists: '{0}'.
        /// </summary>
        public const int SecuredUserAlreadyExists = 619;
        /// <summary>
        /// 620: This feature is not licensed.
        /// </summary>
        public const int FileBrowserNotEnabled = 620;
        /// <summary>
        /// 621: Invalid file filter: {0}
        /// </summary>
        public const int InvalidFileFilter = 621;
        /// <summary>
        /// 622: File filters must come in pairs.
        /// </summary>
        public const int InvalidFileFilter_NotEven = 622;
        /// <summary>
        /// 623: File filters can't be an empty string.
        /// </summary>
        public const int InvalidFileFilter_Empty = 623;
        /// <summary>
        /// 624: TypeName was not equal to RuleType.
        /// </summary>
        public const int StartingRuleTypeMismatch = 624;
        /// <summary>
        /// 625: Workflow XML is missing the required root element, WorkflowType.
        /// </summary>
        public const int InvalidWfxFile_MissingDesignerTag = 625;
        /// <summary>
        /// 626: Could not migrate the workflow during storage conversation.  Can not find the rule with ID: {0} within the workflow data type to recreate.
        /// </summary>
        public const int MigrationFailed_CouldNotFindRootActivity = 626;
        /// <summary>
        /// 627: Redefinition invalid, the file is missing a required element: {exportedWorkflows}.
        /// </summary>
        public const int InvalidWfiFile_MissingExportedWorkflowsTag = 627;
        /// <summary>
        /// 628: Profile name must be set before being used to connect for artifical artifact type {0}.
        /// </summary>
        public const int LinkFailed_ConnectionProfileEmpty = 628;
        /// <summary>
        /// 629: Runtime host is already initialized.
        /// </summary>
        public const int RuntimeHostAlreadyInitialized = 629;
        /// <summary>
        /// 630: Runtime host has not been initialized
        /// </summary>
        public const int RuntimeHostNotInitialized = 630;
        /// <summary>
        /// 631: Workflow runtime could not be found.
        /// </summary>
        public const int WorkflowRuntimeNotFound = 631;
        /// <summary>
        /// 632: We can not specify a new AppDomain from the default AppDomain since the workflow runtime may no longer be started there. Please use a custom AppDomain.
        /// </summary>
        public const int ScriptCalledFromDefaultAppDomain = 632;
        /// <summary>
        /// Invalid zoom level "{0}". Zoom level must be between {1} and {2}.
        /// </summary>
        public const int InvalidZoomLevel = 633;
        /// <summary>
        /// 634: Parent activity already set.
        /// </summary>
        public const int ParentAlreadySet = 634;
        /// <summary>
        /// 635: The designer script execute timeout has elapsed.
        /// </summary>
        public const int DesignerScriptExecuteTimeout = 635;
        /// <summary>
        /// 636: Repository '{0}' is already registered for this Workflow Server.
        /// </summary>
        public const int DuplicateRegisteredRepository = 636;
        /// <summary>
        /// 637: The database had to be reconnected.  Workflow will attempt to recover.
        /// </summary>
        public const int SessionReset = 637;
        /// <summary>
        /// 638: Field '{0}' is too long to log to the Workflow database.  Workflow will try to recover.
        /// </summary>
        public const int LargeDataColumn = 638;
        /// <summary>
        /// 639: Instance is already running
        /// </summary>
        public const int InstanceAlreadyRunning = 639;
        /// <summary>
        /// 640: Workflow tasks will be skipped as the Workflow release date is not recent.
        /// </summary>
        public const int SubscriberUpdateNotRecent = 640;
        /// <summary>
        /// 641: The active document was closed while publishing, publishing canceled.
        /// </summary>
        public const int PublishedFailed_ClosedWindow = 641;
        /// <summary>
        /// 642: Failed to find task executor type. AssemblyQualifiedTypeName: {0}
        /// </summary>
        public const int FailedToFindTaskExecutorType = 642;
        /// <summary>
        /// 643: This license is expired, and you have {0} days left in the grace period.
        /// </summary>
        public const int LicenseStatus_GracePeriod = 643;
        /// <summary>
        /// 644: This license is expired and you have exceeded the grace period.
        /// </summary>
        public const int LicenseStatus_Expired = 644;
        /// <summary>
        /// 645: Client has not been licensed from the license server.
        /// </summary>
        public const int LicenseStatus_NotLicensed = 645;
        /// <summary>
        /// 646: The client license is not valid. The client license is configured {0} days in advance which exceeds the max allowed value {1}.
        /// </summary>
        public const int InvalidLicenseVersion = 646;
        /// <summary>
        /// 647: An unexpected end of file while loading XML element {0}.
        /// </summary>
        public const int UnexpectedXMLWhileLoadingActivity = 647;
        /// <summary>
        /// 648: Failed to transfer the AttachedPropertyCollection, the base activity is already set for this activity.
        /// </summary>
        public const int FailedToTransferAttachedPropertyCollection = 648;
        /// <summary>
        /// 649: Non-document entry waiting on a new version in the {0} extension.
        /// </summary>
        public const int NonDocumentWaitingOnExtensionChanged = 649;
        /// <summary>
        /// 650: Entry is deleted.
        /// </summary>
        public const int ConditionEntryWasDeleted = 650;
        /// <summary>
        /// 651: Designer script assembly could not be loaded {0}.
        /// </summary>
        public const int ScriptAssemblyCouldNotBeLoaded = 651;
        /// <summary>
        /// 652: Please select a data source before testing your query.
        /// </summary>
        public const int DataSourceRequiredToTestQuery = 652;
        /// <summary>
        /// 653: An attempt was made to start a workflow runtime before initializing the host.
        /// </summary>
        public const int AttemptedToStartWorkflowRuntimePrematurely = 653;
        /// <summary>
        /// 654: Unable to find an attachment with the name '{0}' in repository '{1}'.
        /// </summary>
        public const int AttachmentNotFound = 654;
        /// <summary>
        /// 655: An attachment named '{0}' was not found, but one was found using the ID '{1}'.  Having more than one attachment with the same ID but different names is not unsportted.
        /// </summary>
        public const int AttachmentFoundByIdInsteadOfName = 655;
        /// <summary>
        /// 657: Can not find stamp to get stamp information.
        /// </summary>
        public const int StampNotFound = 657;
        /// <summary>
        /// 658: Page image is not available. If this document is a PDF or Word document, ensure that a PDF image is available.
        /// </summary>
        public const int PageDoesNotHaveImage = 658;
        /// <summary>
        /// 659: Value {0} does not meet the format of the {1} field. Valid formats are: {2}.
        /// </summary>
        public const int InvalidNumber = 659;
        /// <summary>
        /// 660: Value {0} is not in the list for {1} field. Valid lists are: {2}.
        /// </summary>
        public const int NotAListField = 660;
        /// <summary>
        /// 661: Field {0} has not been found.
        /// </summary>
        public const int FieldNotFound = 661;
        /// <summary>
        /// 662: Can not find the {0} SharePoint server with server {1} and profile name {2}.
        /// </summary>
        public const int SharePointServerNotFound = 662;
        /// <summary>
        /// 663: Fail to create the list item {0} on the SharePoint list.
        /// </summary>
        public const int SharePointListItemCouldNotBeCreated = 663;
        /// <summary>
        /// 664: Query on the list item from SharePoint server failed.
        /// </summary>
        public const int InvalidResponseReceivedFromSharePointServer = 664;
        /// <summary>
        /// 665: Can not find the input or output LF to SharePoint server.
        /// </summary>
        public const int NoSharePointServerFound = 665;
        /// <summary>
        /// 666: Fail to create folder {0} on the sharepoint server.
        /// </summary>
        public const int SharePointFolderCouldNotBeCreated = 666;
        /// <summary>
        /// 667: New name can not be blank.
        /// </summary>
        public const int NewNameWasBlank = 667;
        /// <summary>
        /// 668: Can not find the specified list item on SharePoint server.
        /// </summary>
        public const int SharePointListItemCouldNotBeFound = 668;
        /// <summary>
        /// 669: Could not delete the sharepoint list item.
        /// </summary>
        public const int SharePointListItemCouldNotBeDeleted = 669;
        /// <summary>
        /// 670: Can not create the list item with requested values.
        /// </summary>
        public const int SharePointListItemWasNotCreated = 670;
        /// <summary>
        /// 671: The activity '{0}' has iterated {1} times. This is too many iterations as the limit is {2}.  This may be the result of a loop within the Web Form or within a script.
        /// </summary>
        public const int ActivityIterationLimitReached = 671;
        /// <summary>
        /// 672: The Web Form has iterated {0} times. This is too many iterations.  This may be the result of a loop within the Web Form or within a script.
        /// </summary>
        public const int ServerIterationLimitReached = 672;
        /// <summary>
        /// 673: A web service conenction profile with the name: '{0}' already exists.
        /// </summary>
        public const int WebServiceAlreadyExists = 673;
        /// <summary>
        /// 674: Not supported by workflow server
        /// </summary>
        public const int NotSupportedByWorkflowServer = 674;
        /// <summary>
        /// 675: The certificate '{0}' could not be verified for the certificate stamp. This can be the result of one or more certificates in the certificate chain not being trusted or the certificate being revoked. Make sure all certificates in the certificate chain are installed on this machine.
        /// </summary>
        public const int CertificateCouldNotBeVerified = 675;
        /// <summary>
        /// 676: New owner's trustee ID  can not be blank.
        /// </summary>
        public const int NewOwnerWasBlank = 676;
        /// <summary>
        /// 677: Trustee {0} must be a user.
        /// </summary>
        public const int TrusteeMustBeAUser = 677;
        /// <summary>
        /// 678: Requires Obnevio Server 9 or higher
        /// </summary>
        public const int RequiresLF90OrHigher = 678;
        /// <summary>
        /// 679: Can not find connection profile '{0}'
        /// </summary>
        public const int UnableToFindConnectionProfile = 679;
        /// <summary>
        /// 680: Can not find entry with ID {0}.
        /// </summary>
        public const int EntryWithIdNotFound = 680;
        /// <summary>
        /// 681: Can not find a Entry with the name: '{0}'
        /// </summary>
        public const int EntryWithNameNotFound = 681;
        /// <summary>
        /// 682: Requires Workflow Server 9 or higher
        /// </summary>
        public const int RequiresWF90OrHigher = 682;
        /// <summary>
        /// 683: Could not delete the latest version of a PreMigration rule without migrating the rule directly.
        /// </summary>
        public const int CanNotDeleteLatestVersion = 683;
        /// <summary>
        /// 684: Business process {0} is already registered with this server, use the correct name and ID to start the process.
        /// </summary>
        public const int BPAlreadyRegistered = 684;
        /// <summary>
        /// 685: Duplicate role name: {0}
        /// </summary>
        public const int DuplicateRoleName = 685;
        /// <summary>
        /// 686: Role name can not be empty
        /// </summary>
        public const int EmptyRoleName = 686;
        /// <summary>
        /// 687: Business process definition was not found with the specified name or id:. Name: {0}
        /// </summary>
        public const int BusinessProcessNotFoundNameId = 687;
        /// <summary>
        /// 688: There are no repositories with requested name and Web Services URL: {0}
        /// </summary>
        public const int MustConfigureWorkflowWebServices = 688;
        /// <summary>
        /// 689: Precision is limited to {0} digits for Number field '{1}'.
        /// </summary>
        public const int NumberPercisionExceeded = 689;
        /// <summary>
        /// 690: {0} must be between {1} and {2} for Number field '{3}'.
        /// </summary>
        public const int NumberFieldOutOfRange = 690;
        /// <summary>
        /// 691: Entry '{0}' is not compatible with type '{1}' this call expects type '{2}'. A valid entry type of '{1}' must be specified
        /// </summary>
        public const int EntryTypeMismatch = 691;
        /// <summary>
        /// 692: Too many output parameters are returned. Received {0} but expected {1} parameters.
        /// </summary>
        public const int ExtraParameterReturned = 692;
        /// <summary>
        /// 693: Process does not allow synchronous invocation
        /// </summary>
        public const int InvokeSynchronizationDisabled = 693;
        /// <summary>
        /// 694: BP server does not allow synchronous invocation
        /// </summary>
        public const int InvokeSynchronizationDisabledOnServer = 694;
        /// <summary>
        /// 695: Bad BP Connection Profile: {0}
        /// </summary>
        public const int BadBPConnectionProfile = 695;
        /// <summary>
        /// 696: Business process profile not specified.
        /// </summary>
        public const int NoBPProfileSpecified = 696;
        /// <summary>
        /// 697: No participant responsible for starting the process
        /// </summary>
        public const int NoWorkflowInitiator = 697;
        /// <summary>
        /// 698: No corresponding participant found with {0}
        /// </summary>
        public const int ParticipantCouldNotBeFoundFromValue = 698;
        /// <summary>
        /// 699: Received unexpected results. The following BP errors where expected:{0} Instead of the returned results:
        /// </summary>
        public const int ExpectedOutputErrorsNotReturned = 699;
        /// <summary>
        /// 700: The business process definition {0} calls the business process definition {1} and so on. The maximum invoke depth is {2}. Please specify input parameters for the parameters that are declared for the participant responsible of starting the process.
        /// </summary>
        public const int MaximumInvokeDepthReached = 700;
        /// <summary>
        /// 701: End Date of {0} is invalid. End date can not be less than start date.
        /// </summary>
        public const int InvalidEndDate_NotValid = 701;
        /// <summary>
        /// 702: Notification Template '{0}' is already registered with this server
        /// </summary>
        public const int NotificationTemplateAlreadyExists = 702;
        /// <summary>
        /// 703: Participant '{0}' requires notification on a holiday and ignoring step '{1}' because today is a {2}
        /// </summary>
        public const int ActionSkippedDueToHoliday = 703;
        /// <summary>
        /// 704: Can not find an instance of a business process with the ID: {0}
        /// </summary>
        public const int BusinessProcessInstanceNotFoundById = 704;
        /// <summary>
        /// 705: Business process instance was already closed. Business process GUID: '{0}' ID: '{1}'
        /// </summary>
        public const int BusinessProcessInstanceWasAlreadyClosed = 705;
        /// <summary>
        /// Code 706 follows 705, which covers an already closed business process instance. It has
        /// no summary template.
        /// </summary>
        public const int BusinessProcessEntityWasAlreadyClosed = 706;
        /// <summary>
        /// 707: Due Date of {0} is invalid.
        /// </summary>
        public const int InvalidDueDate_NotValid = 707;
        /// <summary>
        /// 708: No manager was found for {0}.
        /// </summary>
        public const int NoManagerWasFoundForTrustee = 708;
        /// <summary>
        /// 709: Step Participant variable {0} on step {1} not set
        /// </summary>
        public const int StepParticipantsBindingNotSet = 709;
        /// <summary>
        /// 710: Script assembly {0} referenced by activity {1} could not be located during publishing of Business Process {2}
        /// </summary>
        public const int ScriptAssemblyNotFoundOnPublish = 710;
        /// <summary>
        /// 711: User {0} does not have a working folder, business process does not have a responsible
        /// </summary>
        public const int UserDoesNotHaveAFolderAssigned = 711;
        /// <summary>
        /// 712: Group Trustee {0} does not have a working folder, use Working Folder to Default Group override
        /// </summary>
        public const int GroupDoesNotHaveAFolderAssigned = 712;
        /// <summary>
        /// 713: Error communicating with the Obnevio repository: {0}
        /// </summary>
        public const int ErrorCommunicatingWithObnevioServer = 713;
        /// <summary>
        /// Code 714 has no summary template.
        /// </summary>
        public const int ProcessNotDeleted_WrongSource = 714;
        /// <summary>
        /// 715: Step reference was not found or was empty; the referenced step cannot be closed: {0}
        /// </summary>
        public const int StepReferenceWasEmptyAndCouldNotBeClosed = 715;
        /// <summary>
        /// 716: Communication with the notification servie on port {0} failed. This port may be blocked by you firewall. See WFNotification.exe.log.
        /// </summary>
        public const int NotificationPortProbablyFirewalled = 716;
        /// <summary>
        /// 717: Business process definition has a custom reporting ID longer than allowed {0}. Try deploying updated WFWebServices.dll using the Workflow BP Installer on the installed computer.
        /// </summary>
        public const int BusinessProcessActivity_Warning_ReportingIdTooLong = 717;
        /// <summary>
        /// 718: No Email Addresses found for recipient on repository: {0} with user {1}.
        /// </summary>
        public const int NotificationEmailNotFound = 718;
        /// <summary>
        /// 719: The maximum number of Web Form file attachments reached. The maximum allowed attachments is: {0}.
        /// </summary>
        public const int MaximumFileUsingFormFieldsRetrieved = 719;
        /// <summary>
        /// 720: Cannot start a business process definition that has been disabled ({0})
        /// </summary>
        public const int FailedToStartDisabledBusinessProcess = 720;
        /// <summary>
        /// 721: Volume ID {0} is not set on the repository. The replication technician should be either added as a user to handle this process, or an email address for the responsible participant should be added to the user so that a user will be automatically added to handle this process.
        /// </summary>
        public const int DefaultVolumeMissingForReplication = 721;
        /// <summary>
        /// 722: ContextedLockTimedOut
        /// </summary>
        public const int ContextedLockTimedOut = 722;
        /// <summary>
        /// 723: LockContextIsNullOrEmpty
        /// </summary>
        public const int LockContextIsNullOrEmpty = 723;
        /// <summary>
        /// 724: The DPS {0} endpoint can not be found for server {1}.
        /// </summary>
        public const int DpsEndPointNotFound = 724;
        /// <summary>
        /// 725: Dps endpoint is not specified, trying to connect using the default profile.
        /// </summary>
        public const int Dps_DefaultNotFound = 725;
        /// <summary>
        /// 726: Can not find profile for server {0}.
        /// </summary>
        public const int Dps_ServerNotFound = 726;
        /// <summary>
        /// 727: Export as image failed - {0}
        /// </summary>
        public const int ExportAsImage_Error = 727;
        /// <summary>
        /// 728: Update Connection Profile to synchronize
        /// </summary>
        public const int WebServiceNotSynchronized = 728;
        /// <summary>
        /// 729: DPS Update Connection Profile to synchronize
        /// </summary>
        public const int DPSServiceNotSynchronized = 729;
        /// <summary>
        /// 730: The CookieContainer should not be specified in the activity parameter
        /// </summary>
        public const int HadInvalidCookieContainerParameter = 730;
        /// <summary>
        /// 731: The CookieContainer was specified twice
        /// </summary>
        public const int HadTwoCookieContainerParameter = 731;
        /// <summary>
        /// 732: Connection validation failed: {0}
        /// </summary>
        public const int ConnectionRedirectFailed = 732;
        /// <summary>
        /// 733: Connection validation failed: {0} Ping successful using the backup profile. Update profile to reflect this change.
        /// </summary>
        public const int ConnectionRedirectFailedDefaultSucceeded = 733;
        /// <summary>
        /// 734: Connection validation failed: {0} Ping successful using the profile: {1}. Update profile to reflect this change.
        /// </summary>
        public const int ConnectionRedirectFailedAnotherSucceeded = 734;
        /// <summary>
        /// 735: {0} must be a business process to call this activity.
        /// </summary>
        public const int MustBeABusinessProcess = 735;
        /// <summary>
        /// 736: Exchange server not found with profile name {0} and server {1}
        /// </summary>
        public const int ExchangeServerNotFound = 736;
        /// <summary>
        /// 737: Field can not be smaller than {0} and larger than {1}
        /// </summary>
        public const int GenericInvalidFieldValueError = 737;
        /// <summary>
        /// 738: No field is configured for the workflow activity on the exchange server.
        /// </summary>
        public const int Exchange_NoFieldsConfigured = 738;
        /// <summary>
        /// 739: Can not find service item on the Exchange server.
        /// </summary>
        public const int ExchangeItemCouldNotBeFound = 739;
        /// <summary>
        /// 740: Maximum of {0} files can be attached to any single 'Send mail using Open Entry in outlook' task.
        /// </summary>
        public const int MaximumFilesAttached = 740;
        /// <summary>
        /// 741: The maximum AttachmentSize is {0} MB.
        /// </summary>
        public const int MaximumAttachmentSize = 741;
        /// <summary>
        /// 742: You do not have sufficient rights to start workflow.
        /// </summary>
        public const int AccessIsDenied_StartWorkflow = 742;
        /// <summary>
        /// 743: Duplicate search filter name: {0}.
        /// </summary>
        public const int DuplicateSearchFilterName = 743;
        /// <summary>
        /// Codes 744 and 745 sit between the search filter code 743 and the metadata filter code
        /// 746. Neither has a summary template.
        /// </summary>
        public const int DuplicateWorkflowFolderName = 744;
        public const int BPFilterRequirementCheck = 745;
        /// <summary>
        /// 746: At least one metadata filter is required to find business process instances.
        /// </summary>
        public const int BPMetadataFilterRequirementCheck = 746;
        /// <summary>
        /// 747: The {0} form for {1} is owned by a user without forms permissions. {2}
        /// </summary>
        public const int NotAnAuthorizedFormsMachine = 747;
        /// <summary>
        /// 748: An anonymous end point was specified, but the method requires an remote endpoint because this call communicates with the API server.
        /// </summary>
        public const int RemoteEndpointRequired = 748;
        /// <summary>
        /// 749: Authenticated users are required to start Obnevio Forms.
        /// </summary>
        public const int AuthenticatedUsersAreRequriedToStartWorkflows = 749;
        /// <summary>
        /// 750: The context to complete the workflow instance "{0}" has expired.
        /// </summary>
        public const int WorkflowCompletionContextExpired = 750;
        /// <summary>
        /// 751: The activity could not proceed, because DPS (server) is not connected. There is no server with this name: {0}, please select an exisiting one on the designer. Please select an existing server on the designer.
        /// </summary>
        public const int DpsModuleNotConnected = 751;
        /// <summary>
        /// 752: The document did not have any pages to export as an image.
        /// </summary>
        public const int DocumentHadNoPages = 752;
        /// <summary>
        /// 753: This Obnevio Forms version has since been updated with changes. Only fill in the latest version.
        /// </summary>
        public const int WorkflowVersionHasBeenDeleted = 753;
        /// <summary>
        /// 754: No electronic document (e-Doc) is associated with the document.
        /// </summary>
        public const int EntryHasNoEDoc = 754;
        /// <summary>
        /// 755: Unable to find unknown  attachment '{0}'
        /// </summary>
        public const int UnknownAttachmentNotFound = 755;
        /// <summary>
        /// 756: Email server not found: '{0}'
        /// </summary>
        public const int EmailServerNotFound = 756;


        /// <summary>
        /// 757: The server has not been configured to allow this form to be filled in.  Please published the latest version to a server which allows this form.
        /// </summary>
        public const int FormsServerNotConfiguredForWorkflow = 757;
        /// <summary>
        /// 758: Cannot change the server while publishing. Please cancel the publishing to change the servers.
        /// </summary>
        public const int CanNotChangeServerWhilePublishing = 758;
        /// <summary>
        /// 759:  LFUserToken was not present in the endpoint. Please specify a combined endpoint and include the data.
        /// </summary>
        public const int LFUserTokenNotPresentAndIsRequired = 759;
        /// <summary>
        /// 760: The clients UserToken version is not understood. Erase your browsers cookies and try again. A cookie may be being sent from a newer version than this server understands.
        /// </summary>
        public const int LFUserTokenNotUnderstoodUpgradeRequired = 760;
        /// <summary>
        /// 761: An error was encountered while connecting or communicating with the Obnevio server. Check WebAPIServerAgent logging for more details.
        /// </summary>
        public const int LFServerConnectionError = 761;

        /// <summary>
        /// 762: Requires Obnevio Server 10.4 or higher
        /// </summary>
        public const int RequiresLFS104OrHigher = 762;
        /// <summary>
        /// 763: Requires Obnevio Server 10.3 or higher
        /// </summary>
        public const int RequiresLFS103OrHigher = 763;
        /// <summary>
        /// 764: Pattern cannot be empty.
        /// </summary>
        public const int PatternCannotBeEmpty = 764;
        /// <summary>
        /// 765: Longitude cannot be empty.
        /// </summary>
        public const int LongitudeCannotBeEmpty = 765;
        /// <summary>
        /// 766: Latitude cannot be empty.
        /// </summary>
        public const int LatitudeCannotBeEmpty = 766;
        /// <summary>
        /// 767: Geo Coordinate is not valid
        /// </summary>
        public const int GeoCoordinateNotValid = 767;
        /// <summary>
        /// 768: Geo Coordinate is out of range
        /// </summary>
        public const int GeoCoordinateOutOfRange = 768;

        /// <summary>
        /// 769: You do not have sufficient rights to manage admin rights.
        /// </summary>
        public const int AccessIsDenied_ManageAdminRights = 769;
        /// <summary>
        /// 770: You do not have sufficient rights to manage admin rights for yourself.
        /// </summary>
        public const int AccessIsDenied_ManageAdminRightsSelf = 770;
        /// <summary>
        /// 771: You do not have sufficient rights to manage admin rights for this group.
        /// </summary>
        public const int AccessIsDenied_ManageAdminRightsGroup = 771;
        /// <summary>
        /// 772: No Exchange item is specified.
        /// </summary>
        public const int ExchangeItemNotSpecified = 772;
        /// <summary>
        /// 773: The maximum number of iterations '{0}' is neither a token nor a whole number.
        /// </summary>
        public const int InvalidMaxIterations = 773;
        /// <summary>
        /// 774: The timer did not run because today is a holiday.
        /// </summary>
        public const int TimerHoliday = 774;
        /// <summary>
        /// 775: The compiler did not produce the script assembly {0} of workflow {1}.
        /// </summary>
        public const int CompilerDidNotFindResultAssembly = 775;
        /// <summary>
        /// 776: The folder {0} has no default volume to import into.
        /// </summary>
        public const int ParentFolderHasNoDefaultVolume = 776;
        /// <summary>
        /// 777: The activity {0} cannot be published.
        /// </summary>
        public const int CannotPublishActivity = 777;
        /// <summary>
        /// 778: The PDF is a static XFA form; its fields cannot be read without removing the form.
        /// </summary>
        public const int PdfIsStaticXfaForm = 778;
        /// <summary>
        /// 779: The workflow {0} has running instances and cannot be deleted.
        /// </summary>
        public const int SystemError_DBDeleteHasRunningInstance = 779;
        /// <summary>
        /// 780: Version {1} is the only version of the workflow {0} and cannot be deleted.
        /// </summary>
        public const int SystemError_UnableToDeleteLastVersion = 780;
        /// <summary>
        /// 781: Version {1} is the latest version of the business process workflow {0} and cannot be deleted.
        /// </summary>
        public const int SystemError_UnableToDeleteMaxVersion = 781;
        /// <summary>
        /// 782: The business process {0} in repository {1} belongs to {2} and was not marked as removed.
        /// </summary>
        public const int WorkflowDeleted_BusinessProcessFound = 782;
        /// <summary>
        /// 783: The entry {0} ({1}) was skipped: its definition is not valid.
        /// </summary>
        public const int TaskSkippedEntryWithInvalidDefinition = 783;
        /// <summary>
        /// 784: Unable to use the attached property {0}.
        /// </summary>
        public const int OperationInvalid_UnableToUseAttachedProperty = 784;
        /// <summary>
        /// 785: The service {0} is not available.
        /// </summary>
        public const int InvalidService = 785;
        /// <summary>
        /// 786: The property {0} cannot be negative or zero.
        /// </summary>
        public const int PropertyCannotBeNegativeOrZero = 786;
        /// <summary>
        /// 787: The designer settings file is not valid.
        /// </summary>
        public const int DesignerSettingsFileIsNotValid = 787;
        /// <summary>
        /// 788: The file {0} could not be recovered.
        /// </summary>
        public const int TheFileCouldNotBeRecovered = 788;
        /// <summary>
        /// 789: The file could not be opened from its original location {0}.
        /// </summary>
        public const int FileFromOriginalLocationCouldNotBeOpened = 789;
        /// <summary>
        /// 790: Records management is not supported by this repository.
        /// </summary>
        public const int RecordsManagementMethodsAreNotSupported = 790;

    }
}
