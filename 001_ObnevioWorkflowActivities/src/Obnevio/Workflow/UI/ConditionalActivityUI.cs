using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>The shape of a decision: its conditional branches stand side by side.</summary>
    public class ConditionalActivityUI : HorizontalCompositeActivityUI
    {
        public ConditionalActivityUI(ICompositeActivityProxyEx activity)
            : base(activity)
        {
        }
    }
}
