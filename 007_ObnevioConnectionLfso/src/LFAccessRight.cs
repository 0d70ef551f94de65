using System;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An enumeration of access rights which dictate what operations a user can perform.
    /// </summary>
    public enum LFAccessRight : long
    {
        /// <summary>
        /// A volume can be read.
        /// </summary>
        VolumeRead = 1,
        /// <summary>
        /// Entry browse permission.
        /// </summary>
        EntryBrowse = 1,
        /// <summary>
        /// Field can be read.
        /// </summary>
        FieldRead = 1,
        /// <summary>
        /// Template can be read.
        /// </summary>
        TemplateRead = 1,

        /// <summary>
        /// Entry can be read.
        /// </summary>
        EntryRead = 2,
        /// <summary>
        /// Template can be modified.
        /// </summary>
        TemplateModify = 2,
        /// <summary>
        /// Field can be written.
        /// </summary>
        FieldWrite = 2,
        /// <summary>
        /// Volume can be written.
        /// </summary>
        VolumeWrite = 2,

        /// <summary>
        /// Entry content can be modified.
        /// </summary>
        EntryWriteContent = 4,
        /// <summary>
        /// Volume can be appended to.
        /// </summary>
        VolumeAppend = 4,
        /// <summary>
        /// Field can be written once, and only once.
        /// </summary>
        FieldWriteOnce = 4,

        /// <summary>
        /// Page can be added.
        /// </summary>
        EntryAddPage = 8,
        /// <summary>
        /// Field can be modified.
        /// </summary>
        FieldModify = 8,
        /// <summary>
        /// Document can be created on volume.
        /// </summary>
        VolumeCreateDocument = 8,

        /// <summary>
        /// Entry can be renamed.
        /// </summary>
        EntryRename = 16,

        /// <summary>
        /// Page can be removed.
        /// </summary>
        EntryRemovePage = 32,

        /// <summary>
        /// Entry can be frozen.
        /// </summary>
        EntryFreeze = 64,

        /// <summary>
        /// Page's annotations can be created/modified.
        /// </summary>
        EntryAnnotate = 128,

        /// <summary>
        /// Page's redactions can be seen.
        /// </summary>
        EntrySeeThroughRedactions = 256,
        /// <summary>
        /// Page's annotations can be seen.
        /// </summary>
        EntrySeeAnnotations = 512,

        /// <summary>
        /// Entry review date can be set.
        /// </summary>
        EntrySetReviewDate = 1024,

        /// <summary>
        /// Entry properties can be written.
        /// </summary>
        EntryWriteProp = 2048,
        /// <summary>
        /// Folder can be created in a folder
        /// </summary>
        EntryCreateFolder = 4096,
        /// <summary>
        /// Document can be created in a folder.
        /// </summary>
        EntryCreateDoc = 8192,
        /// <summary>
        /// Entry event date can be set.
        /// </summary>
        EntrySetEventDate = 16384,

        /// <summary>
        /// Entry can be closed.
        /// </summary>
        EntryClose = 32768,

        /// <summary>
        /// Entry can be deleted
        /// </summary>
        AccessDelete = 65536,

        /// <summary>
        /// Entry access can be read
        /// </summary>
        AccessReadAcl = 131072,
        /// <summary>
        /// Entry access can be written
        /// </summary>
        AccessWriteAcl = 262144,
        /// <summary>
        /// Entry ownership can be written
        /// </summary>
        AccessWriteOwner = 524288,

        /// <summary>
        /// Object can be read
        /// </summary>
        ObjectRead = 524289,
        /// <summary>
        /// Object can be written
        /// </summary>
        ObjectWrite = 524290,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Activity = 0x100000000L,
        Annotate = EntryAnnotate,
        Attach = 0x400000000L,
        BrowseDirectoryAccess = 0x800000000L,
        CreateDocFromTemplateAccess = 0x1000000000L,
        CreateEntryAccess = 0x2000000000L,
        Delete = AccessDelete,
        KeywordListAccess = 0x8000000000L,
        MailAccess = 0x10000000000L,
        ModifyData = 0x20000000000L,
        ModifyEntryPage = 0x40000000000L,
        ModifyFieldValues = 0x80000000000L,
        ModifyFolderContent = 0x100000000000L,
        ModifyFormat = 0x200000000000L,
        ModifyOtherVersions = 0x400000000000L,
        ModifyTags = 0x800000000000L,
        ModifyTemplate = 0x1000000000000L,
        None = 0,
        QueryAccess = 0x2000000000000L,
        Read = 0x4000000000000L,
        Redact = 0x8000000000000L,
        RenameEntry = 0x10000000000000L,
        SetCurrentVersion = 0x20000000000000L,
        SharedSearchAccess = 0x40000000000000L,
        View = 0x80000000000000L,
        WebLinkAccess = 0x100000000000000L,
        All = -1L,
        /// <summary>
        /// The names that the assign-rights activity (001) gives the entry rights.
        /// </summary>
        Browse = EntryBrowse, ReadContents = EntryRead, ModifyContents = EntryWriteContent, AddPage = EntryAddPage,
        Rename = EntryRename, RemovePage = EntryRemovePage, Freeze = EntryFreeze, SeeThroughRedaction = EntrySeeThroughRedactions,
        SeeAnnotation = EntrySeeAnnotations, SetReviewDate = EntrySetReviewDate, WriteMetadata = EntryWriteProp,
        CreateFolder = EntryCreateFolder, CreateDoc = EntryCreateDoc, SetEventDate = EntrySetEventDate, Close = EntryClose,
        ReadAcl = AccessReadAcl, WriteAcl = AccessWriteAcl, WriteOwner = AccessWriteOwner, Edit = ModifyData
    }
}
