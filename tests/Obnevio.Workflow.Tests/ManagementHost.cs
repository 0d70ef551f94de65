using System;
using System.IO;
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

        /// <summary>
        /// An object of T made in a domain of its own for a server run: not shadow-copied, and with a run of the processor
        /// (which answers an empty log request and ends) made beforehand, because the server starts its workflow compiler from
        /// beside its entry assembly, which is then this folder. The domain stays loaded: unloading it under Mono's closing
        /// WCF listener threads crashes the run now and then.
        /// </summary>
        public static T InServerDomain<T>(string name) where T : MarshalByRefObject
        {
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ShadowCopyFiles = "false";
            AppDomain domain = AppDomain.CreateDomain(name, null, setup);
            domain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obnevio.Workflow.Activities.83.Processor.exe"), new[] { "GetErrorLog:" });
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }
    }
}
