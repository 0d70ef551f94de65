using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    /// <summary>
    /// The distributed procesing service is too busy, due to the amount of jobs.
    /// </summary>
    [Serializable]
    public class DPSTooBusyException : DPSException
    {
        public DPSTooBusyException() : base() { }
        public DPSTooBusyException(string message) : base(message) { }
        public DPSTooBusyException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Deserialization calls this constructor; without it the exception cannot cross process
        /// boundaries and throws a SerializationException instead.
        /// </summary>
        public DPSTooBusyException(SerializationInfo info, StreamingContext context) : base(info, context) { } 
    }
}
