/*
 * Holds one typed value produced by formula evaluation. The value is a string, decimal, bool,
 * date, date-time, or a list of further results, and an EvalType tag decides which backing field
 * holds it. The constructor coerces an arbitrary object into the field for the requested type.
 * ToDecimal, ToDateTime and ToBoolean convert back out, with optional string parsing and
 * unwrapping of an array's first element. Equality, hashing, ToString and ToTokenValue all
 * dispatch on Type and recurse into arrays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Obnevio.Workflow.Activities.Formula.Parser
{
    public class EvaluationResult : IEquatable<EvaluationResult>
    {
        /// <summary>
        /// Type tag; most members below read only the field that matches it, so the other fields
        /// are ignored rather than cleared.
        /// </summary>
        private EvalType type;
        private decimal dVal;
        private bool bVal;
        private string sVal;
        /// <summary>
        /// DATE and DATETIME share this field; the constructor's main path and the DateVal setter
        /// drop the time part for DATE.
        /// </summary>
        private DateTime dateVal;
        private List<EvaluationResult> arrayVal;

        public EvaluationResult() { type = EvalType.UNDEFINED; }
        /// <summary>
        /// Tries the strict Convert call for the requested type first, and falls back to
        /// culture-aware parsing of the value's string form only if that call throws.
        /// </summary>
        public EvaluationResult(EvalType type, Object val)
        {
            this.type = type;
            try
            {
                switch (type)
                {
                    case EvalType.STRING: sVal = Convert.ToString(val); break;
                    case EvalType.DATE:
                        dateVal = Convert.ToDateTime(val).Date;
                        break;
                    case EvalType.DATETIME:
                        dateVal = Convert.ToDateTime(val);
                        break;
                    case EvalType.DECIMAL: dVal = Convert.ToDecimal(val); break;
                    case EvalType.BOOL: bVal = Convert.ToBoolean(val); break;
                    // The value must already be a List<EvaluationResult>; the cast stores that
                    // same list, so later changes to it show through this result.
                    case EvalType.ARRAY: arrayVal = (List<EvaluationResult>)val; break;
                }
            }
            catch
            {
                // When no fallback parse succeeds for DECIMAL, BOOL, DATE or DATETIME, the break
                // leaves the switch and the constructor returns normally with the field at its
                // default, for example 0 for a decimal.
                String valStr = Convert.ToString(val);
                switch (type)
                {
                    // NumberStyles.Any accepts more than Convert.ToDecimal does; under en-US,
                    // "$1.50" fails the first try but parses here to 1.50.
                    case EvalType.DECIMAL: { decimal d; if (decimal.TryParse(valStr, NumberStyles.Any, CultureInfo.CurrentCulture, out d)) { dVal = d; return; } break; }
                    case EvalType.BOOL: { bool b; if (bool.TryParse(valStr.ToLowerInvariant(), out b)) { bVal = b; return; } break; }
                    case EvalType.DATE:
                    case EvalType.DATETIME: { DateTime t; if (DateTime.TryParse(valStr, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out t)) { dateVal = t; return; } break; }
                    // STRING, ARRAY and every other type have no fallback, so the original
                    // conversion exception propagates.
                    default: throw;
                }
            }
        }

        public EvalType Type { get { return type; } set { type = value; } }
        public decimal DVal { get { return dVal; } set { dVal = value; } }
        public bool BVal { get { return bVal; } set { bVal = value; } }
        public string SVal { get { return sVal; } set { sVal = value; } }
        public DateTime DateVal
        {
            get { return dateVal; }
            set
            {
                // The truncation depends on the current Type, so set Type before DateVal; setting
                // a DATE's value to 14:30 on some day stores midnight of that day.
                switch (type)
                {
                    case EvalType.DATE:
                        dateVal = value.Date;
                        break;
                    case EvalType.DATETIME:
                        dateVal = value;
                        break;
                    default:
                        dateVal = value;
                        break;
                }
            }
        }
        public List<EvaluationResult> ArrayVal { get { return arrayVal; } set { arrayVal = value; } }
        /// <summary>
        /// Hashes only the field that Equals compares, so equal results hash alike; the other
        /// EvalType values fall back to reference hashing.
        /// </summary>
        public override int GetHashCode()
        {
            switch (Type)
            {
                case EvalType.BOOL: return BVal.GetHashCode();
                case EvalType.DECIMAL: return DVal.GetHashCode();
                case EvalType.DATE:
                case EvalType.DATETIME: return DateVal.GetHashCode();
                case EvalType.STRING: return SVal.GetHashCode();
                // Combines the element hashes in order, matching the element-wise Equals.
                case EvalType.ARRAY: return ArrayVal.Aggregate(17, (h, e) => unchecked(h * 31 + (e == null ? 0 : e.GetHashCode())));
                default: return base.GetHashCode();
            }
        }

        public bool Equals(EvaluationResult other)
        {
            // Results of different Type are never equal, and types without a case here, such as
            // UNDEFINED, compare unequal even to themselves.
            if (other != null && Type == other.Type)
                switch (Type)
                {
                    case EvalType.BOOL: return BVal == other.BVal;
                    case EvalType.DECIMAL: return DVal == other.DVal;
                    case EvalType.DATE: return DateVal.Date == other.DateVal.Date;
                    case EvalType.DATETIME: return DateVal == other.DateVal;
                    case EvalType.STRING: return SVal == other.SVal;
                    // SequenceEqual uses this class's IEquatable implementation, so nested arrays
                    // are compared element by element, recursively.
                    case EvalType.ARRAY: return ArrayVal.SequenceEqual(other.ArrayVal);
                }
            return false;
        }

        public override string ToString()
        {
            switch (Type)
            {
                // Booleans render in upper case, as TRUE or FALSE.
                case EvalType.BOOL: return BVal.ToString().ToUpper();
                case EvalType.DECIMAL: return DVal.ToString(CultureInfo.CurrentCulture);
                case EvalType.DATE: return DateVal.ToString("d", CultureInfo.CurrentCulture);
                case EvalType.DATETIME: return DateVal.ToString(CultureInfo.CurrentCulture);
                case EvalType.STRING: return SVal;
                // Each element is appended through its own ToString, so a nested array holding 1,
                // 2 and then 3 renders as "[[1, 2], 3]".
                case EvalType.ARRAY: StringBuilder sb = new StringBuilder(); sb.Append("[");
                    for (int i = 0; i < ArrayVal.Count; i++) { sb.Append(ArrayVal[i]); if (i < ArrayVal.Count - 1) { sb.Append(", "); } } sb.Append("]");
                    return sb.ToString();
                case EvalType.UNKNOWN: return Resources.Formula_Unknown_Type;
                case EvalType.UNDEFINED: return Resources.Formula_Undefine_Type;
                default: return Resources.Formula_Error_Type;
            }
        }

        /// <summary>
        /// Unwraps the result into a plain CLR value; arrays become a List&lt;object&gt; built
        /// recursively, and UNKNOWN, UNDEFINED or any other type throws.
        /// </summary>
        public Object ToTokenValue()
        {
            switch (Type)
            {
                case EvalType.BOOL: return BVal;
                case EvalType.DECIMAL: return DVal;
                case EvalType.DATE: return DateVal.Date;
                case EvalType.DATETIME: return DateVal;
                case EvalType.STRING: return SVal;
                case EvalType.ARRAY: return ArrayVal.Select((evaluationResult) =>
                    {
                        return evaluationResult.ToTokenValue();
                    }).ToList();
            }
            throw new InvalidEnumArgumentException(Resources.Formula_Error_Type + ": " + type);
        }

        /// <summary>
        /// detectType allows parsing a STRING, and retainType allows reading an ARRAY through its
        /// first element; any other case, or an empty array, yields (false, 0).
        /// </summary>
        public Tuple<bool, decimal> ToDecimal(bool detectType = true, bool retainType = true)
        {
            if (Type == EvalType.DECIMAL) return Tuple.Create(true, dVal);
            decimal d;
            if (detectType && Type == EvalType.STRING && decimal.TryParse(sVal, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
                return Tuple.Create(true, d);
            if (retainType && type == EvalType.ARRAY && ArrayVal.Count > 0)
            {
                // The recursion always passes true for both flags, so an array whose first element
                // is the string "3.5" yields (true, 3.5) whatever the caller passed.
                return ArrayVal.First().ToDecimal(true, true);
            }
            return Tuple.Create(false, 0.0M);
        }

        public Tuple<bool, DateTime> ToDateTime(bool detectType = true, bool retainType = true)
        {
            if (Type == EvalType.DATE || Type == EvalType.DATETIME) return Tuple.Create(true, dateVal);
            DateTime dt;
            // Parses with the current culture; unlike ToDecimal, no NumberStyles-like option is
            // given, so the default date styles apply.
            if (detectType && Type == EvalType.STRING && DateTime.TryParse(sVal, out dt)) return Tuple.Create(true, dt);
            if (retainType && type == EvalType.ARRAY && arrayVal.Count > 0)
            {
                return arrayVal.First().ToDateTime(true, true);
            }
            return Tuple.Create(false, default(DateTime));
        }

        public Tuple<bool, bool> ToBoolean(bool bStringCast = true, bool bArrayCast = true)
        {
            if (Type == EvalType.BOOL) return Tuple.Create(true, bVal);
            bool b;
            // bool.TryParse accepts only "true" or "false", in any letter case and with
            // surrounding whitespace; "1" or "yes" yields (false, false).
            if (bStringCast && Type == EvalType.STRING && bool.TryParse(sVal, out b)) return Tuple.Create(true, b);
            if (bArrayCast && type == EvalType.ARRAY && arrayVal.Count > 0)
            {
                return arrayVal.First().ToBoolean(true, true);
            }
            return Tuple.Create(false, false);
        }

        public TokenMetaTypes ConvertToTokenTypes()
        {
            switch (this.Type)
            {
                case EvalType.STRING:
                case EvalType.DECIMAL:
                case EvalType.BOOL:
                case EvalType.DATE:
                case EvalType.DATETIME: return Workflow.Activities.Formula.TokenImp.FormulaTokenTypeCaster.SingleValueEvalType2TokenType(this.type);
                // An array maps to the token type of its first element, so it needs at least one
                // element; First throws on an empty list.
                case EvalType.ARRAY: return ArrayVal.First().ConvertToTokenTypes();
            }
            throw new InvalidEnumArgumentException(Resources.Formula_Error_Type + ": " + type);
        }
    }
}
