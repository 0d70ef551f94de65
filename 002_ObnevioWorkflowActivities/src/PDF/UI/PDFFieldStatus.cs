/*
 * Two-state field status. Disable is 0, so it is the default.
 */
namespace Obnevio.Workflow.Activities.PDF.UI
{
    public enum PDFFieldStatus
    {
        Disable,
        Enable
    }
}
