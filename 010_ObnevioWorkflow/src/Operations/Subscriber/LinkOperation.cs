/*
 * Links a subscriber to a repository connection; SubscriberOperationBase.Initialize checks the
 * link and the ManageSubscribers permission before Execute runs.
 */
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations.Subscriber
{
    sealed class LinkOperation : SubscriberOperationBase
    {
        /// <summary>
        /// Gets the operation to perform.
        /// </summary>
        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.LinkSubscriber;
            }
        }

        /// <summary>
        /// Carries out the operation.
        /// </summary>
        /// <param name="context">Details about the service call.</param>
        /// <returns>A result of performing the operation.</returns>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            // Name and ConnectionId come from the link checked in Initialize; success is reported
            // unless this call throws.
            System.LinkSubscriberToRepository(SubscriberLink.Name, SubscriberLink.ConnectionId);
            return WcfOperationResult.DefaultSuccess;
        }
    }
}
