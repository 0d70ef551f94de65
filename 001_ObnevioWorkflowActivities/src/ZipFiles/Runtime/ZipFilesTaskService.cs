/*
 * Task runtime service for zip tasks that reports the task type given at construction; everything
 * else comes from TaskRuntimeServiceBase.
 */
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.ZipFiles.Runtime
{
	internal class ZipFilesTaskService : TaskRuntimeServiceBase, IZipFilesService
	{
		private string taskType;

		public ZipFilesTaskService(ITaskRuntime runtime, string taskType)
			: base(runtime)
		{
			this.taskType = taskType;
		}
		protected override string TaskType
		{
			get { return taskType; }
		}
	}
}
