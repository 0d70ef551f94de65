using System.Drawing.Design;
using System.Workflow.ComponentModel.Design;

namespace Obnevio.Workflow.Activities.Formula.Parser
{
    /// <summary>
    /// Provides evaluation service for formula statements
    /// Implementing class should never store any variable as instance members. 
    /// </summary>
    public interface IFormulaEvaluationService
    {
        /// <summary>
        /// Evaluates the specific formula.
        /// </summary>
        /// <param name="exp"></param>
        /// <returns></returns>
        EvaluationResult Evaluate(string exp);
    }
}
