/*
 * Byte-sized choice of which entry a move, copy or shortcut acts on: Entry 0, Parent 1,
 * IndirectParent 2; Entry uses common display strings, the others resource keys.
 */
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    /// <summary>
    /// What direction the move/copy/shortcut action should be performed
    /// </summary>
    public enum MoveActionSubject : byte
    {
        [CommonWorkflowDisplayName("Entry")]
        [CommonWorkflowDescription("Entry")]
        Entry = 0,
        [SRDisplayName("MoveActionSubject_Parent")]
        [SRDescription("MoveActionSubject_Parent")]
        Parent = 1,
        [SRDisplayName("MoveActionSubject_IndirectParent")]
        [SRDescription("MoveActionSubject_IndirectParent")]
        IndirectParent = 2
    }
}
