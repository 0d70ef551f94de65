using System;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The repository events that start workflows (a starting rule's trigger) or that waiting
    /// conditions react to. The names the subscriber's statistics count under (Create,
    /// EntryCreated, ...) stand for the same events as the rule triggers.
    /// </summary>
    [Flags]
    [Serializable]
    public enum CreationTriggers
    {
        None = 0,
        AddEntry = 0x1,
        Create = AddEntry,
        EntryCreated = AddEntry,
        ProcessCompleted = 0x2,
        EditCheckIn = ProcessCompleted,
        MetadataChanged = ProcessCompleted,
        MoveEntry = 0x4,
        Move = MoveEntry,
        EntryMoved = MoveEntry,
        CopyEntry = 0x8,
        Copy = CopyEntry,
        EntryCopied = CopyEntry,
        DeleteEntry = 0x10,
        Delete = DeleteEntry,
        EntryDeleted = DeleteEntry,
        MetadataOverridden = 0x20,
        SoftCheckinEntry = 0x40,
        Restore = 0x80,
        EntryRestored = Restore,
        AnnotationCreated = 0x100,
        DocumentSigned = 0x200,
        DocumentCheckedIn = 0x400,
        DocumentModified = 0x800,
        DocumentDeleted = 0x1000,
        DocumentAnnotationModified = 0x2000,
        DocumentTagApplied = 0x4000,
    }
}
