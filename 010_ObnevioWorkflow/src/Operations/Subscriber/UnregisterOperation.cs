/*
 * Removes a registered subscriber named by the Name parameter. Initialize requires the name and
 * the ManageSubscribers permission; Execute then deletes the subscriber through the management
 * system and reports success.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Subscriber
{
    /// <summary>
    /// Unregisters a subscriber from the server.
    /// </summary>
    sealed class UnregisterOperation : WcfOperationBase
    {
        /// <summary>
        /// Gets the operation.
        /// </summary>
        protected override KnownOperation Operation
        {
            get { return KnownOperation.UnregisterSubscriber; }
        }

        /// <summary>
        /// Set in Initialize and used in Execute.
        /// </summary>
        private string subscriberName;

        /// <summary>
        /// Initializes the operation with data from a client proxy.
        /// </summary>
        /// <param name="context">Details about the service call.</param>
        public override void Initialize(WcfOperationContext context)
        {
            // Name parameter is required when performing this operation.
            subscriberName = context.Parameters.GetNameParameter();
            // Only a missing name is refused; an empty string is passed on to
            // DeleteRegisteredSubscriber.
            if (subscriberName == null)
            {
                throw WER.NewArgumentNullException("Name");
            }

            // Unlike RegisterOperation, subscriber connections get no exemption, so every caller
            // needs ManageSubscribers.
            const WorkflowServerActionTypes action = WorkflowServerActionTypes.ManageSubscribers;

            // Any client with the admin system permission can remove a registered subscriber
            PermissionChecker.CheckPermission(action);
            base.Initialize(context);
        }

        /// <summary>
        /// Carries out the operation.
        /// </summary>
        /// <param name="context">Details about the service call.</param>
        /// <returns>A result of performing the operation.</returns>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            ObnevioManagementSystem system = ServerApplication.GetSystem<ObnevioManagementSystem>();
            // Success is returned whenever the delete call does not throw.
            system.DeleteRegisteredSubscriber(subscriberName);
            return WcfOperationResult.DefaultSuccess;
        }
    }
}
