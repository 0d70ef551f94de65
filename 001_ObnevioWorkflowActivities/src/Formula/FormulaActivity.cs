/*
 * Evaluates a list of formula expressions when the workflow runs and stores each result as a token
 * value on this activity. Execute gets the token and holiday services from the execution context
 * and wraps them, with the options' token-type map, in one visitor. It then evaluates the formula
 * proxies in order. After each success, the result's token types are written into the same map
 * object the visitor's token service was built with. A failing formula leaves its token as an
 * empty string and records a warning instead of stopping the activity.
 */
namespace Obnevio.Workflow.Activities.Formula
{
    using System;
    using System.Workflow.Activities.Rules;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Design;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.Runtime;
    using System.Diagnostics.CodeAnalysis;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.Common;
    using Obnevio.Workflow.Activities.Formula.Parser;
    using Obnevio.Workflow.Activities.Formula.Holiday;
    using Obnevio.Workflow.Activities.Formula.TokenImp;

    /// <summary>
    /// Formula activity
    /// </summary>
    public class FormulaActivity : ActivityBase   
	{
		#region Setting
		internal const string OptionsPropertyName = "Options";
		/// <summary>
		/// Registered as metadata, so the options are fixed in the workflow definition rather than
		/// changed per running instance.
		/// </summary>
		private static readonly DependencyProperty OptionsProperty = DependencyProperty.Register(FormulaActivity.OptionsPropertyName, typeof(FormulaActivityOptions), typeof(FormulaActivity),
				new PropertyMetadata(DependencyPropertyOptions.Metadata));

		public FormulaActivityOptions Options
		{
			get
			{
				return (FormulaActivityOptions)base.GetValue(OptionsProperty);
			}
			set
			{
				base.SetValue(OptionsProperty, value);
			}
		}
        #endregion

        /// <summary>
        /// Evaluates the formulas and sets their tokens.
        /// </summary>
        /// <param name="executionContext">The execution context</param>
        /// <returns>ActivityExecutionStatus.Closed</returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            var tokenService = ActivityUtils.GetTokenService(executionContext);
            var holidayService = executionContext.GetService<IHolidayService>();

            var options = this.Options;
            // With no options or no proxies, nothing is evaluated and the activity still closes.
            if (options != null && options.FormulaTokenProxies != null)
            {
                var tokenTypeMap = options.GetTokenTypeMap();
                var workflowVisitor = new FormulaWorkflowVisitor(new RuntimeHolidayService(holidayService), new RuntimeTokenService(tokenService, this, tokenTypeMap));
                foreach (var tokenProxy in options.FormulaTokenProxies)
                {
                    try
                    {
                        var result = workflowVisitor.Evaluate(tokenProxy.Expression);
                        // The value is stored first; its types are registered only after this call
                        // succeeds.
                        tokenService.SetTokenValue(this, tokenProxy.TokenName, result.ToTokenValue());

						//Register the result's token types for both forms of the new token.
						tokenTypeMap[TokenParser.CreateToken(tokenProxy.GenerateToken(this.Name).FullName, true, true)] = result.ConvertToTokenTypes();
						tokenTypeMap[TokenParser.CreateToken(tokenProxy.GenerateToken(this.Name).FullName, true, false)] = result.ConvertToTokenTypes();
                    }
                    catch (FormulaException ex)
                    {
                        // Clearing the token gives it a defined value even on failure, and the
                        // loop goes on with the next proxy.
                        tokenService.SetTokenValue(this, tokenProxy.TokenName, string.Empty);
                        this.TrackWarning(FormulaException.GetMesage(ex));
                    }
                    catch (Exception e)
                    {
                        // Unexpected exceptions are tracked whole, while a FormulaException
                        // contributes only its message.
                        tokenService.SetTokenValue(this, tokenProxy.TokenName, string.Empty);
                        this.TrackWarning(e);
                    }
                }
            }
            // Always closes in this one call, whether or not any formula failed.
            return ActivityExecutionStatus.Closed;
        }
    }
}
