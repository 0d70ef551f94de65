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
    // WorkflowManagementService serves it: through the WCF subsystem; beside them the creation and notification services.
    internal static class ManagementHost
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
        private class ManagementService : IManageWorkflow, IWorkflowServerApi, ICreationService, INotificationService
        {
            internal WcfSubsystem Wcf;
            internal string CreationAddress;
            private readonly NotificationService notification = new NotificationService();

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
            public void NotifyCondition(int workflowId, long conditionId, object data) => notification.NotifyCondition(workflowId, conditionId, data);
            public void NotifyEntryDeleted(int workflowId, int entryId, string repository, object data) => notification.NotifyEntryDeleted(workflowId, entryId, repository, data);

            /// <summary>
            /// As NotificationService hands an activity's notification to the waiting instance's queue once it is idle, on the
            /// runtime host of the server application, which a test's server stands in for.
            /// </summary>
            public void NotifyActivity(WorkflowNotificationDetails details)
            {
                ServerApplication.Instance.GetWorkflowInstance(details.WorkflowId, details.InstanceId).EnqueueItemOnIdle(new QueueName(details.QueueName), new NotificationEventData
                {
                    NotificationError = details.NotificationError, NotificationMessage = details.NotificationMessage, TerminatingError = details.TerminatingError, NotificationXml = details.Xml,
                    Tokens = details.Tokens, IsManualOverride = details.ManualOverride, NotificationType = details.NotificationType,
                }, null, null);
            }

            public void NotifyEntryMoved(long conditionId, int oldParentId, int newParentId, object data) => notification.NotifyEntryMoved(conditionId, oldParentId, newParentId, data);
            public void Disconnect() => Wcf.Disconnect();
            public void Ping() => Wcf.Ping();
            public OperationResult ExecuteCommand(OperationCommand data) => Wcf.ExecuteOperation(data);
            public TransferData TransferDataFromServer(ItemData data) => Wcf.TransferDataFromServer(data);
        }

        /// <summary>
        /// Opens the endpoints at the registration's management address (and its "Api", "CreationService" and "NotificationService"
        /// beside it); the notification service's address is the server's, as NotificationServiceHost names it when it starts.
        /// </summary>
        public static ServiceHost Open(WcfSubsystem wcf, WorkflowServerRegistration registration)
        {
            Uri creation = new Uri(registration.ManagementAddress, "CreationService");
            var host = new ServiceHost(new ManagementService { Wcf = wcf, CreationAddress = creation.AbsoluteUri });
            host.AddServiceEndpoint(typeof(IManageWorkflow), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, registration.ManagementAddress);
            host.AddServiceEndpoint(typeof(IWorkflowServerApi), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new Uri(registration.ManagementAddress, "Api"));
            host.AddServiceEndpoint(typeof(ICreationService), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, creation);
            Uri notification = new Uri(registration.ManagementAddress, "NotificationService");
            host.AddServiceEndpoint(typeof(INotificationService), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, notification);
            ServerApplication.NotificationQueueConnectionString = "False|" + notification.AbsoluteUri;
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
