using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime.Scripting
{
    /// <summary>The service the script activity submits its script tasks to.</summary>
    public interface IScriptService : ITaskServiceBase
    {
    }
}
