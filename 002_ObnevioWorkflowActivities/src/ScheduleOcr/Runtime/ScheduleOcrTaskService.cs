namespace Obnevio.Workflow.Activities.ScheduleOcr.Runtime
{
    using Obnevio.Serialization;
    using Obnevio.Workflow.Activities.DistributedProcessing;
    using Obnevio.Workflow.Activities.DistributedProcessing.Runtime;
    using Obnevio.Workflow.Runtime;
    using Obnevio.Workflow.Runtime.Systems.Tasks;

	/// <summary>
	/// Service responsible for running the task.
	/// </summary>
	internal class ScheduleOcrTaskService : TaskRuntimeServiceBase, IDpsTaskService
	{
		/// <summary>
		/// Kept so TaskType returns the executor's task type that was passed in.
		/// </summary>
		private string taskType;

		/// <summary>
		/// Creates a new instance of <see cref="ScheduleOcrTaskService"/>.
		/// </summary>
		/// <param name="runtime">Runtime that created the task.</param>
		/// <param name="taskType">Task type to which the service belongs.</param>
		public ScheduleOcrTaskService(ITaskRuntime runtime, string taskType)
			: base(runtime)
		{
			// One instance is built by NotifyWorkflowRuntimeAdded and another by
			// HandleMissingTaskService, both with the same task type.
			this.taskType = taskType;
		}

		/// <summary>
		/// Gets the unique name that identifies the task.
		/// </summary>
		protected override string TaskType
		{
			get { return this.taskType; }
		}
	}
}
