namespace Obnevio.Workflow
{
    internal partial class Resources
    {
        internal static string CreateToken_CreatingNew
        {
            get
            {
                return ResourceManager.GetString("CreateToken_CreatingNew", resourceCulture);
            }
        }

        internal static string CreateToken_EditingItem
        {
            get
            {
                return ResourceManager.GetString("CreateToken_EditingItem", resourceCulture);
            }
        }

        internal static string CreateToken_ModifyButtonText
        {
            get
            {
                return ResourceManager.GetString("CreateToken_ModifyButtonText", resourceCulture);
            }
        }

        internal static string CreateToken_NewButtonText
        {
            get
            {
                return ResourceManager.GetString("CreateToken_NewButtonText", resourceCulture);
            }
        }

        internal static string CreateToken_Overwriting
        {
            get
            {
                return ResourceManager.GetString("CreateToken_Overwriting", resourceCulture);
            }
        }

        internal static string CreateToken_TokenTitle
        {
            get
            {
                return ResourceManager.GetString("CreateToken_TokenTitle", resourceCulture);
            }
        }

        internal static string CreateToken_TokenValue
        {
            get
            {
                return ResourceManager.GetString("CreateToken_TokenValue", resourceCulture);
            }
        }

        internal static string CreateTokenActivity_CreateToken_Name
        {
            get
            {
                return ResourceManager.GetString("CreateTokenActivity_CreateToken_Name", resourceCulture);
            }
        }

        internal static string CreateTokenActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("CreateTokenActivity_Desc", resourceCulture);
            }
        }

        internal static string CreateTokenActivity_Name
        {
            get
            {
                return ResourceManager.GetString("CreateTokenActivity_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon createTokens
        {
            get
            {
                object obj = ResourceManager.GetObject("createTokens", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string CurrentWorkflowServer
        {
            get
            {
                return ResourceManager.GetString("CurrentWorkflowServer", resourceCulture);
            }
        }

        internal static string CustomColor
        {
            get
            {
                return ResourceManager.GetString("CustomColor", resourceCulture);
            }
        }

        internal static string CustomEmailToken
        {
            get
            {
                return ResourceManager.GetString("CustomEmailToken", resourceCulture);
            }
        }

        internal static string CustomEmailToken_ReminderCount
        {
            get
            {
                return ResourceManager.GetString("CustomEmailToken_ReminderCount", resourceCulture);
            }
        }

        internal static System.Drawing.Icon Cut
        {
            get
            {
                object obj = ResourceManager.GetObject("Cut", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static System.Drawing.Icon dateArithmetic
        {
            get
            {
                object obj = ResourceManager.GetObject("dateArithmetic", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DateArithmetic_CreatingItem
        {
            get
            {
                return ResourceManager.GetString("DateArithmetic_CreatingItem", resourceCulture);
            }
        }

        internal static string DateArithmetic_DateModification
        {
            get
            {
                return ResourceManager.GetString("DateArithmetic_DateModification", resourceCulture);
            }
        }

        internal static string DateArithmetic_DateTimeModification
        {
            get
            {
                return ResourceManager.GetString("DateArithmetic_DateTimeModification", resourceCulture);
            }
        }

        internal static string DateArithmetic_NewModification
        {
            get
            {
                return ResourceManager.GetString("DateArithmetic_NewModification", resourceCulture);
            }
        }

        internal static string DateArithmetic_NextFormat
        {
            get
            {
                return ResourceManager.GetString("DateArithmetic_NextFormat", resourceCulture);
            }
        }

        internal static string DateArithmetic_ResultToken
        {
            get
            {
                return ResourceManager.GetString("DateArithmetic_ResultToken", resourceCulture);
            }
        }

        internal static string DateArithmetic_TimeModification
        {
            get
            {
                return ResourceManager.GetString("DateArithmetic_TimeModification", resourceCulture);
            }
        }

        internal static string DateArithmetic_TokenTitle
        {
            get
            {
                return ResourceManager.GetString("DateArithmetic_TokenTitle", resourceCulture);
            }
        }

        internal static string DateArithmetic_ValidToken
        {
            get
            {
                return ResourceManager.GetString("DateArithmetic_ValidToken", resourceCulture);
            }
        }

        internal static string DateArithmeticActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("DateArithmeticActivity_Desc", resourceCulture);
            }
        }

        internal static string DateArithmeticActivity_Name
        {
            get
            {
                return ResourceManager.GetString("DateArithmeticActivity_Name", resourceCulture);
            }
        }

        internal static string DateArithmeticActivity_Options_Name
        {
            get
            {
                return ResourceManager.GetString("DateArithmeticActivity_Options_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon DatePicker
        {
            get
            {
                object obj = ResourceManager.GetObject("DatePicker", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DateToken
        {
            get
            {
                return ResourceManager.GetString("DateToken", resourceCulture);
            }
        }

        internal static string Days
        {
            get
            {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }

        internal static string DefaultEmailName
        {
            get
            {
                return ResourceManager.GetString("DefaultEmailName", resourceCulture);
            }
        }

        internal static string DefaultEmailSubject
        {
            get
            {
                return ResourceManager.GetString("DefaultEmailSubject", resourceCulture);
            }
        }

        internal static string DefaultRepositoryOption
        {
            get
            {
                return ResourceManager.GetString("DefaultRepositoryOption", resourceCulture);
            }
        }

        internal static System.Drawing.Icon delay
        {
            get
            {
                object obj = ResourceManager.GetObject("delay", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DelayActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("DelayActivity_Desc", resourceCulture);
            }
        }

        internal static string DelayActivity_Duration_Name
        {
            get
            {
                return ResourceManager.GetString("DelayActivity_Duration_Name", resourceCulture);
            }
        }

        internal static string DelayActivity_Name
        {
            get
            {
                return ResourceManager.GetString("DelayActivity_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon Delete
        {
            get
            {
                object obj = ResourceManager.GetObject("Delete", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DeleteAllShortcutsActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("DeleteAllShortcutsActivity_Desc", resourceCulture);
            }
        }

        internal static string DeleteAllShortcutsActivity_EntryInformation_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteAllShortcutsActivity_EntryInformation_Name", resourceCulture);
            }
        }

        internal static string DeleteAllShortcutsActivity_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteAllShortcutsActivity_Name", resourceCulture);
            }
        }

        internal static string DeleteAllShortcutsActivity_Options_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteAllShortcutsActivity_Options_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon DeleteAllShortcutsIcon
        {
            get
            {
                object obj = ResourceManager.GetObject("DeleteAllShortcutsIcon", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static System.Drawing.Icon DeleteAnnotation
        {
            get
            {
                object obj = ResourceManager.GetObject("DeleteAnnotation", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DeleteAnnotation_Annotation_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteAnnotation_Annotation_Name", resourceCulture);
            }
        }

        internal static string DeleteAnnotationActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("DeleteAnnotationActivity_Desc", resourceCulture);
            }
        }

        internal static string DeleteAnnotationActivity_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteAnnotationActivity_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon deleteEntry
        {
            get
            {
                object obj = ResourceManager.GetObject("deleteEntry", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DeleteEntryActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("DeleteEntryActivity_Desc", resourceCulture);
            }
        }

        internal static string DeleteEntryActivity_EntryInformation_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteEntryActivity_EntryInformation_Name", resourceCulture);
            }
        }

        internal static string DeleteEntryActivity_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteEntryActivity_Name", resourceCulture);
            }
        }

        internal static string DeleteEntryActivity_Options_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteEntryActivity_Options_Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon deleteLink
        {
            get
            {
                object obj = ResourceManager.GetObject("deleteLink", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DeleteLinkActivity_AnyRelationship
        {
            get
            {
                return ResourceManager.GetString("DeleteLinkActivity_AnyRelationship", resourceCulture);
            }
        }

        internal static string DeleteLinkActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("DeleteLinkActivity_Desc", resourceCulture);
            }
        }

        internal static string DeleteLinkActivity_Link_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteLinkActivity_Link_Name", resourceCulture);
            }
        }

        internal static string DeleteLinkActivity_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteLinkActivity_Name", resourceCulture);
            }
        }

        internal static string DeleteLinkActivity_WarnIfDoesntExist_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteLinkActivity_WarnIfDoesntExist_Name", resourceCulture);
            }
        }

        internal static string DeleteLinkActivity_WarnIfDoesntExist_Text
        {
            get
            {
                return ResourceManager.GetString("DeleteLinkActivity_WarnIfDoesntExist_Text", resourceCulture);
            }
        }

        internal static string DeleteSignature_SignedDocument
        {
            get
            {
                return ResourceManager.GetString("DeleteSignature_SignedDocument", resourceCulture);
            }
        }

        internal static string DeleteSignature_Target_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteSignature_Target_Name", resourceCulture);
            }
        }

        internal static string DeleteSignatures_Target_ByFilterText
        {
            get
            {
                return ResourceManager.GetString("DeleteSignatures_Target_ByFilterText", resourceCulture);
            }
        }

        internal static string DeleteSignatures_Target_ByIDText
        {
            get
            {
                return ResourceManager.GetString("DeleteSignatures_Target_ByIDText", resourceCulture);
            }
        }

        internal static System.Drawing.Icon DeleteSignaturesActivity
        {
            get
            {
                object obj = ResourceManager.GetObject("DeleteSignaturesActivity", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DeleteSignaturesActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("DeleteSignaturesActivity_Desc", resourceCulture);
            }
        }

        internal static string DeleteSignaturesActivity_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteSignaturesActivity_Name", resourceCulture);
            }
        }

        internal static string DeleteWFFileActivity_DeletePath_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteWFFileActivity_DeletePath_Name", resourceCulture);
            }
        }

        internal static string DeleteWFFileActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("DeleteWFFileActivity_Desc", resourceCulture);
            }
        }

        internal static string DeleteWFFileActivity_Name
        {
            get
            {
                return ResourceManager.GetString("DeleteWFFileActivity_Name", resourceCulture);
            }
        }

        internal static string DestinationFolderConditionTarget
        {
            get
            {
                return ResourceManager.GetString("DestinationFolderConditionTarget", resourceCulture);
            }
        }

        internal static string DestinationOption_Abort_Summary
        {
            get
            {
                return ResourceManager.GetString("DestinationOption_Abort_Summary", resourceCulture);
            }
        }

        internal static string DestinationOption_Create_Summary
        {
            get
            {
                return ResourceManager.GetString("DestinationOption_Create_Summary", resourceCulture);
            }
        }

        internal static string DestinationOption_Report_Summary
        {
            get
            {
                return ResourceManager.GetString("DestinationOption_Report_Summary", resourceCulture);
            }
        }

        internal static string DestinationTargetConditionTarget
        {
            get
            {
                return ResourceManager.GetString("DestinationTargetConditionTarget", resourceCulture);
            }
        }

        internal static string DisplayNameToken
        {
            get
            {
                return ResourceManager.GetString("DisplayNameToken", resourceCulture);
            }
        }

        internal static System.Drawing.Icon DocumentAttachment
        {
            get
            {
                object obj = ResourceManager.GetObject("DocumentAttachment", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static System.Drawing.Icon DocumentShortcutAttachment
        {
            get
            {
                object obj = ResourceManager.GetObject("DocumentShortcutAttachment", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DocumentSigningLevel_AllSignatures
        {
            get
            {
                return ResourceManager.GetString("DocumentSigningLevel_AllSignatures", resourceCulture);
            }
        }

        internal static string DocumentSigningLevel_ById
        {
            get
            {
                return ResourceManager.GetString("DocumentSigningLevel_ById", resourceCulture);
            }
        }

        internal static string DocumentSigningLevel_Document
        {
            get
            {
                return ResourceManager.GetString("DocumentSigningLevel_Document", resourceCulture);
            }
        }

        internal static string DocumentSigningLevel_DocumentCountersignatures
        {
            get
            {
                return ResourceManager.GetString("DocumentSigningLevel_DocumentCountersignatures", resourceCulture);
            }
        }

        internal static string DocumentSigningLevel_DocumentSignatures
        {
            get
            {
                return ResourceManager.GetString("DocumentSigningLevel_DocumentSignatures", resourceCulture);
            }
        }

        internal static string DoNotRefreshEntry
        {
            get
            {
                return ResourceManager.GetString("DoNotRefreshEntry", resourceCulture);
            }
        }

        internal static System.Drawing.Icon DownArrowIcon
        {
            get
            {
                object obj = ResourceManager.GetObject("DownArrowIcon", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static System.Drawing.Icon downarrowicon1
        {
            get
            {
                object obj = ResourceManager.GetObject("downarrowicon1", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static System.Drawing.Icon DownloadEDoc
        {
            get
            {
                object obj = ResourceManager.GetObject("DownloadEDoc", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string DownloadEDocActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("DownloadEDocActivity_Desc", resourceCulture);
            }
        }

        internal static string DownloadEDocActivity_EntryInformation_Name
        {
            get
            {
                return ResourceManager.GetString("DownloadEDocActivity_EntryInformation_Name", resourceCulture);
            }
        }

        internal static string DownloadEDocActivity_Name
        {
            get
            {
                return ResourceManager.GetString("DownloadEDocActivity_Name", resourceCulture);
            }
        }

        internal static string DownloadEDocActivity_ResultFile
        {
            get
            {
                return ResourceManager.GetString("DownloadEDocActivity_ResultFile", resourceCulture);
            }
        }

        internal static string DueByLabel
        {
            get
            {
                return ResourceManager.GetString("DueByLabel", resourceCulture);
            }
        }

        internal static string DueDateToken
        {
            get
            {
                return ResourceManager.GetString("DueDateToken", resourceCulture);
            }
        }

        internal static string DueInLabel
        {
            get
            {
                return ResourceManager.GetString("DueInLabel", resourceCulture);
            }
        }

        internal static string EditParticipant
        {
            get
            {
                return ResourceManager.GetString("EditParticipant", resourceCulture);
            }
        }

        internal static System.Drawing.Icon Email
        {
            get
            {
                object obj = ResourceManager.GetObject("Email", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string Email_DeliveryNotificationOptions_Always
        {
            get
            {
                return ResourceManager.GetString("Email_DeliveryNotificationOptions_Always", resourceCulture);
            }
        }

        internal static string Email_DeliveryNotificationOptions_Delay
        {
            get
            {
                return ResourceManager.GetString("Email_DeliveryNotificationOptions_Delay", resourceCulture);
            }
        }

        internal static string Email_DeliveryNotificationOptions_Never
        {
            get
            {
                return ResourceManager.GetString("Email_DeliveryNotificationOptions_Never", resourceCulture);
            }
        }

        internal static string Email_DeliveryNotificationOptions_None
        {
            get
            {
                return ResourceManager.GetString("Email_DeliveryNotificationOptions_None", resourceCulture);
            }
        }

        internal static string Email_DeliveryNotificationOptions_OnFailure
        {
            get
            {
                return ResourceManager.GetString("Email_DeliveryNotificationOptions_OnFailure", resourceCulture);
            }
        }

        internal static string Email_DeliveryNotificationOptions_OnSuccess
        {
            get
            {
                return ResourceManager.GetString("Email_DeliveryNotificationOptions_OnSuccess", resourceCulture);
            }
        }

        internal static string EmailActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("EmailActivity_Desc", resourceCulture);
            }
        }

        internal static string EmailActivity_SetPDFPassword
        {
            get
            {
                return ResourceManager.GetString("EmailActivity_SetPDFPassword", resourceCulture);
            }
        }

        internal static string EmailAttachment_ChangeEntry
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ChangeEntry", resourceCulture);
            }
        }

        internal static string EmailAttachment_EditAttachment
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_EditAttachment", resourceCulture);
            }
        }

        internal static string EmailAttachment_NewAttachment
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_NewAttachment", resourceCulture);
            }
        }

        internal static string EmailAttachment_PropertiesDialogTitleFormat
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_PropertiesDialogTitleFormat", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_ApplyAnnotations
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_ApplyAnnotations", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_DocCopy
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_DocCopy", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_EncryptPDF
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_EncryptPDF", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_ExcludeFilter
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_ExcludeFilter", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_FilterByType
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_FilterByType", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_IncludeEDoc
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_IncludeEDoc", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_IncludeFilter
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_IncludeFilter", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_IncludeImages
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_IncludeImages", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_IncludeSubfolders
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_IncludeSubfolders", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_IncludeText
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_IncludeText", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_Instructions
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_Instructions", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_PageFilter
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_PageFilter", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_SizeFilter
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_SizeFilter", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_ZipDocument
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_ZipDocument", resourceCulture);
            }
        }

        internal static string EmailAttachment_ToolTip_ZipFolder
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ToolTip_ZipFolder", resourceCulture);
            }
        }

        internal static string EmailAttachment_ViewEntry
        {
            get
            {
                return ResourceManager.GetString("EmailAttachment_ViewEntry", resourceCulture);
            }
        }

        internal static string EmailAttachmentAnnotations_All
        {
            get
            {
                return ResourceManager.GetString("EmailAttachmentAnnotations_All", resourceCulture);
            }
        }

        internal static string EmailAttachmentAnnotations_AllOther
        {
            get
            {
                return ResourceManager.GetString("EmailAttachmentAnnotations_AllOther", resourceCulture);
            }
        }

        internal static string EmailAttachmentAnnotations_None
        {
            get
            {
                return ResourceManager.GetString("EmailAttachmentAnnotations_None", resourceCulture);
            }
        }

        internal static string EmailAttachmentAnnotations_Redactions
        {
            get
            {
                return ResourceManager.GetString("EmailAttachmentAnnotations_Redactions", resourceCulture);
            }
        }

        internal static string EmailAttachmentDocumentType_Electronic
        {
            get
            {
                return ResourceManager.GetString("EmailAttachmentDocumentType_Electronic", resourceCulture);
            }
        }

        internal static string EmailAttachmentDocumentType_Obnevio
        {
            get
            {
                return ResourceManager.GetString("EmailAttachmentDocumentType_Obnevio", resourceCulture);
            }
        }

        internal static string EmailDialogClosingConfirmation
        {
            get
            {
                return ResourceManager.GetString("EmailDialogClosingConfirmation", resourceCulture);
            }
        }

        internal static string EmailFromAddress
        {
            get
            {
                return ResourceManager.GetString("EmailFromAddress", resourceCulture);
            }
        }

        internal static string EmailReplyTo
        {
            get
            {
                return ResourceManager.GetString("EmailReplyTo", resourceCulture);
            }
        }

        internal static string EmptyDefaultUserFolder
        {
            get
            {
                return ResourceManager.GetString("EmptyDefaultUserFolder", resourceCulture);
            }
        }

        internal static string Encrypt_ChangePassword
        {
            get
            {
                return ResourceManager.GetString("Encrypt_ChangePassword", resourceCulture);
            }
        }

        internal static string Encrypt_NoPassword
        {
            get
            {
                return ResourceManager.GetString("Encrypt_NoPassword", resourceCulture);
            }
        }

        internal static System.Drawing.Icon endWorkflow
        {
            get
            {
                object obj = ResourceManager.GetObject("endWorkflow", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string EndWorkflowActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("EndWorkflowActivity_Desc", resourceCulture);
            }
        }

        internal static string EndWorkflowActivity_IsCompleted_Name
        {
            get
            {
                return ResourceManager.GetString("EndWorkflowActivity_IsCompleted_Name", resourceCulture);
            }
        }

        internal static string EndWorkflowActivity_Name
        {
            get
            {
                return ResourceManager.GetString("EndWorkflowActivity_Name", resourceCulture);
            }
        }

        internal static string EndWorkflowActivity_Reason_Name
        {
            get
            {
                return ResourceManager.GetString("EndWorkflowActivity_Reason_Name", resourceCulture);
            }
        }

        internal static string EndWorkflowActivity_RunOnInvoker_Name
        {
            get
            {
                return ResourceManager.GetString("EndWorkflowActivity_RunOnInvoker_Name", resourceCulture);
            }
        }

        internal static string EntityDisplayName
        {
            get
            {
                return ResourceManager.GetString("EntityDisplayName", resourceCulture);
            }
        }

        internal static System.Drawing.Icon EntityStepActivity
        {
            get
            {
                object obj = ResourceManager.GetObject("EntityStepActivity", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string EntityStepActivity_Desc
        {
            get
            {
                return ResourceManager.GetString("EntityStepActivity_Desc", resourceCulture);
            }
        }

        internal static string EntityStepActivity_DueDate
        {
            get
            {
                return ResourceManager.GetString("EntityStepActivity_DueDate", resourceCulture);
            }
        }

        internal static string EntityStepActivity_Instructions
        {
            get
            {
                return ResourceManager.GetString("EntityStepActivity_Instructions", resourceCulture);
            }
        }

        internal static string EntityStepActivity_InstructionsToolTip
        {
            get
            {
                return ResourceManager.GetString("EntityStepActivity_InstructionsToolTip", resourceCulture);
            }
        }

        internal static string EntityStepActivity_Name
        {
            get
            {
                return ResourceManager.GetString("EntityStepActivity_Name", resourceCulture);
            }
        }

        internal static string EntityStepActivity_Participants
        {
            get
            {
                return ResourceManager.GetString("EntityStepActivity_Participants", resourceCulture);
            }
        }

        internal static string EntityStepActivity_ReportingId
        {
            get
            {
                return ResourceManager.GetString("EntityStepActivity_ReportingId", resourceCulture);
            }
        }

        internal static string EntityStepActivity_ResolutionToolTip
        {
            get
            {
                return ResourceManager.GetString("EntityStepActivity_ResolutionToolTip", resourceCulture);
            }
        }

        internal static string EntityStepActivity_StepName
        {
            get
            {
                return ResourceManager.GetString("EntityStepActivity_StepName", resourceCulture);
            }
        }

        internal static string EntriesFoundCountToken
        {
            get
            {
                return ResourceManager.GetString("EntriesFoundCountToken", resourceCulture);
            }
        }

        internal static System.Drawing.Icon entryAllowed
        {
            get
            {
                object obj = ResourceManager.GetObject("entryAllowed", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static System.Drawing.Icon entryDenied
        {
            get
            {
                object obj = ResourceManager.GetObject("entryDenied", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static string EntryExportOption_ExcludeAnnotations
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_ExcludeAnnotations", resourceCulture);
            }
        }

        internal static string EntryExportOption_ExcludeDocuments
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_ExcludeDocuments", resourceCulture);
            }
        }

        internal static string EntryExportOption_ExcludeEDocs
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_ExcludeEDocs", resourceCulture);
            }
        }

        internal static string EntryExportOption_ExcludeImages
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_ExcludeImages", resourceCulture);
            }
        }

        internal static string EntryExportOption_ExcludeShortcuts
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_ExcludeShortcuts", resourceCulture);
            }
        }

        internal static string EntryExportOption_ExcludeText
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_ExcludeText", resourceCulture);
            }
        }

        internal static string EntryExportOption_ExcludeThumbnails
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_ExcludeThumbnails", resourceCulture);
            }
        }

        internal static string EntryExportOption_ExcludeUserNames
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_ExcludeUserNames", resourceCulture);
            }
        }

        internal static string EntryExportOption_IgnoreSubfolders
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_IgnoreSubfolders", resourceCulture);
            }
        }

        internal static string EntryExportOption_IncludeAuditData
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_IncludeAuditData", resourceCulture);
            }
        }

        internal static string EntryExportOption_IncludeRMData
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_IncludeRMData", resourceCulture);
            }
        }

        internal static string EntryExportOption_IncludeSignatures
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_IncludeSignatures", resourceCulture);
            }
        }

        internal static string EntryExportOption_IncludeVersionHistory
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_IncludeVersionHistory", resourceCulture);
            }
        }

        internal static string EntryExportOption_PreserveFolderTree
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_PreserveFolderTree", resourceCulture);
            }
        }

        internal static string EntryExportOption_UseTempRedactions
        {
            get
            {
                return ResourceManager.GetString("EntryExportOption_UseTempRedactions", resourceCulture);
            }
        }

        internal static string EntryFound
        {
            get
            {
                return ResourceManager.GetString("EntryFound", resourceCulture);
            }
        }

        internal static string EntryIdToken
        {
            get
            {
                return ResourceManager.GetString("EntryIdToken", resourceCulture);
            }
        }

        internal static string EntryListEditControl_NoActivitySelected
        {
            get
            {
                return ResourceManager.GetString("EntryListEditControl_NoActivitySelected", resourceCulture);
            }
        }

        internal static string EntryListEditControl_NoPropertySelected
        {
            get
            {
                return ResourceManager.GetString("EntryListEditControl_NoPropertySelected", resourceCulture);
            }
        }

        internal static string EntryListing_FullPathToken
        {
            get
            {
                return ResourceManager.GetString("EntryListing_FullPathToken", resourceCulture);
            }
        }

        internal static string EntryListing_GuidToken
        {
            get
            {
                return ResourceManager.GetString("EntryListing_GuidToken", resourceCulture);
            }
        }

        internal static string EntryListing_IdToken
        {
            get
            {
                return ResourceManager.GetString("EntryListing_IdToken", resourceCulture);
            }
        }

        internal static string EntryListing_NameToken
        {
            get
            {
                return ResourceManager.GetString("EntryListing_NameToken", resourceCulture);
            }
        }

        internal static string EntryListing_PathToken
        {
            get
            {
                return ResourceManager.GetString("EntryListing_PathToken", resourceCulture);
            }
        }

        internal static string EntryListing_TypeToken
        {
            get
            {
                return ResourceManager.GetString("EntryListing_TypeToken", resourceCulture);
            }
        }

        internal static string EntryPath_CreatedFolder
        {
            get
            {
                return ResourceManager.GetString("EntryPath_CreatedFolder", resourceCulture);
            }
        }

        internal static string EntryRefreshOption_DoNotRefreshEntry
        {
            get
            {
                return ResourceManager.GetString("EntryRefreshOption_DoNotRefreshEntry", resourceCulture);
            }
        }

        internal static string EntryRefreshOption_RefreshEntryAlways
        {
            get
            {
                return ResourceManager.GetString("EntryRefreshOption_RefreshEntryAlways", resourceCulture);
            }
        }

        internal static string EntryRefreshOption_UseServerDefault
        {
            get
            {
                return ResourceManager.GetString("EntryRefreshOption_UseServerDefault", resourceCulture);
            }
        }

        internal static string EntryToAnnotate
        {
            get
            {
                return ResourceManager.GetString("EntryToAnnotate", resourceCulture);
            }
        }

        internal static string EntryUserToken
        {
            get
            {
                return ResourceManager.GetString("EntryUserToken", resourceCulture);
            }
        }
    }
}
