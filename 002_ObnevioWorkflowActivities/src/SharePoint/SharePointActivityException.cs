using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// The exception raised when a SharePoint activity fails.
    /// </summary>
    [Serializable]
    public sealed class SharePointActivityException : ExternalException
    {
        /// <summary>
        /// Initializes a new instance with the given message.
        /// </summary>
        /// <param name="message">The error message.</param>
        public SharePointActivityException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance with the given message and error code.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="errorCode">The error code.</param>
        public SharePointActivityException(string message, int errorCode)
            : base(message, errorCode)
        {
        }

        /// <summary>
        /// Initializes a new instance with the given message and inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="innerException">The exception that caused this one.</param>
        public SharePointActivityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance from serialized data.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        public SharePointActivityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
