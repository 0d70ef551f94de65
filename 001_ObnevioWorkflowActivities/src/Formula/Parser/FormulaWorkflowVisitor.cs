using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Obnevio.Workflow.Activities.Formula.Holiday;
using Obnevio.Workflow.Activities.Formula.Parser;
using Obnevio.Workflow.Activities.Formula.TokenImp;
using System.Text;
using System.Xml;

namespace Obnevio.Workflow.Activities.Formula.Parser
{
    /// <summary>
    ///  The visitor service takes in a user expression and returns an output based on antlr parser.
    /// </summary>
    public class FormulaWorkflowVisitor : FormulaBaseVisitor<EvaluationResult>, IFormulaEvaluationService
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="FormulaWorkflowVisitor" /> class. This is used to evaluates a formula following the "Antlr" Visitor parsing technique.
        /// </summary>
        /// <param name="holidayService">The holiday service object.</param>
        /// <param name="tokenService">The service for returning values from entries.</param>
        /// <remarks>The "Antlr" tool takes in a language grammar file and will split it into parts of a code.This code includes a lexer, parser, and visitor(or listener) class.The lexer takes input and splits it apart by specific language rules specifically it makes all the keywords "tokens".The lexer takes the tokens and to rules on them in a "tree" format this is called the parser. The tree is composed of branches and leafs (see Antlr docs for more information) where branches are the switching nodes and leafs being the end of a chain.To go through this tree the visitor or a listener is used. Walking the tree while using visit events(see Antlr docs for a break down of the differences).The visitor class starts off with the root of the tree and fills in all the methods. This is how the FormulaWorkflowVisitor operates.</remarks>
        public FormulaWorkflowVisitor(
            IFormulaHolidayService holidayService,
            IFormulaTokenService tokenService)
        {

            XmlDoc = new System.Xml.XmlDocument();
            TokenService = tokenService;

            FunctionLibrary = new FunctionLibrary(holidayService);
        }


        private FunctionLibrary FunctionLibrary { get; set; }
        private string FormulaExpression { get; set; }
        private System.Xml.XmlDocument XmlDoc { get; set; }
        private IFormulaTokenService TokenService { get; set; }


        /// <summary>
        /// Determines if the parser can parse a formula exp.
        /// </summary>
        /// <param name="exp">Formula to parse.</param>
        /// <returns>If the parser can parse the formula.</returns>
        public static bool Validate(string exp)
        {

            var inputStream = new AntlrInputStream(exp);
            var lexer = new FormulaLexer(inputStream);
            var commonTokenStream = new CommonTokenStream(lexer);
            var parser = new FormulaParser(commonTokenStream);

            //  This will switch the Antlr internal error reporting to bail on the parsing instead of attempting error recovery and auto corrections.
            parser.ErrorHandler = new BailErrorStrategy();


            try
            {
                var tree = parser.formula();
                return true;
            }
            catch (ParseCanceledException e)
            {
                if (e.GetBaseException() is RecognitionException)
                {
                    throw FormulaException.NewException(FormulaErrorCode.InvalidExpression)
                        .AddDataToError(LogKey.InputExpression, exp);
                }

                throw FormulaException.NewException(e)
                        .AddDataToError(LogKey.InputExpression, exp);
            }
            catch (FormulaException e)
            {
                throw e.AddDataToError(LogKey.InputExpression, exp);
            }
            catch (Exception e)
            {
                throw FormulaException.NewException(e)
                    .AddDataToError(LogKey.InputExpression, exp);
            }

        }


        /// <summary>
        /// Evaluates an expression.
        /// </summary>
        /// <param name="exp">The formula to evaluate.</param>
        /// <returns>The evaluation result.</returns>
        public EvaluationResult Evaluate(string exp)
        {
            // The expression is kept on the instance so every visit method can attach it to the
            // errors it throws. It is overwritten on each call, so one instance evaluates one
            // formula at a time.
            FormulaExpression = exp;
            var inputStream = new AntlrInputStream(exp);
            var lexer = new FormulaLexer(inputStream);
            var commonTokenStream = new CommonTokenStream(lexer);
            var parser = new FormulaParser(commonTokenStream);

            //  This will switch the Antlr internal error reporting to bail on the parsing instead of attempting error recovery and auto corrections.
            parser.ErrorHandler = new BailErrorStrategy();


            try
            {
                var tree = parser.formula();
                return Visit(tree);
            }
            catch (ParseCanceledException e)
            {
                // A RecognitionException as the base cause means the input did not match the
                // grammar, which is reported as InvalidExpression. Any other cancellation is
                // wrapped as it stands.
                if (e.GetBaseException() is RecognitionException)
                {
                    throw FormulaException.NewException(FormulaErrorCode.InvalidExpression)
                        .AddDataToError(LogKey.InputExpression, FormulaExpression);
                }

                throw FormulaException.NewException(e)
                        .AddDataToError(LogKey.InputExpression, FormulaExpression);
            }
            catch (FormulaException e)
            {
                // Errors already raised by visit methods or library functions keep their own code
                // and only gain the input expression.
                throw e.AddDataToError(LogKey.InputExpression, FormulaExpression);
            }
            catch (Exception e)
            {
                throw FormulaException.NewException(e)
                    .AddDataToError(LogKey.InputExpression, FormulaExpression);
            }
        }

        /// <summary>
        /// This will visit the first part of the parse tree, its only use is to initialize and provide meta information about the process of visiting the tree.
        /// </summary>
        /// <param name="context">The formula context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitFormula([NotNull] FormulaParser.FormulaContext context)
        {
            if (context.expr() == null)
            {
                throw FormulaException.NewException(FormulaErrorCode.InvalidExpression, FormulaExpression);
            }

            return Visit(context.expr());
        }

        /// <summary>
        /// The Visit expression method.
        /// </summary>
        /// <param name="context">The expr context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitExpr([NotNull] FormulaParser.ExprContext context)
        {
            if (context.andOrExpr() == null)
            {
                throw FormulaException.NewException(FormulaErrorCode.InvalidExpression, FormulaExpression);
            }
            return Visit(context.andOrExpr());
        }

        /// <summary>
        /// The Visit and or method.
        /// </summary>
        /// <remarks>Evaluates multiple 'and' or 'or' conditions. This is a not a bitwise operation.</remarks>
        /// <param name="context">The and or expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitAndOrExpr([NotNull] FormulaParser.AndOrExprContext context)
        {
            var result = Visit(context._e[0]);

            if (context._op.Count == 0)
            {
                return result;
            }


            var cast = result.ToBoolean();

            if (!cast.Item1)
            {
                throw FormulaException.NewInvalidLogicalValueException(result.ToString());
            }

            result.BVal = cast.Item2;
            result.Type = EvalType.BOOL;

            for (int i = 0; (i < context._op.Count) && (i + 1 < context._e.Count);)
            {
                // For OR, a true result so far stops evaluation and the remaining operands are
                // never visited. Otherwise the next operand's result replaces the running result
                // as it is. For example, in "false or x" the value of x is returned without a
                // boolean cast.
                if (context._op[i].Type == FormulaLexer.OR)
                {
                    if (result.BVal)
                    {
                        return result;
                    }

                    result = Visit(context._e[i + 1]);

                    i++;
                }
                else if (context._op[i].Type == FormulaLexer.AND && result.BVal)
                {
                    var eval = Visit(context._e[i + 1]);


                    var evalCast = eval.ToBoolean();

                    if (!evalCast.Item1)
                    {
                        throw FormulaException.NewInvalidLogicalValueException(eval.ToString());
                    }

                    eval.BVal = evalCast.Item2;
                    eval.Type = EvalType.BOOL;

                    result.BVal = eval.BVal;
                    i++;
                }
                else
                {
                    if (i + 1 == context._op.Count)
                    {
                        return result;
                    }

                    // Break out of current and loop if the next operation is an OR first scenario
                    i = context._op.ToList().FindIndex(i + 1, o => o.Type == FormulaLexer.OR);

                    if (i == -1)
                    {
                        return result;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// The visit bool context.
        /// </summary>
        /// <param name="context">The boolean expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitBoolExpr([NotNull] FormulaParser.BoolExprContext context)
        {

            if (context._op.Count == 0)
            {
                return Visit(context._e[0]);
            }

            EvaluationResult result = new EvaluationResult()
            {
                Type = EvalType.BOOL
            };

            var term1 = Visit(context._e[0]);


            for (int i = 0; i < context._op.Count && i + 1 < context._e.Count; i++)
            {
                var term2 = Visit(context._e[i + 1]);

                result.BVal = FunctionLibrary.CompareEvalResult(term1, term2, context._op[i].Type);

                // The running result object is reused as the left side of the next comparison.
                // term1 therefore holds a BOOL after the first step.
                term1 = result;
            }

            return result;
        }

        /// <summary>
        /// The visit add sub message.
        /// </summary>
        /// <param name="context">The add or subtraction expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitAddSub([NotNull] FormulaParser.AddSubContext context)
        {
            var resultTerm = Visit(context._e[0]);

            for (var i = 0; i < context._op.Count && i + 1 < context._e.Count; i++)
            {
                var nextTerm = Visit(context._e[i + 1]);

                resultTerm = context._op[i].Type == FormulaLexer.ADD ?
                    FunctionLibrary.ADD(resultTerm, nextTerm) :
                    FunctionLibrary.SUB(resultTerm, nextTerm);
            }

            return resultTerm;
        }

        /// <summary>
        /// Evaluates multiple strings.
        /// </summary>
        /// <param name="context">The string expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitStringExpr([NotNull] FormulaParser.StringExprContext context)
        {
            return AddExpressionsAsStrings(context);
        }

        /// <summary>
        /// Every operand is turned into text with ToString and appended in order, so a number or a
        /// boolean concatenates in its string form. A null string from any operand aborts with an
        /// invalid-parameter error. The first operand's result object is reused and retyped as
        /// STRING.
        /// </summary>
        private EvaluationResult AddExpressionsAsStrings(FormulaParser.StringExprContext context)
        {

            var result = Visit(context._e[0]);
            result.SVal = result.ToString();

            if (result.SVal == null)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }

            result.Type = EvalType.STRING;

            for (var i = 1; i < context._e.Count; ++i)
            {
                EvaluationResult eR = Visit(context._e[i]);
                string eResultAsString = eR.ToString();
                if (eResultAsString == null)
                {
                    throw FormulaException.NewInvalidParameterValueException();
                }
                result.SVal += eResultAsString;
            }

            return result;
        }

        /// <summary>
        /// This visit method is called when the parser matches the Mult grammar rule. Although the visit function resides in the visitor its purpose is to take visit the children of the MultExpr.
        /// </summary>
        /// <param name="context">The mult expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitMultExpr([NotNull] FormulaParser.MultExprContext context)
        {
            var result = Visit(context._e[0]);
            var cast = result.ToDecimal();


            /* only type cast if there is actually a decimal as we may expect
            a string return for some operations like ADD*/
            if (context._op.Count > 0)
            {
                if (!cast.Item1)
                {
                    throw FormulaException.NewInvalidNumException(result.ToString());
                }

                result.Type = EvalType.DECIMAL;
                result.DVal = cast.Item2;
            }


            for (int i = 0; i < context._op.Count && i + 1 < context._e.Count; i++)
            {
                var eval = Visit(context._e[i + 1]);

                var evalCast = eval.ToDecimal();

                if (!evalCast.Item1)
                {
                    throw FormulaException.NewInvalidNumException(eval.ToString());
                }

                switch (context._op[i].Type)
                {
                    case FormulaLexer.MULT:
                        result.DVal *= evalCast.Item2;
                        break;
                    // A zero divisor is rejected for DIV, MODULO and INTDIV alike. The error
                    // carries the running left-hand value.
                    case FormulaLexer.DIV:
                        if (evalCast.Item2 == (decimal)0.0)
                        {
                            throw FormulaException.NewDivByZeroException(result.DVal);
                        }
                        result.DVal /= evalCast.Item2;
                        break;
                    case FormulaLexer.MODULO:
                        if (evalCast.Item2 == (decimal)0.0)
                        {
                            throw FormulaException.NewDivByZeroException(result.DVal);
                        }
                        // As in MOD, the remainder takes the sign of the divisor. For example,
                        // -7 # 3 gives 2 and 7 # -3 gives -2.
                        result.DVal %= evalCast.Item2;
                        if (result.DVal != 0 && (result.DVal < 0) != (evalCast.Item2 < 0))
                        {
                            result.DVal += evalCast.Item2;
                        }
                        break;
                    case FormulaLexer.INTDIV:
                        if (evalCast.Item2 == (decimal)0.0)
                        {
                            throw FormulaException.NewDivByZeroException(result.DVal);
                        }
                        // Truncate rounds toward zero rather than down. For example, 7 \ 2 gives 3
                        // and -7 \ 2 gives -3.
                        result.DVal = Math.Truncate(result.DVal / evalCast.Item2);
                        break;
                    // An operator not handled here leaves the running value unchanged.
                    default:
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Visit exponent this will visit the a expression and evaluate it to its base value times its exponent rule.
        /// </summary>
        /// <param name="context">The exponent context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitExponent([NotNull] FormulaParser.ExponentContext context)
        {
            var termResult = Visit(context.exponentExpr());
            var cast = termResult.ToDecimal();

            if (!cast.Item1)
            {
                throw FormulaException.NewInvalidNumException(termResult.ToString());
            }

            termResult.DVal = cast.Item2;

            var unaryResult = Visit(context.unaryExpr());
            var castUnary = unaryResult.ToDecimal();

            if (!castUnary.Item1)
            {
                throw FormulaException.NewInvalidNumException(unaryResult.ToString());
            }

            unaryResult.DVal = castUnary.Item2;

            return new EvaluationResult
            {
                Type = EvalType.DECIMAL,
                DVal = Convert.ToDecimal(Math.Pow(Convert.ToDouble(termResult.DVal), Convert.ToDouble(unaryResult.DVal)))
            };
        }

        /// <summary>
        /// The visit unary rule for an exponent expression.
        /// </summary>
        /// <param name="context">The unary expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitUnaryExpression([NotNull] FormulaParser.UnaryExpressionContext context)
        {
            return Visit(context.unaryExpr());
        }

        /// <summary>
        /// Negates the decimal value. This is used inside of a exponent Expression.
        /// </summary>
        /// <param name="context">The minus context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitMinus([NotNull] FormulaParser.MinusContext context)
        {
            var temp = Visit(context.operand());

            var cast = temp.ToDecimal();

            if (!cast.Item1)
            {
                throw FormulaException.NewInvalidNumException(temp.ToString());
            }

            return new EvaluationResult
            {
                Type = EvalType.DECIMAL,
                DVal = -cast.Item2
            };
        }

        /// <summary>
        /// Visit plus.returns a number multiplied by positive one.
        /// </summary>
        /// <param name="context">The plus expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitPlus([NotNull] FormulaParser.PlusContext context)
        {
            var temp = Visit(context.operand());

            var cast = temp.ToDecimal();

            if (!cast.Item1)
            {
                throw FormulaException.NewInvalidNumException(temp.ToString());
            }

            temp.DVal = cast.Item2;

            temp.Type = EvalType.DECIMAL;
            return temp;
        }





        /// <summary>
        /// Not flattens literal values into bool value.
        /// </summary>
        /// <param name="context">The not expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitNot([NotNull] FormulaParser.NotContext context)
        {
            EvaluationResult operand = Visit(context.operand());

            switch (operand.Type)
            {
                case EvalType.BOOL:
                    operand.BVal = !operand.BVal;
                    break;
                case EvalType.DECIMAL:
                    operand.Type = EvalType.BOOL;
                    var toBool = operand.DVal == decimal.Zero;
                    operand.BVal = toBool;
                    break;
                default:
                    throw FormulaException.NewInvalidLogicalValueException(operand.ToString());
            }

            return operand;
        }

        /// <summary>
        /// Evaluates an operand. 
        /// </summary>
        /// <param name="context">The operand context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitOperandExpression([NotNull] FormulaParser.OperandExpressionContext context)
        {
            return Visit(context.operand());
        }

        /// <summary>
        /// This visit method will be called by a literal rule. This visit method will visit a child literal.
        /// </summary>
        /// <param name="context">The literal expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitLiteralExpression([NotNull] FormulaParser.LiteralExpressionContext context)
        {
            return Visit(context.literal());
        }

        /// <summary>
        /// This visit method is called by a function rule.
        /// </summary>
        /// <param name="context">The function expression context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitFunctionExpression([NotNull] FormulaParser.FunctionExpressionContext context)
        {
            return Visit(context.funcExpr());
        }

        /// <summary>
        /// The collection indicates the matching of a "XML db name" or "XML child name".
        /// </summary>
        /// <param name="context">The collection context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitCollection([NotNull] FormulaParser.CollectionContext context)
        {
            var tokens = context.CVAL().GetText().Split('.');

            // XPath 1.0 has no lower-case function, so translate folds the element name to lower
            // case. Together with ToLower on the token, this makes the match case-insensitive for
            // ASCII letters only.
            string xPath = "/dataset/*[translate(name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '" + tokens[0].ToLower() + "']";
            System.Xml.XmlNodeList xNodeList = XmlDoc.SelectNodes(xPath);
            // A name that matches no element is a formula error rather than an empty array.
            if (xNodeList != null && xNodeList.Count == 0)
            {
                throw FormulaException.NewException(FormulaErrorCode.InvalidExpression, FormulaExpression);
            }

            var result = new EvaluationResult();

            result.Type = EvalType.ARRAY;
            result.ArrayVal = new List<EvaluationResult>();

            if (xNodeList != null)
            {
                foreach (System.Xml.XmlNode xNode in xNodeList)
                {
                    // A single matched element of type "list" is read as a set of checkboxes, and
                    // a boolean or its "other" value is returned instead of an array. Every other
                    // match yields one array entry per matched element.
                    if (!(xNode.Attributes != null && xNode.Attributes["type"].Value == "list" && xNodeList.Count == 1))
                    {
                        string xpath_var = "./node()[translate(name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '" + tokens[1].ToLower() + "']";
                        System.Xml.XmlNode xChildNode = xNode.SelectSingleNode(xpath_var);
                        if (xChildNode == null)
                        {
                            throw FormulaException.NewException(FormulaErrorCode.InvalidExpression, FormulaExpression);
                        }

                        // An empty child value becomes an UNDEFINED entry. The array keeps one
                        // entry per record, so positions still line up with the matched elements.
                        if (string.IsNullOrEmpty(xChildNode.InnerText))
                        {
                            result.ArrayVal.Add(new EvaluationResult {Type = EvalType.UNDEFINED});
                        }
                        else
                        {
                            var formValue = new EvaluationResult();
                            if (xChildNode.Attributes != null)
                            {
                                var type = xChildNode.Attributes["type"].Value;
                                decimal dValue;
                                switch (type)
                                {
                                    // Text values that parse as a number become DECIMAL, and
                                    // anything else stays STRING.
                                    case "text":
                                        if (decimal.TryParse(xChildNode.InnerText, out dValue))
                                        {
                                            formValue.Type = EvalType.DECIMAL;
                                            formValue.DVal = dValue;
                                        }
                                        else
                                        {
                                            formValue.Type = EvalType.STRING;
                                            formValue.SVal = xChildNode.InnerText;
                                        }
                                        break;
                                    case "currency":
                                    case "float":
                                        // A currency or float value that fails to parse becomes
                                        // UNDEFINED. DVal then holds the zero that TryParse leaves
                                        // behind.
                                        formValue.Type = decimal.TryParse(xChildNode.InnerText, out dValue) ? EvalType.DECIMAL : EvalType.UNDEFINED;
                                        formValue.DVal = dValue;
                                        break;
                                    case "list":
                                        // The literal "_other" marks the free-text choice of a
                                        // list. Its value is not the list value itself, so it is
                                        // reported as UNDEFINED.
                                        if (xChildNode.InnerText == "_other")
                                        {
                                            formValue.Type = EvalType.UNDEFINED;
                                        }
                                        else if (decimal.TryParse(xChildNode.InnerText, out dValue))
                                        {
                                            formValue.Type = EvalType.DECIMAL;
                                            formValue.DVal = dValue;
                                        }
                                        else
                                        {
                                            formValue.Type = EvalType.STRING;
                                            formValue.SVal = xChildNode.InnerText;
                                        }
                                        break;
                                    case "datetime":
                                        DateTime dateVal;
                                        // DateTime.TryParse without a culture argument uses the
                                        // current culture, so the accepted formats follow the
                                        // process culture.
                                        if (DateTime.TryParse(xChildNode.InnerText, out dateVal))
                                        {
                                            formValue.Type = EvalType.DATE;
                                            formValue.DateVal = dateVal;
                                        }
                                        else
                                        {
                                            // Return as string if it could not be parsed into datetime
                                            formValue.Type = EvalType.STRING;
                                            formValue.SVal = xChildNode.InnerText;
                                        }
                                        break;
                                    // Any field type not listed here makes the reference invalid.
                                    default:
                                        throw FormulaException.NewException(FormulaErrorCode.InvalidExpression, FormulaExpression);
                                }
                            }

                            result.ArrayVal.Add(formValue);
                        }
                    }
                    else
                    {
                        string xpathVar;
                        // "name.other" returns the free-text value only when the _other box is
                        // "checked". An empty text gives UNDEFINED, numeric text gives DECIMAL,
                        // and any other text gives STRING. An unchecked box also yields UNDEFINED.
                        if (tokens[1].Equals("other", StringComparison.OrdinalIgnoreCase))
                        {
                            System.Xml.XmlNode isOtherChecked = xNode.SelectSingleNode("_other");
                            if (isOtherChecked != null && isOtherChecked.InnerText == "checked")
                            {
                                System.Xml.XmlNode otherVal = xNode.SelectSingleNode("_other_data");
                                if (otherVal != null && string.IsNullOrEmpty(otherVal.InnerText))
                                {
                                    return new EvaluationResult {Type = EvalType.UNDEFINED};
                                }
                                decimal dValue;
                                if (otherVal != null && decimal.TryParse(otherVal.InnerText, out dValue))
                                {
                                    return new EvaluationResult {Type = EvalType.DECIMAL, DVal = dValue};
                                }
                                if (otherVal != null)
                                {
                                    return new EvaluationResult {Type = EvalType.STRING, SVal = otherVal.InnerText};
                                }
                            }
                            return new EvaluationResult {Type = EvalType.UNDEFINED};
                        }

                        xpathVar = "./node()[translate(name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '" + tokens[1].ToLower() + "']";
                        System.Xml.XmlNode xChildNode = xNode.SelectSingleNode(xpathVar);

                        // Any other option name returns true only when that option's element
                        // exists and contains "checked". A missing option is simply false.
                        return new EvaluationResult
                        {
                            Type = EvalType.BOOL,
                            BVal = xChildNode != null && xChildNode.InnerText == "checked"
                        };
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Retrieves the grid field completely.
        /// </summary>
        /// <param name="context">The double complex context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitDoubleComplex([NotNull] FormulaParser.DoubleComplexContext context)
        {
            var tokens = context.DCVAL().GetText().Split('.');
            string xPath = "/dataset/*[translate(name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '" + tokens[0].ToLower() + "']";
            XmlNodeList xNodeList = this.XmlDoc.SelectNodes(xPath);
            if (xNodeList != null && xNodeList.Count == 0)
            {
                throw FormulaException.NewException(FormulaErrorCode.InvalidExpression, FormulaExpression);
            }

            var result = new EvaluationResult { Type = EvalType.ARRAY, ArrayVal = new List<EvaluationResult>() };

            // Each xdoc.child is what would be in a [] that you would index; f[0].[child]
            if (xNodeList != null)
            {
                foreach (System.Xml.XmlNode child in xNodeList)
                {
                    // Every matched element must carry type "complex", and the field inside must
                    // carry type "list". Anything else throws a plain Exception, which Evaluate
                    // wraps.
                    if (child.Attributes != null && child.Attributes["type"].Value != "complex")
                    {
                        throw new Exception(
                            "PH: XML Node that was expected to be a collection node did not have a complex type.");
                    }

                    string xGridCheckPath = "./node()[translate(name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '" + tokens[1].ToLower() + "']";
                    XmlNode grandchild = child.SelectSingleNode(xGridCheckPath);
                    if (grandchild != null && grandchild.Attributes != null && grandchild.Attributes["type"].Value != "list")
                    {
                        throw new Exception(
                            "PH: XML Node that was expected to be a checkbox within a collection did not have a list type.");
                    }
                    // For "other", each row yields an entry. That entry is DECIMAL or STRING when
                    // the _other box is checked and has text, and otherwise a result with the
                    // default type.
                    if (tokens[2].Equals("other", StringComparison.OrdinalIgnoreCase))
                    {
                        if (grandchild != null)
                        {
                            var isOtherChecked = grandchild.SelectSingleNode("./_other");
                            var evalResult = new EvaluationResult();
                            if (isOtherChecked != null && isOtherChecked.InnerText == "checked")
                            {
                                var otherVal = grandchild.SelectSingleNode("./_other_data");
                                if (otherVal != null && !string.IsNullOrEmpty(otherVal.InnerText))
                                {
                                    // The field may not always return a value
                                    decimal dValue;
                                    if (decimal.TryParse(otherVal.InnerText, out dValue))
                                    {
                                        evalResult.Type = EvalType.DECIMAL;
                                        evalResult.DVal = dValue;
                                    }
                                    else
                                    {
                                        evalResult.Type = EvalType.STRING;
                                        evalResult.SVal = otherVal.InnerText;
                                    }
                                }
                            }
                            result.ArrayVal.Add(evalResult);
                        }
                    }
                    else
                    {
                        string xGridPath = "./node()[translate(name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '" + tokens[2].ToLower() + "']";
                        // A row that lacks the named field adds no entry. The array can then be
                        // shorter than the number of rows, both here and in the "other" branch.
                        if (grandchild != null)
                        {
                            System.Xml.XmlNode xChildNode = grandchild.SelectSingleNode(xGridPath);
                            result.ArrayVal.Add(new EvaluationResult
                            {
                                Type = EvalType.BOOL,
                                BVal = xChildNode != null && xChildNode.InnerText == "checked"
                            });
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The token evaluation method.
        /// </summary>
        /// <param name="context">The token context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitToken([NotNull] FormulaParser.TokenContext context)
        {
            // The raw token text is handed to the token service, which supplies the stored value
            // and its type.
            return TokenService.Resolve(context.TOKEN().GetText());
        }

        /// <summary>
        /// Evaluates an exponent notation to type decimal.
        /// </summary>
        /// <param name="context">The evaluation result.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitENotation([NotNull] FormulaParser.ENotationContext context)
        {
            var value = context.ENOTATION().GetText();

            decimal dVal;
            // Scientific notation is parsed with the invariant culture, so "1.5E3" reads as 1500
            // regardless of locale. NumberStyles.Float permits the exponent and the decimal point.
            if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out dVal))
            {
                return new EvaluationResult { Type = EvalType.DECIMAL, DVal = dVal };
            }
            else
            {
                throw FormulaException.NewInvalidNumException(value);
            }
        }

        /// <summary>
        /// Parenthesis matching. 
        /// </summary>
        /// <param name="context">The parenthesis context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitParens([NotNull] FormulaParser.ParensContext context)
        {
            return Visit(context.andOrExpr());
        }

        /// <summary>
        /// Evaluates a number to decimal.
        /// </summary>
        /// <param name="context">The number context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitNumber([NotNull] FormulaParser.NumberContext context)
        {
            var literalEvaluation = new EvaluationResult { Type = EvalType.DECIMAL };

            decimal num;
            // This parse uses the invariant culture, so a literal such as "1.5" reads the same in
            // every locale, as on the e-notation path.
            if (!decimal.TryParse(context.NUM().GetText(), NumberStyles.Number, CultureInfo.InvariantCulture, out num))
            {
                throw FormulaException.NewInvalidNumException("Parser matched an invalid token as a number.");
            }

            literalEvaluation.DVal = num;

            return literalEvaluation;
        }

        /// <summary>
        /// The visit string method.
        /// </summary>
        /// <remarks>Evaluates a string.</remarks>
        /// <param name="context">The string context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitString([NotNull] FormulaParser.StringContext context)
        {
            // The surrounding quotes are removed first. Inside the string, a doubled quote becomes
            // one literal quote. For example, the source "a""b" yields a"b. A lone quote is
            // dropped, and "a"""b" yields a"b because the third quote starts a new pair.
            var str = context.STR().GetText();

            if (str.StartsWith("\""))
            {
                str = str.Substring(1, str.Length - 1);
            }

            if (str.EndsWith("\""))
            {
                str = str.Substring(0, str.Length - 1);
            }

            var evaluateDoubleQuote = false;

            var strBuilder = new StringBuilder();

            foreach (var c in str)
            {
                if (c == '"')
                {
                    if (evaluateDoubleQuote)
                    {
                        strBuilder.Append('"');
                    }

                    evaluateDoubleQuote = true;
                }
                else
                {
                    strBuilder.Append(c);
                    evaluateDoubleQuote = false;
                }
            }


            var result = new EvaluationResult { Type = EvalType.STRING, SVal = strBuilder.ToString() };


            return result;
        }

        /// <summary>
        /// The visit boolean method.
        /// </summary>
        /// <param name="context">The boolean context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitBoolean([NotNull] FormulaParser.BooleanContext context)
        {
            return new EvaluationResult { Type = EvalType.BOOL, BVal = string.Equals(context.BOOL().GetText(), "true", StringComparison.OrdinalIgnoreCase) };
        }

        /// <summary>
        /// The visit function
        /// </summary>
        /// <param name="context">The function context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        // ReSharper disable once InconsistentNaming
        public override EvaluationResult VisitFunction([NotNull] FormulaParser.FunctionContext context)
        {
            var funcName = context.FUNC().GetText().TrimEnd('(').ToUpper();
            var function = FunctionLibrary.GetFunction(funcName);
            if (function == null)
            {
                throw FormulaException.NewException(FormulaErrorCode.FunctionNotInLibrary, funcName);
            }

            var paramCount = context._e.Count;
            var formulaEvalResults = new EvaluationResult[paramCount];

            for (var index = 0; index < formulaEvalResults.Length; index++)
            {
                formulaEvalResults[index] = Visit(context._e[index]);

                // Decrement param count if we can reduce an optional parameter
                if (formulaEvalResults[index].Type == EvalType.UNDEFINED)
                {
                    paramCount--;
                }
            }

            var funcParams = function.GetParameters();
            var funcArguments = new object[funcParams.Length];
            bool isLastParamsArray = false;
            if (funcParams.Length > 0)
            {
                // A C# params parameter is detected through ParamArrayAttribute. The trailing
                // arguments are then packed into one EvaluationResult array.
                isLastParamsArray = funcParams.Last().GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;
            }

            // The adjusted count must lie between the method's required and maximum parameter
            // counts. Otherwise an argument-count error names the function.
            if (FunctionLibrary.GetRequiredParameterCount(funcParams) > paramCount || FunctionLibrary.GetMaxParameterCount(funcParams) < paramCount)
            {
                throw FormulaException.NewArgCountException(funcName);
            }

            if (isLastParamsArray)
            {
                var paramArrayIdx = funcParams.Length - 1;
                // The params array holds every argument from its position onward, an empty slot
                // staying UNDEFINED in its place as it does for a fixed parameter. For example, with
                // 1 fixed parameter and 4 arguments of which the one at position 2 is UNDEFINED,
                // the params array holds positions 1, 2 and 3.
                var paramSource = formulaEvalResults.Skip(paramArrayIdx).ToArray();
                var paramArray = new EvaluationResult[paramSource.Length];

                for (int i = 0; i < paramArrayIdx; i++)
                {
                    funcArguments[i] = formulaEvalResults[i];
                }

                for (int i = 0; i < paramArray.Length; i++)
                {
                    paramArray[i] = paramSource[i];
                }

                funcArguments[paramArrayIdx] = paramArray;
            }
            else
            {
                // Without a params array, positions that the arguments do not reach stay null in
                // funcArguments. The library method receives null for those omitted optional
                // parameters.
                for (int i = 0; i < formulaEvalResults.Length; i++)
                {
                    funcArguments[i] = formulaEvalResults[i];
                }
            }

            try
            {
                return (EvaluationResult)function.Invoke(FunctionLibrary, funcArguments);
            }
            catch (Exception exception)
            {
                // Reflection wraps exceptions from the invoked method in a
                // TargetInvocationException. A FormulaException inside it is unwrapped and tagged
                // with the method name.
                if (exception.InnerException is FormulaException)
                {
                    throw ((FormulaException)exception.InnerException).AddDataToError(LogKey.FunctionName, function.Name);
                }

                if (exception is TargetInvocationException && exception.InnerException != null)
                {
                    // An error occured with tokens or database access, pass the message up without the invocation target exception wrapper.
                    throw new FormulaException(exception.InnerException.Message, exception);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The visit optional param for functions.
        /// </summary>
        /// <remarks>Takes or returns an undefined type.</remarks>
        /// <param name="context">The optional param formula context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitOptionalParam([NotNull] FormulaParser.OptionalParamContext context)
        {
            // An empty argument slot, such as the middle one in "F(a,,b)", produces UNDEFINED.
            // VisitFunction then counts that slot as omitted.
            if (context.andOrExpr() != null)
            {
                return Visit(context.andOrExpr());
            }

            return new EvaluationResult { Type = EvalType.UNDEFINED };
        }


        /// <summary>
        /// The visit array creator method.
        /// </summary>
        /// <param name="context">The creator context.</param>
        /// <returns>The result of evaluating a formula section(branch) to a literal answer.</returns>
        public override EvaluationResult VisitArray([NotNull] FormulaParser.ArrayContext context)
        {
            var result = new EvaluationResult { Type = EvalType.ARRAY, ArrayVal = new List<EvaluationResult>() };

            // The elements are evaluated in source order and keep their own types. Nested arrays
            // stay nested.
            foreach (var arrayIndex in context._e)
            {
                result.ArrayVal.Add(Visit(arrayIndex));
            }

            return result;
        }
    }
}
