/*
 * Move options; AutoRename is 1, None 0, with no Flags attribute.
 */
namespace Obnevio.Workflow.Activities.MoveEntry
{
    public enum MoveEntryOptionFlags
    {
        None = 0,
        AutoRename = 1,
    }
}
