using System;
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Represents a Subscriber configuration section.
    /// </summary>
    public sealed class SubscriberConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Initializes a new instance of the SubscriberConfigurationSection class.
        /// </summary>
        public SubscriberConfigurationSection()
        {
        }

        /// <summary>
        /// Gets or sets the length of time to wait between repository refreshes, in seconds. Default value is 30.
        /// </summary>
        [ConfigurationProperty( "ruleRefreshSeconds", IsRequired = false, DefaultValue = 30.0 )]
        public double RuleRefreshSeconds
        {
            // Stored as a double number of seconds, so fractions are allowed, e.g. 0.5 for half a
            // second.
            get { return (double)this[ "ruleRefreshSeconds" ]; }
            set { this[ "ruleRefreshSeconds" ] = value; }
        }
        /// <summary>
        /// Gets or sets the length of time to wait between repository refreshes.
        /// </summary>
        public TimeSpan RuleRefreshTime
        {
            // TimeSpan.FromSeconds turns the default 30 into 00:00:30, rounding any fraction to
            // the nearest millisecond.
            get { return TimeSpan.FromSeconds( this.RuleRefreshSeconds ); }
            // The setter keeps whole seconds only: 90.7 seconds is stored as 90, and anything
            // under one second is stored as 0.
            set { this.RuleRefreshSeconds = (int)value.TotalSeconds; }
        }

        /// <summary>
        /// Gets or sets the length of time to wait before reading messages from the registration and queue services.
        /// </summary>
        [ConfigurationProperty( "notificationWaitSeconds", IsRequired = false, DefaultValue = 5.0 )]
        public double NotificationWaitSeconds
        {
            get { return (double)this[ "notificationWaitSeconds" ]; }
            set { this[ "notificationWaitSeconds" ] = value; }
        }

        /// <summary>
        /// Gets or sets the number of start condition threadso use. Default value is 1.
        /// </summary>
        [ConfigurationProperty( "startConditionThreads", IsRequired = false, DefaultValue = 1 )]
        public int StartConditionThreads
        {
            get { return (int)this["startConditionThreads"]; }
            set { this["startConditionThreads"] = value; }
        }

        /// <summary>
        /// Gets or sets the number of wait condition threads to use. Default value is 2.
        /// </summary>
        [ConfigurationProperty("waitConditionThreadCount", IsRequired = false, DefaultValue = 2)]
        public int NumberOfWaitConditionThreads
        {
            get { return (int)this["waitConditionThreadCount"]; }
            set { this["waitConditionThreadCount"] = value; }
        }

        /// <summary>
        /// Gets or sets the number of parent condition threads to use. Default vaue is 1.
        /// </summary>
        [ConfigurationProperty("parentConditionThreadCount", IsRequired = false, DefaultValue = 1)]
        public int NumberOfParentThreads
        {
            get { return (int)this["parentConditionThreadCount"]; }
            set { this["parentConditionThreadCount"] = value; }
        }

        /// <summary>
        /// Gets or sets the ASN update time, in seconds. Default value is 5.
        /// </summary>
        [ConfigurationProperty("serverASNUpdateTime", IsRequired = false, DefaultValue = 5.0)]
        public double ServerASNUpdateTime
        {
            get { return (double)this["serverASNUpdateTime"]; }
            set { this["serverASNUpdateTime"] = value; }
        }

        /// <summary>
        /// Gets or sets the length of time to wait between server usage updates, in seconds. Default value is 5.
        /// </summary>
        [ConfigurationProperty("usageUpdateTime", IsRequired = false, DefaultValue = 5.0)]
        public double UsageUpdateTime
        {
            get { return (double)this["usageUpdateTime"]; }
            set { this["usageUpdateTime"] = value; }
        }
        /// <summary>
        /// Gets the length of time to wait between server usage updates.
        /// </summary>
        public TimeSpan UsageUpdateTimespan
        {
            // This is a read-only view, so change UsageUpdateTime to alter it; the default 5 gives
            // 00:00:05.
            get { return TimeSpan.FromSeconds(this.UsageUpdateTime); }
        }

        /// <summary>
        /// Gets or sets the queue service host to read messages from. A value of "." signifies the local machine. Default value is ".".
        /// </summary>
        [ConfigurationProperty("queueHost", IsRequired = false, DefaultValue = ".")]
        public string QueueHost
        {
            get { return(string)this["queueHost"]; }
            set { this["queueHost"] = value; }
        }

        /// <summary>
        /// Gets or sets the registration service host to read messages from. Default value is an empty string, which means the local machine.
        /// </summary>
        [ConfigurationProperty("registryHost", IsRequired = false, DefaultValue = "" )]
        public string RegistryHost
        {
            get { return (string)this["registryHost"]; }
            set { this["registryHost"] = value; }
        }

        /// <summary>
        /// Gets or sets the Workflow Server to use.
        /// </summary>
        [ConfigurationProperty( "workflowServer", IsRequired = false, DefaultValue = "" )]
        public string WorkflowServerMachine
        {
            get { return (string)this[ "workflowServer" ]; }
            set { this[ "workflowServer" ] = value; }
        }

        /// <summary>
        /// Gets or sets the name to associate with this subscriber instance. Default is the machine name.
        /// </summary>
        [ConfigurationProperty( "name", IsRequired = false, DefaultValue = "" )]
        public string SubscriberName
        {
            get
            {
                // The stored value is never replaced; the fallback below is worked out again on
                // every read.
                string name = (string)this[ "name" ];

                if( string.IsNullOrEmpty( name ) )
                {
                    try
                    {
                        // The machine name is the first fallback. If reading it throws, a new GUID
                        // is used, so in that case two reads return different names.
                        name = Environment.MachineName;
                    }
                    catch
                    {
                        try
                        {
                            name = Guid.NewGuid().ToString();
                        }
                        catch
                        {}
                    }
                }

                // This can still be null or empty when both fallbacks threw.
                return name;
            }
            set { this[ "name" ] = value; }
        }

        /// <summary>
        /// Gets or sets the interval to update the monitored repositories in seconds.
        /// </summary>
        [ConfigurationProperty("repositoryUpdateTime", IsRequired = false, DefaultValue = 60.0)]
        public double MonitoredRepositoryUpdateTime
        {
            get { return (double)this["repositoryUpdateTime"]; }
            set { this["repositoryUpdateTime"] = value; }
        }

        /// <summary>
        /// Gets the interval to update the monitored repositories.
        /// </summary>
        public TimeSpan MonitoredRepositoryUpdateTimespan
        {
            // The default of 60 gives 00:01:00.
            get { return TimeSpan.FromSeconds(this.MonitoredRepositoryUpdateTime); }
        }

        /// <summary>
        /// Gets the configuration the section was read from, to save it (Mono's ConfigurationElement lacks this member).
        /// </summary>
        public new System.Configuration.Configuration CurrentConfiguration { get; private set; }

        /// <summary>
        /// Reads in Subscriber configuration information from the service's application configuration file. If
        /// the configuration file does not exist or does not have a Subscriber configuration section, an instance of
        /// SubscriberConfigurationSection will be returned with all properties set to their defaults.
        /// </summary>
        /// <returns>A SubscriberConfigurationSection instance with Subscriber configuration information.</returns>
        public static SubscriberConfigurationSection GetSection()
        {
            // Reads the running executable's own .config file. A missing section comes back with
            // every property at its default.
            return GetSection( ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.None ) );
        }

        /// <summary>
        /// Returns a <see cref="SubscriberConfigurationSection" /> instance from the configuration file.
        /// </summary>
        /// <param name="configuration">A configuration object, typically acquired from <see cref="ConfigurationManager" />.</param>
        /// <returns>A new instance of <see cref="SubscriberConfigurationSection" />.</returns>
        public static SubscriberConfigurationSection GetSection(System.Configuration.Configuration configuration)
        {
            SubscriberConfigurationSection section =
                configuration.GetSection("subscriberConfig") as SubscriberConfigurationSection;

            if (section == null)
            {
                section = new SubscriberConfigurationSection();

                // The new section is added to this Configuration object but not saved; it reaches
                // disk only if the caller saves.
                configuration.Sections.Add("subscriberConfig", section);
            }

            section.CurrentConfiguration = configuration;
            return section;
        }

    }
}
