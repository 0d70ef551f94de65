/*
 * Lets script arguments that are shared across domains keep remoting leases alive by registering
 * sponsors on them.
 */
using System;
using System.Runtime.Remoting.Lifetime;

namespace Obnevio.Workflow.Runtime.Scripting
{
    /// <summary>
    /// Base class for script arguments that are shared across application domains.
    /// </summary>
    public abstract class ScriptArgumentBase : MarshalByRefObject
    {
        public virtual void AddSponsor(ISponsor sponsor)
        {
            // Sponsors this object's own lease. Subclasses can override this to also sponsor
            // objects they hold.
            this.RegisterSponsorObject(sponsor, this);
        }

        public virtual void RemoveSponsor(ISponsor sponsor)
        {
            this.UnregisterSponsorObject(sponsor, this);
        }

        /// <summary>
        /// Skips a null item and any object whose GetLifetimeService yields no ILease. Otherwise
        /// the sponsor is asked before that object's lease expires.
        /// </summary>
        protected void RegisterSponsorObject(ISponsor sponsor, MarshalByRefObject item)
        {
            if (item != null)
            {
                var lease = item.GetLifetimeService() as ILease;
                if (lease != null)
                {
                    lease.Register(sponsor);
                }
            }
        }

        protected void UnregisterSponsorObject(ISponsor sponsor, MarshalByRefObject item)
        {
            // Unlike registration, this also skips a null sponsor.
            if (item != null && sponsor != null)
            {
                var lease = item.GetLifetimeService() as ILease;
                if (lease != null)
                {
                    lease.Unregister(sponsor);
                }
            }
        }
    }
}
