using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Connection;

namespace Obnevio.Workflow.Activities.DebugOnly
{
    /// <summary>
    /// This is the proxy for the activity.
    /// </summary>
    [ProxyFor(typeof(DebugTaskActivity))]
    [DesignerVisible(false)]
    [BlankSummary]
    public class DebugTaskActivityProxy : SingleEntryActivityProxy
    {

    }
}
