namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the connection error details returned by the connection validator.
    /// </summary>
    public class LFConnectionError
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the message for connection errors.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the redirect id for connection errors.
        /// </summary>
        public int RedirectId { get; set; }

        /// <summary>
        /// Gets or sets a boolean indicating whether current connection results in error.
        /// </summary>
        public bool IsError { get; set; }

        #endregion
    }
}
