using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.IO
{
    /// <summary>
    /// Exception from file or directory operations that use System.IO namespace.
    /// </summary>
    [Serializable]
    public class WorkflowIOException : Exception
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public WorkflowIOException()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        public WorkflowIOException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        public WorkflowIOException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Constructor - protected for serialization.
        /// </summary>
        protected WorkflowIOException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the corresponding <see cref="WorkflowIOException"/> for the specified
        /// error code.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        public static WorkflowIOException Create(WorkflowIOErrorCode errorCode)
        {
            // Passes no inner exception, so the result carries only what the error code yields.
            return Create(errorCode, null);
        }

        /// <summary>
        /// Gets the corresponding <see cref="WorkflowIOException"/> for the specified
        /// error code.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="innerException">The inner exception.</param>
        public static WorkflowIOException Create(WorkflowIOErrorCode errorCode, Exception innerException)
        {
            // Every error code currently yields null, so callers that throw the result of Create
            // get a NullReferenceException rather than this type.
            return null;
        }

        #endregion
    }
}
