/*
 * Designer-side proxy for one branch of an alternative-routing activity, published as a plain
 * sequence activity whose children become the branch body. The constructor limits where the branch
 * may be placed and marks it as required by its parent. The branch also reports itself as not
 * guaranteed to run, and that flag is hidden from the property grid.
 */
using Obnevio.Workflow;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Deadline
{
    // Represents the AlternativeRoutingBranchProxy
    // The AlternativeRoutingBranch itself must be a composite activity that can have child activities
    [Obnevio.Workflow.ComponentModel.ProxyFor(typeof(System.Workflow.Activities.SequenceActivity))]
    [SRDisplayName("AlternativeRoutingBranch_Name")]
    [SRDescription("AlternativeRoutingBranch_Desc")]
    [CommonWorkflowCategory("CategoryAdvanced")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    [SRBitmap("branchAlternative")]
    [HelpTopic("Primary Branch")]
    [BlankSummary]    
    public class AlternativeRoutingBranchProxy : Obnevio.Workflow.ComponentModel.CompositeActivityProxyEx
    {
        public AlternativeRoutingBranchProxy()
            : base()
        {
            // Restricts placement to inside an alternative-routing activity proxy, in addition to
            // anything the base constructor allows.
            AddAllowedParentType(typeof(AlternativeRoutingActivityProxy));
            IsRequiredByParent = true;
        }

        [System.ComponentModel.Browsable(false)]
        public override bool IsGuaranteedToRun { get { return false; } }
    }
}
