using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Obnevio.Workflow.Objects.Subscriber
{
    /// <summary>
    /// One-way calls to the workflow server's queued services (creation, notification, subscriber
    /// tracing) at the addresses the server gave on connecting. One channel factory per address is
    /// kept for the process; each call uses a channel of its own.
    /// </summary>
    internal static class QueuedServices
    {
        private static readonly Dictionary<string, ChannelFactory> Factories = new Dictionary<string, ChannelFactory>(StringComparer.OrdinalIgnoreCase);

        public static void Send<T>(string address, Action<T> call)
        {
            if (string.IsNullOrEmpty(address))
            {
                throw new InvalidOperationException(string.Format("The workflow server gave no address for its {0} queue.", typeof(T).Name));
            }
            // The server names a queue "<machine>/<path>" (its hosts' Address); its queued services
            // answer over HTTP on the management port (in a server's process its own, else the default),
            // at localhost when the machine is this one.
            Uri uri;
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
            {
                string machine = address.Substring(0, address.IndexOf('/'));
                machine = string.Equals(machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ? "localhost" : machine;
                string management = ServerApplication.ManagementServiceUrl;
                string port = management != null && management.Contains(":") ? management.Substring(management.LastIndexOf(':') + 1) : WorkflowServerRegistration.DefaultPort.ToString();
                uri = new Uri("http://" + machine + ":" + port + address.Substring(address.IndexOf('/')));
            }
            ChannelFactory<T> factory;
            lock (Factories)
            {
                ChannelFactory existing;
                if (!Factories.TryGetValue(typeof(T).FullName + "|" + address, out existing) || existing.State != CommunicationState.Opened && existing.State != CommunicationState.Created)
                {
                    existing = new ChannelFactory<T>(BindingFor(uri), new EndpointAddress(uri));
                    Factories[typeof(T).FullName + "|" + address] = existing;
                }
                factory = (ChannelFactory<T>)existing;
            }
            T channel = factory.CreateChannel();
            var communication = (ICommunicationObject)channel;
            try
            {
                call(channel);
                communication.Close();
            }
            catch
            {
                communication.Abort();
                throw;
            }
        }

        private static Binding BindingFor(Uri address)
        {
            switch (address.Scheme)
            {
                case "net.tcp":
                    var tcp = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
                    tcp.ReaderQuotas.MaxArrayLength = int.MaxValue;
                    tcp.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                    return tcp;
                case "http":
                    return new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
                default:
                    throw new NotSupportedException(string.Format("The queue address '{0}' uses a transport this subscriber does not speak.", address));
            }
        }
    }
}
