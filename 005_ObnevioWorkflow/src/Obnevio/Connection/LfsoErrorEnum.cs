using System;

namespace Obnevio.Connection
{
    /// <summary>
    /// Error codes for error responses from the LfssSession.
    /// These are reported as System.Exception.HResult values in the exceptions thrown by the LfssSession methods.
    /// </summary>
    public enum LfsoErrorEnum
    {
        /// <summary>
        /// The host serving the repository didn't respond to the request system.
        /// </summary>
        NoResponse = 780,

        /// <summary>
        /// The response from the server was not appropriate for this request. This is
        /// especially an issue when the request was a redirect to a different host,
        /// since redirects are not supported.
        /// </summary>
        BadResponse = 781,

        /// <summary>
        /// The operation timed out before it could complete.
        /// </summary>
        OperationTimedOut = 784,

        /// <summary>
        /// The LfssSession's connection is not valid for use by the current thread.
        /// This means that 1) connections should not be shared among threads to perform concurrent operations,
        /// and 2) that connections may not be disconnected or close by threads other than the one that opened them.
        /// </summary>
        InvalidConnection = 790,

        /// <summary>
        /// The host that was supposed to serve the repository couldn't be reached.
        /// The specified domain, hostname, or IP address could not be resolved.
        /// </summary>
        CouldNotConnect = 797,

        /// <summary>
        /// The requested annotation was not found.
        /// </summary>
        AnnotationNotFound = 1099,

        /// <summary>
        /// The specified SeqCount could not be found in the database.
        /// </summary>
        SequenceNumberNotFound = 1043,

        /// <summary>
        /// The names LFSOException and its callers give the codes above.
        /// </summary>
        LFSOEXCEPTIONNOHTTPCALL = NoResponse,
        LFSOEXCEPTIONBADHTTPCALL = BadResponse,
        LFSOEXCEPTION_OPERATIONTIMEDOUT = OperationTimedOut,
        LFSOEXCEPTION_SERVERDISCONNECT = CouldNotConnect,
        LfsoErrorIvalidAnnotation = AnnotationNotFound,
    }
}
