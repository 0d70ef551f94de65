/*
 * Timer event option bits; WeekendAware | NoRetries is 0x3, and None sets none.
 */
using Obnevio.Workflow;
using System;
 
namespace Obnevio.Workflow.Activities.Escalation
{
    #region TimerEventOptionsFlags enum
    [Serializable]
    [Flags]
    public enum TimerEventOptionsFlags
    {
        None = 0x0,
        WeekendAware = 0x1,
        NoRetries = 0x2,
        UnlimitedRetries = 0x4,
    }
    #endregion
}
