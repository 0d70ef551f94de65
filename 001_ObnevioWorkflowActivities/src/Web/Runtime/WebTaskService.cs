/*
 * Task runtime service for web tasks that reports the task type given at construction;
 * WebTaskExecutor adds one to each workflow runtime.
 */
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.Web.Runtime
{
    internal class WebTaskService : TaskRuntimeServiceBase, IWebTaskService
    {
        private string taskType;

        public WebTaskService(ITaskRuntime runtime, string taskType)
            : base(runtime)
        {
            this.taskType = taskType;
        }

        protected override string TaskType
        {
            get { return this.taskType; }
        }
    }
}
