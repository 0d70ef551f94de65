/*
 * Two document export types, 0 and 1; the Only names alias them, so both spellings store the same
 * number.
 */
using System;
using Obnevio.Project;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    #region DocumentExportType Enum
    /// <summary>
    /// Obnevio is 0, the default.
    /// </summary>
    public enum DocumentExportType
    {
        Obnevio,
        Electronic,
        OnlyImportedDocuments = Obnevio,
        OnlyElectronicDocuments = Electronic
    }
    #endregion
}
