namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>The kind of cost a performance warning of the validation names (CreateLinkActivityProxy passes 3 for the same queueing warning).</summary>
    public enum PerformanceCategories
    {
        Queueing = 3
    }
}
