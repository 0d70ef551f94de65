/*
 * Builds the options that the assign-template task module runs with, then turns the module's
 * results back into workflow tokens and warnings. GetTaskOptions reads the activity's entry and
 * clones the configured options. It resolves tokens in each field value and in the template name,
 * attaches the connection profile, and checks the entry against the profile's repository.
 * AssignTemplateTaskModule later executes those options. ProcessResults reads the
 * AssignFieldDataTaskResult it produces, publishes the template ID and name as tokens, and reports
 * each field value that could not be saved.
 */
namespace Obnevio.Workflow.Activities.AssignTemplate
{
    using Obnevio.Connection;
    using Obnevio.Connection.Lfso;
    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///Assign Template/Field Values
    /// </summary>
    public sealed class AssignTemplateTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// Activity Options
        /// </summary>
        public AssignTemplateOptions Options
        {
            get
            {
                // The cast assumes OptionsBase holds an AssignTemplateOptions; any other type
                // throws InvalidCastException here.
                return (AssignTemplateOptions)this.OptionsBase;
            }
            set
            {
                this.OptionsBase = value;
            }
        }

        /// <summary>
        /// Get the task options to be passed in to the module by the base class.
        /// </summary>
        /// <param name="context">Activity execution context.</param>
        /// <returns>The task options.</returns>
        protected override IObnevioTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            var activityForTokenResolution = context != null ? context.Activity : this;

            var taskOptions = new AssignTemplateTaskOptions();

            Obnevio.Workflow.ComponentModel.EntryInformation82 activityEntry = this.GetEntryInformation(context);
            taskOptions.Entry = this.ConvertEntryInformationToTaskEntry(activityEntry);
            // The resolution steps below write their results through taskOptions.Options, the
            // clone, rather than through this.Options.
            taskOptions.Options = this.Options.Clone();

            //Resolve Field Activity Data//
            var fieldResolveOptions = new ResolveTokenOptions(null, context.Activity, false, ResolveTokenMethod.MetadataIndexing);
            // One ResolveTokenOptions instance, using metadata-indexing resolution, is reused for
            // every value, and only its Text changes per piece. The parent token is registered
            // first so that it keeps its text instead of being replaced with a blank.
            this.SetParentToken(fieldResolveOptions, context);

            foreach (Obnevio.Workflow.ComponentModel.AssignFieldActivityData item in taskOptions.Options.FieldData)
            {
                List<object> resultValues = new List<object>();
                string[] originalData = item.Data;
                // Each stored string is resolved on its own and its results are appended to one
                // shared list, so a piece whose tokens yield several values may add several
                // entries.
                for (int i = 0; i < originalData.Length; i++)
                {
                    string dataPiece = originalData[i];
                    // Blob values skip token resolution and pass through verbatim, because
                    // FieldsHelper later decodes Blob strings as Base64.
                    if (item.FieldType != Obnevio.ComponentModel.FieldType.Blob)
                    {
                        fieldResolveOptions.Text = dataPiece;
                        ResolveTokenResults results = tokenService.ResolveTokens(fieldResolveOptions);
                        results.AddResultValuesToList(resultValues, true);
                    }
                    else
                    {
                        resultValues.Add(dataPiece);
                    }
                }

                // Every resolved object is turned back into a string with Convert.ToString because
                // Data is a string array; FieldsHelper converts them to typed values again when
                // saving.
                List<string> resolvedData = new List<string>();
                foreach (object o in resultValues)
                {
                    resolvedData.Add(Convert.ToString(o));
                }

                item.Data = resolvedData.ToArray();
            }

            //Resolve Template Name//
            var options = new ResolveTokenOptions(taskOptions.Options.Template.TemplateName, context.Activity, false, ResolveTokenMethod.MetadataNames);
            // The template name uses metadata-name resolution and its own options, without the
            // parent-token exclusion, and the result text replaces the name on the cloned options.
            var results1 = tokenService.ResolveTokens(options);
            taskOptions.Options.Template.TemplateName = results1.ResultText;

            // Setup profile
            taskOptions.Profile = this.GetProfile(context);

            // verify entry
            ActivityUtils.VerifyEntry(activityEntry, taskOptions.Profile.Profile.Repository, context);

            return taskOptions;
        }

        /// <summary>
        /// Set up a few options for the resolve token call.
        /// </summary>
        private void SetParentToken(ResolveTokenOptions options, System.Workflow.ComponentModel.ActivityExecutionContext executionContext)
        {
            // Adds the ParentToken resource string for each culture that ActivityUtils yields, so
            // the token is kept in whichever language it was written. Any failure is only traced,
            // and resolution then goes ahead without these exclusions.
            try
            {
                foreach (var cultureInfo in ActivityUtils.GetEachCultureInfo(executionContext, true))
                {
                    options.TokensToNotReplaceWithBlank.Add(Resources.ResourceManager.GetString("ParentToken", cultureInfo));
                }
            }
            catch (Exception e)
            {
                WfLog.Trace(e);
            }
        }

        /// <summary>
        /// Process the results on the activity, setting tokens and tracking warnings.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="results">The values from task execution.</param>
        protected override void ProcessResults(System.Workflow.ComponentModel.ActivityExecutionContext executionContext, TaskResults results)
        {
            // Nothing is done unless the task reported success with results. ResultObjects is then
            // treated as a List<object>, and entries of any other type are skipped by the as-cast.
            if (results.SuccessWithResults)
            {
                foreach (object resultObject in (List<object>)results.ResultObjects)
                {
                    AssignFieldDataTaskResult result = resultObject as AssignFieldDataTaskResult;

                    if (result != null)
                    {
                        // set tokens
                        ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

                        if (tokenService != null)
                        {
                            // The template name is published under two token names with the same
                            // value.
                            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "AssignTemplate_TemplateId", result.TemplateId);
                            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "AssignTemplate_TemplateName", result.TemplateName);
                            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "AssignTemplate_TemplateName1", result.TemplateName);
                        }

                        // track warnings
                        foreach (BadFieldValue badField in result.BadFieldValues)
                        {
                            // Each bad field becomes a tracked warning. Its raw code is passed
                            // through LFSOException.TranslateErrorCode before being formatted with
                            // the field name and message.
                            int errorCode = LFSOException.TranslateErrorCode(badField.ErrorCode);
                            this.TrackWarning(WER.FormatTrackingMessage(
                                WFErr.InvalidFieldDataWarning,
                                badField.FieldName,
                                errorCode,
                                badField.ErrorMessage));
                        }
                    }
                }
            }
        }
    }
}
