/*
 * Task runtime service for data tasks. IDataService marks it so that the executor can recognize
 * requests for it, and its task type is fixed by whoever constructs it.
 */
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Data.Runtime
{
    public interface IDataService : ITaskServiceBase
    {
    }

    public class DataTaskService : TaskRuntimeServiceBase, IDataService
    {
        private string taskType;
        public DataTaskService(ITaskRuntime runtime, string taskType)
            :
            base(runtime)
        {
            this.taskType = taskType;
        }

        protected override string TaskType
        {
            get { return taskType; }
        }
    }
}
