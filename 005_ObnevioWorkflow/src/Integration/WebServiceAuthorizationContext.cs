/*
 * Acts as an IServiceProvider for activities by passing both registration and lookup to one
 * private ServiceContainer owned by the context.
 */
using Obnevio.ComponentModel;
using System;

namespace Obnevio.Workflow.Integration
{
    /// <summary>
    /// Provides context for Activity execution to access various remote services.
    /// </summary>
    public class WebServiceAuthorizationContext : IServiceProvider
    {
        /// <summary>
        /// Created with the context and never replaced, so every AddService and GetService call on
        /// an instance works against the same container.
        /// </summary>
        private ServiceContainer container = new ServiceContainer();

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceAuthorizationContext"/> class.
        /// </summary>
        public WebServiceAuthorizationContext()
        {
        }

        /// <summary>
        /// Adds a service.
        /// </summary>
        public void AddService(Type typeofService, object service)
        {
            container.AddService(typeofService, service);
        }

        #region IServiceProvider Members

        /// <summary>
        /// Gets a service given its type.
        /// </summary>
        public Object GetService(Type serviceType)
        {
            return container.GetService(serviceType);
        }

        #endregion
    }
}
