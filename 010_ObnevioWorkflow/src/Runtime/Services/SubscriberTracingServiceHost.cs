/*
 * Owns the WCF host for the subscriber tracing service and reads its queue address and security
 * mode from the executable's service model configuration. One static SubscriberTracingService
 * instance is reused for every host created, which the service's single-instance behavior allows.
 * StartService opens a host when none is running. StopService closes it and clears IsRunning, so a
 * later StartService builds a fresh host around the same instance. The queue details are loaded
 * lazily by whichever of Address or UseTransportSecurity is read first, and one load fills both.
 */
using System;
using System.ComponentModel.Design;
using System.Configuration;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.DataContracts;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Common.ErrorHandling;
using Obnevio.Workflow.Connection.Discovery;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// A helper class that is used to manage the service host for the Subscriber 
    /// Tracing Service.  Using this class allows the Workflow Service to start and stop 
    /// the listening service for the duration of the Service's execution.
    /// </summary>
    internal static class SubscriberTracingServiceHost
    {
        private static ServiceHost serviceHost = null;
        /// <summary>
        /// Shared across restarts, so its SubscriberSystem is reassigned on each start.
        /// </summary>
        private static SubscriberTracingService instance = new SubscriberTracingService();
        internal static bool IsRunning { get; set; }

        private static string address;
        internal static string Address
        {
            get
            {
                if (string.IsNullOrEmpty(address))
                {
                    LoadQueueDetails();
                }
                return SubscriberTracingServiceHost.address;
            }
        }

        private static bool? useTransportSecurity;
        internal static bool UseTransportSecurity
        {
            get
            {
                if (!useTransportSecurity.HasValue)
                {
                    LoadQueueDetails();
                }
                return useTransportSecurity ?? true;
            }
        }

        internal static void StartService()
        {
            try
            {
                // After StopService, IsRunning is false, so this builds a new host even though
                // serviceHost still refers to the closed one.
                if (!IsRunning || serviceHost == null)
                {
                    instance.SubscriberSystem = ServerApplication.GetSystem<SubscriberSystem>();
                    serviceHost = new ServiceHost(instance);
                    serviceHost.Description.Behaviors.Add(new PoisonErrorBehaviorAttribute(typeof(PoisonErrorHandler)));
                    serviceHost.Open();
                    IsRunning = true;

                    WfLog.Log("Workflow subscriber tracing service has been started.");
                }
            }
            catch (Exception ex)
            {
                // Start failures are logged only when server queues are configured; without them
                // the failure passes silently and IsRunning stays false.
                if (ServerApplication.Instance.AreServerQueuesConfigured)
                {
                    WfLog.HandleException(ex, WorkflowLogLevel.Communication);
                }
            }
        }

        internal static void StopService()
        {
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                if (serviceHost == null)
                {
                    return;
                }
                WfLog.Trace("Tracing services shutting down. ");
                IsRunning = false;
                // Closes only an opened or opening host; a faulted or already closed host is left
                // as it is, though IsRunning is still cleared.
                if (serviceHost.State == CommunicationState.Opened
                    || serviceHost.State == CommunicationState.Opening)
                {
                    serviceHost.Close();
                }

                WfLog.Trace("Tracing services shutdown. {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(sw.Elapsed, 2, false));
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex, WorkflowLogLevel.Communication);
            }
        }

        private static void LoadQueueDetails()
        {
            // Detect queue name and WCF message security from the App.config.
            ServiceModelSectionGroup group = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));
            // Takes the first endpoint configured for the service. A missing service entry or
            // endpoint throws to whoever read Address or UseTransportSecurity.
            Uri queueUri = group.Services.Services["Obnevio.Workflow.Runtime.Services.SubscriberTracingService"].Endpoints[0].Address;

            // For localhost, we should use machine name instead.
            address = (string.Equals(queueUri.Host, "localhost", StringComparison.OrdinalIgnoreCase)) ?
                Environment.MachineName + queueUri.LocalPath :
                queueUri.Host + queueUri.LocalPath;

            NetMsmqBindingElement queueBinding = group.Bindings.NetMsmqBinding.Bindings["queueBinding"];
            if (queueBinding != null)
            {
                // Transport or Both turns transport security on, while None or Message turns it
                // off; without a binding named queueBinding it defaults to true.
                useTransportSecurity = (queueBinding.Security.Mode == NetMsmqSecurityMode.Transport ||
                                        queueBinding.Security.Mode == NetMsmqSecurityMode.Both);
            }
            else
            {
                useTransportSecurity = true;
            }
        }
    }
}
