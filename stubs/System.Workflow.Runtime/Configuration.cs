// Stands in for Windows Workflow Foundation 3 (System.Workflow.Runtime.Configuration): the configuration
// section that names a runtime and lists its services (type plus parameters given as extra attributes).
using System.Collections.Specialized;
using System.Configuration;

namespace System.Workflow.Runtime.Configuration
{
    /// <summary>
    /// Only Name and Services are read here, so attributes such as EnablePerformanceCounters and
    /// ValidateOnCreate and the CommonParameters element of WF3's section are rejected as
    /// unrecognized.
    /// </summary>
    public class WorkflowRuntimeSection : ConfigurationSection
    {
        [ConfigurationProperty("Name", DefaultValue = "")]
        public string Name
        {
            get => (string)this["Name"];
            set => this["Name"] = value;
        }

        [ConfigurationProperty("Services", IsDefaultCollection = false)]
        public WorkflowRuntimeServiceElementCollection Services => (WorkflowRuntimeServiceElementCollection)this["Services"];
    }

    public class WorkflowRuntimeServiceElement : ConfigurationElement
    {
        private readonly NameValueCollection parameters = new NameValueCollection();

        [ConfigurationProperty("type", IsKey = true, IsRequired = true)]
        public string Type
        {
            get => (string)this["type"];
            set => this["type"] = value;
        }

        public NameValueCollection Parameters => this.parameters;

        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            this.parameters.Add(name, value);
            return true;
        }
    }

    public class WorkflowRuntimeServiceElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new WorkflowRuntimeServiceElement();

        protected override object GetElementKey(ConfigurationElement settings) => ((WorkflowRuntimeServiceElement)settings).Type;

        public void Add(WorkflowRuntimeServiceElement serviceSettings) => this.BaseAdd(serviceSettings);
    }
}
