/*
 * Runs zip tasks through the external processor. It registers the zip task service with the
 * workflow runtime, either when the runtime is added or when an IZipFilesService is requested but
 * missing. Before each task it makes sure the input and output directories exist, and it swaps the
 * input path for its Windows path.
 */
using System;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.ZipFiles.Runtime
{
	public class ZipFilesTaskExecutor : CallActivityProcessorTaskExecutor
	{
		protected override ExternalProcessorProcess Process
		{
			get 
			{ 
				return ExternalProcessorProcess.ZipFiles; 
			}
		}

		public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
		{
			runtime.AddService(new ZipFilesTaskService(base.Runtime, TaskType));
		}

		public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
		{
			// True when the requested type is IZipFilesService or a type assignable to it; any
			// other type returns false without registering anything.
			if (typeof(IZipFilesService).IsAssignableFrom(taskServiceType))
			{
				runtime.AddService(new ZipFilesTaskService(base.Runtime, TaskType));
				return true;
			}
			return false;
		}

	    /// <summary>
	    /// A null or empty path throws. Otherwise a missing directory is created, and Refresh
	    /// re-reads its state so the final Exists check sees the result of Create.
	    /// </summary>
	    internal static WFDirectoryInfo CreateWorkflowDirectory(string pathToCreate)
        {
	        WFDirectoryInfo retVal = null;
            if (!string.IsNullOrEmpty(pathToCreate))
            {
                retVal = new WFDirectoryInfo(pathToCreate);
            }

	        if (retVal != null)
            {
                if (!retVal.Exists)
                {
                    retVal.Create();
                }
                retVal.Refresh();
            }

	        if (retVal == null || (!retVal.Exists))
            {
                throw new Exception("The source directory doesn't exist.");
            }

	        return retVal;
	    }

		/// <summary>
		/// Create and add input and output files associated with the task.
		/// </summary>
		protected override void InitializeTaskFiles(TaskExecutorContext status, ITaskOptionsSerialize options, FileContext context)
		{
			ZipFilesTaskOptions zipfilesOptions = (ZipFilesTaskOptions)options;
	        CreateWorkflowDirectory(zipfilesOptions.InputPath);
            WFDirectoryInfo outputFolder = CreateWorkflowDirectory(zipfilesOptions.OutputPath);  

            base.InitializeTaskFiles(status, options, context);

            WFDirectoryInfo inputDir = new WFDirectoryInfo(zipfilesOptions.InputPath);

            using (var inputDirRef = inputDir.GetWindowsFileReference())
            {
                // This runs after the base call, so the base sees the original workflow path; the
                // options object is then changed in place.
                zipfilesOptions.InputPath = inputDirRef.WindowsPath;
            }
		}
	}
}
