namespace Obnevio.Workflow.ComponentModel.IO
{
    /// <summary>
    /// Enumerates the path format types that a Workflow Volume supports.
    /// </summary>
    public enum WFVolumePathType
    {
        /// <summary>
        /// The path is an absolute windows path to the item.
        /// </summary>
        Windows,

        /// <summary>
        /// The path uses a Workflow URL scheme to identify the item.
        /// </summary>
        Workflow
    }
}
