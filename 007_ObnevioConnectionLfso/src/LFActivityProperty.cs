using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents the names of Obnevio PDP properties associated with this activities returned by the Obnevio Platform.
    /// </summary>
    public enum LFActivityProperty
    {
        /// <summary>
        /// Represents the identification number of the folder or document affected by this LFActivity.
        /// </summary>
        EntryId = 0,
        /// <summary>
        /// Represents the type of entry that this activity was performed on.
        /// </summary>
        EntryType = 1,
        /// <summary>
        /// Represents the signature identifier for an entry affected by this activity.
        /// </summary>
        SignatureId = 1,
        /// <summary>
        /// Represents the id number for and entry affected by a migrate document activity.
        /// </summary>
        VersionNumber = 1,
        /// <summary>
        /// Represents the path of the folder or document affected by this activity. 
        /// </summary>
        EntryPath = 2,
        /// <summary>
        /// Represents the unique identifier of the entry affected by this LFActivity. This value will be Guid.Empty
        /// if the activity no longer exists in the repository.
        /// </summary>
        EntryGuid = 3,
        /// <summary>
        /// Represents the source path property for the pdp core file copy and pdp anno file copy activities.
        /// </summary>
        SourcePath = 4,
        /// <summary>
        /// Represents the possible options to update security on an entry affected by a permissions changed activity.
        /// </summary>
        Activities = 4,
        /// <summary>
        /// Rerpesents whether an entry affected by a lock or unlock activity is locked. 
        /// </summary>
        IsLocked = 4,
        /// <summary>
        /// Represents the versioning action performed on the document in a versioning activity.
        /// </summary>
        VersioningAction = 4,
        /// <summary>
        /// Represents wheter an entry affected by a versioning activity is version controlled. 
        /// </summary>
        IsVersionControlled = 5,
        /// <summary>
        /// Represents the path of the folder where the entry affected by this LFActivity was moved from. This LFActivityProperty
        /// is returned by PdpFileMove activities.
        /// </summary>
        ParentPath = 4,
        /// <summary>
        /// Represents the id of the folder where the entry affected by this LFActivity was moved from. This LFActivityProperty
        /// is returned by PdpFileMove activities.
        /// </summary>
        ParentId = 5,
        /// <summary>
        /// Represents the identifier of the source entry affected by this activity.
        /// </summary>
        SourceEntryId = 5,
        /// <summary>
        /// Represents the unique identifier of the folder where the entry affected by this LFActivity was moved from. 
        /// This value will be Guid.Empty if the activity no longer exists in the repository.
        /// </summary>
        SourceEntryGuid = 6,
        /// <summary>
        /// ParentGuid shares the value 6 with SourceEntryGuid, just as other names here share 1, 4
        /// and 5, so the value means different things depending on the activity that reports it.
        /// These values cannot be told apart at run time. Calling ToString or Enum.GetName on 6
        /// returns only one of the names, and which one is not defined. A switch statement cannot
        /// have case labels for both ParentGuid and SourceEntryGuid, because the compiler rejects
        /// duplicate case values. Code that reads a property should decide which meaning applies
        /// from the activity type, not from the enum name. Changing this number would separate it
        /// from SourceEntryGuid and change which slot it reads.
        /// </summary>
        ParentGuid = 6,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Action = VersioningAction,
        DestinationId = EntryId,
        DestinationPath = EntryPath,
        DestinationUuid = EntryGuid,
        EntryLocked = IsLocked,
        EntryUuid = EntryGuid,
        SourceEntryPath = SourcePath,
        Version = VersionNumber
    }
}
