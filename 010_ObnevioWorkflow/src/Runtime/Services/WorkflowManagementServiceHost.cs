/*
 * Creates, opens and closes the WCF host for WorkflowManagementService. StartService builds the
 * host once, optionally advertises it for discovery, applies federated identity configuration,
 * records the management URL in ServerApplication and adds an authentication behavior before
 * opening it. Only a host that opened is kept in the static field. Shutdown is split in two:
 * StopService starts the close on a background task and returns, and EndStopService later blocks
 * until that task finishes, so other work can run between the two calls.
 */
using System;
using System.ComponentModel.Design;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Workflow.ComponentModel;
using System.Collections.ObjectModel;
using System.Security.Principal;
using System.ServiceModel.Configuration;
using System.Diagnostics;
using Obnevio.Workflow.Activities.DataContracts;
using System.Configuration;
using System.ServiceModel.Channels;
using System.Xml.Schema;
using Obnevio.Workflow.ComponentModel;
using Microsoft.IdentityModel.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IdentityModel.Policy;
using Microsoft.IdentityModel.Tokens;
using Microsoft.IdentityModel.Claims;
using System.ServiceModel.Security;
using System.ServiceModel.Web;
using System.Security.AccessControl;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Connection.Discovery;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// A helper class that is used to manage the service host for the Management 
    /// Service.  Using this class allows the Workflow Service to start and stop 
    /// the listening service for the duration of the Service's execution.
    /// </summary>
    class WorkflowManagementServiceHost
    {
        /// <summary>
        /// Forwards to the base ServiceAuthenticationManager without changing the policies or the
        /// message, so authentication behaves as the default.
        /// </summary>
        private class TestAuthManage2r : ServiceAuthenticationManager
        {
            public override ReadOnlyCollection<IAuthorizationPolicy> Authenticate(ReadOnlyCollection<IAuthorizationPolicy> authPolicy, Uri listenUri, ref System.ServiceModel.Channels.Message message)
            {
                return base.Authenticate(authPolicy, listenUri, ref message);
            }
        }

        private class TestAuthManager : ClaimsAuthenticationManager
        {
            public override IClaimsPrincipal Authenticate(string resourceName, IClaimsPrincipal incomingPrincipal)
            {
                return base.Authenticate(resourceName, incomingPrincipal);
            }
        }
        /// <summary>
        /// Assigned only after Open succeeds and never cleared. A failed open leaves it null so the
        /// next start tries again, while after a stop StartService does nothing.
        /// </summary>
        static ServiceHost serviceHost;
        static IAsyncResult close;
        internal static void StartService()
        {
            try
            {
                // Create a new service instance if we're not already running
                if (serviceHost == null)
                {
                    ServiceHost host = new ServiceHost(typeof(WorkflowManagementService));
                    try
                    {
                        // Check if the service is enabled for discovery
                        if ((bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.WfServerAdvertise))
                        {
                            // advertise the service using the WSDiscovery protocol
                            ServiceHostExtension.AdvertiseService(host);
                            ServiceHostExtension.AdvertiseContractVersion(host, typeof(IManageWorkflow));
                            ServiceHostExtension.AdvertiseMachineInfo(host, typeof(IManageWorkflow));
                        }

                        // Initialize the Federated Configuration
                        Microsoft.IdentityModel.Configuration.ServiceConfiguration config = new Microsoft.IdentityModel.Configuration.ServiceConfiguration();
                        // Federation is configured before the URL is read and before the
                        // authentication behavior is added.
                        Microsoft.IdentityModel.Tokens.FederatedServiceCredentials.ConfigureServiceHost(host, config);

                        // Uses the first HTTP or net.tcp endpoint in configuration order.
                        ServerApplication.ManagementServiceUrl = DiscoverManagementServiceUrl(host);

                        // Last and in its own method: Mono's System.ServiceModel has no
                        // ServiceAuthenticationBehavior, so there only this step fails (logged above).
                        AddAuthenticationBehavior(host);
                    }
                    catch (Exception ex)
                    {
                        WfLog.HandleException(ex);
                        // Only a TypeInitializationException stops the start. Any other setup
                        // failure is logged and the host is still opened with whatever setup
                        // finished, possibly without a recorded URL or authentication behavior.
                        if (ex is System.TypeInitializationException) return;
                    }

                    host.Open();
                    WfLog.Log(String.Format(@"Communication services started. Listening at: {0}",
                            ServerApplication.ManagementServiceUrl));
                    serviceHost = host;
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex, WorkflowLogLevel.Communication);
            }
        }

        private static void AddAuthenticationBehavior(ServiceHost host)
        {
            // An authentication behavior already supplied by configuration is kept; the
            // pass-through manager is added only when none exists.
            ServiceAuthenticationBehavior behavior = host.Description.Behaviors.Find<ServiceAuthenticationBehavior>();
            if (behavior == null)
            {
                behavior = new ServiceAuthenticationBehavior()
                {
                    ServiceAuthenticationManager = new WorkflowManagementServiceHost.TestAuthManage2r()
                };
                host.Description.Behaviors.Add(behavior);
            }
        }

        private static string DiscoverManagementServiceUrl(ServiceHost host)
        {
            foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
            {
                // This build's management endpoints are plain HTTP (Mono's net.tcp serves one session per endpoint at a time).
                if (endpoint.Address.Uri.AbsoluteUri.StartsWith("net.tcp://") || endpoint.Address.Uri.Scheme == Uri.UriSchemeHttp)
                {
                    return string.Format(@"{0}:{1}", endpoint.Address.Uri.Host, endpoint.Address.Uri.Port);
                }
            }

            // Used when no endpoint matches, including when configuration defines no endpoints.
            return "localhost:8085";
        }

        internal static void StopService()
        {
            // Does nothing for a missing or already closed host, and does not wait for the close
            // to finish.
            if (serviceHost != null && serviceHost.State != CommunicationState.Closed)
            {
                WfLog.Trace("Communication services shutting down. ");
                // Closed on a task: Mono's ServiceHostBase.BeginClose throws (it never makes its close delegate).
                close = System.Threading.Tasks.Task.Run(() => serviceHost.Close());
            }
        }


        internal static void EndStopService()
        {
            // Does nothing unless StopService started a close. Wait rethrows a failure from Close
            // wrapped in an AggregateException, which this method does not catch.
            if (close != null)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                ((System.Threading.Tasks.Task)close).Wait();
                WfLog.Trace("Communication services shut down. {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(sw.Elapsed, 2, false));
            }
        }
    }
}
