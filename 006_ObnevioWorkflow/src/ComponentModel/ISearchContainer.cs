namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>The designer's search criteria pane (SearchContainer).</summary>
    public interface ISearchContainer
    {
    }
}
