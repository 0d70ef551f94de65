using System;
using System.Collections.Generic;
using Obnevio.Workflow.Activities.Formula.Parser;

namespace Obnevio.Workflow.Activities.Formula.TokenImp
{
    /// <summary>
    /// Resolves the tokens of a formula that the designer tests to the sample values and types that the user gave.
    /// </summary>
    public class TestTokenService : IFormulaTokenService
    {
        private readonly Dictionary<string, Tuple<object, TokenMetaTypes>> values;

        public TestTokenService(Dictionary<string, Tuple<object, TokenMetaTypes>> values)
        {
            this.values = values;
        }

        public EvaluationResult Resolve(string tokenKey)
        {
            Tuple<object, TokenMetaTypes> value;
            if (!values.TryGetValue(tokenKey, out value))
            {
                throw FormulaException.NewException(FormulaErrorCode.UnknownTokenType, tokenKey);
            }
            return FormulaTokenTypeCaster.TokenValue2EvaluationResult(value.Item1, value.Item2);
        }
    }
}
