/*
 * Kind of subscriber condition, given to ISubscriberConditionService.Create when a condition is
 * made.
 */
namespace Obnevio.Workflow.Runtime
{
    public enum SubscriberConditionType
    {
        Normal = 0,
        DirectFolderCondition = 1,
    }
}
