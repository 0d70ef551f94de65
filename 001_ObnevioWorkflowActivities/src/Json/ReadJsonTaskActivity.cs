/*
 * Runtime activity that reads values from JSON. It clones its ReadJsonOptions, resolves tokens in
 * the clone, runs JsonModule.ExecuteRead and writes each parsing result to a token. If the token
 * service is missing, it tracks a warning and closes without reading anything. Each result is
 * shaped by its match type, then stored either in a new token or in the option's surrogate token,
 * where it may be appended. Errors and warnings from the read are tracked as warnings, and the
 * activity always returns Closed.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Json.Runtime;
using Obnevio.Workflow.Activities.PatternMatching;
using Obnevio.Workflow.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Json
{
    public sealed class ReadJsonTaskActivity : ActivityBase
    {
        /// <summary>
        /// This is a public static field, not a constant. The designer proxy's Publish uses it to
        /// target this property.
        /// </summary>
        public static string OptionsPropertyName = "Options";
        public static DependencyProperty OptionsProperty
            = DependencyProperty.Register(OptionsPropertyName, typeof(Json.ReadJsonOptions), typeof(ReadJsonTaskActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        public ReadJsonOptions Options
        {
            get { return ((ReadJsonOptions)(base.GetValue(ReadJsonTaskActivity.OptionsProperty))); }
            set { base.SetValue(ReadJsonTaskActivity.OptionsProperty, value); }
        }

        protected override System.Workflow.ComponentModel.ActivityExecutionStatus Execute(System.Workflow.ComponentModel.ActivityExecutionContext executionContext)
        {
            var tokenService = ActivityUtils.GetTokenService(executionContext);
            if (tokenService == null)
            {
                TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, "ITokenService"));
                return System.Workflow.ComponentModel.ActivityExecutionStatus.Closed;
            }

            // Resolution runs on a clone so the configured Options keep their token expressions
            // for later runs.
            var taskOptions = CreateTaskOptions(executionContext,tokenService);
            JsonModule jSONModule = new JsonModule();
            ReadJsonTaskResult ret = jSONModule.ExecuteRead(taskOptions);

            ProcessResults(executionContext, ret);

            return System.Workflow.ComponentModel.ActivityExecutionStatus.Closed;
        }

        private ReadJsonTaskOptions CreateTaskOptions(ActivityExecutionContext context,ITokenService tokenService)
        {
            var taskOptions = new ReadJsonTaskOptions();
            taskOptions.ReadJsonOptions = Options.Clone();
            // The cast to object makes this a plain reference null check. JPath expressions
            // resolve against context.Activity, while the input and results use this instance.
            var activity = (object)context != null ? context.Activity : this;
            foreach (var parsingOption in taskOptions.ReadJsonOptions.ParsingOptionsList)
            {
                parsingOption.JPathExpression = tokenService.ResolveTokens(activity, parsingOption.JPathExpression);
            }

            // The first pass gets the raw result value so a file token can be detected; a null
            // input is treated as an empty string.
            var result = tokenService.ResolveTokens(this, taskOptions.ReadJsonOptions.InputJson ?? string.Empty,
                            ResolveTokenMethod.WithinExpression, true);
            // A file bookmark replaces the input with its workflow path and sets
            // InputJsonIsFileToken, so the input is marked as a file reference rather than JSON
            // text.
            if (result.ResultValue is Obnevio.Workflow.ComponentModel.FileBookmark)
            {
                var fileBookmark = (Obnevio.Workflow.ComponentModel.FileBookmark)result.ResultValue;
                taskOptions.ReadJsonOptions.InputJsonIsFileToken = true;
                taskOptions.ReadJsonOptions.InputJson = fileBookmark.WorkflowPath;
            }
            else
            {
                taskOptions.ReadJsonOptions.InputJsonIsFileToken = false;
                // Any other input is resolved again as text, and a null result becomes an empty
                // string.
                taskOptions.ReadJsonOptions.InputJson =
                        tokenService.ResolveTokens(this, taskOptions.ReadJsonOptions.InputJson) ?? string.Empty;
            }
            return taskOptions;
        }

        private void ProcessResults(ActivityExecutionContext executionContext, ReadJsonTaskResult taskResult)
        {
            if (taskResult != null && taskResult.ParsingResults != null)
            {
                foreach (var result in taskResult.ParsingResults)
                {
                    var tokenService = ActivityUtils.GetTokenService(executionContext);
                    object value = string.Empty;
                    // Null Values are treated as an empty array, so the match-type cases below
                    // never see null.
                    var values = result.Values ?? new string[] { };

                    // With values ["a","b"], FirstMatch gives "a", AllMatches gives "ab" and
                    // AllMatchesMV keeps the array. Any other match type leaves the empty string.
                    switch (result.ParsingOptions.MatchType)
                    {
                        case PatternMatchingMatchType.FirstMatch:
                            value = values.Length > 0 ? values[0] : string.Empty;
                            break;
                        case PatternMatchingMatchType.AllMatches:
                            value = string.Join(string.Empty, values);
                            break;
                        case PatternMatchingMatchType.AllMatchesMV:
                            value = values;
                            break;
                    }
                    if (result.ParsingOptions.GenerateToken)
                    {
                        //Don't send any empty token warnings here. This is a multi-pattern pass, and there
                        // may be a different pattern that outputs a value for this token.
                        tokenService.SetTokenValue(this, result.ItemName, value);
                    }
                    else
                    {
                        // The surrogate token is resolved to its current value only to test
                        // whether it exists and whether it holds several values.
                        var surrogateResult = tokenService.ResolveTokens(this, result.ParsingOptions.SurrogateTokenName,
                            ResolveTokenMethod.WithinExpression, true);
                        // Appending puts the existing values first. For example, existing ["x"]
                        // and new ["a","b"] give ["x","a","b"], and a single string is added as
                        // one item.
                        if (result.ParsingOptions.AppendIfMultivalue &&
                            surrogateResult.ResultValue is System.Collections.ICollection)
                        {
                            var newValues = new List<object>();
                            surrogateResult.AddResultValuesToList(newValues, true);

                            if (value is string[])
                            {
                                newValues.AddRange(value as string[]);
                            }
                            else if (value != null)
                            {
                                newValues.Add(System.Convert.ToString(value));
                            }
                            value = newValues.ToArray();
                        }

                        // A missing surrogate token only raises a warning; the value is still
                        // written on the next line.
                        if (surrogateResult.ResultValue == null)
                        {
                            TrackWarning(string.Format(ActivityWarnings.TokenDoesNotExist, result.ParsingOptions.SurrogateTokenName));
                        }
                        // Unlike the generated-token branch, this overload takes no owning
                        // activity and uses the result's ItemName.
                        tokenService.SetTokenValue(result.ItemName, value);
                    }
                    // A per-result error becomes a warning after the value has already been
                    // written.
                    if (result.HasError)
                    {
                        TrackWarning(result.Error);
                    }
                }
            }
            if (taskResult != null)
            {
                // Task-level warnings are tracked after all per-option results have been
                // processed.
                foreach (string warning in taskResult.Warnings)
                {
                    TrackWarning(warning);
                }
            }
        }
    }
}
