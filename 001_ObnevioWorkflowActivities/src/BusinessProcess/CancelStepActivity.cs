/*
 * Closes an existing business process step by sending a step task with phase 2 for the step named
 * by StepReference. It then closes the activity whatever the result. GetTaskOptions records a
 * warning and returns null when the reference is missing or its entity has no positive database
 * id.
 */
using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public class CancelStepActivity : EntityStepActivityBase
    {
        protected override EntityStepTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            BusinessProcessStepReference reference = this.StepReference;
            if (reference == null)
            {
                TrackWarning(WER.FormatTrackingMessage(WFErr.StepReferenceWasEmptyAndCouldNotBeClosed));
                return null;
            }

            
            // Replaces any earlier runtime data with fresh state for this run.
            EntityStepRuntimeData runtimeData = new EntityStepRuntimeData();
            this.RuntimeData = runtimeData;
            EntityStepTaskOptions options = new EntityStepTaskOptions();
            options.Phase = 2;
            options.Profile = this.GetProfile(context);
            Activity workflow = context.Activity.GetRootActivity();
            options.StepId = reference.StepId;
            options.DatabaseEntityId = reference.DatabaseId;
            options.EntityId = reference.EntityId;
            options.StartDate = reference.StartTime;

            // Runs after the reference values are copied, so the database id check below sees any
            // value it sets.
            SetEntityValues(options, context, workflow);

            if (options.DatabaseEntityId <= 0)
            {
                this.TrackWarning(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
                return null;
            }

            return options;
        }

        protected override void ProcessResults(System.Workflow.ComponentModel.ActivityExecutionContext executionContext, TaskResults context)
        {

            // Closes on every result, including failures, with no further step handling.
            this.CleanupAndCloseActivity(executionContext, context);
        }
    }
}
