/*
 * Time units numbered 0 to 6; Seconds is 0, the default, and DateTime and TimeSpan carry no
 * display-name key.
 */
using System;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Escalation
{
    #region UnitsOfTime
    public enum UnitsOfTime
    {
        [SRDisplayName("Seconds")]
        Seconds,
        [SRDisplayName("Minutes")]
        Minutes,
        [SRDisplayName("Hours")]
        Hours,
        [SRDisplayName("Days")]
        Days,
        [SRDisplayName("Weeks")]
        Weeks,
        DateTime,
        TimeSpan
    }
    #endregion
}
