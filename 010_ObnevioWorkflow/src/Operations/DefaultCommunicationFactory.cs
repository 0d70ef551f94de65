/*
 * Builds the default list of communication service factories. It adds six fixed factories first,
 * then the entries produced by the server and runtime composite factories, then up to two
 * factories created by reflection from assembly-qualified type names. The returned list keeps the
 * order of these calls.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations.CustomActivities;
using Obnevio.Workflow.Operations.Security;
using Obnevio.Workflow.Operations.Subscriber;
using Obnevio.Workflow.Operations.Tracking;
using Obnevio.Workflow.Operations.Workflow;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations
{
    internal class DefaultCommunicationFactory : AbstractCommunicationFactory
    {
        #region Constructors

        #endregion Constructors

        #region Methods

        public override IEnumerable<CommunicationServiceFactory> CreateFactories()
        {
            WfLog.Trace("Creating Default Communication Factories");
            List<CommunicationServiceFactory> factories = new List<CommunicationServiceFactory>();
            factories.Add(new WorkflowCommunicationFactory());
            factories.Add(new SearchCommunicationFactory());
            factories.Add(new SecurityCommunciationFactory());
            factories.Add(new CustomActivityCommunicationFactory());
            factories.Add(new Factory());
            factories.Add(new ServiceCommunicationFactory());

            // The server and runtime factories are composites, so their CreateFactories results
            // are flattened into this list rather than added as single entries.
            ServerCommunicationFactory serverFactory = new ServerCommunicationFactory();
            factories.AddRange(serverFactory.CreateFactories());

            RuntimeCommunicationFactory runtimeFactory = new RuntimeCommunicationFactory();
            factories.AddRange(runtimeFactory.CreateFactories());

            AddDynamicFactory("Obnevio.Workflow.Activities.SharePoint.Operations.Factory, Obnevio.Workflow.Activities.83.External, Version=8.3.0.0, Culture=neutral, PublicKeyToken=d8428ff9263e6cda", factories);
            AddDynamicFactory("Obnevio.Workflow.Activities.Exchange.Operations.Factory, Obnevio.Workflow.Activities.83.External, Version=8.3.0.0, Culture=neutral, PublicKeyToken=d8428ff9263e6cda", factories);


            return factories;
        }

        /// <summary>
        /// Resolves the type through TypeGetter and, when a type is found, creates it with its
        /// public parameterless constructor and casts it to CommunicationServiceFactory. A null
        /// type is skipped without error, so the list just lacks that entry. A type with no such
        /// constructor, or one that does not derive from CommunicationServiceFactory, throws here.
        /// </summary>
        private void AddDynamicFactory(string typeName, List<CommunicationServiceFactory> factories)
        {
            Type type = TypeGetter.GetType(typeName);
            if (type != null)
            {
                CommunicationServiceFactory factory = (CommunicationServiceFactory)Activator.CreateInstance(type);
                factories.Add(factory);
            }
        }

        #endregion Methods
    }
}
