/*
 * Models a try-catch block as a composite whose first child is the try branch and whose other
 * children are catch branches. At publish time the enabled catch branches are attached to the try
 * branch's FaultHandlers. The try branch is then published in place of the composite, and
 * afterwards the catch branches are detached and re-parented here. Adding, removing or moving a
 * child, or changing a child's fault type, revalidates FaultTypeUI on every fault-handler child
 * and refreshes the block's summary.
 */
using Obnevio.Workflow.ComponentModel;
using System.ComponentModel;
using System.Workflow.Activities;

namespace Obnevio.Workflow.Activities.Exceptions
{
    /// <summary>
    /// Contains the proxy representation of a try-catch block.
    /// </summary>
    [ProxyFor(typeof(SequenceActivity))]
    [SRDisplayName("ExceptionCompositeProxy_DisplayName")]
    [SRDescription("ExceptionCompositeProxy_Description")]
    [CommonWorkflowCategory("CategoryFlowControl")]
    [SRBitmap("ExceptionSequence")]
    [Obnevio.ComponentModel.HelpTopic("Try-Catch")]
    [ActivityUIAttribute(typeof(ExceptionCompositeUI))]
    [ExceptionCompositeSummary]
    public sealed class ExceptionCompositeProxy : CompositeActivityProxyEx
    {
        #region Constructors

        public ExceptionCompositeProxy()
        {
            // The block starts with one try branch followed by one catch branch and may not drop
            // below two children. Publish treats index 0 as the try branch.
            this.AddAllowedChildType(typeof(ExceptionCatchProxy));

            this.AddInitialChildActivity(typeof(ExceptionTryProxy), 1);
            this.AddInitialChildActivity(typeof(ExceptionCatchProxy), 1);
            this.MinimumChildCount = 2;

            this.DefaultChildType = typeof(ExceptionCatchProxy);
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get { return ChildrenExecutionStyle.KeepInBounds | ChildrenExecutionStyle.Ordered | ChildrenExecutionStyle.OneByOne; }
        }

        #endregion

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Only enabled catch branches are attached as fault handlers, so disabled ones are
            // left out of the published try branch.
            ICompositeActivityProxyEx parent = this.Children[0] as ICompositeActivityProxyEx;

            foreach (IActivityProxyEx child in this.EnabledChildren)
            {
                if (child is ExceptionCatchProxy)
                {
                    parent.FaultHandlers.AddChild(child);
                }
            }

            try
            {
                // Replaces the context pushed for this composite with one built for the try
                // branch, so the try branch publishes where the composite would. The previous
                // context is pushed back afterwards for the caller's matching pop. The composite
                // itself is never passed to base.Publish.
                object previousContext = publisher.Context.Pop();
                object parentContext = AdvancedPublishing.CreateActivityPublishingContext(this.Children[0]);

                publisher.Context.Push(parentContext);
                this.Children[0].Publish(publisher);
                publisher.Context.Pop();

                publisher.Context.Push(previousContext);
            }
            finally
            {
                // Detaches the catch branches even when publishing throws. Each one's Parent is
                // set back to this composite, leaving the design-time tree as it was before
                // Publish.
                foreach (IActivityProxyEx child in this.EnabledChildren)
                {
                    if (child is ExceptionCatchProxy)
                    {
                        parent.FaultHandlers.RemoveChild(child);
                        child.Parent = this;
                    }
                }
            }
        }

        #region Overriden Methods

        protected override void OnChildPropertyChanged(IActivityProxyEx child, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            // A fault-type edit on one child revalidates FaultTypeUI on every fault-handler
            // sibling, not just the edited one, and then regenerates the block's summary.
            if (e.PropertyName == "FaultType" || e.PropertyName == "FaultTypeUI")
            {
                this.ValidateChildren();

                this.Description.RefreshSummary();
            }

            base.OnChildPropertyChanged(child, e);
        }

        protected override void OnChildAdded(IActivityProxyEx child)
        {
            // Validation runs before the base handler. The summary is refreshed afterwards, and
            // only when the child is a fault handler. Removal and move follow the same order.
            this.ValidateChildren();

            base.OnChildAdded(child);

            if (child is FaultHandlerActivityProxy)
            {
                this.Description.RefreshSummary();
            }
        }

        protected override void OnChildRemoved(IActivityProxyEx child)
        {
            this.ValidateChildren();

            base.OnChildRemoved(child);

            if (child is FaultHandlerActivityProxy)
            {
                this.Description.RefreshSummary();
            }
        }

        protected override void OnChildMoved(IActivityProxyEx child)
        {
            this.ValidateChildren();

            base.OnChildMoved(child);

            if (child is FaultHandlerActivityProxy)
            {
                this.Description.RefreshSummary();
            }
        }

        #endregion

        private void ValidateChildren()
        {
            foreach (IActivityProxyEx child in this.Children)
            {
                if (child is FaultHandlerActivityProxy)
                {
                    ((FaultHandlerActivityProxy)child).RefreshPropertyValidationErrors("FaultTypeUI");
                }
            }
        }
    }
}
