/*
 * Runtime activity that turns the configured form fields and advanced query into business process
 * variable updates and publishes them as JSON. Execute extracts variables from a copy of Options
 * and flattens each into SubmissionAttributeData records. It serializes the list with Json.NET,
 * stores the result in the $deltaVars token and closes at once. Before storing,
 * EnsureOutputParameter makes sure the root workflow declares an output parameter for that token,
 * creating the parameter collection when the workflow has none.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Forms.Runtime;
using Obnevio.Workflow.ComponentModel;
using LFParameter = Obnevio.Workflow.ComponentModel.WorkflowUserParameter;
using LFParameters = Obnevio.Workflow.ComponentModel.WorkflowUserParameters;
using Obnevio.Workflow.Runtime.Forms;
using Newtonsoft.Json;

namespace Obnevio.Workflow.Activities.Forms
{
    public partial class SetBPVariablesActivity : ActivityBase
    {
        public static string OptionsPropertyName = "Options";

        /// <summary>
        /// The designer proxy publishes its SetBPVariablesOptions into this property under the name
        /// Options.
        /// </summary>
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(SetBPVariablesOptions), typeof(SetBPVariablesActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        public SetBPVariablesOptions Options
        {
            get => (SetBPVariablesOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Records accumulate across all variables in extraction order; with no variables the
            // stored JSON is an empty array "[]".
            var submissionAttributeData = new List<SubmissionAttributeData>();

            var tokenService = ActivityUtils.GetTokenService(executionContext);
            foreach (StartFormsProcessVariable variable in this.GetVariables(executionContext, tokenService))
            {
                variable.AddSubmissionData(submissionAttributeData);
            }

            // The output parameter is declared on the root workflow before the JSON is written to
            // its token.
            string outputParameter = this.EnsureOutputParameter(executionContext);
            string jsonResult = JsonConvert.SerializeObject(submissionAttributeData);
            tokenService.SetTokenValue(outputParameter, jsonResult);
            return ActivityExecutionStatus.Closed;
        }

        private string EnsureOutputParameter(ActivityExecutionContext executionContext)
        {
            // Fixed token name; it is returned whether or not a parameter could be registered.
            string paramName = "$deltaVars";
            Activity rootWorkflow = ActivityUtils.GetRootActivity(executionContext.Activity);
            // Without a root workflow there is nowhere to register the parameter, so only the name
            // is returned.
            if (rootWorkflow == null)
            {
                return paramName;
            }

            LFParameter outputParameter = null;
            LFParameters workflowParameters = (LFParameters)rootWorkflow.GetValue(SequentialWorkflow.UserDefinedParametersProperty);
            if (workflowParameters != null)
            {
                outputParameter = FindParameter(paramName, outputParameter, workflowParameters);
            }

            // When the unlocked search finds nothing, the search is repeated under a lock on the
            // root workflow before anything is added. A parameter already added to an existing
            // collection by another execution is then found instead of being added twice.
            if (outputParameter == null)
            {
                lock (rootWorkflow)
                {
                    if (workflowParameters != null)
                    {
                        outputParameter = FindParameter(paramName, outputParameter, workflowParameters);
                    }

                    if (outputParameter == null)
                    {
                        // The new parameter's value is the token built from the same name, and it
                        // is typed as JSON to match what Execute stores.
                        outputParameter = new LFParameter(paramName, new string[] { TokenParser.CreateToken(paramName) }, false, TokenMetaTypes.JSON, true);
                        // A workflow with no user-defined parameters gets a fresh collection
                        // attached to the root before the parameter is added.
                        if (workflowParameters == null)
                        {
                            workflowParameters = new LFParameters();
                            rootWorkflow.SetValue(SequentialWorkflow.UserDefinedParametersProperty, workflowParameters);
                        }

                        workflowParameters.Add(outputParameter);
                    }
                }
            }

            return paramName;
        }

        /// <summary>
        /// Returns the last parameter that is an output and whose token name matches
        /// case-insensitively; if none matches, the passed-in outputParameter comes back unchanged.
        /// </summary>
        private static LFParameter FindParameter(string name, LFParameter outputParameter, LFParameters parameters)
        {
            foreach (LFParameter parameter in parameters)
            {
                if (parameter.Style == ParameterStyle.Output
                    && string.Equals(parameter.TokenName, name, StringComparison.OrdinalIgnoreCase))
                {
                    outputParameter = parameter;
                }
            }

            return outputParameter;
        }

        private IEnumerable<StartFormsProcessVariable> GetVariables(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            // Extraction works on a clone, so nothing it does reaches the Options instance held by
            // the activity.
            SetBPVariablesOptions optionsCopy = this.Options.Clone();
            List<StartFormsProcessVariable> variables =
                StartFormFieldValueActivity.ExtractVariablesToSet(
                    executionContext,
                    tokenService,
                    optionsCopy.Fields,
                    optionsCopy.AdvancedQuery);

            return variables;
        }
    }
}
