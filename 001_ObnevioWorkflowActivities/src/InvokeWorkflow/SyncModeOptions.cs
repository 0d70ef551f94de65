/*
 * Invocation sync modes, each with a display-name key; Asynchronous is 0 and also the declared
 * default.
 */
using Obnevio.Workflow;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    #region SyncModeOptions enum
    [DefaultValue(SyncModeOptions.Asynchronous)]
    public enum SyncModeOptions
    {
        [SRDisplayName("SyncModeOptions_Asynchronous")]
        Asynchronous,
        [SRDisplayName("SyncModeOptions_Synchronous")]
        Synchronous
    }
    #endregion
}
