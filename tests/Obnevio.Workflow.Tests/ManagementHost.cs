using System;
using System.IO;
using System.ServiceModel;
using Microsoft.IdentityModel.Tokens;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Services;

namespace Obnevio.Workflow.Tests
{
    // The workflow server's management and download endpoints over plain HTTP, each call served as
    // WorkflowManagementService serves it: through the WCF subsystem.
    internal static class ManagementHost
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
        private class ManagementService : IManageWorkflow, IWorkflowServerApi, ICreationService
        {
            internal WcfSubsystem Wcf;
            internal string CreationAddress;

            /// <summary>As WorkflowManagementService connects: with the address of the creation service, which answers here too.</summary>
            public ConnectionResults Connect(ConnectionOptions options)
            {
                ConnectionResults results = Wcf.Connect(options);
                if (results != null)
                    results.CreationQueueAddress = CreationAddress;
                return results;
            }

            public void CreateWorkflow(InstanceCreationData instanceCreationData) => new CreationService().CreateWorkflow(instanceCreationData);

            public void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails, Guid instanceId) => this.CreateWorkflow(workflowCreationDetails);

            /// <summary>
            /// As CreationService starts the details through WorkflowManager (the workflow named found by its name), on the
            /// runtime host of the server application, which a test's server stands in for.
            /// </summary>
            public void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails)
            {
                if (workflowCreationDetails.WorkflowId <= 0)
                    workflowCreationDetails.WorkflowId = ServerApplication.Instance.GetWorkflowId(workflowCreationDetails.WorkflowName);
                ServerApplication.Instance.CreateWorkflow(workflowCreationDetails);
            }
            public void Disconnect() => Wcf.Disconnect();
            public void Ping() => Wcf.Ping();
            public OperationResult ExecuteCommand(OperationCommand data) => Wcf.ExecuteOperation(data);
            public TransferData TransferDataFromServer(ItemData data) => Wcf.TransferDataFromServer(data);
        }

        /// <summary>Opens the endpoints at the registration's management address (and its "Api" and "CreationService" beside it).</summary>
        public static ServiceHost Open(WcfSubsystem wcf, WorkflowServerRegistration registration)
        {
            Uri creation = new Uri(registration.ManagementAddress, "CreationService");
            var host = new ServiceHost(new ManagementService { Wcf = wcf, CreationAddress = creation.AbsoluteUri });
            host.AddServiceEndpoint(typeof(IManageWorkflow), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, registration.ManagementAddress);
            host.AddServiceEndpoint(typeof(IWorkflowServerApi), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new Uri(registration.ManagementAddress, "Api"));
            host.AddServiceEndpoint(typeof(ICreationService), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, creation);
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
