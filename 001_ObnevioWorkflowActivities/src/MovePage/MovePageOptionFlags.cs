/*
 * Page move flags; None sets no bit, and MoveEDoc | DeleteEmptyDocs is 0x03.
 */
using System;

namespace Obnevio.Workflow.Activities.MovePage
{
    #region MovePageOptionFlags
    [Flags]
    public enum MovePageOptionFlags
    {
        None = 0x00,
        MoveEDoc = 0x01,
        DeleteEmptyDocs = 0x02
    }
    #endregion
}
