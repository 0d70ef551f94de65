namespace Obnevio.Workflow.ComponentModel.IO
{
    /// <summary>
    /// Enumerates the errors that can occur using workflow I/O classes.
    /// </summary>
    public enum WorkflowIOErrorCode
    {
        /// <summary>
        /// The error code for an unexpected exception occurred that doesn't fall into the expected category of errors.
        /// </summary>
        Unknown = 0,
        Error,
    }
}
