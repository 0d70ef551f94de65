/*
 * Designer branch of the conditional parallel activity, published as a plain sequence. Its
 * Condition decides at runtime whether the branch runs, and with no condition the branch always
 * runs.
 */
using Obnevio.ComponentModel;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.Condition
{
    /// <summary>
    /// ParallelifElse Branch Activity, used to evalaute expression/condition before executing child nodes.
    /// </summary>
    [ComponentModel.ProxyForAttribute(typeof(System.Workflow.Activities.SequenceActivity))]
    [SRDisplayNameAttribute("ConditionalParallelBranchActivity_Name")]
    [SRDescriptionAttribute("ConditionalParallelBranchActivity_Desc")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DefaultProperty("Condition")]
    [System.ComponentModel.Browsable(true)]
    [DesignerVisibleAttribute(true)]
    [SRBitmapAttribute("branchParallelConditional")]
    [HelpTopic("Branch Configuration Conditional Parallel Activity")]
    [Designer(typeof(NonEmptyCompositeConditionValidator), typeof(Workflow.LFValidatorBase))]
    [CommonWorkflowCategoryAttribute("CategoryAdvanced")]
    [ComponentModel.ActivityUIAttribute(typeof(Obnevio.Workflow.UI.ConditionalSequenceActivityUI))]
    [ComponentModel.CombinedPropertiesSummary("Condition")]
    public class ConditionalParallelBranchProxy : ConditionBranchProxyBase, IHasInstructions
    {
        public ConditionalParallelBranchProxy()
        {
            // Limits placement so that this branch can only sit under a conditional parallel
            // activity.
            AddAllowedParentType(typeof(ConditionalParallelActivityProxy));
        }

        /// <summary>
        /// Condition that decides whether the branch runs.
        /// </summary>
        [SRDisplayNameAttribute("IfElseBranchActivity_Condition_Name")]
        [HelpTopic("Using Condition Editors")]
        [SortableAttribute(20)]
        public override ComponentModel.CompositeConditionEx Condition
        {
            get
            {
                return base.Condition;
            }
            set
            {
                base.Condition = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override bool IsGuaranteedToRun
        {
            // With a null condition, the runtime never evaluates this branch and treats its result
            // as true. The parent's AtLeastOneChildWillRun relies on this same null check.
            get { return (Condition == null); }
        }

        string IHasInstructions.Instructions
        {
            // Supplies the editor instructions text shown for this branch from the resources.
            get { return Resources.ConditionalParallelBranch_EditorInstructions; }
        }
    }
}
