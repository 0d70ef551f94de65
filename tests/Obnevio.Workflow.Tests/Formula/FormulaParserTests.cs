/*
 * Evaluates formulas through FormulaWorkflowVisitor, using test holiday and token services, and
 * checks the type and value of each result. The cases cover operator precedence, short-circuit
 * logic, text joining, arguments, function results and the error code and input that each
 * FormulaException carries.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Activities.Formula.Holiday;
using Obnevio.Workflow.Activities.Formula.Parser;
using Obnevio.Workflow.Activities.Formula.TokenImp;
using Xunit;

namespace Obnevio.Workflow.Tests.Formula
{
    // The formula grammar (Formula.g4) through 001's visitor, joined as the designer's formula test joins them.
    public class FormulaParserTests
    {
        /// <summary>
        /// Each tuple gives a token exactly as written in the formula, its value and its meta type.
        /// A repeated key keeps the last value given.
        /// </summary>
        private static EvaluationResult Eval(string formula, params (string, object, TokenMetaTypes)[] tokens)
        {
            var values = new Dictionary<string, Tuple<object, TokenMetaTypes>>();
            foreach (var (key, value, type) in tokens)
            {
                values[key] = Tuple.Create(value, type);
            }
            // A new visitor is built for every call, so nothing carries over between evaluations.
            return new FormulaWorkflowVisitor(new TestHolidayService(), new TestTokenService(values)).Evaluate(formula);
        }

        [Fact]
        public void FormulaWithTokensAndFunctionsEvaluates()
        {
            // Traced: %(Price) * 2 is 25, ROUND gives 25, and + 1 gives 26. Only then does & join
            // "Ann", ": " and 26 into "Ann: 26".
            var result = Eval("%(Name) & \": \" & ROUND(%(Price) * 2) + 1",
                ("%(Name)", "Ann", TokenMetaTypes.String), ("%(Price)", "12.5", TokenMetaTypes.Float));
            Assert.Equal(EvalType.STRING, result.Type);
            Assert.Equal("Ann: 26", result.SVal);
        }

        [Theory]
        [InlineData("1 + 2 * 3", 7)]
        [InlineData("(1 + 2) * 3", 9)]
        [InlineData("2 ^ 3 * 2", 16)]
        [InlineData("-2 ^ 2", 4)]
        [InlineData("2 ^ -1", 0.5)]
        [InlineData("7 // 2 - 7 # 3", 2)]
        [InlineData("1.5E3 / 3", 500)]
        public void ArithmeticFollowsThePrecedenceOfTheGrammar(string formula, double expected)
        {
            var result = Eval(formula);
            Assert.Equal(EvalType.DECIMAL, result.Type);
            Assert.Equal((decimal)expected, result.DVal);
        }

        // CompareEvalResult switches on the token numbers 27..32 of the comparison operators.
        [Theory]
        [InlineData("3 > 2", true)]
        [InlineData("2 >= 3", false)]
        [InlineData("2 < 3", true)]
        [InlineData("3 <= 2", false)]
        [InlineData("\"a\" = \"a\"", true)]
        [InlineData("1 <> 1", false)]
        public void ComparisonOperatorsReachTheirComparison(string formula, bool expected)
        {
            var result = Eval(formula);
            Assert.Equal(EvalType.BOOL, result.Type);
            Assert.Equal(expected, result.BVal);
        }

        [Fact]
        public void AndOrStopAtTheFirstDecidingOperand()
        {
            // The right operand would throw DivideByZero, so these pass only if it is never
            // evaluated.
            Assert.True(Eval("1 = 1 || 1 / 0 > 0").BVal);
            Assert.False(Eval("1 = 2 && 1 / 0 > 0").BVal);
            Assert.True(Eval("!(1 = 2) && 2 > 1").BVal);
        }

        [Fact]
        public void TextJoinsAfterTheArithmeticAndKeepsDoubledQuotes()
        {
            // A doubled quote inside a literal yields one quote, and 1 + 2 becomes 3 before the
            // join.
            Assert.Equal("say \"hi\" 3", Eval("\"say \"\"hi\"\" \" & 1 + 2").SVal);
        }

        [Fact]
        public void ArraysEmptyArgumentSlotsAndNestedTokensReachTheFunctions()
        {
            // The nested array is flattened: 1 + 2 + 3 is 6.
            Assert.Equal(6m, Eval("SUM([1, 2, [3]])").DVal);
            // The empty second slot rounds to no decimals: 2.567 becomes 3.
            Assert.Equal(3m, Eval("ROUND(2.567,)").DVal);
            // The token key includes its nested token text. Its list value contributes 2 + 3, plus
            // 1, giving 6.
            Assert.Equal(6m, Eval("SUM(%(Row#[%(i)]#), 1)", ("%(Row#[%(i)]#)", new List<object> { 2, 3 }, TokenMetaTypes.Number)).DVal);
        }

        [Fact]
        public void AnEmptySlotAmongParamsArgumentsKeepsTheLastArgument()
        {
            // SUM skips the empty slot (1 + 2 + 3 is 6), CHOOSE still counts it as position 2, and
            // COUNTBLANK counts it as the single blank.
            Assert.Equal(6m, Eval("SUM(1, , 2, 3)").DVal);
            Assert.Equal("c", Eval("CHOOSE(3, \"a\", , \"c\")").SVal);
            Assert.Equal(1m, Eval("COUNTBLANK(1, , 2)").DVal);
        }

        // MOD takes the sign of the divisor; DATEDIF "M" counts the months across a year end.
        [Theory]
        [InlineData("7 # -3", -2)]
        [InlineData("MOD(-7, 3)", 2)]
        [InlineData("DATEDIF(DATE(2020, 11, 15), DATE(2021, 2, 15), \"M\")", 3)]
        public void ModAndMonthDifferenceCountAsDefined(string formula, double expected)
        {
            Assert.Equal((decimal)expected, Eval(formula).DVal);
        }

        [Theory]
        [InlineData("1 +", FormulaErrorCode.InvalidExpression)]
        [InlineData("1 $ 2", FormulaErrorCode.InvalidExpression)]
        [InlineData("NOPE(1)", FormulaErrorCode.FunctionNotInLibrary)]
        [InlineData("ROUND(1, 2, 3)", FormulaErrorCode.InvalidArgumentCount)]
        [InlineData("4 / (2 - 2)", FormulaErrorCode.DivideByZero)]
        [InlineData("%(Missing) + 1", FormulaErrorCode.UnknownTokenType)]
        public void ErrorsCarryTheirCode(string formula, FormulaErrorCode expected)
        {
            var error = Assert.Throws<FormulaException>(() => Eval(formula));
            // The error code and the original formula are read from Data under LogKey keys.
            Assert.Equal(expected, error.Data[LogKey.Error]);
            Assert.Equal(formula, error.Data[LogKey.InputExpression]);
        }

        [Fact]
        public void ValidateParsesWithoutEvaluating()
        {
            // Validate only parses, so a division by zero and an unknown token both pass, while an
            // unclosed call throws.
            Assert.True(FormulaWorkflowVisitor.Validate("1 / 0 + %(NotKnown)"));
            Assert.Throws<FormulaException>(() => FormulaWorkflowVisitor.Validate("SUM(1,"));
        }
    }
}
