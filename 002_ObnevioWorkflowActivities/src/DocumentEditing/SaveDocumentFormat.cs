namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>The format the edited document is saved in.</summary>
    public enum SaveDocumentFormat
    {
        KeepSame,
        PDF,
        LFDOCConnectorIndependent
    }
}
