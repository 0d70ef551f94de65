using System;
using System.Diagnostics;
using System.Drawing.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Activities;

namespace Obnevio.Workflow.Activities.Arithmetic
{
    /// <summary>
    /// Activity executing arithmetic
    /// </summary>
    public class ArithmeticActivity : ActivityBase
    {
        #region Dependency Properties

        internal const string OptionsPropertyName = "Options";
        /// <summary>
        /// This is registered as a metadata property. Its value is fixed when the workflow is built
        /// and cannot be set while the workflow runs.
        /// </summary>
        private static readonly DependencyProperty OptionsProperty;

        #endregion Dependency Properties

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ArithmeticActivity()
        {
            // Register 
            OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(ArithmeticActivityOptions), typeof(ArithmeticActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        /// <summary>
        /// Gets or sets the arithmetic activity options.
        /// </summary>
        /// <value>The options.</value>
        public ArithmeticActivityOptions Options
        {
            get { return ((ArithmeticActivityOptions)(base.GetValue(OptionsProperty))); }
            set { base.SetValue(OptionsProperty, value); }
        }

        /// <summary>
        /// A wrapper around TrackWarning that facilitates tracking a warning when unable
        /// to store the arithmetic result in the token because the token is not a number.
        /// </summary>
        /// <param name="notNumberString">Name of the token</param>
        /// <param name="isToken">True if the string is a token name, False if it is a result string</param>
        public void TrackModuleWarning(string notNumberString, bool isToken)
        {
            if (isToken)
            {
                TrackWarning(new Exception(String.Format(WorkflowErrors.NotNumberToken, notNumberString)));
            }
            else
            {
                TrackWarning(new Exception(String.Format(WorkflowErrors.NotNumberToken, notNumberString)));
            }
        }

        /// <summary>
        /// Execution.
        /// </summary>
        /// <param name="executionContext">The context.</param>
        /// <returns>The ActivityExecutionStatus.</returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            ArithmeticActivityOptions options = this.Options;

            // With no options or no token list, the activity closes at once without setting any
            // token.
            if (options != null && options.ArithmeticTokenProxies != null)
            {
                // Tokens are evaluated and stored one at a time, in list order.
                foreach (ArithmeticTokenProxy tokenProxy in options.ArithmeticTokenProxies)
                {
                    try
                    {
                        ArithmeticActivityModule module = new ArithmeticActivityModule();
                        string result = module.EvaluateExpression(tokenProxy.Expression, tokenService, this);
                        tokenService.SetTokenValue(this, tokenProxy.TokenName, result);
                    }
                    catch (Exception exception)
                    {
                        // A failed evaluation or store is recorded as a warning instead of
                        // faulting the activity. The remaining tokens still run.
                        TrackWarning(exception);
                    }
                }
            }

            // All work is synchronous, so the activity always closes within Execute.
            return ActivityExecutionStatus.Closed;
        }
    }
}
