using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Represents the task serialization for persisted queues.
    /// </summary>
    public sealed class TaskServiceSerializationElement : ConfigurationElement
    {
        /// <summary>
        /// This element appears both on each runtime and once at section level; the two are
        /// separate instances read from different places.
        /// </summary>
        private ConfigurationProperty providerType;
        private ConfigurationProperty location;

        /// <summary>
        /// Initializes a new instance of the TaskServiceSerializationElement class.
        /// </summary>
        public TaskServiceSerializationElement()
            : base()
        {
            // Provider and location both default to empty, so reads return empty rather than null
            // when the attributes are missing.
            this.providerType = new ConfigurationProperty("provider", typeof(string), string.Empty,
                ConfigurationPropertyOptions.None);

            this.location = new ConfigurationProperty("location", typeof(string), "",
                ConfigurationPropertyOptions.None);
        }

        /// <summary>
        /// Gets or sets the task serialization provider ID.
        /// </summary>
        [ConfigurationProperty("provider")]
        public string Provider
        {
            get { return (string)base[this.providerType]; }
            set { base[this.providerType] = value; }
        }

        /// <summary>
        /// Gets or sets the location on which to use to store the task serialization data.
        /// </summary>
        [ConfigurationProperty("location")]
        public string Location
        {
            get { return (string)base[this.location]; }
            set { base[this.location] = value; }
        }
    }
}
