using System;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// The root activity of a published workflow: runs its activities in order and keeps what
    /// the instance was started with (parameters, initiator, starting entry, the workflow's name,
    /// version and starting rule) and the workflow's user-defined parameters.
    /// </summary>
    public class SequentialWorkflow : SequenceActivity, IWorkflowUserParameters, IConditionBindResolver
    {
        /// <summary>The root's entry, where the activities look for the starting entry.</summary>
        public static readonly DependencyProperty StartingEntryProperty = EntryInformation82.EntryInformationProperty;

        public static readonly DependencyProperty UserDefinedParametersProperty =
            DependencyProperty.Register("UserDefinedParameters", typeof(WorkflowUserParameters), typeof(SequentialWorkflow));

        public WorkflowUserParameters UserDefinedParameters
        {
            get { return (WorkflowUserParameters)this.GetValue(UserDefinedParametersProperty); }
            set { this.SetValue(UserDefinedParametersProperty, value); }
        }

        public WorkflowParameters WorkflowParameters
        {
            get { return (WorkflowParameters)this.GetValue(WorkflowParameters.WorkflowParametersProperty); }
            set { this.SetValue(WorkflowParameters.WorkflowParametersProperty, value); }
        }

        public Initiator Initiator
        {
            get { return (Initiator)this.GetValue(Initiator.InitiatorProperty); }
            set { this.SetValue(Initiator.InitiatorProperty, value); }
        }

        public EntryInformation82 StartingEntry
        {
            get { return (EntryInformation82)this.GetValue(StartingEntryProperty); }
            set { this.SetValue(StartingEntryProperty, value); }
        }

        /// <summary>The cookies the workflow's web requests share: where a new web request step's cookie binding points (WorkflowCookies of the root).</summary>
        public Web.CookieJar WorkflowCookies
        {
            get { return (Web.CookieJar)this.GetValue(Web.CookieJar.WorkflowCookiesProperty); }
            set { this.SetValue(Web.CookieJar.WorkflowCookiesProperty, value); }
        }

        /// <summary>The invoking instance of an invoked workflow, and how it is told of this one's end (a synchronous invoke's queue).</summary>
        public WorkflowInvokerInformation InvokerInformation
        {
            get { return (WorkflowInvokerInformation)this.GetValue(WorkflowInvokerInformation.InvokerInformationProperty); }
            set { this.SetValue(WorkflowInvokerInformation.InvokerInformationProperty, value); }
        }

        public InstanceCallbackInformation InstanceCallback
        {
            get { return (InstanceCallbackInformation)this.GetValue(InstanceCallbackInformation.InstanceCallbackProperty); }
            set { this.SetValue(InstanceCallbackInformation.InstanceCallbackProperty, value); }
        }

        public string WorkflowName { get; set; }

        public int WorkflowVersion { get; set; }

        public string RuleName { get; set; }

        /// <summary>What the server knows of the instance, kept where the activities read it; its workflow id is this workflow's.</summary>
        public ObnevioWorkflowInformation WorkflowInformation
        {
            get { return (ObnevioWorkflowInformation)this.GetValue(ObnevioWorkflowInformation.WorkflowInformationProperty); }
            set
            {
                value.WorkflowId = this.GetWorkflowId();
                this.SetValue(ObnevioWorkflowInformation.WorkflowInformationProperty, value);
            }
        }

        /// <summary>
        /// Tracks what the instance was started with ("{10}": its rule, user and version), the
        /// tracking's root row, and the entry it started on ("{12}").
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (this.WorkflowInformation != null)
                this.TrackData("{10}", this.WorkflowInformation);
            if (this.StartingEntry != null)
                this.TrackData("{12}", this.StartingEntry);
            return base.Execute(executionContext);
        }

        /// <summary>
        /// Makes the entry the starting entry of the workflow whose activity runs in the context
        /// (of the root given, when one is); gives the starting entry it replaces.
        /// </summary>
        public static EntryInformation82 UpdateStartingEntry(ActivityExecutionContext executionContext, EntryInformation82 entry, ITokenService tokenService, Activity rootActivity)
        {
            Activity root = rootActivity ?? ActivityUtils.GetRootActivity(executionContext.Activity);
            EntryInformation82 previous = (EntryInformation82)root.GetValue(StartingEntryProperty);
            root.SetValue(StartingEntryProperty, entry);
            return previous;
        }
    }
}
