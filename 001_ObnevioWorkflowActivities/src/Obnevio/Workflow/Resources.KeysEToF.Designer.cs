using System.Resources;
using System.Windows.Forms;

namespace Obnevio.Workflow
{
    internal partial class Resources
    {
        internal static System.Drawing.Icon entryWaitForChange
        {
            get
            {
                object obj = ResourceManager.GetObject("entryWaitForChange", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string EscalateAfterLbl
        {
            get
            {
                return ResourceManager.GetString("EscalateAfterLbl", resourceCulture);
            }
        }

        internal static string EscalateOnLbl
        {
            get
            {
                return ResourceManager.GetString("EscalateOnLbl", resourceCulture);
            }
        }

        internal static System.Drawing.Icon escalation
        {
            get
            {
                object obj = ResourceManager.GetObject("escalation", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string EscalationActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("EscalationActivity_Desc", resourceCulture);
            }
        }

        internal static string EscalationActivity_Name
        {
            get
            {
                return ResourceManager.GetString("EscalationActivity_Name", resourceCulture);
            }
        }

        internal static string EscalationBranchBranch_Desc
        {
            get
            {
                return ResourceManager.GetString("EscalationBranchBranch_Desc", resourceCulture);
            }
        }

        internal static string EscalationBranchBranch_Name
        {
            get
            {
                return ResourceManager.GetString("EscalationBranchBranch_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon exceptionCatchBranch
        {
            get
            {
                object obj = ResourceManager.GetObject("exceptionCatchBranch", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string ExceptionCatchProxy_ActualType
        {
            get
            {
                return ResourceManager.GetString("ExceptionCatchProxy_ActualType", resourceCulture);
            }
        }

        internal static string ExceptionCatchProxy_ActualTypeFull
        {
            get
            {
                return ResourceManager.GetString("ExceptionCatchProxy_ActualTypeFull", resourceCulture);
            }
        }

        internal static string ExceptionCatchProxy_Desc
        {
            get
            {
                return ResourceManager.GetString("ExceptionCatchProxy_Desc", resourceCulture);
            }
        }

        internal static string ExceptionCatchProxy_ErrorCode
        {
            get
            {
                return ResourceManager.GetString("ExceptionCatchProxy_ErrorCode", resourceCulture);
            }
        }

        internal static string ExceptionCatchProxy_MessageToken
        {
            get
            {
                return ResourceManager.GetString("ExceptionCatchProxy_MessageToken", resourceCulture);
            }
        }

        internal static string ExceptionCatchProxy_Name
        {
            get
            {
                return ResourceManager.GetString("ExceptionCatchProxy_Name", resourceCulture);
            }
        }

        internal static string ExceptionCatchProxy_Type_Name
        {
            get
            {
                return ResourceManager.GetString("ExceptionCatchProxy_Type_Name", resourceCulture);
            }
        }

        internal static string ExceptionCompositeProxy_Description
        {
            get
            {
                return ResourceManager.GetString("ExceptionCompositeProxy_Description", resourceCulture);
            }
        }

        internal static string ExceptionCompositeProxy_DisplayName
        {
            get
            {
                return ResourceManager.GetString("ExceptionCompositeProxy_DisplayName", resourceCulture);
            }
        }

        internal static System.Drawing.Icon ExceptionSequence
        {
            get
            {
                object obj = ResourceManager.GetObject("ExceptionSequence", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon exceptionTryBranch
        {
            get
            {
                object obj = ResourceManager.GetObject("exceptionTryBranch", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string ExceptionTryProxy_Description
        {
            get
            {
                return ResourceManager.GetString("ExceptionTryProxy_Description", resourceCulture);
            }
        }

        internal static string ExceptionTryProxy_DisplayName
        {
            get
            {
                return ResourceManager.GetString("ExceptionTryProxy_DisplayName", resourceCulture);
            }
        }

        internal static string ExportBriefcase_Entries_Name
        {
            get
            {
                return ResourceManager.GetString("ExportBriefcase_Entries_Name", resourceCulture);
            }
        }

        internal static string ExportBriefcase_ExportPath_Name
        {
            get
            {
                return ResourceManager.GetString("ExportBriefcase_ExportPath_Name", resourceCulture);
            }
        }

        internal static string ExportBriefcaseActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("ExportBriefcaseActivity_Desc", resourceCulture);
            }
        }

        internal static string ExportBriefcaseActivity_Name
        {
            get
            {
                return ResourceManager.GetString("ExportBriefcaseActivity_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon faultTypeException
        {
            get
            {
                object obj = ResourceManager.GetObject("faultTypeException", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon faultTypeNamespace
        {
            get
            {
                object obj = ResourceManager.GetObject("faultTypeNamespace", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string FieldData_Property_Name
        {
            get
            {
                return ResourceManager.GetString("FieldData_Property_Name", resourceCulture);
            }
        }

        internal static string FieldNameFromEndTokenFormat
        {
            get
            {
                return ResourceManager.GetString("FieldNameFromEndTokenFormat", resourceCulture);
            }
        }

        internal static string FieldNameTokenFormat
        {
            get
            {
                return ResourceManager.GetString("FieldNameTokenFormat", resourceCulture);
            }
        }

        internal static System.Drawing.Icon fieldRetrieveValue
        {
            get
            {
                object obj = ResourceManager.GetObject("fieldRetrieveValue", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string FieldsDialog_All
        {
            get
            {
                return ResourceManager.GetString("FieldsDialog_All", resourceCulture);
            }
        }

        internal static string FieldsTokenName
        {
            get
            {
                return ResourceManager.GetString("FieldsTokenName", resourceCulture);
            }
        }

        internal static string FieldsTokenNameFormat
        {
            get
            {
                return ResourceManager.GetString("FieldsTokenNameFormat", resourceCulture);
            }
        }

        internal static string FieldValueDialog_AddAllFields
        {
            get
            {
                return ResourceManager.GetString("FieldValueDialog_AddAllFields", resourceCulture);
            }
        }

        internal static string FieldValueIndex_FromEnd
        {
            get
            {
                return ResourceManager.GetString("FieldValueIndex_FromEnd", resourceCulture);
            }
        }

        internal static string FieldValueIndex_FromStart
        {
            get
            {
                return ResourceManager.GetString("FieldValueIndex_FromStart", resourceCulture);
            }
        }

        internal static System.Drawing.Icon findEntries
        {
            get
            {
                object obj = ResourceManager.GetObject("findEntries", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string FindEntries_ReturnDoc
        {
            get
            {
                return ResourceManager.GetString("FindEntries_ReturnDoc", resourceCulture);
            }
        }

        internal static string FindEntries_ReturnDocShortcuts
        {
            get
            {
                return ResourceManager.GetString("FindEntries_ReturnDocShortcuts", resourceCulture);
            }
        }

        internal static string FindEntries_ReturnFolders
        {
            get
            {
                return ResourceManager.GetString("FindEntries_ReturnFolders", resourceCulture);
            }
        }

        internal static string FindEntries_ReturnFolderShortcuts
        {
            get
            {
                return ResourceManager.GetString("FindEntries_ReturnFolderShortcuts", resourceCulture);
            }
        }

        internal static string FindEntriesActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("FindEntriesActivity_Desc", resourceCulture);
            }
        }

        internal static string FindEntriesActivity_EntryPath_Name
        {
            get
            {
                return ResourceManager.GetString("FindEntriesActivity_EntryPath_Name", resourceCulture);
            }
        }

        internal static string FindEntriesActivity_FilterOptions_Name
        {
            get
            {
                return ResourceManager.GetString("FindEntriesActivity_FilterOptions_Name", resourceCulture);
            }
        }

        internal static string FindEntriesActivity_Name
        {
            get
            {
                return ResourceManager.GetString("FindEntriesActivity_Name", resourceCulture);
            }
        }

        internal static string FindEntriesActivity_OutputEntries_Name
        {
            get
            {
                return ResourceManager.GetString("FindEntriesActivity_OutputEntries_Name", resourceCulture);
            }
        }

        internal static string FindEntriesActivity_SortingName
        {
            get
            {
                return ResourceManager.GetString("FindEntriesActivity_SortingName", resourceCulture);
            }
        }

        internal static string FindEntriesOptions_Children
        {
            get
            {
                return ResourceManager.GetString("FindEntriesOptions_Children", resourceCulture);
            }
        }

        internal static string FindEntriesOptions_Siblings
        {
            get
            {
                return ResourceManager.GetString("FindEntriesOptions_Siblings", resourceCulture);
            }
        }

        internal static System.Drawing.Icon findEntry
        {
            get
            {
                object obj = ResourceManager.GetObject("findEntry", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string FindEntry_ExtraColumnsNoColumnsSelected
        {
            get
            {
                return ResourceManager.GetString("FindEntry_ExtraColumnsNoColumnsSelected", resourceCulture);
            }
        }

        internal static string FindEntry_OutputEntry
        {
            get
            {
                return ResourceManager.GetString("FindEntry_OutputEntry", resourceCulture);
            }
        }

        internal static string FindEntry_SortingNoColumnsSelected
        {
            get
            {
                return ResourceManager.GetString("FindEntry_SortingNoColumnsSelected", resourceCulture);
            }
        }

        internal static string FindEntryActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("FindEntryActivity_Desc", resourceCulture);
            }
        }

        internal static string FindEntryActivity_EntryPath_Name
        {
            get
            {
                return ResourceManager.GetString("FindEntryActivity_EntryPath_Name", resourceCulture);
            }
        }

        internal static string FindEntryActivity_ExtraColumnsName
        {
            get
            {
                return ResourceManager.GetString("FindEntryActivity_ExtraColumnsName", resourceCulture);
            }
        }

        internal static string FindEntryActivity_MessagesToLog
        {
            get
            {
                return ResourceManager.GetString("FindEntryActivity_MessagesToLog", resourceCulture);
            }
        }

        internal static string FindEntryActivity_Name
        {
            get
            {
                return ResourceManager.GetString("FindEntryActivity_Name", resourceCulture);
            }
        }

        internal static string FindEntryActivity_OutputEntry_Name
        {
            get
            {
                return ResourceManager.GetString("FindEntryActivity_OutputEntry_Name", resourceCulture);
            }
        }

        internal static string FindEntryMessagesToLog_LogEntryNotFound
        {
            get
            {
                return ResourceManager.GetString("FindEntryMessagesToLog_LogEntryNotFound", resourceCulture);
            }
        }

        internal static string FindEntryMessagesToLog_LogFoundEntry
        {
            get
            {
                return ResourceManager.GetString("FindEntryMessagesToLog_LogFoundEntry", resourceCulture);
            }
        }

        internal static string FirstNameToken
        {
            get
            {
                return ResourceManager.GetString("FirstNameToken", resourceCulture);
            }
        }

        internal static System.Drawing.Icon FolderAttachment
        {
            get
            {
                object obj = ResourceManager.GetObject("FolderAttachment", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string FolderCollectionManager
        {
            get
            {
                return ResourceManager.GetString("FolderCollectionManager", resourceCulture);
            }
        }

        internal static System.Drawing.Icon FolderMapping
        {
            get
            {
                object obj = ResourceManager.GetObject("FolderMapping", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string FolderMapping_FolderBrowseToolTip
        {
            get
            {
                return ResourceManager.GetString("FolderMapping_FolderBrowseToolTip", resourceCulture);
            }
        }

        internal static System.Drawing.Icon FolderShortcutAttachment
        {
            get
            {
                object obj = ResourceManager.GetObject("FolderShortcutAttachment", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string ForEachEntry_CurrentEntry
        {
            get
            {
                return ResourceManager.GetString("ForEachEntry_CurrentEntry", resourceCulture);
            }
        }

        internal static string ForEachEntryActivity_CurrentEntry_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachEntryActivity_CurrentEntry_Name", resourceCulture);
            }
        }

        internal static string ForEachEntryActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("ForEachEntryActivity_Desc", resourceCulture);
            }
        }

        internal static string ForEachEntryActivity_EntryCollection_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachEntryActivity_EntryCollection_Name", resourceCulture);
            }
        }

        internal static string ForEachEntryActivity_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachEntryActivity_Name", resourceCulture);
            }
        }

        internal static string ForEachEntryActivity_TrackEntries_Inst
        {
            get
            {
                return ResourceManager.GetString("ForEachEntryActivity_TrackEntries_Inst", resourceCulture);
            }
        }

        internal static string ForEachEntryActivity_TrackEntries_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachEntryActivity_TrackEntries_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon ForEachEntryIcon
        {
            get
            {
                object obj = ResourceManager.GetObject("ForEachEntryIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string ForEachFileActivity_CurrentFile_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachFileActivity_CurrentFile_Name", resourceCulture);
            }
        }

        internal static string ForEachFileActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("ForEachFileActivity_Desc", resourceCulture);
            }
        }

        internal static string ForEachFileActivity_FileCollection_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachFileActivity_FileCollection_Name", resourceCulture);
            }
        }

        internal static string ForEachFileActivity_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachFileActivity_Name", resourceCulture);
            }
        }

        internal static string ForEachFileActivity_Options_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachFileActivity_Options_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon ForEachFileIcon
        {
            get
            {
                object obj = ResourceManager.GetObject("ForEachFileIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon ForEachGroupUser
        {
            get
            {
                object obj = ResourceManager.GetObject("ForEachGroupUser", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string ForEachGroupUserActivity_CurrentUser_Desc
        {
            get
            {
                return ResourceManager.GetString("ForEachGroupUserActivity_CurrentUser_Desc", resourceCulture);
            }
        }

        internal static string ForEachGroupUserActivity_CurrentUser_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachGroupUserActivity_CurrentUser_Name", resourceCulture);
            }
        }

        internal static string ForEachGroupUserActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("ForEachGroupUserActivity_Desc", resourceCulture);
            }
        }

        internal static string ForEachGroupUserActivity_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachGroupUserActivity_Name", resourceCulture);
            }
        }

        internal static string ForEachGroupUserActivity_UserCollection_Desc
        {
            get
            {
                return ResourceManager.GetString("ForEachGroupUserActivity_UserCollection_Desc", resourceCulture);
            }
        }

        internal static string ForEachGroupUserActivity_UserCollection_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachGroupUserActivity_UserCollection_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon forEachResult
        {
            get
            {
                object obj = ResourceManager.GetObject("forEachResult", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string ForEachResultActivity_Collection_Rows
        {
            get
            {
                return ResourceManager.GetString("ForEachResultActivity_Collection_Rows", resourceCulture);
            }
        }

        internal static string ForEachResultActivity_CurrentResult_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachResultActivity_CurrentResult_Name", resourceCulture);
            }
        }

        internal static string ForEachResultActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("ForEachResultActivity_Desc", resourceCulture);
            }
        }

        internal static string ForEachResultActivity_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachResultActivity_Name", resourceCulture);
            }
        }

        internal static string ForEachResultActivity_Results_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachResultActivity_Results_Name", resourceCulture);
            }
        }

        internal static string ForEachUserActivity_Collection_Users
        {
            get
            {
                return ResourceManager.GetString("ForEachUserActivity_Collection_Users", resourceCulture);
            }
        }

        internal static string ForEachUserActivity_CurrentUser
        {
            get
            {
                return ResourceManager.GetString("ForEachUserActivity_CurrentUser", resourceCulture);
            }
        }

        internal static string ForEachUserActivity_CurrentUser_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachUserActivity_CurrentUser_Name", resourceCulture);
            }
        }

        internal static string ForEachUserActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("ForEachUserActivity_Desc", resourceCulture);
            }
        }

        internal static string ForEachUserActivity_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachUserActivity_Name", resourceCulture);
            }
        }

        internal static string ForEachUserActivity_NoListingBound
        {
            get
            {
                return ResourceManager.GetString("ForEachUserActivity_NoListingBound", resourceCulture);
            }
        }

        internal static string ForEachUserActivity_SkipUsersWithNoFolder_Inst
        {
            get
            {
                return ResourceManager.GetString("ForEachUserActivity_SkipUsersWithNoFolder_Inst", resourceCulture);
            }
        }

        internal static string ForEachUserActivity_SkipUsersWithNoFolder_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachUserActivity_SkipUsersWithNoFolder_Name", resourceCulture);
            }
        }

        internal static string ForEachUserActivity_UserCollection_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachUserActivity_UserCollection_Name", resourceCulture);
            }
        }

        internal static string ForEachValue_CurrentValue
        {
            get
            {
                return ResourceManager.GetString("ForEachValue_CurrentValue", resourceCulture);
            }
        }

        internal static string ForEachValueActivity_Collection_Entries
        {
            get
            {
                return ResourceManager.GetString("ForEachValueActivity_Collection_Entries", resourceCulture);
            }
        }

        internal static string ForEachValueActivity_CurrentValue_Desc
        {
            get
            {
                return ResourceManager.GetString("ForEachValueActivity_CurrentValue_Desc", resourceCulture);
            }
        }

        internal static string ForEachValueActivity_CurrentValue_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachValueActivity_CurrentValue_Name", resourceCulture);
            }
        }

        internal static string ForEachValueActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("ForEachValueActivity_Desc", resourceCulture);
            }
        }

        internal static string ForEachValueActivity_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachValueActivity_Name", resourceCulture);
            }
        }

        internal static string ForEachValueActivity_Tokens_Name
        {
            get
            {
                return ResourceManager.GetString("ForEachValueActivity_Tokens_Name", resourceCulture);
            }
        }

        internal static string ForEachValueActivity_Tokens_Type
        {
            get
            {
                return ResourceManager.GetString("ForEachValueActivity_Tokens_Type", resourceCulture);
            }
        }

        internal static string ForEachValueDlg_Add
        {
            get
            {
                return ResourceManager.GetString("ForEachValueDlg_Add", resourceCulture);
            }
        }

        internal static string ForEachValueDlg_Edit
        {
            get
            {
                return ResourceManager.GetString("ForEachValueDlg_Edit", resourceCulture);
            }
        }

        internal static System.Drawing.Icon ForEachValueIcon
        {
            get
            {
                object obj = ResourceManager.GetObject("ForEachValueIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon formula
        {
            get
            {
                object obj = ResourceManager.GetObject("formula", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string Formula_All_Catalog
        {
            get
            {
                return ResourceManager.GetString("Formula_All_Catalog", resourceCulture);
            }
        }

        internal static string Formula_DataType_Array
        {
            get
            {
                return ResourceManager.GetString("Formula_DataType_Array", resourceCulture);
            }
        }

        internal static string Formula_DataType_Boolean
        {
            get
            {
                return ResourceManager.GetString("Formula_DataType_Boolean", resourceCulture);
            }
        }

        internal static string Formula_DataType_Date
        {
            get
            {
                return ResourceManager.GetString("Formula_DataType_Date", resourceCulture);
            }
        }

        internal static string Formula_DataType_Double
        {
            get
            {
                return ResourceManager.GetString("Formula_DataType_Double", resourceCulture);
            }
        }

        internal static string Formula_DataType_Other
        {
            get
            {
                return ResourceManager.GetString("Formula_DataType_Other", resourceCulture);
            }
        }

        internal static string Formula_DataType_String
        {
            get
            {
                return ResourceManager.GetString("Formula_DataType_String", resourceCulture);
            }
        }

        internal static string Formula_DataType_Undefined
        {
            get
            {
                return ResourceManager.GetString("Formula_DataType_Undefined", resourceCulture);
            }
        }

        internal static string Formula_DataType_Unknown
        {
            get
            {
                return ResourceManager.GetString("Formula_DataType_Unknown", resourceCulture);
            }
        }

        internal static string Formula_DATEDIF_InvalidDatesComparison
        {
            get
            {
                return ResourceManager.GetString("Formula_DATEDIF_InvalidDatesComparison", resourceCulture);
            }
        }

        internal static string Formula_DependencyCycleExists
        {
            get
            {
                return ResourceManager.GetString("Formula_DependencyCycleExists", resourceCulture);
            }
        }

        internal static string Formula_DivideByZero
        {
            get
            {
                return ResourceManager.GetString("Formula_DivideByZero", resourceCulture);
            }
        }

        internal static string Formula_Error_Type
        {
            get
            {
                return ResourceManager.GetString("Formula_Error_Type", resourceCulture);
            }
        }

        internal static string Formula_FunctionNotInLibrary
        {
            get
            {
                return ResourceManager.GetString("Formula_FunctionNotInLibrary", resourceCulture);
            }
        }

        internal static string Formula_IndexOutOfRange
        {
            get
            {
                return ResourceManager.GetString("Formula_IndexOutOfRange", resourceCulture);
            }
        }

        internal static string Formula_InvalidArgumentCount
        {
            get
            {
                return ResourceManager.GetString("Formula_InvalidArgumentCount", resourceCulture);
            }
        }

        internal static string Formula_InvalidDateValue
        {
            get
            {
                return ResourceManager.GetString("Formula_InvalidDateValue", resourceCulture);
            }
        }

        internal static string Formula_InvalidExpression
        {
            get
            {
                return ResourceManager.GetString("Formula_InvalidExpression", resourceCulture);
            }
        }

        internal static string Formula_InvalidIntegerValue
        {
            get
            {
                return ResourceManager.GetString("Formula_InvalidIntegerValue", resourceCulture);
            }
        }

        internal static string Formula_InvalidLogicalValue
        {
            get
            {
                return ResourceManager.GetString("Formula_InvalidLogicalValue", resourceCulture);
            }
        }

        internal static string Formula_InvalidNumericValue
        {
            get
            {
                return ResourceManager.GetString("Formula_InvalidNumericValue", resourceCulture);
            }
        }

        internal static string Formula_InvalidParameterValue
        {
            get
            {
                return ResourceManager.GetString("Formula_InvalidParameterValue", resourceCulture);
            }
        }

        internal static string Formula_NoMemberFoundForFormulaField
        {
            get
            {
                return ResourceManager.GetString("Formula_NoMemberFoundForFormulaField", resourceCulture);
            }
        }

        internal static string Formula_ParserError
        {
            get
            {
                return ResourceManager.GetString("Formula_ParserError", resourceCulture);
            }
        }

        internal static string Formula_TokenTitle
        {
            get
            {
                return ResourceManager.GetString("Formula_TokenTitle", resourceCulture);
            }
        }

        internal static string Formula_Undefine_Type
        {
            get
            {
                return ResourceManager.GetString("Formula_Undefine_Type", resourceCulture);
            }
        }

        internal static string Formula_Unknown_Type
        {
            get
            {
                return ResourceManager.GetString("Formula_Unknown_Type", resourceCulture);
            }
        }

        internal static string Formula_UnknownTokenType
        {
            get
            {
                return ResourceManager.GetString("Formula_UnknownTokenType", resourceCulture);
            }
        }

        internal static string FormulaActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("FormulaActivity_Desc", resourceCulture);
            }
        }

        internal static string FormulaActivity_Name
        {
            get
            {
                return ResourceManager.GetString("FormulaActivity_Name", resourceCulture);
            }
        }

        internal static string FormulaActivity_Options_Name
        {
            get
            {
                return ResourceManager.GetString("FormulaActivity_Options_Name", resourceCulture);
            }
        }

        internal static string Function_Abs_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Abs_Description", resourceCulture);
            }
        }

        internal static string Function_Abs_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Abs_Name", resourceCulture);
            }
        }

        internal static string Function_Add_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Add_Description", resourceCulture);
            }
        }

        internal static string Function_Add_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Add_Name", resourceCulture);
            }
        }

        internal static string Function_AddMonths_Description
        {
            get
            {
                return ResourceManager.GetString("Function_AddMonths_Description", resourceCulture);
            }
        }

        internal static string Function_AddMonths_Name
        {
            get
            {
                return ResourceManager.GetString("Function_AddMonths_Name", resourceCulture);
            }
        }

        internal static string Function_And_Description
        {
            get
            {
                return ResourceManager.GetString("Function_And_Description", resourceCulture);
            }
        }

        internal static string Function_And_Name
        {
            get
            {
                return ResourceManager.GetString("Function_And_Name", resourceCulture);
            }
        }

        internal static string Function_AverageA_Description
        {
            get
            {
                return ResourceManager.GetString("Function_AverageA_Description", resourceCulture);
            }
        }

        internal static string Function_AverageA_Name
        {
            get
            {
                return ResourceManager.GetString("Function_AverageA_Name", resourceCulture);
            }
        }

        internal static string Function_AverageIf_Description
        {
            get
            {
                return ResourceManager.GetString("Function_AverageIf_Description", resourceCulture);
            }
        }

        internal static string Function_AverageIf_Name
        {
            get
            {
                return ResourceManager.GetString("Function_AverageIf_Name", resourceCulture);
            }
        }

        internal static string Function_Avg_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Avg_Description", resourceCulture);
            }
        }

        internal static string Function_Avg_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Avg_Name", resourceCulture);
            }
        }

        internal static string Function_Bool_Category
        {
            get
            {
                return ResourceManager.GetString("Function_Bool_Category", resourceCulture);
            }
        }

        internal static string Function_Ceiling_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Ceiling_Description", resourceCulture);
            }
        }

        internal static string Function_Ceiling_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Ceiling_Name", resourceCulture);
            }
        }

        internal static string Function_Char_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Char_Description", resourceCulture);
            }
        }

        internal static string Function_Char_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Char_Name", resourceCulture);
            }
        }

        internal static string Function_Choose_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Choose_Description", resourceCulture);
            }
        }

        internal static string Function_Choose_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Choose_Name", resourceCulture);
            }
        }

        internal static string Function_ChooseA_Description
        {
            get
            {
                return ResourceManager.GetString("Function_ChooseA_Description", resourceCulture);
            }
        }

        internal static string Function_ChooseA_Name
        {
            get
            {
                return ResourceManager.GetString("Function_ChooseA_Name", resourceCulture);
            }
        }

        internal static string Function_Code_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Code_Description", resourceCulture);
            }
        }

        internal static string Function_Code_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Code_Name", resourceCulture);
            }
        }

        internal static string Function_Concatenate_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Concatenate_Description", resourceCulture);
            }
        }

        internal static string Function_Concatenate_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Concatenate_Name", resourceCulture);
            }
        }

        internal static string Function_Count_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Count_Description", resourceCulture);
            }
        }

        internal static string Function_Count_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Count_Name", resourceCulture);
            }
        }

        internal static string Function_CountA_Description
        {
            get
            {
                return ResourceManager.GetString("Function_CountA_Description", resourceCulture);
            }
        }

        internal static string Function_CountA_Name
        {
            get
            {
                return ResourceManager.GetString("Function_CountA_Name", resourceCulture);
            }
        }

        internal static string Function_CountBlank_Description
        {
            get
            {
                return ResourceManager.GetString("Function_CountBlank_Description", resourceCulture);
            }
        }

        internal static string Function_CountBlank_Name
        {
            get
            {
                return ResourceManager.GetString("Function_CountBlank_Name", resourceCulture);
            }
        }

        internal static string Function_CountIf_Description
        {
            get
            {
                return ResourceManager.GetString("Function_CountIf_Description", resourceCulture);
            }
        }

        internal static string Function_CountIf_Name
        {
            get
            {
                return ResourceManager.GetString("Function_CountIf_Name", resourceCulture);
            }
        }

        internal static string Function_CountUnique_Description
        {
            get
            {
                return ResourceManager.GetString("Function_CountUnique_Description", resourceCulture);
            }
        }

        internal static string Function_CountUnique_Name
        {
            get
            {
                return ResourceManager.GetString("Function_CountUnique_Name", resourceCulture);
            }
        }

        internal static string Function_Date_Category
        {
            get
            {
                return ResourceManager.GetString("Function_Date_Category", resourceCulture);
            }
        }

        internal static string Function_Date_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Date_Description", resourceCulture);
            }
        }

        internal static string Function_Date_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Date_Name", resourceCulture);
            }
        }

        internal static string Function_DateDif_Description
        {
            get
            {
                return ResourceManager.GetString("Function_DateDif_Description", resourceCulture);
            }
        }

        internal static string Function_DateDif_Name
        {
            get
            {
                return ResourceManager.GetString("Function_DateDif_Name", resourceCulture);
            }
        }

        internal static string Function_DateValue_Description
        {
            get
            {
                return ResourceManager.GetString("Function_DateValue_Description", resourceCulture);
            }
        }

        internal static string Function_DateValue_Name
        {
            get
            {
                return ResourceManager.GetString("Function_DateValue_Name", resourceCulture);
            }
        }

        internal static string Function_Day_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Day_Description", resourceCulture);
            }
        }

        internal static string Function_Day_Name
        {
            get
            {
                return ResourceManager.GetString("Function_Day_Name", resourceCulture);
            }
        }

        internal static string Function_Days360_Description
        {
            get
            {
                return ResourceManager.GetString("Function_Days360_Description", resourceCulture);
            }
        }
    }
}
