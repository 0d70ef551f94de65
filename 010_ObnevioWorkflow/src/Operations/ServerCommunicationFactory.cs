using System.Collections.Generic;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations
{
    /// <summary>
    /// The group of server factories beside the ones the default factory lists itself: the
    /// downloads of the clients' own (subscriber, designer) that no listed factory serves.
    /// </summary>
    internal sealed class ServerCommunicationFactory : AbstractCommunicationFactory
    {
        public override IEnumerable<CommunicationServiceFactory> CreateFactories()
        {
            return new List<CommunicationServiceFactory> { new Subscriber.ClientDownloadFactory() };
        }
    }
}

namespace Obnevio.Workflow.Operations.CustomActivities
{
    /// <summary>
    /// Operations of custom activities. The server ships none, so this factory accepts no
    /// operation or download and leaves them to the other factories.
    /// </summary>
    internal sealed class CustomActivityCommunicationFactory : CommunicationServiceFactory
    {
    }
}
