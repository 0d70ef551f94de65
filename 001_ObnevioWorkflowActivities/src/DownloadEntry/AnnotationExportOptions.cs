/*
 * Flags for which annotations export: Redactions is 1, AllOther 2, and All is 3.
 */
using System;
using System.Workflow.ComponentModel.Design;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    #region AnnotationExportOptions
    [Flags]
    public enum AnnotationExportOptions
    {
        None = 0,
        Redactions = 1,
        AllOther = 2,
        All = AllOther | Redactions,
    }
    #endregion
}
