/*
 * Bit flags selecting which metadata parts are copied and how, each a separate power of two; the
 * declared default is None, and FieldData | Tags gives 0x3.
 */
using System;
using System.ComponentModel;
using System.Workflow.Activities;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.CopyMetadata
{
    #region CopyMetadataCopyOptions Enum
    [Flags]
    [DefaultValue(CopyMetadataCopyOptions.None)]
    public enum CopyMetadataCopyOptions
    {
        None = 0,
        FieldData = 0x1,
        Tags = 0x2,
        Template = 0x4,
        ReplaceMultivalueFieldData = 0x8,
        DoNotCopySecurityTags = 0x10,
        DoNotCopyBlankFields = 0x20
    }
    #endregion
}
