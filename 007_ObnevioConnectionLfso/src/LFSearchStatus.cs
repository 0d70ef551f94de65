namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the status of a search.
    /// </summary>
    public enum LFSearchStatus
    {
        /// <summary>
        /// The search is in progress.
        /// </summary>
        InProgress = 1,
        /// <summary>
        /// The search finished.
        /// </summary>
        Finished,
        /// <summary>
        /// The indices are corrupted.
        /// </summary>
        IndicesCorrupt,
        /// <summary>
        /// Other error.
        /// </summary>
        OtherError,
        /// <summary>
        /// The search was canceled.
        /// </summary>
        Canceled,
        /// <summary>
        /// There is no current search.
        /// </summary>
        NoSearch
    }
}
