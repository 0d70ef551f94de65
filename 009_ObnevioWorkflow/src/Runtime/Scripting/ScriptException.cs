using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Runtime.Scripting
{
    /// <summary>
    /// Scripting errors.
    /// When used, the script will be terminated.  This exception is not intended to be used in expected user errors.
    /// It is generally intended to be used to indicate that the script engine or spooling commands has failed.
    /// </summary>
    [Serializable]
    public class ScriptException : Exception
    {
        /// <summary>
        /// Gets or sets whether the workflow instance should be terminated.
        /// </summary>
        public bool TerminateWorkflow { get; set; }

        /// <summary>
        /// If TerminateWorkflow is true, this specifies the termination message.
        /// </summary>
        public string TerminationReason { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ScriptException() { }

        /// <summary>
        /// Constructor
        /// </summary>
        public ScriptException(string message) : base(message) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public ScriptException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Constructor
        /// </summary>
        protected ScriptException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
