/*
 * Bit flags for extra behavior when creating an entry, each a separate bit so they combine, e.g.
 * 0x1 | 0x4 = 0x5; None carries Browsable(false) and so is hidden from property browsers.
 */
using System;
using System.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.CreateEntry
{
    #region AdvancedCreationOptions Enum
    [Flags]
    public enum AdvancedCreationOptions
    {
        [Browsable(false)]
        [SRDisplayName("AdvancedCreationOptions_None")]
        None = 0x0,

        [SRDisplayName("AdvancedCreationOptions_ReturnExistingEntry")]
        ReturnExistingEntry = 0x1,

        [SRDisplayName("AdvancedCreationOptions_PlaceUnderVersionControl")]
        PlaceUnderVersionControl = 0x2,

        [SRDisplayName("AdvancedCreationOptions_MakeStartingEntry")]
        MakeStartingEntry = 0x4,
    }
    #endregion
}
