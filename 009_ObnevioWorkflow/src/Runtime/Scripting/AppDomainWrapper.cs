/*
 * Wraps an AppDomain and derives a key from its friendly name plus the managed thread id of the
 * constructing thread. Dispose does nothing.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Runtime.Scripting
{
    internal class AppDomainWrapper : IDisposable
    {
        AppDomain wrappedDomain;
        string domainKey;
        HashSet<string> loadedAssemblies = new HashSet<string>();
        public AppDomainWrapper(AppDomain wrappedDomain)
        {
            this.wrappedDomain = wrappedDomain;
            // Example: a domain named Scripts wrapped on thread 7 gives the key Scripts_7.
            this.domainKey = string.Format("{0}_{1}",this.wrappedDomain.FriendlyName, System.Threading.Thread.CurrentThread.ManagedThreadId);
        }
        public string DomainKey
        {
            get
            {
                return this.domainKey;
            }
        }
        public void Dispose()
        { }
    }
}
