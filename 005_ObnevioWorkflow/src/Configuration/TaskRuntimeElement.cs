using Obnevio.Configuration;
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Represents a Task Runtime.
    /// </summary>
    public sealed class TaskRuntimeElement : ConfigurationElement, IObjectWithKey
    {
        private ConfigurationProperty name;
        private ConfigurationProperty enabled;
        private ConfigurationProperty threadCount;
        private ConfigurationProperty threadScale;
        private ConfigurationProperty threadModel;
        private ConfigurationProperty idleTime;
        private ConfigurationProperty serializer;
        private ConfigurationProperty executors;
        private ConfigurationProperty runtimeType;
        private ConfigurationProperty serverOption;

        /// <summary>
        /// Initializes a new instance of the TaskRuntimeElement class.
        /// </summary>
        public TaskRuntimeElement()
            : base()
        {
            // Only name is required among the attributes. The defaults are: enabled true, threads
            // 1, scale "CPU", model "GrowAndShrink", idleTime 15, runtimeType empty. serverOption
            // has no default value.
            this.name = new ConfigurationProperty("name", typeof(string), null,
                ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);

            this.enabled = new ConfigurationProperty("enabled", typeof(bool), true,
                ConfigurationPropertyOptions.None);

            this.threadCount = new ConfigurationProperty("threads", typeof(int), 1,
                ConfigurationPropertyOptions.None);

            this.threadScale = new ConfigurationProperty("scale", typeof(string), "CPU",
                ConfigurationPropertyOptions.None);

            this.threadModel = new ConfigurationProperty("model", typeof(string), "GrowAndShrink",
                ConfigurationPropertyOptions.None);

            // This overload sets no options, so idleTime is optional like the attributes above.
            this.idleTime = new ConfigurationProperty("idleTime", typeof(int), 15);

            this.serializer = new ConfigurationProperty("serializer", typeof(TaskServiceSerializationElement), null,
                ConfigurationPropertyOptions.None);
            
            // executors is required, so a runtime without an executors element fails to load.
            this.executors = new ConfigurationProperty("executors", typeof(TaskExecutorCollection), null,
                ConfigurationPropertyOptions.IsRequired);
            
            this.runtimeType = new ConfigurationProperty("runtimeType", typeof(string), string.Empty,
                ConfigurationPropertyOptions.None);

            this.serverOption = new ConfigurationProperty("serverOption", typeof(string), null,
                ConfigurationPropertyOptions.None);
        }

        /// <summary>
        /// Gets or sets the name to assign to this Task Runtime.
        /// This name is required in order to enable the Task Runtime.
        /// </summary>
        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)base[this.name]; }
            set { base[this.name] = value; }
        }

        /// <summary>
        /// Gets whether this Task Runtime should be created. Default value is <see langword="true" />.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            // There is no setter, so Enabled can only come from the file.
            get { return (bool)base[this.enabled]; }
        }

        /// <summary>
        /// Gets or sets the number of threads to initialize to create for the thread runtime. Default value is 1.
        /// </summary>
        [ConfigurationProperty("threads", DefaultValue = 1)]
        public int Threads
        {
            // Any int is accepted; this class does not multiply by a processor count.
            get { return (int)base[this.threadCount]; }
            set { base[this.threadCount] = value; }
        }

        /// <summary>
        /// Gets or sets the additional scale metric to use when determining total number of threads to create. Only used when the <see cref="Threads" /> value is greater than 0. Valid values are 'CPU', or 'Processor'. When set to 'CPU',
        /// <see cref="Threads" /> are multiplied by the number of physical processors. When set to 'Processor', <see cref="Threads" />
        /// are multiplied by the number of processors available for scheduling. Default value is 'CPU'.
        /// </summary>
        [ConfigurationProperty("scale", DefaultValue = "CPU")]
        public string ThreadScale
        {
            get { return (string)base[this.threadScale]; }
            set { base[this.threadScale] = value; }
        }

        /// <summary>
        /// Gets or sets the threading model to use for this Task Runtime. This setting is ignored for <see cref="TaskRuntimeType.Thread" />. The valid values
        /// for this property are: PerTask, PerTaskType, GrowAndShrink, and FixedSize. If <see cref="TaskRuntimeType.TaskServer" /> is set for the <see cref="TaskRuntimeType" /> property, the value of this property
        /// is ignored.
        /// </summary>
        [ConfigurationProperty("model", DefaultValue = "GrowAndShrink")]
        public string ThreadModel
        {
            get { return (string)base[this.threadModel]; }
            set { base[this.threadModel] = value; }
        }

        /// <summary>
        /// Gets or sets the server option for this Task Runtime.
        /// </summary>
        [ConfigurationProperty("serverOption")]
        public string ServerOption
        {
            get { return (string)base[this.serverOption]; }
            set { base[this.serverOption] = value; }
        }

        /// <summary>
        /// Gets or sets the task serialization provider and parameters, if any, for the task queue. If using a Thread TaskRuntime, this value
        /// will be null.
        /// </summary>
        [ConfigurationProperty("serializer")]
        public TaskServiceSerializationElement Serializer
        {
            get { return (TaskServiceSerializationElement)base[this.serializer]; }
            set { base[this.serializer] = value; }
        }

        /// <summary>
        /// Gets or sets the duration in which a TaskRuntime thread can remain in an idle state before it is removed. This property
        /// is only applicable when GrowAndShrink or PerTask thread model is used. Default value is 15 seconds.
        /// </summary>
        [ConfigurationProperty("idleTime", DefaultValue = 15)]
        public int IdleTime
        {
            // This is a plain int with no unit in the code; the documentation reads it as seconds.
            get { return (int)base[this.idleTime]; }
            set { base[this.idleTime] = value; }
        }

        /// <summary>
        /// Gets the lists of TaskExecutors the Task Runtime.
        /// </summary>
        [ConfigurationProperty("executors")]
        public TaskExecutorCollection Executors
        {
            get { return (TaskExecutorCollection)base[this.executors]; }
            // The setter is internal, so only this assembly can replace the executor list.
            internal set { base[this.executors] = value; }
        }

        /// <summary>
        ///Gets or Sets the type of Task Runtime to create. The valid values
        /// are "Thread" or "ServerX" where X is an integer value.
        /// If this attribute is not set (or has an invalid value), then
        /// <see cref="TaskRuntimeType.Thread" /> is used by default.
        /// </summary>
        [ConfigurationProperty("runtimeType")]
        public string RuntimeType
        {
            // When the attribute is absent this returns empty, whereas ServerOption returns null.
            get { return (string)base[this.runtimeType]; }
            set { base[this.runtimeType] = value; }
        }

        /// <summary>
        /// The key equals Name, which is required.
        /// </summary>
        string IObjectWithKey.Key
        {
            get { return this.Name; }
        }
    }
}
