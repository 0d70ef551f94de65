using System.Drawing.Design;

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// The property-grid editor that RoutingActivityOptions names; nothing in the product shows a property grid of it
    /// (its edit panel is RoutingOptionsEditControl), so it keeps UITypeEditor's own behaviour, as LookupTrusteeEditor does.
    /// </summary>
    public class RoutingOptionsTypeEditor : UITypeEditor
    {
    }
}
