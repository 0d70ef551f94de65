/*
 * Two document export styles; ExportContents and ExportAllPages alias Copy, so all three equal 1.
 */
using System;
using Obnevio.Project;
using Obnevio.RepositoryAccess;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    #region DocumentExportStyle Enum
    public enum DocumentExportStyle
    {
        Shortcut,
        Copy,
        ExportContents = Copy,
        ExportAllPages = Copy
    }
    #endregion
}
