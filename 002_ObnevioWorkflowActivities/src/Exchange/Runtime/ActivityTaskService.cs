/*
 * Provides a task runtime service whose task type comes from its constructor argument instead of
 * being fixed in code, behind an interface that adds no members of its own.
 */
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.Exchange.Runtime
{
    #region "Interfaces"

    interface IExchangeActivityTaskService : ITaskServiceBase
    {

    }

    #endregion

    class ExchangeActivityTaskService : TaskRuntimeServiceBase, IExchangeActivityTaskService
    {
        private string taskType;

        public ExchangeActivityTaskService(ITaskRuntime runtime, string taskType)
            : base(runtime)
        {
            this.taskType = taskType;
        }

        /// <summary>
        /// Returns the constructor's value unchanged, so null or empty input passes straight to the
        /// base.
        /// </summary>
        protected override string TaskType
        {
            get { return taskType; }
        }
    }
}
