/*
 * Adds the choice of distributed-processing server to a profile activity proxy. The choice is
 * reachable through the name-based GetProperty, SetProperty and GetPropertyNames. It is written
 * and read after the base properties in the workflow XML, and handed to the runtime activity on
 * Publish. DpsReference looks the chosen server up among the servers attached to the root
 * activity.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    /// <summary>
    /// Designer proxy of a distributed-processing activity: the repository profile and the server
    /// the job goes to (the default server, or one of the workflow's servers named by its internal
    /// id), saved with the workflow and published to the runtime activity.
    /// </summary>
    public abstract class DpsProxyBase : ProfileActivityProxy
    {
        private DpsServerOptions dpsServerOptions = new DpsServerOptions();

        public DpsServerOptions DpsServerOptions
        {
            get { return this.dpsServerOptions; }
            set
            {
                // A change event carrying the old and new values is raised only when the new value
                // differs by !=.
                if (this.dpsServerOptions != value)
                {
                    DpsServerOptions oldValue = this.dpsServerOptions;
                    this.dpsServerOptions = value;
                    this.OnPropertyChanged(DpsActivityBase.DpsServerOptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>The workflow's server that DpsServerOptions names; null when the workflow holds no such server.</summary>
        public DistributedProcessingServerReference DpsReference
        {
            get
            {
                IAttachedPropertyContainer root = this.RootActivity as IAttachedPropertyContainer;
                DistributedProcessingServerReferenceCollection servers = root == null ? null :
                    root.GetAttachedPropertyContainer(new DistributedProcessingServerReferenceCollection().Name) as DistributedProcessingServerReferenceCollection;
                // Null comes back when the root is not an attached-property container, holds no
                // such collection, or the options carry no internal id.
                return servers == null || string.IsNullOrEmpty(this.dpsServerOptions.InternalID) ? null : servers.GetProperty(this.dpsServerOptions.InternalID);
            }
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == DpsActivityBase.DpsServerOptionsPropertyName)
            {
                return this.DpsServerOptions;
            }
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == DpsActivityBase.DpsServerOptionsPropertyName)
            {
                // The cast throws InvalidCastException for a value of another type; returning true
                // tells the caller the name was handled here.
                this.DpsServerOptions = (DpsServerOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> names = new List<string>(base.GetPropertyNames());
            // The server options name is appended after the base names.
            names.Add(DpsActivityBase.DpsServerOptionsPropertyName);
            return names.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The runtime activity is given the result of Clone rather than the proxy's own field.
            publisher.AssignToProperty(this, DpsActivityBase.DpsServerOptionsPropertyName, this.dpsServerOptions.Clone());
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Base properties come first in both reading and writing, so the two orders must stay
            // the same for saved workflows to load.
            this.dpsServerOptions.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            this.dpsServerOptions.WriteXml(writer, null);
        }
    }
}
