/*
 * Deletes a subscriber link: Operation reports the link-delete kind, and Execute hands the
 * inherited SubscriberLink to the inherited System, ignores the context and reports default
 * success.
 */
namespace Obnevio.Workflow.Operations.Subscriber
{
    using Obnevio.Workflow.Connection;

    internal sealed class DeleteLinkOperation : SubscriberOperationBase
    {
        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.LinkSubscriberDelete;
            }
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            this.System.DeleteSubscriberLink(SubscriberLink);
            return WcfOperationResult.DefaultSuccess;
        }
    }
}
