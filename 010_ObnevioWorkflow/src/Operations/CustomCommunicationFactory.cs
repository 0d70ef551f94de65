/*
 * Returns an empty set of communication service factories, so this factory adds no services; each
 * call builds a new empty list.
 */
using System.Collections.Generic;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations
{
    internal class CustomCommunicationFactory : AbstractCommunicationFactory
    {
        #region Constructors

        #endregion Constructors

        #region Methods

        public override IEnumerable<CommunicationServiceFactory> CreateFactories()
        {
            return new List<CommunicationServiceFactory>()
            {
            };
        }

        #endregion Methods

    }
}
