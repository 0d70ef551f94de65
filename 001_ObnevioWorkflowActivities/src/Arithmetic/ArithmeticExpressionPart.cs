using Obnevio.Serialization;
using System;
using System.Globalization;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.Arithmetic
{
    /// <summary>
    /// A chunk of the full arithmetic expression.
    /// Each final ArithmeticExpressionPart is either an operand or value or function.
    /// ArithmeticExpressionParts can be chained together to create expressions that make up functions.
    /// </summary>
    internal class ArithmeticExpressionPart : ILfSerializable
    {
        #region Properties and Fields

        public const string XmlElementName = "ArithmeticPart";
        public const string XmlAttributeExpressionType = "ExpressionType";
        public const string XmlElementValue = "Value";

        public const char AddOperator = '+';
        public const char SubtractOperator = '-';
        public const char MultiplyOperator = '*';
        public const char ExponentOperator = 'E';
        public const char DivisionOperator = '/';
        public const char LeftParenthesis = '(';
        public const char RightParenthesis = ')';
        
        public static char[] FunctionArgumentDelimiter = { ',', ';' };

        /// <summary>
        /// Created on first read, so callers and XML reading can always append to SubParts without
        /// a null check.
        /// </summary>
        private ArithmeticExpressionParts subParts; // based on this type of expression, this could have more stuff in it
        /// <summary>
        /// Contains the expressions values . If noth this type of expression then has no value.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Type of expression
        /// </summary>
        public ExpressionType ExpressionType { get; set; }
        /// <summary>
        /// If this expression has children.
        /// </summary>
        public ArithmeticExpressionParts SubParts
        {
            get
            {
                if (subParts == null)
                {
                    subParts = new ArithmeticExpressionParts();
                }
                return subParts;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Custom to string implementation that gets the value of the expression
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Gives the unexpanded form, with function names and tokens left as written, which is
            // the form read back by the parser.
            return ConvertPartsToString(false);
        }

        /// <summary>
        /// Since tokens cannot be arithmetic operators we can't make sure if the expressions are correct within the SUM and AVERAGE functions par parsing through the expressions. This function takes care of that.
        /// </summary>
        /// <param name="expandFunctions">If true will evaluate the functions and tokenvalues, if false will just put them into a string that can be easily outputted to config or back into SDK executable.</param>
        /// <returns>Expression as a string based on supplied conditions.</returns>
        public string ConvertPartsToString(bool expandFunctions)
        {
            return ConvertPartsToString(expandFunctions, null, null);
        }
        /// <summary>
        /// With expandFunctions true the result is meant for DataTable.Compute: functions are
        /// rewritten as additions (and a division for AVERAGE), and numbers are written in
        /// invariant culture so the decimal separator is always '.'.
        /// </summary>
        public string ConvertPartsToString(bool expandFunctions, ITokenService tokenService, ArithmeticActivity activity)
        {
            string convertedPart = string.Empty;
            switch (this.ExpressionType)
            {
                case ExpressionType.Add:
                case ExpressionType.Subtract:
                case ExpressionType.Multiply:
                case ExpressionType.Divide:
                    convertedPart = ConvertOperatorToString(this.ExpressionType);
                    break;
                case ExpressionType.LeftParenthesis:
                    convertedPart = LeftParenthesis.ToString();
                    break;
                case ExpressionType.RightParenthesis:
                    convertedPart = RightParenthesis.ToString();
                    break;
                case ExpressionType.Sum:
                case ExpressionType.Average:
                    // functions
                    convertedPart = GetFunctionString(expandFunctions, tokenService, activity);
                    break;
                case ExpressionType.TokenValue:
                    // Without both a token service and an activity the token text is kept
                    // unresolved, as needed when writing back to configuration.
                    if (tokenService != null && activity != null)
                    {
                        string result = tokenService.ResolveTokens(activity, Value);
                        // A value that does not parse still yields "0" (dResult stays 0), so the
                        // expression stays computable and only a warning is recorded.
                        if (!ConvertToInvariantNumber(result, out convertedPart))
                        {
                            activity.TrackModuleWarning(Value, true);
                        }
                    }
                    else
                    {
                        convertedPart = Value;
                    }
                    break;
                case ExpressionType.Value:
                    // The parser already accepted Value with the current culture, so expanding
                    // rewrites it in invariant form; unexpanded output keeps the text as typed.
                    if (expandFunctions)
                    {
                        ConvertToInvariantNumber(Value, out convertedPart);
                    }
                    else
                    {
                        convertedPart = Value;
                    }
                    break;
                case ExpressionType.Argument:
                    int argCount = 0;
                    convertedPart = ConvertArgumentToString(this, expandFunctions, tokenService, activity, out argCount);
                    break;
            }

            return convertedPart;
        }

        private bool ConvertToInvariantNumber(string input, out string result)
        {
            double dResult = 0;
            // Parses with the current culture; on failure result becomes "0" and false is
            // returned.
            bool success = double.TryParse(input, out dResult);
            result = dResult.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            return success;
        }

        private string ConvertOperatorToString(ExpressionType expressionType)
        {
            char sOperator = ' ';
            switch (expressionType)
            {
                case ExpressionType.Add:
                    sOperator = AddOperator;
                    break;
                case ExpressionType.Divide:
                    sOperator = DivisionOperator;
                    break;
                case ExpressionType.Multiply:
                    sOperator = MultiplyOperator;
                    break;
                case ExpressionType.Subtract:
                    sOperator = SubtractOperator;
                    break;
            }

            // Operators are padded with spaces, e.g. Add becomes " + ", so adjacent parts never
            // run together.
            return string.Format((" {0} "), sOperator.ToString());
        }

        private string GetFunctionString(bool expandFunctions, ITokenService tokenService, ArithmeticActivity activity)
        {
            System.Text.StringBuilder resultString = new System.Text.StringBuilder();

            bool isAverage = this.ExpressionType == ExpressionType.Average;
            bool isSum = this.ExpressionType == ExpressionType.Sum;

            // Names are written only when not expanding; expanded SUM is just a bracketed sum,
            // e.g. SUM(1, 2) becomes "(1 + 2)".
            if (isAverage && !expandFunctions)
            {
                resultString.Append("AVERAGE");
            }
            else if (isSum && !expandFunctions)
            {
                resultString.Append("SUM");
            }
            else if (!isAverage && !isSum)
            {
                // Should never hit this. Ever.
                throw new InvalidOperationException("GetFunctionString should only be called for the AVERAGE and SUM methods.");
            }

            resultString.Append(LeftParenthesis);

            // We're evaluating the average now so start of group
            if (expandFunctions && isAverage)
            {
                resultString.Append(LeftParenthesis);
            }

            int subPartsCount = SubParts.Count;

            // At this point the token values have either been resolved or they have been left
            // untouched. AT this point, we want to ignore the token values that cannot be resolved
            int argCount = 0;
            // Only Argument children are output; any other sub part is skipped.
            for (int i = 0; i < subPartsCount; ++i)
            {
                ArithmeticExpressionPart part = SubParts[i];
                if (part.ExpressionType == ExpressionType.Argument)
                {
                    int argIncrementCount = 0;
                    resultString.Append(ConvertArgumentToString(part, expandFunctions, tokenService, activity, out argIncrementCount));
                    argCount += argIncrementCount;

                    // The separator goes only between arguments, never after the last one.
                    if (i < subPartsCount - 1)
                    {
                        // Add delimiter to the return string
                        if (!expandFunctions)
                        {
                            // Unexpanded output uses the first delimiter, ',', no matter which one
                            // was typed.
                            resultString.Append(FunctionArgumentDelimiter[0] + " ");
                        }
                        else
                        {
                            resultString.Append(ConvertOperatorToString(ExpressionType.Add));
                        }
                    }
                }
            }

            // We were evaluating the average so end group
            if (expandFunctions && isAverage)
            {
                resultString.Append(RightParenthesis);
            }

            if (isAverage)
            {
                // Divide the sum by argCount
                if (expandFunctions)
                {
                    if (subPartsCount > 0)
                    {
                        resultString.Append(ConvertOperatorToString(ExpressionType.Divide));
                        // argCount counts resolved values rather than written arguments, so a
                        // token that expands to three numbers adds three to the divisor, and a
                        // token value that fails to parse adds nothing.
                        resultString.Append(Math.Max(argCount, 1));
                    }
                    else
                    {
                        throw new InvalidOperationException("At least one argument must be provided to the AVERAGE function.");
                    }
                }
            }

            // Add the ending Right parenthesis
            resultString.Append(RightParenthesis);

            return resultString.ToString();
        }

        /// <summary>
        /// argCount returns how many values this argument adds to an AVERAGE divisor.
        /// </summary>
        private string ConvertArgumentToString(ArithmeticExpressionPart part,
                                               bool expandFunctions,
                                               ITokenService tokenService,
                                               ArithmeticActivity activity,
                                               out int argCount)
        {
            // The counter for sum
            argCount = 0;
            bool countedExpression = false;
            string result = string.Empty;

            foreach (ArithmeticExpressionPart expressNode in part.SubParts)
            {
                // Only when expanding with a token service can a token stand for many values;
                // otherwise it counts as one operand.
                if (expressNode.ExpressionType == ExpressionType.TokenValue && expandFunctions && tokenService != null)
                {
                    // If we're expanding with functions and the token service, we want to resolve each token in the argument
                    // and ignore any sub-arguments
                    ResolveTokenOptions options = new ResolveTokenOptions();
                    // Makes a single row come back as an array, so one-row and many-row tokens are
                    // handled the same way.
                    options.Flags = ResolveTokenOptions.SpecialOptions.ReturnSingleArrayElementAsArray; // Treat single row as arrays
                    options.Text = expressNode.Value;
                    options.ReplaceWithBlanks = false;
                    options.ContextActivity = activity;
                    options.ResolveMethod = ResolveTokenMethod.ResolveTokensInGlobalArray;

                    // Resolve the tokens inside this argument
                    ResolveTokenResults results = tokenService.ResolveTokens(options);
                    System.Collections.Generic.List<object> objects = new System.Collections.Generic.List<object>();
                    results.AddResultValuesToList(objects, true);

                    //foreach token value
                    for (int i = 0; i < objects.Count; ++i)
                    {
                        // Concatenate the token value. If it cannot be converted to a double, then throw a warning that the token supplied was
                        // invalid
                        string resultOfMethod = objects[i].ToString();
                        double dResult;
                        // Values that do not parse are left out of both the sum and the count, and
                        // a warning is recorded instead.
                        if (double.TryParse(resultOfMethod, out dResult))
                        {
                            if (argCount > 0)
                            {
                                // Values from one token are joined with " + ", e.g. 1, 2 and 3
                                // become "1+ 2+ 3".
                                result += (AddOperator.ToString() + " ");
                            }
                            result += dResult.ToString(CultureInfo.InvariantCulture.NumberFormat);
                            ++argCount;
                        }
                        else // Failed to resolve or parse to a double
                        {
                            // Log a warning to the designer that describes the problem
                            activity.TrackModuleWarning(resultOfMethod, false);
                        }
                    }
                }
                else
                {
                    // The parts besides tokens form one expression, e.g. "1+2", and so one value.
                    if (!countedExpression)
                    {
                        countedExpression = true;
                        ++argCount;
                    }
                    result += expressNode.ConvertPartsToString(expandFunctions, tokenService, activity);
                }
            }

            // An argument that adds nothing, such as a token whose values all failed to parse,
            // stands as "0" so the expression stays valid.
            if (result.Length == 0)
            {
                return "0";
            }
            return result;
        }
        #endregion

        #region ILfSerializable
        /// <summary>
        /// Serializes this instance of ArithmeticExpressionPart  to XML.
        /// </summary>
        /// <param name="writer">The XmlWriter where the object is serialized.</param>
        /// <param name="provider">An IServiceProvider elements can use.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeExpressionType, ExpressionType);
            // A numeric Value is written through XmlUtility as a double, not as the
            // culture-formatted text, so it can be read back under another culture; ReadXml reads
            // it with the invariant culture.
            if (ExpressionType == ExpressionType.Value)
            {
                double temp = 0;
                if (double.TryParse(Value, out temp))
                {
                    XmlUtility.WriteElementString(writer, XmlElementValue, temp);
                }
                else
                {
                    writer.WriteElementString(XmlElementValue, Value);
                }
            }
            else
            {
                writer.WriteElementString(XmlElementValue, Value);
            }

            this.SubParts.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes XML into this instance of ArithmeticExpressionPart.
        /// </summary>
        /// <param name="reader">The XmlReader that reads the XML.</param>
        /// <param name="version">The version of the XML.</param>
        /// <param name="provider">An IServiceProvider other elements may use.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                ExpressionType = XmlUtility.GetAttributeAsEnum<ExpressionType>(reader, XmlAttributeExpressionType);

                reader.ReadStartElement();
                string sValue = reader.ReadElementString(XmlElementValue);
                double temp = 0;
                // If this is a value then we need to take care of the conversion between different cultures.
                if (ExpressionType == ExpressionType.Value && double.TryParse(sValue, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out temp))
                {
                    sValue = temp.ToString();
                }
                Value = sValue;
                SubParts.ReadXml(reader, version, provider);

                reader.ReadEndElement();
            }
        }
        #endregion
    }
}
