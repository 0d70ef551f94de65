/*
 * Flags for which search outcomes get logged; both bits set is 0x03, and None, 0x00, is hidden
 * from browsers.
 */
using System;
using System.ComponentModel;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.FindEntry
{
    #region FindEntryMesaagesToLog
    [Flags]
    public enum FindEntryMessagesToLog
    {
        [SRDisplayName("FindEntryMessagesToLog_LogEntryNotFound")]
        LogEntryNotFound = 0x01,
        [SRDisplayName("FindEntryMessagesToLog_LogFoundEntry")]
        LogFoundEntry = 0x02,
        [Browsable(false)]
        None = 0x00
    }
    #endregion
}
