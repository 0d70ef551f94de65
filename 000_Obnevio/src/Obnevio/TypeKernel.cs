using System;
using System.Collections.Generic;

namespace Obnevio
{
    /// <summary>
    /// Maps service interfaces to the classes that implement them. Register gives a new instance on
    /// every Get; RegisterSingleton gives one instance, made on the first Get.
    /// </summary>
    public class TypeKernel
    {
        private static readonly TypeKernel defaultKernel = new TypeKernel();

        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();

        public static TypeKernel DefaultKernel
        {
            get { return defaultKernel; }
        }

        /// <summary>Resolves the service from the default kernel.</summary>
        public static T Get<T>()
        {
            return defaultKernel.Resolve<T>();
        }

        public void Register<TService, TImplementation>() where TImplementation : TService, new()
        {
            this.Set(typeof(TService), () => new TImplementation());
        }

        public void RegisterSingleton<TService, TImplementation>() where TImplementation : TService, new()
        {
            Lazy<TImplementation> instance = new Lazy<TImplementation>(() => new TImplementation(), true);
            this.Set(typeof(TService), () => instance.Value);
        }

        /// <summary>Throws InvalidOperationException when nothing is registered for T.</summary>
        public T Resolve<T>()
        {
            Func<object> factory;
            lock (this.factories)
            {
                if (!this.factories.TryGetValue(typeof(T), out factory))
                    throw new InvalidOperationException("No type is registered for " + typeof(T).FullName + ".");
            }
            return (T)factory();
        }

        private void Set(Type service, Func<object> factory)
        {
            lock (this.factories)
            {
                this.factories[service] = factory;
            }
        }
    }
}
