using Antlr4.Runtime.Misc;
using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;
using IToken = Antlr4.Runtime.IToken;

/// <summary>
/// This interface defines a complete listener for a parse tree produced by
/// <see cref="FormulaParser"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.5.1")]
[System.CLSCompliant(false)]
public interface IFormulaListener : IParseTreeListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.formula"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFormula([NotNull] FormulaParser.FormulaContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.formula"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFormula([NotNull] FormulaParser.FormulaContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterExpr([NotNull] FormulaParser.ExprContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitExpr([NotNull] FormulaParser.ExprContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.andOrExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAndOrExpr([NotNull] FormulaParser.AndOrExprContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.andOrExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAndOrExpr([NotNull] FormulaParser.AndOrExprContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.boolExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBoolExpr([NotNull] FormulaParser.BoolExprContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.boolExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBoolExpr([NotNull] FormulaParser.BoolExprContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.addSub"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAddSub([NotNull] FormulaParser.AddSubContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.addSub"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAddSub([NotNull] FormulaParser.AddSubContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.stringExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStringExpr([NotNull] FormulaParser.StringExprContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.stringExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStringExpr([NotNull] FormulaParser.StringExprContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.multExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMultExpr([NotNull] FormulaParser.MultExprContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.multExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMultExpr([NotNull] FormulaParser.MultExprContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.exponent"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterExponent([NotNull] FormulaParser.ExponentContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.exponent"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitExponent([NotNull] FormulaParser.ExponentContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>unaryExpression</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUnaryExpression([NotNull] FormulaParser.UnaryExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>unaryExpression</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUnaryExpression([NotNull] FormulaParser.UnaryExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>minus</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMinus([NotNull] FormulaParser.MinusContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>minus</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMinus([NotNull] FormulaParser.MinusContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>plus</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPlus([NotNull] FormulaParser.PlusContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>plus</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPlus([NotNull] FormulaParser.PlusContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>not</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterNot([NotNull] FormulaParser.NotContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>not</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitNot([NotNull] FormulaParser.NotContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>operandExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOperandExpression([NotNull] FormulaParser.OperandExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>operandExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOperandExpression([NotNull] FormulaParser.OperandExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>literalExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLiteralExpression([NotNull] FormulaParser.LiteralExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>literalExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLiteralExpression([NotNull] FormulaParser.LiteralExpressionContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>functionExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFunctionExpression([NotNull] FormulaParser.FunctionExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>functionExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFunctionExpression([NotNull] FormulaParser.FunctionExpressionContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>collection</c>
	/// labeled alternative in <see cref="FormulaParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCollection([NotNull] FormulaParser.CollectionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>collection</c>
	/// labeled alternative in <see cref="FormulaParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCollection([NotNull] FormulaParser.CollectionContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>doubleComplex</c>
	/// labeled alternative in <see cref="FormulaParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDoubleComplex([NotNull] FormulaParser.DoubleComplexContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>doubleComplex</c>
	/// labeled alternative in <see cref="FormulaParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDoubleComplex([NotNull] FormulaParser.DoubleComplexContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.token"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterToken([NotNull] FormulaParser.TokenContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.token"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitToken([NotNull] FormulaParser.TokenContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.attribute"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAttribute([NotNull] FormulaParser.AttributeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.attribute"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAttribute([NotNull] FormulaParser.AttributeContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.field"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterField([NotNull] FormulaParser.FieldContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.field"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitField([NotNull] FormulaParser.FieldContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>parens</c>
	/// labeled alternative in <see cref="FormulaParser.parenthesized"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterParens([NotNull] FormulaParser.ParensContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>parens</c>
	/// labeled alternative in <see cref="FormulaParser.parenthesized"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitParens([NotNull] FormulaParser.ParensContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>array</c>
	/// labeled alternative in <see cref="FormulaParser.parenthesized"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterArray([NotNull] FormulaParser.ArrayContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>array</c>
	/// labeled alternative in <see cref="FormulaParser.parenthesized"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitArray([NotNull] FormulaParser.ArrayContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.eNotation"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterENotation([NotNull] FormulaParser.ENotationContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.eNotation"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitENotation([NotNull] FormulaParser.ENotationContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>number</c>
	/// labeled alternative in <see cref="FormulaParser.simpleLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterNumber([NotNull] FormulaParser.NumberContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>number</c>
	/// labeled alternative in <see cref="FormulaParser.simpleLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitNumber([NotNull] FormulaParser.NumberContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>string</c>
	/// labeled alternative in <see cref="FormulaParser.simpleLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterString([NotNull] FormulaParser.StringContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>string</c>
	/// labeled alternative in <see cref="FormulaParser.simpleLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitString([NotNull] FormulaParser.StringContext context);
	/// <summary>
	/// Enter a parse tree produced by the <c>boolean</c>
	/// labeled alternative in <see cref="FormulaParser.simpleLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBoolean([NotNull] FormulaParser.BooleanContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>boolean</c>
	/// labeled alternative in <see cref="FormulaParser.simpleLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBoolean([NotNull] FormulaParser.BooleanContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.function"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFunction([NotNull] FormulaParser.FunctionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.function"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFunction([NotNull] FormulaParser.FunctionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="FormulaParser.optionalParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOptionalParam([NotNull] FormulaParser.OptionalParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="FormulaParser.optionalParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOptionalParam([NotNull] FormulaParser.OptionalParamContext context);
}
