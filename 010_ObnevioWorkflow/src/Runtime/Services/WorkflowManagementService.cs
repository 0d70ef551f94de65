/*
 * Exposes the session-based management WCF contract by forwarding each call to the server's
 * WcfSubsystem. That subsystem is looked up once and cached in a static field shared by every
 * session. Connect also adds the addresses of the creation, notification and subscriber tracing
 * queues to the connection result, so a client learns from a single call where to send queued
 * messages.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.DataContracts;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Connection.Discovery;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Tokens;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// Wcf services for the workflow server
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WorkflowManagementService : IManageWorkflow, IWorkflowServerApi
    {
        /// <summary>
        /// Shared by all sessions and threads; it is resolved on first use and never refreshed
        /// afterwards.
        /// </summary>
        private static WcfSubsystem subsystem;

        protected static WcfSubsystem Subsystem
        {
            get
            {
                if (subsystem == null)
                    subsystem = (WcfSubsystem)WorkflowManager.Instance.GetSubsystemManager().GetSubsystem<WcfSubsystem>();
                return subsystem;
            }
        }

        #region transfer content

        /// <summary>
        /// This method transfer data from server to server.
        /// </summary>
        /// <param name="data">Data to be Transferred</param>
        /// <returns>A data transfer message containing the requested data.</returns>
        public TransferData TransferDataFromServer(ItemData data)
        {
            return Subsystem.TransferDataFromServer(data);
        }
        #endregion transfer content

        #region manage workflow

        /// <summary>
        /// Calls the client Operation (Command) list method which in most cases checks the current instance state.
        /// </summary>         
        /// <param name="data">The Operation (Command) list</param>
        /// <returns>Result of Operation (Command) list</returns>
        public OperationResult ExecuteCommand(OperationCommand data)
        {
            // Returns the subsystem's result as is. Exceptions from it become faults carrying
            // exception details, because IncludeExceptionDetailInFaults is set.
            return Subsystem.ExecuteOperation(data);
        }

        /// <summary>
        /// This method establishes a connection between the service and a FrontOffice.
        /// </summary>
        /// <param name="options">A client application must provide connection information. 
        /// This information is defined in the ConnectionOptions class and consists of connection 
        /// name.</param>
        /// <returns>The results of connecting to the server.</returns>
        public ConnectionResults Connect(ConnectionOptions options)
        {
            ConnectionResults results = Subsystem.Connect(options);

            // A null result is passed back unchanged, without queue addresses.
            if (results != null)
            {
                results.CreationQueueAddress = CreationServiceHost.Address;
                results.NotificationQueueAddress = NotificationServiceHost.Address;
                // The first read parses the application configuration. A configuration error there
                // is raised out of Connect and, since exception details are included in faults,
                // reaches the client.
                results.SubscriberTracingQueueAddress = SubscriberTracingServiceHost.Address;
            }

            return results;
        }

        /// <summary>
        /// Stops a connection and removes all application resources.
        /// </summary>
        public void Disconnect()
        {
            Subsystem.Disconnect();
        }

        /// <summary>
        /// Returns success if the server is reachable.  Ping does not check validity of credentials.
        /// </summary>	
        public void Ping()
        {
            Subsystem.Ping();
        }
        #endregion management of workflows
    }
}
