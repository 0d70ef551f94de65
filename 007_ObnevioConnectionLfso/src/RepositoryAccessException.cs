using System;
using System.Linq;
using System.Runtime.Serialization;
using Obnevio;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents all the exceptions thrown by the SDK.
    /// </summary>
    [Serializable()]
    public class RepositoryAccessException : System.Runtime.InteropServices.ExternalException
    {
        /// <summary>
        /// Stored so ErrorCode and Error return the repository code, and kept across serialization
        /// under "CrError".
        /// </summary>
        private CrErrorEnum error;

        /// <summary>
        /// Initializes a new instance of the RepositoryAccessException class.
        /// </summary>
        /// <param name="error">The exception from a Repository Access service.</param>
        public RepositoryAccessException(CrErrorEnum error) : base(GetErrorMessage(error), (int)error)
        {
            // The code is also passed to the base as the HRESULT-style error code, with its text
            // as the message.
            this.error = error;
        }

        /// <summary>
        /// Create a new RepositoryAccessException from serialized data.
        /// </summary>
        protected RepositoryAccessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Must use the same key and int form as GetObjectData, or deserialization fails.
            this.error = (CrErrorEnum)info.GetInt32("CrError");
        }

        /// <summary>
        /// When overridden in a derived class, sets the SerializationInfo 
        /// with information about the exception.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("CrError", (int)error);
        }

        /// <summary>
        /// Error codes provide additional information about the exception.
        /// </summary>
        public override int ErrorCode
        {
            get
            {
                return (int)error;
            }
        }

        /// <summary>
        /// Returns the repository exception given from the server.
        /// </summary>
        public CrErrorEnum Error
        {
            get
            {
                return error;
            }
        }

        private static string GetErrorMessage(CrErrorEnum error)
        {
            return CrError.GetErrorString(error);
        }
    }
}
