/*
 * Keys for log entry values, numbered 0 to 10 by declaration order.
 */
namespace Obnevio.Workflow.Activities.Formula.Parser
{
    public enum LogKey
    {
        User,
        IP,
        Browser,
        Date,
        ToLog,
        AlreadyLogged,
        Error,
        BpId,
        HttpStatusCode,
        FunctionName,
        InputExpression,
    }
}
