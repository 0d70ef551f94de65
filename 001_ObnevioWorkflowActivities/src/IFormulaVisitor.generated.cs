using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using IToken = Antlr4.Runtime.IToken;

/// <summary>
/// This interface defines a complete generic visitor for a parse tree produced
/// by <see cref="FormulaParser"/>.
/// </summary>
/// <typeparam name="Result">The return type of the visit operation.</typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.5.1")]
[System.CLSCompliant(false)]
public interface IFormulaVisitor<Result> : IParseTreeVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.formula"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFormula([NotNull] FormulaParser.FormulaContext context);

	/// <summary>
	/// Visit a parse tree produced by the <c>expr</c>
	/// labeled alternative in <see cref="FormulaParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExpr([NotNull] FormulaParser.ExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.andOrExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitAndOrExpr([NotNull] FormulaParser.AndOrExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.boolExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBoolExpr([NotNull] FormulaParser.BoolExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.addSub"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitAddSub([NotNull] FormulaParser.AddSubContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.stringExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitStringExpr([NotNull] FormulaParser.StringExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.multExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitMultExpr([NotNull] FormulaParser.MultExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.exponent"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExponent([NotNull] FormulaParser.ExponentContext context);

	/// <summary>
	/// Visit a parse tree produced by the <c>unaryExpression</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUnaryExpression([NotNull] FormulaParser.UnaryExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>minus</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitMinus([NotNull] FormulaParser.MinusContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>plus</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitPlus([NotNull] FormulaParser.PlusContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>not</c>
	/// labeled alternative in <see cref="FormulaParser.unaryExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitNot([NotNull] FormulaParser.NotContext context);

	/// <summary>
	/// Visit a parse tree produced by the <c>operandExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOperandExpression([NotNull] FormulaParser.OperandExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>literalExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLiteralExpression([NotNull] FormulaParser.LiteralExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>functionExpression</c>
	/// labeled alternative in <see cref="FormulaParser.operand"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFunctionExpression([NotNull] FormulaParser.FunctionExpressionContext context);

	/// <summary>
	/// Visit a parse tree produced by the <c>collection</c>
	/// labeled alternative in <see cref="FormulaParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitCollection([NotNull] FormulaParser.CollectionContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>doubleComplex</c>
	/// labeled alternative in <see cref="FormulaParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDoubleComplex([NotNull] FormulaParser.DoubleComplexContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.token"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitToken([NotNull] FormulaParser.TokenContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.attribute"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitAttribute([NotNull] FormulaParser.AttributeContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.field"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitField([NotNull] FormulaParser.FieldContext context);

	/// <summary>
	/// Visit a parse tree produced by the <c>parens</c>
	/// labeled alternative in <see cref="FormulaParser.parenthesized"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitParens([NotNull] FormulaParser.ParensContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>array</c>
	/// labeled alternative in <see cref="FormulaParser.parenthesized"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitArray([NotNull] FormulaParser.ArrayContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.eNotation"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitENotation([NotNull] FormulaParser.ENotationContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>number</c>
	/// labeled alternative in <see cref="FormulaParser.simpleLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitNumber([NotNull] FormulaParser.NumberContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>string</c>
	/// labeled alternative in <see cref="FormulaParser.simpleLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitString([NotNull] FormulaParser.StringContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>boolean</c>
	/// labeled alternative in <see cref="FormulaParser.simpleLiteral"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBoolean([NotNull] FormulaParser.BooleanContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.function"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFunction([NotNull] FormulaParser.FunctionContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="FormulaParser.optionalParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOptionalParam([NotNull] FormulaParser.OptionalParamContext context);
}
