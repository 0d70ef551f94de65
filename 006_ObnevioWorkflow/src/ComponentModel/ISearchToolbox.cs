namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>The designer's search toolbox (quick searches, saved searches, published workflows).</summary>
    public interface ISearchToolbox
    {
        /// <summary>The quick search of the activity of the last minutes, hours or days.</summary>
        IRecentActivitySearchItem RecentActivitySearchItem { get; }
    }

    /// <summary>The search toolbox's quick search of recent activity.</summary>
    public interface IRecentActivitySearchItem
    {
    }
}
