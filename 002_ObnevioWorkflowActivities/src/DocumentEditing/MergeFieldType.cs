namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>The type a merge value is converted to before it is merged (Default and String keep the text).</summary>
    public enum MergeFieldType
    {
        Default,
        String,
        Number,
        Integer,
        DateTime,
        Boolean
    }
}
