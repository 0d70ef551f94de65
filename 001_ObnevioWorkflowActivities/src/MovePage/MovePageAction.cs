/*
 * Byte-sized page action, Move 0 or Copy 1, each with display and description keys; Move is the
 * declared default and a custom converter handles conversion.
 */
using System.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.MovePage
{
    #region MovePageAction
    [DefaultValue(MovePageAction.Move)]
    [TypeConverter(typeof(MovePageTypeConverter))]
    public enum MovePageAction : byte
    {
        [SRDisplayName("MovePageAction_Move")]
        [SRDescription("MovePageAction_Move_Desc")]
        Move = 0,
        [SRDisplayName("MovePageAction_Copy")]
        [SRDescription("MovePageAction_Copy_Desc")]
        Copy = 1
    }
    #endregion
}
