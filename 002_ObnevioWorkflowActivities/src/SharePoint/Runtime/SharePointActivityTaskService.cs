/*
 * Task runtime service for SharePoint activities; it hands the runtime to its base class and
 * reports the constructor's task type string as its TaskType.
 */
using Obnevio.Workflow.Activities.SharePoint.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Common;

namespace Obnevio.Workflow.Activities.SharePoint.Runtime
{
	internal class SharePointActivityTaskService: TaskRuntimeServiceBase, ISharePointActivityTaskService
	{
		private string taskType;
		public SharePointActivityTaskService(ITaskRuntime runtime, string taskType)
			: base(runtime)
		{
			this.taskType = taskType;
		}

		/// <summary>
		/// Returns the value stored by the constructor, since nothing else assigns the private
		/// field.
		/// </summary>
		protected override string TaskType
		{
			get { return taskType; }
		}
	}
}
