using System;
using System.ServiceModel;
using Microsoft.IdentityModel.Tokens;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Tests
{
    // The workflow server's management and download endpoints over plain HTTP, each call served as
    // WorkflowManagementService serves it: through the WCF subsystem.
    internal static class ManagementHost
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
        private class ManagementService : IManageWorkflow, IWorkflowServerApi
        {
            internal WcfSubsystem Wcf;
            public ConnectionResults Connect(ConnectionOptions options) => Wcf.Connect(options);
            public void Disconnect() => Wcf.Disconnect();
            public void Ping() => Wcf.Ping();
            public OperationResult ExecuteCommand(OperationCommand data) => Wcf.ExecuteOperation(data);
            public TransferData TransferDataFromServer(ItemData data) => Wcf.TransferDataFromServer(data);
        }

        /// <summary>Opens the endpoints at the registration's management address (and its "Api" below it).</summary>
        public static ServiceHost Open(WcfSubsystem wcf, WorkflowServerRegistration registration)
        {
            var host = new ServiceHost(new ManagementService { Wcf = wcf });
            host.AddServiceEndpoint(typeof(IManageWorkflow), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, registration.ManagementAddress);
            host.AddServiceEndpoint(typeof(IWorkflowServerApi), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new Uri(registration.ManagementAddress, "Api"));
            FederatedServiceCredentials.ConfigureServiceHost(host, new Microsoft.IdentityModel.Configuration.ServiceConfiguration());
            host.Open();
            return host;
        }
    }
}
