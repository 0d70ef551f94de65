using System.Linq;
using Antlr4.Runtime.Tree;

namespace Obnevio.Workflow.Activities.Arithmetic
{
    /// <summary>
    /// Arithmetic activity module for evaluating expressions of the activity
    /// </summary>
    public class ArithmeticActivityModule
    {
        /// <summary>
        /// Evaluates an expression
        /// </summary>
        /// <param name="expression">Expression to evaluate</param>
        /// <param name="tokenService">Token Service for retrieving token values from workflow</param>
        /// <param name="activity">The calling activity</param>
        /// <returns>The result of the expression evaluation</returns>
        public string EvaluateExpression(string expression, ITokenService tokenService, ArithmeticActivity activity)
        {
            // The module keeps no state, so a new instance per token costs little. All parsing,
            // token lookup and calculation happen in ArithmeticExpressionParser.
            return ArithmeticExpressionParser.Evaluate(expression, tokenService, activity);
        }
    }
}
