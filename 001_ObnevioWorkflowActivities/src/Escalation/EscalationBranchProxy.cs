/*
 * Designer proxy for a SequenceActivity branch that may only be placed inside an
 * EventSequenceProxy, where its parent requires it. It always reports itself as guaranteed to run,
 * and that property is hidden from the property grid.
 */
using System.ComponentModel;
using System.Workflow.Activities;

using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Activities.Escalation
{
    [ProxyFor(typeof(SequenceActivity))]
    [SRDisplayName("EscalationBranchBranch_Name")]
    [SRDescription("EscalationBranchBranch_Desc")]
    [CommonWorkflowCategory("CategoryAdvanced")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [SRBitmap("branchEscalation")]
    [HelpTopic("Primary Escalation Branch")]
    [BlankSummary]
    public class EscalationBranchProxy : CompositeActivityProxyEx
    {
        public EscalationBranchProxy()
        {
            AddAllowedParentType(typeof(EventSequenceProxy));
            IsRequiredByParent = true;
        }

        [Browsable(false)]
        public override bool IsGuaranteedToRun
        {
            get
            {
                return true;
            }
        }
    }
}
