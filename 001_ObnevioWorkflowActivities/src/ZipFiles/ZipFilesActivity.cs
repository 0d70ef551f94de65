namespace Obnevio.Workflow.Activities.ZipFiles
{
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.Runtime;
    using Obnevio.Workflow.Activities.ZipFiles.Runtime;
    using Obnevio.Workflow.ComponentModel.IO;

    /// <summary>
    /// Represents a background task for zipping files.
    /// </summary>
    public class ZipFilesActivity : TaskActivityBase
    {
        internal const string OptionsPropertyName = "Options";

        /// <summary>
        /// Identifies the <see cref="Options"/> dependency property.
        /// </summary>
        public static DependencyProperty OptionsProperty;

        /// <summary>
        /// Initializes a new instance of the ZipFilesActivity class.
        /// </summary>
        public ZipFilesActivity()
        {
        }

        static ZipFilesActivity()
        {
            OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(ZipOptions), typeof(ZipFilesActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        /// <summary>
        /// Gets or sets the options for the zip operation.
        /// </summary>
        public ZipOptions Options
        {
            get
            {
                return (ZipOptions)this.GetValue(OptionsProperty);
            }

            set
            {
                this.SetValue(OptionsProperty, value);
            }
        }

        /// <summary>
        /// Executes the zip task.
        /// </summary>
        /// <param name="executionContext">An execution context.</param>
        /// <returns>A status indicating if either Executing or Closed.</returns>
        protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            IZipFilesService zipService = ActivityUtils.GetService<IZipFilesService>(executionContext);

            // A missing service or missing options both end the activity at once with a warning
            // rather than a fault, so the workflow goes on.
            if (zipService == null || this.Options == null)
            {
                this.TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, "IZipFilesService"));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }

            // The options are cloned, so resolving paths into the task options never changes the
            // activity's stored property value.
            ZipFilesTaskOptions options = this.CreateTaskOptions(executionContext, this.Options.Clone());

            ExecuteTaskResult result = zipService.Execute(this.CreateExecuteOptions(executionContext), options); 
            // The token is stored before the status check, because a queued task is matched back
            // to this activity later through it.
            this.TaskToken = result.TaskToken;

            //
            // Background.
            //
            if (result.Status == ExecuteTaskStatus.Queued)
            {
                // Executing keeps the activity open until the background service reports
                // completion.
                return ActivityExecutionStatus.Executing;
            }

            //
            // Directly Executed.
            //
            return this.ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
        }

        /// <summary>
        /// Creates the execute options.
        /// </summary>
        /// <returns>Execute options for the zip file operation.</returns>
        /// <param name="context">A context for this activity.</param>
        protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            ExecuteTaskOptions options = base.CreateExecuteOptions(context);
            // The server option can force all tasks to be queued, even ones the service could run
            // directly.
            options.NeverExecuteDirectly = (bool)ServerApplication.GetOptions().GetServerOption(Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.DisableActivitiesDirectExecution);

            return options;
        }

        /// <summary>
        /// Creates the zip task options.
        /// </summary>
        /// <param name="context">A context for this activity.</param>
        /// <param name="options">Zip options.</param>
        /// <returns>Zip task options.</returns>
        protected virtual ZipFilesTaskOptions CreateTaskOptions(ActivityExecutionContext context, ZipOptions options)
        {
            ZipFilesTaskOptions taskOptions = new ZipFilesTaskOptions();
            taskOptions.ZipFileName = options.ZipFileName;
            taskOptions.VolumeZip = options.VolumeZip;

            // Relative paths in the options are resolved against the activity before the task is
            // handed to the service.
            taskOptions.OutputPath = WFPath.CreateAbsolutePath(context.Activity, options.OutputPath);
            taskOptions.InputPath = WFPath.CreateAbsolutePath(context.Activity, options.InputPath);

            return taskOptions;
        }

        /// <summary>
        /// Gets the zip task service.
        /// </summary>
        /// <param name="context">A context for this activity.</param>
        /// <returns>The zip task service.</returns>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return ActivityUtils.GetService<IZipFilesService>(context);
        }
    }
}
