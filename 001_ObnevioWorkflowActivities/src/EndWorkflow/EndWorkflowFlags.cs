/*
 * Byte-sized flags for ending a workflow; Default, 0, sets no bit.
 */
using System;

namespace Obnevio.Workflow.Activities.EndWorkflow
{
    [Flags]
    public enum EndWorkflowFlags : byte
    {
        Default             = 0,
        CompleteWorkflow    = 0x01,
        RunOnSelf           = 0x02,
        RunOnParent         = 0x04
    }
}
