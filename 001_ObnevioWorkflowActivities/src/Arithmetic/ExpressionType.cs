namespace Obnevio.Workflow.Activities.Arithmetic
{
    /// <summary>
    /// Internal representation for the ArithmeticExpression component tokens.
    /// You should not need to instantiate an ExpressionType.
    /// </summary>
    internal enum ExpressionType
    {
        None,
        Add,
        Subtract,
        Multiply,
        Divide,
        Value,
        TokenValue,
        Sum,
        Average,
        Argument,
        LeftParenthesis,
        RightParenthesis
    }
}
