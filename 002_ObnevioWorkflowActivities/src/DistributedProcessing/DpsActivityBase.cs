/*
 * Runs a task on a distributed processing server. The activity gets an IDpsTaskService from the
 * execution context and builds task options through two abstract hooks that subclasses implement.
 * It then picks the server from DpsServerOptions and hands the task to the service.
 * CreateTaskOptions is called before the profile is set and EditTaskOptions after it, so edits can
 * see the profile. The returned token is kept in TaskToken, and the activity either stays
 * Executing while the service runs the task or finishes at once from the direct results.
 */
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.Activities.DistributedProcessing.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    // Represents an DPS-based activity.
    public abstract class DpsActivityBase : ProfileTaskGenericActivityBase
    {
        public const string DpsServerOptionsPropertyName = "DpsServerOptions";
        // Backing member variable for the DpsServerOptions property.
        public static DependencyProperty DpsServerOptionsProperty = DependencyProperty.Register(DpsServerOptionsPropertyName, typeof(DpsServerOptions), typeof(DpsActivityBase), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        // indicates whether use default Dps server or not 

        public DpsServerOptions DpsServerOptions
        {
            get
            {
                return (DpsServerOptions)GetValue(DpsServerOptionsProperty);
            }
            set
            {
                SetValue(DpsServerOptionsProperty, value);
            }
        }

        // Gets TaskService by querying ActivityExecutionContext
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return context.GetService<IDpsTaskService>();
        }

        // Implements Execute get called when this activity runs 
        protected sealed override ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
        {
            IDpsTaskService taskService = ActivityUtils.GetService<IDpsTaskService>(executionContext);
            // Without the service the task cannot run, so a warning is tracked, the activity
            // unsubscribes itself and closes at once instead of throwing.
            if (taskService == null)
            {
                TrackWarning(WER.NewInvalidOperationException(WFErr.ServiceMissing, "IDpsTaskService"));
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }

            // Get TaskServiceToken for task execution
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            IDpsTaskOptions taskOptions = this.CreateTaskOptions(executionContext);
            taskOptions.Profile = this.GetProfile(executionContext);
            this.EditTaskOptions(executionContext, taskOptions);

            // Stays empty when the default server is chosen; only a named choice replaces it, and
            // the same value feeds both ServerName and the server properties lookup.
            string dpsServerName = string.Empty;

            if (!this.DpsServerOptions.UseDefault)
            {
                // The named server is found in the attached reference collection by the stored
                // InternalID, and only its Name is carried forward.
                IAttachedPropertyCollection dpsCol = (IAttachedPropertyCollection)ActivityUtils.GetAttachedPropertyContainer(executionContext, DistributedProcessingServerReferenceCollection.DistributedProcessingServerReferenceCollectionProperty);
                DistributedProcessingServerReference dpsRef = (DistributedProcessingServerReference)dpsCol.GetProperty(this.DpsServerOptions.InternalID);
                dpsServerName = ((LinkedPropertyBase)dpsRef).Name;
            }
            taskOptions.ServerName = dpsServerName;
            DistributedProcessingServerProperties dpsProp = DistributedProcessingExtensions.LoadServerProperties(dpsServerName);
            taskOptions.SetDpsServer(dpsProp);

            ExecuteTaskOptions options = CreateExecuteOptions(executionContext);
            options.NeverExecuteDirectly = true;
            ExecuteTaskResult result = taskService.Execute(options, taskOptions);
            // Stored before the status check so the token is kept whether the task was queued or
            // ran directly.
            this.TaskToken = result.TaskToken;

            // Executing keeps the activity open until the task service reports back; any other
            // status goes to ProcessTaskDirectlyExecutedEvent with the direct results.
            if (result.Status == ExecuteTaskStatus.SentToTaskService)
            {
                return ActivityExecutionStatus.Executing;
            }

            return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
        }

        // Create a taskoptions before the subject activity's options updated 
        protected abstract IDpsTaskOptions CreateTaskOptions(ActivityExecutionContext context);

        // update the create to reflect the changes made by the subject activity options
        protected abstract void EditTaskOptions(ActivityExecutionContext context, IDpsTaskOptions taskOptions);
    }
}
