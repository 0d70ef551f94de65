using System;

namespace Obnevio.Workflow
{
    /// <summary>
    /// The workflow server could not be reached.
    /// </summary>
    [Serializable]
    public class WorkflowServerNotFoundException : WFSOException
    {
        public WorkflowServerNotFoundException(string serverName, Exception inner)
            : base(string.Format("The workflow server '{0}' could not be reached: {1}", serverName, inner.Message), inner, true)
        {
        }

        protected WorkflowServerNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A connection to the workflow server broke off; it has to be made again.
    /// </summary>
    [Serializable]
    public class WorkflowConnectionResetException : WFSOException
    {
        public WorkflowConnectionResetException(Exception inner)
            : base(string.Format("The connection to the workflow server was reset: {0}", inner.Message), inner, true)
        {
        }

        protected WorkflowConnectionResetException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
