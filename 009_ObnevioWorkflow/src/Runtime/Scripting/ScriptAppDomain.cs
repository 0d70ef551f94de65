/*
 * Keeps one script AppDomain alive from the main domain and serves as its remoting sponsor and
 * callback target. Initialize creates a ScriptDomainHook inside the wrapped domain and hands it
 * this object. Through this object the hook resolves assembly paths, traces and reports errors
 * back in the main domain. Callers count users with AddInstance and Release, and Close releases
 * once and, at isolation level 1, unloads the domain. CleanupResources clears the wrapped domain,
 * after which Renewal stops extending leases.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Lifetime;
using System.Reflection;
using System.Threading;
using Obnevio.Workflow.ComponentModel.DataContracts;
namespace Obnevio.Workflow.Runtime.Scripting
{
    internal class ScriptAppDomain : MarshalByRefObject, IDisposable, ISponsor
    {
        AppDomain wrappedDomain;
        String key;
        /// <summary>
        /// Starts at 1 for the creator and is changed only with Interlocked, so concurrent
        /// AddInstance and Release calls don't lose counts.
        /// </summary>
        int instanceCount;
        ScriptDomainHook scriptDomainHook;
        DateTime accessTime = DateTime.UtcNow;
        /// <summary>
        /// Guards loadedAssemblies in LoadTypeAsmIntoDomainSafe and is also handed out through
        /// DomainLock. CleanupResources disposes it.
        /// </summary>
        ReaderWriterLockSlim domainLock = new ReaderWriterLockSlim();
        HashSet<string> loadedAssemblies = new HashSet<string>();
        Dictionary<string, int> cachedNamespaces = new Dictionary<string,int>();
        int isolationLevel;
        DateTime creationTime = DateTime.UtcNow;

        internal ScriptAppDomain(AppDomain wrappedDomain, string domainKey, int isolationLevel)
        {
            this.wrappedDomain = wrappedDomain;
            this.key = domainKey;
            this.instanceCount = 1;
            this.isolationLevel = isolationLevel;
            // Replaces the initializer's value of 2 with the server's ScriptDisconnectTimeout
            // option. InitializeLifetimeService and the hook's lease timeout both read it as
            // minutes.
            this.disconnectTimeoutValue = (int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.ScriptDisconnectTimeout);
        }

        int disconnectTimeoutValue = 2;
        internal int DisconnectTimeoutValue
        {
            get
            {
                return this.disconnectTimeoutValue;
            }
        }

        public TimeSpan Renewal(ILease lease)
        {
            // Once CleanupResources has cleared the domain, returning zero lets the lease expire.
            // Otherwise the lease is extended by its full initial time.
            if (this.wrappedDomain == null)
            {
                return TimeSpan.Zero;
            }

            return lease.InitialLeaseTime;
        }

        public string Key
        {
            get { return this.key; }
        }

        public DateTime AccessTimeUTC
        {
            get { return this.accessTime; }
        }
        public int InstanceCount
        {
            get
            {
                return this.instanceCount;
            }
        }

        internal ReaderWriterLockSlim DomainLock
        {
            get {
                return this.domainLock;
            }
        }
        
        public void Close()
        {
            this.Release();
            // Only isolation level 1 unloads on every Close, whatever instance count Release
            // leaves.
            if (this.isolationLevel == 1)
            {
                this.CleanupResources();
            }
        }

        public void Dispose()
        {
            this.Close();
        }

        internal void CleanupResources()
        {
            // The domain is swapped to null before anything else, so a second call does nothing
            // and Renewal starts returning zero.
            var tempDomain = this.wrappedDomain;
            this.wrappedDomain = null;
            if (tempDomain != null)
            {
                try {
                    domainLock.Dispose();
                }
                catch { }

                try {
                    this.scriptDomainHook.Dispose();
                    this.scriptDomainHook = null;
                }
                catch { }
                // Errors while disposing the lock and the hook are swallowed so the unload is
                // still reached. The hook is disposed first, while its domain is still loaded.
                AppDomain.Unload(tempDomain);
                GC.SuppressFinalize(this);
            }
        }

        internal int AddInstance()
        {
            this.accessTime = DateTime.UtcNow;
            return Interlocked.Increment(ref this.instanceCount);
        }
        internal int Release()
        {
            if (this.isolationLevel == 1)
            {
                // At level 1 the access time is set to DateTime.MinValue, the earliest possible
                // value, instead of the current time.
                this.accessTime = DateTime.MinValue;
            }
            else
            {
                this.accessTime = DateTime.UtcNow;
            }
            return Interlocked.Decrement(ref this.instanceCount);
        }
        
        internal void Initialize()
        {
            // Order matters. The hook must exist before SetMainDomain stores this object and
            // registers its resolve handler. SetSSLSetting then copies the main domain's
            // ConnectionManager.CreateWithSSL into the script domain.
            this.scriptDomainHook = CreateInstanceAndUnwrap<ScriptDomainHook>();
            this.scriptDomainHook.SetMainDomain(this);
            this.scriptDomainHook.SetSSLSetting(Obnevio.Connection.ConnectionManager.CreateWithSSL);
        }


        internal T CreateInstanceAndUnwrap<T>()
        {
            var type = typeof(T);
            var typeAsm = this.LoadTypeAsmIntoDomainSafe(type);
            // Loads the type's assembly into the wrapped domain once, then creates the type there
            // by full name. MarshalByRefObject types come back as proxies.
            return (T)this.wrappedDomain.CreateInstanceAndUnwrap(typeAsm, type.FullName);
        }

        internal object CreateInstanceAndUnwrap(Type type)
        {
            var typeAsm = this.LoadTypeAsmIntoDomainSafe(type);
            return this.wrappedDomain.CreateInstanceAndUnwrap(typeAsm, type.FullName);
        }

        internal string ResolveAssembly(string assemblyName)
        {
            try
            {
                // The hook calls this from the script domain. Any failure is logged here and
                // returned as null, so no exception crosses back.
                return ScriptingServicesSystem.TryResolveScriptAssembly(assemblyName);

            }
            catch (Exception error)
            {
                WfLog.HandleException(error);
                return null;
            }
        }

        internal IEnumerable<ExternalObjectData> GetAuthorizedAssemblies()
        {
            try
            {
                return ServerApplication.GetSystem<ScriptingServicesSystem>().GetAllScriptReferences();
            }
            catch (Exception error)
            {
                WfLog.HandleException(error);
                // Failures are logged and yield an empty list instead of an exception.
                return new List<ExternalObjectData>();
            }
        }

        /// <summary>This API supports the product infrastructure and is not intended to be used directly from your code.</summary>
        public override object InitializeLifetimeService()
        {
            object lease = base.InitializeLifetimeService() as ILease;
            if (lease != null && lease is ILease)
            {
                ILease mylease = (ILease)lease;
                // Registers this object as the lease's sponsor, so Renewal is asked before the
                // lease expires. Each remote call also renews the lease for the same span.
                mylease.Register(this);
                mylease.InitialLeaseTime = TimeSpan.FromMinutes(disconnectTimeoutValue);
                mylease.RenewOnCallTime = mylease.InitialLeaseTime;
            }

            return lease;
        }
        private string LoadTypeAsmIntoDomainSafe(Type type)
        {
            var typeAssemblyName = type.Assembly.FullName;
            bool found = false;
            // Double-checked loading. The read lock answers the common already-loaded case, and
            // the write lock re-checks so two threads can't both load and add the same assembly.
            using (new ReadLock(domainLock))
            {
                found = loadedAssemblies.Contains(typeAssemblyName);
            }

            if (!found)
            {
                using (new WriteLock(domainLock))
                {
                    found = loadedAssemblies.Contains(typeAssemblyName);
                    if (!found)
                    {
                        this.wrappedDomain.Load(typeAssemblyName);
                        loadedAssemblies.Add(typeAssemblyName);
                    }
                }
            }
            return typeAssemblyName;
        }

        /// <summary>
        /// Called from the script domain through the proxy, so the error and the trace are logged
        /// in the main domain.
        /// </summary>
        internal void HandleException(Exception error) { WfLog.HandleActivityError(error); }
        internal void MainDomainTrace(string message)
        {
            WfLog.Trace(message);
        }
    }
}
