/*
 * Roles an entry can have in a wait condition, with fixed values 0 to 2.
 */
namespace Obnevio.Workflow.Runtime
{
    public enum WaitConditionEntryType
    {
        Primary = 0,
        Referenced = 1,
        Parent = 2
    }
}
