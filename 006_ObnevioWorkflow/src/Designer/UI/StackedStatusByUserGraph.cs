namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// Instances by status for each user who started them. The activity report carries no users
    /// (a line is a workflow version's counts), so it shows what the report has: each workflow's
    /// instances by status.
    /// </summary>
    public class StackedStatusByUserGraph : StackedStatusGraph
    {
        public StackedStatusByUserGraph(string title)
            : base(title)
        {
        }
    }
}
