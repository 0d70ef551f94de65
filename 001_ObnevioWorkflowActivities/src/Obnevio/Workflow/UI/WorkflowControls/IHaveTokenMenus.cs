using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI.WorkflowControls
{
    /// <summary>An input control with token menus of its own, which offer the tokens of the activity given.</summary>
    public interface IHaveTokenMenus
    {
        void SetProxyTokens(IActivityProxyEx activity);
    }
}
