using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Runtime.Forms
{
    /// <summary>
    /// Forms not configured exception
    /// </summary>
    [Serializable]
    public class FormsServerNotConfiguredException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FormsServerNotConfiguredException(string host, Exception innerError)
            : base(
                WER.FormatErrorMessage( 757, host ),
                innerError )
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        protected FormsServerNotConfiguredException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
