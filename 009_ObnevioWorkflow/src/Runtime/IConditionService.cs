using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The task service that evaluates the conditions of the condition activities.
    /// </summary>
    public interface IConditionService : ITaskServiceBase
    {
    }
}
