/*
 * Combinable message flags whose declared default is EmptyContextCriteria rather than None; None
 * is hidden from property browsers, and 3 selects both messages.
 */
using System;

namespace Obnevio.Workflow.Activities.Sequence
{
    [Flags]
    [System.ComponentModel.DefaultValue(SimpleSynchronizationSequenceMessages.EmptyContextCriteria)]
    public enum SimpleSynchronizationSequenceMessages
    {
        [System.ComponentModel.Browsable(false)]
        None = 0,
        [SRDisplayName("SimpleSynchronizationSequenceMessages_EmptyContextCriteria")]
        EmptyContextCriteria = 1,
        [SRDisplayName("SimpleSynchronizationSequenceMessages_LockTimedOut")]
        LockTimedOut = 2
    }

}
