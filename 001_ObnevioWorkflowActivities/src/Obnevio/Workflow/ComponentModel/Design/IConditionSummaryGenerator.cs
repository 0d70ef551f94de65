namespace Obnevio.Workflow.ComponentModel.Design
{
    /// <summary>
    /// A service (asked of the activity as IServiceProvider) that words the summary of a condition's
    /// property itself, e.g. the routing activity's condition target.
    /// </summary>
    public interface IConditionSummaryGenerator
    {
        /// <summary>False (summary empty) when the property is not one it words.</summary>
        bool ProvidesSummary(string property, int? index, IConditionNode conditionNode, out string summary);
    }
}
