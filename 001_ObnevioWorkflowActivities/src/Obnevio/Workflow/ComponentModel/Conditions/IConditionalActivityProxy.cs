using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel.Conditions
{
    /// <summary>An activity proxy whose condition the designer edits.</summary>
    public interface IConditionalActivityProxy
    {
        CompositeConditionEx Condition { get; }
    }
}
