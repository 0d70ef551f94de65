// Stands in for the repository server's data: entries, pages, fields, templates, tags, volumes, trustees, activities,
// business processes and their entities, journals, certificates, document signatures, holds and records-management definitions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.RepositoryServer
{
    public enum EntryKind { Document = -2, Shortcut = -1, Folder = 0 }

    /// <summary>Access rights on entries, as bits (the numbers of the client libraries' access rights).</summary>
    [Flags]
    public enum Rights
    {
        None = 0, Browse = 1, Read = 2, WriteContent = 4, AddPage = 8, Rename = 16, RemovePage = 32, Annotate = 128,
        SeeAnnotations = 512, WriteMetadata = 2048, CreateFolder = 4096, CreateDocument = 8192, Delete = 65536,
        ReadEntryAccess = 131072, WriteEntryAccess = 262144, WriteOwner = 524288,
        All = Browse | Read | WriteContent | AddPage | Rename | RemovePage | Annotate | SeeAnnotations | WriteMetadata | CreateFolder
            | CreateDocument | Delete | ReadEntryAccess | WriteEntryAccess | WriteOwner
    }

    [Serializable]
    public sealed class Ace
    {
        public string TrusteeSid;
        public string TrusteeName;
        public Rights Allow, Deny;
        public int Scope;
    }

    [Serializable]
    public sealed class Annotation
    {
        public int Id;
        public int Type;
        public int PageNumber;
        public DateTime Created = DateTime.Now, Modified = DateTime.Now;
        public string CreatorName, CreatorSid, Comment, Text;
        public bool IsPrivate, Protected;
        public readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    }

    [Serializable]
    public sealed class Page
    {
        public int Id;
        public byte[] Image;
        public string ImageExtension;
        public int Width, Height, DpiX = 200, DpiY = 200;
        public string Text;
        public readonly List<Annotation> Annotations = new List<Annotation>();
    }

    [Serializable]
    public sealed class VersionRecord
    {
        public int Number;
        public DateTime Created = DateTime.Now;
        public string CreatorName, CreatorSid, Comment;
        public string[] Labels = new string[0];
    }

    [Serializable]
    public sealed class Entry
    {
        public int Id;
        public Guid Guid = Guid.NewGuid();
        public string Name;
        public int ParentId;
        public EntryKind Kind;
        public DateTime Created = DateTime.Now, Modified = DateTime.Now;
        public string OwnerName, OwnerSid, CreatorName;
        public int TemplateId;
        /// <summary>Field values by field name; a multi-value field holds several.</summary>
        public readonly Dictionary<string, List<object>> Fields = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Tag id to the notes kept with it.</summary>
        public readonly Dictionary<int, string> Tags = new Dictionary<int, string>();
        public int VolumeId;
        public readonly List<Page> Pages = new List<Page>();
        public byte[] ElectronicFile;
        public string Extension = "", MimeType = "";
        public int TargetId;
        /// <summary>The session of this process that locked the entry: a lock is not kept in the repository's file.</summary>
        [NonSerialized] public int LockedBySession;
        public readonly List<Ace> Acl = new List<Ace>();
        public bool InheritsRights = true;
        public bool IsRecord, IsRecordFolder;
        public bool VersionControlled;
        public int CheckedOutBySession;
        public readonly List<VersionRecord> Versions = new List<VersionRecord>();
        public string Comment;
        /// <summary>The entry's location (EWKB; empty for none) and the text that describes it.</summary>
        public byte[] GeoObject = new byte[0];
        public string GeoText = "";
        /// <summary>The records-management state of a record, record folder or record series.</summary>
        public readonly RecordState RecordState = new RecordState();
        public bool IsFolder => Kind == EntryKind.Folder;
        public bool IsDocument => Kind == EntryKind.Document;
        public bool IsShortcut => Kind == EntryKind.Shortcut;
    }

    [Serializable]
    public sealed class Field
    {
        public int Id;
        public string Name;
        /// <summary>The product's field type numbers: 1 string, 2 list, 3 number, 4 long, 5 short, 6 date, 7 date-time, 8 time, 9 blob.</summary>
        public int Type = 1;
        public int Size = 100;
        public bool Required, MultiValued;
        public string Default = "", Regex = "", RegexError = "", Format = "";
        public readonly List<string> Choices = new List<string>();
    }

    [Serializable]
    public sealed class Template
    {
        public int Id;
        public string Name, Description = "";
        public readonly List<int> FieldIds = new List<int>();
    }

    [Serializable]
    public sealed class Tag
    {
        public int Id;
        public string Name, Description = "";
        public bool IsSecure;
        /// <summary>The watermark that exports of documents with this tag carry (none when the text is empty); the position is a WatermarkPosition.</summary>
        public string WatermarkText = "";
        public int WatermarkPosition = 4, WatermarkTextSize = 50, WatermarkRotation;
    }

    [Serializable]
    public sealed class Volume
    {
        public int Id;
        public string Name;
        public Guid UniqueId = Guid.NewGuid();
        public bool ReadOnly;
    }

    [Serializable]
    public sealed class LinkType
    {
        public int Id;
        public string Description = "", SourceName = "", TargetName = "";
    }

    [Serializable]
    public sealed class Link
    {
        public int Id, TypeId, SourceId, TargetId;
    }

    [Serializable]
    public sealed class Stamp
    {
        public int Id;
        public string Name;
        public byte[] Image;
        public string Properties;
        public string OwnerSid;
    }

    [Serializable]
    public sealed class Trustee
    {
        public string Name;
        public string Sid;
        public bool IsUser;
        public bool IsAdministrator;
        public string Password = "";
        public bool Disabled, ReadOnly;
        /// <summary>For a group, the names of its members; for a user, unused.</summary>
        public readonly List<string> Members = new List<string>();
        public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<int> Tags = new HashSet<int>();
        public readonly HashSet<string> Privileges = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>What happened in the repository: the activity journal that notifications and activity streams read.</summary>
    public enum ActivityKind
    {
        CreateEntry, CopyEntry, MoveEntry, DeleteEntry, ReleaseEntry, RestoreEntry, SetFieldValue, AssignTemplate,
        AssignTag, UnassignTag, WriteContent, WritePage, CreatePage, DeletePage, CreateAnnotation, DeleteAnnotation,
        ModifyAnnotation, Versioning, ModifyOption, ModifyField, DeleteField
    }

    [Serializable]
    public sealed class Activity
    {
        public long Sequence;
        public ActivityKind Kind;
        public int EntryId, ParentId, DestinationParentId;
        public Guid EntryGuid;
        public EntryKind EntryKind;
        public string Path, DestinationPath;
        public string UserName, UserSid;
        public int SessionId;
        public DateTime Time = DateTime.Now;
        /// <summary>A release: the activities on its entry that it takes in (an entry's creation, or the template and field values of a save).</summary>
        [System.Runtime.Serialization.OptionalField] public ActivityKind[] Released;
    }

    /// <summary>A business process of the repository.</summary>
    [Serializable]
    public sealed class BusinessProcess
    {
        public int Id;
        public string Name, Definition, Source, StartInstructions, SecurityPolicy;
        public int Version, Flags;
        public long Executions;
        public double AverageDuration, MaximumDuration;
    }

    /// <summary>An instance of a business process (an entity): times are UTC, DateTime.MinValue for none; no parent is 0.</summary>
    [Serializable]
    public sealed class BusinessProcessEntity
    {
        public long Id;
        public string Name, SourceId, Status, UserInstructions;
        public int BusinessProcessId;
        public long ParentEntityId;
        public DateTime StartTimeUtc, EndTimeUtc;
        public readonly List<int> EntryIds = new List<int>();
        public readonly List<string> TrusteeSids = new List<string>();
    }

    /// <summary>A journal: numbered text entries under a name.</summary>
    [Serializable]
    public sealed class Journal
    {
        public int Id;
        public string Name;
        public readonly List<JournalEntry> Entries = new List<JournalEntry>();
    }

    [Serializable]
    public sealed class JournalEntry
    {
        public long Id;
        public string Schema, Text;
        public DateTime TimestampUtc;
    }

    /// <summary>A certificate of the repository's store, tied to a trustee.</summary>
    [Serializable]
    public sealed class Certificate
    {
        public int Id;
        public byte[] RawData;
        public string AssociatedSid;
    }

    /// <summary>
    /// A signature of a document (EntryId): its value is a digest of the document as signed (or the signer's manifest); it
    /// countersigns the signatures of TargetIds. The time is UTC.
    /// </summary>
    [Serializable]
    public sealed class DocumentSignature
    {
        public int Id, EntryId, DocumentVersion;
        public string SignerSid, Comments, SignatureMethod, ImageMimeType;
        public DateTime TimestampUtc;
        public byte[] Image, Value;
        public readonly List<int> TargetIds = new List<int>();
    }

    /// <summary>A hold (freeze): its reason, when it is expected to end, and the entries it holds itself.</summary>
    [Serializable]
    public sealed class Hold
    {
        public int Id;
        public string Reason;
        public DateTime ExpectedEndDate;
        public readonly List<int> EntryIds = new List<int>();
    }

    // ---- records-management definitions and the record state of entries

    [Serializable]
    public sealed class RecordEvent
    {
        public int Id;
        public string Name, Description;
    }

    [Serializable]
    public sealed class Cycle
    {
        public int Id;
        public string Code, Description;
    }

    [Serializable]
    public sealed class RecordLocation
    {
        public int Id;
        public string Name;
    }

    [Serializable]
    public sealed class RetentionSchedule
    {
        public int Id;
        public string Name, Type, Location, AltEvent, AltSchedule;
        public int HoldMonths;
        public bool? KeepMetadata;
    }

    /// <summary>A cutoff instruction; the retention type and trigger action are the client library's numbers.</summary>
    [Serializable]
    public sealed class CutoffInstruction
    {
        public int Id;
        public string Name, Description;
        public int RetentionType, CalendarCycleId, Interval, TriggerAction, TriggerLocationId, TriggerLinkTypeId;
        public readonly List<int> EventIds = new List<int>();
    }

    [Serializable]
    public sealed class RecordState
    {
        public bool IsCutoff;
        public int DispositionScheduleId, CutoffCriterionId;
        public DateTime FilingDate;
        public readonly Dictionary<int, DateTime> EventDates = new Dictionary<int, DateTime>();
    }
}
