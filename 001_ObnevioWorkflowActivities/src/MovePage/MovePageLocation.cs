/*
 * Where moved pages go: Prepend 0, Append 1, Insert 2.
 */
namespace Obnevio.Workflow.Activities.MovePage
{
    #region MovePageLocation
    public enum MovePageLocation
    {
        Prepend,
        Append,
        Insert
    }
    #endregion
}
