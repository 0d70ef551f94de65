/*
 * Numbered formula error codes, the parsing one at 1000 and evaluation ones after, each mapped to
 * a display-name key; explicit anchors fix some values and the rest count up from them, leaving
 * gaps.
 */
namespace Obnevio.Workflow.Activities.Formula.Parser
{
    /// <summary>
    /// Error codes that formula parsing and evaluation would throw. 
    /// </summary>
    public enum FormulaErrorCode
    {
        #region Parsing

        /// <summary>
        /// InvalidExpression, 1000, is the only parse-time code.
        /// </summary>
        [SRDisplayName("Formula_InvalidExpression")]
        InvalidExpression = 1000,

        #endregion

        #region evaluating

        /// <summary>
        /// From 1001, DivideByZero2 follows as 1002 with the same message key, 1003 is skipped,
        /// InvalidParameterValue restarts at 1004 and counts to InvalidArgumentCount2 at 1007, and
        /// ParserError and NoMemberFoundForFormulaField take 1008 and 1009.
        /// </summary>
        [SRDisplayName("Formula_DivideByZero")]
        DivideByZero = 1001,
        // FormulaEvaluateZero
        [SRDisplayName("Formula_DivideByZero")]
        DivideByZero2,
        // DATEDIF_InvalidParameterValue
        [SRDisplayName("Formula_InvalidParameterValue")]
        InvalidParameterValue = 1004,
        // DATEDIFF_InvalidDatesComparison
        [SRDisplayName("Formula_DATEDIF_InvalidDatesComparison")]
        InvalidDatesComparison,
        // FormulaInvalidValue3
        [SRDisplayName("Formula_InvalidArgumentCount")]
        InvalidArgumentCount,
        // FormulaInvalidValue
        [SRDisplayName("Formula_InvalidArgumentCount")]
        InvalidArgumentCount2,
        // FormulaInvalidValue7
        [SRDisplayName("Formula_ParserError")]
        ParserError = 1008,

        // FormulaNoField
        [SRDisplayName("Formula_NoMemberFoundForFormulaField")]
        NoMemberFoundForFormulaField,

        // FormulaInvalidValue2
        [SRDisplayName("Formula_InvalidLogicalValue")]
        InvalidLogicalValue = 1011,
        // Error in parsing number
        [SRDisplayName("Formula_InvalidNumericValue")]
        InvalidNumericValue,
        // FormulaInvalidDate 
        [SRDisplayName("Formula_InvalidDateValue")]
        InvalidDateValue,
        // FormulaInvalidValue5
        [SRDisplayName("Formula_InvalidIntegerValue")]
        InvalidIntegerValue,
        // FormulaInvalidValue6
        [SRDisplayName("Formula_IndexOutOfRange")]
        IndexOutOfRange,

        // FormulaCycle
        [SRDisplayName("Formula_DependencyCycleExists")]
        DependencyCycleExists,

        /// <summary>
        /// With InvalidLogicalValue at 1011, 1010 is unused and this member lands on 1017;
        /// inserting a member above it would push it to 1018, the value of UnknownTokenType.
        /// </summary>
        [SRDisplayName("Formula_FunctionNotInLibrary")]
        FunctionNotInLibrary,

        // FormulaInvalidValue4
        [SRDisplayName("Formula_UnknownTokenType")]
        UnknownTokenType = 1018,
        #endregion

    }
}
