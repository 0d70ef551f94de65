namespace Obnevio.Workflow.Runtime.Scripting
{
    using System.Workflow.ComponentModel;

    /// <summary>
    /// An interface that can be implemented by deserialized types that need to perform callbacks. The logic within
    /// <c>Execute</c> can access anything that is currently available to the CLR during the callback, such as Workflow Runtime
    /// services.
    /// </summary>
    public interface IScriptCallbackCommand
    {
        string RequestId { get; }

        bool SendReply { get; }

        /// <summary>
        /// Runs with the current ActivityExecutionContext; the returned object is the callback's
        /// result.
        /// </summary>
        object Execute(ActivityExecutionContext context);
    }
}
