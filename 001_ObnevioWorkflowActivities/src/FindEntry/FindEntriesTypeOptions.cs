/*
 * Bit flags for which entry types a search returns; four of them are shown in property browsers,
 * while None, Shortcuts, DocumentsFolders and All are hidden.
 */
using System;
using System.ComponentModel;
using System.Workflow.ComponentModel.Design;
using Obnevio.Project;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.FindEntry
{
    [Flags]
    [DefaultValue(None)]
    public enum FindEntriesTypeOptions
    {
        [Browsable(false)]
        None                    = 0x0000,

        [SRDisplayName("FindEntries_ReturnDoc")]
        Documents              = 0x0001,

        [SRDisplayName("FindEntries_ReturnFolders")]
        Folders                = 0x0002,

        [Browsable(false)]
        Shortcuts               = 0x0004,

        [Browsable(false)]
        DocumentsFolders        = 0x0008,

        [SRDisplayName("FindEntries_ReturnDocShortcuts")]
        DocumentsShortcuts      = 0x0010,

        [SRDisplayName("FindEntries_ReturnFolderShortcuts")]
        FoldersShortcuts        = 0x0020,

        /// <summary>
        /// All is 0x3f, the OR of all six bits 0x1 through 0x20, so adding a new type bit means
        /// widening All as well.
        /// </summary>
        [Browsable(false)]
        All                     = 0x003f,


    }
}
