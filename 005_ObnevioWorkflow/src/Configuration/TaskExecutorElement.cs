using Obnevio.Configuration;
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Represents a Workflow task executor.
    /// </summary>
    public class TaskExecutorElement : ConfigurationElement, IObjectWithKey
    {
        private ConfigurationProperty name;
        private ConfigurationProperty enabled;
        private ConfigurationProperty taskType;
        private ConfigurationProperty type;
        private ConfigurationProperty param;
        private ConfigurationProperty maxInstances;
        private ConfigurationProperty maxInstancesScale;
        private ConfigurationProperty maxRetries;
        private ConfigurationProperty retryWaitTimeInMinutes;
        private ConfigurationProperty priority;

        /// <summary>
        /// Initializes a new instance of the TaskExecutorElement class.
        /// </summary>
        public TaskExecutorElement()
            : base()
        {
            // Name, task and type are required. When attributes are absent, the defaults are:
            // enabled true, instances -1, scale "CPU", priority 5, retries 1, retryWait 5.0.
            this.name = new ConfigurationProperty("name", typeof(string), null,
                ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);

            this.enabled = new ConfigurationProperty("enabled", typeof(bool), true,
                ConfigurationPropertyOptions.None);

            this.taskType = new ConfigurationProperty("task", typeof(string), string.Empty,
                ConfigurationPropertyOptions.IsRequired);

            this.type = new ConfigurationProperty("type", typeof(string), string.Empty,
                ConfigurationPropertyOptions.IsRequired);

            this.param = new ConfigurationProperty("param", typeof(string), string.Empty,
                ConfigurationPropertyOptions.None);

            // The range of instances and the spelling of scale are not checked here; any int and
            // any string load as given.
            this.maxInstances = new ConfigurationProperty("instances", typeof(int), -1,
                ConfigurationPropertyOptions.None);

            this.maxInstancesScale = new ConfigurationProperty("scale", typeof(string), "CPU",
                ConfigurationPropertyOptions.None);

            // A priority of 0 is stored as written and is not replaced by 5 in this class.
            this.priority = new ConfigurationProperty("priority", typeof(int), 5,
                ConfigurationPropertyOptions.None);

            this.maxRetries = new ConfigurationProperty("retries", typeof(int), 1,
                ConfigurationPropertyOptions.None);

            // retryWait is in minutes and may be fractional: 1.5 means 90 seconds.
            this.retryWaitTimeInMinutes = new ConfigurationProperty("retryWait", typeof(double), 5.0,
                ConfigurationPropertyOptions.None);
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="ITaskExecutor" />. Cannot be null or empty.
        /// </summary>
        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)base[this.name]; }
            set { base[this.name] = value; }
        }

        /// <summary>
        /// Gets or sets whether the <see cref="ITaskExecutor" /> is enabled. Can be null. Default is <see langword="true" />.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)base[this.enabled]; }
            set { base[this.enabled] = value; }
        }

        /// <summary>
        /// Gets or sets the task type, in assembly-qualified format, that the <see cref="ITaskExecutor" /> can execute. This type
        /// must implement <see cref="ITaskContext" />. Cannot be null or empty.
        /// </summary>
        [ConfigurationProperty("task")]
        public string TaskType
        {
            get { return (string)base[this.taskType]; }
            set { base[this.taskType] = value; }
        }

        /// <summary>
        /// Gets or sets the type name of the <see cref="ITaskExecutor" /> to load, in assembly-qualified format. Cannot be null or empty.
        /// </summary>
        [ConfigurationProperty("type")]
        public string Type
        {
            get { return (string)base[this.type]; }
            set { base[this.type] = value; }
        }

        /// <summary>
        /// Gets or sets a string of configuration parameters to pass to the <see cref="ITaskExecutor" />. Can be null or empty.
        /// </summary>
        [ConfigurationProperty("param")]
        public string Param
        {
            get { return (string)base[this.param]; }
            set { base[this.param] = value; }
        }

        /// <summary>
        /// Gets or sets the maximum number of tasks of this type that can be executing at the same time. If this value
        /// is 0, this task executor is effectively ignored. Can be null. Default value is -1.
        /// </summary>
        [ConfigurationProperty("instances", DefaultValue = -1)]
        public int MaxInstances
        {
            get { return (int)base[this.maxInstances]; }
            set { base[this.maxInstances] = value; }
        }

        /// <summary>
        /// Gets or sets an additional scaling metric for <see cref="MaxInstances" />. Valid values are 'CPU' and 'Processor'. If
        /// the value is 'CPU', then  number of physical processors are used in order to calculate the total number of task instances.
        /// If the value is 'Processor', then the number of processors available for scheduling are used in order to calculate the total
        /// number of task instances.  Can be null. Default value is 'CPU'.
        /// </summary>
        [ConfigurationProperty("scale", DefaultValue = "CPU")]
        public string MaxInstancesScale
        {
            get { return (string)base[this.maxInstancesScale]; }
            set { base[this.maxInstancesScale] = value; }
        }

        /// <summary>
        /// Gets or sets the priority of this task in relation to other task priorities. Can be null or 0, in which case this task will use the default
        /// priority of 5. Valid values range from 1 to 10, with 1 taking preference over 10 when executing tasks.
        /// </summary>
        [ConfigurationProperty("priority", DefaultValue = 5)]
        public int Priority
        {
            get { return (int)base[this.priority]; }
            set { base[this.priority] = value; }
        }

        /// <summary>
        /// Gets or sets the time to wait between retries, in minutes, when this type of task fails. Default value
        /// is 5.
        /// </summary>
        [ConfigurationProperty("retryWait", DefaultValue = 5.0)]
        public double RetryWaitInMinutes
        {
            get { return (double)base[this.retryWaitTimeInMinutes]; }
            set { base[this.retryWaitTimeInMinutes] = value; }
        }

        /// <summary>
        /// Gets or sets the maximum times that this type of task should be retried on failure. Default value is 1. Use 0 for no retries.
        /// </summary>
        [ConfigurationProperty("retries", DefaultValue = 1)]
        public int Retries
        {
            // The DefaultValue on the attribute above repeats the default given in the
            // constructor; change both together.
            get { return (int)base[this.maxRetries]; }
            set { base[this.maxRetries] = value; }
        }

        /// <summary>
        /// This is an explicit implementation, so the key can only be reached through
        /// IObjectWithKey; it equals Name.
        /// </summary>
        string IObjectWithKey.Key
        {
            get { return this.Name; }
        }
    }
}
