/*
 * Journal entry body formats: plain text, 0 and default, or HTML.
 */
namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public enum JournalEntryType
    {
        [CommonWorkflowDisplayName("Text")]
        PlainText,
        [CommonWorkflowDisplayName("Html")]
        Html
    }
}
