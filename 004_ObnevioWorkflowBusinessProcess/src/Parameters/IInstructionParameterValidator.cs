/*
 * Validates a string value for an instruction parameter, returning the result as a bool and
 * message text through error.
 */
namespace Obnevio.Workflow.BusinessProcess.Parameters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IInstructionParameterValidator
    {
        bool ValidateParameter(InstructionParameter startingParameter, string parameterValue, out string error);
    }
}
