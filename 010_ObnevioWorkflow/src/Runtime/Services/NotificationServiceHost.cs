/*
 * Owns the WCF host for the singleton NotificationService. StartService gives the shared service
 * object its SubscriberSystem, opens a host with a poison-message error behavior, and publishes
 * the queue's security flag and address as a connection string on ServerApplication. StopService
 * closes the host and then waits for in-flight notifications by polling
 * NotificationService.NotificationsInProgress. Address and UseTransportSecurity read the
 * configuration on first use and cache the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using Microsoft.IdentityModel.Claims;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Xml.Serialization;
using System.Workflow.Runtime.Hosting;
using System.Workflow.Runtime;
using System.Workflow.ComponentModel;
using System.ComponentModel;
using Obnevio.Workflow.Common.ErrorHandling;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.BusinessProcess;
using System.Resources;
using System.Collections;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// An internal class used to manage the notification queue.
    /// </summary>
    internal static class NotificationServiceHost
    {
        /// <summary>
        /// Null until StartService first runs; StopService returns at once while it is null.
        /// </summary>
        private static ServiceHost serviceHost = null;

        /// <summary>
        /// Every host built by StartService wraps this same object, which its
        /// InstanceContextMode.Single behavior requires.
        /// </summary>
        private static NotificationService instance = new NotificationService();

        /// <summary>
        /// A flag whether the notification service is currently processing requests.
        /// </summary>
        internal static bool IsRunning { get; set; }

        /// <summary>
        /// Cached queue path; a null or empty value makes the next Address read load the
        /// configuration again.
        /// </summary>
        private static string address;

        /// <summary>
        /// The URI for the notification queue.
        /// </summary>
        internal static string Address
        {
            get
            {
                if (string.IsNullOrEmpty(address))
                {
                    LoadQueueDetails();
                }

                return address;
            }
        }

        /// <summary>
        /// Null means configuration has not been read yet; LoadQueueDetails always sets it when it
        /// completes.
        /// </summary>
        private static bool? useTransportSecurity;

        /// <summary>
        /// Whether transport security is being used.
        /// </summary>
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

        /// <summary>
        /// Ensures that notification service queues are running
        /// </summary>
        internal static void StartService()
        {
            try
            {
                // A host is built only when the service is not running or no host exists. Nothing
                // here retries a failed Open, so an Open failure goes straight to the outer catch
                // with IsRunning still false.
                if (NotificationServiceHost.IsRunning == false || NotificationServiceHost.serviceHost == null)
                {
                    // The SubscriberSystem is assigned before the host opens, so calls that arrive
                    // right after Open can already use it.
                    instance.SubscriberSystem = ServerApplication.GetSystem<SubscriberSystem>();
                    NotificationServiceHost.serviceHost = new ServiceHost(instance);
                    NotificationServiceHost.serviceHost.Description.Behaviors.Add(new PoisonErrorBehaviorAttribute(typeof(PoisonErrorHandler)));
                    NotificationServiceHost.serviceHost.Open();
                    NotificationServiceHost.IsRunning = true;

                    try
                    {
                        // Formats as the flag, a bar, then the address, for example True followed
                        // by a bar and the machine-based queue path. Reading either property may
                        // load configuration, and a failure here is logged without undoing the
                        // start.
                        ServerApplication.NotificationQueueConnectionString = string.Format("{0}|{1}", UseTransportSecurity, Address);
                    }
                    catch (Exception ex)
                    {
                        WfLog.HandleExceptionNoEvent(ex);
                    }

                    WfLog.Log("Workflow notification service has been started.");
                }
            }
            catch (Exception error)
            {
                // There are three outcomes. A configured server with a node id gets full exception
                // handling; a configured server without a node id logs only the message; an
                // unconfigured server logs a fixed notice.
                if (ServerApplication.Instance.AreServerQueuesConfigured)
                {
                    if (!string.IsNullOrEmpty(ServerApplication.Instance.NodeId))
                    {
                        WfLog.HandleException(error, "Communication");
                    }
                    else
                    {
                        WfLog.Log(error.Message);
                    }
                }
                else
                {
                    WfLog.Log("Queue services have not been started because the workflow server is not configured.");
                }
            }
        }

        /// <summary>
        /// Stops the notification queue.
        /// </summary>
        internal static void StopService(bool fromShutdown)
        {
            try
            {
                if (NotificationServiceHost.serviceHost == null)
                {
                    return; //Notification queue never initialized
                }
                // IsRunning is cleared before closing, so a StartService call made during shutdown
                // builds a new host.
                NotificationServiceHost.IsRunning = false;
                if (NotificationServiceHost.serviceHost.State == CommunicationState.Opened || NotificationServiceHost.serviceHost.State == CommunicationState.Opening)
                {
                    NotificationServiceHost.serviceHost.Close();
                }

                if (!fromShutdown)
                {
                    WfLog.Log("Workflow notification service is being shut down.");
                }

                CheckForProcessingWorkflows();
                CheckForProcessingWorkflows();
            }
            catch (Exception error)
            {
                WfLog.HandleException(error, "Communication");
            }
        }

        #region Private Member Functions

        /// <summary>
        /// Waits until the notification service has no notifications still processing.
        /// </summary>
        private static void CheckForProcessingWorkflows()
        {
            DateTime startTime = DateTime.UtcNow;
            TimeSpan maxWaitForClosing = TimeSpan.FromSeconds(120);
            // Waits up to 120 seconds, in 25 ms steps, for the host to leave Closing. It then
            // polls every 50 ms, with no limit, until no notifications are in progress.
            while (NotificationServiceHost.serviceHost.State == CommunicationState.Closing)
            {
                Thread.Sleep(25);
                if (DateTime.UtcNow - startTime > maxWaitForClosing)
                {
                    break;
                }
            }

            // Unlike the creation host, progress here is written with WfLog.Log rather than Trace,
            // and the count is repeated about every 15 seconds while waiting.
            if (NotificationService.NotificationsInProgress > 0)
            {
                WfLog.Log(string.Format("Workflow notifcation service has {0} notifications still processing.", NotificationService.NotificationsInProgress));
            }

            DateTime lastWaitLogTime = DateTime.UtcNow;
            TimeSpan waitIntraval = TimeSpan.FromSeconds(15);
            do
            {
                Thread.Sleep(50);
                if (DateTime.UtcNow - lastWaitLogTime > waitIntraval)
                {
                    WfLog.Log(string.Format("Workflow notifcation service has {0} notifications still processing.", NotificationService.NotificationsInProgress));
                    lastWaitLogTime = DateTime.UtcNow;
                }
            } while (NotificationService.NotificationsInProgress > 0);

            WfLog.Trace(string.Format("Workflow notifcation service closed. Duration: {0}", DateTime.UtcNow - startTime));
        }

        /// <summary>
        /// Reads the queue details from the application configuration file. Called by Address, UseTransportSecurity.
        /// </summary>
        private static void LoadQueueDetails()
        {
            ServiceModelSectionGroup group = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));

            // Uses the first endpoint of the service configured under the NotificationService type
            // name. A localhost host is swapped for the machine name, so localhost with path
            // /private/notify yields the machine name followed by /private/notify.
            Uri serviceAddress = group.Services.Services["Obnevio.Workflow.Runtime.Services.NotificationService"].Endpoints[0].Address;
            address = string.Equals(serviceAddress.Host, "localhost", StringComparison.OrdinalIgnoreCase) ?
                Environment.MachineName + serviceAddress.LocalPath : serviceAddress.Host + serviceAddress.LocalPath;

            // Uses the same binding name, queueBinding, as the creation host; when that binding is
            // absent, transport security is assumed.
            NetMsmqBindingElement binding = group.Bindings.NetMsmqBinding.Bindings["queueBinding"];
            if (binding != null)
            {
                useTransportSecurity = binding.Security.Mode == NetMsmqSecurityMode.Transport || binding.Security.Mode == NetMsmqSecurityMode.Both;
            }
            else
            {
                useTransportSecurity = true;
            }
        }
        #endregion

    }
}
