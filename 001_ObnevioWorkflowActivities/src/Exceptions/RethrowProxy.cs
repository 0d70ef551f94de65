/*
 * Models a rethrow step that has to sit, at any depth, inside a fault handler, found by walking up
 * Parent links to the nearest FaultHandlerActivityProxy. Validation reports an error when no such
 * handler exists. The summary is refreshed when the parent changes or that handler is renamed.
 * Publishing temporarily binds the Fault member to the handler's Fault property and happens only
 * while a handler exists.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.Exceptions
{
    /// <summary>
    /// Contains the proxy representation of a Rethrow activity.
    /// </summary>
    [ProxyFor(typeof(System.Workflow.ComponentModel.ThrowActivity))]
    [SRDisplayName("Rethrow_DisplayName")]
    [SRDescription("Rethrow_Description")]
    [CommonWorkflowCategory("CategoryFlowControl")]
    [SRBitmap("RethrowActivity")]
    [Obnevio.ComponentModel.HelpTopic("Rethrow")]
    [RethrowSummary]
    public sealed class RethrowProxy : ActivityProxyEx, ICanEndWorkflowExecution
    {
        private const string FaultProperty = "Fault";

        public RethrowProxy()
        {
            // Lets OnAnyActivityDisplayNameChanged fire, so the summary can follow renames of the
            // enclosing handler.
            this.SubscribeToAnyActivityDisplayNameChanged = true;
        }

        /// <summary>
        /// This event will not be used by this proxy.
        /// </summary>
        event EventHandler ICanEndWorkflowExecution.WillEndWorkflowExecutionChanged
        {
            // Handlers are discarded, because WillEndWorkflowExecution is fixed at true and never
            // changes.
            add { }
            remove { }
        }

        /// <summary>
        /// This proxy can always end the workflow instance.
        /// </summary>
        bool ICanEndWorkflowExecution.WillEndWorkflowExecution
        {
            get { return true; }
        }

        [Browsable(false)]
        [BindingTarget(isMember: true)]
        public Exception Fault
        {
            // At design time this always reads null. It serves as a member binding target that
            // Publish binds to the handler's Fault.
            get { return null; }
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            IActivityProxyEx faultHandler = FindFaultHandler();
            if (faultHandler != null)
            {
                ActivityBindingProxy binding = new ActivityBindingProxy();
                binding.BoundActivity = faultHandler.SafeName;
                binding.BoundActivityProxy = faultHandler;
                binding.BoundProperty = FaultProperty;
                // The binding lasts only for the publish call. It is cleared afterwards whether or
                // not a handler was found, and without a handler nothing is published.
                base.SetBinding(FaultProperty, binding);

                base.Publish(publisher);
            }
            base.SetBinding(FaultProperty, null);
        }

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, Obnevio.ChangedEventArgs<string> e)
        {
            IActivityProxyEx handler = FindFaultHandler();
            // Only a rename of the enclosing handler matters, because the summary shows that
            // handler's display name.
            if (handler == activity)
            {
                this.Description.RefreshSummary();
            }

            base.OnAnyActivityDisplayNameChanged(activity, e);
        }

        protected override void OnParentChanged(ICompositeActivityProxyEx previousParent, ICompositeActivityProxyEx newParent)
        {
            this.Description.RefreshSummary();

            // Other activities' validation errors are rechecked only when the activity is
            // attached, not when it is removed.
            if (newParent != null)
            {
                RefreshOtherValidationErrors();
            }

            base.OnParentChanged(previousParent, newParent);
        }

        protected override void Validate(IValidationErrorCollection collection)
        {
            base.Validate(collection);

            IActivityProxyEx faultHandler = FindFaultHandler();
            if (faultHandler == null)
            {
                collection.AddError(Obnevio.Workflow.Resources.Rethrow_Summary_Invalid, 1);
            }
        }

        /// <summary>
        /// Returns the nearest ancestor that is a FaultHandlerActivityProxy, or null once the walk
        /// passes the root. The activity itself is not checked.
        /// </summary>
        private IActivityProxyEx FindFaultHandler()
        {
            IActivityProxyEx parent;
            for (parent = this.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is FaultHandlerActivityProxy) { break; }
            }

            return parent;
        }
    }
}
