/*
 * Workflow activity that deletes links: at run time it builds a DeleteLinkTaskOptions from its
 * DeleteLinkActivityOptions. It copies the names and flags, resolves the connection profile, and
 * turns the current entry and the configured targets into entry lists checked against the
 * profile's repository.
 */
using System.Collections.Generic;
using System.Workflow.ComponentModel;


using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Activities.CreateLink.Runtime;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.CreateLink
{
    /// <summary>
    /// Activity that deletes links between an entry and one or more target entries.  
    /// </summary>
    public class DeleteLinkTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        #region Constructor

        public DeleteLinkTaskActivity() : base () {}

        #endregion

        #region Public Propeties

        /// <summary>
        /// Holds the information for the Activity that is necessary to accomplish it's goal
        /// </summary>
        public DeleteLinkActivityOptions Options
        {
            get
            {
                // The stored options are cast on each access, so OptionsBase must hold a
                // DeleteLinkActivityOptions.
                return (DeleteLinkActivityOptions)this.OptionsBase;
            }
            set
            {
                this.OptionsBase = value;
            }
        }

        #endregion

        protected override IObnevioTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            DeleteLinkTaskOptions options = new DeleteLinkTaskOptions();

            DeleteLinkActivityOptions baseOption = Options;

            options.SourceName = baseOption.SourceName;
            options.TargetName = baseOption.TargetName;
            // The activity's WarnIfExists value feeds the task's WarnIfDoesntExist property.
            options.WarnIfDoesntExist = baseOption.WarnIfExists;
            options.AllEntries = baseOption.AllEntries;
            options.DeleteReverseAlso = baseOption.DeleteReverseAlso;
            options.RemoveAll = baseOption.RemoveAll;

            // The profile is set before the entries are resolved, because both the repository
            // check and ProcessTargets use it.
            options.Profile = GetProfile(context);
            EntryInformationCollection sources = new EntryInformationCollection();
            List<WorkflowFileData> sourceFiles = new List<WorkflowFileData>();
            EntryInformation82 ei = GetEntryInformation(context);
            string profileRepositoryName = options.Profile.Profile.Repository;
            // With no current entry the source list stays empty. Otherwise the entry is verified
            // against the profile's repository before it is added.
            if (ei != null)
            {
                ActivityUtils.VerifyEntry(ei, profileRepositoryName, context);
                sources.Add(ei);
            }

            options.Sources = sources;
            options.SourceEntryFiles = sourceFiles;

            EntryInformationCollection targets = new EntryInformationCollection();
            List<WorkflowFileData> targetFiles = new List<WorkflowFileData>();
            // ProcessTargets fills both the target entry list and the target file list passed to
            // it.
            MultipleEntryTargetUtils.ProcessTargets(baseOption.Targets, context, targets, targetFiles, options.Profile);
            options.Targets = targets;
            options.TargetEntryFiles = targetFiles;

            return options;
        }

    }
}
