namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>The kinds of modification a Word document item makes.</summary>
    public enum ManipulationItemType
    {
        SimpleMerge,
        RegionMerge,
        FindReplace
    }
}
