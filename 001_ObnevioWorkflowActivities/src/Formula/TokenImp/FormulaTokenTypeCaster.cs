using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Obnevio.Workflow.Activities.Formula.Parser;

namespace Obnevio.Workflow.Activities.Formula.TokenImp
{
    /// <summary>
    /// Converts between formula results and token values: a result's token type in the meta types that the function
    /// library's MetaType attributes use, and a token's value, read by its meta types, as a formula result.
    /// </summary>
    internal static class FormulaTokenTypeCaster
    {
        private const TokenMetaTypes NumberTypes = TokenMetaTypes.Number | TokenMetaTypes.Numeric | TokenMetaTypes.Float
            | TokenMetaTypes.Integer | TokenMetaTypes.LFInt64 | TokenMetaTypes.LFNumber | TokenMetaTypes.Currency;

        public static TokenMetaTypes SingleValueEvalType2TokenType(EvalType type)
        {
            switch (type)
            {
                case EvalType.STRING: return TokenMetaTypes.String;
                case EvalType.DECIMAL: return TokenMetaTypes.Float;
                case EvalType.BOOL: return TokenMetaTypes.Bool;
                case EvalType.DATE: return TokenMetaTypes.Date;
                case EvalType.DATETIME: return TokenMetaTypes.DateTime;
            }
            throw new InvalidEnumArgumentException(Resources.Formula_Error_Type + ": " + type);
        }

        /// <summary>
        /// A blank value is empty text, a list is an ARRAY of its items, a time span counts in days as the date
        /// arithmetic does; otherwise the meta types choose the type, and a token of no known kind takes the type of
        /// its value.
        /// </summary>
        public static EvaluationResult TokenValue2EvaluationResult(object value, TokenMetaTypes types)
        {
            if (value == null || (value is string && ((string)value).Length == 0))
            {
                return new EvaluationResult(EvalType.STRING, string.Empty);
            }
            if (!(value is string) && value is IEnumerable)
            {
                var items = new List<EvaluationResult>();
                foreach (object item in (IEnumerable)value)
                {
                    items.Add(TokenValue2EvaluationResult(item, types));
                }
                return new EvaluationResult(EvalType.ARRAY, items);
            }
            if (value is TimeSpan)
            {
                return new EvaluationResult(EvalType.DECIMAL, ((TimeSpan)value).TotalDays);
            }
            return new EvaluationResult(TokenType2EvalType(types, value), value);
        }

        private static EvalType TokenType2EvalType(TokenMetaTypes types, object value)
        {
            if ((types & (TokenMetaTypes.Bool | TokenMetaTypes.Boolean)) != 0) return EvalType.BOOL;
            if ((types & NumberTypes) != 0) return EvalType.DECIMAL;
            if ((types & TokenMetaTypes.DateTime) != 0) return EvalType.DATETIME;
            if ((types & TokenMetaTypes.Date) != 0) return EvalType.DATE;
            if ((types & (TokenMetaTypes.String | TokenMetaTypes.LFString)) != 0) return EvalType.STRING;
            if (value is bool) return EvalType.BOOL;
            if (value is DateTime) return EvalType.DATETIME;
            if (value is IConvertible && !(value is string) && !(value is char)) return EvalType.DECIMAL;
            return EvalType.STRING;
        }
    }
}
