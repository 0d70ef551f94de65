using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Implementation of TaskRuntimeService for Obnevio tasks and obnevio TaskExecutor
    /// </summary>
    public sealed class ObnevioTaskService : TaskRuntimeServiceBase, IObnevioTaskService
    {
        /// <summary>
        /// Internal, so the task service is only created by executors in this assembly.
        /// </summary>
        internal ObnevioTaskService(ITaskRuntime runtime) : base(runtime) { }

        ///<summary>Name to refer to the type of task this service handles</summary>
        protected override string TaskType
        {
            // Identifies the kind of task this service handles.
            get { return "Obnevio"; }
        }

        /// <summary>
        /// Executes the Task
        /// </summary>
        /// <param name="executeOptions">options for executing this task</param>
        /// <param name="taskOptions">options for what the task actually does</param>
        public ExecuteTaskResult ExecuteTask(ExecuteTaskOptions executeOptions, IObnevioTaskOptions taskOptions)
        {
            // Passes execution on to the base class's Execute with both sets of options.
            return Execute(executeOptions, taskOptions);
        }
    }
}
