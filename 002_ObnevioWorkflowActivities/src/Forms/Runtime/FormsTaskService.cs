/*
 * Runs forms tasks through the task runtime service base, which receives the runtime; TaskType
 * reports the task type string given at construction.
 */
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    internal class FormsTaskService : TaskRuntimeServiceBase, IFormsTaskService, ITaskServiceBase
    {
        private string taskType;

        public FormsTaskService(ITaskRuntime runtime, string taskType) : base(runtime)
        {
            this.taskType = taskType;
        }

        protected override string TaskType
        {
            get { return this.taskType; }
        }
    }
}
