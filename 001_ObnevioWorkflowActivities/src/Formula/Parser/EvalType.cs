/*
 * Formula result types, each with a display-name key; UNDEFINED is 0 though listed last, and
 * UNKNOWN is 1 with the rest following as 2 to 7.
 */
namespace Obnevio.Workflow.Activities.Formula.Parser
{
    /// <summary>
    /// Represents the type of a formula evaluation result value
    /// </summary>
    public enum EvalType
    {
        [SRDisplayName("Formula_DataType_Unknown")]
        UNKNOWN = 1,
        [SRDisplayName("Formula_DataType_String")]
        STRING,
        [SRDisplayName("Formula_DataType_Double")]
        DECIMAL,
        [SRDisplayName("Formula_DataType_Boolean")]
        BOOL,
        [SRDisplayName("Formula_DataType_Date")]
        DATE,
        [SRDisplayName("Formula_DataType_Array")]
        ARRAY,
        [SRDisplayName("Formula_DataType_DateTime")]
        DATETIME,
        /// <summary>
        /// Because UNDEFINED is 0, an unset EvalType reads as UNDEFINED, not UNKNOWN.
        /// </summary>
        [SRDisplayName("Formula_DataType_Undefined")]
        UNDEFINED = 0
    };
}
