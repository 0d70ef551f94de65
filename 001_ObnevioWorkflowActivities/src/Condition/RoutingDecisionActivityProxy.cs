/*
 * Design-time proxy for a routing decision. It holds only routing-decision branches and checks
 * that their conditions form a valid chain of tested branches, optionally ending in one
 * unconditioned catch-all. The constructors fix the allowed child type and the initial and minimum
 * branch counts. Publish copies the activity's ProfileId onto every branch condition before the
 * base publishes. Add, move, remove, enable and condition-change events make sibling branches
 * recheck their Condition property, because a branch's validity depends on its position among the
 * enabled branches. Validate applies the same position rule at the activity level.
 */
namespace Obnevio.Workflow.Activities.Condition
{
    using Obnevio.ComponentModel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.Activities.Proxies;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;
    using System.ComponentModel;

    [HelpTopic("Routing Decision")]
    [DesignerVisible(false), System.ComponentModel.DefaultProperty("ProfileId"), SRDisplayName("RoutingDecisionActivity_Name"), SRBitmap("RoutingDecision"), CommonWorkflowCategory("CategoryFlowControl"), ActivityUI(typeof(ConditionalActivityUI)), SRDescription("RoutingDecisionActivity_Desc"), ProxyFor(typeof(RoutingDecisionActivity)), CombinedPropertiesSummary(new string[] { "ProfileId" })]
    public class RoutingDecisionActivityProxy : ProfileCompositeActivityProxy
    {
        // Default setup: two initial branches, though one branch is enough to meet the minimum.
        public RoutingDecisionActivityProxy()
        {
            base.AddAllowedChildType(typeof(RoutingDecisionBranchProxy));
            base.AddInitialChildActivity(typeof(RoutingDecisionBranchProxy), 2);
            base.MinimumChildCount = 1;
        }

        // Lets derived proxies choose their own initial and minimum branch counts while keeping
        // the same child-type restriction.
        protected RoutingDecisionActivityProxy(int minimumChildCount, int initialChildCount)
        {
            base.AddAllowedChildType(typeof(RoutingDecisionBranchProxy));
            base.AddInitialChildActivity(typeof(RoutingDecisionBranchProxy), initialChildCount);
            base.MinimumChildCount = minimumChildCount;
        }

        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get { return ChildrenExecutionStyle.Conditional; }
        }

        [Browsable(false)]
        public override bool AtLeastOneChildWillRun
        {
            get
            {
                System.Collections.ObjectModel.ReadOnlyCollection<IActivityProxyEx> enabledChildren = EnabledChildren;
                // Only the last enabled branch can be the catch-all, so it decides the answer.
                // Example: conditions on the first two and none on the third give true; a
                // condition on the third gives false. The last enabled child must be a
                // RoutingDecisionBranchProxy for the cast to succeed.
                return enabledChildren.Count > 0 && ((RoutingDecisionBranchProxy)enabledChildren[enabledChildren.Count - 1]).Condition == null;
            }
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Every child, enabled or not, is cast to RoutingDecisionBranchProxy, and each
            // condition gets this activity's ProfileId.
            foreach (RoutingDecisionBranchProxy child in Children)
            {
                ActivityConditionUtil.SetConditionProfile(child.Condition, ProfileId);
            }
            base.Publish(publisher);
        }

        protected override void OnChildPropertyChanged(IActivityProxyEx child, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnChildPropertyChanged(child, e);
            // A branch's Condition validity depends on its siblings, so a condition change
            // refreshes this activity's other errors and every other branch's Condition errors.
            if (e.PropertyName == "Condition")
            {
                RefreshOtherValidationErrors();
                foreach (IActivityProxyEx item in Children)
                {
                    if (item != child) item.RefreshPropertyValidationErrors("Condition");
                }
            }
            else if (e.PropertyName == "Enabled")
            {
                // Enabling or disabling a branch changes which enabled branch is last, so the
                // other branches recheck Condition.
                foreach (IActivityProxyEx item in Children)
                {
                    if (item != child) item.RefreshPropertyValidationErrors("Condition");
                }
            }
        }

        protected override void OnChildAdded(IActivityProxyEx child)
        {
            base.OnChildAdded(child);
            // Adding, moving or removing a branch can change which branch is last, so every child
            // rechecks its Condition.
            foreach (IActivityProxyEx item in Children)
            {
                item.RefreshPropertyValidationErrors("Condition");
            }
        }

        protected override void OnChildMoved(IActivityProxyEx child)
        {
            base.OnChildMoved(child);
            foreach (IActivityProxyEx item in Children)
            {
                item.RefreshPropertyValidationErrors("Condition");
            }
        }

        protected override void OnChildRemoved(IActivityProxyEx child)
        {
            base.OnChildRemoved(child);
            foreach (IActivityProxyEx item in Children)
            {
                item.RefreshPropertyValidationErrors("Condition");
            }
        }

        // Publishes nothing for the profile id itself; Publish places the profile on each branch
        // condition instead.
        protected override void PublishProfileId(IWorkflowProxyPublisher publisher)
        {
        }

        protected override void Validate(IValidationErrorCollection collection)
        {
            base.Validate(collection);
            System.Collections.ObjectModel.ReadOnlyCollection<IActivityProxyEx> children = EnabledChildren;
            // With several enabled branches, every one but the last must have a condition. Only
            // the first offender is reported before validation returns.
            if (children.Count > 1)
            {
                // The loop stops before the last index, which may be the unconditioned catch-all.
                // Example: three enabled branches with the second missing a condition give one
                // missing-conditions error.
                for (int i = 0; i < children.Count - 1; i++)
                {
                    if (children[i] is RoutingDecisionBranchProxy)
                    {
                        if (((RoutingDecisionBranchProxy)children[i]).Condition == null)
                        {
                            collection.AddError(ActivityWarnings.Validation_MissingConditions, new object[] { Obnevio.Workflow.Resources.RoutingDecisionBranchActivity_Name, Obnevio.Workflow.Resources.IfElseBranchActivity_Condition_Name });
                            return;
                        }
                    }
                }
            }
            else if (children.Count == 1)
            {
                // A single enabled branch without a condition is reported as a required property
                // not set, naming that branch. With zero enabled children no error is added here.
                if (children[0] is RoutingDecisionBranchProxy)
                {
                    if (((RoutingDecisionBranchProxy)children[0]).Condition == null)
                    {
                        collection.AddError(ActivityWarnings.Validation_MustHaveOneChildPropertySet, new object[] { children[0].DisplayName, Obnevio.Workflow.Resources.IfElseBranchActivity_Condition_Name });
                    }
                }
            }
        }
    }
}
