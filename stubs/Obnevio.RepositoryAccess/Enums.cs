// Stands in for the enumerations of Obnevio.RepositoryAccess that the callers name; each name has its own value, flags
// enumerations use bits.

namespace Obnevio.RepositoryAccess
{
    public enum Direction { LeftToRight, RightToLeft, TopToBottom, BottomToTop }

    public enum AnnotationType
    {
        Arrow = 0,
        Attachment = 1,
        BlackBox = 2,
        Callout = 3,
        ChildDocumentHotspot = 4,
        EllipseHighlight = 5,
        Freehand = 6,
        Highlight = 7,
        Image = 8,
        Line = 9,
        Nail = 10,
        Note = 11,
        Pencil = 12,
        Polygon = 13,
        PreviousVersionHotspot = 14,
        Rectangle = 15,
        RectangleHighlight = 16,
        RectangleHotspot = 17,
        RedactionDeprecated = 18,
        RedactionLayer = 19,
        Rubber = 20,
        Stamp = 21,
        StrikeOut = 22,
        Text = 23,
        Underline = 24
    }

    public enum TextDirection { RA_TD_LEFT_RIGHT = 0, RA_TD_TOP_BOTTOM = 1, RA_TD_RIGHT_LEFT = 2, RA_TD_BOTTOM_TOP = 3 }

    public enum AnnotationAccessType { Default = 0, ReadOnly = 1, Hidden = 2 }

    public enum LineStyle
    {
        Solid = 0,
        HorizontalStripes = 1,
        VertialStripes = 2,
        DiagonalStripes = 3,
        CheckeredBackground = 4
    }

    public enum VerificationStatus
    {
        NoSignatureFound = 0,
        DocumentUnmodified = 1,
        SignedDocumentCorrupted = 2,
        DocumentAndSignatureBlobCorrupted = 3,
        SignatureBlobCorrupted = 4
    }

    public enum BorderStyle
    {
        Checkered = 0,
        DiagonalStripes = 1,
        HorizontalStripes = 2,
        Solid = 3,
        SolidThick = 4
    }

    public enum BriefcaseRequestType
    {
        None = 0,
        Import = 1,
        New = 2,
        Publish = 3,
        PublishAll = 4,
        Synchronize = 5,
        Upload = 6
    }

    public enum DocumentConflictStrategy
    {
        Append = 0,
        Cancel = 1,
        Overwrite = 2,
        Prompt = 3
    }

    public enum EntryAccessScope
    {
        Default = 0,
        AllDescendants = 1,
        ChildDocumentsAndSubfolders = 2,
        ChildDocumentsOnly = 3,
        CurrentEntry = 4,
        CurrentEntryOnly = 5,
        Immediate = 6,
        ImmediateChildren = 7,
        ImmediateFilesOnly = 8,
        IncludeFilesOnly = 9,
        IncludeFoldersAndFiles = 10,
        IncludeFoldersOnly = 11,
        NoInheritance = 12,
        SubfoldersAndAllDescendantDocuments = 13,
        SubfoldersAndAllDescendants = 14,
        SubfoldersOnly = 15,
        ThisEntryOnly = 16,
        ThisEntryWithAllDescendants = 17,
        LF_SCOPE_ENTRY_ONLY = 18,
        LF_SCOPE_ENTRY_OR_CHILDREN = 19,
        LF_SCOPE_ENTRY_OR_CHILD_OR_DESCENDANT = 20,
        LF_SCOPE_ENTRY_OR_DESCENDANT = 21,
        LF_SCOPE_CHILDREN_AND_ENTRY = 22,
        LF_SCOPE_CHILDREN_ONLY = 23,
        LF_SCOPE_CHILDREN_OR_DOCUMENTS = 24,
        LF_SCOPE_CHILD_OR_DESCENDANT = 25,
        LF_SCOPE_TOTAL = 26
    }

    [System.Flags]
    public enum EntryDepth
    {
        AllDescendants = 1,
        AllDescendents = 2,
        ChildrenOnly = 4,
        Self = 8
    }

    [System.Flags]
    public enum EntryNameOption
    {
        None = 0,
        AutoRename = 1,
        AutoRenameShortcut = 2,
        FailIfExists = 4,
        FailIfNameConflicts = 8,
        OverwriteExisting = 16,
        OverwriteOne = 32,
        OverwriteShortcut = 64,
        Rename = 128
    }

    [System.Flags]
    public enum EntryRights
    {
        Activity = 1,
        All = Activity | Annotate | Attach | BrowseDirectoryAccess | CreateDocFromTemplateAccess | CreateEntryAccess | Delete | KeywordListAccess | MailAccess | ModifyData | ModifyEntryPage | ModifyFieldValues | ModifyFolderContent | ModifyFormat | ModifyOtherVersions | ModifyTags | ModifyTemplate | QueryAccess | Read | Redact | RenameEntry | SetCurrentVersion | SharedSearchAccess | View | WebLinkAccess,
        Annotate = 2,
        Attach = 4,
        BrowseDirectoryAccess = 8,
        CreateDocFromTemplateAccess = 16,
        CreateEntryAccess = 32,
        Delete = 64,
        KeywordListAccess = 128,
        MailAccess = 256,
        ModifyData = 512,
        ModifyEntryPage = 1024,
        ModifyFieldValues = 2048,
        ModifyFolderContent = 4096,
        ModifyFormat = 8192,
        ModifyOtherVersions = 16384,
        ModifyTags = 32768,
        ModifyTemplate = 65536,
        QueryAccess = 131072,
        Read = 262144,
        Redact = 524288,
        RenameEntry = 1048576,
        SetCurrentVersion = 2097152,
        SharedSearchAccess = 4194304,
        View = 8388608,
        WebLinkAccess = 16777216
    }

    public enum EntryType
    {
        None = 0,
        Document = 1,
        Folder = 2,
        Project = 3,
        Series = 4,
        Shortcut = 5,
        ShortcutFolder = 6,
        TrusteeList = 7
    }

    [System.Flags]
    public enum EntryTypeFilter
    {
        Abstracts = 1,
        Documents = 2,
        FolderAndDocuments = 4,
        FolderAndShortcutFolders = 8,
        Folders = 16,
        ShortcutFolderAndDocuments = 32,
        ShortcutFolders = 64,
        Shortcuts = 128
    }

    public enum FieldType
    {
        Blob = 0,
        Boolean = 1,
        Date = 2,
        DateTime = 3,
        Dollars = 4,
        Double = 5,
        Long = 6,
        Short = 7,
        Sound = 8,
        String = 9,
        StringList = 10,
        Time = 11,
        UserType = 12,
        List = StringList,
        Number = Double
    }

    public enum FolderConflictStrategy
    {
        Cancel = 0,
        Merge = 1,
        Prompt = 2
    }

    public enum FuzzyType
    {
        Default = 0,
        None = 1,
        Metaphone = 2,
        MismatchedLetters = 3,
        Percentage = 4,
        Soundex = 5
    }

    public enum ListingCursorType
    {
        OpenByValue = 0
    }

    public enum LockType
    {
        None = 0,
        LFLT_READ = 1,
        LFLT_WRITECHECK = 2,
        Read = 3,
        Write = 4
    }

    public enum OcrState
    {
        None = 0,
        All = 1,
        Some = 2
    }

    public enum SeekOrigin
    {
        Begin = 0,
        Current = 1,
        End = 2
    }

    [System.Flags]
    public enum SignatureVerificationFlags
    {
        Advanced = 1,
        AutoConfirm = 2,
        CheckRevocation = 4,
        General = 8,
        RequireSignatureConfirmation = 16
    }

    /// <summary>The listing's columns, numbered as the connection layer's column types (LFColumnType) that its callers cast.</summary>
    public enum SystemColumn
    {
        ID = 1,
        Name = 2,
        TemplateName = 4,
        LinkTo = 6,
        Flags = 7,
        CreateDate = 8,
        LastDate = 9,
        NumPages = 10,
        MimeType = 12,
        Extension = 13,
        LinkType = 15,
        HasChildFolders = 34,
        Path = 36,
        DisplayName = 38,
        EntryType = 39,
        Uuid = 51,
        UserOrGroupRights = 133,
        FullPath = 134,
        DefaultName = 135,
        TemplateName2 = 136,
        EntryType2 = 137,
        SourceRepoType = 138
    }

    public enum TrusteeType
    {
        Unknown = 0,
        Domain = 1,
        Group = 2,
        LDAP = 3,
        LFAD = 4,
        LFUser = 5,
        Ldap = 6,
        Role = 7,
        User = 8,
        WindowsDomain = 9,
        WindowsUser = 10
    }

    [System.Flags]
    public enum VolumeReaderOptions
    {
        ObnevioVolumesOnly = 1
    }

}


namespace Obnevio.RepositoryAccess.Activity
{
    public enum ActivityType
    {
        None = 0,
        Unknown = 1,
        AddDocument = 2,
        AddDocumentLink = 3,
        AddFolder = 4,
        AddVersion = 5,
        AddVoiceAnnotation = 6,
        AssignTag = 7,
        AssignTemplate = 8,
        ChangeDocumentTemplate = 9,
        CopyEntry = 10,
        CopyPage = 11,
        CreateAnnotation = 12,
        CreateDocumentSignature = 13,
        CreateEntry = 14,
        CreatePage = 15,
        DeleteAnnotation = 16,
        DeleteDocumentSignature = 17,
        DeleteEntry = 18,
        DeletePage = 19,
        DeleteTemplateField = 20,
        DocumentFieldVal = 21,
        DocumentFieldValForm = 22,
        DocumentFieldValFormTableEntry = 23,
        ExportText = 24,
        LoadSegment = 25,
        MigrateDoc = 26,
        ModifyAnnotation = 27,
        ModifyDatabaseOption = 28,
        ModifyTemplateField = 29,
        MoveAnnotation = 30,
        MoveDocumentFolderToRecycle = 31,
        MoveDocumentFromRecycle = 32,
        MoveDocumentToFolder = 33,
        MoveDocumentToRecycle = 34,
        MoveEntry = 35,
        MoveFolderAndDocToRecycle = 36,
        MoveFolderFromRecycle = 37,
        MoveFolderToFolder = 38,
        MoveFolderToRecycle = 39,
        MovePage = 40,
        ReleaseEntry = 41,
        RenameDocument = 42,
        RenameDocumentFormTableEntry = 43,
        RenameFolder = 44,
        RenameVolume = 45,
        RestoreEntry = 46,
        SetDocFldValFormTableEntry = 47,
        SetTemplateFieldValue = 48,
        UnassignTag = 49,
        UnsetTemplateFieldValue = 50,
        UpdateDocAnnotations = 51,
        UpdateDocumentPages = 52,
        UploadAnnotations = 53,
        UploadSegment = 54,
        VolumeFullyBackedUp = 55,
        WriteEdoc = 56,
        WritePage = 57,
        WriteAltEdoc = 58,
        Other = 59
    }

    [System.Flags]
    public enum NotificationActivities
    {
        None = 0,
        All = DocumentCheckedInToRepository | DocumentCheckedOut | DocumentCheckedOutForEdit | DocumentMovedFromRecycle | DocumentMovedToRecycle | EntryDeleted | FolderMovedFromRecycle | FolderMovedToRecycle | NotificationActivityAll | NotificationActivityCopyEntry | NotificationActivityCreateEntry | NotificationActivityDBOptionModify | NotificationActivityDeleteEntry | NotificationActivityMoveEntry | NotificationActivityNone | NotificationActivityReleaseEntry | NotificationActivityRestoreEntry | NotificationActivityTagPropDelete | NotificationActivityTagPropModify | UndoCheckout,
        DocumentCheckedInToRepository = 1,
        DocumentCheckedOut = 2,
        DocumentCheckedOutForEdit = 4,
        DocumentMovedFromRecycle = 8,
        DocumentMovedToRecycle = 16,
        EntryDeleted = 32,
        FolderMovedFromRecycle = 64,
        FolderMovedToRecycle = 128,
        NotificationActivityAll = 256,
        NotificationActivityCopyEntry = 512,
        NotificationActivityCreateEntry = 1024,
        NotificationActivityDBOptionModify = 2048,
        NotificationActivityDeleteEntry = 4096,
        NotificationActivityMoveEntry = 8192,
        NotificationActivityNone = 16384,
        NotificationActivityReleaseEntry = 32768,
        NotificationActivityRestoreEntry = 65536,
        NotificationActivityTagPropDelete = 131072,
        NotificationActivityTagPropModify = 262144,
        UndoCheckout = 524288
    }

    [System.Flags]
    public enum NotificationSubscriptionOptions
    {
        None = 0,
        EmailInOneBatch = 1,
        NotificationOptionDefault = 2,
        NotificationOptionIndexEntries = 4,
        NotificationOptionOtherConnections = 8,
        SendEmailAtOwnTime = 16
    }

    public enum NotificationSubscriptionScope
    {
        ChildEntriesOnly = 0,
        CurrentEntryAndDescendants = 1,
        NotificationSubscriptionAll = 2,
        NotificationSubscriptionEntry = 3,
        NotificationSubscriptionFolderChildren = 4,
        ThisEntryOnly = 5
    }

}


namespace Obnevio.RepositoryAccess.Records
{
    public enum DispositionType
    {
        None = 0,
        Accession = 1,
        Destroy = 2
    }

    public enum RetentionType
    {
        Unknown = 0,
        Disposition_Action = 1,
        Event = 2,
        Interval = 3,
        Interval_Event = 4,
        Superseded = 5,
        Time = 6,
        Time_Event = 7
    }

}
