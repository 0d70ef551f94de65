using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Runtime.Forms
{
    /// <summary>
    /// Represents error as specified in a FLOWS API XML response
    /// </summary>
    [Serializable]
    public class FormsApiException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">API message</param>
        /// <param name="innerError">Inner exception</param>
        public FormsApiException(string message, Exception innerError) : base(message, innerError) {}

        /// <summary>
        /// Constructor
        /// </summary>
        protected FormsApiException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
