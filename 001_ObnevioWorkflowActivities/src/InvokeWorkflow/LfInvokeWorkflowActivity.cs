/*
 * Deprecated activity that invokes a published workflow, optionally after re-reading its starting
 * entry. GetTaskOptions decides whether a find-entry task by id is needed; when it is not, it sets
 * the ExecuteDirectly flag and returns null. Once base execution reports Closed, Execute clears
 * that flag and calls ProcessResults itself with empty results. ProcessResults takes the refreshed
 * entry when the task succeeded, then hands off to the obsolete InvokeWorkflowModule.Invoke with
 * the root workflow and this activity's name.
 */
using System;
using System.Workflow.ComponentModel;
 
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Activities.FindEntry.Runtime;
using System.Runtime.CompilerServices;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    #region Attached activity for backwards-compatability (deprecated)

    /// <summary>
    /// [Deprecated]
    /// Represents an activity that starts a published workflow on a workflow server.
    /// </summary>
    [Obsolete]
    public class LfInvokeWorkflowActivity : SingleEntryTaskObnevioActivityBase
    {
        public LfInvokeWorkflowActivity()
        {
        }

        public InvokeWorkflowOptions Options
        {
            get
            {
                return (InvokeWorkflowOptions)OptionsBase;
            }
            set
            {
                OptionsBase = value;
            }            
        }

        /// <summary>
        /// Rejects only null options.
        /// </summary>
        protected override bool OnBeforeExecuteTask(IObnevioTaskOptions options)
        {
            //validation
            if (options == null)
                return false;

            return true;
        }

        /// <summary>
        /// Per-activity flag stored as a dependency property; it is set in GetTaskOptions and
        /// removed on the next Closed execution.
        /// </summary>
        static DependencyProperty ExecuteDirectlyProperty = System.Workflow.ComponentModel.DependencyProperty.Register("ExecuteDirectly", typeof(bool), typeof(LfInvokeWorkflowActivity));
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            var returnValue = base.Execute(executionContext);

            if (returnValue == ActivityExecutionStatus.Closed)
            {
                this.Unsubscribe(executionContext, this);

                var executeDirectly = GetValue(ExecuteDirectlyProperty);
                // Checked for null first because the property is absent unless GetTaskOptions set
                // it.
                if (executeDirectly != null && (Boolean)executeDirectly)
                {
                    RemoveProperty(ExecuteDirectlyProperty);

                    var results = new TaskResults();
                    this.ProcessResults(executionContext, results);
                }
            }
            return returnValue;
        }

        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            //get entry
            var entry = GetEntryInformation(context, false);

            // Verification is the default: when Options is null or the refresh option matches no
            // case, skipEntryVerification stays false.
            bool skipEntryVerification = false;

            if (Options != null)
            {
                switch (Options.EntryRefreshOptions)
                {
                    case EntryRefreshOption.RefreshEntryAlways:
                        skipEntryVerification = false;
                        break;
                    case EntryRefreshOption.DoNotRefreshEntry:
                        skipEntryVerification = true;
                        break;
                    case EntryRefreshOption.UseServerDefault:
                        // The server's skip-entry-verification option decides; the cast expects a
                        // bool.
                        skipEntryVerification = (Boolean)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.AdvancedSkipEntryVerification);
                        break;
                    default:
                        break;
                }
            }

            // Example: an entry with id 15 and RefreshEntryAlways yields a find-by-id task with
            // Value "15" and shortcuts not followed.
            if ((entry != null) && !skipEntryVerification)
            {
                var taskOptions = new Obnevio.Workflow.Activities.FindEntry.Runtime.FindEntryTaskOptions();
                taskOptions.FindById = true;
                taskOptions.Value = entry.Id.ToString();
                taskOptions.ResolveShortcuts = false;
                taskOptions.Profile = GetProfile(context);

                // Without a profile no lookup is set up, and the invoke uses the entry as it is.
                if (taskOptions.Profile.Profile == null)
                {
                    SetValue(ExecuteDirectlyProperty, true);
                    return null;
                }

                return taskOptions;
            }
            else
            {
                SetValue(ExecuteDirectlyProperty, true);
                return null;
            }

        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // Task failures are not raised as critical errors, and the invoke still runs with the
            // entry as it was before the lookup.
            results.ThrowCriticalError = false;

            var entry = GetEntryInformation(executionContext, false);

            if (results.SuccessWithResults && (entry != null))
            {
                // Replaces the entry with the one found by the find-entry task and records it with
                // TrackEntry.
                var result = results.GetFirstResult<FindEntryTaskResult>();
                entry = result.OutputEntry.ToEntryInformation();
                TrackEntry(entry);
            }

            //get root Sequential Workflow
            var rootWorkflow = ActivityUtils.GetRootActivity(this);

            var module = new InvokeWorkflowModule();

            var connectionService = executionContext.GetService<IWorkflowConnectionService>();
            // Without a workflow connection service no connection can be opened, so an error is
            // thrown before the invoke.
            if (connectionService == null)
                throw WER.NewInvalidOperationException(WFErr.FailedToFindService, new object[] { typeof(IWorkflowConnectionService).Name });

            // Uses the obsolete Invoke overload, which starts the workflow immediately and uses
            // this activity's Name as the activity name.
            module.Invoke(this.Options, entry, rootWorkflow as SequentialWorkflow, this.WorkflowInstanceId, this.Name, connectionService);

            base.ProcessResults(executionContext, results);
        }
    }
    #endregion
}
