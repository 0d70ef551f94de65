/*
 * Task runtime service for JSON activity tasks. The task type string is supplied at construction
 * rather than fixed, and the base class reads it through TaskType, so the same class can serve any
 * task type it is given.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.Json.Runtime
{
    class JsonActivityTaskService : Workflow.Runtime.Systems.Tasks.TaskRuntimeServiceBase, IJsonActivityTaskService
    {
        string taskType;
        public JsonActivityTaskService(ITaskRuntime runtime, string taskType) :  base(runtime)
        {
            this.taskType=taskType;
        }

        protected override string TaskType
        {
            get { return taskType; }
        }
    }
}
