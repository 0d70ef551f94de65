namespace Obnevio.Workflow.ComponentModel.Search
{
    /// <summary>The unit of the span a recent activity search looks back over.</summary>
    public enum SearchTimeUnit
    {
        Minutes,
        Hours,
        Days,
    }
}
