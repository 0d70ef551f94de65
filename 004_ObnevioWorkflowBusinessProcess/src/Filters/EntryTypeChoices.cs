/*
 * Bit flags for entry kinds, one bit each from Document (1) to Element (256), so kinds combine;
 * for example, Document | Folder is 3.
 */
namespace Obnevio.Workflow.BusinessProcess.Filters
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("567AE340-5843-4CB1-90E8-7147E94CAB5F")]
    [Flags]
    public enum EntryTypeChoices
    {
        None = 0,
        Document = 1 << 0,
        Folder = 1 << 1,
        Shortcut = 1 << 2,
        DocumentShortcut = 1 << 3,
        FolderShortcut = 1 << 4,
        Series = 1 << 5,
        Unknown = 1 << 6,
        Remote = 1 << 7,
        Element = 1 << 8,
    }
}
