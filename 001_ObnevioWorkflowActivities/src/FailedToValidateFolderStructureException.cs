/*
 * Defines the serializable activity exception raised when a folder path fails folder-structure
 * validation. Every constructor except the serialization one stores an error code in
 * Data["ErrorCode"]. That code is 298 when a folder was created and 292 otherwise.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Activities
{
    [Serializable()]
    public sealed class FailedToValidateFolderStructureException : ActivityException
    {
        public FailedToValidateFolderStructureException() : this(WER.FormatTrackingMessage(WFErr.FailedToValidateFolderStructure_Default)) { }

        public FailedToValidateFolderStructureException(bool createdFolder)
            : this(
                (
                    createdFolder 
                    ? WER.FormatTrackingMessage(WFErr.FailedToValidateFolderStructure_CreatedFolder)
                    : WER.FormatTrackingMessage(WFErr.FailedToValidateFolderStructure_Default))
            )
        {
            // The chained string constructor has already stored 292; this overwrites it with 298
            // when createdFolder is true.
            this.Data["ErrorCode"] = createdFolder ? 298 : 292;
        }
    
    
        public FailedToValidateFolderStructureException(string message)
            : base(message)
        {
            this.Data["ErrorCode"] = 292;
        }


        public FailedToValidateFolderStructureException(string message, Exception innerException)
            : base(message, innerException)
        {
            this.Data["ErrorCode"] = 292;
        }

        /// <summary>
        /// Used when deserializing; it sets no error code itself.
        /// </summary>
        public FailedToValidateFolderStructureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
