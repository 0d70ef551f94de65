using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// A helper class that is used to manage the service host for the Web Management 
    /// Service.  Using this class allows the Workflow Service to start and stop 
    /// the listening service for the duration of the Service's execution.
    /// </summary>
    class WorkflowWebManagementServiceHost
    {
        static ServiceHost serviceHost;
        static IAsyncResult close;

        /// <summary>
        /// Null until StartService has opened a host.
        /// </summary>
        internal static ServiceHost Host
        {
            get { return serviceHost; }
        }

        internal static void StartService()
        {
            try
            {
                // Create a new service instance if we're not already running
                if (serviceHost == null)
                {
                    ServiceHost host = new ServiceHost(typeof(WorkflowWebManagementService),
                        new Uri("http://localhost/wfs"));

                    // The operations read the request body as a stream, whatever its content type (or none).
                    foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
                        if (endpoint.Binding is WebHttpBinding web)
                        {
                            // Must be set before the CustomBinding is built, because CustomBinding
                            // copies the binding elements when it is constructed and later changes
                            // to web would not reach it.
                            web.ContentTypeMapper = new MyWebContentMapper();
                            CustomBinding binding = new CustomBinding(web);
                            // Finds the encoder's position so the wrapper replaces it in place,
                            // leaving the other elements and their order intact.
                            int encoding = binding.Elements.IndexOf(binding.Elements.Find<MessageEncodingBindingElement>());
                            binding.Elements[encoding] = new WebApiEncodingBindingElement((MessageEncodingBindingElement)binding.Elements[encoding]);
                            endpoint.Binding = binding;
                        }
                    host.Open();
                    WfLog.Log(String.Format(@"Web Communication services started."));
                    // Kept only once Open has succeeded; a failure leaves serviceHost null, so the
                    // next StartService starts again from scratch.
                    serviceHost = host;
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex, WorkflowLogLevel.Communication);
            }
        }

        internal static void StopService()
        {
            if (serviceHost != null && serviceHost.State != CommunicationState.Closed)
            {
                WfLog.Trace("Communication services shutting down. ");
                // Closed on a task: Mono's ServiceHostBase.BeginClose throws (it never makes its close delegate).
                close = System.Threading.Tasks.Task.Run(() => serviceHost.Close());
            }
        }


        internal static void EndStopService()
        {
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
