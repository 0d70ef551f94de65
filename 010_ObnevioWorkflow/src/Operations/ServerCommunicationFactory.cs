using System.Collections.Generic;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations
{
    /// <summary>
    /// The server's own factories beyond the default ones: those that <see cref="CustomCommunicationFactory"/>
    /// lists, published together with the default ones.
    /// </summary>
    internal sealed class ServerCommunicationFactory : AbstractCommunicationFactory
    {
        public override IEnumerable<CommunicationServiceFactory> CreateFactories()
        {
            return new CustomCommunicationFactory().CreateFactories();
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
