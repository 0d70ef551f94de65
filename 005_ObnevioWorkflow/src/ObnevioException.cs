using System;

namespace Obnevio.Workflow
{
    /// <summary>
    /// An error of the workflow product with its numeric error code and the code of the part that
    /// raised it (for example "WF").
    /// </summary>
    public class ObnevioException : InvalidOperationException
    {
        public ObnevioException(string message)
            : base(message)
        {
        }

        public ObnevioException(string message, int errorCode, string assemblyCode)
            : this(message, errorCode, assemblyCode, null)
        {
        }

        public ObnevioException(string message, int errorCode, string assemblyCode, Exception innerException)
            : base(message, innerException)
        {
            this.ErrorCode = errorCode;
            this.AssemblyCode = assemblyCode;
        }

        public int ErrorCode { get; private set; }

        public string AssemblyCode { get; private set; }
    }
}
