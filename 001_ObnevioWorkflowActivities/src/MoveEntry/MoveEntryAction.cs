/*
 * Byte-sized action for moving an entry: Move 0, Copy 1, CreateShortcut 2, each with a display
 * name and description key; Move is the declared default and a custom converter handles
 * conversion.
 */
using System.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    [DefaultValue(MoveEntryAction.Move)]
    [TypeConverter(typeof(MoveEntryActionTypeConverter))]
    public enum MoveEntryAction : byte
    {
        [SRDisplayName("MoveEntryAction_Move")]
        [SRDescription("MoveEntryAction_Move")]
        Move = 0,
        [SRDisplayName("MoveEntryAction_Copy")]
        [SRDescription("MoveEntryAction_Copy")]
        Copy = 1,
        [SRDisplayName("MoveEntryAction_CreateShortcut")]
        [SRDescription("MoveEntryAction_CreateShortcut")]
        CreateShortcut = 2,
    }
}
