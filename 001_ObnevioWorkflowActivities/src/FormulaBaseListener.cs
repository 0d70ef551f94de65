using System.CodeDom.Compiler;
using Antlr4.Runtime.Misc;
using IErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.5.1")]
[System.CLSCompliant(false)]
public partial class FormulaBaseListener : IFormulaListener
{
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.formula"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFormula([NotNull] FormulaParser.FormulaContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.formula"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFormula([NotNull] FormulaParser.FormulaContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.expr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExpr([NotNull] FormulaParser.ExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.expr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExpr([NotNull] FormulaParser.ExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.andOrExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAndOrExpr([NotNull] FormulaParser.AndOrExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.andOrExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAndOrExpr([NotNull] FormulaParser.AndOrExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.boolExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBoolExpr([NotNull] FormulaParser.BoolExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.boolExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBoolExpr([NotNull] FormulaParser.BoolExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.addSub"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAddSub([NotNull] FormulaParser.AddSubContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.addSub"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAddSub([NotNull] FormulaParser.AddSubContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.stringExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStringExpr([NotNull] FormulaParser.StringExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.stringExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStringExpr([NotNull] FormulaParser.StringExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.multExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMultExpr([NotNull] FormulaParser.MultExprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.multExpr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMultExpr([NotNull] FormulaParser.MultExprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.exponent"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExponent([NotNull] FormulaParser.ExponentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.exponent"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExponent([NotNull] FormulaParser.ExponentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.unaryExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUnaryExpression([NotNull] FormulaParser.UnaryExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.unaryExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUnaryExpression([NotNull] FormulaParser.UnaryExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.minus"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMinus([NotNull] FormulaParser.MinusContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.minus"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMinus([NotNull] FormulaParser.MinusContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.plus"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPlus([NotNull] FormulaParser.PlusContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.plus"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPlus([NotNull] FormulaParser.PlusContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.not"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNot([NotNull] FormulaParser.NotContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.not"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNot([NotNull] FormulaParser.NotContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>operandExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOperandExpression([NotNull] FormulaParser.OperandExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>operandExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOperandExpression([NotNull] FormulaParser.OperandExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>literalExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLiteralExpression([NotNull] FormulaParser.LiteralExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>literalExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLiteralExpression([NotNull] FormulaParser.LiteralExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>functionExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunctionExpression([NotNull] FormulaParser.FunctionExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>functionExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunctionExpression([NotNull] FormulaParser.FunctionExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.collection"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCollection([NotNull] FormulaParser.CollectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.collection"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCollection([NotNull] FormulaParser.CollectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.doubleComplex"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDoubleComplex([NotNull] FormulaParser.DoubleComplexContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.doubleComplex"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDoubleComplex([NotNull] FormulaParser.DoubleComplexContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.token"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterToken([NotNull] FormulaParser.TokenContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.token"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitToken([NotNull] FormulaParser.TokenContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.attribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAttribute([NotNull] FormulaParser.AttributeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.attribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAttribute([NotNull] FormulaParser.AttributeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.field"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterField([NotNull] FormulaParser.FieldContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.field"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitField([NotNull] FormulaParser.FieldContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.parens"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParens([NotNull] FormulaParser.ParensContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.parens"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParens([NotNull] FormulaParser.ParensContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.array"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArray([NotNull] FormulaParser.ArrayContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.array"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArray([NotNull] FormulaParser.ArrayContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.eNotation"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterENotation([NotNull] FormulaParser.ENotationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.eNotation"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitENotation([NotNull] FormulaParser.ENotationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.number"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNumber([NotNull] FormulaParser.NumberContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.number"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNumber([NotNull] FormulaParser.NumberContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.string"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterString([NotNull] FormulaParser.StringContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.string"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitString([NotNull] FormulaParser.StringContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.boolean"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBoolean([NotNull] FormulaParser.BooleanContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.boolean"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBoolean([NotNull] FormulaParser.BooleanContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunction([NotNull] FormulaParser.FunctionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunction([NotNull] FormulaParser.FunctionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.optionalParam"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptionalParam([NotNull] FormulaParser.OptionalParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.optionalParam"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptionalParam([NotNull] FormulaParser.OptionalParamContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void EnterEveryRule([NotNull] Antlr4.Runtime.ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void ExitEveryRule([NotNull] Antlr4.Runtime.ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
