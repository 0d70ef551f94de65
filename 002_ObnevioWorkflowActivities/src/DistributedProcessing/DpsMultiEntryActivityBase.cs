/*
 * Turns the activity's entry targets, at run time, into the entry list and entry files of a
 * distributed-processing task. EditTaskOptions receives the task options and fills two fresh
 * collections through MultipleEntryTargetUtils.ProcessTargets using the options' profile. It then
 * stores them together with the sub-folder setting.
 */
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.DistributedProcessing.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    /// <summary>
    /// A distributed-processing activity over several entries: its targets (entries, collections,
    /// listings or the starting entry, as published into its entry slots) become the task's entries
    /// and entry files.
    /// </summary>
    public abstract class DpsMultiEntryActivityBase : DpsActivityBase
    {
        public const string DpsMultiEntryOptionsPropertyName = "DpsMultiEntryOptions";

        public static DependencyProperty DpsMultiEntryOptionsProperty = DependencyProperty.Register(DpsMultiEntryOptionsPropertyName, typeof(DpsMultiEntryActivityOptions), typeof(DpsMultiEntryActivityBase), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        /// <summary>
        /// This wraps the registered dependency property, so the value lives in the activity's
        /// dependency storage.
        /// </summary>
        public DpsMultiEntryActivityOptions DpsMultiEntryOptions
        {
            get { return (DpsMultiEntryActivityOptions)GetValue(DpsMultiEntryOptionsProperty); }
            set { SetValue(DpsMultiEntryOptionsProperty, value); }
        }

        protected override void EditTaskOptions(ActivityExecutionContext context, IDpsTaskOptions taskOptions)
        {
            // The cast throws InvalidCastException unless the task options built for the derived
            // activity implement IDpsMultiEntryTaskOptions.
            IDpsMultiEntryTaskOptions options = (IDpsMultiEntryTaskOptions)taskOptions;
            EntryInformationCollection targets = new EntryInformationCollection();
            List<WorkflowFileData> targetFiles = new List<WorkflowFileData>();
            // Profile is read here, so it must already be set on the options. Targets are resolved
            // afresh on each run from the execution context.
            MultipleEntryTargetUtils.ProcessTargets(this.DpsMultiEntryOptions.Targets, context, targets, targetFiles, options.Profile);
            options.Targets = targets;
            options.TargetEntryFiles = targetFiles;
            options.IncludeEntriesInSubFolders = this.DpsMultiEntryOptions.IncludeEntriesInSubFolders;
        }
    }
}
