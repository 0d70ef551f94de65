/*
 * Turns the designer-side link settings into the task options that run at workflow time. It copies
 * the relationship names and flags, attaches the connection profile, resolves at most one source
 * entry, and collects the target entries together with their file data.
 */
using System.Collections.Generic;
using Obnevio.Workflow.Activities.CreateLink.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.CreateLink
{
    public class CreateLinkTaskActivity:SingleEntryTaskObnevioActivityBase
    {
        public CreateLinkTaskActivity()
        {
        }

        public CreateLinkActivityOptions Options
        {
            // This cast throws InvalidCastException if OptionsBase holds any other options type.
            get { return (CreateLinkActivityOptions)this.OptionsBase; }
            set { this.OptionsBase = value; }
        }
        protected override IObnevioTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            CreateLinkTaskOptions taskOptions = new CreateLinkTaskOptions();
            CreateLinkActivityOptions options = this.Options;
            taskOptions.SourceName = options.SourceName;
            taskOptions.TargetName = options.TargetName;
            taskOptions.LinkIsReversed = options.LinkIsReversed;
            taskOptions.WarnIfExists = options.WarnIfExists;
            taskOptions.Profile = GetProfile(context);
            EntryInformationCollection sources = new EntryInformationCollection();
            List<WorkflowFileData> sourceFiles = new List<WorkflowFileData>();
            // The source entry is checked against the profile's repository before it is added. If
            // it is null, the Sources collection stays empty.
            EntryInformation82 source = this.GetEntryInformation(context);
            string repository=taskOptions.Profile.Profile.Repository;
            if(source != null)
            {
                ActivityUtils.VerifyEntry(source, repository, context);
                sources.Add(source);
            }
            taskOptions.Sources = sources;
            taskOptions.SourceEntryFiles = sourceFiles;

            EntryInformationCollection targets = new EntryInformationCollection();
            List<WorkflowFileData> targetFiles = new List<WorkflowFileData>();
            // ProcessTargets fills the targets and targetFiles collections passed to it, using the
            // same profile as the source.
            MultipleEntryTargetUtils.ProcessTargets(options.Targets, context, targets, targetFiles, taskOptions.Profile);
            taskOptions.Targets = targets;
            taskOptions.TargetEntryFiles = targetFiles;

            return taskOptions;
        }
    }
}
