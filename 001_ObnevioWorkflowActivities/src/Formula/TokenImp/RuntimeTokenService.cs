using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Formula.Parser;

namespace Obnevio.Workflow.Activities.Formula.TokenImp
{
    /// <summary>
    /// Resolves the tokens of a formula that a running workflow evaluates: the token's value from the workflow's
    /// token service, its type from the token types the formula activity knows.
    /// </summary>
    public class RuntimeTokenService : IFormulaTokenService
    {
        private readonly ITokenService tokenService;
        private readonly Activity activity;
        private readonly Dictionary<string, TokenMetaTypes> tokenTypes;

        public RuntimeTokenService(ITokenService tokenService, Activity activity, Dictionary<string, TokenMetaTypes> tokenTypes)
        {
            this.tokenService = tokenService;
            this.activity = activity;
            this.tokenTypes = tokenTypes;
        }

        public EvaluationResult Resolve(string tokenKey)
        {
            ResolveTokenResults results = tokenService.ResolveTokens(activity, tokenKey, ResolveTokenMethod.Default, true);
            TokenMetaTypes types;
            tokenTypes.TryGetValue(tokenKey, out types);
            object value = results.Values.Count > 1 ? (object)results.Values : results.ResultValue;
            return FormulaTokenTypeCaster.TokenValue2EvaluationResult(value, types);
        }
    }
}
