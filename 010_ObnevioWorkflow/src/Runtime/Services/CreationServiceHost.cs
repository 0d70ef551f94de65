/*
 * Owns the WCF host for the singleton CreationService: it starts and stops the host, keeps two
 * Windows performance counters for started workflows, and reads the creation queue's address and
 * security mode from the executable's configuration. StartService builds the host with a
 * poison-message error behavior. If opening fails with an InvalidOperationException, it rebuilds
 * the host without the endpoint named LegacyCreationQueue and tries once more. StopService closes
 * the host and then blocks until CreationService reports no creations in progress. Address and
 * UseTransportSecurity load configuration on first read and cache the result.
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
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// An internal class used to manage the creation queue.
    /// </summary>
    internal static class CreationServiceHost
    {
        /// <summary>
        /// Null until StartService first runs; StopService returns immediately while it is still
        /// null.
        /// </summary>
        private static ServiceHost serviceHost = null;

        /// <summary>
        /// Every host built by StartService wraps this one object, so replacing serviceHost during
        /// a retry keeps the same CreationService.
        /// </summary>
        private static CreationService instance = new CreationService();

        /// <summary>
        /// Both counters stay null when the UseQueues option is off or counter setup failed;
        /// NotifyInstanceCreated skips whichever is null.
        /// </summary>
        private static PerformanceCounter workflowsStartedTotal;

        private static PerformanceCounter workflowsStartedRate;

        /// <summary>
        /// A flag whether the creation service is currently processing requests.
        /// </summary>
        internal static bool IsRunning { get; set; }

        /// <summary>
        /// Cached queue path. A null or empty value triggers a configuration read on the next
        /// Address access.
        /// </summary>
        private static string address;

        /// <summary>
        /// The URI for the creation queue.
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
        /// Null means configuration has not been read yet; after LoadQueueDetails completes it
        /// always holds a value.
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
        /// Starts the creation queue service.
        /// </summary>
        internal static void StartService()
        {
            try
            {
                // A running service with an existing host is left as it is by the condition below.
                // A running flag with no host still leads to a new host being built.
                if (CreationServiceHost.IsRunning)
                {
                    WfLog.Trace("Creation service starting skipped due to it already running.");
                }

                if (CreationServiceHost.IsRunning == false || CreationServiceHost.serviceHost == null)
                {
                    // The option value is cast straight to bool, so a missing or non-boolean
                    // option throws into the outer catch before any host is built.
                    bool useQueues = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.UseQueues);
                    if (useQueues)
                    {
                        CreatePerformanceCounters();
                    }

                    CreationServiceHost.serviceHost = new ServiceHost(CreationServiceHost.instance);
                    // The poison error behavior is added before Open, because WCF applies
                    // description behaviors when the host opens.
                    CreationServiceHost.serviceHost.Description.Behaviors.Add(new PoisonErrorBehaviorAttribute(typeof(PoisonErrorHandler)));
                    try
                    {
                        CreationServiceHost.serviceHost.Open();
                    }
                    catch (InvalidOperationException ex)
                    {
                        // A host that failed to open cannot be reopened. It is therefore aborted
                        // and disposed, then replaced by a fresh host built the same way.
                        CreationServiceHost.serviceHost.Abort();
                        ((IDisposable)CreationServiceHost.serviceHost).Dispose();
                        serviceHost = new ServiceHost(CreationServiceHost.instance);
                        CreationServiceHost.serviceHost.Description.Behaviors.Add(new PoisonErrorBehaviorAttribute(typeof(PoisonErrorHandler)));

                        //if there are any endpoints that fail to open, the host will fail to open and we need to restart the server
                        bool foundMsmqEndpoint = false;
                        // Endpoints are scanned from the end so that RemoveAt does not shift
                        // entries that are still to be checked; only the first match found is
                        // removed.
                        for (int i = CreationServiceHost.serviceHost.Description.Endpoints.Count - 1; i >= 0; i--)
                        {
                            if (CreationServiceHost.serviceHost.Description.Endpoints[i].Name == "LegacyCreationQueue")
                            {
                                CreationServiceHost.serviceHost.Description.Endpoints.RemoveAt(i);
                                foundMsmqEndpoint = true;
                                break;
                            }
                        }
                        // The second Open happens only if the legacy endpoint existed, and a
                        // failure there propagates to the outer catch. If no such endpoint
                        // existed, the original exception is rethrown unchanged.
                        if (foundMsmqEndpoint)
                        {
                            WfLog.Trace(ex);
                            WfLog.Log(string.Format("Removed Legacy Creation Queue due to service startup failure: {0}. Reconfigure the Workflow Server to re-enable the legacy creation queue.", ex.Message));
                            CreationServiceHost.serviceHost.Open();
                        }
                        else
                        {
                            throw;
                        }
                    }

                    WfLog.Log("Workflow creation service has been started.");
                    // Set only after a successful Open, so a failed start leaves IsRunning false
                    // and a later StartService call tries again.
                    CreationServiceHost.IsRunning = true;
                }
            }
            catch (Exception error)
            {
                // Full exception handling applies only when the server's queues are configured;
                // otherwise only the exception message is logged.
                if (ServerApplication.Instance.AreServerQueuesConfigured)
                {
                    WfLog.HandleException(error, "Communication");
                }
                else
                {
                    WfLog.Log(error.Message);
                }
            }
        }

        /// <summary>
        /// Create performance counters for monitoring usage.
        /// </summary>
        private static void CreatePerformanceCounters()
        {
            try
            {
                // The category and its two counters are created only when the category is missing;
                // an existing category is not altered.
                if (!PerformanceCounterCategory.Exists("Obnevio Workflow Queues"))
                {
                    CounterCreationDataCollection collection = new CounterCreationDataCollection();
                    collection.Add(new CounterCreationData("Workflows Started Total", string.Empty, PerformanceCounterType.NumberOfItems32));
                    // RateOfCountsPerSecond32 reports increments per second between samples, while
                    // NumberOfItems32 reports the running total. NotifyInstanceCreated increments
                    // both together.
                    collection.Add(new CounterCreationData("Workflows Started Rate", string.Empty, PerformanceCounterType.RateOfCountsPerSecond32));

                    PerformanceCounterCategory.Create("Obnevio Workflow Queues", "Performance data for the Obnevio Workflow", PerformanceCounterCategoryType.SingleInstance, collection);
                }

                // readOnly is false so the counters can be incremented, and the empty instance
                // name matches the SingleInstance category.
                workflowsStartedTotal = new PerformanceCounter("Obnevio Workflow Queues", "Workflows Started Total", string.Empty, false);
                workflowsStartedRate = new PerformanceCounter("Obnevio Workflow Queues", "Workflows Started Rate", string.Empty, false);
            }
            catch (Exception ex)
            {
                // Any failure is only traced. This can leave one or both counters null, and
                // workflow creation then continues without them.
                WfLog.Trace(ex);
            }
        }

        /// <summary>
        /// Stops the creation queue.
        /// </summary>
        internal static void StopService(bool fromShutdown)
        {
            try
            {
                if (CreationServiceHost.serviceHost == null)
                {
                    return; //creation queue never initialized
                }
                // IsRunning is cleared before closing, so a StartService call made during shutdown
                // builds a new host.
                CreationServiceHost.IsRunning = false;
                // Close is attempted only in the Opened or Opening state; a host in any other
                // state is not closed here.
                if (CreationServiceHost.serviceHost.State == CommunicationState.Opened || CreationServiceHost.serviceHost.State == CommunicationState.Opening)
                {
                    CreationServiceHost.serviceHost.Close();
                }

                if (!fromShutdown)
                {
                    WfLog.Log("Workflow creation service is being shut down.");
                }

                // Blocks the calling thread until in-flight creations finish, so stopping can take
                // longer than closing the host.
                CheckForProcessingWorkflows();
            }
            catch (Exception error)
            {
                WfLog.HandleException(error, "Communication");
            }
        }

        /// <summary>
        /// Called by the service to notify that an instance is created.
        /// </summary>
        public static void NotifyInstanceCreated()
        {
            // Every exception is swallowed so that a counter failure never fails a workflow
            // creation that has already succeeded.
            try
            {
                if (workflowsStartedRate != null)
                {
                    workflowsStartedRate.Increment();
                }
                if (workflowsStartedTotal != null)
                {
                    workflowsStartedTotal.Increment();
                }
            }
            catch { }
        }

        #region Private Member Functions

        /// <summary>
        /// Waits until the creation service has no workflows still processing.
        /// </summary>
        private static void CheckForProcessingWorkflows()
        {
            DateTime startTime = DateTime.UtcNow;
            // First phase: poll every 25 ms while the host is Closing, giving up after 120 seconds
            // even if it never leaves that state.
            TimeSpan maxWaitForClosing = TimeSpan.FromSeconds(120);
            while (CreationServiceHost.serviceHost.State == CommunicationState.Closing)
            {
                Thread.Sleep(25);
                if (DateTime.UtcNow - startTime > maxWaitForClosing)
                {
                    break;
                }
            }

            if (CreationService.CreationsInProgress > 0)
            {
                WfLog.Trace(string.Format("Workflow creation service has {0} workflows still processing.", CreationService.CreationsInProgress));
            }

            DateTime lastWaitLogTime = DateTime.UtcNow;
            TimeSpan waitIntraval = TimeSpan.FromSeconds(15);
            // Second phase: the do-while sleeps at least 50 ms even when no creations are running.
            // It then keeps polling, with no time limit, until the counter reaches zero, tracing
            // the count about every 15 seconds.
            do
            {
                Thread.Sleep(50);
                if (DateTime.UtcNow - lastWaitLogTime > waitIntraval)
                {
                    WfLog.Trace(string.Format("Workflow creation service has {0} workflows still processing.", CreationService.CreationsInProgress));
                    lastWaitLogTime = DateTime.UtcNow;
                }
            } while (CreationService.CreationsInProgress > 0);

            // The duration is measured from startTime, so it covers both waiting phases.
            WfLog.Trace(string.Format("Workflow creation service closed. Duration: {0}", DateTime.UtcNow - startTime));
        }

        /// <summary>
        /// Reads the queue details from the application configuration file. Called by Address, UseTransportSecurity.
        /// </summary>
        private static void LoadQueueDetails()
        {
            // Reads the executable's own configuration file on every call; the callers cache the
            // results in address and useTransportSecurity.
            ServiceModelSectionGroup group = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));

            // Only the first endpoint of the service registered under the CreationService type
            // name is used. A missing service entry or an empty endpoint list throws to the
            // Address or UseTransportSecurity caller.
            Uri serviceAddress = group.Services.Services["Obnevio.Workflow.Runtime.Services.CreationService"].Endpoints[0].Address;
            // A localhost host is replaced by the machine name, and the URI path is appended
            // directly. Host localhost with path /private/creation becomes the machine name
            // followed by /private/creation; host server01 with the same path becomes
            // server01/private/creation.
            address = string.Equals(serviceAddress.Host, "localhost", StringComparison.OrdinalIgnoreCase) ?
                Environment.MachineName + serviceAddress.LocalPath : serviceAddress.Host + serviceAddress.LocalPath;

            // The binding named queueBinding decides the security flag; when that binding is
            // absent, transport security is assumed.
            NetMsmqBindingElement binding = group.Bindings.NetMsmqBinding.Bindings["queueBinding"];
            if (binding != null)
            {
                // Transport and Both count as transport security; None and Message do not.
                useTransportSecurity = binding.Security.Mode == NetMsmqSecurityMode.Transport || binding.Security.Mode == System.ServiceModel.NetMsmqSecurityMode.Both;
            }
            else
            {
                useTransportSecurity = true;
            }
        }

        #endregion

    }
}
