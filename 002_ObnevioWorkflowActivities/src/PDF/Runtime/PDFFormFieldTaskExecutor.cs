using System;
using System.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.PDF.Runtime
{
    //Executor for the PDFFormField processor. This handles the interaction between 
    //PDFFormField.Runtime and the WFSAPDFFormField process. This latter process can either
    //be on the same process (normal) or a separate process - set by the server options.
    public class PDFFormFieldTaskExecutor : CallActivityProcessorTaskExecutor
    {
        /// <summary>
        /// Whether or not to run the task in the process in which the worklow engine runs. 
        /// This is set by the server options.
        /// </summary>
        protected bool RunInProcess
        {
            // The option is cast straight to bool, so a missing or non-boolean server value throws
            // here rather than falling back. High throughput set means work goes out of process;
            // anything else keeps it in the engine.
            get
            {
                // If SA Performance is not set to high then default to process manager.
                return !(bool)Obnevio.Workflow.ServerApplication.GetOptions().GetServerOption(Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.SAPerformanceHighThroughput);
            }
        }

        /// <summary>
        /// Returns the name of the service endpoint that the engine should connect to by default
        /// when running processing tasks with a separate process.
        /// </summary>
        protected override ExternalProcessorProcess Process
        {
            get
            {
                // Used only when the task is handed to a separate process; the in-process path
                // never contacts this service.
                return ExternalProcessorProcess.PDFFields;
            }
        }

        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            // Registers the service as soon as the runtime is added, so tasks do not depend on the
            // missing-service fallback below.
            runtime.AddService(new PDFFormFieldTaskService(this.Runtime, TaskType));
            base.NotifyWorkflowRuntimeAdded(runtime);
        }

        // Create a PDFFormFieldTaskService if it is being asked for.
        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            // IsAssignableFrom also accepts derived interfaces or types, so any request for an
            // IPDFFormFieldService type gets this one service.
            if (typeof(IPDFFormFieldService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new PDFFormFieldTaskService(this.Runtime, TaskType));
                return true;
            }
            // Returning false lets other handlers try to supply the missing service.
            return false;
        }

        //This method is called by DoCall after the options are serialized - 
        //Use this time to do any final processing of the options such as sending files.
        protected override void ProcessOptions(ITaskOptionsSerialize options, CallExternalProcessTaskExecutor.FileContext context)
        {
            //Modify the file paths in the options to Windows paths.
            if (options is PDFFormFieldTaskOptions)
            {
                // The destination is rewritten in place, so the options object now holds a Windows
                // path and running this twice converts an already converted path.
                PDFFormFieldTaskOptions pffOptions = options as PDFFormFieldTaskOptions;
                Obnevio.Workflow.ComponentModel.IO.WFFileInfo rfi = new Obnevio.Workflow.ComponentModel.IO.WFFileInfo(pffOptions.TargetPDFDestination);
                using (Obnevio.Workflow.ComponentModel.IO.WindowsFileRef wfr = rfi.GetWindowsFileReference())
                {
                    // The Windows path is read inside the using block; the reference is disposed
                    // as soon as the block ends.
                    pffOptions.TargetPDFDestination = wfr.WindowsPath;
                }
            }
            else if (options is PDFMetadataTaskOptions)
            {
                // Only the two option types are handled; any other options pass straight to the
                // base class unchanged.
                PDFMetadataTaskOptions pfmTaskOptions = (PDFMetadataTaskOptions)options;
                Obnevio.Workflow.ComponentModel.IO.WFDirectoryInfo directory = new Obnevio.Workflow.ComponentModel.IO.WFDirectoryInfo(pfmTaskOptions.FileDirectory);
                using (Obnevio.Workflow.ComponentModel.IO.WindowsFileRef wfr = directory.GetWindowsFileReference())
                {
                    pfmTaskOptions.FileDirectory = wfr.WindowsPath;
                }

                //the input document is used in the case where we used to Get Metadata and Render the PDF as an image.
                Obnevio.Workflow.ComponentModel.IO.WFFileInfo inputFile = new Obnevio.Workflow.ComponentModel.IO.WFFileInfo(pfmTaskOptions.InputDocument.WorkflowPath);
                using (Obnevio.Workflow.ComponentModel.IO.WindowsFileRef wfr = inputFile.GetWindowsFileReference())
                {
                    pfmTaskOptions.InputDocument.WorkflowPath = wfr.WindowsPath;
                    // Marking the file as in memory happens after its path is converted, and only
                    // for metadata options.
                    pfmTaskOptions.InputDocument.SetFlag(WorkflowFileFlags.InMemoryFile, true);
                }
            }
            
            
            // The base call runs after the paths are rewritten, so it sees Windows paths.
            base.ProcessOptions(options, context);
        }

        /// <summary>
        /// Executes the specified task options.
        /// </summary>
        /// <param name="options">The options for the task to execute.</param>
        /// <param name="status">The status of the task engine.</param>
        /// <exception cref="T:System.OperationCanceledException">The operation was canceled.</exception>
        protected override ITaskResult Execute(ITaskOptionsSerialize options, TaskExecutorContext status)
        {
            // We have two choices for how we handle preparing and executing the PDF field task. Either we
            // do it in process or we leave it up to the process manager and make a blocking call.
            if (RunInProcess)
            {
                // Create our task result object so we may set errors if there are any.
                TaskResult result = new TaskResult();

                // Grab the options to pass into an instance of the in-process executor.
                try
                {
                    // The executor is built before the files are prepared, from the same options
                    // object that ProcessOptions then rewrites in place.
                    InProcessPDFExecutor executor = CreateExecutor(options);

                    // I copied the ProcessOptions part out of CallActivityProcessorTaskExecutor since I needed to break it
                    // apart from the send files calls. This is the only runtime that uses the flow this way so it seemed
                    // more efficient to put the code here rather than split up the other sections.
                    CallExternalProcessTaskExecutor.FileContext context = new CallExternalProcessTaskExecutor.FileContext();
                    // Task files must be initialised before ProcessOptions, which reads the paths
                    // they produce.
                    this.InitializeTaskFiles(status, options, context);
                    this.ProcessOptions(options, context);

                    // Execute runs only after the options hold Windows paths.
                    executor.Execute();

                    // A successful run yields a null result value; callers cannot tell success
                    // apart by that value alone.
                    result.SetResult(null);
                }
                catch (Exception ex)
                {
                    // Any failure, cancellation included, is stored on the result instead of being
                    // thrown, so the caller must check CriticalError.
                    result.CriticalError = ex;
                }
                return result;
            }

            // Otherwise use the default implementation.
            return base.Execute(options, status);
        }

        /// <summary>
        /// Create the correct instance of an InProcessPDFExecutor for whatever options we will be executing.
        /// </summary>
        /// <param name="options">The options that will be executed within the task</param>
        private static InProcessPDFExecutor CreateExecutor(ITaskOptionsSerialize options)
        {
            if (options is PDFFormFieldTaskOptions)
            {
                PDFFormFieldTaskOptions pdfOptions = (PDFFormFieldTaskOptions)options;
                return new InProcessPDFExecutor(pdfOptions);
            }

            // Anything that is not form field options is cast to metadata options, so an unrelated
            // type throws InvalidCastException here.
            return new InProcessPDFExecutor((PDFMetadataTaskOptions)options);
        }
    }
}
