/*
 * Reports the current page and updates the control for a given page number.
 */
namespace Obnevio.Workflow.Activities.PDF.UI
{
    public interface ISupportPaging
    {
        void UpdateControlBasedOnPage(int page);

        int CurrentPage { get; }
    }
}
