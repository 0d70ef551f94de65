/*
 * Bit flags controlling what an entry export includes or leaves out; each member other than None
 * is its own power of two from 0x1 to 0x4000, so options combine with bitwise OR and are tested
 * with AND, and each of those carries a display-name key for the designer.
 */
using Obnevio.Workflow;
using System;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.Briefcases
{
    #region EntryExportOptions Enum
    /// <summary>
    /// The declared default turns on RecurseSubfolders and RedactFiles, 0x20 | 0x10 = 0x30, leaving
    /// every Exclude and Include flag off.
    /// </summary>
    [Flags]
    [DefaultValue(EntryExportOptions.RecurseSubfolders | EntryExportOptions.RedactFiles)]
    public enum EntryExportOptions
    {
        /// <summary>
        /// None is 0, no flag set; HasFlag(None) is true for every value, so test for it with ==
        /// None instead.
        /// </summary>
        None = 0x0,

        [SRDisplayName("EntryExportOption_ExcludeImages")]
        ExcludeImages = 0x1,

        [SRDisplayName("EntryExportOption_ExcludeText")]
        ExcludeText = 0x2,

        [SRDisplayName("EntryExportOption_ExcludeEDocs")]
        ExcludeEdoc = 0x4,

        [SRDisplayName("EntryExportOption_ExcludeAnnotations")]
        ExcludeAnnotations = 0x8,

        [SRDisplayName("EntryExportOption_UseTempRedactions")]
        RedactFiles = 0x10,

        [SRDisplayName("EntryExportOption_IgnoreSubfolders")]
        RecurseSubfolders = 0x20,

        [SRDisplayName("EntryExportOption_PreserveFolderTree")]
        IncludeFolderTree = 0x40,

        [SRDisplayName("EntryExportOption_ExcludeShortcuts")]
        ExcludeShortcuts = 0x80,

        [SRDisplayName("EntryExportOption_ExcludeThumbnails")]
        ExcludeThumbnails = 0x100,

        [SRDisplayName("EntryExportOption_ExcludeUserNames")]
        ExcludeUserNames = 0x200,

        [SRDisplayName("EntryExportOption_IncludeAuditData")]
        IncludeAuditData = 0x400,

        [SRDisplayName("EntryExportOption_IncludeSignatures")]
        IncludeSignatures = 0x800,

        [SRDisplayName("EntryExportOption_IncludeRMData")]
        IncludeRMData = 0x1000,

        [SRDisplayName("EntryExportOption_ExcludeDocuments")]
        ExcludeDocuments = 0x2000,

        [SRDisplayName("EntryExportOption_IncludeVersionHistory")]
        IncludeVersionHistory = 0x4000,
    }
    #endregion
}
