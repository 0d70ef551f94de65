/*
 * Returns the set of communication service factories this runtime uses: subscriber conditions,
 * workflow users, attachments, scripting, certificates, business processes and forms, in that
 * order.
 */
using System.Collections.Generic;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations.SubscriberCondition;
using Obnevio.Workflow.Operations.DirectoryServices;
using Obnevio.Workflow.Operations.Attachments;
using Obnevio.Workflow.Operations.Scripting;
using Obnevio.Workflow.Operations.Certificates;
using Obnevio.Workflow.Operations.BusinessProcess;
using Obnevio.Workflow.Operations.Forms;
namespace Obnevio.Workflow.Runtime
{
    public sealed class RuntimeCommunicationFactory : AbstractCommunicationFactory
    {
        public override IEnumerable<CommunicationServiceFactory> CreateFactories()
        {
            // Each call builds a new list with new factory instances, so callers never share them.
            return new List<CommunicationServiceFactory>()
            {
                new Operations.SubscriberCondition.Factory(),
                new WorkflowUserCommunicationFactory(),
                new AttachmentCommunicationFactory(),
                new Operations.Scripting.Factory(),
                new CertificateCommunicationFactory(),
                new BusinessProcessCommunicationFactory(),
                new Operations.Forms.Factory()
            };
        }
    }
}
