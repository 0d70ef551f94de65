/*
 * Defines a configuration section that holds an enabled flag plus nested endpoint and catalog
 * elements, along with a static helper that fetches the section under the fixed name fseConfig.
 * When the section is missing, the helper creates a default instance and adds it, so callers
 * always get an object back. It can also write that new section back to the configuration file.
 */
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Provides a configuration section for registering FSE configuration options in the standard application configuration file.
    /// </summary>
    public class FSEConfigurationSection : ConfigurationSection
    {

        public FSEConfigurationSection()
        {
        }

        /// <summary>
        /// Determines whether to automatically create a catalog when establishing an FSE connection.
        /// </summary>
        [ConfigurationProperty("enabled", IsRequired = false, DefaultValue = true)]
        public bool Enabled
        {
            get
            {
                return (bool)this["enabled"];
            }
            set
            {
                this["enabled"] = value;
            }
        }

        /// <summary>
        /// Provides a configuration element for users to specify custom FSE endpoints.
        /// </summary>
        [ConfigurationProperty("endpoint", IsRequired = false)]
        public FSEEndpointElement Endpoint
        {
            get
            {
                return (FSEEndpointElement)this["endpoint"];
            }
            set
            {
                this["endpoint"] = value;
            }
        }

        /// <summary>
        /// Provides a configuration element for users to add additional information to the catalog that is automatically created when establishing the FSE connection.
        /// </summary>
        [ConfigurationProperty("catalog", IsRequired = false)]
        public FSECatalogElement Catalog
        {
            get
            {
                return (FSECatalogElement)this["catalog"];
            }
            set
            {
                this["catalog"] = value;
            }
        }

        /// <summary>
        /// Opens the running executable's own configuration file rather than a per-user one, and
        /// always saves when the section had to be created.
        /// </summary>
        public static FSEConfigurationSection GetSection()
        {
            return GetSection(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), true);
        }

        public static FSEConfigurationSection GetSection(System.Configuration.Configuration configuration, bool save = true)
        {
            // The as cast yields null both when no section of that name exists and when one exists
            // with a different type; in either case the code goes on to create and add a default
            // instance.
            FSEConfigurationSection fseConfig = configuration.GetSection("fseConfig") as FSEConfigurationSection;
            if (fseConfig == null)
            {
                fseConfig = new FSEConfigurationSection();
                configuration.Sections.Add("fseConfig", fseConfig);
                if (save)
                {
                    // Modified mode writes only changed properties, so the file gains the new
                    // section without rewriting unchanged settings; pass save as false to keep the
                    // addition in memory only.
                    configuration.Save(ConfigurationSaveMode.Modified);
                }
            }

            return fseConfig;
        }
    }
}
