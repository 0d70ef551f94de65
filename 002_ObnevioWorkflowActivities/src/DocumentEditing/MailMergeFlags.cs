namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>How a mail merge item runs: the Word merge settings it clears and the merge engine's cleanup options.</summary>
    [System.Flags]
    public enum MailMergeFlags
    {
        None = 0,
        ClearMergeSettings = 1,
        UseNonMergeFields = 2,
        MergeDuplicateRegions = 4,
        RemoveEmptyParagraphs = 8,
        RemoveUnusedRegions = 16,
        RemoveUnusedFields = 32,
        RemoveContainingFields = 64,
        RemoveStaticFields = 128
    }
}
