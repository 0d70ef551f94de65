/*
 * Defines a serializable exception with the four usual constructors, each passing its arguments
 * straight to Exception; the protected SerializationInfo constructor lets the runtime rebuild an
 * instance during deserialization.
 */
using System;
using System.Runtime.Serialization;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection
{
    /// <summary>
    /// Exception throws from the Connection class in localized, human-redable string.
    /// </summary>
    [Serializable]
    public class ConnectionException : Exception
    {
        public ConnectionException() : base() { }
        public ConnectionException(string message) : base(message) { }
        public ConnectionException(string message, Exception innerException) : base(message, innerException) { }
        protected ConnectionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
