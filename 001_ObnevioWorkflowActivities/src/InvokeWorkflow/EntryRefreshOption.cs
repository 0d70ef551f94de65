using Obnevio.Workflow;
using System;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    #region EntryRefreshOption enum
    /// <summary>
    /// Specifies when entry should be refreshed before and after the invoke mechanism run.
    /// The default values are synchronized with the server defaults.
    /// </summary>
    [Serializable]
    public enum EntryRefreshOption
    {
        /// <summary>
        /// Uses server default.
        /// </summary>
        [SRDisplayName("EntryRefreshOption_UseServerDefault")]
        UseServerDefault = 0,

        /// <summary>
        /// Specifies to always refresh the entry before and after run.
        /// </summary>
        [SRDisplayName("EntryRefreshOption_RefreshEntryAlways")]
        RefreshEntryAlways = 1,

        /// <summary>
        /// Specifies that the entry should not be refreshed. Use this if entry may have been
        /// changed externally and need to not be overwritten.
        /// </summary>
        [SRDisplayName("EntryRefreshOption_DoNotRefreshEntry")]
        DoNotRefreshEntry = 2
    }
    #endregion
}
