/*
 * Turns an arithmetic expression string into a flat list of typed parts: numbers, %(...) tokens,
 * the four operators, parentheses and SUM/AVERAGE calls. Malformed input is rejected with
 * exceptions. Parse scans left to right and picks an Extract method by the text at the cursor.
 * Each Extract method returns a part plus the index where scanning resumes, and CheckExpressions
 * tests each new part against the one before it. Function calls are split into arguments by
 * ExtractArguments, and each argument goes through Parse again, so nested calls recurse. Validate
 * only parses, while Evaluate renders the parts with ArithmeticExpressionPart.ConvertPartsToString
 * and computes the result with DataTable.Compute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Obnevio.Workflow.Activities.Arithmetic
{
    /// <summary>
    /// This class takes in a string of an expression to parse and turns it into a List of ArithmeticExpressionParts
    /// and performs instantiation of ArithmeticExpressionPart.
    /// </summary>
    internal class ArithmeticExpressionParser
    {
        /// <summary>
        /// Given an input string this breaks down each piece into a part of "building blocks" to represent the arithmetic expression.
        /// Expression Breakdown Example for the string "1 * SUM(2, %(SubProcess1), AVERAGE(%(Task1.D1R1.<ALL>), %(Task2.D1R1.<ALL>))   2.3"
        /// 
        /// ArithmeticExpressionParts
        /// 1
        /// * (Operand)
        /// SUM
        /// ArguementPart(2)
        /// arugmentPart(%(SubProcess1))
        /// ArgumentPart
        ///     AVERAGE
        ///     ArgumentPart
        ///     (%(Task1.D1R1.<ALL>))
        ///     ArgumentPart
        ///     (%(Task2.D1R1.<ALL>))
        /// (2.3)
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static ArithmeticExpressionParts Parse(string expression)
        {
            ArithmeticExpressionParts parts = new ArithmeticExpressionParts();
            expression = expression.Trim(); // Start parsing at a non-whitespace character.

            int length = expression.Length;
            int endIndex = -1;
            int index = 0;
            while (index < length)
            {
                if (expression[index] == ' ')
                {
                    // continue
                    index++;
                    continue;
                }

                ArithmeticExpressionPart part = null;
                // This is the raw preceding character, spaces included, so a sign counts as part
                // of a number only when it directly touches an 'E'.
                char? previousCharacter = index != 0 ? expression[index - 1] : (char?)null;

                // The order of tests matters. Tokens come first so the '(' in "%(" is not read as
                // a parenthesis, and functions come before values so "SUM" is not handed to the
                // number parser. Anything that matches nothing else falls through to the value
                // branch.
                if (IsTokenStart(expression, index, length))
                {
                    part = ExtractTokenPart(expression, index, out endIndex);

                    // ExtractTokenPart returns null when TokenParser finds no token in the
                    // remaining text.
                    if (part == null)
                    {
                        throw new Exception(ActivityWarnings.Validation_Arithmetic_IncompleteToken);
                    }
                }
                else if (IsFunctionStart(expression, index, length))
                {
                    // IsFunctionStart has already made sure a '(' follows the name, possibly after
                    // spaces. It throws instead of returning false when one does not.
                    part = ExtractFunctionPart(expression, index, out endIndex);
                }
                else if (IsOperand(expression[index], previousCharacter))
                {
                    part = ExtractOperandPart(expression, index, out endIndex);
                }
                else if (IsParenthesis(expression[index]))
                {
                    part = ExtractParenthesisPart(expression, index, out endIndex);
                }
                else
                {
                    // Reads up to the next space, parenthesis or operator and throws the NaN
                    // warning if that text is not a number, so an unknown word such as "abc" fails
                    // here.
                    part = ExtractValuePart(expression, index, out endIndex);

                    if (part == null)
                    {
                        ++index;
                    }
                }

                // The first part has no predecessor to check against. Every later part is checked
                // against the last one added.
                if (parts.Count > 0)
                {
                    ExpressionType type = parts[parts.Count - 1].ExpressionType;
                    CheckExpressions(type, part.ExpressionType);                    
                }

                parts.Add(part);

                // Each Extract method reports the position after its part, which for operators and
                // parentheses also skips trailing spaces. The loop jumps there, so progress
                // depends on that position being past index.
                if (endIndex > -1)
                {
                    index = endIndex;
                }
            }

            // A leading or trailing operator is rejected, so unary signs are not supported. In
            // "-5" the '-' has no previous character, becomes Subtract and is the first part, so
            // this throws. "3 * -2" fails earlier in CheckExpressions as two operators in a row.
            if (parts.Count > 0)
            {
                if (IsOperand(parts[0].ExpressionType) ||
                    IsOperand(parts[parts.Count - 1].ExpressionType))
                {
                    throw new Exception(ActivityWarnings.Validation_Arithmetic_InvalidOperatorPlacement);
                }
            }
            return parts;
        }

        /// <summary>
        /// Any pair that involves a parenthesis passes the first rule. Parse itself never checks
        /// that top-level parentheses balance; a mismatch only shows when DataTable.Compute
        /// evaluates the string in Evaluate.
        /// </summary>
        private static void CheckExpressions(ExpressionType lastExpressionType, ExpressionType currentExpressionType)
        {
            // Prevents two values or values and functions next to each other without an operator
            if (!IsOperand(lastExpressionType) && !IsOperand(currentExpressionType) &&
                !IsParenthesis(lastExpressionType) && !IsParenthesis(currentExpressionType))
            {
                throw new Exception(ActivityWarnings.Validation_Arithmetic_InvalidSeparator);
            }

            // Prevents two operands next to each other ex. "1 * + 3"
            if (IsOperand(lastExpressionType) && IsOperand(currentExpressionType))
            {
                throw new Exception(ActivityWarnings.Validation_Arithmetic_OperatorPlacement);
            }

            // Prevents two functions next to each other ex. "SUM(..)AVERAGE(..)"
            if (IsFunction(lastExpressionType) && IsFunction(currentExpressionType))
            {
                throw new Exception(ActivityWarnings.Validation_Arithmetic_FunctionPlacement);
            }

            // Prevents like expression types from occuring without parenthesis in-between such as two values or two functions
            if (lastExpressionType == currentExpressionType && !IsParenthesis(lastExpressionType))
            {
                throw new Exception(ActivityWarnings.Validation_Arithmetic_ExpressionPlacement);
            }
        }

        /// <summary>
        /// Collects characters from index until a space, a parenthesis or an operator. In "1E-5*2"
        /// the '-' follows 'E', so the value is "1E-5" and the end index is 4, at the '*'. The
        /// comparison with 'E' is case-sensitive, so "1e-5" splits into "1e", '-' and "5", and "1e"
        /// then fails to parse.
        /// </summary>
        private static ArithmeticExpressionPart ExtractValuePart(string expression, int index, out int valueEndIndex)
        {
            ArithmeticExpressionPart part = new ArithmeticExpressionPart();
            StringBuilder valueExpression = new StringBuilder();

            while (index < expression.Length)
            {
                char character = expression[index];
                char? previousCharacter = index != 0 ? expression[index - 1] : (char?)null;
                if (character == ' ' || IsParenthesis(character) || IsOperand(character, previousCharacter))
                {
                    break;
                }

                valueExpression.Append(expression[index++]);
            }
            valueEndIndex = index;

            string sValueExpression = valueExpression.ToString();
            double dValue = 0;
            // The text is parsed under the current culture only as a check. The part keeps the
            // original text, not dValue.
            if (!double.TryParse(sValueExpression, out dValue))
            {
                throw new Exception(string.Format(ActivityWarnings.Validation_Arithmetic_NaN, sValueExpression));
            }
            
            part.ExpressionType = ExpressionType.Value;
            part.Value = sValueExpression; // Keep for backwards compatibility.

            return part;
        }

        /// <summary>
        /// Parses a SUM or AVERAGE call into one part whose SubParts are Argument parts, one per
        /// comma- or semicolon-separated argument. Each Argument holds the recursively parsed parts
        /// of that argument. The out index points one past the closing ')'.
        /// </summary>
        private static ArithmeticExpressionPart ExtractFunctionPart(string expression, int index, out int functionEndIndex)
        {
            // Initial end index to return if something fails
            functionEndIndex = index;

            ArithmeticExpressionPart functionPart = new ArithmeticExpressionPart();

            // The comparison ignores case, so "sum(...)" and "Average(...)" are accepted. SUM is
            // tried first.
            if (string.Compare(expression, index, "SUM", 0, "SUM".Length, true) == 0)
            {
                functionPart.ExpressionType = ExpressionType.Sum;
            }
            else if (string.Compare(expression, index, "AVERAGE", 0, "AVERAGE".Length, true) == 0)
            {
                functionPart.ExpressionType = ExpressionType.Average;
            }
            else
            {
                throw new Exception(ActivityWarnings.Validation_Arithmetic_InvalidFunctionName);
            }

            int functionNameLength = functionPart.ExpressionType == ExpressionType.Sum ? "SUM".Length : "AVERAGE".Length;
            int endIndex = index + functionNameLength;

            // Find the stuff between the parenthesis
            int leftParenthCount = 0;
            int rightParenthCount = 0;

            // start index (first char after first left parenth)
            int funcStartIndex = 0;

            // Counts parentheses until the first '(' is matched. Tokens are skipped whole through
            // ExtractTokenPart, so parentheses inside "%(...)" do not disturb the count.
            while (endIndex < expression.Length)
            {
                char c = expression[endIndex++];

                int currentIndex = endIndex - 1;
                if (c == ArithmeticExpressionPart.LeftParenthesis)
                {
                    if (funcStartIndex == 0)
                    {
                        // endIndex is at least index + 4 at this point, so 0 can safely mean that
                        // the first '(' has not been seen yet.
                        funcStartIndex = endIndex;
                    }
                    ++leftParenthCount;
                }
                else if (c == ArithmeticExpressionPart.RightParenthesis)
                {
                    ++rightParenthCount;
                }
                else if (IsTokenStart(expression, currentIndex, expression.Length))
                {
                    // Get past any tokens that may contain parenthesis.
                    ArithmeticExpressionPart tokenPart = ExtractTokenPart(expression, currentIndex, out endIndex);
                    continue; // do not check for delimiter
                }

                // Stops as soon as the outermost parenthesis closes, leaving endIndex one past
                // that ')'.
                if (leftParenthCount > 0 && leftParenthCount == rightParenthCount)
                {
                    break;
                }
            }

            // If the endIndex is somehow more than the expression length, or the parenthesis counts differ, throw an error. This occurs when there is an incomplete parenth pair
            if (endIndex > expression.Length || leftParenthCount != rightParenthCount)
            {
                throw new Exception(ActivityWarnings.Validation_Arithmetic_InvalidFunction);
            }

            // Takes the text between the outer parentheses. For "SUM(1, 2)" at index 0,
            // funcStartIndex is 4 and endIndex is 9, so Substring(4, 4) gives "1, 2".
            string functionSubExpression = expression.Substring(funcStartIndex, endIndex - funcStartIndex - 1);
            string[] expressionSubParts = ExtractArguments(functionSubExpression);

            if (expressionSubParts.Length == 0)
            {
                throw new Exception(ActivityWarnings.Validation_Arithmetic_InvalidDelimiter);
            }

            foreach (string expressionToParse in expressionSubParts)
            {
                // Each argument is a full sub-expression, so "SUM(1+2, 3)" yields two Argument
                // parts, the first holding Value, Add, Value.
                List<ArithmeticExpressionPart> parsedPart = ArithmeticExpressionParser.Parse(expressionToParse);
                if (parsedPart != null)
                {
                    ArithmeticExpressionPart part = new ArithmeticExpressionPart();
                    part.ExpressionType = ExpressionType.Argument;
                    part.SubParts.AddRange(parsedPart);
                    functionPart.SubParts.Add(part);
                }
            }

            // Now there is a case where this list could contain ONLY an invalid expression, such as "SUM()", meaning there is no argument.
            // Case for 1 argument, since case of 0 arguments is already covered.
            // Have to throw another exception for this case, since we require at least 1 argument.
            if (functionPart.SubParts.Count == 1)
            {
                ArithmeticExpressionPart firstElement = functionPart.SubParts[0];

                // Found two cases where this will cause an exception:
                // One: (Exception) SUM()
                // Two: (Exception) SUM(%(Task2.D1R1.<ALL>))
                // The difference here is that SUM(%(Task2.D1R1.<ALL>)) SHOULD be accepted because it can be a value if the token is resolved properly.
                // So, if the function has 1 argument and that argument is not a token-based value, THEN throw another exception.
                if (firstElement.SubParts.Count == 1 && firstElement.SubParts[0].ExpressionType != ExpressionType.TokenValue)
                {
                    throw new Exception(ActivityWarnings.Arithmetic_MoreOperandsNeeded);
                }
            }

            // Trailing spaces after the ')' are not skipped here; the Parse loop skips them on its
            // next pass.
            functionEndIndex = endIndex;
            return functionPart;
        }

        /// <summary>
        /// Breaks apart the stuff between the parenthesis of a function.
        /// Does not split token delimiters up.
        /// </summary>
        /// <param name="argumentString">The insides of the function's parenthesis. I.E. FUNC ( THIS ARGUMENT STRING GETS SPLIT BY COMMAS ).</param>
        /// <returns>The list of delimited arguments.</returns>
        private static string[] ExtractArguments(string argumentString)
        {
            // Splits function-argument text at ',' or ';' only at parenthesis depth 0, trimming
            // each piece. "2, AVERAGE(3;4)" gives "2" and "AVERAGE(3;4)", because the ';' sits at
            // depth 1. An empty piece, as in ",1" or "1,,2", throws the null-operand warning. An
            // empty input returns an empty array, which ExtractFunctionPart turns into an
            // exception.
            List<string> arguments = new List<string>();
            int parenCount = 0;
            StringBuilder argBuilder = new StringBuilder();
            for (int index = 0; index < argumentString.Length; ++index)
            {
                char c = argumentString[index];
                bool addArgAndReset = false;
                if (IsTokenStart(argumentString, index, argumentString.Length - index))
                {
                    int nextIndex;
                    ArithmeticExpressionPart tokenPart = ExtractTokenPart(argumentString, index, out nextIndex);
                    if (tokenPart == null)
                    {
                        throw new Exception(string.Format(ActivityWarnings.Arithmetic_InvalidOperand, argumentString));
                    }
                    // The argument gets the token's DelimitedFullTokenName rather than its raw
                    // text. Setting index to nextIndex - 1 lets the loop's ++index land just after
                    // the token.
                    argBuilder.Append(tokenPart.Value);
                    index = nextIndex - 1;
                    if (nextIndex >= argumentString.Length)
                    {
                        addArgAndReset = true;
                    }
                }
                else
                {
                    if (c == ArithmeticExpressionPart.LeftParenthesis)
                    {
                        ++parenCount;
                    }
                    else if (c == ArithmeticExpressionPart.RightParenthesis)
                    {
                        --parenCount;
                    }

                    // Both delimiter characters count, so ',' and ';' can be mixed. A delimiter
                    // inside a nested call's parentheses stays part of the argument.
                    if ((c == ArithmeticExpressionPart.FunctionArgumentDelimiter[0] || c == ArithmeticExpressionPart.FunctionArgumentDelimiter[1]) && parenCount == 0)
                    {
                        addArgAndReset = true;
                    }
                    else
                    {
                        argBuilder.Append(c);

                        // The last character ends the final argument, since no delimiter follows
                        // it to trigger the flush below.
                        if (index == argumentString.Length - 1)
                        {
                            string argument = argBuilder.ToString().Trim();
                            if (argument.Length > 0)
                            {
                                arguments.Add(argument);
                            }
                            else
                            {
                                throw new Exception(ActivityWarnings.Arithmetic_NullOperand);
                            }
                        }
                    }
                }
                
                if (addArgAndReset)
                {
                    string argument = argBuilder.ToString().Trim();
                    if (argument.Length > 0)
                    {
                        arguments.Add(argument);
                    }
                    else
                    {
                        throw new Exception(ActivityWarnings.Arithmetic_NullOperand);
                    }
                    argBuilder.Clear();
                }
            }

            return arguments.ToArray();
        }

        /// <summary>
        /// Parse only calls this after IsOperand has returned true, so exactly one case matches.
        /// The returned index skips the spaces after the operator.
        /// </summary>
        private static ArithmeticExpressionPart ExtractOperandPart(string expression, int index, out int operandEndIndex)
        {
            ArithmeticExpressionPart part = new ArithmeticExpressionPart();
            switch (expression[index])
            {
                case ArithmeticExpressionPart.AddOperator:
                    part.ExpressionType = ExpressionType.Add;
                    break;
                case ArithmeticExpressionPart.SubtractOperator:
                    part.ExpressionType = ExpressionType.Subtract;
                    break;
                case ArithmeticExpressionPart.MultiplyOperator:
                    part.ExpressionType = ExpressionType.Multiply;
                    break;
                case ArithmeticExpressionPart.DivisionOperator:
                    part.ExpressionType = ExpressionType.Divide;
                    break;
            }

            // Trim off the whitespace after
            int newIndex = index + 1;
            for (; newIndex < expression.Length; ++newIndex)
            {
                if (expression[newIndex] != ' ')
                    {
                        break;
                    }
            }
            operandEndIndex = newIndex;

            return part;
        }

        /// <summary>
        /// Passes the rest of the string from index to TokenParser and keeps only the first match.
        /// Returns null with endIndex -1 when nothing matches, and each caller handles that in its
        /// own way.
        /// </summary>
        private static ArithmeticExpressionPart ExtractTokenPart(string expression, int index, out int endIndex)
        {
            string tokenStringToParse = expression.Substring(index);
            endIndex = -1;

            System.Collections.Generic.List<Obnevio.TokenParserMatch> matches = Obnevio.TokenParser.RetrieveTokens(tokenStringToParse);
            if (matches.Count > 0)
            {
                Obnevio.TokenParserMatch match = matches[0];
                ArithmeticExpressionPart tokenPart = new ArithmeticExpressionPart();
                
                // Any arithmetic token is treated as a value
                tokenPart.ExpressionType = ExpressionType.TokenValue;

                // What we need to delimit here is the full token name
                tokenPart.Value = match.DelimitedFullTokenName;
                // match.EndIndex is relative to the substring that starts at index, so index is
                // added back. The +1 moves one past what is taken as the token's last character.
                endIndex = index + match.EndIndex + 1;
                return tokenPart;
            }
            return null; // no tokens found
        }

        /// <summary>
        /// The index it returns skips spaces after the parenthesis, in the same way as for
        /// operators.
        /// </summary>
        private static ArithmeticExpressionPart ExtractParenthesisPart(string expression, int index, out int endIndex)
        {
            ArithmeticExpressionPart part = new ArithmeticExpressionPart();
            switch (expression[index])
            {
                case ArithmeticExpressionPart.LeftParenthesis:
                    part.ExpressionType = ExpressionType.LeftParenthesis;
                    break;
                case ArithmeticExpressionPart.RightParenthesis:
                    part.ExpressionType = ExpressionType.RightParenthesis;
                    break;
            }

            // Exclude whitespace
            int newIndex = index + 1;
            while (newIndex < expression.Length && expression[newIndex] == ' ')
            {
                ++newIndex;
            }
            endIndex = newIndex;

            return part;
        }

        /// <summary>
        /// '+' and '-' count as operators unless the previous character is exactly 'E'. In "1E+3"
        /// the '+' stays in the number, while in "1E +3" the previous character is a space, so '+'
        /// becomes Add and "1E" fails to parse as a value.
        /// </summary>
        private static bool IsOperand(char character, char? previous)
        {
            bool operand = false;
            switch (character)
            {
                case ArithmeticExpressionPart.AddOperator: // '+'
                case ArithmeticExpressionPart.SubtractOperator: // '-'
                    // A sign right after the exponent marker belongs to the number. E.G. "1E-5"
                    operand = previous == null || previous != ArithmeticExpressionPart.ExponentOperator; // 'E'
                    break;
                case ArithmeticExpressionPart.MultiplyOperator: // '*'
                case ArithmeticExpressionPart.DivisionOperator: // '/'
                    operand = true;
                    break;
            }

            return operand;
        }

        /// <summary>
        /// These type tests drive the adjacency rules in CheckExpressions and the leading/trailing
        /// operator check in Parse.
        /// </summary>
        private static bool IsOperand(ExpressionType expressionType)
        {
            return expressionType == ExpressionType.Add ||
                expressionType == ExpressionType.Subtract ||
                expressionType == ExpressionType.Multiply ||
                expressionType == ExpressionType.Divide;
        }

        private static bool IsParenthesis(ExpressionType expressionType)
        {
            return expressionType == ExpressionType.LeftParenthesis ||
                expressionType == ExpressionType.RightParenthesis;
        }

        private static bool IsFunction(ExpressionType expressionType)
        {
            return expressionType == ExpressionType.Average ||
                expressionType == ExpressionType.Sum;
        }

        private static bool IsParenthesis(char character)
        {
            return (character == ArithmeticExpressionPart.LeftParenthesis || character == ArithmeticExpressionPart.RightParenthesis);
        }

        /// <summary>
        /// A case-insensitive SUM or AVERAGE match must be followed, after optional spaces, by '('.
        /// Otherwise this throws rather than returning false. So "SUMMARY" or a bare "SUM" at the
        /// end of the expression fails with the invalid-function warning instead of being read as a
        /// value.
        /// </summary>
        private static bool IsFunctionStart(string expression, int index, int length)
        {
            int stringLength = 0;
            if (string.Compare(expression, index, "SUM", 0, "SUM".Length, true) == 0)
            {
                stringLength = "SUM".Length;
            }
            else if (string.Compare(expression, index, "AVERAGE", 0, "AVERAGE".Length, true) == 0)
            {
                stringLength = "AVERAGE".Length;
            }

            // Valid function
            if (stringLength > 0)
            {
                // Function requires an argument.
                int newIndex = index + stringLength;
                while (newIndex < expression.Length)
                {
                    char character = expression[newIndex];
                    if (character == ArithmeticExpressionPart.LeftParenthesis)
                    {
                        return true;
                    }
                    else if (character == ' ')
                    {
                        ++newIndex;
                    }
                    else
                    {
                        throw new Exception(ActivityWarnings.Validation_Arithmetic_InvalidFunction);
                    }
                }

                if (newIndex == expression.Length)
                {
                    throw new Exception(ActivityWarnings.Validation_Arithmetic_InvalidFunction);
                }
            }

            return false;
        }

        /// <summary>
        /// Recognises "%(" at index. The length argument bounds how far the second character may
        /// lie.
        /// </summary>
        private static bool IsTokenStart(string expression, int index, int length)
        {
            if (index + 1 < length && expression[index] == '%' && expression[index + 1] == ArithmeticExpressionPart.LeftParenthesis)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Validation succeeds exactly when Parse returns without throwing.
        /// </summary>
        public static void Validate(string expression)
        {
            // Validation parses the expression, throwing on errors
            ArithmeticExpressionParser.Parse(expression);
        }

        /// <summary>
        /// Renders each top-level part in expanded form and concatenates the results. For
        /// "AVERAGE(2, 4) * 3" the AVERAGE part becomes "((2 + 4) / 2)" and the operator becomes "
        /// * ", giving "((2 + 4) / 2) * 3".
        /// </summary>
        public static string Evaluate(string expression, ITokenService tokenService, ArithmeticActivity activity)
        {
            string finalExpression = string.Empty;

            List<ArithmeticExpressionPart> parts = ArithmeticExpressionParser.Parse(expression);
            foreach (ArithmeticExpressionPart part in parts)
            {
                finalExpression += part.ConvertPartsToString(true, tokenService, activity);
            }

            // Numbers are rendered with the invariant culture so DataTable.Compute reads '.' as
            // the decimal point. For the example above this returns "9".
            return new System.Data.DataTable().Compute(finalExpression, null).ToString();
        }
    }
}
