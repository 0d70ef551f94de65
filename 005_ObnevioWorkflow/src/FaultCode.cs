using System.ServiceModel;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Specifies the reason for a failure of a method.
    /// </summary>
    public enum FaultCode
    {
        /// <summary>
        /// Unknown failure reason.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// A generic database error. Most serious exceptions in the database will cause this exception
        /// code.
        /// </summary>
        GenericSqlFault = 1,

        /// <summary>
        /// An attempt to perform an operation that is not valid given the current object state.
        /// </summary>
        InvalidOperation,

        /// <summary>
        /// Attempt to perform an operation that is valid in the API, but is not supported on this
        /// Workflow server version.
        /// </summary>
        NotSupported,

        /// <summary>
        /// An attempt to perform an operation that was part of the API but is not yet implemented.
        /// </summary>
        NotImplemented,

        /// <summary>
        /// A method argument is not supported or valid.
        /// </summary>
        Argument,

        /// <summary>
        /// An object in the database cannot be found by the server. Certain exceptions will return this
        /// code to indicate an object does not exist in the database. For example, attempting to remove
        /// a security role that does not exist.
        /// </summary>
        ObjectNotFound,

        /// <summary>
        /// The server session does not have the appropriate credentials to perform the desired operation.
        /// </summary>
        AccessDenied,

        /// <summary>
        /// The server rejected the method call, indicating a dropped connection.
        /// </summary>
        /// <remarks>
        /// In some cases, the server may be able to notify the client about the dropped connection
        /// with this fault code. In other cases, the server is un-reachable and the client will
        /// receive a CommunicationException.
        /// </remarks>
        ConnectionReset,

        /// <summary>
        /// If the workflow is running, it can't be deleted or moved, so we throw this exception.
        /// </summary>
        WorkflowStillRunning = 16,

        /// <summary>
        /// The request cannot be carried out as the caller sent it; sending it again will fail again.
        /// </summary>
        Sender
    }
}
