using System;
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Contains configuration information with regard to the service's listener message queue and registration configurations.
    /// </summary>
    public class ServiceConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Initializes a new instance of the ServiceConfigurationSection class.
        /// </summary>
        public ServiceConfigurationSection()
        {
        }

        /// <summary>
        /// Gets or sets the queue or queues messages specific to this machine's name should be sent to.
        /// A value of '.' designates the local machine, and null (or empty string) will result in no
        /// message queue being used.
        /// </summary>
        [ConfigurationProperty("msmq", IsRequired = false, DefaultValue = "")]
        public string MessageQueues
        {
            get { return (string)this["msmq"]; }
            set { this["msmq"] = value; }
        }

        /// <summary>
        /// Gets or sets what registration level this service should register at.
        /// Possible options are (in order of least permissions to most permissions): 'none', 'local', 'domain', and 'enterprise'.
        /// </summary>
        [ConfigurationProperty("registration", IsRequired = false, DefaultValue = "")]
        public string RegistrationLevel
        {
            get { return (string)this["registration"]; }
            set { this["registration"] = value; }
        }

        /// <summary>
        /// Gets or sets the name to display in the WorkflowClient for this service. Default value is the machine name.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = false, DefaultValue = "")]
        public string ServiceName
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        /// <summary>
        /// Gets or sets the node ID associated with this service.
        /// </summary>
        [ConfigurationProperty("node", IsRequired = false, DefaultValue = "")]
        public string Node
        {
            get { return (string)this["node"]; }
            set { this["node"] = value; }
        }

        /// <summary>
        /// Gets or sets whether or not to use workgroup support. This is not needed
        /// for domain or enterprise installations. Default value is <see langword="false"/>.
        /// </summary>
        [ConfigurationProperty("workgroupSupport", IsRequired = false, DefaultValue = false)]
        public bool EnableWorkgroupSupport
        {
            get { return (bool)this["workgroupSupport"]; }
            set { this["workgroupSupport"] = value; }
        }

        /// <summary>
        /// Gets or sets whether or not this service is using workgroup support on an oracle database.
        /// </summary>
        [ConfigurationProperty("oracle", IsRequired = false, DefaultValue = false)]
        public bool UsingOracle
        {
            get { return (bool)this["oracle"]; }
            set { this["oracle"] = value; }
        }

        /// <summary>
        /// Gets or sets the size of the thread pool for thread pool worker threads. Value
        /// should be greater than or equal to the size set in the SubscirberConfigurationSection.
        /// Default value is -1.
        /// </summary>
        [ConfigurationProperty("threadPoolWorkerSize", IsRequired = false, DefaultValue = -1)]
        public int ThreadPoolWorkerSize
        {
            // Any int is accepted here; -1 is returned when the attribute is absent.
            get { return (int)this["threadPoolWorkerSize"]; }
            set { this["threadPoolWorkerSize"] = value; }
        }

        /// <summary>
        /// Gets or sets the size of the thread pool for completion port threads. Value
        /// should be greater than or equal to the size set in the SubscirberConfigurationSection.
        /// Default value is -1.
        /// </summary>
        [ConfigurationProperty("threadPoolCompletionPortSize", IsRequired = false, DefaultValue = -1)]
        public int ThreadPoolCompletionPortSize
        {
            get { return (int)this["threadPoolCompletionPortSize"]; }
            set { this["threadPoolCompletionPortSize"] = value; }
        }

        /// <summary>
        /// Returns a <see cref="ServiceConfigurationSection" /> instance from the main application configuration file (e.g. "MiteNix.exe.config").
        /// </summary>
        /// <returns>A new instance of <see cref="ServiceConfigurationSection" />.</returns>
        public static ServiceConfigurationSection GetSection()
        {
            // Opens the running executable's own configuration rather than a per-user one, so a
            // created section is saved into that executable's .config file.
            return GetSection( ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.None ) );
        }

        /// <summary>
        /// Returns a <see cref="ServiceConfigurationSection" /> instance from the application configuration file.
        /// </summary>
        /// <param name="configuration">A configuration object, typically acquired from <see cref="ConfigurationManager" />.</param>
        /// <param name="save">True if the configuration should be saved if a new configuration section is being created.</param>
        /// <returns>A new instance of <see cref="ServiceConfigurationSection" />.</returns>
        public static ServiceConfigurationSection GetSection( System.Configuration.Configuration configuration, bool save = true )
        {
            // Only a section registered under "serviceConfig" as this type is returned; in every
            // other case the cast gives null and a new section is built.
            ServiceConfigurationSection section = configuration.GetSection( "serviceConfig" ) as ServiceConfigurationSection;

            if( section == null )
            {
                section = new ServiceConfigurationSection();

                // The attribute defaults for name and node are empty, so a new section gets the
                // machine name and a freshly generated GUID instead.
                section.ServiceName = Environment.MachineName;
                section.Node = Guid.NewGuid().ToString();

                configuration.Sections.Add( "serviceConfig", section );

                // With save set to false, the new section exists only in this Configuration
                // object. The generated node ID is lost unless the caller saves, and the next
                // lookup on a freshly opened file makes a different one.
                if( save )
                {
                    // Modified mode writes only what changed, so the rest of the file keeps its
                    // content.
                    configuration.Save( ConfigurationSaveMode.Modified );
                }
            }

            return section;
        }
    }
}
