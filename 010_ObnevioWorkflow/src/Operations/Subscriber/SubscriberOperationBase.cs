/*
 * Shared base for operations on subscriber links: Initialize reads and checks the link sent in
 * Value and enforces ManageSubscribers, and the Execute methods of derived classes then use
 * SubscriberLink and System. SubscriberLink is only set in Initialize, so it must run first.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Subscriber
{
    /// <summary>
    /// Provides the basic implementation for all service operations that are 
    /// performed on subscriber links.
    /// </summary>
    abstract class SubscriberOperationBase : WcfOperationBase
    {
        /// <summary>
        /// Null until Initialize succeeds.
        /// </summary>
        private ObnevioSubscriberLinkData subscriberLink;
        /// <summary>
        /// Fetched on the first use of System and kept for the life of this operation object.
        /// </summary>
        private ObnevioManagementSystem managementSystem;

        /// <summary>
        /// Gets the subscriber link for the current operation, as provided by
        /// the service client
        /// </summary>
        protected ObnevioSubscriberLinkData SubscriberLink
        {
            get
            {
                return subscriberLink;
            }
        }

        /// <summary>
        /// Gets the ObnevioManagementSystem reference
        /// </summary>
        protected ObnevioManagementSystem System
        {
            get
            {
                if (managementSystem == null)
                {
                    managementSystem = ServerApplication.GetSystem<ObnevioManagementSystem>();
                }

                return managementSystem;
            }
        }

        /// <summary>
        /// Initializes the operation with data from a client proxy.
        /// </summary>
        /// <param name="context">Details about the service call.</param>
        public override void Initialize(WcfOperationContext context)
        {
            // A missing link, an empty name or a negative ConnectionId each stop the call before
            // any permission check.
            subscriberLink = context.Parameters.GetParameter<ObnevioSubscriberLinkData>("Value");
            if (null == subscriberLink)
            {
                throw WER.NewArgumentNullException("Value");
            }

            if (string.IsNullOrEmpty(subscriberLink.Name))
            {
                throw WER.NewArgumentNullException("Name");
            }

            // Zero is accepted; for example -1 fails with an out-of-range error that carries the
            // value.
            if (subscriberLink.ConnectionId < 0)
            {
                throw WER.NewArgumentOutOfRangeException("Id", subscriberLink.ConnectionId);
            }

            // Unlike RegisterOperation, there is no exemption for subscriber connections here.
            const WorkflowServerActionTypes action = WorkflowServerActionTypes.ManageSubscribers;

            // Any client with the admin system permission can manage subscriber links
            PermissionChecker.CheckPermission(action);
            base.Initialize(context);
        }
    }
}
