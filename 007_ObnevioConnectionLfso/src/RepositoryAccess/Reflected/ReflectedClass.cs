using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms.Design;

namespace Obnevio.Connection.Lfso.Reflected
{
    /// <summary>Represents a class from a Repository Access version that uses reflection.</summary>
    internal class ReflectedClass : IDisposable
    {
        protected ReflectedClass()
        {

        }

        /// <summary>Initializes a new instance of the <see cref="ReflectedClass"/> class</summary>
        public ReflectedClass(Type type, Object instance)
        {
            // The type and the instance must match, because every property and method lookup runs
            // on the stored type against the stored instance.
            this.type = type;
            this.instance = instance;
        }


        public void SetInstance(Type type, Object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        public object Instance
        {
            get
            {
                return instance;
            }
        }

        private object instance;
        private Type type;

        /// <summary>Gets a property of the reflected class.</summary>
        /// <typeparam name="T">The type to return.</typeparam>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns></returns>
        public T GetProperty<T>(string propertyName)
        {
            // Throws NullReferenceException when no public property has this name, and
            // InvalidCastException when the value cannot be cast to T.
            return (T)type.GetProperty(propertyName).GetValue(instance, null);
        }

        /// <summary>Sets a property of the reflected class.</summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The value of the property.</param>
        public void SetProperty(string propertyName, object value)
        {
            type.GetProperty(propertyName).SetValue(instance, value, null);
        }

        /// <summary>Calls a method of the reflected class.</summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="args">The arguments.</param>
        public void InvokeMethod(string methodName, params object[] args)
        {
            // Argument types are taken from the runtime values so that the matching overload is
            // chosen for each call.
            List<Type> argumentTypes = new List<Type>();
            foreach (object arg in args)
            {
                if (arg != null)
                {
                    argumentTypes.Add(arg.GetType());
                }
                else
                {
                    argumentTypes.Add(null);
                }

            }
            try
            {
                // With no arguments the method is looked up by name only, which throws
                // AmbiguousMatchException when the name is overloaded.
                if (argumentTypes.Count == 0)
                {
                    type.GetMethod(methodName).Invoke(instance, args);
                }
                else if (argumentTypes.Contains(null))
                {
                    // A null argument has no runtime type, so the default binder chooses the overload.
                    type.InvokeMember(methodName, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static, null, instance, args);
                }
                else
                {
                    type.GetMethod(methodName, argumentTypes.ToArray()).Invoke(instance, args);
                }
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                {
                    // Rethrowing the inner exception resets its stack trace, so the trace from
                    // inside the reflected call is kept in the exception's Data first.
                    ex.Data["OriginalTrace"] = ex.InnerException.StackTrace;
                    throw ex.InnerException;
                }
                throw;
            }
        }

        /// <summary>Creates the full class string that can be invoked.</summary>
        /// <param name="relativeClassName">Name of the relative class.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public static string CreateClassTypeString(string relativeClassName, LfsoVersion version)
        {
            // Version strings are full four-part assembly versions; any version value not listed
            // below keeps 9.0.0.0.
            string fullClassVersion = "9.0.0.0";
            string assemblyName = "Obnevio.RepositoryAccess";

            switch (version)
            {
                case LfsoVersion.RepositoryAccess102:
                    fullClassVersion = "10.2.0.0";
                    break;
                case LfsoVersion.RepositoryAccess100:
                    fullClassVersion = "10.0.0.0";
                    break;
                case LfsoVersion.RepositoryAccess92:
                    fullClassVersion = "9.2.0.0";
                    break;
                case LfsoVersion.RepositoryAccess91:
                    fullClassVersion = "9.1.0.0";
                    break;
                case LfsoVersion.RepositoryAccess90:
                    fullClassVersion = "9.0.0.0";
                    break;
                case LfsoVersion.RepositoryAccess83:
                    fullClassVersion = "8.3.0.0";
                    // Only 8.3 ships under a separate assembly name, so both the namespace prefix
                    // and the assembly part change for it.
                    assemblyName = "Obnevio.RepositoryAccess83";
                    break;
                case LfsoVersion.RepositoryAccess:
                    fullClassVersion = "8.2.0.0";
                    break;
            }

            // The namespace prefix is set after the switch, so it follows the assembly name chosen there.
            relativeClassName = string.Format("{0}.{1}", assemblyName, relativeClassName);

            return string.Format("{0}, {1}, Version={2}, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6", relativeClassName, assemblyName, fullClassVersion);
        }

        public void Dispose()
        {
            // Only the wrapped instance is released; the wrapper itself holds no other resources.
            if (this.instance is IDisposable)
            {
                ((IDisposable)this.instance).Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }
}
