/*
 * Registers a subscriber by name with the management system, taking the name from the Name
 * parameter or from a subscriber data object in Value. Initialize resolves the name and applies
 * the permission rule, and Execute adds the subscriber and returns whether it was added.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Subscriber
{
    /// <summary>
    /// Registers a subscriber with the server.
    /// </summary>
    sealed class RegisterOperation : WcfOperationBase
    {
        /// <summary>
        /// Gets the operation.
        /// </summary>
        protected override KnownOperation Operation
        {
            get { return KnownOperation.RegisterSubscriber; }
        }

        /// <summary>
        /// Resolved in Initialize and read in Execute.
        /// </summary>
        private string subscriberName;

        /// <summary>
        /// Initializes the operation with data from a client proxy.
        /// </summary>
        /// <param name="context">Details about the service call.</param>
        public override void Initialize(WcfOperationContext context)
        {
            // Either the name or the subscriber data is required when performing this operation.
            subscriberName = context.Parameters.GetNameParameter();
            var subscriberData = context.Parameters.GetParameter<ObnevioSubscriberData>("Value");
            // One source is enough; when both are missing the call fails with an error naming
            // Name.
            if (subscriberName == null && subscriberData == null)
            {
                throw WER.NewArgumentNullException("Name");
            }

            // When both are given, the Name of the Value object replaces the Name parameter.
            if (subscriberData != null)
            {
                subscriberName = subscriberData.Name;
            }

            // Calls on a subscriber connection skip the permission check, so a subscriber can
            // register itself; every other caller needs ManageSubscribers.
            if (!WcfSubsystem.IsSubscriberConnection())
            {
                const WorkflowServerActionTypes action = WorkflowServerActionTypes.ManageSubscribers;

                // Any client with the admin system permission can register a subscriber
                PermissionChecker.CheckPermission(action);
            }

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
            // The boolean from AddRegisteredSubscriber becomes the operation result.
            bool added = system.AddRegisteredSubscriber(subscriberName);
            return WcfOperationResult.Create(added);
        }
    }
}
