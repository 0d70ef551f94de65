using System.Workflow.ComponentModel.Design;

namespace Obnevio.Workflow.Activities.Formula.TokenImp
{
    /// <summary>
    /// Provides token resolve service for formula evaluation.
    /// Implementing class should never store any variable as instance members.
    /// </summary>
    public interface IFormulaTokenService
    {
        /// <summary>
        /// Resolves the specified token key to a evaluation result of specific type.
        /// </summary>
        /// <param name="tokenKey"></param>
        /// <returns></returns>
        Parser.EvaluationResult Resolve(string tokenKey);
    }
}
