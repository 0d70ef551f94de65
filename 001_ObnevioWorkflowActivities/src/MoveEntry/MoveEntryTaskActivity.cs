/*
 * Runtime activity that moves or copies the subject entry, or creates a shortcut to it.
 * GetTaskOptions packs the current entry, a clone of the options with the destination path
 * token-resolved, and the connection profile into MoveEntryTaskOptions for the task module.
 * ProcessResults reads back the first MoveEntryTaskResult and exposes the output entry and
 * destination folder as dependency properties. It also sets a created-folder token, tracks copied
 * or shortcut entries, and records new shortcuts on the root activity so the rest of the workflow
 * can find them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Workflow.ComponentModel;

using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    /// <summary>
    /// <title>Move, Copy, or Create Shortcut Entry ActionMoveEntry</title>
    /// <description>
    /// Moves or copies the subject entry, or creates a shortcut to it, in the destination path within the
    /// repository. Depending on the options the subject can be the current entry or indirect locations such
    /// as the parent folder (with multiple levels of indirection also supported).
    /// </description>
    /// </summary>
    public sealed class MoveEntryTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        internal const string OutputEntryPropertyName = "OutputEntry";
        internal const string ParentFolderPropertyName = "ParentFolder";
        /// <summary>
        /// Registered as dependency properties so the values are stored per activity instance
        /// through GetValue and SetValue.
        /// </summary>
        private static DependencyProperty OutputEntryProperty = DependencyProperty.Register(OutputEntryPropertyName, typeof(EntryInformation82), typeof(MoveEntryTaskActivity));
        private static DependencyProperty ParentFolderProperty = DependencyProperty.Register(ParentFolderPropertyName, typeof(EntryInformation82), typeof(MoveEntryTaskActivity));
        /// <summary>
        /// Gets the move, copy, or create shortcut in Repository options.
        /// </summary>
        public MoveEntryOptions Options
        {
            // The options live in the base class's OptionsBase, so a value of another type stored
            // there makes this getter throw on the cast.
            get { return (MoveEntryOptions)base.OptionsBase; }
            set { base.OptionsBase = value; }
        }

        /// <summary>
        /// Gets or sets the output entry information.
        /// </summary>
        public EntryInformation82 OutputEntry
        {
            get { return (EntryInformation82)base.GetValue(OutputEntryProperty); }
            set { base.SetValue(OutputEntryProperty, value); }
        }

        /// <summary>
        /// Gets or sets the parent folder information.
        /// </summary>
        public EntryInformation82 ParentFolder
        {
            get { return (EntryInformation82)base.GetValue(ParentFolderProperty); }
            set { base.SetValue(ParentFolderProperty, value); }
        }

        /// <summary>
        /// Gets the <see cref="MoveEntryTaskOptions"/> object.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            MoveEntryTaskOptions taskOptions = new MoveEntryTaskOptions();

            // Fetch the entry and profile
            EntryInformation82 entry = GetEntryInformation(context);
            taskOptions.Entry = ConvertEntryInformationToTaskEntry(entry);
            // Cloned because the destination path is overwritten with its resolved text below;
            // without the clone, the activity's configured path with its tokens would be lost
            // after the first run.
            taskOptions.Options = this.Options.Clone();
            taskOptions.Profile = GetProfile(context);
            // This runs after Profile is assigned because it reads the repository from the
            // profile.
            ActivityUtils.VerifyEntry(entry, taskOptions.Profile.Profile.Repository, context);

            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            // When no execution context is supplied, the activity itself is used as the token
            // context.
            Activity currentActivity = context != null ? context.Activity : this;
            taskOptions.Options.Destination.Path = tokenService.ResolveTokens(currentActivity, taskOptions.Options.Destination.Path);

            return taskOptions;
        }

        /// <summary>
        /// Process results attained by executing the task.
        /// </summary>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // Only results flagged SuccessWithResults are processed; anything else leaves
            // OutputEntry and ParentFolder unchanged.
            if (results.SuccessWithResults)
            {
                // ResultObjects is cast to List<object>, and the break at the end of the branch
                // means only the first MoveEntryTaskResult found is used.
                foreach (object obj2 in (List<object>)results.ResultObjects)
                {
                    if (obj2 is MoveEntryTaskResult)
                    {
                        MoveEntryTaskResult result = (MoveEntryTaskResult)obj2;
                        // The warning is raised only when a destination folder was actually
                        // created and the path's validation mode is CreateAndReport.
                        if (result.CreatedNew && (this.Options.Destination.ValidateFolderStructure == EntryPathValidation.CreateAndReport))
                        {
                            base.TrackWarning(WorkflowErrors.FailedToValidateFolderStructure_CreatedFolder);
                        }

                        ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
                        if (tokenService != null)
                        {
                            // The created-folder token is set on every successful run, true or
                            // false, whenever a token service is present.
                            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "EntryPath_CreatedFolder", result.CreatedNew);
                        }

                        EntryInformation82 outputEntry = ConvertTaskEntryToEntryInformation(result.OutputEntry);
                        OutputEntry = outputEntry;
                        ParentFolder = ConvertTaskEntryToEntryInformation(result.ParentEntry);

                        // A move keeps the same entry, so only Copy and CreateShortcut, which
                        // produce a new entry, report it through TrackEntry.
                        if (this.Options.Action != MoveEntryAction.Move)
                        {
                            this.TrackEntry(outputEntry);
                        }

                        if (this.Options.Action == MoveEntryAction.CreateShortcut)
                        {
                            Activity rootActivity = ActivityUtils.GetRootActivity(this);
                            Guid subscription = ActivityUtils.GetFirstSubscription(this);
                            // Without a root activity the loop ends here, so OutputEntry and
                            // ParentFolder are already set but no shortcut is recorded.
                            if (rootActivity == null)
                            {
                                break;
                            }
                            // The collection is created on first use and stored on the root
                            // activity, so later shortcut activities in the same workflow add to
                            // the same instance.
                            EntryShortcutCollection entryShortcutCollection = (EntryShortcutCollection)rootActivity.GetValue(EntryShortcutCollection.EntryShortcutCollectionProperty);
                            if (entryShortcutCollection == null)
                            {
                                entryShortcutCollection = new EntryShortcutCollection();
                                rootActivity.SetValue(EntryShortcutCollection.EntryShortcutCollectionProperty, entryShortcutCollection);
                            }

                            // Each shortcut is recorded by its new entry id under the subscription
                            // taken from this activity.
                            entryShortcutCollection.AddShortcut(subscription, new EntryShortcut(outputEntry.Id));
                        }

                        break;
                    }
                }
            }
        }
    }
}
