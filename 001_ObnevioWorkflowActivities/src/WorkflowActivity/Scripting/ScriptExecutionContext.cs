using System;
using System.Xml.XPath;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters.Binary;
using System.Workflow.Runtime.Hosting;
using Obnevio.Workflow.Runtime.Scripting;
using Obnevio.Workflow.Runtime.Services;

namespace WorkflowActivity.Scripting
{
    /// <summary>
    /// This class allows the script code to call the ObnevioAPI and WorkflowAPI objects.
    /// </summary>
    public class ScriptExecutionContext : Obnevio.Workflow.Runtime.Scripting.ScriptArgumentBase, IServiceProvider, IDisposable
    {
        private IObnevioApi obnevioAPI;
        private IWorkflowApi workflowAPI;
        private IDesignTools designTools;
        private string activityName;
        private TimeSpan leaseTimeout;

        /// <summary>
        /// The lease defaults to two minutes.
        /// </summary>
        internal ScriptExecutionContext(
            IObnevioApi obnevioAPI,
            IWorkflowApi workflowAPI,
            IDesignTools designTools,
            string activityName)
            : this(obnevioAPI, workflowAPI, designTools, activityName, TimeSpan.FromMinutes(2))
        {
        }

        internal ScriptExecutionContext(
            IObnevioApi obnevioAPI,
            IWorkflowApi workflowAPI,
            IDesignTools designTools,
            string activityName,
            TimeSpan leaseTimeout)
        {
            this.obnevioAPI = obnevioAPI;
            this.workflowAPI = workflowAPI;
            this.designTools = designTools;
            this.activityName = activityName;
            this.leaseTimeout = leaseTimeout;
        }
        
        /// <summary>
        /// Gets the name of the activity.
        /// </summary>
        public string ActivityName
        {
            get
            {
                return activityName;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the activity is set to run in design mode.
        /// </summary>
        public bool DesignMode
        {
            get
            {
                return designTools.DesignMode;
            }
        }

        /// <summary>
        /// Gets an IDesignTools object that the activity is running under.
        /// </summary>
        public IDesignTools DesignTools
        {
            get
            {
                return designTools;
            }
        }

        /// <summary>
        /// Gets an IObnevioApi object that the activity is running under.
        /// </summary>
        public IObnevioApi ObnevioApi
        {
            get
            {
                return obnevioAPI;
            }
        }

        /// <summary>
        /// Gets an IWorkflowApi object that the activity is running under.
        /// </summary>
        public IWorkflowApi WorkflowApi
        {
            get
            {
                return workflowAPI;
            }
        }

        /// <summary>
        /// Only the obnevio api is disposed; the workflow api and design tools are just released.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (obnevioAPI != null)
            {
                ((IDisposable)obnevioAPI).Dispose();
            }

            // Null the members so that we don't call dispose twice
            obnevioAPI = null;
            workflowAPI = null;
            designTools = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns an object that represents a service provided by this <see cref="ScriptExecutionContext"/>.
        /// </summary>
        /// <param name="serviceType">A service to retrieve.</param>
        /// <returns>An object that implements the requested service. This method will return null if the service cannot be found.</returns>
        public object GetService(Type serviceType)
        {
            // No services are offered, so ScriptBase.GetService always gets null.
            return null;
        }

        /// <summary>
        /// Registers an object that can be notified when this <see cref="ScriptExecutionContext"/> is no longer being used.
        /// </summary>
        /// <param name="sponsor">The object to register as a sponsor.</param>
        public override void AddSponsor(ISponsor sponsor)
        {
            // The sponsor is also tied to the workflow api's lease so both remote objects stay
            // alive together; this is skipped when that api is not a MarshalByRefObject.
            RegisterSponsorObject(sponsor, workflowAPI as MarshalByRefObject);
            base.AddSponsor(sponsor);
        }

        /// <summary>
        /// Unregisters an object from receiving notification when this <see cref="ScriptExecutionContext"/> is no longer being used.
        /// </summary>
        /// <param name="sponsor">The sponsor object to unregister.</param>
        public override void RemoveSponsor(ISponsor sponsor)
        {
            UnregisterSponsorObject(sponsor, workflowAPI as MarshalByRefObject);
            base.RemoveSponsor(sponsor);
        }

        /// <summary>
        /// Overridden.  Creates a lifetime service object that controls the lifetime policy for this instance.
        /// </summary>
        /// <returns>An object of type System.Runtime.Remoting.Lifetime.ILease used to control the lifetime policy for this instance.</returns>
        public override object InitializeLifetimeService()
        {
            // Either the initial lease or the renewal on each call uses leaseTimeout. An object
            // left unused past that time may be collected by remoting.
            object lifetimeService = base.InitializeLifetimeService() as ILease;
            if (lifetimeService != null && lifetimeService is ILease)
            {
                ILease lease = (ILease)lifetimeService;
                lease.InitialLeaseTime = this.leaseTimeout;
                lease.RenewOnCallTime = this.leaseTimeout;
            }
            return lifetimeService;
        }
    }
}
