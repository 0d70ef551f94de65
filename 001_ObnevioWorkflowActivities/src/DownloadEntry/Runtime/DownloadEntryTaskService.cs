using System;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.DownloadEntry.Runtime
{
    internal class DownloadEntryTaskService : TaskRuntimeServiceBase, IDownloadEntryService, ITaskServiceBase
    {
        /// <summary>
        /// Set once by the constructor and returned unchanged by TaskType.
        /// </summary>
        String taskType;
        /// <summary>
        /// Constructor for a DownloadEntryTaskService
        /// </summary>
        /// <param name="runtime">
        /// An interface for runtimes that provide task service interfaces.
        /// </param>
        /// <param name="taskType">
        /// The type of the ActivityTask.
        /// </param>
        public DownloadEntryTaskService(ITaskRuntime runtime, String taskType) : base(runtime)
        {
            // Stored so the base class can learn which task type this service belongs to.
            this.taskType = taskType;
        }

        /// <summary>
        /// A property that returns the type of the task being serviced.
        /// </summary>
        protected override String TaskType
        {
            get { return this.taskType; }
        }
    }
}
