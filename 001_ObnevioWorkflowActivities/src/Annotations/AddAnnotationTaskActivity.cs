/*
 * Builds the run-time options for adding an annotation to one entry, then stores the resulting
 * annotation on the activity. GetTaskOptions takes the entry id and profile from the execution
 * context and verifies the entry. It then copies type, placement and properties from a clone of
 * Options and resolves tokens in them. ProcessResults reads the first typed result, but only when
 * the task succeeded with results, and assigns its annotation to the Annotation property.
 */
using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Annotations.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Annotations
{
    /// <summary>
    /// Convenience class for the run-time task activity.
    /// </summary>
    public sealed class AddAnnotationTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// The name of the Annotation property.
        /// </summary>
        public static string AnnotationPropertyName = "Annotation";

        /// <summary>
        /// Define the dependency property.
        /// </summary>
        private static DependencyProperty AnnotationProperty =
            DependencyProperty.Register(AnnotationPropertyName, typeof(AnnotationInformation), typeof(AddAnnotationTaskActivity));

        /// <summary>
        /// The annotation options.
        /// </summary>
        public AnnotationOptions Options
        {
            // Options is a typed view of OptionsBase, so the getter casts whatever object the base
            // class holds.
            get { return (AnnotationOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        /// <summary>
        /// The added annotation.
        /// </summary>
        public AnnotationInformation Annotation
        {
            // The value lives in the dependency property registered above, so it is read and
            // written through GetValue and SetValue rather than a backing field.
            get { return (AnnotationInformation)(base.GetValue(AddAnnotationTaskActivity.AnnotationProperty)); }
            set { base.SetValue(AddAnnotationTaskActivity.AnnotationProperty, value); }
        }

        /// <summary>
        /// Creates the task environment object model class.
        /// <see cref="Obnevio.Workflow.Activities.Annotations.Runtime.AddAnnotationTaskOptions"/>
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            AddAnnotationTaskOptions taskOptions = new AddAnnotationTaskOptions();
            EntryInformation82 entryInformation = GetEntryInformation(context);
            taskOptions.EntryId = entryInformation.Id;
            // The profile must be set before VerifyEntry, which reads its repository.
            taskOptions.Profile = GetProfile(context);

            // if the session/entry is no longer valid, update using error message
            ActivityUtils.VerifyEntry(entryInformation, taskOptions.Profile.Profile.Repository, context);

            // Clone deep-copies placement and properties, so the token resolution below rewrites
            // the copy and leaves the configured Options unchanged for later runs.
            AnnotationOptions options = Options.Clone();
            taskOptions.Placement = options.Placement;
            taskOptions.AnnotationType = options.Type;
            taskOptions.Properties = options.Properties;

            // resolve tokens
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            // Text and Name are resolved only when the properties hold those keys, while the page
            // range and points are always resolved.
            if (taskOptions.Properties.ContainsKey(Obnevio.Workflow.Activities.Annotations.AnnotationProperty.Text))
            {
                taskOptions.Properties.Text = tokenService.ResolveTokens(context.Activity, taskOptions.Properties.Text);
            }
            if (taskOptions.Properties.ContainsKey(Obnevio.Workflow.Activities.Annotations.AnnotationProperty.Name))
            {
                taskOptions.Properties.Name = tokenService.ResolveTokens(context.Activity, taskOptions.Properties.Name);
            }
            taskOptions.Placement.PageRange = tokenService.ResolveTokens(context.Activity, taskOptions.Placement.PageRange);
            // Coordinates are stored as strings, so each point's X and Y can hold tokens that
            // resolve per run.
            foreach (AnnotationPoint customPoint in taskOptions.Placement.CustomPoints)
            {
                customPoint.X = tokenService.ResolveTokens(context.Activity, customPoint.X);
                customPoint.Y = tokenService.ResolveTokens(context.Activity, customPoint.Y);
            }

            return taskOptions;
        }

        /// <summary>
        /// Process the task results.
        /// </summary>
        /// <param name="executionContext">
        /// The execution context.
        /// </param>
        /// <param name="results">
        /// The task results.
        /// </param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // get results
            if (results.SuccessWithResults)
            {
                // When no AddAnnotationTaskResults is found, the result is null and Annotation
                // keeps its previous value.
                AddAnnotationTaskResults taskResults = results.GetFirstResult<AddAnnotationTaskResults>();
                if (taskResults != null)
                {
                    Annotation = taskResults.AnnotationInformation;
                }
            }
        }
    }
}
