/*
 * A plain ITypeDescriptorContext that carries a container, an instance and a property descriptor
 * and passes service requests to a settable provider. Its change notifications do nothing, and
 * OnComponentChanging always allows the change.
 */
using System;
using System.ComponentModel;

namespace Obnevio.ComponentModel
{
    /// <summary>A context of an object (and one of its properties) whose services come from ServiceProvider.</summary>
    public class TypeDescriptorContext : ITypeDescriptorContext
    {
        public TypeDescriptorContext(IContainer container, object instance, PropertyDescriptor propertyDescriptor)
        {
            this.Container = container;
            this.Instance = instance;
            this.PropertyDescriptor = propertyDescriptor;
        }

        public IContainer Container { get; private set; }

        public object Instance { get; private set; }

        public PropertyDescriptor PropertyDescriptor { get; private set; }

        /// <summary>
        /// May be set after construction, since GetService reads it on each call.
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }

        public virtual object GetService(Type serviceType)
        {
            // Without a provider, every service request yields null.
            return this.ServiceProvider == null ? null : this.ServiceProvider.GetService(serviceType);
        }

        public void OnComponentChanged()
        {
        }

        public bool OnComponentChanging()
        {
            return true;
        }
    }
}
