using Obnevio.Workflow.Configuration.ObnevioDirectory;
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Configuration section holding the Obnevio repository directory domains, built the same way
    /// as the EDirectory section.
    /// </summary>
    public sealed class ObnevioDirectorySection : ConfigurationSection
    {
        private ConfigurationPropertyCollection properties;
        private ConfigurationProperty elements;

        public ObnevioDirectorySection()
        {
            this.properties = new ConfigurationPropertyCollection();
            // Required property named "ObnevioDirectoryDomains" that holds the domain collection,
            // with a null default.
            this.elements = new ConfigurationProperty("ObnevioDirectoryDomains", typeof(ObnevioDirectoryDomainCollection), null, ConfigurationPropertyOptions.IsRequired);
            this.properties.Add(this.elements);
        }

        [ConfigurationProperty("ObnevioDirectoryDomains")]
        public ObnevioDirectoryDomainCollection Elements
        {
            get
            {
                // The value is looked up by the ConfigurationProperty object, so the name given in
                // the constructor is the one used.
                return (ObnevioDirectoryDomainCollection)base[elements];
            }
        }
    }
}
