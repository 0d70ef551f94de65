/*
 * Flags for file iteration; only IncludeSubFolders, 1, is defined beyond None.
 */
using Obnevio.Workflow;
using System;

namespace Obnevio.Workflow.Activities.ForEach
{
    #region ForEachFileFlags Enum
    [Flags]
    public enum ForEachFileFlags
    {
        None = 0,
        IncludeSubFolders = 1,
    }
    #endregion
}
