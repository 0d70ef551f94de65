// Stands in for Windows Identity Foundation (Microsoft.IdentityModel): only what the workflow
// server's service hosts call. No security token service is used here: a host keeps its own
// credentials, and callers' principals pass through the configured claims authentication manager;
// a call without credentials from this machine runs as the host's account.
using System;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;

namespace Microsoft.IdentityModel.Claims
{
    /// <summary>A principal whose identity carries claims.</summary>
    public interface IClaimsPrincipal : IPrincipal
    {
    }

    /// <summary>A principal made from a caller's identity.</summary>
    public sealed class ClaimsPrincipal : IClaimsPrincipal
    {
        private readonly IPrincipal inner;

        public ClaimsPrincipal(IPrincipal inner)
        {
            this.inner = inner;
        }

        public IIdentity Identity
        {
            get { return this.inner.Identity; }
        }

        public bool IsInRole(string role)
        {
            return this.inner.IsInRole(role);
        }
    }

    /// <summary>Turns an incoming principal into the one the service works with.</summary>
    public class ClaimsAuthenticationManager
    {
        public virtual IClaimsPrincipal Authenticate(string resourceName, IClaimsPrincipal incomingPrincipal)
        {
            return incomingPrincipal;
        }
    }
}

namespace Microsoft.IdentityModel.Configuration
{
    using Microsoft.IdentityModel.Claims;

    /// <summary>The identity settings of a service.</summary>
    public class ServiceConfiguration
    {
        public ServiceConfiguration()
        {
            ClaimsAuthenticationManager = new ClaimsAuthenticationManager();
        }

        public ClaimsAuthenticationManager ClaimsAuthenticationManager { get; set; }
    }
}

namespace Microsoft.IdentityModel.Tokens
{
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Configuration;

    public static class FederatedServiceCredentials
    {
        /// <summary>
        /// Lets every call of the host run under the principal that the configuration's claims
        /// authentication manager makes of the caller.
        /// </summary>
        public static void ConfigureServiceHost(ServiceHostBase host, ServiceConfiguration configuration)
        {
            host.Description.Behaviors.Add(new ClaimsBehavior(configuration));
        }

        private sealed class ClaimsBehavior : IServiceBehavior, ICallContextInitializer
        {
            private readonly ServiceConfiguration configuration;

            public ClaimsBehavior(ServiceConfiguration configuration)
            {
                this.configuration = configuration;
            }

            public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
                foreach (ChannelDispatcherBase channelDispatcher in serviceHostBase.ChannelDispatchers)
                {
                    foreach (EndpointDispatcher endpoint in ((ChannelDispatcher)channelDispatcher).Endpoints)
                    {
                        foreach (DispatchOperation operation in endpoint.DispatchRuntime.Operations)
                        {
                            operation.CallContextInitializers.Add(this);
                        }
                    }
                }
            }

            public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }

            public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
            {
                IPrincipal previous = Thread.CurrentPrincipal;
                ServiceSecurityContext security = ServiceSecurityContext.Current;
                IPrincipal caller = security != null && security.WindowsIdentity != null && !security.IsAnonymous
                    ? new WindowsPrincipal(security.WindowsIdentity)
                    : IsLoopback(message) ? new WindowsPrincipal(WindowsIdentity.GetCurrent()) : previous;
                Thread.CurrentPrincipal = this.configuration.ClaimsAuthenticationManager.Authenticate(
                    message.Headers.To == null ? null : message.Headers.To.ToString(), new ClaimsPrincipal(caller));
                return previous;
            }

            /// <summary>
            /// A call without credentials from this machine runs as the host's own account: on
            /// this platform the transport carries no Windows identity.
            /// </summary>
            private static bool IsLoopback(Message message)
            {
                object property;
                if (!message.Properties.TryGetValue(RemoteEndpointMessageProperty.Name, out property))
                {
                    return false;
                }
                System.Net.IPAddress address;
                return System.Net.IPAddress.TryParse(((RemoteEndpointMessageProperty)property).Address, out address) && System.Net.IPAddress.IsLoopback(address);
            }

            public void AfterInvoke(object correlationState)
            {
                Thread.CurrentPrincipal = (IPrincipal)correlationState;
            }
        }
    }
}
