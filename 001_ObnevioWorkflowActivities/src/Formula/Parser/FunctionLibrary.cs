/*
 * Implements the built-in functions of a formula language as public methods that take and return
 * EvaluationResult values, plus reflection helpers that let a caller find a function by name and
 * check how many arguments it accepts. Each function reads the Type tag of its arguments, uses the
 * matching value field (DVal, SVal, BVal, DateVal or ArrayVal), and either builds a new result or
 * rewrites and returns one of its argument objects. The comparison operators all go through
 * CompareEvalResult with a numeric operator code. The COUNTIF family shares CountRange for parsing
 * criteria, and the variadic aggregates flatten nested arrays first. The only state is the holiday
 * service given to the constructor, which the work-day functions consult day by day, and invalid
 * input is reported by throwing FormulaException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Obnevio.ComponentModel;
using Obnevio.TokenFormatter;
using Obnevio.Workflow.Activities.Formula.Holiday;

namespace Obnevio.Workflow.Activities.Formula.Parser
{
    /// <summary>
    /// Functions are plain public instance methods. Optional arguments are declared with null
    /// defaults, and variadic functions end in a params array, which is what the parameter-count
    /// helpers below inspect. Several functions write into and return one of their argument objects
    /// instead of building a new result, so an argument object may not keep its value after a call.
    /// </summary>
    public class FunctionLibrary
    {
        /// <summary>
        /// Set once by the constructor and read only by WORKDAY and NETWORKDAYS, which ask it
        /// whether a given date is a work day; nothing else in the class holds state.
        /// </summary>
        private IFormulaHolidayService HolidayService { get; set; }

        /// <summary>
        /// Constructor for the <see cref="FunctionLibrary" /> class.
        /// </summary>
        /// <param name="holidayService">The holiday service to be used.</param>
        public FunctionLibrary(IFormulaHolidayService holidayService)
        {
            HolidayService = holidayService;
        }

        #region Function Discovery
        /// <summary>
        /// Returns the MethodInfo for a given function name.
        /// </summary>
        [Browsable(false)]
        public MethodInfo GetFunction(string functionName)
        {
            // Type.GetMethod(string) matches public instance or static methods by exact,
            // case-sensitive name and returns null when none exists. It throws
            // AmbiguousMatchException if the name is overloaded, so adding a second method with a
            // function's name breaks its lookup. Any public name resolves, including helpers such
            // as CompareEvalResult and members inherited from object such as ToString.
            return GetType().GetMethod(functionName);
        }

        /// <summary>
        /// Counts the number of required parameters for a given set of method parameters
        /// </summary>
        [Browsable(false)]
        public int GetRequiredParameterCount(ParameterInfo[] parameters)
        {
            // A params array parameter is not optional, so it is counted here and taken off again
            // below; for CHOOSE(index, params value) the count is 2 and the result 1.
            int requiredParameterCount = parameters.Count(param => param.IsOptional == false);
            // The length guard keeps a method without parameters from indexing position -1; the
            // compiler marks a params parameter with ParamArrayAttribute, which is what this
            // checks for.
            bool isParamArray = parameters.Count() > 0 && parameters[parameters.Length - 1].GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;

            if (isParamArray)
            {
                requiredParameterCount--;
            }

            return requiredParameterCount;
        }

        /// <summary>
        /// Counts the number of required parameters for a given set of method parameters.
        /// </summary>
        [Browsable(false)]
        public int GetRequiredParameterCount(ParameterInfo[] parameters, bool hasParamsArg)
        {
            // Same count as the overload above, but the caller states whether a params array is
            // present instead of having the attribute read; passing true for a method without one
            // yields one fewer than its real number of required parameters.
            int requiredParameterCount = parameters.Count(param => param.IsOptional == false);
            if (hasParamsArg)
            {
                requiredParameterCount--;
            }

            return requiredParameterCount;
        }

        /// <summary>
        /// Get the maximum number of parameters for a given set of method parameters.
        /// </summary>
        [Browsable(false)]
        public int GetMaxParameterCount(ParameterInfo[] parameters)
        {
            // Expects at least one parameter, since an empty array makes the index -1 and throws;
            // a trailing params array means there is no upper bound.
            bool isParamArray = parameters[parameters.Length - 1].GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;

            if (isParamArray)
            {
                return int.MaxValue;
            }
            else
            {
                // Optional parameters count toward the maximum, so FLOOR(baseVal, div = null)
                // gives 2 here against a required count of 1.
                return parameters.Count();
            }
        }
        #endregion
        //end function discovery

        #region Build-In Functions
        #region Operators
        [Browsable(false)]
        public bool CompareEvalResult(EvaluationResult left, EvaluationResult right, int op)
        {
            // Defaults to false, which is also the answer for any operator code outside 27 to 32
            // within matching types. The codes are the ones passed by GT (27), GTE (28), LT (29),
            // LTE (30), EQ (31) and NEQ (32).
            bool result = false;
            if (left.Type == EvalType.STRING && right.Type == EvalType.STRING)
            {
                // Ordinal comparison works on UTF-16 code units, so it is case-sensitive and
                // independent of culture: "B" sorts before "a" because 'B' is 66 and 'a' is 97.
                int corValue = string.CompareOrdinal(left.SVal, right.SVal);
                switch (op)
                {
                    case 27:
                        result = corValue > 0;
                        break;

                    case 28:
                        result = corValue > 0 || corValue == 0;
                        break;

                    case 29:
                        result = corValue < 0;
                        break;

                    case 30:
                        result = corValue < 0 || corValue == 0;
                        break;

                    case 31:
                        result = corValue == 0;
                        break;

                    case 32:
                        // Any non-zero ordinal result counts as not equal.
                        result = corValue < 0 || corValue > 0;
                        break;
                }
            }

            else if (left.Type == EvalType.DECIMAL && right.Type == EvalType.DECIMAL)
            {
                // Numbers compare by decimal value, so 2.50 and 2.5 are equal here.
                switch (op)
                {
                    case 27:
                        result = left.DVal > right.DVal;
                        break;

                    case 28:
                        result = left.DVal >= right.DVal;
                        break;

                    case 29:
                        result = left.DVal < right.DVal;
                        break;

                    case 30:
                        result = left.DVal <= right.DVal;
                        break;

                    case 31:
                        result = left.DVal == right.DVal;
                        break;

                    case 32:
                        result = left.DVal != right.DVal;
                        break;
                }
            }
            else if (left.Type == EvalType.DATE && right.Type == EvalType.DATE)
            {
                // Values tagged DATE compare on their date parts only, so 1 Jan 09:00 and 1 Jan
                // 17:00 are equal under EQ.
                switch (op)
                {
                    case 27:
                        result = left.DateVal.Date > right.DateVal.Date;
                        break;

                    case 28:
                        result = left.DateVal.Date >= right.DateVal.Date;
                        break;

                    case 29:
                        result = left.DateVal.Date < right.DateVal.Date;
                        break;

                    case 30:
                        result = left.DateVal.Date <= right.DateVal.Date;
                        break;

                    case 31:
                        result = left.DateVal.Date == right.DateVal.Date;
                        break;

                    case 32:
                        result = left.DateVal.Date != right.DateVal.Date;
                        break;
                }
            }
            else if (left.Type == EvalType.DATETIME && right.Type == EvalType.DATETIME)
            {
                // Values tagged DATETIME compare the full timestamp, so the same two values differ
                // here; a DATE against a DATETIME is a mixed pair and falls through to the last
                // branch.
                switch (op)
                {
                    case 27:
                        result = left.DateVal > right.DateVal;
                        break;

                    case 28:
                        result = left.DateVal >= right.DateVal;
                        break;

                    case 29:
                        result = left.DateVal < right.DateVal;
                        break;

                    case 30:
                        result = left.DateVal <= right.DateVal;
                        break;

                    case 31:
                        result = left.DateVal == right.DateVal;
                        break;

                    case 32:
                        result = left.DateVal != right.DateVal;
                        break;
                }
            }
            else if (left.Type == EvalType.BOOL && right.Type == EvalType.BOOL)
            {
                // Booleans are mapped to 1 and 0 and written into the DVal of both argument
                // objects, so TRUE > FALSE holds and the caller's objects keep those numbers
                // afterwards.
                left.DVal = Convert.ToDecimal(left.BVal);
                right.DVal = Convert.ToDecimal(right.BVal);
                switch (op)
                {
                    case 27:
                        result = left.DVal > right.DVal;
                        break;
                    case 28:
                        result = left.DVal >= right.DVal;
                        break;

                    case 29:
                        result = left.DVal < right.DVal;
                        break;

                    case 30:
                        result = left.DVal <= right.DVal;
                        break;

                    case 31:
                        result = left.DVal == right.DVal;
                        break;

                    case 32:
                        result = left.DVal != right.DVal;
                        break;
                }
            }
            else if (left.Type == EvalType.ARRAY && right.Type == EvalType.ARRAY)
            {
                // Arrays of different lengths compare false under every operator, NEQ included.
                if (left.ArrayVal.Count == right.ArrayVal.Count)
                {
                    bool resultFlag = true;
                    for (int i = 0; i < left.ArrayVal.Count; i++)
                    {
                        // Elements are compared pairwise by recursion and combined with AND, so
                        // every pair must satisfy the operator: [1, 2] LT [2, 3] is true, [1, 2]
                        // NEQ [1, 3] is false because the first pair is equal, and two empty
                        // arrays give true.
                        resultFlag &= CompareEvalResult(left.ArrayVal[i], right.ArrayVal[i], op);
                    }
                    result = resultFlag;
                }
            }
            else
            {
                // Any other pairing of types, such as a number against a string or two UNDEFINED
                // values, counts as different: only NEQ is true, so 5 EQ "5" is false.
                result = op == 32;
            }
            return result;
        }
        #endregion

        #region Math and Trig
        /// <summary>
        /// a + b
        /// </summary>
        [SRDisplayName("Function_Add_Name")]
        [SRDescription("Function_Add_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("ADD( <number, datetime, or string>, <number, datetime, or string>)", " + ")]
        [MetaType(TokenMetaTypes.Float | TokenMetaTypes.DateTime | TokenMetaTypes.Timespan)]
        public EvaluationResult ADD(EvaluationResult a, EvaluationResult b)
        {
            EvaluationResult result = new EvaluationResult();
            // ToDecimal and ToDateTime each return a pair whose first item says whether the
            // conversion succeeded and whose second item holds the value; both operands are tried
            // both ways before a case is chosen.
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            Tuple<bool, decimal> bNum = b.ToDecimal(retainType: true, detectType: true);

            Tuple<bool, DateTime> aDate = a.ToDateTime(retainType: true, detectType: true);
            Tuple<bool, DateTime> bDate = b.ToDateTime(retainType: true, detectType: true);

            // The numeric case is tested first, so an operand that converts both ways is added as
            // a number.
            if (aNum.Item1 && bNum.Item1)
            {
                result.Type = EvalType.DECIMAL;
                result.DVal = aNum.Item2 + bNum.Item2;
            }
            else if (aNum.Item1 && bDate.Item1)
            {
                // Number plus date: the result takes the date operand's own type, DATE or
                // DATETIME, and the number is added as days with any fraction becoming time of
                // day, so 1.5 plus 1 Jan 2020 00:00 gives 2 Jan 2020 12:00.
                result.Type = b.Type;
                result.DateVal = bDate.Item2.AddDays(Convert.ToDouble(aNum.Item2));
            }
            else if (aDate.Item1 && bNum.Item1)
            {
                result.Type = a.Type;
                // Date plus number is handled the same way with the operands swapped.
                result.DateVal = aDate.Item2.AddDays(Convert.ToDouble(bNum.Item2));
            }
            else
            {
                // Two dates, or an operand that converts neither way, cannot be added.
                throw FormulaException.NewInvalidParameterValueException();
            }
            return result;
        }

        /// <summary>
        /// a - b
        /// </summary>
        [SRDisplayName("Function_Sub_Name")]
        [SRDescription("Function_Sub_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("SUB( <number, datetime, or string>, <number, datetime, or string>)", " - ")]
        [MetaType(TokenMetaTypes.Float | TokenMetaTypes.DateTime | TokenMetaTypes.Timespan)]
        public EvaluationResult SUB(EvaluationResult a, EvaluationResult b)
        {
            EvaluationResult result = new EvaluationResult();
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            Tuple<bool, decimal> bNum = b.ToDecimal(retainType: true, detectType: true);

            Tuple<bool, DateTime> aDate = a.ToDateTime(retainType: true, detectType: true);
            Tuple<bool, DateTime> bDate = b.ToDateTime(retainType: true, detectType: true);

            if (aNum.Item1 && bNum.Item1)
            {
                result.Type = EvalType.DECIMAL;
                result.DVal = aNum.Item2 - bNum.Item2;
            }
            else if (aDate.Item1 && bDate.Item1)
            {
                // Date minus date gives a plain number of days with the fraction kept: 3 Jan 12:00
                // minus 1 Jan 00:00 is 2.5.
                result.Type = EvalType.DECIMAL;
                TimeSpan dateDiff = aDate.Item2 - bDate.Item2;
                result.DVal = Convert.ToDecimal(dateDiff.TotalDays);
            }
            else if (aDate.Item1 && bNum.Item1)
            {
                result.Type = a.Type;
                // Date minus number moves the date back by that many days and keeps its type;
                // number minus date has no case and ends in the error below.
                result.DateVal = aDate.Item2.AddDays(Convert.ToDouble(-bNum.Item2));
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            return result;
        }

        /// <summary>
        /// a * b
        /// </summary>
        [SRDisplayName("Function_Mult_Name")]
        [SRDescription("Function_Mult_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MULT( <number>, <number>)", " * ")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MULT(EvaluationResult a, EvaluationResult b)
        {
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            Tuple<bool, decimal> bNum = b.ToDecimal(retainType: true, detectType: true);
            if (!aNum.Item1)
            {
                // Each operand is checked on its own so the error carries the text of the one that
                // failed.
                throw FormulaException.NewInvalidNumException(a.ToString());
            }

            if (!bNum.Item1)
            {
                throw FormulaException.NewInvalidNumException(b.ToString());
            }

            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = aNum.Item2 * bNum.Item2 };
        }

        /// <summary>
        /// a / b
        /// </summary>
        [SRDisplayName("Function_Div_Name")]
        [SRDescription("Function_Div_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("DIV( <number>, <number>)", " / ")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult DIV(EvaluationResult a, EvaluationResult b)
        {
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            Tuple<bool, decimal> bNum = b.ToDecimal(retainType: true, detectType: true);
            if (!aNum.Item1)
            {
                throw FormulaException.NewInvalidNumException(a.ToString());
            }

            if (!bNum.Item1)
            {
                throw FormulaException.NewInvalidNumException(b.ToString());
            }

            // Checked before dividing because decimal division by zero would throw
            // DivideByZeroException; the formula error carries the dividend instead.
            if (bNum.Item2 == 0)
            {
                throw FormulaException.NewDivByZeroException(aNum.Item2);
            }

            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = aNum.Item2 / bNum.Item2 };
        }

        /// <summary>
        /// a / b
        /// </summary>
        [SRDisplayName("Function_IDiv_Name")]
        [SRDescription("Function_IDiv_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("IDIV( <number>, <number>)", " // ")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult IDIV(EvaluationResult a, EvaluationResult b)
        {
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            Tuple<bool, decimal> bNum = b.ToDecimal(retainType: true, detectType: true);
            if (!aNum.Item1)
            {
                throw FormulaException.NewInvalidNumException(a.ToString());
            }

            if (!bNum.Item1)
            {
                throw FormulaException.NewInvalidNumException(b.ToString());
            }

            if (bNum.Item2 == 0)
            {
                throw FormulaException.NewDivByZeroException(aNum.Item2);
            }

            // Math.Truncate drops the fraction toward zero, so 7 // 2 is 3 and -7 // 2 is -3.
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Math.Truncate(aNum.Item2 / bNum.Item2) };
        }

        /// <summary>
        /// Raises a number to the power of another.
        /// </summary>
        [SRDisplayName("Function_Power_Name")]
        [SRDescription("Function_Power_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("POWER( <number>, <number>)", " ^ ")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult POWER(EvaluationResult baseValue, EvaluationResult exponent)
        {
            Tuple<bool, decimal> baseNumber = baseValue.ToDecimal(retainType: true, detectType: true);
            Tuple<bool, decimal> exp = exponent.ToDecimal(retainType: true, detectType: true);
            if (!baseNumber.Item1)
            {
                throw FormulaException.NewInvalidNumException(baseValue.ToString());
            }

            if (!exp.Item1)
            {
                throw FormulaException.NewInvalidNumException(exponent.ToString());
            }

            // Computed in double precision and converted back. A result outside the decimal range,
            // or NaN such as from a negative base with a fractional exponent, makes
            // Convert.ToDecimal throw OverflowException. POWER(2, 10) gives 1024.
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Pow(Convert.ToDouble(baseNumber.Item2), Convert.ToDouble(exp.Item2))) };
        }

        /// <summary>
        /// Calculate the exponent.
        /// </summary>
        [SRDisplayName("Function_Exp_Name")]
        [SRDescription("Function_Exp_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("EXP()")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult EXP(EvaluationResult exponent)
        {
            Tuple<bool, decimal> exp = exponent.ToDecimal(retainType: true, detectType: true);
            if (!exp.Item1)
            {
                throw FormulaException.NewInvalidNumException(exponent.ToString());
            }

            // e raised to the argument, computed in double; exponents above about 66 exceed the
            // decimal range and Convert.ToDecimal throws OverflowException.
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Exp(Convert.ToDouble(exp.Item2))) };
        }

        /// <summary>
        ///  SUM(<c>decimalValue1</c>, <c>decimalValue2</c>, ...)
        /// </summary>
        /// <remarks>
        /// Adds a decimal list of numbers
        /// </remarks>
        /// <param name="args">List of numbers to be added.</param>
        [SRDisplayName("Function_Sum_Name")]
        [SRDescription("Function_Sum_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("SUM( <number>, <number>, <number...> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult SUM(params EvaluationResult[] args)
        {
            // Nested arrays are flattened first, so SUM(1, [2, [3]]) sees 1, 2 and 3 and gives 6.
            List<EvaluationResult> eums = FlattenArray(args);
            // No arguments, or only UNDEFINED ones, is an argument count error; past that, items
            // that fail numeric conversion are skipped, so a sum with nothing numeric in it is 0.
            if (FilterExcludeType(eums, EvalType.UNDEFINED).Count == 0)
            {
                throw FormulaException.NewArgCountException();
            }
            else
            {
                EvaluationResult result = new EvaluationResult();
                result.Type = EvalType.DECIMAL;
                result.DVal = 0;
                foreach (
                    Tuple<bool, decimal> argNum in
                        from arg in eums select arg.ToDecimal(retainType: true, detectType: true)
                    )
                {
                    if (argNum.Item1)
                        result.DVal += argNum.Item2;
                }

                return result;
            }
        }

        /// <summary>
        /// LARGE(<c>aScoreArray</c>, <c>nValueIndex</c>)
        /// </summary>
        /// <remarks>
        /// Accept one simple decimal array
        /// </remarks>
        [SRDisplayName("Function_Large_Name")]
        [SRDescription("Function_Large_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("LARGE( [<number>, <number>, <number...>] , index)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult LARGE(EvaluationResult a, EvaluationResult index)
        {
            bool isMutiple = false;
            // Scalar index: picks the index-th largest of the DECIMAL elements.
            if (index.Type == EvalType.DECIMAL && a.Type == EvalType.ARRAY)
            {
                // Convert.ToInt32 rounds to the nearest integer with halves going to the even
                // neighbour, so 2.5 selects the 2nd largest and 3.5 the 4th.
                int inex = Convert.ToInt32(index.DVal);
                // The index must be at least 1 and no more than the number of DECIMAL elements;
                // elements of other types are ignored and do not count.
                if (inex >= 1 && inex <= a.ArrayVal.Count && inex <= a.ArrayVal.Where(v => v.Type == EvalType.DECIMAL).Count())
                {
                    // Descending order, then skipping index - 1 items: for [3, 9, 5] and index 2
                    // the order is 9, 5, 3 and the result is 5. Equal values stay separate, so [7,
                    // 7, 1] with index 2 gives 7.
                    EvaluationResult r = a.ArrayVal.Where(
                            v => v.Type == EvalType.DECIMAL
                        ).OrderByDescending(
                            v => v.DVal
                        ).Skip(
                            inex - 1
                        ).First();
                    return r;
                }
                else
                {
                    throw FormulaException.NewIndexOutOfRangeException(inex);
                }
            }
            else if (index.Type == EvalType.ARRAY && a.Type == EvalType.ARRAY)
            {
                // Array of indexes: each DECIMAL index is resolved by the scalar path above and
                // the results come back as an array in index order, with non-DECIMAL indexes
                // skipped, so LARGE([3, 9, 5], [1, 3]) gives [9, 3].
                if (index.ArrayVal != null && index.ArrayVal.Count > 0)
                {
                    List<EvaluationResult> result = new List<EvaluationResult>();
                    foreach (EvaluationResult t in index.ArrayVal)
                    {
                        if (t.Type == EvalType.DECIMAL)
                        {
                            if (isMutiple == false)
                            {
                                isMutiple = true;
                            }
                            EvaluationResult returnSimpleValue = LARGE(a, t);
                            result.Add(returnSimpleValue);
                        }
                    }

                    return new EvaluationResult { Type = EvalType.ARRAY, ArrayVal = result };
                }
            }
            // Any other pairing of types, or an empty or null index array, ends here.
            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// MAX(<c>aArgs1</c>, <c>aArgs2</c>, <c>aArgs...</c>)
        /// 
        /// </summary>
        /// <remarks>
        /// Accept one array or multiple arguments
        /// </remarks>
        [SRDisplayName("Function_Max_Name")]
        [SRDescription("Function_Max_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MAX( <number>, <number>, <number...> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MAX(params EvaluationResult[] args)
        {
            List<EvaluationResult> argList = FlattenArray(args);
            if (FilterExcludeType(argList, EvalType.UNDEFINED).Count == 0)
            {
                throw FormulaException.NewArgCountException();
            }
            else
            {
                // Decimal.MinValue is a sentinel that any real number replaces.
                EvaluationResult max = new EvaluationResult { Type = EvalType.DECIMAL, DVal = Decimal.MinValue };
                // The Where clause is evaluated lazily as the loop runs, so each element is tested
                // against the running maximum; only DECIMAL items take part, and MAX(3, [8, 5],
                // "x") gives 8.
                foreach (EvaluationResult argNum in argList.Where(arg => arg.Type == EvalType.DECIMAL && arg.DVal > max.DVal))
                {
                    max.DVal = argNum.DVal;
                }
                // With no DECIMAL item the sentinel survives and the result is 0, so MAX("x") is
                // 0; a real maximum of Decimal.MinValue would also come back as 0.
                if (max.DVal == Decimal.MinValue)
                {
                    max.DVal = 0;
                }
                return max;
            }
        }

        /// <summary>
        /// MAXA(<c>aArgs1</c>, <c>aArgs2</c>, <c>aArgs...</c>)
        /// </summary>
        /// <remarks>
        /// This function copied from MAX function, and added check for boolean and string values.
        /// Accept one array or multiple arguments
        /// </remarks>
        [SRDisplayName("Function_MaxA_Name")]
        [SRDescription("Function_MaxA_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MAXA( <string, number, boolean>, <string, number, boolean>, <string, number, boolean...> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MAXA(params EvaluationResult[] args)
        {
            List<EvaluationResult> argList = FlattenArray(args);
            if (FilterExcludeType(argList, EvalType.UNDEFINED).Count == 0)
            {
                throw FormulaException.NewArgCountException();
            }
            else
            {
                EvaluationResult max = new EvaluationResult { Type = EvalType.DECIMAL, DVal = Decimal.MinValue };
                foreach (EvaluationResult argVal in argList)
                {
                    // Unlike MAX, strings count as 0 and booleans as 1 or 0: MAXA(-5, "x") gives 0
                    // and MAXA(-5, TRUE) gives 1.
                    if (argVal.Type == EvalType.DECIMAL && argVal.DVal > max.DVal)
                    {
                        max.DVal = argVal.DVal;
                    }
                    else if (argVal.Type == EvalType.STRING && max.DVal < 0)
                    {
                        max.DVal = 0;
                    }
                    else if (argVal.Type == EvalType.BOOL)
                    {
                        if (argVal.BVal && max.DVal < 1)
                        {
                            max.DVal = 1;
                        }
                        else if (!argVal.BVal && max.DVal < 0)
                        {
                            max.DVal = 0;
                        }
                    }
                }
                // As in MAX, an untouched sentinel becomes 0.
                if (max.DVal == Decimal.MinValue)
                {
                    max.DVal = 0;
                }
                return max;
            }
        }

        /// <summary>
        /// MIN(<c>aArgs1</c>, <c>aArgs2</c>, <c>aArgs...</c>)
        /// </summary>
        /// <remarks>
        /// Accept one array or multiple arguments
        /// </remarks>
        [SRDisplayName("Function_Min_Name")]
        [SRDescription("Function_Min_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MIN( <number>, <number>, <number...> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MIN(params EvaluationResult[] args)
        {
            List<EvaluationResult> argList = FlattenArray(args);
            if (FilterExcludeType(argList, EvalType.UNDEFINED).Count == 0)
            {
                throw FormulaException.NewArgCountException();
            }
            else
            {
                // Decimal.MaxValue is the sentinel here.
                EvaluationResult min = new EvaluationResult { Type = EvalType.DECIMAL, DVal = Decimal.MaxValue };
                // Filtered lazily like MAX, so each DECIMAL element is compared with the running
                // minimum: MIN(4, [2, 9]) gives 2.
                foreach (EvaluationResult argNum in argList.Where(arg => arg.Type == EvalType.DECIMAL && arg.DVal < min.DVal))
                {
                    min.DVal = argNum.DVal;
                }
                // No DECIMAL item leaves the sentinel, which becomes 0.
                if (min.DVal == Decimal.MaxValue)
                {
                    min.DVal = 0;
                }
                return min;
            }
        }

        /// <summary>
        /// MINA(<c>aArgs1</c>, <c>aArgs2</c>, <c>aArgs...</c>)
        /// </summary>
        /// <remarks>
        /// This function copied from MIN function, and added check for boolean and string values.
        /// Accept one array or multiple arguments.
        /// </remarks>
        [SRDisplayName("Function_MinA_Name")]
        [SRDescription("Function_MinA_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MINA( <string, number, boolean>, <string, number, boolean>, <string, number, boolean...> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MINA(params EvaluationResult[] args)
        {
            List<EvaluationResult> argList = FlattenArray(args);
            if (FilterExcludeType(argList, EvalType.UNDEFINED).Count == 0)
            {
                throw FormulaException.NewArgCountException();
            }
            else
            {
                EvaluationResult min = new EvaluationResult { Type = EvalType.DECIMAL, DVal = Decimal.MaxValue };
                foreach (EvaluationResult argVal in argList)
                {
                    // Strings count as 0 and booleans as 1 or 0: MINA(5, "x") gives 0, MINA(5,
                    // TRUE) gives 1 and MINA(5, FALSE) gives 0.
                    if (argVal.Type == EvalType.DECIMAL && argVal.DVal < min.DVal)
                    {
                        min.DVal = argVal.DVal;
                    }
                    else if (argVal.Type == EvalType.STRING && min.DVal > 0)
                    {
                        min.DVal = 0;
                    }
                    else if (argVal.Type == EvalType.BOOL)
                    {
                        if (argVal.BVal && min.DVal > 1)
                        {
                            min.DVal = 1;
                        }
                        else if (!argVal.BVal && min.DVal > 0)
                        {
                            min.DVal = 0;
                        }
                    }
                }
                // A sentinel left in place means nothing was counted, giving 0.
                if (min.DVal == Decimal.MaxValue)
                {
                    min.DVal = 0;
                }
                return min;
            }

        }

        /// <summary>
        /// AVG(<c>aArgs1</c>, <c>aArgs2</c>, <c>aArgs...</c>)  or
        /// AVERAGE(<c>aArgs1</c>, <c>aArgs2</c>, <c>aArgs...</c>) 
        /// </summary>
        /// <remarks>
        /// Accept one array or multiple arguments.
        /// </remarks>
        [SRDisplayName("Function_Avg_Name")]
        [SRDescription("Function_Avg_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("AVG( <number>, <number>, <number...> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult AVG(params EvaluationResult[] args)
        {
            List<EvaluationResult> argList = FlattenArray(args);
            if (FilterExcludeType(argList, EvalType.UNDEFINED).Count == 0)
            {
                throw FormulaException.NewArgCountException();
            }
            else
            {
                // Keeps only the items that convert to numbers; the divisor is their count, not
                // the argument count.
                List<Tuple<bool, decimal>> argNums = (from arg in argList select arg.ToDecimal(retainType: true, detectType: true)).Where(argNum => argNum.Item1).ToList();
                if (argNums.Count == 0)
                {
                    // Reached when items exist but none is numeric; this is reported as a division
                    // by zero rather than a count error.
                    throw FormulaException.NewDivByZeroException();
                }
                EvaluationResult result = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                foreach (var argNum in argNums)
                {
                    result.DVal += argNum.Item2;
                }
                // AVG(2, [4, 6]) sums 12 over 3 items and gives 4.
                result.DVal /= argNums.Count;
                return result;
            }
        }


        [Browsable(false)]
        public EvaluationResult AVERAGE(params EvaluationResult[] args)
        {
            // An alias with identical behaviour; Browsable(false) hides it from browsing lists
            // while GetFunction still finds it by name.
            return AVG(args);
        }

        /// <summary>
        /// AVERAGEA(<c>aArgs1</c>, <c>aArgs2</c>, <c>aArgs...</c>)
        /// </summary>
        /// <remarks>
        /// This function copied form AVG function, and add check for all valid values(string, number, bool).
        /// Accept one valid argument.
        /// </remarks>
        [SRDisplayName("Function_AverageA_Name")]
        [SRDescription("Function_AverageA_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("AVERAGEA( <string, number, boolean>, <string, number, boolean>, <string, number, boolean...> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult AVERAGEA(params EvaluationResult[] args)
        {
            // Only UNDEFINED items are removed before counting; everything else, strings included,
            // stays in the divisor.
            List<EvaluationResult> argList = FilterExcludeType(FlattenArray(args), EvalType.UNDEFINED);
            if (argList.Count == 0)
            {
                throw FormulaException.NewArgCountException();
            }
            else
            {
                EvaluationResult result = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                foreach (var argVal in argList)
                {
                    // Numbers add their value and booleans 1 or 0; any other type adds nothing but
                    // is still counted, so AVERAGEA(4, TRUE, "x") is 5 / 3.
                    switch (argVal.Type)
                    {
                        case EvalType.DECIMAL:
                            result.DVal += argVal.DVal;
                            break;
                        case EvalType.BOOL:
                            result.DVal += argVal.BVal ? 1 : 0;
                            break;
                    }
                }
                result.DVal /= argList.Count;
                return result;
            }
        }

        /// <summary>
        /// ABS(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Returns the absolute value of a decimal.
        /// </remarks>
        [SRDisplayName("Function_Abs_Name")]
        [SRDescription("Function_Abs_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("ABS( <number> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult ABS(EvaluationResult a)
        {
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            if (aNum.Item1)
            {
                // Writes the absolute value into the argument object and returns that same object;
                // its Type is left as it was.
                a.DVal = Math.Abs(aNum.Item2);
                return a;
            }
            else
            {
                throw FormulaException.NewInvalidNumException(a.ToString());
            }
        }

        /// <summary>
        /// CHOOSE(nIndex, eArg_1 [, eArg_2, ...])
        /// </summary>
        /// <remarks>
        /// Uses nIndex to choose and return an argument from the list of arguments. Index starts
        /// from 1.
        /// 
        /// Uses following mathematical formula: 
        /// CHOOSE(nIndex, eArg_1 [, eArg_2, ...]) = eArg_nIndex
        /// 
        /// For example:
        /// 
        /// CHOOSE(3, "authors", "most", "of", "helpful", "hints.") = of
        /// </remarks>
        [SRDisplayName("Function_Choose_Name")]
        [SRDescription("Function_Choose_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("CHOOSE(index, <number, string, datetime, bool>, <number, string, datetime, bool>)")]
        public EvaluationResult CHOOSE(EvaluationResult index, params EvaluationResult[] value)
        {
            // At least one choice is needed besides the index.
            if (!value.Any())
            {
                throw FormulaException.NewArgCountException();
            }

            // The index must be a number from 1 to the count of choices; a fractional index inside
            // that range is truncated by the cast, so 2.7 picks the second choice, while 0.5 fails
            // the lower bound.
            if (index.Type == EvalType.DECIMAL && index.DVal >= 1 && index.DVal <= value.Count())
            {
                // Arrays are not flattened here, so an ARRAY argument is one choice and is
                // returned whole; CHOOSE(3, "a", "b", "c") gives "c".
                return value[(int)index.DVal - 1];
            }
            else if (index.Type == EvalType.DECIMAL)
            {
                // An out-of-range number is reported with its truncated value.
                throw FormulaException.NewIndexOutOfRangeException((int)index.DVal);
            }
            else
            {
                throw FormulaException.NewInvalidNumException(index.ToString());
            }
        }

        /// <summary>
        /// CHOOSEA(nIndex, eArg_1 [, eArg_2, ...])
        /// </summary>
        /// <remarks>
        /// This function copied from CHOOSE function, and add check if arg_i is a Array.
        /// If yes, convert this argument containing array to sequential string, number, 
        /// datetime, bool argumnets. Then execute the CHOOSE function.
        /// </remarks>
        [SRDisplayName("Function_ChooseA_Name")]
        [SRDescription("Function_ChooseA_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("CHOOSEA(index, <number, string, datetime, bool>, <number, string, datetime, bool>)")]
        public EvaluationResult CHOOSEA(EvaluationResult index, params EvaluationResult[] values)
        {
            if (!values.Any())
            {
                throw FormulaException.NewArgCountException();
            }
            if (index.Type == EvalType.DECIMAL)
            {
                // Flattening makes the elements of array arguments individual choices: CHOOSEA(2,
                // ["a", "b"], "c") gives "b" and index 3 gives "c".
                List<EvaluationResult> valueList = FlattenArray(values);
                if (index.DVal >= 1 && index.DVal <= valueList.Count())
                {
                    return valueList[(int) index.DVal - 1];
                }
                else
                {
                    throw FormulaException.NewIndexOutOfRangeException((int)index.DVal);
                }
                    
            }
            else
            {
                // A non-number index is reported as an invalid parameter rather than an invalid
                // number as in CHOOSE.
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// FLOOR(<c>decimalValue1</c>, <c>decimalValue2</c>) 
        /// </summary>
        /// <remarks>
        /// Using decimalValue2 to adjust the value of decimalValue1,
        /// when decimalValue1 is denpendented by decimalValue2.
        /// 
        /// FLOOR(2.5, 1) returns 2.  
        /// FLOOR(-2.5, -2) returns -2
        ///  
        /// </remarks>
        [SRDisplayName("Function_Floor_Name")]
        [SRDescription("Function_Floor_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("FLOOR( <number> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult FLOOR(EvaluationResult baseVal, EvaluationResult div = null)
        {
            // AssignDefault turns an omitted argument into a fresh result so its Type can be
            // tested.
            div = AssignDefault(div);
            Tuple<bool, decimal> bVal = baseVal.ToDecimal(retainType: true, detectType: true);
            if (!bVal.Item1)
            {
                throw FormulaException.NewInvalidNumException(baseVal.ToString());
            }
            if (div.Type == EvalType.UNDEFINED)
            {
                // Without a significance the step is 1 for a positive base and -1 otherwise; only
                // its size matters below.
                div = new EvaluationResult { Type = EvalType.DECIMAL, DVal = (bVal.Item2 > 0 ? 1 : -1) };
            }
            Tuple<bool, decimal> dVal = div.ToDecimal(retainType: true, detectType: true);
            if (!dVal.Item1)
            {
                throw FormulaException.NewInvalidNumException(div.ToString());
            }
            EvaluationResult result = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
            // A zero base or zero significance returns 0 before the division is reached.
            if (bVal.Item2 == 0 || dVal.Item2 == 0)
            {
                return result;
            }
            // Only the size of the significance is used and the quotient is floored toward
            // negative infinity: FLOOR(7, 3) is 3 * Math.Floor(2.33) = 6, FLOOR(2.5, 1) is 2 and
            // FLOOR(-2.5, -2) is 2 * Math.Floor(-1.25) = -4.
            result.DVal = Math.Abs(dVal.Item2) * Math.Floor(bVal.Item2 / Math.Abs(dVal.Item2));
            return result;
        }

        /// <summary>
        /// CEILING(<c>decimalValue1</c>, <c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Using decimalValue2 to adjust the value of decimalValue1,
        /// when decimalValue1 is denpendented by decimalValue2.
        /// 
        /// CEILING(2.5, 1) returns 3
        /// CEILING(-2.5, -2) returns -4
        ///
        /// </remarks>
        [SRDisplayName("Function_Ceiling_Name")]
        [SRDescription("Function_Ceiling_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("CEILING( <number> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult CEILING(EvaluationResult baseVal, EvaluationResult div = null)
        {
            div = AssignDefault(div);
            Tuple<bool, decimal> bVal = baseVal.ToDecimal(retainType: true, detectType: true);
            if (!bVal.Item1)
            {
                throw FormulaException.NewInvalidNumException(baseVal.ToString());
            }
            if (div.Type == EvalType.UNDEFINED)
            {
                // Same default step as FLOOR: 1 for a positive base, -1 otherwise.
                div = new EvaluationResult { Type = EvalType.DECIMAL, DVal = (bVal.Item2 > 0 ? 1 : -1) };
            }
            Tuple<bool, decimal> dVal = div.ToDecimal(retainType: true, detectType: true);
            if (!dVal.Item1)
            {
                throw FormulaException.NewInvalidNumException(div.ToString());
            }
            EvaluationResult result = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
            // Avoid divide by zero exception
            if (bVal.Item2 == 0 || dVal.Item2 == 0)
            {
                return result;
            }
            // The quotient is rounded up toward positive infinity with the significance's size:
            // CEILING(7, 3) is 3 * Math.Ceiling(2.33) = 9, CEILING(2.5, 1) is 3 and CEILING(-2.5,
            // -2) is 2 * Math.Ceiling(-1.25) = -2.
            result.DVal = Math.Abs(dVal.Item2) * Math.Ceiling(bVal.Item2 / Math.Abs(dVal.Item2));
            return result;
        }

        /// <summary>
        /// ISEVEN(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Checks if a decimal is a even decimal.
        /// </remarks>
        [SRDisplayName("Function_IsEven_Name")]
        [SRDescription("Function_IsEven_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("ISEVEN( <number>)")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult ISEVEN(EvaluationResult a)
        {
            // A blank argument counts as even.
            if (a.Type == EvalType.UNDEFINED)
            {
                return new EvaluationResult { Type = EvalType.BOOL, BVal = true };
            }
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            if (!aNum.Item1)
            {
                throw FormulaException.NewInvalidNumException(a.ToString());
            }
            // The fraction is dropped before testing, so 3.9 is treated as 3, which is odd, and
            // -4.2 as -4, which is even.
            return new EvaluationResult { Type = EvalType.BOOL, BVal = (Math.Truncate(aNum.Item2) % 2) == 0 };
        }

        /// <summary>
        /// ISODD(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Checks if a decimal is a odd decimal.
        /// </remarks>
        [SRDisplayName("Function_IsOdd_Name")]
        [SRDescription("Function_IsOdd_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("ISODD( <number>)")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult ISODD(EvaluationResult a)
        {
            // A blank argument is not odd.
            if (a.Type == EvalType.UNDEFINED)
            {
                return new EvaluationResult { Type = EvalType.BOOL, BVal = false };
            }
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            if (!aNum.Item1)
            {
                throw FormulaException.NewInvalidNumException(a.ToString());
            }
            // Here the remainder is taken before truncation: -3.5 % 2 is -1.5, whose absolute
            // value truncates to 1, so -3.5 is odd; 4.5 % 2 is 0.5, which truncates to 0, so 4.5
            // is not.
            return new EvaluationResult { Type = EvalType.BOOL, BVal = Math.Truncate(Math.Abs(aNum.Item2 % 2)) == 1 };
        }

        /// <summary>
        /// MOD(<c>number</c>, <c>number2</c>)
        /// </summary>
        /// <remarks>
        /// Returns the remainder of a number by dividing another number.
        ///
        /// </remarks>
        [SRDisplayName("Function_Mod_Name")]
        [SRDescription("Function_Mod_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MOD( <number>, <number> )", " # ")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MOD(EvaluationResult a, EvaluationResult b)
        {
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            if (!aNum.Item1)
            {
                throw FormulaException.NewInvalidNumException(a.ToString());
            }
            // The argument objects themselves are overwritten with their numeric values and marked
            // DECIMAL; a is returned as the result.
            a.DVal = aNum.Item2;
            a.Type = EvalType.DECIMAL;
            Tuple<bool, decimal> bNum = b.ToDecimal(retainType: true, detectType: true);
            if (!bNum.Item1)
            {
                throw FormulaException.NewInvalidNumException(b.ToString());
            }
            b.DVal = bNum.Item2;
            b.Type = EvalType.DECIMAL;
            // Matching signs use the C# remainder, whose sign follows the dividend: 7 # 3 is 1 and
            // -7 # -3 is -1.
            if ((a.DVal > 0 && b.DVal > 0) || (a.DVal < 0 && b.DVal < 0))
            {
                a.DVal = a.DVal % b.DVal;
            }
            else if ((a.DVal > 0 && b.DVal < 0) || (a.DVal < 0 && b.DVal > 0))
            {
                // With opposite signs a non-zero C# remainder is shifted by the divisor, so its
                // sign follows the divisor. For example, 7 # -3 gives 1 + (-3) = -2 and -7 # 3
                // gives -1 + 3 = 2.
                decimal remainder = a.DVal % b.DVal;
                a.DVal = remainder == 0 ? 0 : remainder + b.DVal;
            }
            else if (b.DVal == 0)
            {
                // Reached whenever b is zero, because both sign branches need a non-zero b; 0 # 0
                // ends here too.
                throw FormulaException.NewDivByZeroException(a.DVal);
            }
            else
            {
                // The remaining case is a zero a with a non-zero b, giving 0.
                a.DVal = 0;
            }
            return a;
        }

        /// <summary>
        /// MINUS(<c>number</c>>)
        /// </summary>
        /// <remarks>
        /// Returns the result of a subtraction.
        /// </remarks>
        [SRDisplayName("Function_Minus_Name")]
        [SRDescription("Function_Minus_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MINUS( <number>)", "- ")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MINUS(EvaluationResult a)
        {
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            if (aNum.Item1)
            {
                // Negates into the argument object and returns it; its Type is not changed.
                a.DVal = -aNum.Item2;
                return a;
            }
            else
            {
                throw FormulaException.NewInvalidNumException(a.ToString());
            }
        }

        /// <summary>
        /// EVEN(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Round up a non-null decimal to the nearest even number.
        /// 
        /// EVEN(5) returns 6.
        /// EVEN(-3) returns -4.
        /// 
        /// </remarks>
        [SRDisplayName("Function_Even_Name")]
        [SRDescription("Function_Even_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("Even( <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult EVEN(EvaluationResult a)
        {
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            if (aNum.Item1)
            {
                decimal result;
                // Positive values round up to a whole number and then to the next even one: 5
                // becomes 6, 2.1 becomes 3 and then 4, and 4 stays 4.
                if (aNum.Item2 > 0)
                {
                    result = Math.Ceiling(aNum.Item2);
                    if (result % 2 == 1)
                    {
                        result += 1;
                    }
                }
                else if (aNum.Item2 < 0)
                {
                    // Negative values round away from zero in the same way: -3 becomes -4, -2.5
                    // becomes -3 and then -4, and -2 stays -2.
                    result = Math.Floor(aNum.Item2);
                    if (Math.Abs(result) % 2 == 1)
                    {
                        result -= 1;
                    }
                }
                else
                {
                    // Zero is already even.
                    result = 0;
                }
                // The argument object is rewritten as a DECIMAL and returned.
                a.Type = EvalType.DECIMAL;
                a.DVal = result;
                return a;
            }
            else
            {
                throw FormulaException.NewInvalidNumException(a.ToString());
            }
        }

        /// <summary>
        /// ODD(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Round up a non-null decimal to the nearest odd number.
        ///
        /// ODD(5) returns 5.
        /// ODD(-3) returns -5.
        /// 
        /// </remarks>
        [SRDisplayName("Function_Odd_Name")]
        [SRDescription("Function_Odd_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("ODD( <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult ODD(EvaluationResult a)
        {
            Tuple<bool, decimal> aNum = a.ToDecimal(retainType: true, detectType: true);
            if (aNum.Item1)
            {
                decimal result;
                if (aNum.Item2 > 0)
                {
                    // Positive values round up to a whole number and then to the next odd one: 5
                    // stays 5, 4.2 becomes 5 and 6 becomes 7.
                    result = Math.Ceiling(aNum.Item2);
                    if (result % 2 == 0)
                    {
                        result += 1;
                    }
                }
                else if (aNum.Item2 < 0)
                {
                    // Negative values round away from zero: -3 stays -3, -4 becomes -5 and -2.5
                    // becomes -3.
                    result = Math.Floor(aNum.Item2);
                    if (Math.Abs(result) % 2 == 0)
                    {
                        result -= 1;
                    }
                }
                else
                {
                    // Zero becomes 1.
                    result = 1;
                }

                // As in EVEN, the argument object carries the result.
                a.Type = EvalType.DECIMAL;
                a.DVal = result;
                return a;
            }
            else
            {
                throw FormulaException.NewInvalidNumException(a.ToString());
            }
        }

        /// <summary>
        /// COUNTUNIQUE(<c>aValues</c>)
        /// </summary>
        /// <remarks>
        /// Accepts one argument of list. Counts the number of unique values in a
        /// list or range of values.
        /// 
        /// Examples: COUNTUNIQUE([1,3,5,2,3,1,3,4,3,5,2]) = 5
        ///           COUNTUNIQUE([3.45,  1.2, 1.2, 2.3, 4.1,  1.0, 0.3,  2.3,  2.4, 12.3, 666]) = 9
        /// </remarks>
        [SRDisplayName("Function_CountUnique_Name")]
        [SRDescription("Function_CountUnique_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("COUNTUNIQUE([ <number>, <number>, <number...>])")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult COUNTUNIQUE(EvaluationResult listArray)
        {
            if (listArray.Type == EvalType.ARRAY)
            {
                // Distinct compares elements through EvaluationResult's own Equals and
                // GetHashCode, so whether two equal numbers count once depends on how that type
                // defines equality. Only top-level elements are considered; nested arrays are not
                // flattened.
                int distinctEumsLength = listArray.ArrayVal.Distinct().Count();
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = distinctEumsLength };
            }
            else
            {
                // Any argument that is not an array is rejected.
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// COUNT(<c>aValues</c>)
        /// </summary>
        /// <remarks>
        /// Accepts multiple arguments. Counts the number of cells that 
        /// contain numbers in the list of arguments.
        /// 
        /// Examples: 
        /// COUNT("March 8", 1.2, "Supercalifragilisticexpialidocious") = 1
        /// </remarks>
        [SRDisplayName("Function_Count_Name")]
        [SRDescription("Function_Count_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("COUNT( <number>, <number>, <number...>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult COUNT(params EvaluationResult[] args)
        {
            // Counts only top-level DECIMAL arguments; arrays are not flattened, so COUNT([1, 2])
            // is 0 and COUNT(1, "a", 2.5) is 2.
            int number = args.Count(element => element.Type == EvalType.DECIMAL);
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = number };
        }

        /// <summary>
        /// COUNTA(<c>aValues</c>)
        /// </summary>
        /// <remarks>
        /// Accepts multiple arguments. Counts the number of cells that are 
        /// not empty in the list of arguments.
        /// 
        /// Examples:
        /// COUNTA("1", "5", "Supercalifragilisticexpialidocious") = 3
        /// 
        /// </remarks>
        [SRDisplayName("Function_CountA_Name")]
        [SRDescription("Function_CountA_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("COUNTA( <number, string, datetime, bool>, <number, string, datetime, bool>, <number, string, datetime, bool...>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult COUNTA(params EvaluationResult[] args)
        {
            // Every argument other than UNKNOWN or UNDEFINED counts once, an array included as a
            // single item.
            int number = args.Count(x => (x.Type != EvalType.UNKNOWN && x.Type != EvalType.UNDEFINED));
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = number };
        }

        /// <summary>
        /// COUNTBLANK(<c>aValues</c>)
        /// </summary>
        /// <remarks>
        /// Accepts multiple arguments. Counts the number of blank cells in 
        /// the list of arguments.
        /// 
        /// Examples:
        /// COUNTBLANK("", "+$'.56 abcd", "%635abc@#", "", "hello2000") = 2
        /// 
        /// </remarks>
        [Browsable(false)]
        [SRDisplayName("Function_CountBlank_Name")]
        [SRDescription("Function_CountBlank_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("COUNTNBLANK( <number, string, datetime, bool>, <number, string, datetime, bool>, <number, string, datetime, bool...>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult COUNTBLANK(params EvaluationResult[] args)
        {
            // Only UNDEFINED arguments count; an empty string is a STRING and is not counted.
            int number = args.Count(x => x.Type == EvalType.UNDEFINED);
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = number };
        }

        /// <summary>
        ///  COUNTIF([<c>valueRange</c>], <c>criteria</c>)
        /// </summary>
        /// <remarks>
        /// Accepts 2 arguments, the arguments can be a value or a range.
        /// If the first argument is a value, converts it to a range.
        /// 
        /// The second argument can be a string, a number, or a boolean. Compares the 2 arguments of the function,
        /// and returns the count.
        /// 
        /// Examples:
        /// COUNTIF(["Tony Stark",12,"Natasha",19.6,16,12,"Volstagg"], ">12") = 3
        /// COUNTIF(["apple", "chili", "pizza"], "*") = 3
        /// COUNTIF([1,0,5,0,1], "TRUE") = 2
        /// 
        /// </remarks>
        [SRDisplayName("Function_CountIf_Name")]
        [SRDescription("Function_CountIf_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("COUNTIF([ <number, string, datetime, bool>, <number, string, datetime, bool...>], <number, string, datetime, bool>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult COUNTIF(EvaluationResult range, EvaluationResult criteria)
        {
            int count = 0;
            // The range must be an array and the criterion a string or a number; a boolean
            // criterion is rejected.
            if ((range.Type != EvalType.ARRAY) || (criteria.Type != EvalType.STRING && criteria.Type != EvalType.DECIMAL))
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // Only top-level DECIMAL and STRING elements are examined; dates, booleans and nested
            // arrays never match.
            List<EvaluationResult> numdm = FilterByType(range.ArrayVal, EvalType.DECIMAL);
            List<EvaluationResult> strings = FilterByType(range.ArrayVal, EvalType.STRING);
            if (criteria.Type == EvalType.DECIMAL)
            {
                // A numeric criterion means exact equality against numbers only: COUNTIF([1, 2, 2,
                // "2"], 2) is 2.
                count = numdm.Count(v => v.DVal == criteria.DVal);
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = count };
            }
            else
            {
                // Every '=', '>' and '<' is removed wherever it appears; if what is left parses as
                // a number the criterion is a numeric comparison, otherwise it is a wildcard text
                // pattern.
                string changedString = criteria.SVal.Replace("=", string.Empty).Replace(">", string.Empty).Replace("<", string.Empty);
                decimal parsedCriteria;
                // decimal.TryParse follows the current culture, so the number formats accepted in
                // a criterion depend on it.
                if (decimal.TryParse(changedString, out parsedCriteria))
                {
                    if (criteria.SVal.Length > 0)
                    {
                        // "5" or "=5" means equality; the Substring check makes sure the operator
                        // text is exactly one leading '='.
                        if ((criteria.SVal[0] == '=' && criteria.SVal.Substring(1) == changedString) || criteria.SVal == changedString)
                        {
                            count = numdm.Count(v => v.DVal == Convert.ToDecimal(changedString));
                            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = count };
                        }
                        else if (criteria.SVal[0] == '<')
                        {
                            // "<>5" is the only operator that also looks at strings: numbers other
                            // than 5 and strings other than "5" are counted, so COUNTIF([1, 5,
                            // "a"], "<>5") is 2.
                            if (criteria.SVal.Length > 1 && criteria.SVal[1] == '>' && criteria.SVal.Remove(0, 2) == changedString)
                            {
                                count = numdm.Count(v => v.DVal != Convert.ToDecimal(changedString));
                                count += strings.Count(v => v.SVal != changedString);
                            }
                            else if (criteria.SVal.Length > 1 && criteria.SVal[1] == '=' && criteria.SVal.Remove(0, 2) == changedString)
                            {
                                // "<=5" counts numbers up to and including 5.
                                count = numdm.Count(v => v.DVal <= Convert.ToDecimal(changedString));
                            }
                            else if (criteria.SVal.Substring(1) == changedString)
                            {
                                // "<5" counts numbers below 5; a shape matching none of these
                                // three leaves the count at 0.
                                count = numdm.Count(v => v.DVal < Convert.ToDecimal(changedString));
                            }
                            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = count };
                        }
                        else if (criteria.SVal[0] == '>')
                        {
                            if (criteria.SVal.Length > 1 && criteria.SVal[1] == '=' && criteria.SVal.Remove(0, 2) == changedString)
                            {
                                // ">=5" counts numbers from 5 up.
                                count = numdm.Count(v => v.DVal >= Convert.ToDecimal(changedString));
                            }
                            else if (criteria.SVal.Substring(1) == changedString)
                            {
                                // ">5" counts numbers above 5: for [12, 19.6, 16, 12] and ">12"
                                // the count is 2.
                                count = numdm.Count(v => v.DVal > Convert.ToDecimal(changedString));
                            }
                            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = count };
                        }
                        else
                        {
                            // A numeric criterion with operator characters in other places, such
                            // as "5=", matches nothing.
                            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                        }
                    }
                    else
                    {
                        return new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                    }
                }
                else
                {
                    // Wildcards become a regular expression: '?' turns into '.', '*' into '.*',
                    // and the '~' escapes are rewritten so "~?" and "~*" match a literal '?' or
                    // '*'. Other regular expression characters pass through as they are, so a '.'
                    // in the criterion matches any character.
                    var regularExpression = criteria.SVal.Replace("?", ".").Replace("~.", "\\?").Replace("*", ".*").Replace("~.*", "\\*").Replace("~\\?", "~.").Replace("~\\*", "~.*");
                    // The anchors make the whole string match: "app*" matches "apple" but "app"
                    // does not; matching ignores case.
                    regularExpression = regularExpression.Insert(0, "^").Insert(regularExpression.Length + 1, "$");
                    count = strings.Count(v => Regex.IsMatch(v.SVal, regularExpression, RegexOptions.IgnoreCase));
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = count };
                }
            }
        }

        /// <summary>
        /// COUNTIFS( criteria_range1, criteria1, criteria_range2, criteria2, ...)
        /// </summary>
        /// <remarks>
        /// Accepts one base range dataset and N pairs of values/ranges.
        /// Using the base range, compares it to all the conditionals for a match.
        /// 
        /// Examples:
        /// COUNTIF("Sales", ">5", "Corp2", "Test") = 4
        /// </remarks>
        [Browsable(false)]
        [SRDisplayName("Function_CountIfs_Name")]
        [SRDescription("Function_CountIfs_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("COUNTIFS( <string, number, datetime, bool>, <string, number, datetime, bool>, [<string, number, datetime, bool...>])")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult COUNTIFS(EvaluationResult range, EvaluationResult criteria, params EvaluationResult[] args)
        {
            // The first pair follows the same argument rules as COUNTIF.
            if (range.Type != EvalType.ARRAY || (criteria.Type != EvalType.STRING && criteria.Type != EvalType.DECIMAL))
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            List<List<int>> resultIndex = new List<List<int>>();
            // Every further range must have exactly as many elements as the first, so that
            // positions line up across ranges.
            int sizeCount = range.ArrayVal.Count;
            // CountRange returns the zero-based positions that satisfy a pair; one position list
            // is collected per pair.
            resultIndex.Add(CountRange(range, criteria));
            // Extra arguments are read as (range, criterion) pairs, so an odd count leaves the
            // last range without a criterion and the pair lookup reads past the end.
            for (int i = 0; i < args.Count(); i += 2)
            {
                if (args[i].ArrayVal.Count != sizeCount)
                {
                    throw FormulaException.NewInvalidParameterValueException();
                }
                resultIndex.Add(CountRange(args[i], args[i + 1]));
            }
            int resultCount = 0;
            // A position counts when it appears in every list. With [1, 5, 7] and ">4" giving {1,
            // 2}, and ["a", "b", "a"] with "a" giving {0, 2}, only position 2 is shared and the
            // result is 1.
            foreach (var n in resultIndex[0])
            {
                int isSatisfy = 1;
                foreach (List<int> t in resultIndex)
                {
                    if (t.Contains(n) == false)
                    {
                        isSatisfy = 0;
                    }
                }
                if (isSatisfy == 1) resultCount++;
            }

            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = resultCount };
        }

        /// <summary>
        ///  SUMIF([<c>valueRange</c>], <c>criteria</c>)
        /// </summary>
        /// <remarks>
        /// Accepts 2 arguments - Sums up the arguments in the range specified by countRange,
        /// if the arguments meet the requirement specified by argument criteria.
        /// 
        /// First argument is the range of arguments and the second is the criteria
        /// 
        /// Examples - 
        /// SUMIF(["apple", "chili", "pizza"], 'd') = 2
        /// </remarks>
        [SRDisplayName("Function_SumIf_Name")]
        [SRDescription("Function_SumIf_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("SUMIF([ <number, string ...>],  <number, string>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult SUMIF(EvaluationResult range, EvaluationResult criteria, EvaluationResult sumRange = null)
        {
            // Without a separate sum range, the matching cells are summed from the range itself.
            sumRange = AssignDefault(sumRange);
            if (sumRange.Type == EvalType.UNDEFINED)
            {
                sumRange = range;
            }
            // All three arguments must pass the same type rules as COUNTIF, the sum range
            // included.
            if ((range.Type != EvalType.ARRAY) || ((criteria.Type != EvalType.STRING && criteria.Type != EvalType.DECIMAL)) || (sumRange.Type != EvalType.ARRAY))
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // Positions in range that satisfy the criterion, in CountRange's order.
            List<int> index = CountRange(range, criteria);
            if (!index.Any())
            {
                return new EvaluationResult {Type = EvalType.DECIMAL, DVal = 0};
            }
            // Each position reads the same position in sumRange, and only DECIMAL cells add.
            // TakeWhile stops at the first position beyond sumRange's length instead of skipping
            // it. SUMIF([1, 5, 7], ">4") is 12, and SUMIF(["a", "b", "a"], "a", [10, 20, 30]) is
            // 40.
            decimal sum = index.TakeWhile(index2 => index2 < sumRange.ArrayVal.Count).Where(index2 => sumRange.ArrayVal[index2].Type == EvalType.DECIMAL).Sum(index2 => sumRange.ArrayVal[index2].DVal);
            return new EvaluationResult {Type = EvalType.DECIMAL, DVal = sum};
        }

        /// <summary>
        ///  AVERAGEIF([<c>valueRange</c>], <c>criteria</c>)
        /// </summary>
        /// <remarks>
        /// Accepts 2 arguments - Average the arguments in the range specified by countRange,
        /// if the arguments meet the requirement specified by argument criteria.
        /// 
        /// First argument is the range of arguments and the second is the criteria
        /// 
        /// Examples:
        /// AVERAGEIF(["apple", "chili", "pizza", 4, 5, 6], 'd') = 5.0
        /// </remarks>
        [SRDisplayName("Function_AverageIf_Name")]
        [SRDescription("Function_AverageIf_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("AVERAGEIF([ <number, string ...>],  <number, string>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult AVERAGEIF(EvaluationResult range, EvaluationResult criteria, EvaluationResult sumRange = null)
        {
            sumRange = AssignDefault(sumRange);
            if (sumRange.Type == EvalType.UNDEFINED)
            {
                sumRange = range;
            }
            // The numerator sums the sum range, but the count comes from COUNTIF on the criterion
            // range alone.
            decimal upFormula = SUMIF(range, criteria, sumRange).DVal;
            decimal downFormula = COUNTIF(range, criteria).DVal;
            decimal result = 0;
            // A zero sum or a zero count gives 0 rather than an error; AVERAGEIF([1, 5, 7], ">4")
            // is 12 / 2 = 6.
            if (upFormula != 0 && downFormula != 0)
            {
                result = upFormula/downFormula;
            }
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = result };
        }

        /// <summary>
        /// Round(<c>number</c>, <c>digits</c>) 
        /// </summary>
        /// <remarks>
        /// Rounds a number to a specified number of digits. The round
        /// of 5 is following the principle: Round half up.
        /// 
        /// Round(2.15, 1) means rounding to one decimal place, so it returns 2.2.
        /// Round(2.149, 1) means rounding to one decimal place, so it returns 2.1.
        /// 
        /// </remarks>
        [SRDisplayName("Function_Round_Name")]
        [SRDescription("Function_Round_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("ROUND( <number>, <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult ROUND(EvaluationResult number, EvaluationResult digits = null)
        {
            // An omitted digits argument is accepted as UNDEFINED and is not replaced, so its DVal
            // is used as it comes from a fresh EvaluationResult.
            digits = AssignDefault(digits);
            if (number.Type == EvalType.DECIMAL && (digits.Type == EvalType.DECIMAL || digits.Type == EvalType.UNDEFINED))
            {
                // The fraction of digits is dropped and written back into the digits object.
                digits.DVal = Math.Truncate(digits.DVal);
                // Scales by 10 to the power of digits, rounds half away from zero in double and
                // scales back. Negative digits round to the left of the point, so ROUND(1234.5678,
                // -2) rounds 12.345678 to 12 and gives 1200. Working in double limits precision to
                // about 15 significant digits.
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Round(Convert.ToDouble(number.DVal) * Math.Pow(10, Convert.ToDouble(digits.DVal)), MidpointRounding.AwayFromZero) / Math.Pow(10, Convert.ToDouble(digits.DVal))) };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// PRODUCT(<c>decimalValue1</c>,<c>decimalValue2</c>,<c>decimalValue3</c>...)
        /// </summary>
        /// <remarks>
        /// PRODUCT(2, 3,2) = 12 
        /// This function calculates the product of arguments.
        /// </remarks>
        [SRDisplayName("Function_Product_Name")]
        [SRDescription("Function_Product_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("PRODUCT( <number>, <number>, <number...>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult PRODUCT(params EvaluationResult[] args)
        {
            List<EvaluationResult> argList = FlattenArray(args);
            if (FilterExcludeType(argList, EvalType.UNDEFINED).Count == 0)
            {
                throw FormulaException.NewArgCountException();
            }
            else
            {
                // Starts at 0 so that input with no DECIMAL item gives 0; the first number
                // replaces it and later ones multiply, so PRODUCT(2, [3, 2]) is 12.
                EvaluationResult result = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                bool isFirst = false;
                foreach (EvaluationResult argNum in argList.Where(arg => arg.Type == EvalType.DECIMAL))
                {
                    if (isFirst)
                    {
                        result.DVal *= argNum.DVal;
                    }
                    else
                    {
                        result.DVal = argNum.DVal;
                        isFirst = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// QUOTIENT(<c>decimalValue1</c>,<c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Calculates the integer portion of a division.
        /// </remarks>
        [SRDisplayName("Function_Quotient_Name")]
        [SRDescription("Function_Quotient_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("QUOTIENT( <number>, <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult QUOTIENT(EvaluationResult a, EvaluationResult b)
        {
            if (a.Type == EvalType.DECIMAL && b.Type == EvalType.DECIMAL && b.DVal != 0)
            {
                // Only plain numbers are accepted. The cast truncates toward zero, so QUOTIENT(-7,
                // 2) is -3, and a quotient beyond the int range throws OverflowException. A zero
                // divisor is reported as an invalid parameter.
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = (int)(a.DVal / b.DVal) };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// ROUNDUP(<c>decimalValue1</c>,<c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Rounds a number up.
        /// </remarks>
        [SRDisplayName("Function_RoundUp_Name")]
        [SRDescription("Function_RoundUp_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("ROUNDUP( <number>, <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult ROUNDUP(EvaluationResult number, EvaluationResult digits = null)
        {
            digits = AssignDefault(digits);
            if (digits.Type == EvalType.UNDEFINED)
            {
                // Omitted digits mean 0.
                digits = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
            }
            if (number.Type == EvalType.DECIMAL && digits.Type == EvalType.DECIMAL)
            {
                digits.DVal = Math.Truncate(digits.DVal);
                // Rounds away from zero: positive values take the ceiling of the scaled value and
                // others the floor, so ROUNDUP(3.21, 1) is 3.3 and ROUNDUP(-3.21, 1) is -3.3. The
                // arithmetic is done in double.
                if (number.DVal > 0)
                {
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Ceiling(Convert.ToDouble(number.DVal) * Math.Pow(10, Convert.ToDouble(digits.DVal))) / Math.Pow(10, Convert.ToDouble(digits.DVal))) };
                }
                else
                {
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Floor(Convert.ToDouble(number.DVal) * Math.Pow(10, Convert.ToDouble(digits.DVal))) / Math.Pow(10, Convert.ToDouble(digits.DVal))) };
                }
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// ROUNDDOWN(<c>decimalValue1</c>,<c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Rounds a number down.
        /// </remarks>
        [SRDisplayName("Function_RoundDown_Name")]
        [SRDescription("Function_RoundDown_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("ROUNDDOWN( <number>, <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult ROUNDDOWN(EvaluationResult number, EvaluationResult digits = null)
        {
            digits = AssignDefault(digits);
            if (digits.Type == EvalType.UNDEFINED)
            {
                digits = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
            }
            if (number.Type == EvalType.DECIMAL && digits.Type == EvalType.DECIMAL)
            {
                digits.DVal = Math.Truncate(digits.DVal);
                // Rounds toward zero: positive values take the floor of the scaled value and
                // others the ceiling, so ROUNDDOWN(3.29, 1) is 3.2 and ROUNDDOWN(-3.29, 1) is
                // -3.2.
                if (number.DVal > 0)
                {
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Floor(Convert.ToDouble(number.DVal) * Math.Pow(10, Convert.ToDouble(digits.DVal))) / Math.Pow(10, Convert.ToDouble(digits.DVal))) };
                }
                else
                {
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Ceiling(Convert.ToDouble(number.DVal) * Math.Pow(10, Convert.ToDouble(digits.DVal))) / Math.Pow(10, Convert.ToDouble(digits.DVal))) };
                }
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// SIGN(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Returns whether a number is positive (1), zero (0), or negative (-1).
        /// </remarks>
        [SRDisplayName("Function_Sign_Name")]
        [SRDescription("Function_Sign_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("SIGN( <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult SIGN(EvaluationResult number)
        {
            if (number.Type == EvalType.DECIMAL)
            {
                // Math.Sign gives -1, 0 or 1.
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Math.Sign(number.DVal) };
            }
            else
            {
                throw FormulaException.NewInvalidNumException(number.ToString());
            }
        }

        /// <summary>
        /// SQRT(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Returns the square root of a number.
        /// </remarks>
        [SRDisplayName("Function_Sqrt_Name")]
        [SRDescription("Function_Sqrt_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("SQRT( <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult SQRT(EvaluationResult number)
        {
            // Type is checked before sign, so a non-number is reported as an invalid number and a
            // negative number as an invalid parameter.
            if (number.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(number.ToString());
            }
            else if (number.DVal < 0)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            else
            {
                // Computed in double and converted back, so results carry about 15 significant
                // digits.
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(number.DVal))) };
            }
        }

        /// <summary>
        /// MROUND(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Returns a number rounded to the desired multiple.
        /// </remarks>
        [SRDisplayName("Function_MRound_Name")]
        [SRDescription("Function_MRound_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MROUND( <number>, <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MROUND(EvaluationResult number, EvaluationResult multiple)
        {
            if (number.Type == EvalType.DECIMAL && multiple.Type == EvalType.DECIMAL)
            {
                // Divides by the multiple, rounds half away from zero and multiplies back, all in
                // decimal: MROUND(10, 3) is 9, and MROUND(7.5, 3) rounds 2.5 up to 3 and gives 9.
                // A multiple of 0 reaches the decimal division, which throws
                // DivideByZeroException.
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Math.Round((number.DVal / multiple.DVal), MidpointRounding.AwayFromZero) * multiple.DVal };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// LOG(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Returns the logorithm of a number to a specified base.
        /// </remarks>
        [SRDisplayName("Function_Log_Name")]
        [SRDescription("Function_Log_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("LOG( <number>, <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult LOG(EvaluationResult number, EvaluationResult lbase = null)
        {
            lbase = AssignDefault(lbase);
            if (number.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(number.ToString());
            }
            if (lbase.Type == EvalType.UNDEFINED)
            {
                // An omitted base becomes 10 by rewriting the fresh default object.
                lbase.Type = EvalType.DECIMAL;
                lbase.DVal = 10;
            }
            if (lbase.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(lbase.ToString());
            }
            // Non-positive numbers and bases are rejected. A base of 1 passes, but Math.Log then
            // returns NaN and Convert.ToDecimal throws OverflowException.
            if (number.DVal <= 0 || lbase.DVal <= 0)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // Computed in double, so LOG(8, 2) gives 3.
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Log(Convert.ToDouble(number.DVal), Convert.ToDouble(lbase.DVal))) };
        }

        /// <summary>
        /// LOG10(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Returns the base-10 logorithm of a number.
        /// </remarks>
        [SRDisplayName("Function_Log10_Name")]
        [SRDescription("Function_Log10_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("LOG10( <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult LOG10(EvaluationResult number)
        {
            // A non-number and a non-positive number both give the invalid parameter error here,
            // unlike LN, which tells them apart.
            if (number.Type == EvalType.DECIMAL && number.DVal > 0)
            {
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Log10(Convert.ToDouble(number.DVal))) };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// LN(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Returns the natrual logorithm of a number.
        /// </remarks>
        [SRDisplayName("Function_Ln_Name")]
        [SRDescription("Function_Ln_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("LN( <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult LN(EvaluationResult number)
        {
            if (number.Type == EvalType.DECIMAL)
            {
                // Zero and negative numbers have no natural logarithm and are rejected.
                if (number.DVal > 0)
                {
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Log(Convert.ToDouble(number.DVal))) };
                }
                else
                {
                    throw FormulaException.NewInvalidParameterValueException();
                }
            }
            else
            {
                throw FormulaException.NewInvalidNumException(number.ToString());
            }
        }

        /// <summary>
        /// PI()
        /// </summary>
        /// <remarks>
        /// Returns the value of PI.
        /// </remarks>
        [SRDisplayName("Function_Pi_Name")]
        [SRDescription("Function_Pi_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("PI( )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult PI(EvaluationResult value = null)
        {
            // The optional parameter lets PI() be called with an omitted argument; any value
            // actually supplied is a count error.
            value = AssignDefault(value);
            if (value.Type != EvalType.UNDEFINED)
            {
                throw FormulaException.NewArgCountException();
            }
            // Convert.ToDecimal from double keeps 15 significant digits, so the value is
            // 3.14159265358979.
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.PI) };
        }

        /// <summary>
        /// MODE(<c>decimalValue1</c>,<c>decimalValue2</c>,decimalValue3...)
        /// </summary>
        /// <remarks>
        /// Returns the most frequently occurring number in a range of data.
        /// </remarks>
        [SRDisplayName("Function_Mode_Name")]
        [SRDescription("Function_Mode_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MODE( <number>, <number>, <number...>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MODE(params EvaluationResult[] array)
        {
            // -1 stands for "no mode found" and is checked again at the end.
            int @default = -1;
            // At least one argument is required.
            if (array.Length == 0)
            {
                throw FormulaException.NewException(FormulaErrorCode.InvalidArgumentCount);
            }
            decimal? mode = null;
            // One slot per argument. Non-DECIMAL arguments leave their slot at 0, so they take
            // part as zeros: MODE(5, "a", "b") sees 5, 0, 0 and gives 0.
            decimal[] valueArray = new decimal[array.Length];
            decimal[,] frequencyTable = new decimal[array.Length, 2];

            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].Type == EvalType.DECIMAL)
                {
                    valueArray[i] = array[i].DVal;
                }
            }

            // Sorting in ascending order puts equal values next to each other for the run-length
            // pass below.
            Array.Sort(valueArray);

            decimal current = valueArray.Length == 0 ? 0 : valueArray[0];
            int frequencyIndex = 0;

            // Builds a run-length table of (value, count) rows in ascending value order. For 2, 1,
            // 2, 3, sorted to 1, 2, 2, 3, the rows become (1, 1), (2, 2) and (3, 1); rows past the
            // last distinct value stay (0, 0).
            for (int i = 0; i < valueArray.Length;)
            {
                frequencyTable[frequencyIndex, 0] = current;
                while (current.Equals(valueArray[i]))
                {
                    frequencyTable[frequencyIndex, 1]++;
                    i++;
                    if (i > valueArray.Length - 1)
                    {
                        break;
                    }
                }
                if (i < valueArray.Length)
                {
                    current = valueArray[i];
                    frequencyIndex++;
                }
            }

            // valueArray is reused to hold the counts and then sorted, so the highest count ends
            // up in the last slot; in the example the counts 1, 2, 1, 0 sort to 0, 1, 1, 2.
            Array.Clear(valueArray, 0, valueArray.Length);
            for (int i = 0; i < valueArray.Length; i++)
            {
                valueArray[i] = frequencyTable[i, 1];
            }
            Array.Sort(valueArray);
            int maximumFrequencyIndex = valueArray.Length - 1;
            bool hasMultipleMode = false;
            int? secondModeIndex = new int?();

            for (int i = valueArray.Length - 1; i > 0; i--)
            {
                if (i - 2 <= 0)
                {
                    break;
                }
                if (valueArray[i - 1].Equals(valueArray[valueArray.Length - 1]) && valueArray[i - 1] != valueArray[i - 2])
                {
                    hasMultipleMode = true;
                    secondModeIndex = i - 1;
                }
            }

            if (hasMultipleMode)
            {
                maximumFrequencyIndex = secondModeIndex.Value;
            }

            // The highest frequency found.
            int value = (int)valueArray[maximumFrequencyIndex];

            // If no value occurs more than once, the sentinel is kept and the method ends in the
            // error below.
            if ((uint)value <= 1u)
            {
                mode = @default;
            }
            else
            {
                // Length divided by Rank is the number of rows, since each row has two cells. Rows
                // are scanned in ascending value order and the first one with the top count wins,
                // so ties go to the smallest value: MODE(3, 3, 1, 1) gives 1.
                for (int i = 0; i < frequencyTable.Length / frequencyTable.Rank; i++)
                {
                    if (frequencyTable[i, 1].Equals(valueArray[maximumFrequencyIndex]))
                    {
                        mode = frequencyTable[i, 0];
                        break;
                    }
                }
            }

            if (mode.HasValue)
            {
                decimal? decimalMode = mode;
                decimal number = @default;
                // A mode equal to the sentinel cannot be told apart from "no mode", so MODE(-1,
                // -1, 2) also ends in the error.
                if (!(decimalMode.GetValueOrDefault() == number & decimalMode.HasValue))
                {
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = mode.Value };
                }
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// MEDIAN(<c>decimalValue1</c>,<c>decimalValue2</c>,decimalValue3...)
        /// </summary>
        /// <remarks>
        /// Returns the median of the given numbers.
        /// </remarks>
        [SRDisplayName("Function_Median_Name")]
        [SRDescription("Function_Median_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("MEDIAN( <number>, <number>, <number...>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MEDIAN(params EvaluationResult[] args)
        {

            // Only DECIMAL arguments take part; arrays are not flattened.
            EvaluationResult[] array = (from item in args where item.Type == EvalType.DECIMAL select item).ToArray();
            // The loop body returns on its first pass, so the loop only decides between computing
            // a median and falling through to the error when no number is present.
            foreach (EvaluationResult e in array)
            {
                // Sorted in descending order; the median is the same either way.
                Array.Sort(array, (EvaluationResult a, EvaluationResult b) => b.DVal.CompareTo(a.DVal));
                if (array.Length % 2 == 1)
                {
                    // Odd count: the middle element, so 3, 1, 2 sorts to 3, 2, 1 and gives 2.
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = array[array.Length / 2].DVal };
                }
                else
                {
                    // Even count: the mean of the two middle elements, so 4, 1, 3, 2 sorts to 4,
                    // 3, 2, 1 and gives (2 + 3) / 2 = 2.5.
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = (array[array.Length / 2].DVal + array[array.Length / 2 - 1].DVal) / 2 };
                }
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// TRUNC(<c>decimalValue1</c>,<c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Truncates a number to an integer by removing the fractional part of the number.
        /// </remarks>
        [SRDisplayName("Function_Trunc_Name")]
        [SRDescription("Function_Trunc_Description")]
        [SRCategory("Function_Math_Category")]
        [Instructions("TRUNC( <number>, <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult TRUNC(EvaluationResult number, EvaluationResult digit = null)
        {
            digit = AssignDefault(digit);
            if (digit.Type == EvalType.UNDEFINED)
            {
                // Omitted digits mean 0.
                digit = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
            }
            if (number.Type == EvalType.DECIMAL && digit.Type == EvalType.DECIMAL)
            {
                // Scales, truncates toward zero and scales back in double, so TRUNC(-3.78, 1) is
                // Math.Truncate(-37.8) / 10 = -3.7. The digits value is not truncated first, so a
                // fractional digits value goes into Math.Pow as it is.
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Truncate(Convert.ToDouble(number.DVal) * Math.Pow(10, Convert.ToDouble(digit.DVal))) / Math.Pow(10, Convert.ToDouble(digit.DVal))) };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        #endregion


        #region Logic

        /// <summary>
        /// IF(<c>decimalValue</c>, <c>valueNotZero</c>, <c>valueZero</c>)
        /// </summary>
        /// <remarks>
        /// Tests a condition, and returns one value for TRUE, and another for FALSE
        /// condition - required - An expression that is used to determine what is returned.
        /// if_true - required - The formula that will be evaluated if the condition returns TRUE
        /// if_false - required - The formula that will be evaluated if the condition returns FALSE
        /// </remarks>
        [SRDisplayName("Function_If_Name")]
        [SRDescription("Function_If_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("IF( <bool>, <number, string, bool, datetime>, <number, string, bool, datetime>)")]
        public EvaluationResult IF(EvaluationResult condition, EvaluationResult first, EvaluationResult second)
        {
            // Only BOOL conditions are accepted; a number is an invalid logical value here, even
            // though AND and OR accept numbers.
            if (condition.Type != EvalType.BOOL)
            {
                throw FormulaException.NewInvalidLogicalValueException(condition.ToString());
            }
            else
            {
                if (!condition.BVal)
                {
                    // The chosen branch argument is returned as it is, whatever its type.
                    return second;
                }
                else
                {
                    return first;
                }
            }
        }

        /// <summary>
        /// AND(<c>decimalValue1</c>, <c>decimalValue2</c>, ...)
        /// </summary>
        /// <remarks>
        /// Checks whether all arguments are TRUE, and returns TRUE if all arguments are TRUE
        /// </remarks>
        /// <param name="args">List of Boolean values</param>
        [SRDisplayName("Function_And_Name")]
        [SRDescription("Function_And_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("AND( <bool>, <bool>)", " && ")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult AND(params EvaluationResult[] args)
        {
            // Nested arrays are flattened, so AND([TRUE, TRUE], 1) checks three values.
            var args2 = FlattenArray(args);
            // Only BOOL and DECIMAL values take part; strings, dates and blanks are ignored.
            var args1 = args2.Where(a => a.Type == EvalType.BOOL || a.Type == EvalType.DECIMAL).ToList();
            // If nothing is left to test, the call is invalid rather than TRUE.
            if (args1.Count == 0)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            else
            {
                // Convert.ToBoolean on a decimal is true for any non-zero value, so AND(TRUE, 2,
                // "x") is TRUE and AND(1, 0) is FALSE.
                if (args1.Any(arg => (arg.Type == EvalType.BOOL && !arg.BVal) || (arg.Type == EvalType.DECIMAL && !Convert.ToBoolean(arg.DVal))))
                {
                    return new EvaluationResult { Type = EvalType.BOOL, BVal = false };
                }
                else
                {
                    return new EvaluationResult { Type = EvalType.BOOL, BVal = true };
                }
            }
        }

        /// <summary>
        /// OR(<c>decimalValue1</c>, <c>decimalValue2</c>, ...)
        /// </summary>
        /// <remarks>
        /// Checks whether all arguments are TRUE, and returns TRUE if any argument true.
        /// </remarks>
        /// <param name="args">List of boolean values</param>
        [SRDisplayName("Function_Or_Name")]
        [SRDescription("Function_Or_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("OR( <bool>, <bool>)", " || ")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult OR(params EvaluationResult[] args)
        {
            var args2 = FlattenArray(args);
            // Same filtering as AND, so OR(0, FALSE, 3) is TRUE and OR("x") is an error.
            var args1 = args2.Where(a => a.Type == EvalType.BOOL || a.Type == EvalType.DECIMAL).ToList();
            if (args1.Count == 0)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            else
            {
                if (args1.Any(arg => (arg.Type == EvalType.BOOL && arg.BVal) || (arg.Type == EvalType.DECIMAL && Convert.ToBoolean(arg.DVal)))) //if anyone is true, return true
                {
                    return new EvaluationResult { Type = EvalType.BOOL, BVal = true };
                }
                else //otherwise return false
                {
                    return new EvaluationResult { Type = EvalType.BOOL, BVal = false };
                }
            }
        }

        /// <summary>
        /// GT(<c>decimalValue1</c>, <c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Determine whether <c>decimalValue1</c> is greater than <c>decimalValue2</c>
        /// </remarks>
        [SRDisplayName("Function_Gt_Name")]
        [SRDescription("Function_Gt_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("GT( <number, string, datetime>, <number, string, datetime>)", " > ")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult GT(EvaluationResult a, EvaluationResult b)
        {
            // Code 27 selects the greater-than case in CompareEvalResult. GT("b", "a") is TRUE by
            // ordinal order, while GT(5, "4") is FALSE because the types differ.
            return WrapCompareEvalResult(a, b, 27);
        }

        /// <summary>
        /// GTE(<c>decimalValue1</c>, <c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Determine whether <c>decimalValue1</c> is greater than or equal to <c>decimalValue2</c>
        /// </remarks>
        [SRDisplayName("Function_Gte_Name")]
        [SRDescription("Function_Gte_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("GTE( <number, string, datetime>, <number, string, datetime>)", " >= ")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult GTE(EvaluationResult a, EvaluationResult b)
        {
            // Code 28 selects greater than or equal.
            return WrapCompareEvalResult(a, b, 28);
        }

        /// <summary>
        /// LT(<c>decimalValue1</c>, <c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Determine whether <c>decimalValue1</c> is less than <c>decimalValue2</c>
        /// </remarks>
        [SRDisplayName("Function_Lt_Name")]
        [SRDescription("Function_Lt_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("LT( <number, string, datetime>, <number, string, datetime>)", " < ")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult LT(EvaluationResult a, EvaluationResult b)
        {
            // Code 29 selects less than.
            return WrapCompareEvalResult(a, b, 29);
        }

        /// <summary>
        /// LTE(<c>decimalValue1</c>, <c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Determine whether <c>decimalValue1</c> is less than or equal to <c>decimalValue2</c>
        /// </remarks>
        [SRDisplayName("Function_Lte_Name")]
        [SRDescription("Function_Lte_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("LTE( <number, string, datetime>, <number, string, datetime>)", " <= ")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult LTE(EvaluationResult a, EvaluationResult b)
        {
            // Code 30 selects less than or equal.
            return WrapCompareEvalResult(a, b, 30);
        }

        /// <summary>
        /// EQ(<c>decimalValue1</c>, <c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Determine whether <c>decimalValue1</c> is equal to <c>decimalValue2</c>
        /// </remarks>
        [SRDisplayName("Function_Eq_Name")]
        [SRDescription("Function_Eq_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("EQ( <number, string, datetime, bool>, <number, string, datetime, bool>)", " = ")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult EQ(EvaluationResult a, EvaluationResult b)
        {
            // Code 31 selects equality; values of different types are never equal.
            return WrapCompareEvalResult(a, b, 31);
        }

        /// <summary>
        /// NEQ(<c>decimalValue1</c>, <c>decimalValue2</c>)
        /// </summary>
        /// <remarks>
        /// Determine whether <c>decimalValue1</c> is not equal to <c>decimalValue2</c>
        /// </remarks>
        [SRDisplayName("Function_Neq_Name")]
        [SRDescription("Function_Neq_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("NEQ( <number, string, datetime, bool>, <number, string, datetime, bool>)", " <> ")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult NEQ(EvaluationResult a, EvaluationResult b)
        {
            // Code 32 selects inequality; values of different types are always unequal.
            return WrapCompareEvalResult(a, b, 32);

        }

        /// <summary>
        /// NOT( boolValue )
        /// </summary>
        /// <remarks>
        /// Reverse a bool or decimal;
        /// </remarks>
        [SRDisplayName("Function_Not_Name")]
        [SRDescription("Function_Not_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("NOT( <bool>)", " ! ")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult NOT(EvaluationResult a)
        {
            switch (a.Type)
            {
                case EvalType.DECIMAL:
                    // A number is turned into a boolean inside the argument object itself, so
                    // NOT(0) is TRUE and NOT(3) is FALSE.
                    a.Type = EvalType.BOOL;
                    a.BVal = a.DVal == 0;
                    break;
                case EvalType.BOOL:
                    // A boolean is flipped in place and the same object is returned.
                    a.BVal = !a.BVal;
                    break;
                default:
                    // Strings, dates, arrays and blanks are rejected.
                    throw FormulaException.NewInvalidLogicalValueException(a.ToString());
            }
            return a;
        }

        /// <summary>
        /// ISBLANK(<c>isTrue</c>)
        /// </summary>
        /// <remarks>
        /// Checks whether an argument is blank (empty string).
        /// </remarks>
        [Browsable(false)]
        [SRDisplayName("Function_IsBlank_Name")]
        [SRDescription("Function_IsBlank_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("ISBLANK( <number, string, datetime, bool>)")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult ISBLANK(EvaluationResult a)
        {
            // Only UNDEFINED counts as blank; an empty string does not.
            return new EvaluationResult { Type = EvalType.BOOL, BVal = (a.Type == EvalType.UNDEFINED) };
        }

        /// <summary>
        /// ISEMAIL(<c>isTrue</c>)
        /// </summary>
        /// <remarks>
        /// Checks whether an argument is an email address.
        /// </remarks>
        [SRDisplayName("Function_IsEmail_Name")]
        [SRDescription("Function_IsEmail_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("ISEMAIL( <string>)")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult ISEMAIL(EvaluationResult email)
        {
            Regex regularExpression = new Regex(@"[\w-]+@([\w-]+\.)+[\w-]+");
            if (email.Type == EvalType.STRING && regularExpression.IsMatch(email.SVal))
            {
                return new EvaluationResult { Type = EvalType.BOOL, BVal = true };
            }
            else
            {
                return new EvaluationResult { Type = EvalType.BOOL, BVal = false };
            }
        }

        /// <summary>
        /// ISERROR(<c>value</c>)
        /// </summary>
        /// <remarks>
        /// Checks whether an argument is an error value.
        /// </remarks>
        [Browsable(false)]
        [SRDisplayName("Function_IsError_Name")]
        [SRDescription("Function_IsError_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("ISERROR( <number, string, datetime, bool>)")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult ISERROR(EvaluationResult value)
        {
            return new EvaluationResult { Type = EvalType.UNKNOWN };
        }

        /// <summary>
        /// ISNUMBER(<c>value</c>)
        /// </summary>
        /// <remarks>
        /// Checks whether an argument is a number.
        /// </remarks>
        [SRDisplayName("Function_IsNumber_Name")]
        [SRDescription("Function_IsNumber_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("ISNUMBER( <number, string, datetime, bool>)")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult ISNUMBER(EvaluationResult value)
        {
            // Only the tag is checked, so the string "5" is not a number.
            if (value.Type != EvalType.DECIMAL)
            {
                return new EvaluationResult { Type = EvalType.BOOL, BVal = false };
            }
            else
            {
                return new EvaluationResult { Type = EvalType.BOOL, BVal = true };
            }
        }

        /// <summary>
        /// ISNONTEXT(<c>value</c>)
        /// </summary>
        /// <remarks>
        /// Checks whether an argument is not a string.
        /// </remarks>
        [SRDisplayName("Function_IsNonText_Name")]
        [SRDescription("Function_IsNonText_Description")]
        [SRCategory("Function_Bool_Category")]
        [Instructions("ISNONTEXT( <number, string, datetime, bool>)")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult ISNONTEXT(EvaluationResult value)
        {
            // Anything that is not a STRING counts as non-text, and so does an empty string:
            // ISNONTEXT("") is TRUE.
            if (value.Type != EvalType.STRING || value.SVal == string.Empty)
            {
                return new EvaluationResult { Type = EvalType.BOOL, BVal = true };
            }
            else
            {
                return new EvaluationResult { Type = EvalType.BOOL, BVal = false };
            }
        }

        #endregion

        #region Date and Time
        /// <summary>
        /// DATE(<c>year</c>, <c>month</c>, <c>day</c>)
        /// </summary>
        /// <remarks>
        /// Transforms a date to an internal integer that can be used in computations, year [1904, 9999],
        /// month [1,12], day [1,31].
        /// </remarks>
        [SRDisplayName("Function_Date_Name")]
        [SRDescription("Function_Date_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("Date( <number>, <number>, <number>)")]
        [MetaType(TokenMetaTypes.DateTime)]
        public EvaluationResult DATE(EvaluationResult year, EvaluationResult month, EvaluationResult day)
        {
            // All three parts must be numbers; fractions are dropped by the int casts below.
            if (year.Type != EvalType.DECIMAL || month.Type != EvalType.DECIMAL || day.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // The year must be within DateTime's range of 1 to 9999, or the constructor throws
            // ArgumentOutOfRangeException.
            DateTime date = new DateTime((int)year.DVal, 1, 1);
            // Months and days are added as offsets from 1 January, so values outside their usual
            // range roll over. DATE(2021, 14, 1) is 1 February 2022 and DATE(2021, 1, 0) is 31
            // December 2020. DATE(2021, 2, 30) is 2 March 2021, because months are applied before
            // days.
            date = date.AddMonths((int)month.DVal - 1);
            date = date.AddDays((int)day.DVal - 1);

            return new EvaluationResult { Type = EvalType.DATE, DateVal = date };
        }

        /// <summary>
        /// SECOND(<c>number</c>)
        /// </summary>
        /// <remarks>
        /// Returns the second component of a time number in decimal format.
        /// </remarks>
        [SRDisplayName("Function_Second_Name")]
        [SRDescription("Function_Second_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("SECOND( <datetime>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult SECOND(EvaluationResult a)
        {
            if (a.Type == EvalType.DATE || a.Type == EvalType.DATETIME)
            {
                // The argument object is turned into a DECIMAL holding the second and is returned;
                // MINUTE, HOUR, DAY and MONTH below work the same way on their own component.
                a.DVal = a.DateVal.Second;
                a.Type = EvalType.DECIMAL;
                return a;
            }
            else
            {
                throw FormulaException.NewInvalidDateException(a.ToString());
            }
        }

        /// <summary>
        /// MINUTE(<c>number</c>)
        /// </summary>
        /// <remarks>
        /// Returns the minute component of a time number in a decimal format.
        /// </remarks>
        [SRDisplayName("Function_Minute_Name")]
        [SRDescription("Function_Minute_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("MINUTE( <datetime>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MINUTE(EvaluationResult a)
        {
            if (a.Type == EvalType.DATE || a.Type == EvalType.DATETIME)
            {
                // Minute of the hour, from 0 to 59.
                a.DVal = a.DateVal.Minute;
                a.Type = EvalType.DECIMAL;
                return a;
            }
            else
            {
                throw FormulaException.NewInvalidDateException(a.ToString());
            }
        }

        /// <summary>
        /// HOUR(<c>number</c>)
        /// </summary>
        /// <remarks>
        /// Returns the hour component of a time number in a decimal format.
        /// </remarks>
        [SRDisplayName("Function_Hour_Name")]
        [SRDescription("Function_Hour_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("HOUR( <datetime>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult HOUR(EvaluationResult a)
        {
            if (a.Type == EvalType.DATE || a.Type == EvalType.DATETIME)
            {
                // Hour of the day on a 24-hour clock, from 0 to 23.
                a.DVal = a.DateVal.Hour;
                a.Type = EvalType.DECIMAL;
                return a;
            }
            else
            {
                throw FormulaException.NewInvalidDateException(a.ToString());
            }
        }

        /// <summary>
        /// DAY(<c>number</c>)
        /// </summary>
        /// <remarks>
        /// Returns the day component of a date time number in an decimal format.
        /// </remarks>
        [SRDisplayName("Function_Day_Name")]
        [SRDescription("Function_Day_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("DAY( <datetime>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult DAY(EvaluationResult a)
        {
            if (a.Type == EvalType.DATE || a.Type == EvalType.DATETIME)
            {
                // Day of the month, from 1 to 31.
                a.DVal = a.DateVal.Day;
                a.Type = EvalType.DECIMAL;
                return a;
            }
            else
            {
                throw FormulaException.NewInvalidDateException(a.ToString());
            }
        }

        /// <summary>
        /// MONTH(<c>number</c>)
        /// </summary>
        /// <remarks>
        /// Returns the month component of a date number in a decimal format.
        /// </remarks>
        [SRDisplayName("Function_Month_Name")]
        [SRDescription("Function_Month_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("MONTH( <datetime>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult MONTH(EvaluationResult a)
        {
            if (a.Type == EvalType.DATE || a.Type == EvalType.DATETIME)
            {
                // Month number, from 1 to 12.
                a.DVal = a.DateVal.Month;
                a.Type = EvalType.DECIMAL;
                return a;
            }
            else
            {
                throw FormulaException.NewInvalidDateException(a.ToString());
            }
        }

        /// <summary>
        /// TODAY()
        /// </summary>
        /// <remarks>
        /// Returns the current date.
        /// </remarks>
        [SRDisplayName("Function_Today_Name")]
        [SRDescription("Function_Today_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("TODAY()")]
        [MetaType(TokenMetaTypes.DateTime)]
        public EvaluationResult TODAY(EvaluationResult empty = null)
        {
            // The optional parameter only lets an empty call bind; any argument actually supplied
            // is a count error.
            empty = AssignDefault(empty);
            if (empty.Type != EvalType.UNDEFINED)
            {
                throw FormulaException.NewArgCountException();
            }
            // DateTime.Today is the local date at midnight, tagged DATE.
            return new EvaluationResult { Type = EvalType.DATE, DateVal = DateTime.Today };
        }

        /// <summary>
        /// NOW()
        /// </summary>
        /// <remarks>
        /// Returns the current datetime.
        /// </remarks>
        [SRDisplayName("Function_Now_Name")]
        [SRDescription("Function_Now_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("NOW()")]
        [MetaType(TokenMetaTypes.Timespan)]
        public EvaluationResult NOW(EvaluationResult empty = null)
        {
            empty = AssignDefault(empty);
            if (empty.Type != EvalType.UNDEFINED)
            {
                throw FormulaException.NewArgCountException();
            }
            // DateTime.Now is the local date and time, tagged DATETIME so that comparisons use the
            // time as well.
            return new EvaluationResult { Type = EvalType.DATETIME, DateVal = DateTime.Now };
        }


        /// <summary>
        /// TIME(<c>hour</c>, <c>minute</c>, <c>second</c>)
        /// </summary>
        /// <remarks>
        /// Returns the time given hour, minute and second
        /// </remarks>
        [SRDisplayName("Function_Time_Name")]
        [SRDescription("Function_Time_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("TIME( <number>, <number>, <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult TIME(EvaluationResult hours, EvaluationResult minutes, EvaluationResult seconds)
        {
            EvaluationResult result = new EvaluationResult();
            if (hours.Type == EvalType.DECIMAL && minutes.Type == EvalType.DECIMAL && seconds.Type == EvalType.DECIMAL)
            {
                // Each part is truncated and written back into its argument object.
                hours.DVal = Math.Truncate(hours.DVal);
                minutes.DVal = Math.Truncate(minutes.DVal);
                seconds.DVal = Math.Truncate(seconds.DVal);
                // The time as a fraction of a day, wrapped past 24 hours by % 1: TIME(12, 0, 0) is
                // 0.5, TIME(18, 30, 0) is 18.5 / 24, about 0.7708, and TIME(25, 0, 0) wraps to 1 /
                // 24.
                result.DVal = (((hours.DVal + (minutes.DVal / 60) + (seconds.DVal / 3600)) / 24) % 1);
                result.Type = EvalType.DECIMAL;
                return result;
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }

        }

        /// <summary>
        /// YEAR(<c>eTime</c>)
        /// </summary>
        /// <remarks>
        /// Takes in date, timespan, or datetime and converts it to just the year.
        /// </remarks>
        [SRDisplayName("Function_Year_Name")]
        [SRDescription("Function_Year_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("YEAR( <datetime> )")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult YEAR(EvaluationResult date)
        {
            EvaluationResult result = new EvaluationResult();
            // Unlike the other component functions, YEAR builds a new result and leaves the
            // argument untouched.
            if (date.Type == EvalType.DATE || date.Type == EvalType.DATETIME)
            {
                result.DVal = date.DateVal.Year;
                result.Type = EvalType.DECIMAL;
                return result;
            }
            else
            {
                throw FormulaException.NewInvalidDateException(date.ToString());
            }

        }

        /// <summary>
        /// YEARFRAC(<c>startDate<c>, <c>endDate<c>, <c>basis<c>)
        /// </summary>
        /// <remarks>
        /// Returns the year fraction representing the number of whole days
        /// between start date and end date using an optional day-count basis.
        /// </remarks>
        [SRDisplayName("Function_YearFrac_Name")]
        [SRDescription("Function_YearFrac_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("YEARFRAC( <datetime>, <datetime>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult YEARFRAC(EvaluationResult startDate, EvaluationResult endDate, EvaluationResult basis = null)
        {
            basis = AssignDefault(basis);
            // An omitted basis means basis 0.
            if (basis.Type == EvalType.UNDEFINED)
            {
                basis = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
            }
            if ((startDate.Type == EvalType.DATE || startDate.Type == EvalType.DATETIME) && (endDate.Type == EvalType.DATE || endDate.Type == EvalType.DATETIME))
            {
                if (basis.Type == EvalType.DECIMAL)
                {
                    EvaluationResult result;
                    // The cast truncates a fractional basis, and any value other than 1 to 4 falls
                    // back to basis 0. The basis helpers swap the dates inside the argument
                    // objects when the start is after the end.
                    switch ((int)basis.DVal)
                    {
                        case 0:
                            result = YearFracBasis0(startDate, endDate);
                            break;
                        case 1:
                            result = YearFracBasis1(startDate, endDate);
                            break;
                        case 2:
                            result = YearFracBasis2(startDate, endDate);
                            break;
                        case 3:
                            result = YearFracBasis3(startDate, endDate);
                            break;
                        case 4:
                            result = YearFracBasis4(startDate, endDate);
                            break;
                        default:
                            result = YearFracBasis0(startDate, endDate);
                            break;
                    }
                    result.Type = EvalType.DECIMAL;
                    return result;
                }
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// EOMONTH(<c>startDate</c>, <c>months</c>)
        /// </summary>
        /// <remarks>
        /// Returns the date for the last day of the month that is the indicated
        /// number of months before or after the start date.
        /// </remarks>
        [SRDisplayName("Function_EoMonth_Name")]
        [SRDescription("Function_EoMonth_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("EOMONTH( <datetime>, <number>)")]
        [MetaType(TokenMetaTypes.DateTime | TokenMetaTypes.Timespan)]
        public EvaluationResult EOMONTH(EvaluationResult date, EvaluationResult months)
        {
            if ((date.Type == EvalType.DATE || date.Type == EvalType.DATETIME) && months.Type == EvalType.DECIMAL)
            {
                int day;
                // Months are added first, with AddMonths clamping to the end of a shorter month,
                // and then the date moves to the last day of the resulting month. For example, 15
                // Jan 2020 plus 1 is 15 Feb 2020, whose month has 29 days, so the result is 29 Feb
                // 2020. Fractional months are truncated and the time of day is kept. The argument
                // object is changed and returned.
                date.DateVal = date.DateVal.AddMonths((int)months.DVal);
                day = DateTime.DaysInMonth(date.DateVal.Year, date.DateVal.Month);
                date.DateVal = date.DateVal.AddDays(day - date.DateVal.Day);
                return date;
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// DAYS360(<c>date1</c>, <c>date1</c>, <c>mode</c>)
        /// </summary>
        /// <remarks>
        /// Returns the number of days between two dates based on a 360-day year (twelve
        /// 30-day months).
        /// </remarks>
        [SRDisplayName("Function_Days360_Name")]
        [SRDescription("Function_Days360_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("DAYS360( <datetime>, <datetime>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult DAYS360(EvaluationResult date1, EvaluationResult date2, EvaluationResult mode = null)
        {
            // An omitted mode becomes 0 by rewriting the fresh default object.
            mode = AssignDefault(mode);
            EvaluationResult result = new EvaluationResult();
            if (mode.Type == EvalType.UNDEFINED)
            {
                mode.Type = EvalType.DECIMAL;
                mode.DVal = 0;
            }
            if ((date1.Type == EvalType.DATE || date1.Type == EvalType.DATETIME) && (date2.Type == EvalType.DATE || date2.Type == EvalType.DATETIME))
            {
                if (mode.Type == EvalType.DECIMAL)
                {
                    // Sign of the result; only mode 1 sets it, after swapping reversed dates.
                    int flag = 1;
                    int date1Day = date1.DateVal.Day;
                    int date2Day = date2.DateVal.Day;
                    if ((int)mode.DVal == 1)
                    {
                        // The dates are swapped inside the argument objects, so the caller's
                        // values change, and the result is negated at the end.
                        if (date2.DateVal < date1.DateVal)
                        {
                            flag = -1;
                            DateTime tempDatime = date1.DateVal;
                            date1.DateVal = date2.DateVal;
                            date2.DateVal = tempDatime;
                        }
                        date1Day = date1.DateVal.Day;
                        date2Day = date2.DateVal.Day;
                        // Mode 1 turns any day 31 into 30 at both ends.
                        if (date1Day == 31)
                        {
                            date1Day = 30;
                        }
                        if (date2Day == 31)
                        {
                            date2Day = 30;
                        }
                    }
                    else if ((int)mode.DVal == 0)
                    {
                        // Mode 0 turns a start on day 31, or on the last day of February, into day
                        // 30.
                        if (date1Day == 31)
                        {
                            date1Day = 30;
                        }
                        else if (date1.DateVal.Month == 2
                                 && ((DateTime.IsLeapYear(date1.DateVal.Year) && date1Day == 29)
                                     || (DateTime.IsLeapYear(date1.DateVal.Year) == false && date1Day == 28)))
                        {
                            date1Day = 30;
                        }
                        // An end on day 31 becomes 30 only when the start day is now 30.
                        if (date2Day == 31 && date1Day == 30)
                        {
                            date2Day = 30;
                        }
                    }
                    else
                    {
                        // Only modes 0 and 1 are accepted after truncation.
                        throw FormulaException.NewInvalidParameterValueException();
                    }
                    result.Type = EvalType.DECIMAL;
                    // Each date becomes year * 360 + month * 30 + day and the difference is taken.
                    // In mode 0, 31 Jan 2021 to 31 Mar 2021 turns both days into 30 and gives (90
                    // + 30) - (30 + 30) = 60. Mode 0 does not swap, so reversed dates give a
                    // negative number directly.
                    result.DVal = flag * ((date2.DateVal.Year * 360 + date2.DateVal.Month * 30 + date2Day) - (date1.DateVal.Year * 360 + date1.DateVal.Month * 30 + date1Day));
                    return result;
                }
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// EDATE(<c>date</c>, <c>months</c>)
        /// </summary>
        /// <remarks>
        /// Takes in a number representing a date and returns the date in x months.
        /// x can be an integer or a decimal.
        /// </remarks>
        [SRDisplayName("Function_EDate_Name")]
        [SRDescription("Function_EDate_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("EDATE( <datetime>, <number>)")]
        [MetaType(TokenMetaTypes.DateTime | TokenMetaTypes.Timespan)]
        public EvaluationResult EDATE(EvaluationResult date, EvaluationResult months)
        {
            if (date.Type != EvalType.DATE && date.Type != EvalType.DATETIME)
            {
                throw FormulaException.NewInvalidDateException(date.ToString());
            }
            if (months.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(months.ToString());
            }
            // AddMonths clamps to the end of shorter months, so 31 Jan 2021 plus 1 is 28 Feb 2021;
            // fractional months are truncated. The argument object is changed and returned.
            date.DateVal = date.DateVal.AddMonths((int)months.DVal);
            return date;
        }

        /// <summary>
        /// DATEVALUE(<c>possibleDate</c>)
        /// </summary>
        /// <remarks>
        /// Takes in string and tries to convert it to DateTime.
        /// </remarks>
        [SRDisplayName("Function_DateValue_Name")]
        [SRDescription("Function_DateValue_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("DATEVALUE( <string>)")]
        [MetaType(TokenMetaTypes.DateTime)]
        public EvaluationResult DATEVALUE(EvaluationResult possibleDate)
        {
            EvaluationResult result = new EvaluationResult();
            DateTime date;
            // DateTime.TryParse follows the current culture, and the time part is dropped.
            if (possibleDate.Type == EvalType.STRING && DateTime.TryParse(possibleDate.SVal, out date))
            {
                result.Type = EvalType.DATE;
                result.DateVal = date.Date;
                return result;
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// TIMEVALUE(<c>possibleDate</c>)
        /// </summary>
        /// <remarks>
        /// Convert a time in the form of text to a number between 0 and 1 inclusive
        /// </remarks>
        [SRDisplayName("Function_TimeValue_Name")]
        [SRDescription("Function_TimeValue_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("TIMEVALUE( <string>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult TIMEVALUE(EvaluationResult possibleDate)
        {
            EvaluationResult result = new EvaluationResult();
            DateTime date;
            if (possibleDate.Type == EvalType.STRING && DateTime.TryParse(possibleDate.SVal, out date))
            {
                result.Type = EvalType.DECIMAL;
                // Only the time of day is used: "18:30" gives 18.5 / 24, about 0.7708, and any
                // date part of the text is ignored.
                result.DVal = Convert.ToDecimal(((date.Hour + date.Minute / 60.0 + date.Second / 3600.0) / 24.0) % 1.0);
                return result;
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// WEEKNUM(<c>date</c>, <c>returnType</c>)
        /// </summary>
        /// <remarks>
        /// Returns the week number for the specified date. The week number indicates where the
        /// week falls numerically within a year. You can treat weeks numbered 1 and 53 as a special
        /// case. If January 1 occurs on day-of-week 5, 6, or 7, then it is considered week 1. If January
        /// 1 occurs on day-of-week 1, 2, 3, or 4, then it is the first partial week of the year. Week
        /// 53 consists of the days from January 1 until the first occurrence of day-of-week 1. If, for
        /// example, January 1 occurs on day-of-week 4, then January 4 is in week 53. January 5
        /// is in week 1. If January 1 occurs on day-of-week 1, then it is in week 1.
        /// 
        /// days = eDate - January 0; 
        /// week = ((days - eType + 12) / 7);
        /// </remarks>
        [SRDisplayName("Function_WeekNum_Name")]
        [SRDescription("Function_WeekNum_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("WEEKNUM( <datetime>, <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult WEEKNUM(EvaluationResult date, EvaluationResult mode = null)
        {
            // An omitted return type means 1, with weeks starting on Sunday.
            mode = AssignDefault(mode);
            if (mode.Type == EvalType.UNDEFINED)
            {
                mode.Type = EvalType.DECIMAL;
                mode.DVal = 1;
            }
            if (date.Type != EvalType.DATE && date.Type != EvalType.DATETIME)
            {
                throw FormulaException.NewInvalidDateException(date.ToString());
            }
            if (mode.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(mode.ToString());
            }
            // Fractional return types are rejected rather than truncated.
            if ((mode.DVal % 1) != 0)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // The invariant culture's calendar is Gregorian, so the results do not depend on the
            // current culture.
            Calendar calendar = CultureInfo.InvariantCulture.Calendar;
            DayOfWeek firstDayOfWeek;
            int weekNum;

            switch ((int)mode.DVal)
            {
                // Types 1 and 17 start weeks on Sunday, 2 and 11 on Monday, and 12 to 16 on
                // Tuesday through Saturday.
                case 1:
                case 17:
                    firstDayOfWeek = DayOfWeek.Sunday;
                    break;

                case 2:
                case 11:
                    firstDayOfWeek = DayOfWeek.Monday;
                    break;

                case 12:
                    firstDayOfWeek = DayOfWeek.Tuesday;
                    break;

                case 13:
                    firstDayOfWeek = DayOfWeek.Wednesday;
                    break;

                case 14:
                    firstDayOfWeek = DayOfWeek.Thursday;
                    break;

                case 15:
                    firstDayOfWeek = DayOfWeek.Friday;
                    break;

                case 16:
                    firstDayOfWeek = DayOfWeek.Saturday;
                    break;

                // Types 21 and 150 use Monday weeks with the FirstFourDayWeek rule. Moving Monday
                // to Wednesday three days forward counts them with the Thursday of their week, so
                // a week takes the number of the year holding its Thursday. For example, Monday 31
                // Dec 2018 is counted as Thursday 3 Jan 2019 and gets week 1. This branch changes
                // the argument's date.
                case 21:
                case 150:
                    firstDayOfWeek = DayOfWeek.Monday;
                    DayOfWeek day = calendar.GetDayOfWeek(date.DateVal);
                    if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
                    {
                        date.DateVal = date.DateVal.AddDays(3);
                    }
                    int weekNum2 = calendar.GetWeekOfYear(date.DateVal, CalendarWeekRule.FirstFourDayWeek, firstDayOfWeek);
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = weekNum2 };

                default:
                    throw FormulaException.NewInvalidParameterValueException();
            }

            // FirstDay numbering makes week 1 whatever part of a week contains 1 January. With
            // type 1 in 2021, Friday 1 January is in week 1 and Sunday 3 January starts week 2.
            weekNum = calendar.GetWeekOfYear(date.DateVal, CalendarWeekRule.FirstDay, firstDayOfWeek);

            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = weekNum };
        }

        /// <summary>
        /// WORKDAY(<c>startDate</c>, <c>offset</c>, <c>holidaySetting</c>, <c>workdaySetting</c>)
        /// </summary>
        /// <remarks>
        /// Returns the date that is the indicated number of work days before or after a
        /// start date.
        /// </remarks>
        [SRDisplayName("Function_WorkDay_Name")]
        [SRDescription("Function_WorkDay_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("WORKDAY( <datetime>, <number>)")]
        [MetaType(TokenMetaTypes.DateTime | TokenMetaTypes.Timespan)]
        public EvaluationResult WORKDAY(EvaluationResult startDate, EvaluationResult offset, EvaluationResult holidaySetting = null, EvaluationResult workdaySetting = null)
        {
            if (startDate.Type != EvalType.DATE && startDate.Type != EvalType.DATETIME)
            {
                throw FormulaException.NewInvalidDateException(startDate.ToString());
            }
            if (offset.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(offset.ToString());
            }

            int sign;
            // An offset of 0 takes the -1 branch, but the loop below never runs for it, so the
            // start date comes back unchanged; offsets between -1 and 1 likewise move nothing.
            if (offset.DVal > 0)
            {
                sign = 1;
            }
            else
            {
                sign = -1;
            }

            // A new result keeps the start argument unchanged and carries its DATE or DATETIME
            // type.
            EvaluationResult result = new EvaluationResult { Type = startDate.Type, DateVal = startDate.DateVal };
            // Moves one calendar day at a time and only counts days the holiday service reports as
            // work days. The start date itself is never counted. The fractional part of an offset
            // is ignored, so 1.5 moves one work day. A service that reports no work days keeps
            // the loop running.
            while (Math.Abs(offset.DVal) >= 1)
            {
                // Example: from a Friday with offset 2, and a service that reports Saturday and
                // Sunday as non-work days, the loop passes Saturday and Sunday without counting
                // them, counts Monday and then Tuesday, and returns Tuesday.
                result.DateVal = result.DateVal.AddDays(sign);
                // Omitted settings reach the service as null, since they are not passed through
                // AssignDefault.
                if (HolidayService.IsWorkday(result.DateVal, holidaySetting, workdaySetting))
                {
                    // The offset argument object is decremented in place, so the caller's value
                    // ends at its fractional part.
                    offset.DVal -= sign;
                }
            }
            return result;
        }


        /// <summary>
        /// NETWORKDAYS(<c>startDate</c>, <c>endDate</c>, <c>holidaySetting</c>, <c>workdaySetting</c>)
        /// </summary>
        /// <remarks>
        /// Returns the number of work days between the start date and the end date.
        /// </remarks>
        [SRDisplayName("Function_NetWorkDays_Name")]
        [SRDescription("Function_NetWorkDays_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("NETWORKDAYS( <datetime>, <datetime>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult NETWORKDAYS(EvaluationResult startDate, EvaluationResult endDate, EvaluationResult holidaySetting = null, EvaluationResult workdaySetting = null)
        {
            if (startDate.Type != EvalType.DATE && startDate.Type != EvalType.DATETIME)
            {
                throw FormulaException.NewInvalidDateException(startDate.ToString());
            }
            if (endDate.Type != EvalType.DATE && endDate.Type != EvalType.DATETIME)
            {
                throw FormulaException.NewInvalidDateException(endDate.ToString());
            }
            EvaluationResult result = new EvaluationResult { DVal = 0, Type = EvalType.DECIMAL };
            // Reversed dates are swapped inside the argument objects, and the count is negated at
            // the end.
            bool isReverse = startDate.DateVal > endDate.DateVal;
            if (isReverse)
            {
                DateTime tempDateTime = startDate.DateVal;
                startDate.DateVal = endDate.DateVal;
                endDate.DateVal = tempDateTime;
            }
            // Counts from the start date up to but not including the end date, comparing calendar
            // dates only. Monday to Friday of one week gives 4 when all five are work days, and
            // equal dates give 0.
            while (startDate.DateVal.Date < endDate.DateVal.Date)
            {
                // Omitted settings reach the service as null, as in WORKDAY.
                if (HolidayService.IsWorkday(startDate.DateVal, holidaySetting, workdaySetting))
                {
                    result.DVal += 1;
                }
                // The start argument object itself is advanced, so after the call it holds the end
                // date.
                startDate.DateVal = startDate.DateVal.AddDays(1);
            }
            if (isReverse)
            {
                result.DVal = -result.DVal;
            }
            return result;
        }

        /// <summary>
        /// ADDMONTHS(<c>date</c>, <c>monthsToAdd</c>)
        /// </summary>
        /// <remarks>
        /// Takes in a date and adds the specified number of months and returns
        /// the new date.
        /// </remarks>
        [SRDisplayName("Function_AddMonths_Name")]
        [SRDescription("Function_AddMonths_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("ADD_MONTHS( <datetime>, <number>)")]
        [MetaType(TokenMetaTypes.DateTime | TokenMetaTypes.Timespan)]
        public EvaluationResult ADD_MONTHS(EvaluationResult date, EvaluationResult monthsToAdd)
        {
            EvaluationResult result = new EvaluationResult();
            if (date.Type != EvalType.DATE && date.Type != EvalType.DATETIME)
            {
                throw FormulaException.NewInvalidDateException(date.ToString());
            }
            if (monthsToAdd.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(monthsToAdd.ToString());
            }
            // The result starts as a copy of the input's type and date, leaving the argument
            // object unchanged.
            result.Type = date.Type;
            result.DateVal = date.DateVal;

            // A fraction of a month is always taken as 30 days and split down to milliseconds; for
            // 2.25 months the fraction 0.25 gives 7.5 days, so 7 days and 12 hours, with zero
            // minutes, seconds and milliseconds.
            decimal stepOne = (monthsToAdd.DVal % 1) * 30; // days from the month fraction
            decimal stepTwo = ((stepOne) % 1) * 24; // hours from the day fraction
            decimal stepThree = ((stepTwo) % 1) * 60; // minutes from the hour fraction
            decimal stepFour = ((stepThree) % 1) * 60; // seconds from the minute fraction
            decimal stepFive = ((stepFour) % 1) * 1000; // milliseconds from the second fraction

            // Whole months go first and the day-and-time span after, so clamping happens before
            // the extra days are added: 31 Jan 2021 plus 1.5 months becomes 28 Feb 2021 and then
            // 15 Mar 2021.
            result.DateVal = result.DateVal.AddMonths((int)monthsToAdd.DVal);

            // The casts truncate each part toward zero, and a negative fraction gives negative
            // parts, so -1.5 months subtracts one month and then 15 days.
            TimeSpan timeChange = new TimeSpan((int)stepOne, (int)stepTwo, (int)stepThree, (int)stepFour, (int)stepFive);
            result.DateVal = result.DateVal.Add(timeChange);
            return result;
        }

        /// <summary>
        /// DATEDIF(<c>startDate</c>, <c>endDate</c>, <c>mode</c>)
        /// </summary>
        /// <remarks>
        /// Returns the number of days, months, or years between two dates.
        /// </remarks>
        [SRDisplayName("Function_DateDif_Name")]
        [SRDescription("Function_DateDif_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("DATEDIF( <datetime>, <datetime>, \"D\")")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult DATEDIF(EvaluationResult startDate, EvaluationResult endDate, EvaluationResult mode)
        {
            if (startDate.Type != EvalType.DATE && startDate.Type != EvalType.DATETIME)
            {
                throw FormulaException.NewInvalidDateException(startDate.ToString());
            }
            if (endDate.Type != EvalType.DATE && endDate.Type != EvalType.DATETIME)
            {
                throw FormulaException.NewInvalidDateException(endDate.ToString());
            }
            if (mode.Type != EvalType.STRING)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // A start after the end is an error in every mode.
            if (startDate.DateVal > endDate.DateVal)
            {
                throw FormulaException.NewInvalidDatesComparison();
            }
            EvaluationResult result = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
            // Modes match regardless of case; the upper-cased text is written back into the mode
            // argument.
            mode.SVal = mode.SVal.ToUpper();
            // A mode outside the six handled here leaves the result at 0 without an error.
            switch (mode.SVal)
            {
                case "Y":
                    // Whole years, worked out by CalculateCompleteYearDiff.
                    result.DVal = CalculateCompleteYearDiff(startDate, endDate);
                    break;

                case "M":
                    // Full months: the month difference, minus one if the end day has not reached
                    // the start day, added to 12 per calendar year between them. For example, 15 Jan 2020 to 14
                    // Mar 2021 gives 12 * 1 + (2 - 1) = 13.
                    int monthDiff = endDate.DateVal.Month - startDate.DateVal.Month;
                    int dayDiff = endDate.DateVal.Day - startDate.DateVal.Day;
                    if (dayDiff < 0)
                    {
                        monthDiff--;
                    }
                    result.DVal = 12 * (endDate.DateVal.Year - startDate.DateVal.Year) + monthDiff;
                    break;

                case "D":
                    // TimeSpan.Days counts whole days only, so an end one day and 23 hours later
                    // gives 1.
                    TimeSpan dayDiffResult = endDate.DateVal - startDate.DateVal;
                    result.DVal = dayDiffResult.Days;
                    break;

                case "MD":
                    // A plain day-of-month difference, which can be negative: 31 Jan to 1 Mar
                    // gives 1 - 31 = -30.
                    result.DVal = endDate.DateVal.Day - startDate.DateVal.Day;
                    break;

                case "YM":
                    // A plain month-number difference, which can be negative: Nov 2020 to Feb 2021
                    // gives 2 - 11 = -9.
                    result.DVal = endDate.DateVal.Month - startDate.DateVal.Month;
                    break;

                case "YD":
                    EvaluationResult temp = new EvaluationResult();
                    // The end's month and day are placed in the start's year. An end on 29
                    // February with a start in a non-leap year makes the DateTime constructor
                    // throw ArgumentOutOfRangeException, and an end earlier in the year than the
                    // start gives a negative count.
                    temp.DateVal = new DateTime(startDate.DateVal.Year, endDate.DateVal.Month, endDate.DateVal.Day);
                    TimeSpan yearDayDiff = temp.DateVal - startDate.DateVal;
                    result.DVal = yearDayDiff.Days;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Epoch(<c>seconds</c>)
        /// </summary>
        /// <remarks>
        /// Convert unix epoch time to s datetime
        /// </remarks>
        [SRDisplayName("Function_Epoch_Name")]
        [SRDescription("Function_Epoch_Description")]
        [SRCategory("Function_Date_Category")]
        [Instructions("EPOCH()")]
        [MetaType(TokenMetaTypes.Timespan)]
        public EvaluationResult EPOCH(EvaluationResult seconds)
        {
            if (seconds.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidParameterValueException(seconds.ToString());
            }
            // Seconds are multiplied up to milliseconds, and Convert.ToInt64 rounds any leftover
            // fraction to the nearest whole millisecond, with halves going to even; EPOCH(1.5)
            // passes 1500.
            return new EvaluationResult { Type = EvalType.DATETIME, DateVal = EpochTimeConverter.EpochToDateTimeUtc(Convert.ToInt64((seconds.DVal * 1000))) };
        }
        #endregion

        #region Logic and String

        /// <summary>
        /// SEARCH(<c>key</c>, <c>T</c>, <c>startPoint</c>)
        /// </summary>
        /// <remarks>
        /// Returns the position in the string T, at which a specified 
        /// string, key, first occurs, counting from the left.
        /// </remarks>
        [SRDisplayName("Function_Search_Name")]
        [SRDescription("Function_Search_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("SEARCH( <string>, <string>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult SEARCH(EvaluationResult key, EvaluationResult T, EvaluationResult startPoint = null)
        {
            startPoint = AssignDefault(startPoint);
            if (startPoint.Type == EvalType.UNDEFINED)
            {
                // An omitted start means position 0. The start is a zero-based index into the
                // text, while the result is one-based.
                startPoint = new EvaluationResult { Type = (EvalType.DECIMAL), DVal = 0 };
            }
            if (startPoint.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(startPoint.ToString());
            }
            // A negative start is rejected; a start larger than the text's length makes IndexOf
            // throw ArgumentOutOfRangeException.
            if (key.Type == EvalType.STRING && T.Type == EvalType.STRING && startPoint.Type == EvalType.DECIMAL && startPoint.DVal >= 0)
            {
                // A case-insensitive match under the current culture, with no wildcards.
                int Pos = T.SVal.IndexOf(key.SVal, (int)startPoint.DVal, StringComparison.CurrentCultureIgnoreCase);

                if (Pos != -1)
                {
                    // Converted to a one-based position, so SEARCH("LO", "Hello") is 4.
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Pos + 1 };
                }
                else
                {
                    // Text that is not found yields -1 rather than an error.
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = -1 };
                }
            }
            else
            {
                throw FormulaException.NewException(FormulaErrorCode.InvalidParameterValue);
            }
        }

        /// <summary>
        /// FIND(<c>key</c>, <c>T</c>, <c>startPoint</c>)
        /// </summary>
        /// <remarks>
        /// Returns the starting position of one text string within another text string. 
        /// FIND is case-sensitive.
        /// </remarks>
        [SRDisplayName("Function_Find_Name")]
        [SRDescription("Function_Find_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("FIND( <string>, <string>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult FIND(EvaluationResult key, EvaluationResult T, EvaluationResult startPoint = null)
        {
            startPoint = AssignDefault(startPoint);
            if (startPoint.Type == EvalType.UNDEFINED)
            {
                startPoint = new EvaluationResult { Type = (EvalType.DECIMAL), DVal = 0 };
            }
            if (startPoint.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(startPoint.ToString());
            }
            if (key.Type == EvalType.STRING && T.Type == EvalType.STRING && startPoint.DVal >= 0)
            {
                // Ordinal comparison is exact and case-sensitive: FIND("L", "Hello") is -1, while
                // FIND("l", "Hello") is 3.
                int Pos = T.SVal.IndexOf(key.SVal, (int)startPoint.DVal, StringComparison.Ordinal);

                if (Pos != -1)
                {
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Pos + 1 };
                }
                else
                {
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = -1 };
                }
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// CONCATENATE(eArg_1, eArg_2, ...)
        /// </summary>
        /// <remarks>
        /// concatenates arguments.
        /// </remarks>
        [SRDisplayName("Function_Concatenate_Name")]
        [SRDescription("Function_Concatenate_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("CONCATENATE( <string, number, datetime, bool>, <string, number, datetime, bool>)", " & ")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult CONCATENATE(params EvaluationResult[] args)
        {
            // Each argument's ToString text is appended with no separator, in argument order; with
            // no arguments the result is an empty string.
            string retObj = args.Aggregate(string.Empty, (current, x) => current + x.ToString());

            return new EvaluationResult { Type = EvalType.STRING, SVal = retObj };
        }

        /// <summary>
        /// CHAR(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Returns the character specified by the code number from the character set.
        /// </remarks>
        [SRDisplayName("Function_Char_Name")]
        [SRDescription("Function_Char_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("CHAR( <number>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult CHAR(EvaluationResult code)
        {
            if (code.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(code.ToString());
            }

            // Codes up to 255 are cast straight to a UTF-16 character with the fraction truncated,
            // so 65.9 gives "A". A negative code passes this check, and the decimal-to-char cast
            // then throws OverflowException.
            if (code.DVal <= 255)
            {
                char ch = (char)code.DVal;

                return new EvaluationResult { Type = EvalType.STRING, SVal = ch.ToString() };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// CODE(<c>decimalValue</c>)
        /// </summary>
        /// <remarks>
        /// Returns a character string that contains a character representation.
        /// </remarks>
        [SRDisplayName("Function_Code_Name")]
        [SRDescription("Function_Code_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("CODE( <number>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult CODE(EvaluationResult text)
        {
            if (text.Type == EvalType.STRING && !string.IsNullOrEmpty(text.SVal))
            {
                // Returns the UTF-16 code of the first character only, so CODE("Abc") is 65.
                int code = Convert.ToChar(text.SVal[0]);

                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = code };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// Len(<c>string</c>)
        /// </summary>
        /// <remarks>
        /// Returns the length of the string.
        /// </remarks>
        [SRDisplayName("Function_Len_Name")]
        [SRDescription("Function_Len_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("LEN( <string>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult LEN(EvaluationResult text)
        {
            // Measures the ToString text, so non-strings are measured in their text form; the
            // count is in UTF-16 code units.
            string target = text.ToString();
            return new EvaluationResult { Type = EvalType.DECIMAL, DVal = target.Length };
        }

        /// <summary>
        /// EXACT(text1, text2)
        /// </summary>
        /// <remarks>
        /// Compares text1 and text2 and returns TRUE if the strings are exactly equal and FALSE otherwise.
        /// </remarks>
        [SRDisplayName("Function_Exact_Name")]
        [SRDescription("Function_Exact_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("EXACT( <string>, <string>)")]
        [MetaType(TokenMetaTypes.Bool)]
        public EvaluationResult EXACT(EvaluationResult text1, EvaluationResult text2)
        {
            string target1 = text1.ToString();
            string target2 = text2.ToString();
            // string.Equals is ordinal and case-sensitive, so EXACT("a", "A") is FALSE.
            return new EvaluationResult { Type = EvalType.BOOL, BVal = string.Equals(target1, target2) };
        }

        /// <summary>
        /// FIXED(<c>value</c>) or FIXED(<c>value</c>,<c>decimalPlaces</c>) or FIXED(<c>value</c>,<c>decimalPlaces</c>,<c>omitSeparators</c>)
        /// </summary>
        /// <remarks>
        /// Displays a value in text format.<br/>
        /// <c>value</c> is the text data.<br/>
        /// <c>decimalPlaces</c> is the number of decimal places the value will display.<br/>
        /// <c>omitSeparators</c> is a boolean that determines if group separators will be used.
        /// </remarks>
        [SRDisplayName("Function_Fixed_Name")]
        [SRDescription("Function_Fixed_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("FIXED( <number>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult FIXED(EvaluationResult value, EvaluationResult decimalPlaces = null, EvaluationResult omitSeparators = null)
        {
            decimalPlaces = AssignDefault(decimalPlaces);
            omitSeparators = AssignDefault(omitSeparators);
            if (value.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(value.ToString());
            }
            if (decimalPlaces.Type != EvalType.DECIMAL && decimalPlaces.Type != EvalType.UNDEFINED)
            {
                throw FormulaException.NewInvalidNumException(decimalPlaces.ToString());
            }
            if ((omitSeparators.Type != EvalType.BOOL && omitSeparators.Type != EvalType.UNDEFINED))
            {
                throw FormulaException.NewInvalidLogicalValueException(omitSeparators.ToString());
            }

            // Omitted or FALSE keeps group separators, using the current culture's number format.
            if (omitSeparators.Type == EvalType.UNDEFINED || (omitSeparators.Type == EvalType.BOOL && !omitSeparators.BVal))
            {
                if (decimalPlaces.Type == EvalType.UNDEFINED)
                {
                    // Two decimal places by default: 1234.567 gives "1,234.57" under a culture
                    // that groups with commas.
                    return new EvaluationResult {Type = EvalType.STRING, SVal = value.DVal.ToString("N2")};
                }
                else
                {
                    // Decimal places are floored, so 2.7 gives the format "N2".
                    var roundNumber = Math.Floor(decimalPlaces.DVal);
                    var formatString = "N" + roundNumber;
                    return new EvaluationResult {Type = EvalType.STRING, SVal = value.DVal.ToString(formatString)};
                }
            }
            else
            {
                // TRUE drops group separators by using a writable en-US format with an empty
                // separator. This branch always uses '.' for the decimal point, whatever the
                // current culture, so 1234.567 gives "1234.57".
                var cultureInfo = new CultureInfo("en-US", false);
                cultureInfo.NumberFormat.NumberGroupSeparator = string.Empty;
                if (decimalPlaces.Type == EvalType.UNDEFINED)
                {
                    return new EvaluationResult {Type = EvalType.STRING, SVal = value.DVal.ToString("N2", cultureInfo.NumberFormat)};
                }
                else
                {
                    var roundNumber = Math.Floor(decimalPlaces.DVal);
                    var formatString = "N" + roundNumber;
                    return new EvaluationResult {Type = EvalType.STRING, SVal = value.DVal.ToString(formatString, cultureInfo.NumberFormat)};
                }
            }
        }

        /// <summary>
        /// LEFT(<c>string</c>, <c>length</c>)
        /// </summary>
        /// <remarks>
        /// Returns the left most length of characters in the string.
        /// </remarks>
        [SRDisplayName("Function_Left_Name")]
        [SRDescription("Function_Left_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("LEFT( <string>, <number>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult LEFT(EvaluationResult text, EvaluationResult length = null)
        {
            length = AssignDefault(length);
            if (length.Type != EvalType.DECIMAL && length.Type != EvalType.UNDEFINED)
            {
                throw FormulaException.NewInvalidNumException(length.ToString());
            }
            // Only STRING text is accepted; anything else ends in the invalid parameter error.
            string str = text.Type == EvalType.STRING ? text.SVal : null;
            // An omitted length means one character, and fractions are truncated, so LEFT("abc")
            // is "a".
            int len = length.Type == EvalType.DECIMAL ? (int)length.DVal : ((length.Type == EvalType.UNDEFINED) ? 1 : -1);
            // A length of 0 is allowed and gives an empty string.
            if (str != null && len >= 0)
            {
                // A length beyond the text returns the whole text.
                if (str.Length < len)
                {
                    return new EvaluationResult { Type = EvalType.STRING, SVal = str };
                }
                else
                {
                    return new EvaluationResult { Type = EvalType.STRING, SVal = str.Substring(0, len) };
                }
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// RIGHT(<c>string</c>, <c>length</c>)
        /// </summary>
        /// <remarks>
        /// Returns the right most length of characters in the string.
        /// </remarks>
        [SRDisplayName("Function_Right_Name")]
        [SRDescription("Function_Right_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("RIGHT( <string>, <number>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult RIGHT(EvaluationResult text, EvaluationResult length = null)
        {
            length = AssignDefault(length);
            if (length.Type != EvalType.DECIMAL && length.Type != EvalType.UNDEFINED)
            {
                throw FormulaException.NewInvalidNumException(length.ToString());
            }
            string str = text.Type == EvalType.STRING ? text.SVal : null;
            int len = (length.Type == EvalType.DECIMAL) ? (int)length.DVal : ((length.Type == EvalType.UNDEFINED) ? 1 : -1);
            // Unlike LEFT, the length must be at least 1, so RIGHT("abc", 0) is an error.
            if (str != null && len >= 1)
            {
                if (str.Length < len)
                {
                    return new EvaluationResult { Type = EvalType.STRING, SVal = str };
                }
                else
                {
                    // RIGHT("hello", 3) takes the last three characters, "llo".
                    return new EvaluationResult { Type = EvalType.STRING, SVal = str.Substring(str.Length - len) };
                }
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// REPLACE(<c>text</c>, <c>start</c>, <c>count</c>, <c>newText<c>)
        /// </summary>
        /// <remarks>
        /// Replaces part of a text string with a different text string.
        /// <c>text</c> is the text data. <c>start</c> is the start position of the text. <c>count</c> is the number of characters
        /// to be replaced. <c>newText</c> is the string used to replace the old string.
        /// </remarks>
        [SRDisplayName("Function_Replace_Name")]
        [SRDescription("Function_Replace_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("REPLACE( <string>, <number>, <number>, <string>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult REPLACE(EvaluationResult text, EvaluationResult start, EvaluationResult count, EvaluationResult newText)
        {

            if (start.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(start.ToString());
            }
            if (count.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(count.ToString());
            }
            // The start is a zero-based index here: REPLACE("abcdef", 2, 3, "X") removes "cde" and
            // gives "abXf".
            int startIndex = (int)start.DVal;
            int countValue = (int)count.DVal;
            string target = text.ToString();
            string replaceText = newText.ToString();
            if (startIndex >= 0)
            {
                // A start at or past the end appends the new text.
                if (startIndex >= target.Length)
                {
                    return new EvaluationResult { Type = EvalType.STRING, SVal = target + replaceText };
                }
                // The count is clipped to the end of the text, so REPLACE("abc", 1, 10, "Z") gives
                // "aZ"; a negative count makes StringBuilder.Remove throw
                // ArgumentOutOfRangeException.
                if ((startIndex + countValue) > target.Length)
                {
                    countValue = target.Length - startIndex;
                }
                StringBuilder sb = new StringBuilder(target);
                sb.Remove(startIndex, countValue);
                sb.Insert(startIndex, replaceText);
                string out1 = sb.ToString();
                return new EvaluationResult { Type = EvalType.STRING, SVal = out1 };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }

        }

        /// <summary>
        /// Rept(<c>text</c>, <c>count</c>)
        /// </summary>
        /// <remarks>
        /// Repeats text a given number of times.
        /// </remarks>
        [SRDisplayName("Function_Rept_Name")]
        [SRDescription("Function_Rept_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("REPT( <string>, <number>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult REPT(EvaluationResult text, EvaluationResult count)
        {
            if (count.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(count.ToString());
            }
            string textString = text.ToString();

            if (count.DVal < 0)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // The count is truncated: REPT("ab", 2.9) is "abab", and a count of 0 gives an empty
            // string.
            int number = (int)count.DVal;
            string result = string.Empty;
            for (int counter = 0; counter < number; counter++)
            {
                result += textString;
            }

            return new EvaluationResult { Type = EvalType.STRING, SVal = result };
        }

        /// <summary>
        /// Trim(<c>text</c>)
        /// </summary>
        /// <remarks>
        /// Returns text string without any whitespaces.
        /// </remarks>
        [SRDisplayName("Function_Trim_Name")]
        [SRDescription("Function_Trim_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("TRIM( <string>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult TRIM(EvaluationResult text)
        {
            string textString = text.ToString();

            if (textString == null)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // Trims both ends, then replaces any run of two or more whitespace characters with one
            // space; a space and a tab between words become one space, while a single tab between
            // words stays a tab.
            string result = Regex.Replace(textString.Trim(), @"\s{2,}", " ");

            return new EvaluationResult { Type = EvalType.STRING, SVal = result };
        }

        /// <summary>
        /// Substitute(<c>text</c>, <c>oldText</c>, <c>newText</c>)
        /// </summary>
        /// <remarks>
        /// Substitutes newText for oldText in a text string.
        /// </remarks>
        [SRDisplayName("Function_Substitute_Name")]
        [SRDescription("Function_Substitute_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("SUBSTITUTE( <string>,  <string>, <string>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult SUBSTITUTE(EvaluationResult text, EvaluationResult oldText, EvaluationResult newText, EvaluationResult n = null)
        {
            n = AssignDefault(n);
            string textString = text.ToString();
            string oldTextString = oldText.ToString();
            string newTextString = newText.ToString();

            if (textString == null || oldTextString == null || newTextString == null)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // Without an instance number every occurrence is replaced by string.Replace, which
            // matches ordinally; an empty old text makes string.Replace throw ArgumentException.
            if (n.Type == EvalType.UNDEFINED)
            {
                return new EvaluationResult { Type = EvalType.STRING, SVal = textString.Replace(oldTextString, newTextString) };
            }
            else if (n.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(n.ToString());
            }
            else if (n.DVal < 1)
            {
                // Instance numbers start at 1; a fractional one is truncated by the cast below.
                throw FormulaException.NewInvalidParameterValueException();
            }
            int currentInstance = 1;
            int index = textString.IndexOf(oldTextString, StringComparison.Ordinal);
            // Walks the occurrences in order and replaces only the n-th, so SUBSTITUTE("a-b-c",
            // "-", "+", 2) gives "a-b+c". The search resumes one character after each match, so
            // overlapping matches are counted: in "aaa", the text "aa" occurs at 0 and at 1.
            while (index != -1)
            {
                if (currentInstance == (int)n.DVal)
                {
                    textString = textString.Substring(0, index) + newTextString + textString.Substring(index + oldTextString.Length);
                }
                currentInstance++;
                index = textString.IndexOf(oldTextString, index + 1, StringComparison.Ordinal);
            }
            return new EvaluationResult { Type = EvalType.STRING, SVal = textString };
        }

        /// <summary>
        /// UPPER(<c>text</c>)
        /// </summary>
        /// <remarks>
        /// Converts a specified text string to all capital letters. 
        /// Non-letter char in the text argument are not changed. 
        /// Text includes array, number, datetime, string and bool type.
        /// </remarks>
        [SRDisplayName("Function_Upper_Name")]
        [SRDescription("Function_Upper_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("UPPER( <string>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult UPPER(EvaluationResult text)
        {
            string textString = text.ToString();

            if (textString == null)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }

            // ToUpper follows the current culture's casing rules.
            return new EvaluationResult { Type = EvalType.STRING, SVal = textString.ToUpper() };
        }

        /// <summary>
        /// LOWER(<c>text</c>)
        /// </summary>
        /// <remarks>
        /// Converts a specified text string to all lower letters. 
        /// Non-letter char in the text argument are not changed. 
        /// Text includes array, number, datetime, string and bool type.
        /// </remarks>
        [SRDisplayName("Function_Lower_Name")]
        [SRDescription("Function_Lower_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("LOWER( <string>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult LOWER(EvaluationResult text)
        {
            string textString = text.ToString();

            if (textString == null)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // ToLower follows the current culture's casing rules.
            return new EvaluationResult { Type = EvalType.STRING, SVal = textString.ToLower() };
        }

        /// <summary>
        /// T(<c>text</c>)
        /// </summary>
        /// <remarks>
        /// If <c>value</c> is if <c>Type</c> string represents TEXT a, otherwise it converts the
        /// value to an empty string.
        /// </remarks>
        [Browsable(false)]
        public EvaluationResult T(EvaluationResult text)
        {
            // Strings pass through and every other type becomes an empty string; Browsable(false)
            // hides the function from browsing lists.
            if (text.Type == EvalType.STRING)
            {
                return new EvaluationResult { Type = EvalType.STRING, SVal = text.SVal };
            }
            else
            {
                return new EvaluationResult { Type = EvalType.STRING, SVal = string.Empty };
            }
        }

        /// <summary>
        /// MID(<c>string</c>, <c>start</c>, <c>length</c>)
        /// </summary>
        /// <remarks>
        /// Returns the length characters of the string starting at start.
        /// </remarks>
        [SRDisplayName("Function_Mid_Name")]
        [SRDescription("Function_Mid_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("MID( <string>, <number>, <number>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult MID(EvaluationResult text, EvaluationResult start, EvaluationResult length)
        {
            if (start.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(start.ToString());
            }
            if (length.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(length.ToString());
            }
            string strText = text.ToString();
            // The start is one-based; fractions in start and length are truncated.
            int startVal = (int)start.DVal;
            int lengthVal = (int)length.DVal;

            // A start below 1 or a negative length is rejected.
            if (strText == null || startVal < 1 || lengthVal < 0)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }

            // A start past the end or a zero length gives an empty string.
            if (startVal > strText.Length || (startVal >= 0 && lengthVal == 0))
            {
                return new EvaluationResult { Type = EvalType.STRING, SVal = string.Empty };
            }

            // If the span runs past the end, the rest of the text from the start is returned:
            // MID("hello", 4, 5) gives "lo", while MID("hello", 2, 3) gives "ell".
            if ((lengthVal + startVal) > strText.Length)
            {
                return new EvaluationResult { Type = EvalType.STRING, SVal = strText.Substring(startVal - 1) };
            }
            return new EvaluationResult { Type = EvalType.STRING, SVal = strText.Substring(startVal - 1, lengthVal) };
        }

        /// <summary>
        /// TEXT(x)
        /// </summary>
        /// <remarks>
        /// Converts text representation of any eval type.
        /// </remarks>
        [SRDisplayName("Function_Text_Name")]
        [SRDescription("Function_Text_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("TEXT( <number, string, datetime, bool>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult TEXT(EvaluationResult x)
        {
            // The text form comes from ToString; there is no format argument.
            string retObj = x.ToString();

            return new EvaluationResult { Type = EvalType.STRING, SVal = retObj };
        }

        /// <summary>
        /// PROPER(x)
        /// </summary>
        /// <remarks>
        /// Capitalizes first letter in text and any other letter in text that
        /// follows any character other than a letter.  Converts all other
        /// letters to lowercase letters.
        /// </remarks>
        [SRDisplayName("Function_Proper_Name")]
        [SRDescription("Function_Proper_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("PROPER( <string>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult PROPER(EvaluationResult text)
        {
            string retObj = text.ToString();

            // Lower-casing first makes ToTitleCase capitalize every word, including words that
            // were all capitals, so "hELLO wORLD" becomes "Hello World"; casing follows the
            // current culture.
            return new EvaluationResult
            {
                Type = EvalType.STRING,
                SVal =
                    CultureInfo.CurrentCulture.TextInfo.ToTitleCase(retObj.ToLower())
            };
        }

        /// <summary>
        /// SPLIT(<c>textValue</c>, <c>splitValue</c>)
        /// </summary>
        /// <remarks>
        /// Takes a string value and splits it into substrings on each break point of <c>splitValue</c>.
        /// </remarks>
        [SRDisplayName("Function_Split_Name")]
        [SRDescription("Function_Split_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("SPLIT( <string>, <string>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult SPLIT(EvaluationResult textValue, EvaluationResult splitValue)
        {
            if (textValue.Type == EvalType.STRING && splitValue.Type == EvalType.STRING)
            {
                string[] strCollection = { splitValue.SVal };
                // StringSplitOptions.None keeps empty pieces, so SPLIT("a,,b", ",") gives ["a",
                // "", "b"].
                string[] strResSplit = textValue.SVal.Split(strCollection, StringSplitOptions.None);
                // Each piece becomes a STRING element of the returned array.
                List<EvaluationResult> strSplit = strResSplit.Select(s => new EvaluationResult { Type = EvalType.STRING, SVal = s }).ToList();
                return new EvaluationResult { Type = EvalType.ARRAY, ArrayVal = strSplit };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// DOLLAR(<c>number</c>, <c>decimalNumber</c>)
        /// </summary>
        /// <remarks>
        /// Rounds a number to the specified number of decimals, converts it to text and appends the currency symbol.
        /// </remarks>
        [SRDisplayName("Function_Dollar_Name")]
        [SRDescription("Function_Dollar_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("DOLLAR( <number>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult DOLLAR(EvaluationResult number, EvaluationResult decimalNumber = null)
        {
            decimalNumber = AssignDefault(decimalNumber);
            if (decimalNumber.Type == EvalType.UNDEFINED)
            {
                // Two decimal places by default.
                decimalNumber = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 2 };
            }
            if (number.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(number.ToString());
            }
            if (decimalNumber.Type != EvalType.DECIMAL)
            {
                throw FormulaException.NewInvalidNumException(decimalNumber.ToString());
            }
            // Rounding goes through ROUND, so halves round away from zero.
            EvaluationResult result = ROUND(number, decimalNumber);
            if (result.Type == EvalType.DECIMAL)
            {
                // The number is appended to "$" with default string conversion, with no group
                // separators and no padding zeros, so DOLLAR(1234.5) gives "$1234.5" under a
                // culture that uses '.' for decimals. The ROUND result object is reused as the
                // string result.
                result.SVal = "$" + result.DVal;
                result.Type = EvalType.STRING;
                return result;
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// JOIN(<c>textSeparator</c>, <c>textArray</c>)
        /// </summary>
        /// <remarks>
        /// Joins several arrays or string segments into one long array or string segment.
        /// </remarks>
        [SRDisplayName("Function_Join_Name")]
        [SRDescription("Function_Join_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("JOIN( <string>, [] )")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult JOIN(EvaluationResult textSeparator, EvaluationResult textArray)
        {
            if (textArray.Type == EvalType.ARRAY)
            {
                // Elements are turned into text with ToString and null texts are dropped; nested
                // arrays are not flattened but converted as a whole.
                List<string> convertedTextArray = (from item in textArray.ArrayVal select item.ToString()).Where(stringEle => stringEle != null).ToList();
                // The separator can be of any type and is used in its ToString form.
                return new EvaluationResult { Type = EvalType.STRING, SVal = string.Join(textSeparator.ToString(), convertedTextArray) };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// ROMAN(<c>num</c>, <c>format</c>)
        /// </summary>
        /// <remarks>
        /// Converts an integer to a roman representation.
        /// </remarks>
        [SRDisplayName("Function_Roman_Name")]
        [SRDescription("Function_Roman_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("ROMAN( <number>)")]
        [MetaType(TokenMetaTypes.String)]
        public EvaluationResult ROMAN(EvaluationResult integer, EvaluationResult format = null)
        {
            format = AssignDefault(format);
            if (format.Type == EvalType.UNDEFINED)
            {
                // An omitted format means the classic form 0.
                format = new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
            }
            if (integer.Type == EvalType.DECIMAL && (format.Type == EvalType.DECIMAL || format.Type == EvalType.BOOL))
            {
                // Zero has no Roman form and is returned as the text "0".
                if (integer.DVal == 0)
                {
                    return new EvaluationResult { Type = EvalType.STRING, SVal = "0" };
                }
                string result = string.Empty;
                if (format.Type == EvalType.DECIMAL)
                {
                    // Forms 0 to 4 choose a converter, and any other number leaves the result
                    // empty; the int cast truncates both the number and the form.
                    switch ((int)format.DVal)
                    {
                        case 0:
                            result = ToRoman0((int)integer.DVal);
                            break;
                        case 1:
                            result = ToRoman1((int)integer.DVal);
                            break;
                        case 2:
                            result = ToRoman2((int)integer.DVal);
                            break;
                        case 3:
                            result = ToRoman3((int)integer.DVal);
                            break;
                        case 4:
                            result = ToRoman4((int)integer.DVal);
                            break;
                    }
                }
                // A boolean format picks between the two ends: TRUE gives the classic form 0 and
                // FALSE gives form 4. Numbers outside 0 to 3999 make the converters throw
                // ArgumentOutOfRangeException rather than a formula error.
                if (format.Type == EvalType.BOOL)
                {
                    if (format.BVal)
                    {
                        result = ToRoman0((int)integer.DVal);
                    }
                    else
                    {
                        result = ToRoman4((int)integer.DVal);
                    }
                }
                return new EvaluationResult { Type = EvalType.STRING, SVal = result };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        #region ROMAN conversion functions

        /// <summary>
        /// Converts a number to Roman String.
        /// Uses 0 form of conversion (classic form):
        /// Examples:
        /// 4 -> IV
        /// 1989 -> MCMLXXXIX
        /// 3999 -> MMMCMXCIX
        /// </summary>
        private static string ToRoman0(int number)
        {
            // Accepts 0 to 3999; negative and larger values throw ArgumentOutOfRangeException.
            if ((number < 0) || (number > 3999))
            {
                throw new ArgumentOutOfRangeException("insert value between 1 and 3999");
            }
            // Zero ends the recursion with an empty string.
            if (number < 1) return string.Empty;
            // Greedy subtraction, largest symbol first and one symbol per call: 1989 gives M, CM,
            // L, XXX and IX, i.e. MCMLXXXIX, and 4 gives IV.
            if (number >= 1000) return "M" + ToRoman0(number - 1000);
            if (number >= 900) return "CM" + ToRoman0(number - 900);
            if (number >= 500) return "D" + ToRoman0(number - 500);
            if (number >= 400) return "CD" + ToRoman0(number - 400);
            if (number >= 100) return "C" + ToRoman0(number - 100);
            if (number >= 90) return "XC" + ToRoman0(number - 90);
            if (number >= 50) return "L" + ToRoman0(number - 50);
            if (number >= 40) return "XL" + ToRoman0(number - 40);
            if (number >= 10) return "X" + ToRoman0(number - 10);
            if (number >= 9) return "IX" + ToRoman0(number - 9);
            if (number >= 5) return "V" + ToRoman0(number - 5);
            if (number >= 4) return "IV" + ToRoman0(number - 4);
            // The last step recurses into ToRoman1; for remainders below 4 both functions only
            // emit I, so the output is the same.
            if (number >= 1) return "I" + ToRoman1(number - 1);

            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// Converts a number to Roman String.
        /// Uses 1 form of conversion:
        /// Examples:
        /// 25 -> XXVL
        /// 1989 -> MCMLXXXIX
        /// 3499 -> MMMCDXCIX
        /// </summary>
        private static string ToRoman1(int number)
        {
            // Accepts 0 to 3999, as in ToRoman0.
            if ((number < 0) || (number > 3999))
            {
                throw new ArgumentOutOfRangeException("insert value between 1 and 3999");
            }
            if (number < 1) return string.Empty;
            // Adds LD for 450 and VL for 45 to the classic set: 45 gives VL and 499 gives LD, XL,
            // IX. 25 gives XXV, since 25 is below 45.
            if (number >= 1000) return "M" + ToRoman1(number - 1000);
            if (number >= 900) return "CM" + ToRoman1(number - 900);
            if (number >= 500) return "D" + ToRoman1(number - 500);
            if (number >= 450) return "LD" + ToRoman1(number - 450);
            if (number >= 400) return "CD" + ToRoman1(number - 400);
            if (number >= 100) return "C" + ToRoman1(number - 100);
            if (number >= 90) return "XC" + ToRoman1(number - 90);
            if (number >= 50) return "L" + ToRoman1(number - 50);
            if (number >= 45) return "VL" + ToRoman1(number - 45);
            if (number >= 40) return "XL" + ToRoman1(number - 40);
            if (number >= 10) return "X" + ToRoman1(number - 10);
            if (number >= 9) return "IX" + ToRoman1(number - 9);
            if (number >= 5) return "V" + ToRoman1(number - 5);
            if (number >= 4) return "IV" + ToRoman1(number - 4);
            if (number >= 1) return "I" + ToRoman1(number - 1);

            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// Converts a number to Roman String.
        /// Uses 2 form of conversion:
        /// Examples:
        /// 8 -> VIII
        /// 1999 -> MXMIX
        /// 3499 -> MCMXCIX
        /// </summary>
        private static string ToRoman2(int number)
        {
            if ((number < 0) || (number > 3999))
            {
                throw new ArgumentOutOfRangeException("insert value between 1 and 3999");
            }
            if (number < 1) return string.Empty;
            // Adds XM (990), LM (950), XD (490) and LD (450) to the classic set: 1999 gives M, XM,
            // IX, i.e. MXMIX, and 3499 gives MMM, XD, IX, i.e. MMMXDIX.
            if (number >= 1000) return "M" + ToRoman2(number - 1000);
            if (number >= 990) return "XM" + ToRoman2(number - 990);
            if (number >= 950) return "LM" + ToRoman2(number - 950);
            if (number >= 900) return "CM" + ToRoman2(number - 900);
            if (number >= 500) return "D" + ToRoman2(number - 500);
            if (number >= 490) return "XD" + ToRoman2(number - 490);
            if (number >= 450) return "LD" + ToRoman2(number - 450);
            if (number >= 400) return "CD" + ToRoman2(number - 400);
            if (number >= 100) return "C" + ToRoman2(number - 100);
            if (number >= 90) return "XC" + ToRoman2(number - 90);
            if (number >= 50) return "L" + ToRoman2(number - 50);
            if (number >= 40) return "XL" + ToRoman2(number - 40);
            if (number >= 10) return "X" + ToRoman2(number - 10);
            if (number >= 9) return "IX" + ToRoman2(number - 9);
            if (number >= 5) return "V" + ToRoman2(number - 5);
            if (number >= 4) return "IV" + ToRoman2(number - 4);
            if (number >= 1) return "I" + ToRoman2(number - 1);

            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// Converts a number to Roman String.
        /// Uses 3 form of conversion:
        /// Examples:
        /// 9 -> VIIII
        /// 1996 -> MVMVI
        /// 3494 -> MCMXCIV
        /// </summary>
        private static string ToRoman3(int number)
        {
            if ((number < 0) || (number > 3999))
            {
                throw new ArgumentOutOfRangeException("insert value between 1 and 3999");
            }
            if (number < 1) return string.Empty;
            // Adds VM (995), VD (495), VC (95) and VL (45) on top of form 2: 1996 gives M, VM, I,
            // i.e. MVMI, and 9 still gives IX.
            if (number >= 1000) return "M" + ToRoman3(number - 1000);
            if (number >= 995) return "VM" + ToRoman3(number - 995);
            if (number >= 990) return "XM" + ToRoman3(number - 990);
            if (number >= 950) return "LM" + ToRoman3(number - 950);
            if (number >= 900) return "CM" + ToRoman3(number - 900);
            if (number >= 500) return "D" + ToRoman3(number - 500);
            if (number >= 495) return "VD" + ToRoman3(number - 495);
            if (number >= 490) return "XD" + ToRoman3(number - 490);
            if (number >= 450) return "LD" + ToRoman3(number - 450);
            if (number >= 400) return "CD" + ToRoman3(number - 400);
            if (number >= 100) return "C" + ToRoman3(number - 100);
            if (number >= 95) return "VC" + ToRoman3(number - 95);
            if (number >= 90) return "XC" + ToRoman3(number - 90);
            if (number >= 50) return "L" + ToRoman3(number - 50);
            if (number >= 45) return "VL" + ToRoman3(number - 45);
            if (number >= 40) return "XL" + ToRoman3(number - 40);
            if (number >= 10) return "X" + ToRoman3(number - 10);
            if (number >= 9) return "IX" + ToRoman3(number - 9);
            if (number >= 5) return "V" + ToRoman3(number - 5);
            if (number >= 4) return "IV" + ToRoman3(number - 4);
            if (number >= 1) return "I" + ToRoman3(number - 1);

            throw FormulaException.NewInvalidParameterValueException();
        }

        /// <summary>
        /// Converts a number to Roman String.
        /// Uses 4 form of conversion:
        /// Examples:
        /// 27 -> XXVII
        /// 1955 -> MLMVM
        /// 3599 -> MMMLMLIV
        /// </summary>
        private static string ToRoman4(int number)
        {
            // Accepts 0 to 3999, as in the other forms.
            if ((number < 0) || (number > 3999))
            {
                throw new ArgumentOutOfRangeException("insert value between 1 and 3999");
            }
            // Parallel tables, largest value first, including the shortest subtractive pairs such
            // as IM for 999 and IL for 49.
            int[] arabicNum = new int[25] { 1000, 999, 995, 990, 950, 900, 500, 499, 495, 490, 450, 400, 100, 99, 95, 90, 50, 49, 45, 40, 10, 9, 5, 4, 1 };
            string[] romanNum = new string[25] { "M", "IM", "VM", "XM", "LM", "CM", "D", "ID", "VD", "XD", "LD", "CD", "C", "IC", "VC", "XC", "L", "IL", "VL", "XL", "X", "IX", "V", "IV", "I" };
            StringBuilder sb = new StringBuilder();
            // Greedy: each value is taken as many times as it fits, so 1999 gives M then IM, i.e.
            // MIM, 27 gives XXVII and 0 gives an empty string.
            for (int i = 0; i < 25; i++)
            {
                while (number >= arabicNum[i])
                {
                    number -= arabicNum[i];
                    sb.Append(romanNum[i]);
                }
            }
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Value(<c>string</c>)
        /// </summary>
        /// <remarks>
        /// Converts a text string that represents a number to a number.
        /// </remarks>
        [SRDisplayName("Function_Value_Name")]
        [SRDescription("Function_Value_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("VALUE( <string>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult VALUE(EvaluationResult text)
        {
            if (text.Type == EvalType.STRING)
            {
                string value = text.SVal;
                // Three accepted shapes. The first is a whole number with an optional exponent or
                // percent. The second is a number with an optional sign, '$', comma thousands
                // groups, decimals, and an exponent or percent. The third is a mixed fraction such
                // as "3 1/4", whose denominator has one or two digits and does not start with 0.
                List<string> regex = new List<string>() { @"^[+-]?[ ]*[0-9]+(([eE][+-]?[0-9]+)|%)?$", @"^[+-]?[ ]*\$?([0-9]+(,[0-9]{3})*)?(\.[0-9]+)?(([eE][+-]?[0-9]+)|%)?$", @"^[+-]?[ ]*[0-9]+[ ]+[0-9]+/[1-9][0-9]?$" };
                // Reference date for turning a date text into a day count below.
                DateTime startDate = new DateTime(1900, 1, 1);
                DateTime output;
                TimeSpan time;
                EvaluationResult result = new EvaluationResult();
                
                if (Regex.IsMatch(value, regex[0]) || Regex.IsMatch(value, regex[1]))
                {
                    // The '$' is removed before conversion, and Convert.ToDecimal reads the rest
                    // with the current culture.
                    value = value.Replace("$", String.Empty);
                    // A trailing percent divides by 100, so "50%" gives 0.5, and "$1,200" gives
                    // 1200 under a culture that groups with commas.
                    if (value[value.Length - 1] == '%')
                    {
                        value = value.Remove(value.Length - 1, 1);
                        result.DVal = Convert.ToDecimal(value) / 100;
                    }
                    else
                    {
                        result.DVal = Convert.ToDecimal(value);
                    }
                    result.Type = EvalType.DECIMAL;
                }
                else if (Regex.IsMatch(value, regex[2]))
                {
                    // The parts are added as absolute values and the sign is applied at the end:
                    // "3 1/4" gives 3 + 0.25 = 3.25 and "-3 1/4" gives -3.25.
                    string[] valueSplit = value.Split(' ');
                    foreach (string str in valueSplit)
                    {
                        if (str.Contains("/"))
                        {
                            result.DVal += decimal.Parse(str.Split('/')[0]) / decimal.Parse(str.Split('/')[1]);
                        }
                        else
                        {
                            result.DVal += Math.Abs(decimal.Parse(str));
                        }
                    }
                    if (value.Contains("-"))
                    {
                        result.DVal = -result.DVal;
                    }
                    result.Type = EvalType.DECIMAL;
                }
                else if (TimeSpan.TryParse(value, out time))
                {
                    result.DVal = Convert.ToDecimal(time.TotalDays);
                    result.Type = EvalType.DECIMAL;
                }
                else if (DateTime.TryParse(value, out output))
                {
                    // Date text becomes the days since 1 January 1900 plus 2, with any time as a
                    // fraction: 1 Jan 1900 gives 2 and 1 Jan 2000 gives 36524 + 2 = 36526. Parsing
                    // follows the current culture.
                    result.DVal = Convert.ToDecimal((output - startDate).TotalDays) + 2;
                    result.Type = EvalType.DECIMAL;
                }
                else
                {
                    // Text that matches none of the shapes is rejected.
                    throw FormulaException.NewInvalidParameterValueException();
                }
                return result;
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }

        /// <summary>
        /// VALUE(<c>string</c>,<c>decimalSeparator</c>,<c>groupSeparator</c>)
        /// </summary>
        /// <remarks>
        /// Converts text to a culture independent number in the same way as the VALUE function.
        /// The decimal separator and group separator can be specified in a similar manner to TEXT.
        /// </remarks>
        [SRDisplayName("Function_NumberValue_Name")]
        [SRDescription("Function_NumberValue_Description")]
        [SRCategory("Function_String_Category")]
        [Instructions("NUMBERVALUE( <string>)")]
        [MetaType(TokenMetaTypes.Float)]
        public EvaluationResult NUMBERVALUE(EvaluationResult text, EvaluationResult decimalSeparator = null, EvaluationResult groupSeparator = null)
        {
            decimalSeparator = AssignDefault(decimalSeparator);
            groupSeparator = AssignDefault(groupSeparator);
            if (text.Type != EvalType.STRING)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // An omitted or empty separator falls back to '.' for decimals and ',' for groups;
            // only the first character of a longer separator is used.
            if (decimalSeparator.Type == EvalType.UNDEFINED || decimalSeparator.SVal == string.Empty)
            {
                decimalSeparator = new EvaluationResult { Type = EvalType.STRING, SVal = "." };
            }
            if (groupSeparator.Type == EvalType.UNDEFINED || groupSeparator.SVal == string.Empty)
            {
                groupSeparator = new EvaluationResult { Type = EvalType.STRING, SVal = "," };
            }
            decimal result = 0;
            char decimalValue = decimalSeparator.SVal[0];
            char groupValue = groupSeparator.SVal[0];
            // Empty text is 0.
            if (text.SVal == string.Empty)
            {
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = result };
            }
            // Spaces are ignored unless a space is itself the decimal separator.
            if (decimalSeparator.SVal != " ")
            {
                text.SVal = text.SVal.Replace(" ", string.Empty);
            }
            // More than one decimal separator is rejected.
            if (text.SVal.Count(f => f == decimalValue) > 1)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // A group separator after the decimal separator is rejected, so with the defaults
            // "1.234,5" fails.
            if (text.SVal.Count(f => f == decimalValue) == 1 && text.SVal.Split(decimalValue)[1].Contains(groupValue))
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // Group separators are removed; the text is rewritten inside the argument object.
            text.SVal = text.SVal.Replace(groupValue.ToString(), string.Empty);
            int percentage = 0;
            // Counts only trailing percent signs, each of which divides by 100 below, so "50%%"
            // gives 50 / 10000 = 0.005.
            for (int counter = text.SVal.Length - 1; counter >= 0 && text.SVal[counter] == '%'; counter--)
            {
                percentage++;
            }
            // Every percent sign is removed and the decimal separator becomes '.', which
            // decimal.TryParse then reads with the current culture. NUMBERVALUE("1.234,5", ",",
            // ".") becomes "1234.5" and gives 1234.5.
            text.SVal = text.SVal.Replace("%", string.Empty).Replace(decimalValue.ToString(), ".");
            if (decimal.TryParse(text.SVal, out result))
            {
                result /= Convert.ToDecimal(Math.Pow(100, percentage));
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = result };
            }
            else
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
        }
        #endregion
        #endregion

        #region Helper functions

        /// <summary>
        /// Returns the zero-based positions of range elements that satisfy the criterion, using the
        /// same criterion rules as COUNTIF; COUNTIFS, SUMIF and AVERAGEIF build on it.
        /// </summary>
        private static List<int> CountRange(EvaluationResult range, EvaluationResult criteria)
        {
            List<EvaluationResult> indexNumber = new List<EvaluationResult>();
            List<EvaluationResult> indexString = new List<EvaluationResult>();
            List<int> indexFinal = new List<int>();
            List<int> indexString2Int = new List<int>();

            if ((range.Type != EvalType.ARRAY) || (criteria.Type != EvalType.STRING && criteria.Type != EvalType.DECIMAL))
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            List<EvaluationResult> numdm = FilterByType(range.ArrayVal, EvalType.DECIMAL);
            List<EvaluationResult> strings = FilterByType(range.ArrayVal, EvalType.STRING);
            if (criteria.Type == EvalType.DECIMAL)
            {
                indexNumber = numdm.Where(v => v.DVal == criteria.DVal).ToList();
                // Positions are recovered with List.Contains, which compares through
                // EvaluationResult's Equals.
                indexFinal = range.ArrayVal.Select((v, i) => new Tuple<int, EvaluationResult>(i, v)).Where(p => indexNumber.Contains(p.Item2)).Select(p => p.Item1).ToList();
            }
            else if (criteria.Type == EvalType.STRING)
            {
                string changedString = criteria.SVal.Replace("=", string.Empty).Replace(">", string.Empty).Replace("<", string.Empty);
                decimal parsedCriteria;
                // A numeric criterion compares against the parsed value; "<>" again also collects
                // strings that differ from the criterion text.
                if (decimal.TryParse(changedString, out parsedCriteria) && criteria.SVal.Length > 0)
                {
                    if ((criteria.SVal[0] == '=' && criteria.SVal.Substring(1) == changedString) || criteria.SVal == changedString)
                    {
                        indexNumber = numdm.Where(v => v.DVal == parsedCriteria).ToList();
                    }
                    else if (criteria.SVal[0] == '<')
                    {
                        if (criteria.SVal.Length > 1 && criteria.SVal[1] == '>' && criteria.SVal.Remove(0, 2) == changedString)
                        {
                            indexNumber = numdm.Where(v => v.DVal != parsedCriteria).ToList();
                            indexString = strings.Where(v => v.SVal != changedString).ToList();
                        }
                        else if (criteria.SVal.Length > 1 && criteria.SVal[1] == '=' && criteria.SVal.Remove(0, 2) == changedString)
                        {
                            indexNumber = numdm.Where(v => v.DVal <= parsedCriteria).ToList();
                        }
                        else if (criteria.SVal.Substring(1) == changedString)
                        {
                            indexNumber = numdm.Where(v => v.DVal < parsedCriteria).ToList();
                        }
                    }
                    else if (criteria.SVal[0] == '>')
                    {
                        if (criteria.SVal.Length > 1 && criteria.SVal[1] == '=' && criteria.SVal.Remove(0, 2) == changedString)
                        {
                            indexNumber = numdm.Where(v => v.DVal >= parsedCriteria).ToList();
                        }
                        else if (criteria.SVal.Length > 1 && criteria.SVal.Substring(1) == changedString)
                        {
                            indexNumber = numdm.Where(v => v.DVal > parsedCriteria).ToList();
                        }
                    }
                    // If nothing matched, the position list stays empty.
                    if (indexNumber.Count() != 0 || indexString.Count() != 0)
                    {
                        indexFinal = range.ArrayVal.Select((v, i) => new Tuple<int, EvaluationResult>(i, v)).Where(p => indexNumber.Contains(p.Item2)).Select(p => p.Item1).ToList();
                        indexString2Int = range.ArrayVal.Select((v, i) => new Tuple<int, EvaluationResult>(i, v)).Where(p => indexString.Contains(p.Item2)).Select(p => p.Item1).ToList();
                        // Number positions come first and string positions after them, so the list
                        // is not always in ascending order; SUMIF's TakeWhile depends on this
                        // order.
                        indexFinal.AddRange(indexString2Int);
                    }
                }
                else
                {
                    // Wildcard criteria use the same regular expression conversion as COUNTIF and
                    // match strings only, ignoring case.
                    var regularExpression = criteria.SVal.Replace("?", ".").Replace("~.", "\\?").Replace("*", ".*").Replace("~.*", "\\*").Replace("~\\?", "~.").Replace("~\\*", "~.*");
                    regularExpression = regularExpression.Insert(0, "^").Insert(regularExpression.Length + 1, "$");
                    indexString = strings.Where(v => Regex.IsMatch(v.SVal, regularExpression, RegexOptions.IgnoreCase)).ToList();
                    indexFinal = range.ArrayVal.Select((v, i) => new Tuple<int, EvaluationResult>(i, v)).Where(p => indexString.Contains(p.Item2)).Select(p => p.Item1).ToList();
                }
            }

            return indexFinal;
        }

        private static List<EvaluationResult> FilterByType(IEnumerable<EvaluationResult> args, EvalType type)
        {
            return args.Where(a => a.Type == type).ToList();
        }

        private static bool IsLeyear(EvaluationResult date1, EvaluationResult date2)
        {
            // True when the span from date1 to date2 is at most one year: the same calendar year,
            // or the next year with the end's month and day not after the start's. 1 Mar 2020 to 1
            // Mar 2021 is true, and to 2 Mar 2021 it is false. Non-date arguments give false.
            // YearFracBasis1 uses it to choose its divisor.
            if ((date1.Type == EvalType.DATE || date1.Type == EvalType.DATETIME) && (date2.Type == EvalType.DATE || date2.Type == EvalType.DATETIME))
            {
                if ((date1.DateVal.Year) == (date2.DateVal.Year))
                {
                    return true;
                }
                else if ((date1.DateVal.Year) + 1 == (date2.DateVal.Year))
                {
                    if (date1.DateVal.Month > date2.DateVal.Month || (date1.DateVal.Month == date2.DateVal.Month && date1.DateVal.Day >= date2.DateVal.Day))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private static EvaluationResult YearFracBasis0(EvaluationResult startDate, EvaluationResult endDate)
        {
            if (startDate.Type == EvalType.DATE || startDate.Type == EvalType.DATETIME)
            {
                if (endDate.Type == EvalType.DATE || endDate.Type == EvalType.DATETIME)
                {
                    // Reversed dates are swapped inside the argument objects.
                    if (startDate.DateVal > endDate.DateVal)
                    {
                        DateTime tempDate = startDate.DateVal;
                        startDate.DateVal = endDate.DateVal;
                        endDate.DateVal = tempDate;
                    }
                    // Equal dates are 0 years apart.
                    if (startDate.DateVal == endDate.DateVal)
                    {
                        return new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                    }
                    int startDay = startDate.DateVal.Day;
                    int endDay = endDate.DateVal.Day;
                    int startMonth = startDate.DateVal.Month;
                    int endMonth = endDate.DateVal.Month;
                    int startYear = startDate.DateVal.Year;
                    int endYear = endDate.DateVal.Year;
                    // Day adjustments for the 30/360 count. Only the first matching case applies,
                    // so the February rules are reached only when neither day is 31 and the pair
                    // is not 30 and 31.
                    if (startDay == 31 && endDay == 31)
                    {
                        startDay = 30;
                        endDay = 30;
                    }
                    else if (startDay == 31)
                    {
                        startDay = 30;
                    }
                    else if (startDay == 30 && endDay == 31)
                    {
                        endDay = 30;
                    }
                    else if (startMonth == 2 && endMonth == 2
                             && ((DateTime.IsLeapYear(startYear) && startDay == 29) || (DateTime.IsLeapYear(startYear) == false && startDay == 28))
                             && ((DateTime.IsLeapYear(endYear) && endDay == 29) || (DateTime.IsLeapYear(endYear) == false && endDay == 28)))
                    {
                        // When both dates fall on the last day of February, both move to day 30.
                        startDay = 30;
                        endDay = 30;
                    }
                    else if (startMonth == 2)
                    {
                        // A start on the last day of February moves to day 30 while the end stays
                        // as it is.
                        if ((DateTime.IsLeapYear(startYear) && startDay == 29) || (DateTime.IsLeapYear(startYear) == false && startDay == 28))
                        {
                            startDay = 30;
                        }
                    }
                    // Each date becomes year * 360 + month * 30 + day and the difference is
                    // divided by 360. 15 Jan 2021 to 15 Jul 2021 is 180 / 360 = 0.5, and 28 Feb
                    // 2021 to 31 Mar 2021 is (90 + 31) - (60 + 30) = 31 days, so 31 / 360.
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = ((endYear * 360) + (endMonth * 30) + endDay - ((startYear * 360) + (startMonth * 30) + startDay)) / 360m };
                }
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        private static EvaluationResult YearFracBasis1(EvaluationResult startDate, EvaluationResult endDate)
        {
            if (startDate.Type == EvalType.DATE || startDate.Type == EvalType.DATETIME)
            {
                if (endDate.Type == EvalType.DATE || endDate.Type == EvalType.DATETIME)
                {
                    if (startDate.DateVal > endDate.DateVal)
                    {
                        DateTime tempDate = startDate.DateVal;
                        startDate.DateVal = endDate.DateVal;
                        endDate.DateVal = tempDate;
                    }
                    if (startDate.DateVal == endDate.DateVal)
                    {
                        return new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                    }
                    int startDay = startDate.DateVal.Day;
                    int endDay = endDate.DateVal.Day;
                    int startMonth = startDate.DateVal.Month;
                    int endMonth = endDate.DateVal.Month;
                    int startYear = startDate.DateVal.Year;
                    int endYear = endDate.DateVal.Year;
                    // Spans of up to one year divide the actual days by 365 or 366.
                    if (IsLeyear(startDate, endDate))
                    {
                        double dayDiff;
                        int daysPerYear = 0;
                        // 366 when both dates are in the same leap year, when the start is in a
                        // leap year in January or in February up to the 29th, or when the end is
                        // 29 February.
                        if (startYear == endYear && DateTime.IsLeapYear(startYear))
                        {
                            daysPerYear = 366;
                        }
                        else if ((DateTime.IsLeapYear(startYear) && (startMonth == 1 || (startMonth == 2 && startDay <= 29)))
                                || (endMonth == 2 && endDay == 29))
                        {
                            daysPerYear = 366;
                        }
                        else
                        {
                            daysPerYear = 365;
                        }
                        // Start minus end is negative, hence Math.Abs below: 1 Jan 2021 to 2 Jul
                        // 2021 is 182 days, and 182 / 365 is about 0.4986.
                        TimeSpan dayDiff2 = startDate.DateVal - endDate.DateVal;
                        dayDiff = dayDiff2.TotalDays;
                        dayDiff /= daysPerYear;
                        return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(Math.Abs(dayDiff)) };
                    }
                    else
                    {
                        // Longer spans divide the actual days by the average length of the
                        // calendar years they touch. 1 Jun 2019 to 1 Jun 2021 touches 2019 to
                        // 2021, which is 1096 days over 3 years, about 365.33, so 731 / 365.33 is
                        // about 2.0009.
                        int yearCount = endYear - startYear + 1;
                        TimeSpan diffYear = new DateTime(endYear + 1, 1, 1) - new DateTime(startYear, 1, 1);
                        double yearDays = diffYear.TotalDays;
                        double parts = yearDays / yearCount;
                        TimeSpan dayDiff = startDate.DateVal - endDate.DateVal;
                        double absDayDiff = Math.Abs(dayDiff.TotalDays);
                        absDayDiff /= parts;
                        return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(absDayDiff) };
                    }
                }
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        private static EvaluationResult YearFracBasis2(EvaluationResult startDate, EvaluationResult endDate)
        {
            if (startDate.Type == EvalType.DATE || startDate.Type == EvalType.DATETIME)
            {
                if (endDate.Type == EvalType.DATE || endDate.Type == EvalType.DATETIME)
                {
                    if (startDate.DateVal > endDate.DateVal)
                    {
                        DateTime tempDate = startDate.DateVal;
                        startDate.DateVal = endDate.DateVal;
                        endDate.DateVal = tempDate;
                    }
                    if (startDate.DateVal == endDate.DateVal)
                    {
                        return new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                    }
                    // Actual days divided by 360, so 182 days gives about 0.5056.
                    double result = Math.Abs(((startDate.DateVal - endDate.DateVal).TotalDays) / 360.0);
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(result) };
                }
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        private static EvaluationResult YearFracBasis3(EvaluationResult startDate, EvaluationResult endDate)
        {
            // Both values must be tagged DATE; DATETIME arguments are rejected here, unlike in the
            // other bases.
            if (startDate.Type == EvalType.DATE && endDate.Type == EvalType.DATE)
            {
                if (startDate.DateVal > endDate.DateVal)
                {
                    DateTime tempDate = startDate.DateVal;
                    startDate.DateVal = endDate.DateVal;
                    endDate.DateVal = tempDate;
                }
                if (startDate.DateVal == endDate.DateVal)
                {
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                }
                // Actual days divided by 365.
                double result = Math.Abs(((startDate.DateVal - endDate.DateVal).TotalDays) / 365.0);
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = Convert.ToDecimal(result) };
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        private static EvaluationResult YearFracBasis4(EvaluationResult startDate, EvaluationResult endDate)
        {
            if (startDate.Type == EvalType.DATE || startDate.Type == EvalType.DATETIME)
            {
                if (endDate.Type == EvalType.DATE || endDate.Type == EvalType.DATETIME)
                {
                    if (startDate.DateVal > endDate.DateVal)
                    {
                        DateTime tempDate = startDate.DateVal;
                        startDate.DateVal = endDate.DateVal;
                        endDate.DateVal = tempDate;
                    }
                    if (startDate.DateVal == endDate.DateVal)
                    {
                        return new EvaluationResult { Type = EvalType.DECIMAL, DVal = 0 };
                    }
                    int startDay = startDate.DateVal.Day;
                    int endDay = endDate.DateVal.Day;
                    int startMonth = startDate.DateVal.Month;
                    int endMonth = endDate.DateVal.Month;
                    int startYear = startDate.DateVal.Year;
                    int endYear = endDate.DateVal.Year;
                    // Day 31 becomes 30 at either end, with no February rule: 31 Jan 2021 to 31
                    // Mar 2021 is (90 + 30) - (30 + 30) = 60, so 60 / 360.
                    if (startDay == 31)
                    {
                        startDay = 30;
                    }
                    if (endDay == 31)
                    {
                        endDay = 30;
                    }
                    return new EvaluationResult { Type = EvalType.DECIMAL, DVal = ((endYear * 360) + (endMonth * 30) + endDay - ((startYear * 360) + (startMonth * 30) + startDay)) / 360m };
                }
            }
            throw FormulaException.NewInvalidParameterValueException();
        }

        private EvaluationResult WrapCompareEvalResult(EvaluationResult left, EvaluationResult right, int op)
        {
            // Packs the comparison into a BOOL result for GT through NEQ.
            return new EvaluationResult { Type = EvalType.BOOL, BVal = CompareEvalResult(left, right, op) };
        }

        private EvaluationResult AssignDefault(EvaluationResult result)
        {
            // A null optional argument becomes a fresh EvaluationResult; callers then test its
            // Type for UNDEFINED to decide whether the argument was given.
            return result ?? new EvaluationResult();
        }

        private List<EvaluationResult> FilterExcludeType(IEnumerable<EvaluationResult> args, EvalType type)
        {
            // Returns a new list without the items of the given type.
            return args.Where(a => a.Type != type).ToList();
        }

        private string ArrayToString(IEnumerable<EvaluationResult> arrayVal)
        {
            string arrayString = arrayVal.Aggregate(string.Empty, (current, value) => current + value.ToString() + ",");
            arrayString = arrayString.TrimEnd(',');
            return arrayString;
        }

        private List<EvaluationResult> FlattenArray(EvaluationResult[] args)
        {
            List<EvaluationResult> eumList = new List<EvaluationResult>();
            // Depth-first and order-preserving, so [1, [2, [3]], 4] becomes 1, 2, 3, 4. Empty
            // arrays add nothing, and non-array items, blanks included, are kept.
            foreach (var arg in args)
            {
                if (arg.Type == EvalType.ARRAY)
                {
                    List<EvaluationResult> tempEumList = FlattenArray(arg.ArrayVal.ToArray());
                    eumList.AddRange(tempEumList);
                }
                else
                {
                    eumList.Add(arg);
                }
            }
            return eumList;
        }

        private int CalculateCompleteYearDiff(EvaluationResult startDate, EvaluationResult endDate)
        {
            // Whole years between the dates, one fewer when the end's month and day come before
            // the start's. From 10 May 2019, the result is 1 to 9 May 2021, 2 to 1 Jun 2021 and 2
            // to 10 May 2021. DATEDIF has already made sure the start is not after the end.
            int yearDiff = endDate.DateVal.Year - startDate.DateVal.Year;
            int monthDiff = endDate.DateVal.Month - startDate.DateVal.Month;
            int dayDiff = endDate.DateVal.Day - startDate.DateVal.Day;

            if (monthDiff > 0)
            {
                return yearDiff;
            }
            if (monthDiff < 0)
            {
                return yearDiff - 1;
            }
            if (dayDiff < 0)
            {
                return yearDiff - 1;
            }
            return yearDiff;
        }
        #endregion
    }
}
