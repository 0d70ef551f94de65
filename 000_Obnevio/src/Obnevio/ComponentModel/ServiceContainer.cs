using System;
using System.Collections.Generic;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// Services by type, falling back to a parent provider that can be changed at any time.
    /// Adding a service again replaces the earlier one.
    /// </summary>
    public class ServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public ServiceContainer()
        {
        }

        public ServiceContainer(IServiceProvider parent)
        {
            this.Parent = parent;
        }

        public IServiceProvider Parent { get; set; }

        public IDictionary<Type, object> Services
        {
            get { return this.services; }
        }

        public void AddService(Type serviceType, object service)
        {
            this.services[serviceType] = service;
        }

        public object GetService(Type serviceType)
        {
            object service;
            if (this.services.TryGetValue(serviceType, out service))
                return service;
            return this.Parent != null ? this.Parent.GetService(serviceType) : null;
        }
    }
}
