using System;
using System.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Represents an activity that will update the due date on a step in the Business Process.
    /// </summary>
    /// <seealso cref="Obnevio.Workflow.Activities.BusinessProcess.EntityStepActivityBase" />
    [Serializable]
    public class UpdateStepDueDateActivity : EntityStepActivityBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateStepDueDateActivity"/> class.
        /// </summary>
        public UpdateStepDueDateActivity()
            : base()
        {

        }

        /// <summary>
        /// Gets or sets the options for updating the due date.
        /// </summary>
        public UpdateStepDueDateOptions Options
        {
            get { return (UpdateStepDueDateOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        /// <summary>
        /// Gets the task options.
        /// </summary>
        /// <param name="context">The activity execution context.</param>
        /// <returns>Returns the task options.</returns>
        protected override EntityStepTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            BusinessProcessStepReference stepReference = StepReference;
            if (stepReference == null)
            {
                // Without a step reference the task is not built; returning null stops the update.
                TrackWarning(WER.FormatTrackingMessage(WER.StringId.NoSteps));
                return null;
            }

            UpdateStepDueDateOptions options = Options;
            EntityStepRuntimeData runtimeData = new EntityStepRuntimeData();
            // Runtime data is set before the checks below, so an early return still leaves a
            // fresh, empty record on the activity.
            this.RuntimeData = runtimeData;

            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            EntityStepTaskOptions task = new EntityStepTaskOptions();
            task.Phase = EntityStepTaskOptions.Phase_UpdatingDueDate;
            task.Profile = GetProfile(context);

            Activity outerMostActivity = ActivityUtils.GetRootActivity(context.Activity);

            task.StepId = stepReference.StepId;
            task.DatabaseEntityId = stepReference.DatabaseId;
            task.EntityId = stepReference.EntityId;
            task.StartDate = stepReference.StartTime;
            SetEntityValues(task, context, outerMostActivity);

            //Need to verify Business process is enabled
            if (task.DatabaseEntityId <= 0)
            {
                TrackWarning(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
                return null;
            }

            //get the runtime data from the step this msg is for
            Activity target = outerMostActivity.GetActivityByName(stepReference.QualifiedName, false);
            // GetActivityByName is called with false, and its result is used without a null check.
            EntityStepRuntimeData targetData = target.GetValue(EntityStepActivity.RuntimeDataProperty) as EntityStepRuntimeData;
            if (targetData != null)
            {
                runtimeData.DueDate = targetData.DueDate;
            }

            // A false result means the due date could not be resolved, so no task is sent.
            if (!ResolveTokensInDueDate(task, options.DueDate, tokenService, context, runtimeData))
            {
                return null;
            }

            // Stores the resolved due date so that ProcessResults applies the same value that was
            // sent to the server.
            runtimeData.DueDate = task.DueDate;

            return task;
        }

        /// <summary>
        /// Processes the results.
        /// </summary>
        /// <param name="executionContext">The activity execution context.</param>
        /// <param name="context">The task results.</param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults context)
        {
            EntityStepRuntimeData runtimeData = RuntimeData;

            // The due date is written back to the step only after a successful run with results;
            // the activity is closed in every case.
            if (context.SuccessWithResults)
            {
                ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
                EntityStepTaskResults results = context.GetFirstResult<EntityStepTaskResults>();

                if (runtimeData != null)
                {
                    Activity rootActivity = ActivityUtils.GetRootActivity(executionContext.Activity);
                    BusinessProcessStepReference stepReference = this.StepReference;
                    SetDueDateOnStep(executionContext, tokenService, runtimeData.DueDate, rootActivity, stepReference);                   
                }
            }

            CleanupAndCloseActivity(executionContext, context);
        }
    }
}
