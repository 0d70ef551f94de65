namespace Obnevio.Workflow.ComponentModel.IO
{
    /// <summary>
    /// Extension method helpers for WorkflowIO.
    /// </summary>
    public static class WorkflowIOExtensions
    {
        #region <<Methods>>

        /// <summary>
        /// Safely marks a file or directory for deletion so it won't throw an exception
        /// if the marking failed.
        /// </summary>
        public static void MarkForDeletionSafe(this WFFileSystemInfo info)
        {
            // Any failure, including a throw from Exists, is logged and swallowed, so callers
            // never see an exception from this method.
            try
            {
                // A null info or one whose target no longer exists is left alone without error.
                if (info != null && info.Exists)
                {
                    info.IsMarkedForDeletion = true;
                }
            }
            catch (System.Exception ex)
            {
                WfLog.HandleException(ex);             
            }
        }

        #endregion
    }
}
