/*
 * Design-time proxy for one branch of a routing decision, published as a sequence and allowed only
 * under a routing-decision proxy. It decides whether it is guaranteed to run from its position and
 * its missing condition. When its Condition is validated, it reports an error if it lacks a
 * condition but is not the last enabled branch, or is the only one.
 */
namespace Obnevio.Workflow.Activities.Condition
{
    using Obnevio.ComponentModel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.Conditions;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    [HelpTopic("Branch Configuration Routing Decision"), SRDisplayName("RoutingDecisionBranchActivity_Name"), SRBitmap("RoutingDecisionBranch"), CommonWorkflowCategory("CategoryAdvanced"), System.ComponentModel.Designer(typeof(ConditionValidator), typeof(LFValidatorBase)), SRDescription("RoutingDecisionBranchActivity_Desc"), EditorBrowsable(EditorBrowsableState.Advanced), ProxyFor(typeof(System.Workflow.Activities.SequenceActivity)), CombinedPropertiesSummary(new string[] { "Condition" }), System.ComponentModel.DefaultProperty("Condition")]
    public class RoutingDecisionBranchProxy : ConditionBranchProxyBase, IHasInstructions
    {
        public RoutingDecisionBranchProxy()
        {
            AddAllowedParentType(typeof(RoutingDecisionActivityProxy));
        }

        // Overridden only to attach ordering, help and display attributes; get and set pass
        // straight to the base.
        [Sortable(20), HelpTopic("Using Condition Editors"), SRDisplayName("IfElseBranchActivity_Condition_Name")]
        public override CompositeConditionEx Condition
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

        [Browsable(false)]
        public override bool IsGuaranteedToRun
        {
            get
            {
                ICompositeActivityProxyEx parent = this.Parent;
                // False with no parent. This uses the index among all children, disabled ones
                // included, unlike the enabled-only list in ValidateProperty.
                return (parent != null && parent.Children.IndexOf(this) == 0 && this.Condition == null);
            }
        }

        string IHasInstructions.Instructions
        {
            get
            {
                return Obnevio.Workflow.Resources.RoutingDecisionBranch_EditorInstructions;
            }
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if ((propertyName == ConditionPropertyName) && (this.Condition == null))
            {
                // Needs the branch to have a parent; enabled siblings are gathered in child order.
                List<IActivityProxyEx> enabledChildren = new List<IActivityProxyEx>();
                foreach (IActivityProxyEx child in this.Parent.Children)
                {
                    if (child.Enabled)
                    {
                        enabledChildren.Add(child);
                    }
                }
                int index = enabledChildren.IndexOf(this);
                // A disabled branch is not in the list, so its index is -1 and no error is added.
                if (index >= 0)
                {
                    // Example: with three enabled branches, a missing condition at index 0 or 1 is
                    // an error, while at index 2 it is the allowed catch-all. A sole enabled
                    // branch gets its own error instead.
                    if (index < (enabledChildren.Count - 1))
                    {
                        collection.AddError(ActivityWarnings.Validation_PropertyNotSetAndNotLastBranch);
                    }
                    else if (enabledChildren.Count == 1)
                    {
                        collection.AddError(ActivityWarnings.Validation_PropertyNotSetAndOnlyBranch);
                    }
                }
            }
        }
    }
}
