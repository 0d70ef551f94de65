/*
 * Describes the designer side of AlternativeRoutingActivity801: display name, icon, help topic and
 * the UI class. A new instance starts with one branch followed by one timer. At least two children
 * are required, and timer is the type offered when a child is added.
 */
using System.ComponentModel;
using System.ServiceModel;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

using Obnevio.RepositoryAccess;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.UI;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Deadline
{
    [ProxyFor(typeof(AlternativeRoutingActivity801))]
    [SRDisplayName("AlternativeRoutingActivity_Name")]
    [SRDescription("AlternativeRoutingActivity_Desc")]
    [CommonWorkflowCategory("CategoryFlowControl")]
    [SRBitmap("alternativeRouting")]
    [HelpTopic("Deadline")]
    [ActivityUI(typeof(AlternativeRoutingActivityUI))]
    [BlankSummary]
    public sealed class AlternativeRoutingActivityProxy : CompositeActivityProxyEx
    {
        public AlternativeRoutingActivityProxy()
            : base()
        {
            // The timer proxy is registered as an allowed child type and is also the default child
            // type.
            this.AddAllowedChildType(typeof(AlternativeRoutingTimerProxy));
            this.AddInitialChildActivity(typeof(AlternativeRoutingBranchProxy), 1);
            this.AddInitialChildActivity(typeof(AlternativeRoutingTimerProxy), 1);
            // The minimum of two matches the initial branch plus timer. The designer drawing
            // indexes the second child unconditionally.
            this.MinimumChildCount = 2;
            this.DefaultChildType = typeof(AlternativeRoutingTimerProxy);
            this.PublishChildContainer = false;
        }

        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            // Fixed execution style, hidden from the property grid.
            get { return ChildrenExecutionStyle.ExecuteInOrderBetweenEachStep; }
        }
    }
}
