/*
 * Defines the exception type for condition activities, deriving from ActivityException and passing
 * every constructor, including the serialization one needed to rebuild a [Serializable] exception,
 * straight to its base.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Activities.Condition
{
    [Serializable]
    public class ConditionException : ActivityException
    {
        public ConditionException()
            : base()
        {
        }

        public ConditionException(string message)
            : base(message)
        {
        }

        public ConditionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ConditionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
