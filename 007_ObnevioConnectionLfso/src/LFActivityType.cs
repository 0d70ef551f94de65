namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents a PDP core file activity.
    /// </summary>
    public enum LFActivityType
    {
        /// <summary>
        /// Represents an unknown PDP core file activity.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_Unknown")]
        [System.ComponentModel.Browsable(false)]
        Unknown = 0,
        /// <summary>
        /// Represents the creation of an entry. This includes entry creation through import, drag & drag, and client and server side movement.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_CreateEntry")]
        CreateEntry = 1,
        /// <summary>
        /// Represents the deletion of an entry. This includes entry deletion through drag & drop, and client and server side movement.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_DeleteEntry")]
        DeleteEntry = 2,
        /// <summary>
        /// Represents the duplication of an entry. This includes entry duplication through drag & drop, and client and server side movement.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_CopyEntry")]
        CopyEntry = 3,
        /// <summary>
        /// Represents the movement of an entry. This includes entry movement through drag & drop, and client and server side movement.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_MoveEntry")]
        MoveEntry = 4,
        /// <summary>
        /// Represents the migration of an entry, that is the movement of the electronic document and or annotations on the electronic document to another volume.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_MigrateDoc")]
        MigrateDoc = 5,
        /// <summary>
        /// Represents that a template field for an entry has been assigned or changed.  This includes template field value changes from metadata dialogs and the web client.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_SetTemplateFieldValue")]
        SetTemplateFieldValue = 6,
        /// <summary>
        /// Represents that a template field for an entry has been removed. This includes template field changes through the web client, client UI, and server side code.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_UnsetTemplateFieldValue")]
        UnsetTemplateFieldValue = 7,
        /// <summary>
        /// Represents the assignment of a template to an entry.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_AssignTemplate")]
        AssignTemplate = 8,
        /// <summary>
        /// Constant for PDPACT_pdpattr_writedoccontent constant from pdppvt.h.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_WriteEdoc")]
        WriteEdoc = 9,
        /// <summary>
        /// Represents the creation of a page.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_CreatePage")]
        CreatePage = 10,
        /// <summary>
        /// Represents the deletion of a page.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_DeletePage")]
        DeletePage = 11,
        /// <summary>
        /// Represents the duplication of a page. 
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_CopyPage")]
        CopyPage = 12,
        /// <summary>
        /// Represents the movement of a page. 
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_MovePage")]
        MovePage = 13,
        /// <summary>
        /// Represents a page write activity.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_WritePage")]
        WritePage = 14,
        /// <summary>
        /// Represents the creation of an annotation.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_CreateAnnotation")]
        CreateAnnotation = 15,
        /// <summary>
        /// Represents the deletion of an annotation.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_DeleteAnnotation")]
        DeleteAnnotation = 16,
        /// <summary>
        /// Represents an annotation modification.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_ModifyAnnotation")]
        ModifyAnnotation = 17,
        /// <summary>
        /// Represents that the entry was tagged.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_AssignTag")]
        AssignTag = 18,
        /// <summary>
        /// Represents that the tag has been removed on an entry.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_UnassignTag")]
        UnassignTag = 19,
        /// <summary>
        /// Represents that a template field has been modified.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_DeleteTemplateField")]
        DeleteTemplateField = 20,
        /// <summary>
        /// Represents that a template field has been modified.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_ModifyTemplateField")]
        ModifyTemplateField = 21,
        /// <summary>
        /// Represents any change in the Volume Options dialog.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_ModifyDatabaseOption")]
        ModifyDatabaseOption = 22,
        /// <summary>
        /// Represents the releasing of a pdp entry lock.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_ReleaseEntry")]
        [System.ComponentModel.Browsable(false)]
        ReleaseEntry = 23,
        /// <summary>
        /// Represents the entry restore activity type.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_RestoreEntry")]
        RestoreEntry = 24,
        /// <summary>
        /// Represents the document signature creation activity type.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_CreateDocumentSignature")]
        CreateDocumentSignature = 25,
        /// <summary>
        /// Represents the document signature deletion activity type.
        /// </summary>
        [ActivityType(ActivityTypeKind.Database)]
        [SRDisplayName("ActivityType_DeleteDocumentSignature")]
        DeleteDocumentSignature = 26,
        /// <summary>
        /// Represents an annotation move
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_MoveAnnotation")]
        MoveAnnotation = 27,
        /// <summary>
        /// Represents that the alternate EDoc was written on an entry.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_WriteAltEdoc")]
		[System.ComponentModel.Browsable(false)]
        WriteAltEdoc = 28,
        /// <summary>
        /// Represents that the electronic document was updated as part of Obnevio versioning.
        /// </summary>
        [ActivityType(ActivityTypeKind.Entry)]
        [SRDisplayName("ActivityType_Versioning")]
        [System.ComponentModel.Browsable(true)]
        Versioning = 29,
        /// <summary>
        /// Represents that a comment was added to an entry.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        AddComment = 30,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        AddDocument = 31,
        AddDocumentLink = 32,
        AddFolder = 33,
        AddVoiceAnnotation = 34,
        ChangeDocumentTemplate = 35,
        DocumentFieldVal = 36,
        DocumentFieldValForm = 37,
        DocumentFieldValFormTableEntry = 38,
        ExportText = 39,
        LoadAnnotations = 40,
        LoadSegment = 41,
        MoveDocumentFolderToRecycle = 42,
        MoveDocumentFromRecycle = 43,
        MoveDocumentToFolder = 44,
        MoveDocumentToRecycle = 45,
        MoveFolderAndDocToRecycle = 46,
        MoveFolderFromRecycle = 47,
        MoveFolderToFolder = 48,
        MoveFolderToRecycle = 49,
        None = 50,
        RenameDocument = 51,
        RenameDocumentFormTableEntry = 52,
        RenameFolder = 53,
        RenameVolume = 54,
        SetDocumentFieldValueFormTableEntry = 55,
        UpdateDocAnnotations = 56,
        UpdateDocumentPages = 57,
        UploadSegment = 58,
        VolumeFullyBackedUp = 59,
        ExportContent = 60,
        SoftCheckin = 61,
        UserConnected = 62,
        UserDisconnected = 63
    }
}
