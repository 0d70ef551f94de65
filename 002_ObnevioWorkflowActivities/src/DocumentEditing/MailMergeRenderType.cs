namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>How a merge field's value is put into the document.</summary>
    public enum MailMergeRenderType
    {
        Standard,
        Checkbox,
        Barcode
    }
}
