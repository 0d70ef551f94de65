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
    /// Represents an activity that will update the instructions step in the Business Process.
    /// </summary>
    /// <seealso cref="Obnevio.Workflow.Activities.BusinessProcess.EntityStepActivityBase" />
    [Serializable]
    public class UpdateStepInstructionsActivity : EntityStepActivityBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateStepInstructionsActivity"/> class.
        /// </summary>
        public UpdateStepInstructionsActivity()
            : base()
        {

        }

        /// <summary>
        /// Gets or sets the options for updating the instructions.
        /// </summary>
        public UpdateStepInstructionsOptions Options
        {
            get { return (UpdateStepInstructionsOptions)OptionsBase; }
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
                TrackWarning(WER.FormatTrackingMessage(WER.StringId.NoSteps));
                return null;
            }
            
            UpdateStepInstructionsOptions options = Options;
            EntityStepRuntimeData runtimeData = new EntityStepRuntimeData();
            this.RuntimeData = runtimeData;

            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            EntityStepTaskOptions task = new EntityStepTaskOptions();
            task.Phase = EntityStepTaskOptions.Phase_UpdatingInstructions;
            task.Profile = GetProfile(context);

            Activity outerMostActivity = ActivityUtils.GetRootActivity(context.Activity);

            task.StepId = stepReference.StepId;
            task.DatabaseEntityId = stepReference.DatabaseId;
            task.EntityId = stepReference.EntityId;
            task.StartDate = stepReference.StartTime;
            SetEntityValues(task, context, outerMostActivity);

            // Tokens are resolved before the text is trimmed, so the 3700-character limit applies
            // to the final text.
            task.Instructions = tokenService.ResolveTokens(context.Activity, options.Instructions);
            task.Instructions = CommonWorkflowSR.TrimStringToLength(task.Instructions, 3700);
            
            // store instructions in token
            tokenService.SetTokenValue(Resources.ResourceManager, context.Activity, "InstructionsToken", task.Instructions);

            //Need to verify Business process is enabled
            if (task.DatabaseEntityId <= 0)
            {
                TrackWarning(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
                return null;
            }

            //get the step activity this update is for
            Activity target = null;

            // Always true at this point because a null reference returned earlier.
            if (stepReference != null)
            {
                target = outerMostActivity.GetActivityByName(stepReference.QualifiedName, false);
                // Without a check on the target, the step's own instructions token is updated only
                // when the step can be found by its qualified name.
                if (target != null)
                {
                    // Update the current instructions token as well
                    tokenService.SetTokenValue(Resources.ResourceManager, target, "InstructionsToken", task.Instructions);
                }
            }

            return task;
        }

        /// <summary>
        /// Processes the results.
        /// </summary>
        /// <param name="executionContext">The activity execution context.</param>
        /// <param name="context">The task results.</param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults context)
        {
            // There is nothing to write back to the step after the update, so the activity just
            // cleans up and closes.
            CleanupAndCloseActivity(executionContext, context);
        }
    }
}
