/*
 * Email task service for the task runtime: it passes the runtime to its base class and reports the
 * task type string it was constructed with as its TaskType.
 */
namespace Obnevio.Workflow.Activities.Email.Runtime
{
    internal class EmailTaskService : Obnevio.Workflow.Runtime.Systems.Tasks.TaskRuntimeServiceBase, IEmailService, ITaskServiceBase
    {
        private string taskType;

        public EmailTaskService(Obnevio.Workflow.Runtime.Systems.Tasks.ITaskRuntime runtime, string taskType)
            : base(runtime)
        {
            this.taskType = taskType;
        }

        protected override string TaskType
        {
            get
            {
                return this.taskType;
            }
        }
    }
}
