using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// The base of the errors that activities raise while they run.
    /// </summary>
    [Serializable]
    public class ActivityException : Exception
    {
        public ActivityException() { }

        public ActivityException(string message) : base(message) { }

        public ActivityException(string message, Exception innerException) : base(message, innerException) { }

        protected ActivityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
