using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Proxies
{
    /// <summary>The root of the workflows made in the designer.</summary>
    [Obnevio.ComponentModel.DesignerVisible(false)]
    public class LfSequentialWorkflowProxyBase : SequentialWorkflowActivityProxy
    {
    }

    /// <summary>The root the designer gives a new workflow; files keep it as their root element.</summary>
    [Obnevio.ComponentModel.DesignerVisible(false)]
    public class LfSequentialWorkflowProxy : LfSequentialWorkflowProxyBase
    {
    }
}
