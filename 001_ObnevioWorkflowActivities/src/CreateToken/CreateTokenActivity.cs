using System;
using System.Workflow.ComponentModel;
using System.Collections.Generic;
using Obnevio.ComponentModel;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateToken
{
    /// <summary>
    /// Creates or updates workflow tokens from resolved values; a failure on one token becomes a
    /// warning and the rest are still processed.
    /// </summary>
    public class CreateTokenActivity : ActivityBase
    {
        #region Public Members

        /// <summary>
        /// Gets or sets the dependency property name of the options.
        /// </summary>
        public static DependencyProperty OptionsProperty;

        #endregion

        #region Internal Members

        /// <summary>
        /// The name of the options property.
        /// </summary>
        internal const string OptionsPropertyName = "Options";

        #endregion

        #region Constructors

        static CreateTokenActivity()
        {
            // Registered once per type so Options can be stored and bound as a workflow property.
            OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(CreateTokenOptions), typeof(CreateTokenActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        public CreateTokenOptions Options
        {
            get { return (CreateTokenOptions)this.GetValue(CreateTokenActivity.OptionsProperty); }
            set { this.SetValue(CreateTokenActivity.OptionsProperty, value); }
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Invokes when the activity executes. If overriden in a derived class, it must call the base class method at some point to ensure a proper execution.
        /// </summary>
        /// <param name="executionContext">The activity execution context.</param>
        /// <returns>A value that indicates the execution status of an activity.</returns>
        protected sealed override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            // Options is not checked for null, so a missing value throws here, outside the
            // per-token handling.
            CreateTokenOptions options = this.Options;

            if ( tokenService != null )
            {
                // Each token has its own try block, so one bad token does not stop the others.
                foreach (CreateTokenInformation tokenToCreate in options.CreateTokens)
                {
                    try
                    {
                        List<object> tokenValuesToEvaluate = new List<object>();
                        
                        // Every entry of TokenValue is resolved and the results are gathered into
                        // one list before evaluation.
                        for (int i = 0; i < tokenToCreate.TokenValue.Length; i++)
                        {
                            // Resolve all the tokens that we need
                            ResolveTokenResults resolveTokenResults = tokenService.ResolveTokens(executionContext.Activity, tokenToCreate.TokenValue[i], ResolveTokenMethod.FormatOnly, true);

                            resolveTokenResults.AddResultValuesToList(tokenValuesToEvaluate,true);
                        }
                        CreateTokenModule tokenModule = new CreateTokenModule();

                        // The module turns the gathered values into a single value or, for
                        // multi-valued tokens, possibly a list.
                        object finalValue = tokenModule.Evaluate(tokenValuesToEvaluate, tokenToCreate.IsMultivalued);

                        // Existing tokens are addressed by FullTokenName, new ones by TokenName.
                        if (tokenToCreate.IsExistingToken)
                        {
                            if (tokenToCreate.IsMultivalued &&
                                tokenToCreate.AppendToExistingTokenValues)
                            {
                                // The existing token text is resolved so its current values can be
                                // kept ahead of the new ones.
                                ResolveTokenOptions resolveTokenOptions = new ResolveTokenOptions()
                                {
                                    ContextActivity = executionContext.Activity,
                                    Text = TokenParser.CreateToken(tokenToCreate.FullTokenName, true),
                                    ResolveMethod = ResolveTokenMethod.FormatOnly
                                };

                                // Check to see if the token is a result or an output
                                if (IsOutputParameter(executionContext, tokenToCreate.FullTokenName))
                                {
                                    // Not a result, use it's output
                                    resolveTokenOptions.SetSpecialOption(ResolveTokenOptions.SpecialOptions.ResolveResultsTokenAsOutput, false);
                                }
                                // For example, an existing token holding a and b with new value c
                                // ends up holding a, b and c.
                                ResolveTokenResults existingTokenResult = tokenService.ResolveTokens(resolveTokenOptions);

                                List<object> existingTokenValues = new List<object>();
                                existingTokenResult.AddResultValuesToList(existingTokenValues,false);

                                // A list result is flattened into the existing values rather than
                                // added as one nested item.
                                if (finalValue is List<object>)
                                    existingTokenValues.AddRange((finalValue as List<object>));
                                else
                                    existingTokenValues.Add(finalValue);

                                tokenService.SetTokenValue(tokenToCreate.FullTokenName, existingTokenValues);
                            }
                            else
                            {
                                tokenService.SetTokenValue(tokenToCreate.FullTokenName, finalValue);
                            }
                        }
                        else
                        {
                            tokenService.SetTokenValue(tokenToCreate.TokenName, finalValue);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.TrackWarning(ex);
                    }
                }
            }
            // Always Closed, even if every token failed; failures surface only as warnings.
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Evaluates if the token is an output paramter. A result paramter's value is what the result contains, wherease an output paramter's value is the name of the result.
        /// </summary>
        private bool IsOutputParameter(ActivityExecutionContext executionContext, string tokenName)
        {
            // Only the root activity holds the user-defined workflow parameters.
            Activity rootActivity = ActivityUtils.GetRootActivity(executionContext.Activity);

            if ( rootActivity != null )
            {
                WorkflowUserParameters parameters = (WorkflowUserParameters)rootActivity.GetValue(SequentialWorkflow.UserDefinedParametersProperty);
                if ( parameters != null )
                {
                    foreach ( WorkflowUserParameter parameter in parameters )
                    {
                        // Only multi-valued output (Out) parameters match, compared by name
                        // ignoring case.
                        if (parameter.IsMultivalued && parameter.Style == ParameterStyle.Out && String.Equals(parameter.TokenName, tokenName, StringComparison.OrdinalIgnoreCase)) 
                        { 
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
